/*
 * Keeps a scrolling list's selected item centred under a draggable camera, and selects whichever
 * item the camera comes to rest on. Every item runs this each frame. A selected item steers the
 * camera along the scrolling axis toward itself; any other item checks whether the viewport
 * selection point falls on it and reports itself to the items-source binding. Items that share a
 * GroupId also share a static Group flag, so while one of them is moving to its selection the
 * others stop detecting. Arrival raises the static Stable event, and selection changes play a
 * throttled sound.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using EZData;

[System.Serializable]
[AddComponentMenu("NGUI/NData/Draggable Camera Selection Binding")]
public class DraggableCameraSelectionBinding : NguiBinding
{
    /// <summary>
    /// This value is shared by all instances and holds the earliest realtime at which the next
    /// selection sound may play.
    /// </summary>
    private static float nextSound = 0f;
    /// <summary>
    /// For example, a sound at t=10.0 blocks any other sound until t=10.5, even one from a
    /// different list.
    /// </summary>
    private static float nextSoundTimeout = 0.5f;

    public int GroupId;
    public AudioClip Sound;
    public float Volume = 1.0f;
    public float Pitch = 1.0f;
    private Transform t;
    private UIDraggableCamera draggableCamera;
    private NguiListItemTemplate listItemTemplate;
    private NguiItemsSourceBinding itemsSource;
    private NguiItemDataContext dataContext;
    private EZData.Collection dataCollection;
    private bool MovingToSelection;
    private bool SnapMode = false;

    /// <summary>
    /// Maps each GroupId to shared state. CurrentGroup creates an entry lazily on first access for
    /// an id, and no code here removes entries.
    /// </summary>
    private static Dictionary<int, Group> GroupState = new Dictionary<int, Group>();

    private class Group
    {
        public bool MovingToSelection;
    }

    public static event System.EventHandler Stable;

    /// <summary>
    /// This point-relative-to-camera must also be contained in the camera-relative bounds 
    /// of the current transform for Element_Selected to fire
    /// </summary>
    public Vector3 ViewportSelectionPoint = new Vector3(0.5f, 0.5f, 0f);

    /// <summary>
    /// Momentum above 50 counts as a fling that cancels centring, while momentum above 0.1 counts
    /// as still coasting and triggers the direction check.
    /// </summary>
    private float MomentumThreshold = 50f;
    private float MinorMomentumThreshold = 0.1f;
    private float CenteringSmoothTime = 0.3f;
    private bool _IsMoving = false;
    private bool IsMoving
    {
        get
        {
            return _IsMoving;
        }
        set
        {
            if (_IsMoving == value) return;
            _IsMoving = value;
        }
    }
    private bool initComplete = false;
    /// <summary>
    /// SmoothDamp velocity that must persist between frames for the easing to stay continuous.
    /// </summary>
    Vector3 cameraVelocity = Vector3.zero;

    private Group CurrentGroup
    {
        get
        {
            if (!GroupState.ContainsKey(GroupId))
            {
                GroupState[GroupId] = new Group();
            }

            return GroupState[GroupId];
        }
    }

    public override void Start()
    {
        base.Start();

        t = this.transform;

        // Holds back sounds for one second after any instance starts, so selections made during
        // setup stay silent.
        nextSound = Time.realtimeSinceStartup + 1.0f;

        draggableCamera = NguiUtils.GetComponentInParents<NguiListItemTemplate>(this.gameObject).DraggableCamera;

        dataContext = NguiUtils.GetComponentAs<NguiItemDataContext>(this.gameObject);
        dataContext.OnSelectedChange += new System.Action(OnSelectionChange);

        itemsSource = NguiUtils.GetComponentInParents<NguiItemsSourceBinding>(this.gameObject);

        // InitSelection reads dataCollection.SelectedIndex, so UpdateBinding must have resolved
        // the collection before this point.
        InitSelection();
    }

    void Update()
    {
        if (dataContext.Selected)
        {
            MoveCameraToSelection();
        }
        else
        {
            DetectSelection();
        }
    }

    void LateUpdate()
    {
        // The first LateUpdate is skipped. From the next frame on, the per-frame logic runs a
        // second time after Update, giving two steps per frame.
        if (!initComplete)
        {
            initComplete = true;
            return;
        }

        Update();
    }

    public override void UpdateBinding()
    {
        NguiDataContext context = GetContext(Path);
        if (context == null) return;

        dataCollection = context.FindCollection(Path, this);
        if (dataCollection == null) return;
    }

    private void InitSelection()
    {
        bool selected = dataContext.Selected;

        // The item whose index matches the collection's SelectedIndex marks itself selected and
        // starts in SnapMode, so the camera jumps straight to it instead of easing.
        if (!dataContext.Selected && dataContext.Index == dataCollection.SelectedIndex)
        {
            dataContext.SetSelected(true);
            selected = true;
        }

        if (selected)
        {
            SetMovingToSelection(true);
            SnapMode = true;
        }
        else
        {
            MovingToSelection = false;
        }
    }

    private void OnSelectionChange()
    {
        if (dataContext.Selected)
        {
            SetMovingToSelection(true);
            PlaySound();
        }
        else
        {
            MovingToSelection = false;
        }
    }

    private void PlaySound()
    {
        if (Time.realtimeSinceStartup < nextSound)
        {
            return;
        }

        if (dataContext.Selected && Sound != null)
        {
            NGUITools.PlaySound(Sound, Volume, Pitch);
            nextSound = Time.realtimeSinceStartup + nextSoundTimeout;
        }
    }

    private void DetectSelection()
    {
        // While any item of the group is moving to its selection, the camera passes over other
        // items, so none of them may claim the selection mid-move.
        if (CurrentGroup.MovingToSelection)
        {
            return;
        }

        if (IsInCameraSelection())
        {
            itemsSource.OnSelectionChange(gameObject);
        }
    }

    private bool IsInCameraSelection()
    {
        // The viewport point, for example (0.5, 0.5) for the screen centre, is turned into world
        // space and moved onto the item's z, so only x and y decide.
        Vector3 point = draggableCamera.camera.ViewportToWorldPoint(ViewportSelectionPoint);
        point = new Vector3(point.x, point.y, t.position.z);

        // check if within transform bounds
        Bounds bounds = t.collider.bounds;
        // The depth is widened to 100 so that the bounds' z range never excludes the point.
        bounds = new Bounds(bounds.center, new Vector3(bounds.size.x, bounds.size.y, 100));

        bool result = bounds.Contains(point);

        if (result)
        {
            return true;
        }

        // Past the ends of the list the point still counts as a hit. On a horizontal list the
        // first item claims anything left of it; on a vertical list it claims anything below it.
        if (IsTip())
        {
            if (draggableCamera.scale.x > 0)
            {
                if (point.x < t.position.x)
                {
                    return true;
                }
            }

            if (draggableCamera.scale.y > 0)
            {
                if (point.y < t.position.y)
                {
                    return true;
                }
            }
        }
        
        // The last item mirrors this, claiming anything to its right on a horizontal list or above
        // it on a vertical one.
        if(IsTail())
        {
            if (draggableCamera.scale.x > 0)
            {
                if (point.x > t.position.x)
                {
                    return true;
                }
            }

            if (draggableCamera.scale.y > 0)
            {
                if (point.y > t.position.y)
                {
                    return true;
                }
            }
        }

        return false;
    }

    private void MoveCameraToSelection()
    {
        // Another item of the same group owns the move, so this item yields.
        if (CurrentGroup.MovingToSelection && !MovingToSelection)
        {
            return;
        }

        // The item is neither moving nor under the selection point, so there is nothing to keep
        // centred.
        if (!MovingToSelection && !IsInCameraSelection())
        {
            return;
        }

        if (MovingToSelection)
        {
            // User has scrolled manually to this transform; stop snapping     
            if (IsInCameraSelection() && !SnapMode)
            {
                SetMovingToSelection(false);
            }

            // Pressing the camera, or a fling above MomentumThreshold, ends snapping and clears
            // the group flag.
            if (draggableCamera.IsPressed)
            {
                SetMovingToSelection(false);
                return;
            }

            if (HasReachedMomentumThreshold())
            {
                SetMovingToSelection(false);
                return;
            }
        }

        // Even when not snapping, a strong fling or a press leaves the camera alone for this
        // frame.
        if (HasReachedMomentumThreshold())
        {
            return;
        }

        if (draggableCamera.IsPressed)
        {
            return;
        }
        
        draggableCamera.DisableSpringMovement();

        var cameraTransform = draggableCamera.transform;

        // A horizontal list (scale.x > 0) aligns the camera's x with the item; otherwise a
        // vertical list aligns y. Only one axis moves.
        if (draggableCamera.scale.x > 0f)
        {
            var currentPosition = cameraTransform.position;

            Vector3 displacement = new Vector3(t.position.x, currentPosition.y, currentPosition.z);
            var distance = displacement - currentPosition;

            // A distance under 0.0001 units counts as arrived. Stable fires once, on the change
            // from moving to stopped, because IsMoving is cleared right after.
            if (distance.magnitude < 0.0001f)
            {
                if (IsMoving && Stable != null)
                {
                    Stable(this, System.EventArgs.Empty);
                }
                IsMoving = false;

                if (SnapMode)
                {
                    SnapMode = false;
                }
            }
            else
            {
                IsMoving = true;
            }

            if (HasReachedMinorMomentumThreshold())
            {
                float currentDirection = draggableCamera.currentMomentum.normalized.x;
                if (currentDirection != 0f)
                {
                    // distance has only an x part, so its normalized x is ±1. Momentum of (-3, 0)
                    // gives -1 while an item to the right gives +1, so a middle item waits for
                    // coasting to end. The first item still pulls back against leftward momentum,
                    // and the last against rightward.
                    if (distance.normalized.x != currentDirection)
                    {
                        if (!IsTipOrTail())
                        {
                            return;
                        }

                        if (IsTip() && currentDirection > 0.0f)
                        {
                            return;
                        }

                        if (IsTail() && currentDirection < 0.0f)
                        {
                            return;
                        }
                    }
                }
            }

            // Stored momentum is cleared so it does not carry into later frames.
            draggableCamera.currentMomentum = Vector2.zero;

            if (SnapMode)
            {
                draggableCamera.transform.position = displacement;
            }
            else
            {
                // SnapMode places the camera in one frame; otherwise SmoothDamp eases it over
                // about 0.3 s using cameraVelocity.
                draggableCamera.transform.position = Vector3.SmoothDamp(currentPosition, displacement, ref cameraVelocity, CenteringSmoothTime);
            }
        }
        else if (draggableCamera.scale.y > 0f)
        {
            var currentPosition = cameraTransform.position;

            Vector3 displacement = new Vector3(currentPosition.x, t.position.y, currentPosition.z);
            var distance = displacement - currentPosition;

            if (distance.magnitude < 0.0001f)
            {
                if (IsMoving && Stable != null)
                {
                    Stable(this, System.EventArgs.Empty);
                }
                IsMoving = false;
                SnapMode = false;
            }
            else
            {
                IsMoving = true;
            }

            // The vertical direction check applies only to middle items and ignores the size of
            // the momentum, so the first and last items always go on to centre.
            if (!IsTipOrTail())
            {
                float currentDirection = draggableCamera.currentMomentum.normalized.y;
                if (currentDirection != 0f)
                {
                    if (distance.normalized.y != currentDirection)
                    {
                        return;
                    }
                }
            }

            draggableCamera.currentMomentum = Vector2.zero;

            if (SnapMode)
            {
                draggableCamera.transform.position = displacement;
            }
            else
            {
                draggableCamera.transform.position = Vector3.SmoothDamp(currentPosition, displacement, ref cameraVelocity, CenteringSmoothTime);
            }
        }
    }

    private bool HasReachedMomentumThreshold()
    {
        return draggableCamera.currentMomentum.magnitude > MomentumThreshold;
    }

    private bool HasReachedMinorMomentumThreshold()
    {
        return draggableCamera.currentMomentum.magnitude > MinorMomentumThreshold;
    }

    private void SetMovingToSelection(bool movingToSelection)
    {
        // Sets both the instance flag and the group flag. When several items share a GroupId, the
        // last item to write decides the group flag.
        MovingToSelection = movingToSelection;
        CurrentGroup.MovingToSelection = movingToSelection;
    }

    private bool IsTip()
    {
        return dataContext.Index == 0;
    }

    private bool IsTail()
    {
        if (dataCollection == null) return false;

        return dataContext.Index == dataCollection.ItemsCount - 1;
    }

    private bool IsTipOrTail()
    {
        return IsTip() || IsTail();
    }
}
