/*
 * Places a sign at a track-space position plus an offset mirrored at random to either side. Place
 * converts that to world space with the track's vertical offset and turns the sign to face along
 * the path.
 */
using UnityEngine;

public class TrackSign : MonoBehaviour
{
	public Vector3 TrackPlacementOffset;
	public Vector3 TrackPosition;

	public void Place(Vector3 p)
    {
        Vector3 offset = TrackPlacementOffset;

        if (UnityEngine.Random.value > 0.5f)
            offset.x = -offset.x;

        TrackPosition = p + offset;

        // update the sign position
        Vector3 worldPosition = Singleton<Track>.Instance.Path.GetPoint(TrackPosition, 1, 1);
        worldPosition.y += Singleton<Track>.Instance.GetVerticalOffset(TrackPosition.z);
        transform.position = worldPosition;

        // update the sign orientation
        Quaternion rotation = Singleton<Track>.Instance.Path.GetRotationFacing(p.z, p.x, 0, 1);
        transform.rotation = rotation;
    }
}
