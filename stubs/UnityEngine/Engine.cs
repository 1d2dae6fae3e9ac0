// Stand-in for Unity's player loop and scene manager (engine not available here): the control surface
// the host, the scene builders and the tests drive, and the frame order of Unity's messages.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public static class Engine
	{
		public static float Step = 0.02f;

		static readonly List<GameObject> all = new List<GameObject>();
		internal static readonly List<Component> components = new List<Component>();
		static readonly List<Component> startQueue = new List<Component>();
		static readonly List<Object> destroyQueue = new List<Object>();
		static readonly Dictionary<string, System.Action> scenes = new Dictionary<string, System.Action>();
		static readonly List<AsyncOperation> loadQueue = new List<AsyncOperation>();
		internal static readonly List<AsyncOperation> asyncLoads = new List<AsyncOperation>();
		internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
		internal static readonly List<Invocation> invokes = new List<Invocation>();
		internal static readonly List<Component> timers = new List<Component>();
		internal static int componentSeq;
		static bool building;

		internal class Invocation
		{
			public MonoBehaviour target;
			public string method;
			public double due;
			public int frame;
		}

		public static string LoadedScene { get; private set; }

		public static IEnumerable<GameObject> Objects
		{
			get { return all.Where(g => !g.prefab && !g.destroyed).ToArray(); }
		}

		public static void Reset(string dataPath, string resourcesPath)
		{
			foreach (GameObject go in all) go.destroyed = true;
			foreach (Component c in components) c.destroyed = true;
			all.Clear();
			components.Clear();
			startQueue.Clear();
			destroyQueue.Clear();
			loadQueue.Clear();
			asyncLoads.Clear();
			coroutines.Clear();
			invokes.Clear();
			timers.Clear();
			Physics.Reset();
			building = false;
			LoadedScene = null;
			Time.Reset();
			Input.Reset();
			// Every reset reseeds Random with the fixed seed 1, so random values repeat from one
			// reset to the next, whereas Unity seeds its generator differently on each launch.
			Random.rng = new System.Random(1);
			Application.persistentDataPath = dataPath;
			Resources.folder = resourcesPath;
			PlayerPrefs.Load();
		}

		public static void RegisterScene(string name, System.Action build) { scenes[name] = build; }

		public static void LoadScene(string name) { Load(name, false); }

		internal static void QueueLoad(AsyncOperation op) { loadQueue.Add(op); }

		static void Load(string name, bool additive)
		{
			System.Action build;
			if (!scenes.TryGetValue(name, out build))
			{
				Debug.LogError("Level '" + name + "' (-1) couldn't be loaded because it has not been added to the build settings.");
				return;
			}
			if (!additive)
				foreach (GameObject go in all.ToArray())
					if (!go.prefab && !go.destroyed && go.transform.parent == null && !go.keepOnLoad) DestroyObject(go);
			building = true;
			try { build(); }
			finally { building = false; }
			LoadedScene = name;
			Sweep();
			foreach (Component c in components.Where(c => !c.awoken).OrderBy(c => c.seq).ToArray())
				if (!c.awoken && !c.destroyed && !c.gameObjectRef.prefab && c.gameObjectRef.activeInHierarchy) Wake(c);
			// A level that the new scene's Awake asks for is there before the scene's first Start.
			LoadQueued();
		}

		static void LoadQueued()
		{
			AsyncOperation[] loads = loadQueue.ToArray();
			loadQueue.Clear();
			foreach (AsyncOperation l in loads)
			{
				Load(l.scene, l.additive);
				l.Finish();
			}
		}

		public static GameObject MakePrefab(string name)
		{
			GameObject go = new GameObject(name);
			go.prefab = true;
			return go;
		}

		public static void Frames(int n) { for (int i = 0; i < n; i++) Frame(); }

		public static void Wait(float seconds)
		{
			int n = (int)Math.Ceiling(seconds / Step - 1e-4);
			Frames(n);
		}

		public static void Frame()
		{
			Time.BeginFrame(Step);
			RunStarts();
			while (Time.NextFixedStep())
			{
				Broadcast("FixedUpdate");
				Physics.Simulate(Time.fixedDeltaTime);
				Time.EndFixedStep();
			}
			Broadcast("Update");
			RunCoroutines(false);
			RunInvokes();
			Broadcast("LateUpdate");
			// OnPostRender is the only render message this loop sends: nothing is drawn, and it
			// sends no OnPreRender or OnGUI, which Unity sends each frame.
			foreach (Camera cam in components.OfType<Camera>().ToArray())
				if (cam.enabledCalled)
					foreach (Component c in cam.gameObjectRef.components.ToArray())
						if (c is MonoBehaviour && c.enabledCalled) Messages.Send(c, "OnPostRender", null, false);
			RunCoroutines(true);
			foreach (Component t in timers.ToArray())
				if (t.destroyed || !((ITimed)t).Tick()) timers.Remove(t);
			foreach (AsyncOperation op in asyncLoads.ToArray())
				if (op.Advance()) { asyncLoads.Remove(op); QueueLoad(op); }
			while (destroyQueue.Count > 0)
			{
				Object[] q = destroyQueue.ToArray();
				destroyQueue.Clear();
				foreach (Object o in q)
				{
					if (o is GameObject) DestroyObject((GameObject)o);
					else DestroyComponent((Component)o);
				}
			}
			LoadQueued();
			Input.EndFrame();
			Sweep();
		}

		// Destroyed objects leave the lists here, not one by one.
		static void Sweep()
		{
			all.RemoveAll(g => g.destroyed);
			components.RemoveAll(c => c.destroyed);
		}

		// Stand-in for the device pausing or resuming the app.
		public static void Pause(bool paused) { Broadcast("OnApplicationPause", paused, true); }

		static void Broadcast(string message) { Broadcast(message, null, false); }

		internal static void Broadcast(string message, object arg, bool hasArg)
		{
			// Behaviours enabled while the message goes round get it from the next frame on.
			foreach (Component c in components.Where(c => c is MonoBehaviour && c.started && c.enabledCalled && Messages.Has(c, message)).ToArray())
				if (c.enabledCalled && !c.destroyed) Messages.Send(c, message, arg, hasArg);
		}

		static void RunStarts()
		{
			while (startQueue.Count > 0)
			{
				Component[] q = startQueue.OrderBy(c => c.seq).ToArray();
				startQueue.Clear();
				foreach (Component c in q)
				{
					if (c.destroyed || c.started || !c.enabledCalled) continue;
					c.started = true;
					Messages.Send(c, "Start", null, false);
				}
			}
		}

		static void RunCoroutines(bool endOfFrame)
		{
			foreach (Coroutine c in coroutines.ToArray())
				if (c.Ready(endOfFrame)) c.Step();
			coroutines.RemoveAll(c => c.done);
		}

		static void RunInvokes()
		{
			foreach (Invocation i in invokes.ToArray())
			{
				if (i.due > Time.time || i.frame >= Time.frameCount || !invokes.Contains(i)) continue;
				invokes.Remove(i);
				if (!i.target.destroyed) Messages.Send(i.target, i.method, null, false);
			}
		}

		// ---- object life ----

		internal static void Register(GameObject go) { all.Add(go); }

		internal static void Track(Component c) { components.Add(c); }

		internal static void ComponentAdded(Component c)
		{
			if (!building && !c.gameObjectRef.prefab && c.gameObjectRef.activeInHierarchy) Wake(c);
		}

		internal static void Activate(GameObject go)
		{
			if (building || go.prefab) return;
			foreach (Component c in SubtreeComponents(go))
				if (!c.destroyed && c.gameObjectRef.activeInHierarchy) Wake(c);
		}

		internal static void Deactivate(GameObject go)
		{
			foreach (Component c in SubtreeComponents(go))
				if (c.enabledCalled) Disable(c);
		}

		static List<Component> SubtreeComponents(GameObject go)
		{
			List<Component> list = new List<Component>();
			Collect(go.transform, list);
			return list;
		}

		static void Collect(Transform t, List<Component> list)
		{
			list.AddRange(t.gameObject.components);
			foreach (Transform c in t.children) Collect(c, list);
		}

		// Awake (once) and OnEnable, as an object becomes active.
		static void Wake(Component c)
		{
			if (!c.awoken)
			{
				c.awoken = true;
				if (c is MonoBehaviour) Messages.Send(c, "Awake", null, false);
			}
			if (c.IsEnabled && !c.enabledCalled && !c.destroyed && c.gameObjectRef.activeInHierarchy) Enable(c);
		}

		internal static void Enable(Component c)
		{
			c.enabledCalled = true;
			if (!c.started && c is MonoBehaviour) startQueue.Add(c);
			if (c is MonoBehaviour) Messages.Send(c, "OnEnable", null, false);
			else c.EngineEnable();
		}

		internal static void Disable(Component c)
		{
			if (!c.enabledCalled) return;
			c.enabledCalled = false;
			if (c is MonoBehaviour)
			{
				Messages.Send(c, "OnDisable", null, false);
				if (!c.gameObjectRef.activeInHierarchy)
					foreach (Coroutine co in coroutines)
						if (co.owner == (object)c) co.done = true;
			}
			else c.EngineDisable();
		}

		internal static void StartTimer(Component c) { if (!timers.Contains(c)) timers.Add(c); }

		internal static void QueueDestroy(Object o) { if (!destroyQueue.Contains(o)) destroyQueue.Add(o); }

		internal static void DestroyObject(GameObject go)
		{
			if (go.destroyed) return;
			foreach (Transform child in go.transform.children.ToArray()) DestroyObject(child.gameObject);
			foreach (Component c in go.components.ToArray()) DestroyComponent(c);
			go.destroyed = true;
			go.transform.SetParentRaw(null);
		}

		internal static void DestroyComponent(Component c)
		{
			if (c.destroyed) return;
			Disable(c);
			if (c is MonoBehaviour && c.awoken) Messages.Send(c, "OnDestroy", null, false);
			c.destroyed = true;
			foreach (Coroutine co in coroutines)
				if (co.owner == (object)c) co.done = true;
			invokes.RemoveAll(i => i.target == (object)c);
			if (!(c is Transform)) c.gameObjectRef.components.Remove(c);
		}

		internal static Type FindType(string name)
		{
			foreach (System.Reflection.Assembly a in AppDomain.CurrentDomain.GetAssemblies())
			{
				Type t = a.GetType(name);
				if (t != null) return t;
			}
			foreach (System.Reflection.Assembly a in AppDomain.CurrentDomain.GetAssemblies())
				foreach (Type t in a.GetTypes())
					if (t.Name == name && typeof(Component).IsAssignableFrom(t)) return t;
			return null;
		}
	}

	// Engine components that time out (animations, sounds, particles): ticked each frame until Tick says done.
	internal interface ITimed
	{
		bool Tick();
	}
}
