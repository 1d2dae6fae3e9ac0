using UnityEngine;
using System.Collections.Generic;
using System.IO;

/// <summary>
/// A pooled piece of track. Its mesh is laid out flat in layout space, with z along the track, and
/// DeformToTrack bends it onto the path. Its zones are the collision boxes the Track queries.
/// </summary>
public class Segment : MonoBehaviour
{
	/// <summary>
	/// Used instead of this prefab in mirrored layouts; a symmetric segment names itself.
	/// </summary>
	public Segment MirrorSegment;
	public GameObject Shadow;
	public Vector2 ShadowScale = Vector2.one;
	public bool PylonActive = true;

	public bool 	DrawShadow = true;
	public int 		LightmapLayer;
	public int 		TargetLightmapLayer;
	public int 		ProbabilityGroup = -1;
	/// <summary>
	/// The hill scale of the top of the mesh and of its zones, and of the bottom of the mesh;
	/// vertices in between blend by height.
	/// </summary>
	public float	HillScale = 1;
	public float	BaseHillScale = 0;
	public bool 	ApplyVerticalOffset;

	public List<Zone> Zones { get; private set; }

	private SegmentGroup segmentGroup;

	private Mesh mesh;
	private Vector3[] baseVertices;
	private Vector3[] baseNormals;
	private ZPoint[] zPoints;
	private float minY;
	private float maxY;

	public void SetSegmentGroup(SegmentGroup group)
	{
		segmentGroup = group;
	}

	public void SetZones(List<Zone> zones)
	{
		Zones = zones;
	}

	/// <summary>
	/// Group scales multiply the segment's; with no group the segment's value is used alone.
	/// </summary>
	public float GetHillScale()
	{
		return HillScale * (segmentGroup ? segmentGroup.HillScale : 1);
	}

	/// <summary>
	/// Takes the hill scales and zones from the layout data. The flat mesh is read from the
	/// template once; a pooled instance only ever comes from one template, as pools go by name.
	/// </summary>
	public void SetFromTemplate(Segment template, SegmentData data, bool mirror)
	{
		HillScale = data.HillScale;
		BaseHillScale = data.BaseHillScale;

		// Zones of a reused segment were taken off the track when it went back to the pool, so
		// they are refilled in place.
		if (Zones == null)
		{
			Zones = new List<Zone>();
		}
		for (int i = 0; i < data.Zones.Length; i++)
		{
			if (i < Zones.Count)
			{
				Zones[i].SetFromZoneData(data.Zones[i]);
			}
			else
			{
				Zones.Add(data.Zones[i].GetZone());
			}
			if (mirror)
			{
				Zones[i].Mirror();
			}
		}
		Zones.RemoveRange(data.Zones.Length, Zones.Count - data.Zones.Length);

		if (zPoints == null)
		{
			InitializeMesh(template);
		}
	}

	/// <summary>
	/// Puts every vertex in world space: vertices sharing a z are bent with one path frame, raised
	/// by the segment height, the vertical offset and the hill, and given lightmap coordinates over
	/// the layout (x across the track width, z over the layout length). The caller then resets the
	/// transform to the origin.
	/// </summary>
	public void DeformToTrack(Track track, Vector3 position, float trackDistance, float verticalOffset, float layoutLength)
	{
		TrackPath path = track.Path;
		Vector3[] vertices = new Vector3[baseVertices.Length];
		Vector3[] normals = new Vector3[baseNormals.Length];
		Vector2[] uv2 = new Vector2[baseVertices.Length];
		float height = maxY - minY;

		for (int i = 0; i < zPoints.Length; i++)
		{
			float z = trackDistance + position.z + zPoints[i].Z;
			zPoints[i].Point = path.GetPathPoint(z, 1);
			PathPoint p = zPoints[i].Point;
			float hill = path.GetHillHeight(z);

			foreach (int v in zPoints[i].VertexIndices)
			{
				Vector3 local = baseVertices[v];
				float hillScale = Mathf.Lerp(BaseHillScale, HillScale, height > 0 ? (local.y - minY) / height : 1);
				float x = position.x + local.x;

				vertices[v] = p.Point + p.Binormal * x + Vector3.up * (position.y + local.y + verticalOffset + hill * hillScale);
				uv2[v] = new Vector2(x / track.Width + 0.5f, (position.z + local.z) / layoutLength);
				if (normals.Length > 0)
				{
					Vector3 n = baseNormals[v];
					normals[v] = p.Binormal * n.x + Vector3.up * n.y + p.Tangent * n.z;
				}
			}
		}

		mesh.vertices = vertices;
		if (normals.Length > 0)
		{
			mesh.normals = normals;
		}
		mesh.uv2 = uv2;
		mesh.RecalculateBounds();
	}

	/// <summary>
	/// Writes what SegmentData.Deserialize reads. Group values override the segment's own, except
	/// shadow, which needs both to be true, and the hill scales, which multiply.
	/// </summary>
	public void Serialize(BinaryWriter writer, SegmentManager segmentManager, Layout layout)
	{
		// A missing name only logs a warning and writes -1 as the index.
		int index = segmentManager.GetSegmentIndex(name);
		if (index < 0) Debug.LogWarning("Segment " + name + " not found in " + layout.name);

		writer.Write(index);
		writer.Write(segmentGroup ? segmentGroup.DrawShadow && DrawShadow : DrawShadow);
		writer.Write(segmentGroup ? segmentGroup.LightmapLayer : LightmapLayer);
		writer.Write(segmentGroup ? segmentGroup.TargetLightmapLayer : TargetLightmapLayer);
		writer.Write(segmentGroup ? segmentGroup.ProbabilityGroup : ProbabilityGroup);
		writer.Write(GetHillScale());
		writer.Write(BaseHillScale * (segmentGroup ? segmentGroup.BaseHillScale : 1));
		writer.Write(ApplyVerticalOffset);

		Vector3 position = transform.position;
		writer.Write(position.x);
		writer.Write(position.y);
		writer.Write(position.z);

		writer.Write(Zones.Count);
		foreach (Zone zone in Zones)
		{
			zone.Serialize(writer);
		}
	}

	/// <summary>
	/// Keeps the template's flat vertices and groups their indices by z, so each z needs one path
	/// lookup. This instance gets its own mesh to bend.
	/// </summary>
	private void InitializeMesh(Segment template)
	{
		Mesh flat = template.GetComponent<MeshFilter>().sharedMesh;
		baseVertices = flat.vertices;
		baseNormals = flat.normals;
		mesh = GetComponent<MeshFilter>().mesh;

		Dictionary<float, ZPoint> points = new Dictionary<float, ZPoint>();
		minY = float.MaxValue;
		maxY = float.MinValue;
		for (int i = 0; i < baseVertices.Length; i++)
		{
			Vector3 v = baseVertices[i];
			ZPoint point;
			if (!points.TryGetValue(v.z, out point))
			{
				point = new ZPoint(v.z);
				points[v.z] = point;
			}
			// The copy shares the stored point's index list.
			point.AddVertexIndex(i);
			minY = Mathf.Min(minY, v.y);
			maxY = Mathf.Max(maxY, v.y);
		}
		zPoints = new ZPoint[points.Count];
		points.Values.CopyTo(zPoints, 0);
	}
}
