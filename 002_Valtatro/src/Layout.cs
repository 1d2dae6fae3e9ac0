/*
 * Builds, analyses and exports a track layout made of segment and prop child objects. Initialize
 * measures how far the segments reach along z. It then makes one LayoutPartition per 2-unit slice
 * of that length and files props and segments into the slice nearest their z position. Analyze and
 * Serialize both call Initialize first, so the partitions match the current hierarchy. The
 * prop-swapping methods walk the "Props" subtree recursively and build replacements from other
 * prefabs while copying per-prop settings; they reparent and destroy only after the walk finishes.
 */
using UnityEngine;
using System.Collections.Generic;
using System.IO;

public class Layout : MonoBehaviour
{
	private const int layoutWidth = 18;
	/// <summary>
	/// Half of this pads the measured length, and Analyze multiplies both the length and the
	/// partition width by it.
	/// </summary>
	private const int segmentLength = 18;
	private const int lightmapWidth = 128;

	public int Difficulty = 1;
	public bool IsBonus;
	public bool IsStart;
	public bool IsTransition;
	public float[] ProbabilityGroups;
	public ExclusiveProbabilityGroups[] ExclusiveProbabilities;

	[System.Serializable]
	public class ExclusiveProbabilityGroups
	{
		public int[] ProbabilityGroups;
	}

	/// <summary>
	/// Furthest segment z plus half a segment length; set by InitializeLength, it sizes the
	/// partition array.
	/// </summary>
	private float length;
	/// <summary>
	/// Indexed by Mathf.RoundToInt(z / LayoutPartition.Size) and rebuilt from scratch on each
	/// Initialize.
	/// </summary>
	private LayoutPartition[] partitions;
	
	/// <summary>
	/// The order matters: the partition count depends on length, and props and segments need the
	/// partitions to exist before they can be filed.
	/// </summary>
	public void Initialize()
	{
		InitializeLength();
		InitializePartitions();
		InitializeProps();
		InitializeSegments();
	}

	public GameObject GetNewPrefab(LayoutManager layoutManager)
	{
		// Clones the whole layout object; the name is reset because Instantiate appends a clone
		// suffix to it.
		GameObject newPrefab = (GameObject)Instantiate(gameObject);
		newPrefab.name = name;
		
		Transform props = newPrefab.transform.Find("Props");
		UpdatePrefab(layoutManager, props);
		
		return newPrefab;
	}
	
	public void ReplaceProp(GameObject propToReplace, GameObject propReplaceWith, float scaleAdjustment)
	{
		Transform props = transform.Find("Props");
		ReplaceProp(props, propToReplace, propReplaceWith, scaleAdjustment);
	}
	
	public LayoutAnalysis Analyze(bool log = false)
	{
		Initialize();
		
		// The length is scaled by segmentLength: length 30 gives 540, and each partition width is
		// 2 * 18 = 36.
		float length  = this.length * segmentLength;
		
		float totalProps = 0f;
		float maxProps = 0f;
		foreach (LayoutPartition partition in partitions)
		{
			float props = partition.Props.Count;
			totalProps += props;
			
			float partitionWidth = LayoutPartition.Size * segmentLength;
			float density = props / partitionWidth;
			
			// maxProps holds the highest per-partition density, not a prop count: 9 props in one
			// partition give 9 / 36 = 0.25.
			maxProps = Mathf.Max(maxProps, density);
		}
		
		// Total props over the scaled length: 27 props over 540 give 0.05.
		float averageDensity = totalProps / length;
		
		
		if (log)
			Debug.Log("Max Density = " + maxProps + ", Average Density = " + averageDensity);
			
		return new LayoutAnalysis(name, maxProps, averageDensity);
	}
	
