// Stand-in for Unity's rendering types (Renderer, Material, Shader, textures, Mesh, Camera, LensFlare) (engine not available here).
// They hold their state; nothing is drawn.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Renderer : Component
	{
		public bool enabled = true;
		Material shared;
		[NonSerialized] bool own;
		internal override bool IsEnabled { get { return enabled; } }

		// Like Unity, `material` makes this renderer its own copy of the shared material on first use.
		public Material material
		{
			get
			{
				if (!own && shared != null)
				{
					shared = new Material(shared);
					shared.name += " (Instance)";
					own = true;
				}
				return shared;
			}
			set { shared = value; own = true; }
		}
		public Material sharedMaterial { get { return shared; } set { shared = value; own = false; } }
	}

	public class MeshRenderer : Renderer { }

	public class Shader : Object
	{
		public static int globalMaximumLOD = int.MaxValue;
		// Stand-in: any name gives a shader of that name.
		public static Shader Find(string name) { return new Shader { name = name }; }
	}

	public class Material : Object
	{
		readonly Dictionary<string, object> values = new Dictionary<string, object>();
		public Shader shader;

		public Material(Shader shader) { this.shader = shader; name = shader != null ? shader.name : ""; }
		public Material(Material source)
		{
			shader = source.shader;
			name = source.name;
			values = new Dictionary<string, object>(source.values);
		}
		internal override Object CloneAsset() { return new Material(this); }

		public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }
		public Texture mainTexture { get { return GetTexture("_MainTex"); } set { SetTexture("_MainTex", value); } }

		public void SetColor(string propertyName, Color value) { values[propertyName] = value; }
		public Color GetColor(string propertyName) { object v; return values.TryGetValue(propertyName, out v) ? (Color)v : Color.white; }
		public void SetTexture(string propertyName, Texture value) { values[propertyName] = value; }
		public Texture GetTexture(string propertyName) { object v; return values.TryGetValue(propertyName, out v) ? (Texture)v : null; }
		public void SetVector(string propertyName, Vector4 value) { values[propertyName] = value; }
	}

	public class Texture : Object
	{
		public virtual int width { get; set; }
		public virtual int height { get; set; }
	}

	public class Texture2D : Texture
	{
		internal byte[] data;

		public Texture2D(int width, int height) { this.width = width; this.height = height; }

		// Reads the size from PNG or JPEG data and keeps the bytes; other data is refused.
		public bool LoadImage(byte[] bytes)
		{
			// Only the size is read and the pixels are never decoded, unlike Unity, which decodes
			// them into the texture.
			int w, h;
			if (!ImageSize(bytes, out w, out h)) return false;
			width = w;
			height = h;
			data = bytes;
			return true;
		}

		static bool ImageSize(byte[] b, out int w, out int h)
		{
			w = h = 0;
			if (b == null) return false;
			if (b.Length >= 24 && b[0] == 0x89 && b[1] == 'P' && b[2] == 'N' && b[3] == 'G')
			{
				w = (b[16] << 24) | (b[17] << 16) | (b[18] << 8) | b[19];
				h = (b[20] << 24) | (b[21] << 16) | (b[22] << 8) | b[23];
				return true;
			}
			if (b.Length < 4 || b[0] != 0xFF || b[1] != 0xD8) return false;
			for (int i = 2; i + 9 < b.Length;)
			{
				if (b[i] != 0xFF) return false;
				int marker = b[i + 1], len = (b[i + 2] << 8) | b[i + 3];
				if (marker >= 0xC0 && marker <= 0xCF && marker != 0xC4 && marker != 0xC8 && marker != 0xCC)
				{
					h = (b[i + 5] << 8) | b[i + 6];
					w = (b[i + 7] << 8) | b[i + 8];
					return true;
				}
				i += 2 + len;
			}
			return false;
		}
	}

	public class RenderTexture : Texture
	{
		/// <summary>
		/// depth is ignored in this stub, whereas Unity uses it as the depth buffer's bit count.
		/// </summary>
		public RenderTexture(int width, int height, int depth) { this.width = width; this.height = height; }
	}

	public class Mesh : Object
	{
		Vector3[] verts = new Vector3[0], norms = new Vector3[0];
		Vector2[] uvs = new Vector2[0], uvs2 = new Vector2[0];
		int[] tris = new int[0];

		public Mesh() { name = ""; }

		// Arrays are copied in and out, as Unity does.
		public Vector3[] vertices { get { return (Vector3[])verts.Clone(); } set { verts = (Vector3[])value.Clone(); } }
		public Vector3[] normals { get { return (Vector3[])norms.Clone(); } set { norms = (Vector3[])value.Clone(); } }
		public Vector2[] uv { get { return (Vector2[])uvs.Clone(); } set { uvs = (Vector2[])value.Clone(); } }
		public Vector2[] uv2 { get { return (Vector2[])uvs2.Clone(); } set { uvs2 = (Vector2[])value.Clone(); } }
		/// <summary>
		/// Setting triangles leaves bounds unchanged here, while Unity recalculates the bounding
		/// volume on that assignment.
		/// </summary>
		public int[] triangles { get { return (int[])tris.Clone(); } set { tris = (int[])value.Clone(); } }
		public Bounds bounds { get; set; }

		public void RecalculateBounds()
		{
			if (verts.Length == 0) { bounds = new Bounds(Vector3.zero, Vector3.zero); return; }
			Vector3 min = verts[0], max = verts[0];
			foreach (Vector3 v in verts) { min = Vector3.Min(min, v); max = Vector3.Max(max, v); }
			bounds = new Bounds((min + max) * 0.5f, max - min);
		}
	}

	public class MeshFilter : Component
	{
		Mesh shared;
		[NonSerialized] bool own;

		// Like Unity, `mesh` makes this filter its own copy of the shared mesh on first use.
		public Mesh mesh
		{
			get
			{
				if (!own && shared != null)
				{
					// Instantiate names the copy with "(Clone)", while Unity names a mesh copied
					// this way with an " Instance" suffix.
					shared = (Mesh)Instantiate(shared);
					own = true;
				}
				return shared;
			}
			set { shared = value; own = true; }
		}
		public Mesh sharedMesh { get { return shared; } set { shared = value; own = false; } }
	}

	public class Camera : Behaviour
	{
		public float fieldOfView = 60f;
		public float orthographicSize = 5f;
		public bool orthographic;
		public RenderTexture targetTexture;
		float aspectValue = -1f;

		public float aspect
		{
			get { return aspectValue > 0 ? aspectValue : (float)pixelWidth / pixelHeight; }
			set { aspectValue = value; }
		}
		int pixelWidth { get { return targetTexture != null ? targetTexture.width : Screen.width; } }
		int pixelHeight { get { return targetTexture != null ? targetTexture.height : Screen.height; } }

		// The first enabled camera tagged MainCamera, else the first enabled camera.
		public static Camera main
		{
			get
			{
				Camera first = null;
				foreach (GameObject go in Engine.Objects)
					foreach (Component c in go.components)
						if (c is Camera && ((Camera)c).enabled && go.activeInHierarchy)
						{
							if (go.tag == "MainCamera") return (Camera)c;
							if (first == null) first = (Camera)c;
						}
				// Unity returns null when no enabled camera is tagged MainCamera; this stub falls
				// back to the first enabled one.
				return first;
			}
		}

		// Half the view's height and width at distance 1 (perspective) or in units (orthographic).
		void HalfSize(out float hw, out float hh)
		{
			hh = orthographic ? orthographicSize : (float)Math.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);
			hw = hh * aspect;
		}

		public Vector3 WorldToScreenPoint(Vector3 position)
		{
			Transform t = transform;
			Vector3 q = Quaternion.Inverse(t.rotation) * (position - t.position);
			float hw, hh;
			HalfSize(out hw, out hh);
			float d = orthographic ? 1f : q.z;
			return new Vector3((q.x / (d * hw) + 1f) * 0.5f * pixelWidth, (q.y / (d * hh) + 1f) * 0.5f * pixelHeight, q.z);
		}

		public Vector3 ViewportToWorldPoint(Vector3 position)
		{
			float hw, hh;
			HalfSize(out hw, out hh);
			float d = orthographic ? 1f : position.z;
			Vector3 local = new Vector3((position.x * 2f - 1f) * hw * d, (position.y * 2f - 1f) * hh * d, position.z);
			return transform.position + transform.rotation * local;
		}
	}

	public class Flare : Object { }

	public class LensFlare : Behaviour
	{
		public Flare flare;
	}
}
