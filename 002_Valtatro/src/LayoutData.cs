/*
 * Describes one track layout read from a binary stream: its flags and length, a row of partitions
 * holding props and segments, its lightmaps, and probability groups that decide which optional
 * items appear. Deserialize reads everything, and each partition registers a lightmap template for
 * each segment layer as it is read. Update then places the layout at a track distance, refreshes
 * its lightmaps and rolls the probability groups again. Distance lookups are made relative to that
 * placement.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

public class LayoutData
{
	/// <summary>
	/// Fixed layout width returned by Width; segmentLength reuses it when lightmap resolution is
	/// scaled by length.
	/// </summary>
	private const int layoutWidth = 18;
	private const int segmentLength = layoutWidth;

	public int SequenceIndex;
	private LayoutPartitionData[] partitions;
	private LightmapGroup lightmaps;
	private float[] probabilityGroups;
	private int[][] exclusiveProbabilities;
	private bool[] probabilityGroupStatus;
	private int lightmapWidth;

	public string Name { get; private set; }
	public int Difficulty { get; private set; }
	public bool IsBonus { get; private set; }
	public bool IsStart { get; private set; }
	public bool IsTransition { get; private set; }
	public float Length { get; private set; }
	public float Width { get {  return layoutWidth; } }
	public float Aspect { get {  return Width / Length; } }
	public float TrackDistance { get; private set; }
	public bool Mirror { get; private set; }
	public LightmapGroup Lightmaps { get { return lightmaps; } }

	public void Initialize()
	{
		InitializeLightMaps();
	}

	public void Update(float trackDistance, bool mirror = false)
	{
		// Partition lookups subtract this distance, and every call rolls again which probability
		// groups are active.
		TrackDistance = trackDistance;
		Mirror = mirror;
		UpdateLightmaps();
		UpdateProbabilityGroups();
	}

	public float GetNextTrackDistance()
	{
		// The following layout starts where this one ends.
		return TrackDistance + Length;
	}

	public bool ContainsTrackDistance(float distance)
	{
		int partitionIndex = GetPartitionIndex(distance - TrackDistance);
		return partitionIndex < partitions.Length;
	}

	public LayoutPartitionData GetPartition(float distance)
	{
		float z = distance - TrackDistance;
		return GetPartitionAt(z);
	}

	public LayoutPartitionData GetLastPartition()
	{
		return partitions[partitions.Length - 1];
	}

	public void RenderLightmaps()
	{
		lightmaps.RenderLightmaps();
	}

	public void ReturnLightmapsToPool()
	{
		lightmaps.ReturnToPool();
	}

	public Lightmap GetLightmap(int layer)
	{
		// Transition layouts have no lightmaps, so callers get null.
		if(IsTransition) {
			return null;
		}
		return lightmaps.GetLightmap(layer);
	}

	public void AddLightmapTemplate(SegmentData segment)
	{
		if(IsTransition) {
			return;
		}
		// There is one template per lightmap layer, and later segments on the same layer reuse it.
		if(lightmaps.HasLightmapTemplate(segment.LightmapLayer))
		{
			return;
		}
		// The lightmap resolution is scaled by length over width, and the height is the largest
		// power of two not above it. For example, a resolution of 256 with Length 36 gives a width
		// of 512 and a height of 512; with Length 30 it gives a width of about 426.7, log2 of
		// about 8.7, and a height of 256.
		float width = (float)lightmapWidth / segmentLength * Length; 
		int height = (int) Mathf.Pow(2, Mathf.Floor(Mathf.Log(width, 2)));
		lightmaps.AddLightmapTemplate(lightmapWidth, height, segment.LightmapLayer);	
	}

	public float GetVerticalOffset()
	{		
		int len = partitions.Length - 1;
		// Scans partitions from last to first, and the segments in each in order, returning the y
		// of the first flagged segment it finds; it returns 0 when none is flagged.
		for(int n = len; n >= 0; n--)
		{
			LayoutPartitionData partition = partitions[n];
			foreach(SegmentData segment in partition.Segments)
			{
				if(segment.ApplyVerticalOffset)
				{
					return segment.Position.y;
				}
			}
		}
		return 0f;
	}

	public bool IsProbabilityGroupActive(int index)
	{
		// A negative group index marks an item with no group, which is always active.
		return index < 0 ? true : probabilityGroupStatus[index];
	}



	private void InitializeLightMaps()
	{
		if(IsTransition) {
			return;
		}
		lightmaps = new LightmapGroup();		
		// The lightmap width follows the resolution from the quality setting.
		lightmapWidth = Singleton<Quality.QualityManager>.Instance.LightmapResolution;
	}

	private int GetPartitionIndex(float z)
	{
		// Rounds to the nearest partition, so z of 1.4 times Size gives index 1 and 1.6 times Size
		// gives 2.
		return Mathf.RoundToInt(z / LayoutPartition.Size);
	}
	
	private LayoutPartitionData GetPartitionAt(float z)
	{
		int index = GetPartitionIndex(z);
		// Outside the partition range the lookup yields null.
		if(index < 0 || index >= partitions.Length)
		{
			return null;
		}
		return partitions[index];
	}

	private void UpdateLightmaps()
	{
		if(IsTransition) {
			return;
		}
		lightmaps.UpdateLightmaps(this);
	}

	private void UpdateProbabilityGroups()
	{
		for(int n = 0; n < probabilityGroups.Length; n++)
		{
			// Each group turns on on its own when a uniform roll is at most its probability, so a
			// probability of 1 always turns it on.
			probabilityGroupStatus[n] = UnityEngine.Random.value <= probabilityGroups[n];
		}
		// Each exclusive list keeps at most one group on. For example, with list {3, 5, -1} and
		// both 3 and 5 rolled on, each of the three entries is picked with chance 1/3, and picking
		// -1 leaves both off. A group rolled off is not a candidate, and lists are applied in
		// order.
		foreach(int[] exclusiveProbabilityGroupList in exclusiveProbabilities)
		{
			List<int> availableList = new List<int>();
			foreach(int exclusiveIndex in exclusiveProbabilityGroupList)
			{
				if(exclusiveIndex < 0 || probabilityGroupStatus[exclusiveIndex] == true)
				{
					availableList.Add(exclusiveIndex);
				}
			}
			foreach(int exclusiveIndex in exclusiveProbabilityGroupList)
			{
				if(exclusiveIndex >= 0)
				{
					probabilityGroupStatus[exclusiveIndex] = false;
				}
			}
			if(availableList.Count > 0)
			{
				int randomIndex = UnityEngine.Random.Range(0, availableList.Count);
				int indexToKeep = availableList[randomIndex];
				if(indexToKeep >= 0)
				{
					probabilityGroupStatus[indexToKeep] = true;
				}
			}
		}
	}

	public void Deserialize(BinaryReader reader, PropManager propManager, SegmentManager segmentManager)
	{
		Initialize();

		// Fields must be read in the exact order the layout data was written; any mismatch shifts
		// every later value.
		Name = reader.ReadString();
		Difficulty = reader.ReadInt32();
		IsBonus = reader.ReadBoolean();
		IsStart = reader.ReadBoolean();
		IsTransition = reader.ReadBoolean();
		Length = reader.ReadSingle();

		// Read probabilities
		DeserializeProbabilities(reader);

		// Partitions
		int partitionLen = reader.ReadInt32();
		partitions = new LayoutPartitionData[partitionLen];
		for(int n = 0; n < partitionLen; n++)
		{
			// Define partition instance
			LayoutPartitionData data = new LayoutPartitionData();
			data.Deserialize(reader, propManager, segmentManager, this);
			// Each partition's Z is its index times LayoutPartition.Size, the same spacing
			// GetPartitionIndex divides by.
			data.Z = n * LayoutPartition.Size;
			partitions[n] = data;
		}
	}

	private void DeserializeProbabilities(BinaryReader reader)
	{
		// Read probability groups
		int probabilityLen = reader.ReadInt32();
		probabilityGroups = new float[probabilityLen];
		// The status array has one slot per group, so both arrays are indexed by group number.
		probabilityGroupStatus = new bool[probabilityLen];
		for(int n = 0; n < probabilityLen; n++) 
		{
			probabilityGroups[n] = reader.ReadSingle();
		}
		
		// Read exclusive lists
		int exclusiveLen = reader.ReadInt32();
		exclusiveProbabilities = new int[exclusiveLen][];
		for(int i = 0; i < exclusiveLen; i++)
		{
			// Each exclusive list is prefixed by its length and holds group indices; a negative
			// entry, if picked, leaves every group of that list off.
			int innerLen = reader.ReadInt32();
			exclusiveProbabilities[i] = new int[innerLen];
			for(int j = 0; j < innerLen; j++)
			{
				exclusiveProbabilities[i][j] = reader.ReadInt32();
			}
		}
	}
}
