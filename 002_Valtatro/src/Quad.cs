/*
 * Builds a flat four-vertex mesh in Start, centred on the local origin in the XY plane, and hands
 * it to the MeshFilter. The Vertices and UV setters overwrite that mesh afterwards, so they only
 * work once Start has run.
 */
using UnityEngine;

public class Quad : MonoBehaviour 
{	
	private Mesh mesh;

	public Vector3[] Vertices
	{
		set
		{
			mesh.vertices = value;
			mesh.RecalculateBounds();
		}
	}

	public Vector2[] UV
	{
		set
		{
			mesh.uv = value;
		}
	}

	public Vector2 Size = Vector2.one;
	public Vector2 UVOffset = Vector2.zero;
	public Vector2 UVSize = Vector2.one;
	
	void Start () 
	{
		InitializeMesh();
	}

	public Mesh GetMesh()
	{
		return mesh;
	}

	void InitializeMesh()
	{
		mesh = new Mesh();
		mesh.name = "Quad";

		InitializeVertices();
		InitializeTriangles();

		GetComponent<MeshFilter>().mesh = mesh;
	}
	
	void InitializeVertices()
	{
		Vector3[] vertices = new Vector3[4];
		Vector2[] uvs = new Vector2[4];
		Vector3[] normals = new Vector3[4];
		// Size (2, 1) puts the corners at x = ±1 and y = ±0.5.
		float halfWidth = Size.x * 0.5f;
		float halfHeight = Size.y * 0.5f;
		Vector3 normal = Vector3.back;

		// Corners run bottom-left, top-left, top-right, bottom-right, and the UVs and triangles
		// below index them in this order.
		vertices[0] = new Vector3(-halfWidth,-halfHeight,0f);
		vertices[1] = new Vector3(-halfWidth,halfHeight,0f);
		vertices[2] = new Vector3(halfWidth,halfHeight,0f);
		vertices[3] = new Vector3(halfWidth,-halfHeight,0f);

		uvs[0] = new Vector2(UVOffset.x,UVOffset.y);
		uvs[1] = new Vector2(UVOffset.x,UVOffset.y + UVSize.y);
		uvs[2] = new Vector2(UVOffset.x + UVSize.x,UVOffset.y + UVSize.y);
		uvs[3] = new Vector2(UVOffset.x + UVSize.x,UVOffset.y);

		normals[0] = normal;
		normals[1] = normal;
		normals[2] = normal;
		normals[3] = normal;

		mesh.vertices = vertices;
		mesh.normals = normals;
		mesh.uv = uvs;
		mesh.RecalculateBounds();
	}

	void InitializeTriangles()
	{
		int[] triangles = new int[6];
		
		// Triangles 0-1-2 and 0-2-3 wind clockwise as seen from -Z, so the face shows toward the
		// back-facing normal.
		triangles[0] = 0;
		triangles[1] = 1;
		triangles[2] = 2;
		triangles[3] = 0;
		triangles[4] = 2;
		triangles[5] = 3;
		
		mesh.triangles = triangles;
	}	
}
