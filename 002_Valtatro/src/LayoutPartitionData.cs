/*
 * Reads one partition of a layout. It first reads a counted list of props, each created by
 * PropDataFactory from its type code before its fields are read. It then reads a counted list of
 * segments, each of which registers a lightmap template for its layer on the owning layout as it
 * is read.
 */
using System.IO;
using UnityEngine;

public class LayoutPartitionData
{
	public float Z;

	public LayoutData Layout { get; private set; }
	public PropData[] Props { get; private set; }
	public SegmentData[] Segments { get; private set; }

	public void Deserialize(BinaryReader reader, PropManager propManager, SegmentManager segmentManager, LayoutData layoutData)
	{
		Layout = layoutData;

		// Define props
		int propsLen = reader.ReadInt32();
		Props = new PropData[propsLen];
		for(int n = 0; n < propsLen; n++)
		{
			Prop.PropType propType = (Prop.PropType)reader.ReadInt32();
			PropData info = PropDataFactory.CreatePropData(propType);
			info.Deserialize(reader, propManager);
			Props[n] = info;
		}

		// Define segments
		int segmentsLen = reader.ReadInt32();
		Segments = new SegmentData[segmentsLen];		
		for(int n = 0; n < segmentsLen; n++)
		{
			SegmentData info = new SegmentData();
			info.Deserialize(reader, segmentManager);
			Segments[n] = info;
			layoutData.AddLightmapTemplate(info);
		}
	}
}
