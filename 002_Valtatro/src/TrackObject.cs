/*
 * Base class for objects that report a position in track coordinates, such as the track's target.
 */
using UnityEngine;

public abstract class TrackObject : MonoBehaviour
{
    public abstract Vector3 TrackPosition
    {
        get;
    }
}
