/*
 * Provides static Vector3 helpers: horizontal perpendiculars, random vectors and directions,
 * single-component replacements, and reading a three-element JSON array.
 */
using UnityEngine;

public class VectorUtils
{
	public static Vector3 OrthogonalRight(Vector3 v)
	{
		// The result lies in the XZ plane, turned a quarter to the right when seen from above, so
		// (0, 0, 1) gives (1, 0, 0).
		return new Vector3(v.z,0f,-v.x);
	}

	public static Vector3 OrthogonalLeft(Vector3 v)
	{
		// Mirrors OrthogonalRight, so (0, 0, 1) gives (-1, 0, 0).
		return new Vector3(-v.z,0f,v.x);
	}

	public static Vector3 RandomDirection(float length)
	{
		Vector3 v = RandomVector3(-1f,1f);
		return v.normalized * length;
	}

	public static Vector3 RandomDirectionXZ(float length)
	{
		Vector3 v = RandomVector3 (-1f, 1f);
		v.y = 0f;
		// Guards against a near-zero vector, which would not normalize to the requested length.
		if (v.sqrMagnitude < 0.001f) v.x = 1f;

		return v.normalized * length;
	}
	
	public static Vector3 RandomVector3(float max)
	{
		return RandomVector3(0f,max);
	}
	
	public static Vector3 RandomVector3(float min, float max)
	{
		float range = max - min;
		return new Vector3(min + Random.value * range, min + Random.value * range, min + Random.value * range);
	}

	public static Vector3 UpdateX(Vector3 v, float x)
	{
		return new Vector3(x,v.y,v.z);
	}

	public static Vector3 UpdateY(Vector3 v, float y)
	{
		return new Vector3(v.x,y,v.z);
	}

	public static Vector3 UpdateZ(Vector3 v, float z)
	{
		return new Vector3(v.x,v.y,z);
	}

	public static Vector3 FromJson(LitJson.JsonData data)
	{
		Vector3 v = new Vector3();
		// Null or non-array input logs a warning and yields the zero vector. Otherwise elements 0
		// to 2 fill x, y and z, and null elements leave zero.
		if (data == null || data.IsArray == false)
		{
			Debug.LogWarning ("Json data is not an array: " + (data == null ? "null" : data.ToJson()));
			return v;
		}

		if (data[0] != null) v.x = (float)data[0];
		if (data[1] != null) v.y = (float)data[1];
		if (data[2] != null) v.z = (float)data[2];

		return v;
	}


}
