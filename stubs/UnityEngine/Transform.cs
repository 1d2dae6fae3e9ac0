// Stand-in for Unity's UnityEngine.Transform (engine not available here): a real hierarchy with local and world space.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class Transform : Component, IEnumerable
	{
		Transform parentRef;
		internal readonly List<Transform> children = new List<Transform>();
		Vector3 localPos;
		Quaternion localRot = Quaternion.identity;
		Vector3 localScl = Vector3.one;
		// Stamped from one counter on every change, so the newest stamp up the chain tells whether anything moved.
		int version;
		static int versions;

		public Vector3 localPosition { get { return localPos; } set { localPos = value; version = ++versions; } }
		public Quaternion localRotation { get { return localRot; } set { localRot = value; version = ++versions; } }
		public Vector3 localScale { get { return localScl; } set { localScl = value; version = ++versions; } }

		internal int ChainVersion
		{
			get
			{
				int v = version;
				for (Transform t = parentRef; (object)t != null; t = t.parentRef)
					if (t.version > v) v = t.version;
				return v;
			}
		}

		public Transform parent
		{
			get { return parentRef; }
			set
			{
				Vector3 p = position, s = lossyScale;
				Quaternion r = rotation;
				bool wasActive = gameObject.activeInHierarchy;
				SetParentRaw(value);
				position = p;
				rotation = r;
				Vector3 ps = value != null ? value.lossyScale : Vector3.one;
				localScale = new Vector3(Div(s.x, ps.x), Div(s.y, ps.y), Div(s.z, ps.z));
				if (value != null && value.gameObject.prefab) MarkPrefab(this);
				bool active = gameObject.activeInHierarchy;
				if (wasActive && !active) Engine.Deactivate(gameObject);
				else if (!wasActive && active) Engine.Activate(gameObject);
			}
		}
		static float Div(float a, float b) { return b == 0 ? a : a / b; }
		static void MarkPrefab(Transform t)
		{
			t.gameObject.prefab = true;
			foreach (Transform c in t.children) MarkPrefab(c);
		}

		internal void SetParentRaw(Transform value)
		{
			if (parentRef != null) parentRef.children.Remove(this);
			parentRef = value;
			if (value != null) value.children.Add(this);
			version = ++versions;
		}

		public Vector3 position
		{
			get { return TransformPoint(Vector3.zero); }
			set { localPosition = parentRef == null ? value : parentRef.InverseTransformPoint(value); }
		}

		public Quaternion rotation
		{
			get { return parentRef == null ? localRotation : parentRef.rotation * localRotation; }
			set { localRotation = parentRef == null ? value : Quaternion.Inverse(parentRef.rotation) * value; }
		}

		public Vector3 lossyScale
		{
			get { return parentRef == null ? localScale : Vector3.Scale(parentRef.lossyScale, localScale); }
		}

		public Vector3 eulerAngles
		{
			get { return rotation.eulerAngles; }
			set { rotation = Quaternion.Euler(value); }
		}

		public Vector3 forward
		{
			get { return rotation * Vector3.forward; }
			set { rotation = Quaternion.LookRotation(value); }
		}
		public Vector3 up { get { return rotation * Vector3.up; } }
		public Vector3 right { get { return rotation * Vector3.right; } }

		public Transform root { get { return parentRef == null ? this : parentRef.root; } }
		public int childCount { get { return children.Count; } }
		public Transform GetChild(int index) { return children[index]; }
		/// <summary>
		/// Walks a copy of the child list taken when enumeration starts, so reparenting children
		/// inside a foreach still visits each original child once; Unity's own enumerator reads the
		/// live children by index, where moving one child out skips the next.
		/// </summary>
		public IEnumerator GetEnumerator() { return children.ToArray().GetEnumerator(); }

		public Transform Find(string name)
		{
			Transform t = this;
			foreach (string part in name.Split('/'))
			{
				Transform next = null;
				foreach (Transform c in t.children)
					if (c.gameObject.name == part) { next = c; break; }
				if (next == null) return null;
				t = next;
			}
			return t;
		}

		public Vector3 TransformPoint(Vector3 p)
		{
			Vector3 q = localPosition + localRotation * Vector3.Scale(localScale, p);
			return parentRef == null ? q : parentRef.TransformPoint(q);
		}

		public Vector3 InverseTransformPoint(Vector3 p)
		{
			if (parentRef != null) p = parentRef.InverseTransformPoint(p);
			Vector3 q = Quaternion.Inverse(localRotation) * (p - localPosition);
			return new Vector3(Div(q.x, localScale.x), Div(q.y, localScale.y), Div(q.z, localScale.z));
		}

		public Matrix4x4 worldToLocalMatrix
		{
			get
			{
				Matrix4x4 m = Matrix4x4.TRS(Vector3.zero, Quaternion.identity, new Vector3(Div(1, localScale.x), Div(1, localScale.y), Div(1, localScale.z)))
					* Matrix4x4.TRS(Vector3.zero, Quaternion.Inverse(localRotation), Vector3.one)
					* Matrix4x4.TRS(-localPosition, Quaternion.identity, Vector3.one);
				return parentRef == null ? m : m * parentRef.worldToLocalMatrix;
			}
		}

		public void LookAt(Vector3 worldPosition)
		{
			Vector3 d = worldPosition - position;
			if (d.sqrMagnitude > 1e-12f) rotation = Quaternion.LookRotation(d, Vector3.up);
		}

		// Both in local space (Unity's default Space.Self).
		public void Rotate(Vector3 axis, float angle) { localRotation = localRotation * Quaternion.AngleAxis(angle, axis); }
		public void Translate(Vector3 translation) { position += rotation * translation; }
	}
}
