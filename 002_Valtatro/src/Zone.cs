/*
 * An axis-aligned box kept twice: as local bounds relative to a placement point and as world
 * bounds used by the containment and height queries. SetPosition derives the world bounds from the
 * local ones. Mirror and SetFromZoneData change only the local bounds, so they need a SetPosition
 * call before the queries see the change.
 */
using UnityEngine;
using System.IO;

public class Zone
{
	public Zone()
	{ }

	public Zone(Vector3 min, Vector3 max, float hillScale)
	{
		this.min = localMin = min;
		this.max = localMax = max;
		this.hillScale = hillScale;
	}

	public float HillScale
	{
		get
		{
			return hillScale;
		}
	}

	public float Top
	{
		get
		{
			return max.y;
		}
	}

	public float Bottom
	{
		get
		{
			return min.y;
		}
	}

	public float Height
	{
		get
		{
			return max.y - min.y;
		}
	}

	public Zone Clone()
	{
		Zone clone = new Zone();
		clone.SetFromZone(this);
		return clone;
	}

	public void SetFromZone(Zone zone)
	{
		localMin = zone.localMin;
		localMax = zone.localMax;
		max = zone.max;
		min = zone.min;
		hillScale = zone.hillScale;
	}

	public void SetFromZoneData(ZoneData data)
	{
		localMin = data.Min;
		localMax = data.Max;
		hillScale = data.HillScale;
	}

	/// <summary>
	/// Flips the x range about zero: local x from 1 to 3 becomes -3 to -1.
	/// </summary>
	public void Mirror()
	{
		float minX = localMin.x;
		localMin.x = -localMax.x;
		localMax.x = -minX;
	}

	public void SetPosition(Vector3 p)
	{
		min = localMin + p;
		max = localMax + p;
	}

	public bool ContainsPoint(Vector3 p)
	{
		return p.x >= min.x && p.x <= max.x &&
			   p.y >= min.y && p.y <= max.y &&
			   p.z >= min.z && p.z <= max.z;
	}

	public bool ContainsPointXZ(Vector3 p)
	{
		return p.x >= min.x && p.x <= max.x &&
			   p.z >= min.z && p.z <= max.z;
	}

	/// <summary>
	/// Positive above the top, negative below it.
	/// </summary>
	public float DistanceAboveTop(Vector3 p)
	{
		return p.y - max.y;
	}

	public override string ToString()
	{
		return "min = " + min + ", max = " + max + ", hills = " + hillScale;
	}

	/// <summary>
	/// Writes only the six local bound floats; the hill scale and world bounds are not written.
	/// </summary>
	public virtual void Serialize(BinaryWriter writer)
	{
		writer.Write(localMin.x);
		writer.Write(localMin.y);
		writer.Write(localMin.z);

		writer.Write(localMax.x);
		writer.Write(localMax.y);
		writer.Write(localMax.z);
	}

	private Vector3 localMin;
	private Vector3 localMax;
	private Vector3 min;
	private Vector3 max;
	private float hillScale;
}
