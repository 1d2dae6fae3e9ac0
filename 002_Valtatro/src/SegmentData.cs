/*
 * Reads one segment placement from the layout stream: its asset index, lightmap layers,
 * probability group, hill and offset settings, position, and a counted list of zones. HillScale is
 * read before the zones because each zone copies it.
 */
using System.IO;
using UnityEngine;

public class SegmentData
{
	public ZoneData[] Zones;

	public Segment Segment { get; private set; }
	public bool DrawShadow { get; private set; }
	public int LightmapLayer { get; private set; }
	public int TargetLightmapLayer { get; private set; }
	public int ProbabilityGroup { get; private set; }
	public float HillScale { get; private set; }
	public float BaseHillScale { get; private set; }
	public bool ApplyVerticalOffset { get; private set; }
	public Vector3 Position { get; private set; }

	public virtual bool IsActiveInLayout(LayoutData layoutData)
	{
		return layoutData.IsProbabilityGroupActive(ProbabilityGroup);
	}

	public void Deserialize(BinaryReader reader, SegmentManager segmentManager)
	{
		// Segment and lightmap data
		int segmentIndex = reader.ReadInt32();
		// A negative index means no segment asset; any other value indexes SegmentManager's
		// Segments table.
		Segment = segmentIndex < 0 ? null : segmentManager.Segments[segmentIndex];
		DrawShadow = reader.ReadBoolean();
		// LightmapLayer selects which lightmap template the owning layout creates for this
		// segment.
		LightmapLayer = reader.ReadInt32();
		TargetLightmapLayer = reader.ReadInt32();
		ProbabilityGroup = reader.ReadInt32();

		// Collision settings
		HillScale = reader.ReadSingle();
		BaseHillScale = reader.ReadSingle();
		// LayoutData.GetVerticalOffset uses the y of the last flagged segment as the layout's
		// offset.
		ApplyVerticalOffset = reader.ReadBoolean();

		// Position
		float x = reader.ReadSingle();
		float y = reader.ReadSingle();
		float z = reader.ReadSingle();
		Position = new Vector3(x, y, z);

		// Zones
		int zoneLen = reader.ReadInt32();
		Zones = new ZoneData[zoneLen];
		for(int n = 0; n < zoneLen; n++)
		{
			ZoneData data = new ZoneData();
			data.Deserialize(reader, this);
			Zones[n] = data;
		}
	}
}