	private void UpdatePrefab(LayoutManager layoutManager, Transform parent)
	{
		// Changes are collected and applied after the loop, so the children being enumerated are
		// not reparented or destroyed mid-iteration.
		List<Transform> toDestroy = new List<Transform>();
		List<Transform> toMove = new List<Transform>();
		
		foreach (Transform child in parent)
		{
			Prop oldProp = child.transform.GetComponent<Prop>();
			// Children without a Prop are containers and are searched recursively.
			if (oldProp == null)
			{
				UpdatePrefab(layoutManager, child);
				continue;
			}
			
			string name = child.name;
			PropManager propManager = layoutManager.PropManager;
			// The lookup uses the child's name, so prop instances must keep their prefab names;
			// children with no matching prefab are left as they are.
			GameObject propPrefab = propManager.GetPropObject(name);
			if (propPrefab == null)
				continue;
			
			GameObject newProp = (GameObject)Instantiate(propPrefab);
			newProp.name = propPrefab.name;
			
			// The new instance has no parent yet, so these local values act as world values until
			// the reparenting below.
			newProp.transform.localPosition = child.localPosition;
			newProp.transform.localRotation = child.localRotation;
			newProp.transform.localScale = child.localScale;
			
			Prop prop = newProp.GetComponent<Prop>();
			prop.HillScale = oldProp.HillScale;
			prop.HillAngleScale = oldProp.HillAngleScale;
			prop.ProbabilityGroup = oldProp.ProbabilityGroup;
			prop.TargetLightmapLayer = oldProp.TargetLightmapLayer;
			prop.DrawShadow = oldProp.DrawShadow;
			prop.Hitable = oldProp.Hitable;
			
			PowerUpPickup oldPowerUp = child.transform.GetComponent<PowerUpPickup>();
			PowerUpPickup newPowerUp = newProp.GetComponent<PowerUpPickup>();
			if (oldPowerUp != null && newPowerUp != null)
			{
				newPowerUp.Type = oldPowerUp.Type;
				newPowerUp.AlwaysActive = oldPowerUp.AlwaysActive;
			}
			
			toMove.Add(prop.transform);
			toDestroy.Add(child);
		}
		
		foreach (Transform obj in toMove)
		{			
			// Setting parent keeps the world position and recomputes the local values, so the
			// values are captured first and restored afterwards to place the prop relative to
			// parent exactly as the old child was.
			Vector3 localPosition = obj.localPosition;
			Quaternion localRotation = obj.localRotation;
			Vector3 localScale = obj.localScale;
			
			obj.parent = parent;
			obj.localPosition = localPosition;
			obj.localRotation = localRotation;
			obj.localScale = localScale;
		}
		
		foreach (Transform obj in toDestroy)
		{
			// Removes each old prop immediately, before the method returns.
			DestroyImmediate(obj.gameObject);
		}
	}
	
	/// <summary>
	/// Replaces each Prop whose object name equals propToReplace's name anywhere under parent.
	/// Other children, including props with other names, are searched recursively. The scale is
	/// multiplied by scaleAdjustment: scale (1,1,1) with 1.5 gives (1.5,1.5,1.5).
	/// </summary>
	public void ReplaceProp(Transform parent, GameObject propToReplace, GameObject propReplaceWith, float scaleAdjustment)
	{
		List<GameObject> newProps = new List<GameObject>();
		List<GameObject> oldProps = new List<GameObject>();
		
		foreach (Transform child in parent)
		{
			Prop oldProp = child.transform.GetComponent<Prop>();
			if (oldProp == null || oldProp.name != propToReplace.name)
			{
				ReplaceProp(child, propToReplace, propReplaceWith, scaleAdjustment);
				continue;
			}
			
			GameObject newProp = (GameObject)Instantiate(propReplaceWith);
			newProp.name = propReplaceWith.name;
			
			Prop prop = newProp.GetComponent<Prop>();
			prop.HillScale = oldProp.HillScale;
			prop.HillAngleScale = oldProp.HillAngleScale;
			prop.ProbabilityGroup = oldProp.ProbabilityGroup;
			prop.TargetLightmapLayer = oldProp.TargetLightmapLayer;
			prop.DrawShadow = oldProp.DrawShadow;
			prop.Hitable = oldProp.Hitable;
			
			newProps.Add(newProp);
			oldProps.Add(child.gameObject);
		}
		
		// Applied after the walk for the same reason as in UpdatePrefab; the parent is set first,
		// so the local values that follow are in the old prop's parent space.
		for (int i = 0; i < newProps.Count; i++)
		{
			GameObject oldProp = oldProps[i];
			GameObject newProp = newProps[i];
			newProp.transform.parent = oldProp.transform.parent;
			newProp.transform.localPosition = oldProp.transform.localPosition;
			newProp.transform.localRotation = oldProp.transform.localRotation;
			newProp.transform.localScale = oldProp.transform.localScale * scaleAdjustment;
			
			DestroyImmediate(oldProp);
		}
	}
	
