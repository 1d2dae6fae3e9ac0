/*
 * Computes a follow position and tilt over the track for one object. Each Update takes the zone
 * surface point and normal from Track, lets a downward physics hit replace them when the hit is
 * higher, and records the nearest colliders below and above. The position is the chosen surface
 * point raised by height. The rotation eases toward the surface normal, faster the closer the
 * object is to that height.
 */
using UnityEngine;

public class TrackFollower
{
    public TrackFollower(Track track, float height, float slopeFollowRate, float slopeFollowHeight)
    {
        this.track = track;
        this.height = height;
        this.slopeFollowRate = slopeFollowRate;
        this.slopeFollowHeight = slopeFollowHeight;

        rotation = Quaternion.identity;
    }

    public Vector3 Position
    {
        get { return position; }
    }
    public Quaternion Rotation
    {
        get { return rotation; }
    }
    public GameObject ObjectBelow
    {
        get;
        private set;
    }
    public GameObject ObjectAbove
    {
        get;
        private set;
    }
    public float DistanceBelow
    {
        get;
        private set;
    }
    public float DistanceAbove
    {
        get;
        private set;
    }

    private Track track;
    private float height;

    private Vector3 position;
    private Quaternion rotation;

    private float slopeFollowRate;
    private float slopeFollowHeight;

    public void Update(float dt, Vector3 velocity, Vector3 worldPosition, Vector3 trackPosition)
    {
        Vector3 trackPoint;
        Vector3 normal;

        // When falling, the downward ray starts one frame's drop higher: a vertical velocity of
        // -10 with dt 0.02 starts it 0.2 above. This catches surfaces the object moved past during
        // the frame.
        Vector3 raycastStart = Vector3.up * (-velocity.y * dt);

        trackPoint = track.GetPoint(trackPosition);
        normal = track.GetNormal(trackPosition);

        LayerMask mask = Singleton<GameManager>.Instance.Player.RaycastMask;

        RaycastHit hitInfo;
        bool col = Physics.Raycast(worldPosition + raycastStart, Vector3.down, out hitInfo, float.PositiveInfinity, mask);

        RaycastHit hitInfo2;
        bool col2 = Physics.Raycast(worldPosition, Vector3.up, out hitInfo2, float.PositiveInfinity, mask);

        if(col)
        {
            // The physics hit only wins when it lies above the track surface point, for example an
            // object standing on the track.
            if(hitInfo.point.y > trackPoint.y)
            {
                trackPoint = hitInfo.point;
                normal = hitInfo.normal;
            }

            ObjectBelow = hitInfo.collider.gameObject;
            // The distance is measured from the object's own position, not from the raised ray
            // start, and is -1 when nothing is hit.
            DistanceBelow = Mathf.Abs(worldPosition.y - hitInfo.point.y);
        }
        else
        {
            ObjectBelow = null;
            DistanceBelow = -1;
        }

        if(col2)
        {
            ObjectAbove = hitInfo2.collider.gameObject;
            DistanceAbove = Mathf.Abs(worldPosition.y - hitInfo2.point.y);
        }
        else
        {
            ObjectAbove = null;
            DistanceAbove = -1;
        }

        position = trackPoint + Vector3.up * height;

        float vD = Mathf.Max(0, worldPosition.y - position.y);
        // The tilt rate fades out as the object rises above its follow height. With
        // slopeFollowHeight 2 and 0.5 above, r is 1.5, and with a rate of 4 and dt 0.02 the slerp
        // step is 0.12.
        float r = Mathf.Max(0, slopeFollowHeight - vD);

        rotation = Quaternion.Slerp(rotation, Quaternion.FromToRotation(Vector3.up, normal), dt * r * slopeFollowRate);
    }
}
