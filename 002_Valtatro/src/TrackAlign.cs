/*
 * Turns its object about the vertical axis so that it follows the main camera's horizontal
 * direction from the origin, applied on top of the rotation it started with.
 */
using UnityEngine;

public class TrackAlign : MonoBehaviour
{
    private Quaternion rotation;

    private Track track;

    private void Start()
    {
        track = GameObject.Find("Track").GetComponent<Track>();
        rotation = transform.rotation;
    }

    private void Update()
    {
        TrackObject target = track.Target;
        if(target == null)
        {
            return;
        }

        if(!Camera.main)
        {
            return;
        }

        Vector3 pos = Camera.main.transform.position;
        pos.y = 0;

        // Zeroing y keeps both vectors horizontal, so the resulting rotation is a yaw measured
        // from +X.
        Quaternion newRot = Quaternion.FromToRotation(Vector3.right, pos);
        transform.rotation = newRot * rotation;
    }
}
