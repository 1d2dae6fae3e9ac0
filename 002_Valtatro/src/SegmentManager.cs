using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// The segment prefabs. Layout files store indices into Segments, so the order must stay as it was
/// when they were written.
/// </summary>
public class SegmentManager : MonoBehaviour
{
	public Segment[] Segments;

	Dictionary<string, int> segmentIndices;

	/// <summary>
	/// Must run before any lookup, or segmentIndices is null.
	/// </summary>
	public void Initialize()
	{
		segmentIndices = new Dictionary<string, int>();
		for (int i = 0; i < Segments.Length; ++i)
		{
			Segment segment = Segments[i];
			if (segment == null) continue;

			// Later duplicates of a name overwrite earlier ones; null slots are skipped.
			segmentIndices[segment.name] = i;
		}
	}

	public int GetSegmentIndex(string name)
	{
		if (!segmentIndices.ContainsKey(name))
		{
			return -1;
		}
		return segmentIndices[name];
	}
}
