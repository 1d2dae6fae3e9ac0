/*
 * Holds a Z value, the vertex indices collected for it, and a PathPoint.
 */
using System.Collections.Generic;
using UnityEngine;

public struct ZPoint
{
    public ZPoint(float z) : this()
    {
        Z = z;
        // Copies of this struct share one list, and default(ZPoint) has no list at all.
        VertexIndices = new List<int>();
    }

    public float Z { get; private set; }

    public List<int> VertexIndices { get; private set; }

    public void AddVertexIndex(int i)
    {
        VertexIndices.Add(i);
    }

    public PathPoint Point;
}
