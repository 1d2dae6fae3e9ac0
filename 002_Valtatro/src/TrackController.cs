/*
 * Streams track content around the target. Each frame it turns the target's z into a track
 * distance and walks the distance newly inside the spawn window, ending layouts and starting new
 * ones as needed. Each partition it enters is filled with pooled segments, zones, props, pylons
 * and shadows. A fixed ring of LayoutPartition objects is recycled in queue order, so the oldest
 * partition's objects go back to the pool before the partition is refilled at the front. Theme
 * changes are only recorded when they arrive and take effect at the next layout boundary through a
 * transition layout, while ambient light blends between the old and new theme over distance.
 * Continue eases the track distance to just before the next layout end and then revives the
 * player.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

using Quality;

/// <summary>
/// Handles the addition and removal of track segments as the player
/// moves forward, and also update theme transitions.
/// </summary>
public class TrackController : ThemeObserver
{
    /// <summary>
    /// Distance ahead of the current track distance up to which partitions are generated.
    /// </summary>
    public float SpawnDistance = 100;
    /// <summary>
    /// Added to SpawnDistance to size the partition ring, so content this far behind the player can
    /// still be kept.
    /// </summary>
    public float DespawnDistance = 10;
    public float ColliderSpawnDistance = 10;
    /// <summary>
    /// With the values shown, a transition chosen at distance 200 starts the blend at 200 + 100 -
    /// 20 = 280, and at distance 305 the weight is 25 / 50 = 0.5.
    /// </summary>
    public float AmbientBlendOffset = -20;
    public float AmbientBlendDistance = 50;

    /// <summary>
    /// Negative, so a continue resumes 8 units before the layout end that was found.
    /// </summary>
    public float ContinueOffset = -8;
    public float ContinueDuration = 2;

    public LayoutChangeEventHandler OnLayoutChanged;

    public Layout ThemeTransition;

    public GameObject Pylon;

    private Track track;
    private TrackPath path;

    private float trackDistance;
    /// <summary>
    /// Base height of the current layout, taken from the track's newest offset when the layout
    /// starts and added to every segment, zone, prop and pylon placed for it.
    /// </summary>
    private float verticalOffset;
    /// <summary>
    /// Height of the latest offset-applying segment in the current layout; it is reset to 0 at each
    /// layout start.
    /// </summary>
    private float lastVerticalOffset;

    // track the next, current, and previous themes during transition
    private Theme currentTheme;
    private Theme previousTheme;
    private Theme nextTheme;
    private bool themeTransition;
    private float ambientBlendStart;

    // data for current layout
    private LayoutData currentLayout;

    // the partitions representing the layout currently in progress
    private Queue<LayoutPartition> activePartitions;
    private LayoutPartition activePartition;

    /// <summary>
    /// Stepping one unit at a time hits the same partition many times, so this reference makes each
    /// partition be processed only once.
    /// </summary>
    private LayoutPartitionData lastPartition;

    private float lastPylonDistance;

    // continue
    private bool continuing;
    private Interpolate.Function easeContinue;
    private float continueTime;
    private float continueStart;
    private float continueDistance;
    private Vector3 continuePosition;

    /// <summary>
    /// Incremented when a layout of that orientation starts and decremented when its end partition
    /// is recycled, so each count covers layouts still in the ring.
    /// </summary>
    private int mirroredLayouts;
    private int unmirroredLayouts;

    /// <summary>
    /// InitializeLayouts switches to nextTheme, so ThemeChanged has to be called after this
    /// registration and before Start.
    /// </summary>
    private void Awake()
    {
        Singleton<ThemeManager>.Instance.RegisterObserver(this);
    }

    private void Start()
    {
        track = Singleton<Track>.Instance;
        path = track.Path;
        mirroredLayouts = 0;
        unmirroredLayouts = 0;
        easeContinue = Interpolate.Ease(Interpolate.EaseType.EaseInOutQuad);
        ThemeTransition.Initialize();
        // The ring has to exist first, because the initial UpdateLayout dequeues partitions from
        // it.
        InitializeActivePartitions();
        InitializeLayouts();
    }

    private void Update()
    {
        UpdateAmbientLighting();

        // The spawn edges before and after the distance update bound the range that UpdateLayout
        // walks this frame.
        float oldSpawnDistance = trackDistance + SpawnDistance;

        UpdateTrackDistance();

        float newSpawnDistance = trackDistance + SpawnDistance;

        UpdateLayout(oldSpawnDistance, newSpawnDistance);
    }

    /// <summary>
    /// The switch is deferred: GetNextLayout applies it when the current layout ends.
    /// </summary>
    public override void ThemeChanged(Theme theme)
    {
        nextTheme = theme;
        themeTransition = true;
    }

    /// <summary>
    /// On the first call both themes become the same one, so the ambient blend has nothing to
    /// change.
    /// </summary>
    private void SwitchToNextTheme()
    {
        previousTheme = currentTheme;
        currentTheme = nextTheme;

        // for first layout
        if(previousTheme == null)
        {
            previousTheme = currentTheme;
        }
    }

    /// <summary>
    /// After currentTheme is cleared, InitializeLayouts makes both themes equal to the last theme
    /// received, and the ring is rebuilt from new partitions.
    /// </summary>
    public void ResetState()
    {
        themeTransition = false;
        currentTheme = null;
        verticalOffset = 0;
        lastPylonDistance = 0;
        ambientBlendStart = 0;
        mirroredLayouts = 0;
        unmirroredLayouts = 0;

        currentLayout.ReturnLightmapsToPool();
        activePartition.ReturnToPool(track);

        foreach(LayoutPartition partition in activePartitions)
        {
            partition.ReturnToPool(track);
        }

        // Stops a pending ContinueComplete from a continue that was still running.
        CancelInvoke();
        track.ResetState();

        InitializeActivePartitions();
        InitializeLayouts();
    }

    /// <summary>
    /// GetContinueZ and GetContinuePosition run the same search, so the player gets z from one and
    /// y from the other. For example, at distance 500 with a layout end at 540, the target is 532
    /// and the ease covers 32 units.
    /// </summary>
    public void Continue()
    {
        float trackContinueZ = GetContinueZ(trackDistance);

        continueTime = Time.time;
        continueStart = trackDistance;
        continueDistance = trackContinueZ - continueStart;
        continuePosition = GetContinuePosition(trackDistance);

        PlayerState player = Singleton<GameManager>.Instance.Player;
        player.Controller.SetTrackPosition(new Vector3(0, continuePosition.y, trackContinueZ), true);
        player.SkipLastDistance();

        Singleton<CameraController>.Instance.TransitionFollowPlayer();

        continuing = true;
    }

    /// <summary>
    /// Peek returns the partition that will be recycled next, which is the furthest back in the
    /// window.
    /// </summary>
    public LayoutData GetOldestLayoutData()
    {
        LayoutPartition first = activePartitions.Peek();
        return first.LayoutData;
    }

    private void InitializeActivePartitions()
    {
        activePartitions = new Queue<LayoutPartition>();

        // For example, a Size of 10 would give round(110 / 10) = 11 partitions.
        int partitionCount = Mathf.RoundToInt((SpawnDistance + DespawnDistance) / LayoutPartition.Size);
        for(int i = 0; i < partitionCount; i++)
        {
            LayoutPartition partition = new LayoutPartition();
            activePartitions.Enqueue(partition);
        }
    }

    private void InitializeLayouts()
    {
        SwitchToNextTheme();

        trackDistance = 0;

        float position = trackDistance;
        // Starting the window at -DespawnDistance also fills the stretch behind the start position
        // on the first pass.
        float oldSpawnDistance = position - DespawnDistance;
        float newSpawnDistance = position + SpawnDistance;

        currentLayout = currentTheme.GetLayout();
        // The first layout always starts unmirrored at distance 0.
        currentLayout.Update(trackDistance, false);

        UpdateLayout(oldSpawnDistance, newSpawnDistance);
    }

    private void UpdateTrackDistance()
    {
        if(continuing)
        {
            // during continue, ease z towards the continue point
            float time = Time.time - continueTime;
            // Clamping makes the final frame land exactly on the continue target.
            time = Mathf.Min(time, ContinueDuration);
            trackDistance = easeContinue(continueStart, continueDistance, time, ContinueDuration);
            if(time >= ContinueDuration)
            {
                continuing = false;

                Singleton<GameManager>.Instance.Player.Controller.Revive();
                // The call is made by method name, so renaming ContinueComplete would silently
                // break it.
                Invoke("ContinueComplete", 0.5f);
            }
        }
        else
        {
            // normally, use player z position
            trackDistance = track.Target.TrackPosition.z;
        }
    }

    private void ContinueComplete()
    {
        Singleton<CameraController>.Instance.SetMode(CameraMode.FollowPlayer);
    }

    private void UpdateAmbientLighting()
    {
        // The weight rises from 0 at ambientBlendStart to 1 AmbientBlendDistance later, and stays
        // at 1 beyond that.
        float ambientWeight = Mathf.Clamp01((trackDistance - ambientBlendStart) / AmbientBlendDistance);
        RenderSettings.ambientLight = Color.Lerp(previousTheme.AmbientLight, currentTheme.AmbientLight, ambientWeight);
    }

    private void UpdateLayout(float oldSpawnDistance, float newSpawnDistance)
    {
        // Only whole partitions of travel push the start back, so a move shorter than Size checks
        // only the new far edge. With a Size of 10, the initial pass from -10 to 100 walks every
        // unit from -10 to 100.
        float oldest = Mathf.Floor((newSpawnDistance - oldSpawnDistance) / LayoutPartition.Size);
        float start = newSpawnDistance - oldest * LayoutPartition.Size;

        for(float distance = start; distance <= newSpawnDistance; distance += 1)
        {
            if(!currentLayout.ContainsTrackDistance(distance))
            {
                // end current layout
                float nextDistance = currentLayout.GetNextTrackDistance();

                // The partition filled last becomes the end of the finishing layout, carrying its
                // lightmaps and mirror flag for later counting.
                activePartition.AddLightmaps(currentLayout.Lightmaps);
                activePartition.SetLayoutEnd();
                activePartition.SetMirrored(currentLayout.Mirror);

                // start next layout
                verticalOffset = track.VerticalOffset;
                // The new layout's base height is the newest offset recorded on the track, and the
                // per-layout segment height restarts at 0.
                lastVerticalOffset = 0;

                // MirrorNextLayout reads the finishing layout's Mirror flag, so it must run before
                // currentLayout is replaced.
                bool mirrorNext = MirrorNextLayout();
                currentLayout = GetNextLayout();

                currentLayout.Update(nextDistance, mirrorNext);

                if(currentLayout.Mirror)
                {
                    mirroredLayouts++;
                }
                else
                {
                    unmirroredLayouts++;
                }
            }

            UpdatePartitions(distance);
        }
    }

    /// <summary>
    /// Keeps the current orientation while any layout of the other orientation is still in the
    /// ring. For example, if the current layout is mirrored and one unmirrored layout remains, the
    /// next one is also mirrored. Otherwise the tutorial forces unmirrored, and outside the
    /// tutorial the choice is random.
    /// </summary>
    private bool MirrorNextLayout()
    {
        // schedule layout mirroring
        if(currentLayout.Mirror && unmirroredLayouts > 0)
        {
            return true;
        }

        if(!currentLayout.Mirror && mirroredLayouts > 0)
        {
            return false;
        }

        if(Singleton<TutorialManager>.Instance.Active)
        {
            return false;
        }

        return UnityEngine.Random.value > 0.5f;
    }

    private LayoutData GetNextLayout()
    {
        if(themeTransition)
        {
            SwitchToNextTheme();
            themeTransition = false;
            // Blending starts near the far end of the spawn window, which is where the transition
            // layout begins to appear.
            ambientBlendStart = trackDistance + SpawnDistance + AmbientBlendOffset;
            return currentTheme.GetTransitionLayout();
        }
        else
        {
            return currentTheme.GetLayout();
        }
    }

    /// <summary>
    /// The oldest partition is dequeued, emptied back to the pool, put at the back of the queue and
    /// refilled with the new partition data.
    /// </summary>
    private void UpdatePartitions(float distance)
    {
        // process layout in partitions
        LayoutPartitionData partition = currentLayout.GetPartition(distance);

        if(partition == null || partition == lastPartition)
        {
            return;
        }
        lastPartition = partition;

        // return the oldest partition to the pool and reuse it
        activePartition = activePartitions.Dequeue();

        // update counts if previous partition was the end of a layout
        if(activePartition.LayoutEnd)
        {
            // A recycled layout end means that layout has fully left the ring, so its orientation
            // count drops.
            if(activePartition.Mirrored)
            {
                mirroredLayouts--;
            }
            else
            {
                unmirroredLayouts--;
            }
        }

        activePartition.ReturnToPool(track);
        activePartitions.Enqueue(activePartition);

        activePartition.SetLayoutData(currentLayout);
        activePartition.SetPartitionData(partition);
        // Partition data z is relative to its layout, so adding the layout's start distance gives
        // an absolute track distance.
        activePartition.Z = partition.Z + currentLayout.TrackDistance;

        if(OnLayoutChanged != null)
        {
            // After the enqueue, Peek returns the oldest partition, so the event reports the
            // layout at the back of the window.
            LayoutPartition previousPartition = activePartitions.Peek();
            if(previousPartition != null && previousPartition.LayoutData != null)
            {
                OnLayoutChanged(previousPartition.LayoutData.Name, previousPartition.LayoutData.Difficulty);
            }
        }

        UpdateProps();
        UpdateSegments();
        if(Singleton<QualityManager>.Instance.LightmappingEnabled)
        {
            // as the next layout is being processed, we serialize the gpu command
            // queue ahead of time by rendering the next layout lightmaps.  This
            // avoids a serialization hitch when lightmaps are being rendered
            // for the current layout.
            currentLayout.RenderLightmaps();
        }
    }

    private void UpdateProps()
    {
        foreach(PropData propData in lastPartition.Props)
        {
            // check if prop is valid for this layout
            if(!propData.IsActiveInLayout(currentLayout))
            {
                continue;
            }

            // get game prop
            Prop prop = propData.Prop == null ? null : propData.Prop.GetGameProp(propData);
            // Props whose quality threshold is above the current quality level are not placed at
            // all.
            if(prop == null || Singleton<QualityManager>.Instance.CurrentLevel < prop.QualityThreshold)
            {
                continue;
            }

            // calculate prop position, rotation
            float hillScale = propData.HillScale;

            Vector3 position = propData.Position;
            position.z += currentLayout.TrackDistance;

            if(currentLayout.Mirror)
            {
                // mirroring is the same as flipping the x
                position.x = -position.x;
            }

            Vector3 point0 = path.GetPoint(position, hillScale);
            // A second sample 4 units ahead, flattened, gives the horizontal direction the prop
            // faces.
            Vector3 point1 = path.GetPoint(position.z + 4, position.x, 0, hillScale);

            position.y = point0.y + verticalOffset;

            Vector3 tangent = point1 - point0;
            tangent.y = 0;

            Vector3 normal = path.GetNormal(position.z, position.x, hillScale);
            // HillAngleScale 0 keeps the prop upright, while 1 follows the full surface normal.
            normal = Vector3.Lerp(Vector3.up, normal, propData.HillAngleScale);

            Quaternion normalRotation = Quaternion.identity;
            normalRotation *= Quaternion.FromToRotation(Vector3.up, normal);
            normalRotation *= Quaternion.FromToRotation(Vector3.forward, tangent);

            if(currentLayout.Mirror)
            {
                // when mirrored, want to also swap left right rotation
                // this is the same as reflecting the quaternion across the yz plane
                Quaternion propDataRotation = propData.Rotation;
                // Negating x and w describes the same rotation as negating y and z, which reverses
                // yaw and roll while keeping pitch.
                normalRotation = normalRotation * new Quaternion(-propDataRotation.x, propDataRotation.y, propDataRotation.z, -propDataRotation.w);
            }
            else
            {
                // rotation is same as quaternion since no mirroring
                normalRotation = normalRotation * propData.Rotation;
            }

            AddProp(propData, prop.gameObject, position, point0, normalRotation, currentLayout, activePartition);

            if(Singleton<QualityManager>.Instance.LightmappingEnabled)
            {
                AddPropShadow(propData, prop, currentLayout, activePartition);
            }
        }
    }

    /// <summary>
    /// Pylons are only considered for segments that pass the layout check.
    /// </summary>
    private void UpdateSegments()
    {
        foreach(SegmentData segment in lastPartition.Segments)
        {
            // check if segment is valid for this layout
            if(segment.Segment == null || !segment.IsActiveInLayout(currentLayout))
            {
                continue;
            }

            AddSegment(segment, currentLayout, currentLayout.TrackDistance, activePartition);
            AddPylon(segment, activePartition);
        }
    }

    private void UpdateTrackZones(List<Zone> zones, float trackDistance)
    {
        // update track vertical spans
        foreach(Zone zone in zones)
        {
            // Every zone is anchored at x 0, at the layout's start distance, and at its base
            // height before being registered on the track.
            Vector3 wp = new Vector3(0, verticalOffset, trackDistance);
            zone.SetPosition(wp);
            track.AddZone(zone);
        }
    }

    /// <summary>
    /// Transition layouts use a material blending the two themes' segment colours, while other
    /// layouts use the theme material with the segment's lightmap layer.
    /// </summary>
    private Material GetMaterial(SegmentData segmentData, LayoutData layout)
    {
        if(layout.IsTransition)
        {
            return Singleton<MaterialPool>.Instance.GetTransitionMaterial(previousTheme.SegmentColor, currentTheme.SegmentColor);
        }
        else
        {
            Lightmap lightmap = layout.GetLightmap(segmentData.LightmapLayer);
            return Singleton<MaterialPool>.Instance.GetLightmapMaterial(currentTheme.SegmentMaterial, lightmap);
        }
    }

    /// <summary>
    /// trackPosition goes to the prop as track coordinates, while position is the world point on
    /// the path that becomes its transform position.
    /// </summary>
    private void AddProp(PropData propData, GameObject templateObject, Vector3 trackPosition, Vector3 position, Quaternion rotation, LayoutData layout, LayoutPartition partition)
    {
        if(!templateObject)
        {
            return;
        }

        GameObject go = Singleton<ObjectPool>.Instance.GetObject(templateObject);

        Prop prop = go.GetComponent<Prop>();
        prop.SetTrackPosition(trackPosition);
        prop.SetFromData(propData);

        // calculate random scale
        Vector3 scale = propData.Scale;
        float jitter = UnityEngine.Random.Range(-prop.ScaleJitter, prop.ScaleJitter);
        float adjust = prop.AdjustScale ? 0.01f : 0;
        // The same jitter is added to every axis, and AdjustScale adds 0.01 to x and z only: scale
        // (1, 1, 1) with jitter 0.05 gives (1.06, 1.05, 1.06).
        Vector3 finalScale = new Vector3(scale.x + jitter + adjust, scale.y + jitter, scale.z + jitter + adjust);

        if(layout.Mirror && prop.Mirror)
        {
            // A scale of -1 combined with a 180 degree turn about X leaves only x negated, so the
            // prop is reflected across its local YZ plane.
            finalScale *= -1;

            // mirror props are reversed, so flip back around
            rotation *= Quaternion.AngleAxis(180, Vector3.right);
        }

        // apply offsets
        position.y += prop.HeightOffset + verticalOffset;

        // set the transform values, note prop must be (0,0,0) with identity rotation for prefab and child objects.
        go.transform.localPosition = position;
        go.transform.localRotation = rotation;
        go.transform.localScale = finalScale;

        prop.ResetState();
        partition.AddProp(go);
    }

    private void AddPropShadow(PropData propData, Prop prop, LayoutData layout, LayoutPartition partition)
    {
        if(!propData.DrawShadow)
        {
            return;
        }

        // Shadow size combines the prop's shadow scale with the prop data's x and z scale. The
        // position stays layout-relative because it is placed in lightmap space.
        Vector2 scale = new Vector2(prop.ShadowScale.x * propData.Scale.x, prop.ShadowScale.y * propData.Scale.z);
        Vector3 position = propData.Position;

        if(layout.Mirror)
        {
            position.x = -position.x;
        }

        AddShadow(prop.Shadow, position, propData.Rotation, scale, prop.ShadowOffset, propData.TargetLightmapLayer, layout, partition);
    }

    private void AddSegment(SegmentData segmentData, LayoutData layout, float trackDistance, LayoutPartition partition)
    {
        // Mirrored layouts use the segment's dedicated mirror template.
        Segment template = layout.Mirror ? segmentData.Segment.MirrorSegment : segmentData.Segment;

        // add the segment to the scene
        GameObject go = Singleton<ObjectPool>.Instance.GetObject(template.gameObject);

        Segment segment = go.GetComponent<Segment>();
        segment.SetFromTemplate(template, segmentData, layout.Mirror);

        // Zones are positioned and registered on the track before the segment is deformed.
        UpdateTrackZones(segment.Zones, trackDistance);

        Vector3 position = segmentData.Position;
        if (layout.Mirror)
        {
            position.x = -position.x;
        }

        segment.DeformToTrack(track, position, trackDistance, verticalOffset, layout.Length);

        // set the segment material
        go.renderer.material = GetMaterial(segmentData, layout);

        // reset position to origin
        segment.transform.localPosition = Vector3.zero;
        segment.transform.localRotation = Quaternion.identity;

        partition.AddSegment(segment.gameObject);

        if(Singleton<QualityManager>.Instance.LightmappingEnabled)
        {
            AddSegmentShadow(segmentData, segment.Shadow, position, Quaternion.identity, template.ShadowScale, Vector2.zero, layout, partition);
        }

        // Records the height from this segment onward. For example, a base of 4 and a segment y of
        // 3 at z 20 in a layout starting at 400 add offset 7 from distance 420, and the next
        // layout then starts at 7.
        if(segmentData.ApplyVerticalOffset)
        {
            lastVerticalOffset = segmentData.Position.y;
            track.AddVerticalOffset(verticalOffset + lastVerticalOffset, trackDistance + segmentData.Position.z);
        }
    }

    private void AddSegmentShadow(SegmentData segmentData, GameObject shadow, Vector3 position, Quaternion rotation, Vector2 scale, Vector2 offset, LayoutData layout, LayoutPartition partition)
    {
        if(!segmentData.DrawShadow)
        {
            return;
        }

        AddShadow(shadow, position, rotation, scale, offset, segmentData.TargetLightmapLayer, layout, partition);
    }

    /// <summary>
    /// Pylons are spaced more than 100 units apart along the path centre line, at hill scale 0,
    /// raised by the segment height plus the layout base.
    /// </summary>
    private void AddPylon(SegmentData segmentData, LayoutPartition partition)
    {
        // add pylon if this segment is far enough past the last pylon
        float trackDistance = segmentData.Position.z + currentLayout.TrackDistance;
        if(segmentData.Segment.PylonActive && trackDistance - lastPylonDistance > 100)
        {
            GameObject go = Singleton<ObjectPool>.Instance.GetObject(Pylon);

            // path points for position and tangent
            Vector3 point0 = path.GetPoint(trackDistance, 0, 0, 0);
            // The flattened difference to a point 4 units ahead gives the pylon's facing.
            Vector3 point1 = path.GetPoint(trackDistance + 4, 0, 0, 0);
            point0.y += segmentData.Position.y + verticalOffset;

            Vector3 tangent = point1 - point0;
            tangent.y = 0;

            go.transform.localPosition = point0;
            go.transform.localRotation = Quaternion.FromToRotation(Vector3.forward, tangent);
            activePartition.AddProp(go);

            lastPylonDistance = trackDistance;
        }
    }

    /// <summary>
    /// Maps track x and z into the lightmap plane at depth 1, shifting x by the lightmap's offset.
    /// Only the yaw is kept, applied as a turn about -Z and negated for mirrored layouts, and the
    /// offset is turned by the same amount.
    /// </summary>
    private void AddShadow(GameObject shadow, Vector3 position, Quaternion rotation, Vector2 scale, Vector2 offset, int lightmapLayer, LayoutData layout, LayoutPartition partition)
    {
        if(shadow == null)
        {
            return;
        }

        Vector3 angles = rotation.eulerAngles;
        if(layout.Mirror)
        {
            angles.y = -angles.y;
        }

        Quaternion quat = Quaternion.AngleAxis(angles.y, Vector3.back);

        Vector3 rotatedOffset = quat * offset;

        Lightmap lightmap = layout.GetLightmap(lightmapLayer);

        Vector3 pos = new Vector3(position.x + lightmap.Offset + rotatedOffset.x, position.z + rotatedOffset.y, 1);
        // Marks the lightmap dirty so it is rendered again with this shadow included.
        lightmap.SetDirty();

        GameObject go = Singleton<ObjectPool>.Instance.GetObject(shadow);

        go.transform.localPosition = pos;
        go.transform.localRotation = quat;
        go.transform.localScale = new Vector3(scale.x + 0.01f, scale.y + 0.01f, 1);

        partition.AddProp(go);
    }

    private Vector3 GetContinuePosition(float start)
    {
        // search partitions for layout end
        foreach(LayoutPartition partition in activePartitions)
        {
            // Queue order runs from oldest to newest, so the first layout end ahead of the start
            // is the nearest one.
            if(partition.LayoutEnd && partition.Z > start)
            {
                return GetContinuePathPoint(partition.Z);
            }
        }

        // if there are no partitions in layout, check end of layout
        LayoutPartitionData lastPartition = currentLayout.GetLastPartition();

        float continueZ = currentLayout.TrackDistance + lastPartition.Z;
        // When no layout end is in the ring, the height is adjusted by the current layout's
        // vertical offset minus the last segment offset applied in it.
        float heightOffset = currentLayout.GetVerticalOffset() - lastVerticalOffset;

        return GetContinuePathPoint(continueZ, heightOffset);
    }

    private Vector3 GetContinuePathPoint(float z, float heightOffset = 0)
    {
        // start before layout end by the continue offset
        float distance = z + ContinueOffset;

        // The point is sampled on the centre line at hill scale 1, ContinueOffset before the end,
        // while the track offset is read at the end distance itself.
        Vector3 p = path.GetPoint(new Vector3(0, 0, distance), 1);
        p.y += track.GetVerticalOffset(z) + heightOffset;

        return p;
    }

    private float GetContinueZ(float start)
    {
        // search partitions for layout end
        foreach(LayoutPartition partition in activePartitions)
        {
            // This search must match the one in GetContinuePosition, or the player's z and y would
            // come from different layout ends.
            if(partition.LayoutEnd && partition.Z > start)
            {
                return partition.Z + ContinueOffset;
            }
        }

        LayoutPartitionData lastPartition = currentLayout.GetLastPartition();
        return currentLayout.TrackDistance + lastPartition.Z + ContinueOffset;
    }
}