	private void InitializePartitions()
	{
		// One partition per slice from z 0 to length inclusive: length 30 gives RoundToInt(15) + 1
		// = 16 partitions.
		int numPartitions = GetPartitionIndex(length) + 1;
		partitions = new LayoutPartition[numPartitions];
		for (int i = 0; i < numPartitions; i++)
		{
			LayoutPartition partition = new LayoutPartition();
			partition.SetLayout(this);
			partitions[i] = partition;
		}
	}

	private void InitializeProps()
	{
		Transform propsTransform = transform.Find("Props");
		InitializePropGroup(propsTransform);
	}
	
	/// <summary>
	/// propGroup is the first PropGroup found on the path down from Props; once set, it is
	/// forwarded unchanged, so PropGroups nested deeper are not used. Props are leaves, and their
	/// children are not visited.
	/// </summary>
	private void InitializePropGroup(Transform parent, PropGroup propGroup = null)
	{
		foreach (Transform child in parent)
		{			
			Prop prop = child.GetComponent<Prop>();
			if (prop == null)
			{
				PropGroup propGroupComponent = null;
				if (propGroup == null)
					propGroupComponent = child.GetComponent<PropGroup>();
				else
					propGroupComponent = propGroup;
				
				InitializePropGroup(child, propGroupComponent);
				continue;
			}
			
			if (propGroup != null)
				prop.SetPropGroup(propGroup);
			
			float z = child.transform.position.z;
			LayoutPartition partition = GetPartitionAt(z);
			partition.AddProp(child.gameObject);
		}
	}
	
	private void InitializeSegments()
	{
		Transform segmentsTransform = transform.Find("Segments");
		InitializeSegmentGroup(segmentsTransform);
	}
	
	private void InitializeSegmentGroup(Transform segmentGroup)
	{
		foreach (Transform child in segmentGroup)
		{
			// SegmentGroup-tagged children are recursed into; any other child is a holder whose
			// Segment-tagged child is the segment and whose Zones child supplies the zones.
			if (child.tag == "SegmentGroup")
			{
				InitializeSegmentGroup(child);
				continue;
			}
			
			Transform segment = GetSegment(child);
			
			float z = segment.position.z;
			LayoutPartition partition = GetPartitionAt(z);
			partition.AddSegment(segment.gameObject);
			
			Segment segmentComponent = segment.GetComponent<Segment>();
			// The group comes from the parent being walked, which is the Segments root at the top
			// level.
			SegmentGroup segmentGroupComponent = segmentGroup.GetComponent<SegmentGroup>();
			segmentComponent.SetSegmentGroup(segmentGroupComponent);

			segmentComponent.SetZones(GetZones(child.Find("Zones"), segmentComponent));
		}
	}
	
	private void InitializeLength()
	{
		// Moves the layout to zero in its parent's space before the children's world z values are
		// read.
		transform.localPosition = Vector3.zero;
		
		Transform segmentGroup = transform.Find("Segments");
		length = FindLength(segmentGroup, 0);
		
		// Pads by half a segment (integer 18 / 2 = 9): a furthest segment at z 21 gives length 30.
		length += segmentLength / 2;
	}
	
