using UnityEngine;

/// <summary>
/// Enumeration to hold what camera mode we are using.
/// </summary>
public enum CameraMode
{
    /// <summary>
    /// FollowPlayer is 0, so an unset CameraMode field defaults to it.
    /// </summary>
    FollowPlayer,
    FollowTrack,
    FixedPosition,
    Transition
}
