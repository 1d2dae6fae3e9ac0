using UnityEngine;

// Constantly updates the transform so it is "attached" to the track.
public class FollowTrackTarget : MonoBehaviour
{
    private Track track;

	private void Start()
    {
        track = GameObject.Find("Track").GetComponent<Track>();
        UpdateTransform();
	}

	private void Update()
    {
        UpdateTransform();
	}

    /// <summary>
    /// Zeroing y before the lookup keeps this object on the track surface regardless of the
    /// target's height.
    /// </summary>
    private void UpdateTransform()
    {
        Vector3 p = track.Target.TrackPosition;
        p.y = 0;
        transform.position = track.Path.GetPoint(p, 0, 1);
    }
}
