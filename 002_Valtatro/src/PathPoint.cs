/*
 * Holds one point on the track path together with its tangent and binormal directions.
 */
using UnityEngine;

public struct PathPoint
{
    public Vector3 Point;
    public Vector3 Tangent;
    public Vector3 Binormal;

    public PathPoint(Vector3 point, Vector3 tangent, Vector3 binormal)
    {
        Point = point;
        Tangent = tangent;
        Binormal = binormal;
    }
}
