// Stand-in for Unity's physics (colliders, rigidbodies, joints, raycasts, triggers) (engine not available here).
// Plain: world-space boxes around colliders, rigidbodies move by velocity and gravity, no solver.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public struct Bounds
	{
		Vector3 c, ext;
		public Bounds(Vector3 center, Vector3 size) { c = center; ext = size * 0.5f; }
		public Vector3 center { get { return c; } set { c = value; } }
		public Vector3 size { get { return ext * 2f; } set { ext = value * 0.5f; } }
		public Vector3 min { get { return c - ext; } }
		public Vector3 max { get { return c + ext; } }
		public bool Contains(Vector3 p)
		{
			return p.x >= c.x - ext.x && p.x <= c.x + ext.x && p.y >= c.y - ext.y && p.y <= c.y + ext.y && p.z >= c.z - ext.z && p.z <= c.z + ext.z;
		}
		internal bool Intersects(Bounds o)
		{
			return min.x <= o.max.x && max.x >= o.min.x && min.y <= o.max.y && max.y >= o.min.y && min.z <= o.max.z && max.z >= o.min.z;
		}
		public override string ToString() { return "Center: " + c + ", Extents: " + ext; }
	}

	public struct Ray
	{
		Vector3 o, d;
		public Ray(Vector3 origin, Vector3 direction) { o = origin; d = direction.normalized; }
		public Vector3 origin { get { return o; } }
		public Vector3 direction { get { return d; } }
		internal Vector3 GetPoint(float distance) { return o + d * distance; }
	}

	public struct RaycastHit
	{
		public Vector3 point { get; internal set; }
		public Vector3 normal { get; internal set; }
		/// <summary>
		/// distance is internal here, while Unity's RaycastHit exposes it as a public property.
		/// </summary>
		internal float distance { get; set; }
		public Collider collider { get; internal set; }
	}

	public struct LayerMask
	{
		public int value;
		public static implicit operator int(LayerMask mask) { return mask.value; }
		public static implicit operator LayerMask(int mask) { return new LayerMask { value = mask }; }
	}

	public class Collider : Component
	{
		public bool enabled = true;
		public bool isTrigger;
		internal override bool IsEnabled { get { return enabled; } }
		// The physics step's view: world box, rigidbody, and the step it was taken in.
		[NonSerialized] internal Bounds box;
		[NonSerialized] internal Rigidbody body;
		[NonSerialized] internal int step;

		// The box in local space (before the transform).
		internal virtual Bounds LocalBox() { return new Bounds(Vector3.zero, Vector3.zero); }

		[NonSerialized] Bounds cachedLocal, cachedWorld;
		[NonSerialized] int cachedVersion = -1;

		// The world box around the transformed local box (kept until the transforms or the shape change).
		public Bounds bounds
		{
			get
			{
				Bounds local = LocalBox();
				Transform t = transform;
				int v = t.ChainVersion;
				if (v == cachedVersion && local.center == cachedLocal.center && local.size == cachedLocal.size) return cachedWorld;
				cachedVersion = v;
				cachedLocal = local;
				Quaternion r = t.rotation;
				Vector3 e = Vector3.Scale(local.size * 0.5f, t.lossyScale);
				Vector3 ax = r * new Vector3(e.x, 0, 0), ay = r * new Vector3(0, e.y, 0), az = r * new Vector3(0, 0, e.z);
				Vector3 ext = new Vector3(
					Math.Abs(ax.x) + Math.Abs(ay.x) + Math.Abs(az.x),
					Math.Abs(ax.y) + Math.Abs(ay.y) + Math.Abs(az.y),
					Math.Abs(ax.z) + Math.Abs(ay.z) + Math.Abs(az.z));
				return cachedWorld = new Bounds(t.TransformPoint(local.center), ext * 2f);
			}
		}

		internal Rigidbody attachedRigidbody
		{
			get
			{
				for (Transform t = transform; t != null; t = t.parent)
				{
					Rigidbody r = t.GetComponent<Rigidbody>();
					if (r != null) return r;
				}
				return null;
			}
		}

		public bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance)
		{
			hitInfo = new RaycastHit();
			// Every collider shape, spheres and capsules included, is tested as its world-space
			// box here, while Unity hits the collider's real shape.
			Bounds b = bounds;
			float tmin = 0f, tmax = maxDistance;
			int axis = -1;
			float sign = 0;
			Vector3 o = ray.origin, d = ray.direction;
			for (int i = 0; i < 3; i++)
			{
				if (Math.Abs(d[i]) < 1e-9f)
				{
					if (o[i] < b.min[i] || o[i] > b.max[i]) return false;
					continue;
				}
				float t1 = (b.min[i] - o[i]) / d[i], t2 = (b.max[i] - o[i]) / d[i];
				float s = -1f;
				if (t1 > t2) { float x = t1; t1 = t2; t2 = x; s = 1f; }
				if (t1 > tmin) { tmin = t1; axis = i; sign = s; }
				tmax = Math.Min(tmax, t2);
				if (tmin > tmax) return false;
			}
			// Like PhysX, a ray that starts inside the collider does not hit it.
			if (axis < 0) return false;
			Vector3 n = Vector3.zero;
			n[axis] = sign;
			hitInfo = new RaycastHit { point = ray.GetPoint(tmin), normal = n, distance = tmin, collider = this };
			return true;
		}
	}

	public class BoxCollider : Collider
	{
		public Vector3 center;
		public Vector3 size = Vector3.one;
		internal override Bounds LocalBox() { return new Bounds(center, size); }
	}

	public class SphereCollider : Collider
	{
		public Vector3 center;
		public float radius = 0.5f;
		internal override Bounds LocalBox() { return new Bounds(center, Vector3.one * radius * 2f); }
	}

	public class CapsuleCollider : Collider
	{
		public Vector3 center;
		public float radius = 0.5f;
		public float height = 2f;
		public int direction = 1;
		internal override Bounds LocalBox()
		{
			Vector3 size = Vector3.one * radius * 2f;
			size[direction] = Math.Max(height, radius * 2f);
			return new Bounds(center, size);
		}
	}

	public enum RigidbodyInterpolation { None, Interpolate, Extrapolate }
	public enum CollisionDetectionMode { Discrete, Continuous, ContinuousDynamic }
	[Flags] public enum RigidbodyConstraints { None = 0 }

	public class Rigidbody : Component
	{
		public Vector3 velocity;
		public Vector3 angularVelocity;
		public bool isKinematic;
		public bool useGravity = true;
		public bool freezeRotation;
		public float mass = 1f;
		public float drag;
		public float angularDrag = 0.05f;
		public RigidbodyInterpolation interpolation;
		public CollisionDetectionMode collisionDetectionMode;
		public RigidbodyConstraints constraints;
		Vector3 force, torque;

		public Vector3 position { get { return transform.position; } set { transform.position = value; } }
		public void AddForce(Vector3 f) { force += f; }
		public void AddTorque(Vector3 t) { torque += t; }

		internal void Integrate(float dt)
		{
			if (isKinematic) { force = torque = Vector3.zero; return; }
			velocity += force / mass * dt;
			// Torque is divided by mass here, while Unity turns torque into angular change through
			// the body's inertia tensor.
			if (!freezeRotation) angularVelocity += torque / mass * dt;
			force = torque = Vector3.zero;
			if (useGravity) velocity += Physics.gravity * dt;
			velocity *= Math.Max(0f, 1f - drag * dt);
			angularVelocity *= Math.Max(0f, 1f - angularDrag * dt);
			transform.position += velocity * dt;
			float w = angularVelocity.magnitude;
			if (w > 1e-6f && !freezeRotation) transform.rotation = Quaternion.AngleAxis(w * dt * Mathf.Rad2Deg, angularVelocity) * transform.rotation;
		}
	}

	public struct SoftJointLimit
	{
		public float limit;
	}

	/// <summary>
	/// Joints in this stub only hold their settings: nothing links the bodies and nothing breaks at
	/// the break limits, unlike Unity.
	/// </summary>
	public class Joint : Component
	{
		public Rigidbody connectedBody;
		public Vector3 anchor;
		public Vector3 axis = Vector3.right;
		public float breakForce = float.PositiveInfinity;
		public float breakTorque = float.PositiveInfinity;
	}

	public class CharacterJoint : Joint
	{
		public Vector3 swingAxis = Vector3.up;
		public SoftJointLimit swing1Limit, swing2Limit, lowTwistLimit, highTwistLimit;
	}

	public static class Physics
	{
		public static Vector3 gravity = new Vector3(0, -9.81f, 0);
		static HashSet<(Collider, Collider)> touching = new HashSet<(Collider, Collider)>();
		static int stepCount;

		internal static void Reset() { touching.Clear(); stepCount = 0; }

		static List<T> Live<T>() where T : Component
		{
			List<T> list = new List<T>();
			foreach (Component c in Engine.components)
				if (c is T && !c.destroyed && c.IsEnabled && !c.gameObjectRef.prefab && c.gameObjectRef.activeInHierarchy) list.Add((T)c);
			return list;
		}

		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float distance, int layerMask)
		{
			hitInfo = new RaycastHit();
			bool found = false;
			Ray ray = new Ray(origin, direction);
			foreach (Collider c in Live<Collider>())
			{
				RaycastHit h;
				if ((layerMask & (1 << c.gameObject.layer)) != 0 && c.Raycast(ray, out h, distance) && (!found || h.distance < hitInfo.distance))
				{
					hitInfo = h;
					found = true;
				}
			}
			return found;
		}

		// One physics step: rigidbodies move, then trigger pairs start, stay or end.
		// A pair is looked at when one of them is on a rigidbody or has moved since the last step, or when it touched before.
		// A collider seen for the first time (step 0) has not moved.
		internal static void Simulate(float dt)
		{
			foreach (Rigidbody r in Live<Rigidbody>()) r.Integrate(dt);
			stepCount++;
			List<Collider> colliders = Live<Collider>();
			List<Collider> moving = new List<Collider>();
			foreach (Collider c in colliders)
			{
				Bounds b = c.bounds;
				c.body = c.attachedRigidbody;
				// A collider with no rigidbody that moved by its transform also gets its pairs
				// checked here, whereas Unity sends trigger messages only when one of the two has
				// a Rigidbody.
				if (c.body != null || (c.step != 0 && c.step == stepCount - 1 && c.box.center != b.center)) moving.Add(c);
				c.box = b;
				c.step = stepCount;
			}

			HashSet<(Collider, Collider)> now = new HashSet<(Collider, Collider)>();
			foreach (Collider a in moving)
				foreach (Collider b in colliders)
					if (a != b) Check(a.seq < b.seq ? (a, b) : (b, a), now);
			foreach (var p in touching)
				if (p.Item1.step == stepCount && p.Item2.step == stepCount) Check(p, now);

			HashSet<(Collider, Collider)> before = touching;
			touching = now;
			foreach (var p in now) Notify(before.Contains(p) ? "OnTriggerStay" : "OnTriggerEnter", p.Item1, p.Item2);
			foreach (var p in before)
				if (!now.Contains(p) && p.Item1.step == stepCount && p.Item2.step == stepCount)
					Notify("OnTriggerExit", p.Item1, p.Item2);
		}

		static void Check((Collider, Collider) p, HashSet<(Collider, Collider)> now)
		{
			Collider a = p.Item1, b = p.Item2;
			// Pairs with no trigger are dropped, so no OnCollisionEnter, OnCollisionStay or
			// OnCollisionExit is ever sent, unlike Unity.
			if ((!a.isTrigger && !b.isTrigger) || a.gameObjectRef == (object)b.gameObjectRef) return;
			if (a.body != null && a.body == (object)b.body) return;
			if (a.box.Intersects(b.box)) now.Add(p);
		}

		static void Notify(string message, Collider a, Collider b)
		{
			Send(message, a, b);
			Send(message, b, a);
		}

		// To the collider's object and, when the rigidbody sits on another object, to that one too.
		static void Send(string message, Collider self, Collider other)
		{
			if (!self || !other) return;
			Rigidbody r = self.attachedRigidbody;
			SendTo(self.gameObject, message, other);
			if (r != null && r.gameObject != self.gameObject) SendTo(r.gameObject, message, other);
		}

		static void SendTo(GameObject go, string message, Collider other)
		{
			if (!go.activeInHierarchy) return;
			foreach (Component c in go.components.ToArray())
				if (c is MonoBehaviour && c.awoken && !c.destroyed) Messages.Send(c, message, other, true);
		}
	}
}
