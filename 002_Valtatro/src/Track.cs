/*
 * Keeps the shared state that track queries rely on: the set of active zones, a list of vertical
 * offsets keyed by track distance, and at most one pooled wall and one pooled floor collider.
 * Point queries take a track-space position, passing its z to TrackPath as track distance and its
 * x as the second coordinate. They first find the zone under the point, then ask TrackPath for the
 * surface point or normal using that zone's top and hill scale. The zone lookup is cached on the
 * last queried point, and every zone add or remove invalidates that cache by resetting the point
 * to NaN.
 */
using UnityEngine;
using System.Collections.Generic;

public class Track : Singleton<Track>
{
    /// <summary>
    /// Together with LaneCount this sets the lane width: 18 / 3 gives lanes 6 units wide.
    /// </summary>
    public float Width = 18;
    public int LaneCount = 3;

    public TrackObject Target;

    public TrackPath Path
    {
        get { return path; }
    }
    public TrackController Controller
    {
        get;
        private set;
    }
    /// <summary>
    /// Returns the most recently added offset whatever its distance, or 0 when none has been added.
    /// </summary>
    public float VerticalOffset
    {
        get
        {
            int count = verticalOffsets.Count;
            return count > 0 ? verticalOffsets[count - 1].Offset : 0;
        }
    }
    public float LaneWidth
    {
        get { return Width / LaneCount; }
    }

    public GameObject SegmentWall;
    public GameObject SegmentFloor;

    private TrackPath path;
    private HashSet<Zone> zones;
    /// <summary>
    /// NaN never compares equal to a real point, so the first zone query after this value is set
    /// always rescans the zones.
    /// </summary>
    private Vector3 lastPoint = Vector3.one * float.NaN;
    private Zone lastZone;

    /// <summary>
    /// Entries are read newest-first by GetVerticalOffset, so they are expected to be added in
    /// increasing distance.
    /// </summary>
    private List<VerticalOffsetDistance> verticalOffsets;

    private GameObject segmentWall;
    private GameObject segmentFloor;

    /// <summary>
    /// Both objects are looked up by their scene names, so the scene must contain objects with
    /// exactly these names.
    /// </summary>
    private void Awake()
    {
        // find components
        path = GameObject.Find("TrackPath").GetComponent<TrackPath>();
        Controller = GameObject.Find("TrackController").GetComponent<TrackController>();
    }

    /// <summary>
    /// The collections are created here, so ResetState, AddZone and AddVerticalOffset can only be
    /// used after Start has run.
    /// </summary>
    private void Start()
    {
        zones = new HashSet<Zone>();
        verticalOffsets = new List<VerticalOffsetDistance>();
        ResetState();
    }

    private void Update()
    {
    }

    /// <summary>
    /// Clears the offsets and returns the colliders, but leaves the zone set as it is.
    /// </summary>
    public void ResetState()
    {
        verticalOffsets.Clear();
        RemoveColliders();
    }

    public void AddVerticalOffset(float offset, float distance)
    {
        verticalOffsets.Add(new VerticalOffsetDistance(offset, distance));
    }

    /// <summary>
    /// Scans from the newest entry back and returns the first one starting at or before the
    /// distance. With entries (offset 2 at 50) and (offset 5 at 120), distance 100 gives 2, 130
    /// gives 5 and 30 gives 0.
    /// </summary>
    public float GetVerticalOffset(float distance)
    {
        for(int i = verticalOffsets.Count - 1; i >= 0; i--)
        {
            VerticalOffsetDistance offset = verticalOffsets[i];
            if(distance >= offset.Distance)
            {
                return offset.Offset;
            }
        }
        return 0;
    }

    /// <summary>
    /// Lane 1 sits at x 0. With a lane width of 6, lane 0 gives -6 and lane 2 gives 6.
    /// </summary>
    public float GetLaneCenter(int lane)
    {
        float laneWidth = Width / LaneCount;
        return laneWidth * (lane - 1);
    }

    /// <summary>
    /// Inverse of GetLaneCenter, rounded to the nearest lane: a centre of 4 with lane width 6 gives
    /// round(0.67 + 1) = 2.
    /// </summary>
    public int GetLaneFromCenter(float center)
    {
        float laneWidth = Width / LaneCount;
        return Mathf.RoundToInt(center / laneWidth + 1);
    }

    public void AddZone(Zone zone)
    {
        zones.Add(zone);
        lastPoint = Vector3.one * float.NaN;
    }

    public void AddZones(List<Zone> zones)
    {
        foreach(Zone zone in zones)
        {
            AddZone(zone);
        }
    }

    public void RemoveZone(Zone zone)
    {
        zones.Remove(zone);
        lastPoint = Vector3.one * float.NaN;
    }

    public void RemoveZones(List<Zone> zones)
    {
        foreach(Zone zone in zones)
        {
            RemoveZone(zone);
        }
    }

