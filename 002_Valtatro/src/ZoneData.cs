/*
 * Holds a segment zone's Min and Max corners, read as six floats, plus a copy of the segment's
 * HillScale; GetZone builds a new Zone from these three on each call.
 */
using System.IO;
using UnityEngine;

public class ZoneData 
{
	public Vector3 Min { get; private set; }
	public Vector3 Max { get; private set; }
	public float HillScale { get; private set; }

	public Zone GetZone()
	{
		return new Zone(Min, Max, HillScale);
	}

	public void Deserialize(BinaryReader reader, SegmentData segment)
	{
		// Hill
		HillScale = segment.HillScale;

		// Min
		float minX = reader.ReadSingle();
		float minY = reader.ReadSingle();
		float minZ = reader.ReadSingle();
		Min = new Vector3(minX, minY, minZ);

		// Max
		float maxX = reader.ReadSingle();
		float maxY = reader.ReadSingle();
		float maxZ = reader.ReadSingle();
		Max = new Vector3(maxX, maxY, maxZ);
	}
}
