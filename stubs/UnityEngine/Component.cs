// Stand-in for Unity's UnityEngine.Component, Behaviour and MonoBehaviour (engine not available here).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Reflection;

namespace UnityEngine
{
	public class Component : Object
	{
		internal GameObject gameObjectRef;
		internal int seq;
		internal bool awoken, enabledCalled, started;

		public GameObject gameObject { get { return gameObjectRef; } }
		public Transform transform { get { return gameObjectRef.transform; } }
		public override string name { get { return gameObjectRef.name; } set { gameObjectRef.name = value; } }
		public string tag { get { return gameObjectRef.tag; } set { gameObjectRef.tag = value; } }

		// The enabled switch the engine sees (Behaviour, Collider and Renderer have one).
		internal virtual bool IsEnabled { get { return true; } }
		// Engine components hook activation here (MonoBehaviours get messages instead).
		internal virtual void EngineEnable() { }
		internal virtual void EngineDisable() { }

		public T GetComponent<T>() { return gameObjectRef.GetComponent<T>(); }
		public T GetComponentInChildren<T>() { return gameObjectRef.GetComponentInChildren<T>(); }
		public T[] GetComponentsInChildren<T>() { return gameObjectRef.GetComponentsInChildren<T>(); }

		// Unity 4 shortcuts.
		public AudioSource audio { get { return GetComponent<AudioSource>(); } }
		public Animation animation { get { return GetComponent<Animation>(); } }
		public Camera camera { get { return GetComponent<Camera>(); } }
		public Collider collider { get { return GetComponent<Collider>(); } }
		public ParticleSystem particleSystem { get { return GetComponent<ParticleSystem>(); } }
		public Renderer renderer { get { return GetComponent<Renderer>(); } }
		public Rigidbody rigidbody { get { return GetComponent<Rigidbody>(); } }
	}

	public class Behaviour : Component
	{
		internal bool enabledFlag = true;
		internal override bool IsEnabled { get { return enabledFlag; } }

		public bool enabled
		{
			get { return enabledFlag; }
			set
			{
				if (value == enabledFlag) return;
				enabledFlag = value;
				if (awoken && gameObjectRef.activeInHierarchy && !gameObjectRef.prefab)
				{
					if (value) Engine.Enable(this);
					else Engine.Disable(this);
				}
			}
		}
	}

	public class MonoBehaviour : Behaviour
	{
		public Coroutine StartCoroutine(IEnumerator routine)
		{
			if (!gameObjectRef.activeInHierarchy)
			{
				Debug.LogError("Coroutine couldn't be started because the the game object '" + name + "' is inactive!");
				return null;
			}
			Coroutine c = new Coroutine(this, routine);
			Engine.coroutines.Add(c);
			c.Step();
			return c;
		}

		public void Invoke(string methodName, float time)
		{
			Engine.invokes.Add(new Engine.Invocation { target = this, method = methodName, due = Time.time + time, frame = Time.frameCount });
		}

		public bool IsInvoking(string methodName)
		{
			return Engine.invokes.Exists(i => i.target == (object)this && i.method == methodName);
		}

		public void CancelInvoke()
		{
			Engine.invokes.RemoveAll(i => i.target == (object)this);
		}
	}

	public class YieldInstruction { }

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal float seconds;
		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}

	public sealed class WaitForEndOfFrame : YieldInstruction { }

	public sealed class Coroutine : YieldInstruction
	{
		internal readonly MonoBehaviour owner;
		readonly IEnumerator routine;
		internal bool done;
		internal object waiting;
		internal double until;
		internal int frame;

		internal Coroutine(MonoBehaviour owner, IEnumerator routine) { this.owner = owner; this.routine = routine; }

		// Whether the thing it yielded lets it go on now (end-of-frame waits are run by their own pass).
		internal bool Ready(bool endOfFrame)
		{
			if (done) return false;
			if (waiting is WaitForEndOfFrame) return endOfFrame;
			if (endOfFrame || frame >= Time.frameCount) return false;
			if (waiting is WaitForSeconds) return Time.time >= until;
			if (waiting is Coroutine) return ((Coroutine)waiting).done;
			if (waiting is WWW) return ((WWW)waiting).isDone;
			if (waiting is AsyncOperation) return ((AsyncOperation)waiting).isDone;
			return true;
		}

		internal void Step()
		{
			try
			{
				if (!routine.MoveNext()) { done = true; return; }
			}
			catch (Exception e)
			{
				Debug.LogError(e.ToString());
				done = true;
				return;
			}
			waiting = routine.Current;
			frame = Time.frameCount;
			if (waiting is WaitForSeconds) until = Time.time + ((WaitForSeconds)waiting).seconds;
		}
	}

	// Messages are found by name on the class and its bases, whatever their access,
	// and called through a compiled delegate.
	static class Messages
	{
		sealed class Handler
		{
			public Type argType;
			public Func<Component, object, object> call;
		}

		static readonly Dictionary<(Type, string), Handler[]> cache = new Dictionary<(Type, string), Handler[]>();

		static Handler[] Find(Type type, string name)
		{
			var key = (type, name);
			Handler[] found;
			if (cache.TryGetValue(key, out found)) return found;
			List<MethodInfo> list = new List<MethodInfo>();
			for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
				foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if (m.Name == name && m.GetParameters().Length <= 1 && !m.ContainsGenericParameters && !list.Exists(x => x.GetParameters().Length == m.GetParameters().Length))
						list.Add(m);
			cache[key] = found = list.ConvertAll(Compile).ToArray();
			return found;
		}

		static Handler Compile(MethodInfo m)
		{
			ParameterExpression target = Expression.Parameter(typeof(Component)), arg = Expression.Parameter(typeof(object));
			ParameterInfo[] ps = m.GetParameters();
			Expression call = Expression.Call(Expression.Convert(target, m.DeclaringType), m,
				ps.Length == 1 ? new Expression[] { Expression.Convert(arg, ps[0].ParameterType) } : new Expression[0]);
			Expression body = m.ReturnType == typeof(void) ? Expression.Block(call, Expression.Constant(null)) : (Expression)Expression.Convert(call, typeof(object));
			return new Handler
			{
				argType = ps.Length == 1 ? ps[0].ParameterType : null,
				call = Expression.Lambda<Func<Component, object, object>>(body, target, arg).Compile()
			};
		}

		public static bool Has(Component target, string name) { return Find(target.GetType(), name).Length > 0; }

		// Calls the one-argument form when an argument is given and it exists, else the plain form.
		public static bool Send(Component target, string name, object arg, bool hasArg)
		{
			Handler[] hs = Find(target.GetType(), name);
			if (hs.Length == 0) return false;
			Handler h = hs[0];
			foreach (Handler x in hs)
				if ((x.argType != null) == hasArg) h = x;
			if (h.argType != null && arg == null && h.argType.IsValueType) arg = Activator.CreateInstance(h.argType);
			try
			{
				object result = h.call(target, arg);
				if (result is IEnumerator && target is MonoBehaviour) ((MonoBehaviour)target).StartCoroutine((IEnumerator)result);
			}
			catch (Exception e)
			{
				Debug.LogError(e.ToString());
			}
			return true;
		}
	}
}