    /// <summary>
    /// Each collider is placed only if none is held already, so repeated calls keep the first
    /// placement until RemoveColliders runs. The wall keeps the caller's y, and the floor sits 0.2
    /// above the zone surface and is tilted to its normal.
    /// </summary>
    public void AddColliders(Vector3 p, bool wall = true, bool floor = true)
    {
        if(wall && segmentWall == null)
        {
            segmentWall = Singleton<ObjectPool>.Instance.GetObject(SegmentWall);
            Vector3 wp = path.GetPoint(p.z, p.x, 0, 0, 1);
            wp.y = p.y;
            segmentWall.transform.localPosition = wp;
            segmentWall.transform.localRotation = path.GetFacing(p.z, p.x, 0, 1);
        }

        if(floor && segmentFloor == null)
        {
            segmentFloor = Singleton<ObjectPool>.Instance.GetObject(SegmentFloor);
            // With no zone below, GetPoint returns a y of float.MinValue, so the floor is then
            // placed far below the track.
            Vector3 fp = GetPoint(p);
            Vector3 normal = GetNormal(p);
            fp.y += 0.2f;
            segmentFloor.transform.localPosition = fp;
            segmentFloor.transform.localRotation = Quaternion.FromToRotation(Vector3.up, normal);
        }
    }

    /// <summary>
    /// Clearing the references lets the next AddColliders fetch fresh objects from the pool.
    /// </summary>
    public void RemoveColliders()
    {
        if(!Singleton<ObjectPool>.HasInstance)
        {
            return;
        }

        if(segmentWall != null)
        {
            Singleton<ObjectPool>.Instance.ReturnObject(segmentWall);
            segmentWall = null;
        }

        if(segmentFloor != null)
        {
            Singleton<ObjectPool>.Instance.ReturnObject(segmentFloor);
            segmentFloor = null;
        }
    }

    /// <summary>
    /// The float.MinValue height serves as the result when no zone lies under the point.
    /// </summary>
    public Vector3 GetPoint(Vector3 p)
    {
        Zone zone = GetZoneBelow(p);
        if(zone == null)
        {
            return Vector3.up * float.MinValue;
        }
        return path.GetPoint(p.z, p.x, zone.Top, zone.HillScale);
    }

    public Vector3 GetNormal(Vector3 p)
    {
        Zone zone = GetZoneBelow(p);
        if(zone == null)
        {
            return Vector3.up;
        }
        return path.GetNormal(p.z, p.x, zone.HillScale);
    }

    public bool IsZoneBelow(Vector3 p)
    {
        return GetZoneBelow(p) != null;
    }

    public bool PointIntersectsZone(Vector3 p)
    {
        return GetIntersectedZone(p) != null;
    }

    /// <summary>
    /// Returns how far the point lies below the top of the first zone whose span contains it: a top
    /// at y 10 and a point at y 7 give 3. The bottom is sampled with hill scale 0, and the strict
    /// comparisons exclude points lying exactly on either surface. Returns -1 when no zone contains
    /// the point.
    /// </summary>
    public float PointIntersectsZoneDepth(Vector3 p)
    {
        foreach(Zone zone in zones)
        {
            if(zone.ContainsPointXZ(p))
            {
                Vector3 top = path.GetPoint(p.z, p.x, zone.Top, zone.HillScale);
                Vector3 bottom = path.GetPoint(p.z, p.x, zone.Bottom, 0);

                if(p.y < top.y && p.y > bottom.y)
                {
                    return top.y - p.y;
                }
            }
        }
        return -1;
    }

    /// <summary>
    /// Uses the same span test as PointIntersectsZoneDepth. With overlapping zones, the result
    /// depends on the HashSet's enumeration order.
    /// </summary>
    public Zone GetIntersectedZone(Vector3 p)
    {
        foreach(Zone zone in zones)
        {
            if(zone.ContainsPointXZ(p))
            {
                Vector3 top = path.GetPoint(p.z, p.x, zone.Top, zone.HillScale);
                Vector3 bottom = path.GetPoint(p.z, p.x, zone.Bottom, 0);

                if(p.y < top.y && p.y > bottom.y)
                {
                    return zone;
                }
            }
        }
        return null;
    }

    /// <summary>
    /// The result is cached for the last queried point, so GetPoint and GetNormal on the same
    /// position scan zones once. The cache is cleared when zones change.
    /// </summary>
    private Zone GetZoneBelow(Vector3 p)
    {
        // Unity's Vector3 equality is approximate, so points within a tiny distance of the cached
        // one also reuse the cached zone.
        if(p == lastPoint)
        {
            return lastZone;
        }

        Zone closestZone = null;
        float closestDistance = float.MaxValue;

        foreach(Zone zone in zones)
        {
            if(!zone.ContainsPointXZ(p))
            {
                continue;
            }

            Vector3 top = path.GetPoint(p.z, p.x, zone.Top, zone.HillScale);
            float distance = p.y - top.y;

            // Points up to the zone's Height below its top still count, and the zone with the
            // smallest gap wins. For example, at y 8 a zone topping at 10 with height 5 (gap -2)
            // is chosen over one topping at 2 (gap 6).
            if(distance >= -zone.Height && distance < closestDistance)
            {
                closestDistance = distance;
                closestZone = zone;
            }
        }

        lastPoint = p;
        lastZone = closestZone;

        return closestZone;
    }

    private struct VerticalOffsetDistance
    {
        public float Distance;
        public float Offset;

        /// <summary>
        /// The arguments come in the order offset, then distance, which is the reverse of the field
        /// order.
        /// </summary>
        public VerticalOffsetDistance(float offset, float distance)
        {
            Offset = offset;
            Distance = distance;
        }
    }
}
