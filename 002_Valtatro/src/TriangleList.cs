/*
 * Builds a mesh in Start from the inspector arrays and assigns it to the MeshFilter.
 */
using UnityEngine;

public class TriangleList : MonoBehaviour 
{
	public Vector3[] Vertices;
	public Vector3[] Normals;
	public Vector2[] UVs;
	public int[] Triangles;

	private Mesh mesh;

	void Start () 
	{
		InitializeMesh();
	}

	void InitializeMesh()
	{
		mesh = new Mesh();
		mesh.name = "Shape";

		InitializeVertices();

		GetComponent<MeshFilter>().mesh = mesh;
	}

	void InitializeVertices()
	{
		// Vertices go in before triangles because triangle indices must refer to existing
		// vertices, and the normals and UVs must match the vertex count.
		mesh.vertices = Vertices;
		mesh.normals = Normals;
		mesh.uv = UVs;
		mesh.triangles = Triangles;
		mesh.RecalculateBounds();
	}
}
