/*
 * A pooled track piece, reporting the path length each piece spans.
 */
using UnityEngine;

public abstract class TrackSection : MonoBehaviour
{
    public abstract void Initialize(int sectionCount);
    public abstract float GetSectionDepth();
}
