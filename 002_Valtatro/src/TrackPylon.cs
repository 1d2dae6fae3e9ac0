/*
 * A track section placed every DistanceBetween units along the path, set below the track and
 * turned to follow the path's direction. SetPathIndex repositions it only when the index changes.
 */
using UnityEngine;

public class TrackPylon : TrackSection
{
    public float DistanceBelowTrack = 5;
    public float DistanceBetween = 200;

    private int pathIndex = -1;
    private Track track;
    private TrackPath path;

    public override void Initialize(int sectionCount)
    {
        track = GameObject.Find("Track").GetComponent<Track>();
        path = track.Path;
    }

    public override float GetSectionDepth()
    {
        return DistanceBetween;
    }

    public void SetPathIndex(int index)
    {
        if (pathIndex == index)
            return;

        pathIndex = index;
        UpdatePylon();
    }

    private void UpdatePylon()
    {
        // Index 3 with DistanceBetween 200 gives path distance 600, placed DistanceBelowTrack
        // under the path plus the track's vertical offset there.
        float distance = pathIndex * DistanceBetween;
        Vector3 p = path.GetPoint(distance, 0, -DistanceBelowTrack);
        p.y += track.GetVerticalOffset(distance);

        Vector3 p0 = path.GetPoint(pathIndex * DistanceBetween + 5);
        p0.y = 0;

        Vector3 p1 = path.GetPoint(pathIndex * DistanceBetween - 5);
        p1.y = 0;

        // Direction from points 5 units either side, both flattened to y 0 so slope does not tilt
        // the pylon.
        Vector3 v = p0 - p1;

        // The angle is in degrees, and its sign follows v.x to tell left turns from right.
        float rotation = Vector3.Angle(Vector3.forward, v);
        if (v.x < 0)
            rotation = -rotation;

        transform.localPosition = p;
        transform.localRotation = Quaternion.identity;
        transform.Rotate(Vector3.up, rotation);
    }
}