	/// <summary>
	/// Returns the largest world z among objects whose names contain "Segment", recursing into
	/// SegmentGroup-tagged children. maxLength carries the running maximum through the recursion
	/// and starts at 0, so negative z never counts.
	/// </summary>
	private float FindLength(Transform segmentGroup, float maxLength)
	{
		foreach (Transform child in segmentGroup)
		{
			if (child.tag == "SegmentGroup")
			{
				maxLength = FindLength(child, maxLength);
				continue;
			}
			
			if (!child.name.Contains("Segment"))
				continue;

			maxLength = Mathf.Max(maxLength, child.position.z);
		}
		
		return maxLength;
	}
	
	/// <summary>
	/// Returns null, not an empty list, when the holder has no Zones child; each zone takes the
	/// segment's hill scale.
	/// </summary>
	private List<Zone> GetZones(Transform zones, Segment segment)
	{		
		if (zones == null)
			return null;

		List<Zone> zoneList = new List<Zone>();
		
		foreach (Transform zone in zones)
		{
			BoxCollider box = zone.GetComponent<BoxCollider>();
			
			// Adds the collider center and half size to the zone's world position: position
			// (0,0,10), center (0,1,0) and size (4,2,6) give min (-2,0,7) and max (2,2,13).
			Vector3 position = zone.position;
			Vector3 center = box.center;
			Vector3 size = box.size * 0.5f;
			
			Zone newZone = new Zone(position + center - size, position + center + size, segment.GetHillScale());
			zoneList.Add(newZone);
		}
		
		return zoneList;
	}
	
	/// <summary>
	/// Returns the first direct child tagged Segment, or null if there is none.
	/// </summary>
	private Transform GetSegment(Transform parent)
	{
		foreach (Transform child in parent)
		{
			if (child.tag == "Segment")
				return child;
		}
		
		return null;
	}
	
	private LayoutPartition GetPartitionAt(float z)
	{
		int index = GetPartitionIndex(z);
		// Returns null for z outside the partition array.
		if (index < 0 || index >= partitions.Length)
			return null;
		
		return partitions[index];
	}
	
	private int GetPartitionIndex(float z)
	{
		// Partitions are centred on multiples of Size: z 5.2 gives RoundToInt(2.6) = 3.
		return Mathf.RoundToInt(z / LayoutPartition.Size);
	}
	
	/// <summary>
	/// Writes name, difficulty, three flags, length and the probabilities, then the partition count
	/// followed by each partition; a reader must consume the fields in exactly this order.
	/// </summary>
	public void Serialize(BinaryWriter writer, PropManager propManager, SegmentManager segmentManager)
	{
		Initialize();
		
		writer.Write(name);
		writer.Write(Difficulty);
		writer.Write(IsBonus);
		writer.Write(IsStart);
		writer.Write(IsTransition);
		writer.Write(length);
		
		SerializeProbabilities(writer);
		
		writer.Write(partitions.Length);
		foreach (LayoutPartition partition in partitions)
		{
			partition.Serialize(writer, propManager, segmentManager);
		}
	}

	/// <summary>
	/// Each array is written with its count first: the float groups, then the number of exclusive
	/// groups and, for each group, its count and int entries.
	/// </summary>
	private void SerializeProbabilities(BinaryWriter writer)
	{
		writer.Write(ProbabilityGroups.Length);
		foreach (float probability in ProbabilityGroups)
		{
			writer.Write(probability);
		}

		writer.Write(ExclusiveProbabilities.Length);
		foreach (var exclusiveGroup in ExclusiveProbabilities)
		{
			writer.Write(exclusiveGroup.ProbabilityGroups.Length);
			foreach (int probability in exclusiveGroup.ProbabilityGroups)
			{
				writer.Write(probability);
			}
		}
	}
}
