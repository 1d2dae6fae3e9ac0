/*
 * Holds the props, segments and lightmaps that fall in one z slice of a layout. While a layout is
 * built, Layout fills Props and Segments and Serialize writes them out. During play, ReturnToPool
 * hands every object back to its pool, removes the segments' zones from the track and clears the
 * lists so the instance can be reused.
 */
using System.Collections.Generic;
using System.IO;
using UnityEngine;

public class LayoutPartition
{
	/// <summary>
	/// Public static and not const, so a change affects every partition; Layout uses it both to
	/// count and to index partitions, which changes the serialized partition layout.
	/// </summary>
	public static float Size = 2.0f;
	
	public List<GameObject> Props { get; private set; }
	public List<GameObject> Segments { get; private set; }
	public List<Lightmap> Lightmaps { get; private set; }
	public LayoutPartitionData PartitionData { get; private set; }
	public Layout Layout { get; private set; }
	public LayoutData LayoutData { get; private set; }
	public bool LayoutEnd { get; private set; }
	public bool Mirrored { get; private set; }
	
	public float Z;

	public LayoutPartition()
	{
		Props = new List<GameObject>();
		Segments = new List<GameObject>();
		Lightmaps = new List<Lightmap>();

		LayoutEnd = false;
	}
	
	public void SetLayout(Layout layout)
	{
		Layout = layout;
	}
	
	public void SetLayoutData(LayoutData layoutData)
	{
		LayoutData = layoutData;
	}
	
	public void SetPartitionData(LayoutPartitionData partitionData)
	{
		PartitionData = partitionData;
	}

	public void SetLayoutEnd()
	{
		LayoutEnd = true;
	}

	public void SetMirrored(bool mirrored)
	{
		Mirrored = mirrored;
	}

	public void AddProp(GameObject prop)
	{
		Props.Add(prop);
	}
	
	public void AddSegment(GameObject segment)
	{
		Segments.Add(segment);
	}

	public void AddLightmap(Lightmap lightmap)
	{
		Lightmaps.Add(lightmap);
	}

	public void AddLightmaps(LightmapGroup lightmaps)
	{
		lightmaps.AddLightmapsToPartition(this);
	}

	public void ReturnToPool(Track track)
	{
		foreach (GameObject prop in Props)
		{
			Singleton<ObjectPool>.Instance.ReturnObject(prop);
		}

		foreach (GameObject segment in Segments)
		{
			Singleton<ObjectPool>.Instance.ReturnObject(segment);

			Segment segmentObject = segment.GetComponent<Segment>();
			track.RemoveZones(segmentObject.Zones);
		}

		foreach (var lightmap in Lightmaps)
		{
			Singleton<LightmapPool>.Instance.ReturnLightmap(lightmap);
		}
		
		// LayoutEnd is reset along with the lists so a reused partition starts unmarked.
		LayoutEnd = false;
		Props.Clear();
		Segments.Clear();
		Lightmaps.Clear();
	}
	
	/// <summary>
	/// Writes the prop count and each prop, then the segment count and each segment, passing the
	/// owning layout to each.
	/// </summary>
	public void Serialize(BinaryWriter writer, PropManager propManager, SegmentManager segmentManager)
	{
		writer.Write(Props.Count);
		foreach (GameObject prop in Props)
		{
			Prop propComponent = prop.GetComponent<Prop>();
			propComponent.Serialize(writer, propManager, Layout);
		}
		
		writer.Write(Segments.Count);
		foreach (GameObject segment in Segments)
		{
			Segment segmentComponent = segment.GetComponent<Segment>();
			segmentComponent.Serialize(writer, segmentManager, Layout);
		}
	}
}
