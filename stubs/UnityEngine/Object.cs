// Stand-in for Unity's UnityEngine.Object (engine not available here): names, destroyed-is-null, Instantiate, Destroy, Find.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public class Object
	{
		string objectName;
		internal bool destroyed;

		public virtual string name { get { return objectName; } set { objectName = value; } }

		static bool IsNull(Object o) { return (object)o == null || o.destroyed; }
		public static implicit operator bool(Object o) { return !IsNull(o); }
		public static bool operator ==(Object a, Object b)
		{
			bool an = IsNull(a), bn = IsNull(b);
			if (an || bn) return an && bn;
			return ReferenceEquals(a, b);
		}
		public static bool operator !=(Object a, Object b) { return !(a == b); }
		public override bool Equals(object o) { return ReferenceEquals(this, o) || (o == null && IsNull(this)); }
		public override int GetHashCode() { return System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(this); }
		public override string ToString() { return name + " (" + GetType().FullName + ")"; }

		// Plain assets (materials, meshes, ...) are copied member by member.
		internal virtual Object CloneAsset() { return (Object)MemberwiseClone(); }

		/// <summary>
		/// A null original fails here with a NullReferenceException from the asset branch, while
		/// Unity throws an ArgumentException saying the object to instantiate is null.
		/// </summary>
		public static Object Instantiate(Object original)
		{
			if (original is GameObject) return Cloner.Clone((GameObject)original, null);
			if (original is Component) return Cloner.Clone(((Component)original).gameObject, (Component)original);
			Object copy = original.CloneAsset();
			copy.name = original.name + "(Clone)";
			return copy;
		}

		public static void Destroy(Object obj)
		{
			if (IsNull(obj)) return;
			// Other objects, such as materials and meshes, are marked destroyed at once in this
			// stub, whereas Unity delays every Destroy until after the current Update loop.
			if (obj is GameObject || obj is Component) Engine.QueueDestroy(obj);
			else obj.destroyed = true;
		}

		public static void DestroyImmediate(Object obj)
		{
			if (IsNull(obj)) return;
			if (obj is GameObject) Engine.DestroyObject((GameObject)obj);
			else if (obj is Component) Engine.DestroyComponent((Component)obj);
			else obj.destroyed = true;
		}

		public static void DontDestroyOnLoad(Object target)
		{
			GameObject go = target is Component ? ((Component)target).gameObject : target as GameObject;
			if (go != null) go.transform.root.gameObject.keepOnLoad = true;
		}

		public static Object FindObjectOfType(Type type)
		{
			Object[] all = FindObjectsOfType(type);
			return all.Length > 0 ? all[0] : null;
		}

		public static Object[] FindObjectsOfType(Type type)
		{
			List<Object> found = new List<Object>();
			foreach (GameObject go in Engine.Objects)
			{
				if (!go.activeInHierarchy) continue;
				if (type.IsAssignableFrom(typeof(GameObject))) found.Add(go);
				foreach (Component c in go.components)
					if (type.IsInstanceOfType(c)) found.Add(c);
			}
			Array result = Array.CreateInstance(type, found.Count);
			for (int i = 0; i < found.Count; i++) result.SetValue(found[i], i);
			return (Object[])result;
		}
	}

	// Instantiate's deep copy: the hierarchy, then each component's serialized fields,
	// with references into the copied hierarchy pointed at the copy.
	static class Cloner
	{
		public static Object Clone(GameObject original, Component wanted)
		{
			Dictionary<Object, Object> map = new Dictionary<Object, Object>();
			List<KeyValuePair<Component, Component>> pairs = new List<KeyValuePair<Component, Component>>();
			GameObject root = CopyTree(original, null, map, pairs);
			root.name = original.name + "(Clone)";
			Transform t = original.transform, ct = root.transform;
			ct.localPosition = t.position;
			ct.localRotation = t.rotation;
			ct.localScale = t.localScale;
			foreach (KeyValuePair<Component, Component> p in pairs)
				CopyFields(p.Key, p.Value, map);
			Engine.Activate(root);
			return wanted == null ? (Object)root : map[wanted];
		}

		static GameObject CopyTree(GameObject src, Transform parent, Dictionary<Object, Object> map, List<KeyValuePair<Component, Component>> pairs)
		{
			GameObject go = new GameObject(src.name, parent);
			map[src] = go;
			map[src.transform] = go.transform;
			go.layer = src.layer;
			go.tag = src.tag;
			go.activeSelfFlag = src.activeSelf;
			Transform st = src.transform, dt = go.transform;
			dt.localPosition = st.localPosition;
			dt.localRotation = st.localRotation;
			dt.localScale = st.localScale;
			foreach (Component c in src.components)
			{
				if (c is Transform) continue;
				Component copy = go.CreateComponent(c.GetType());
				if (c is Behaviour) ((Behaviour)copy).enabledFlag = ((Behaviour)c).enabledFlag;
				map[c] = copy;
				pairs.Add(new KeyValuePair<Component, Component>(c, copy));
			}
			foreach (Transform child in st)
				CopyTree(child.gameObject, dt, map, pairs);
			return go;
		}

		static void CopyFields(object src, object dst, Dictionary<Object, Object> map)
		{
			// Engine components copy all their state but the per-instance parts marked NonSerialized.
			bool engineType = src is Component && src.GetType().Assembly == typeof(Object).Assembly;
			for (Type type = src.GetType(); type != null && type != typeof(Behaviour) && type != typeof(Component) && type != typeof(object); type = type.BaseType)
			{
				foreach (FieldInfo f in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (engineType ? f.IsDefined(typeof(NonSerializedAttribute), false) : !Serialized(f)) continue;
					object value;
					if (TryCopy(f.GetValue(src), f.FieldType, map, engineType, out value)) f.SetValue(dst, value);
				}
			}
		}

		static bool Serialized(FieldInfo f)
		{
			if (f.IsInitOnly || f.IsLiteral || f.IsDefined(typeof(NonSerializedAttribute), false)) return false;
			// Only public fields pass this test, while Unity also serializes private fields marked
			// SerializeField; this stub does not copy those.
			return f.IsPublic;
		}

		static bool TryCopy(object v, Type type, Dictionary<Object, Object> map, bool engineType, out object result)
		{
			result = v;
			if (v == null || v is string || type.IsPrimitive || type.IsEnum || v is ValueType) return true;
			if (v is Object)
			{
				Object mapped;
				if (map.TryGetValue((Object)v, out mapped)) result = mapped;
				return true;
			}
			if (v is Array)
			{
				Array a = (Array)v, copy = Array.CreateInstance(type.GetElementType(), a.Length);
				for (int i = 0; i < a.Length; i++)
				{
					object e;
					if (TryCopy(a.GetValue(i), type.GetElementType(), map, engineType, out e)) copy.SetValue(e, i);
				}
				result = copy;
				return true;
			}
			if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
			{
				IList list = (IList)v, copy = (IList)Activator.CreateInstance(type);
				Type et = type.GetGenericArguments()[0];
				foreach (object item in list)
				{
					object e;
					copy.Add(TryCopy(item, et, map, engineType, out e) ? e : null);
				}
				result = copy;
				return true;
			}
			if (type.IsDefined(typeof(SerializableAttribute), false) && type.Namespace != "System" && !(type.Namespace ?? "").StartsWith("System."))
			{
				Type vt = v.GetType();
				object copy = vt.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
					? Activator.CreateInstance(vt, true) : System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(vt);
				CopyFields(v, copy, map);
				result = copy;
				return true;
			}
			if (engineType && v is IDictionary) result = Activator.CreateInstance(v.GetType(), v);
			return engineType;
		}
	}
}
