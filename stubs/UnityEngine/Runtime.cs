// Stand-in for Unity's runtime services (Time, Input, Screen, Application, SystemInfo, settings, Debug, attributes) (engine not available here).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public static class Time
	{
		static double now, fixedNow, realNow;
		static float delta;
		static bool inFixed;

		public static float time { get { return (float)(inFixed ? fixedNow : now); } }
		public static float deltaTime { get { return inFixed ? fixedDeltaTime : delta; } }
		public static float fixedTime { get { return (float)fixedNow; } }
		public static float fixedDeltaTime = 0.02f;
		public static float realtimeSinceStartup { get { return (float)realNow; } }
		public static float timeScale = 1f;
		public static int frameCount { get; private set; }

		internal static void Reset()
		{
			now = fixedNow = realNow = 0;
			delta = 0;
			inFixed = false;
			timeScale = 1f;
			fixedDeltaTime = 0.02f;
			frameCount = 0;
		}

		internal static void BeginFrame(float step)
		{
			frameCount++;
			realNow += step;
			delta = step * timeScale;
			now += delta;
		}

		// FixedUpdate runs on scaled time in fixedDeltaTime steps that catch up with Time.time.
		internal static bool NextFixedStep()
		{
			if (fixedNow + fixedDeltaTime > now + 1e-6) return false;
			fixedNow += fixedDeltaTime;
			inFixed = true;
			return true;
		}
		internal static void EndFixedStep() { inFixed = false; }
	}

	public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

	public struct Touch
	{
		int id;
		Vector2 pos, delta;
		TouchPhase ph;
		public Touch(int fingerId, Vector2 position, Vector2 deltaPosition, TouchPhase phase)
		{
			id = fingerId; pos = position; delta = deltaPosition; ph = phase;
		}
		public int fingerId { get { return id; } }
		public Vector2 position { get { return pos; } }
		public Vector2 deltaPosition { get { return delta; } }
		public TouchPhase phase { get { return ph; } }
	}

	public enum KeyCode { None = 0, Escape = 27 }

	// Holds what the host or a test set. Touches advance by themselves after each frame:
	// Began/Moved become Stationary (no delta), Ended/Canceled are lifted.
	public static class Input
	{
		static Touch[] current = new Touch[0];
		static readonly HashSet<KeyCode> keys = new HashSet<KeyCode>(), keysBefore = new HashSet<KeyCode>();

		public static Vector3 mousePosition { get; set; }
		public static int touchCount { get { return current.Length; } }
		public static Touch[] touches { get { return (Touch[])current.Clone(); } }
		public static Touch GetTouch(int index) { return current[index]; }

		// The phone has no mouse and no axes: the host sets touches and keys only.
		public static bool GetMouseButton(int button) { return false; }
		/// <summary>
		/// GetMouseButton and these two always give false here, while Unity by default simulates
		/// the left mouse button from touches.
		/// </summary>
		public static bool GetMouseButtonDown(int button) { return false; }
		public static bool GetMouseButtonUp(int button) { return false; }
		public static bool GetKeyDown(KeyCode key) { return keys.Contains(key) && !keysBefore.Contains(key); }
		/// <summary>
		/// Any axis name gives 0 here, while Unity throws an ArgumentException for an axis that is
		/// not set up.
		/// </summary>
		public static float GetAxis(string axisName) { return 0f; }

		public static void SetTouches(params Touch[] touches) { current = (Touch[])touches.Clone(); }
		public static void SetKey(KeyCode key, bool down) { if (down) keys.Add(key); else keys.Remove(key); }

		internal static void EndFrame()
		{
			keysBefore.Clear();
			keysBefore.UnionWith(keys);
			List<Touch> next = new List<Touch>();
			foreach (Touch t in current)
				if (t.phase != TouchPhase.Ended && t.phase != TouchPhase.Canceled)
					next.Add(new Touch(t.fingerId, t.position, Vector2.zero, TouchPhase.Stationary));
			current = next.ToArray();
		}

		internal static void Reset()
		{
			current = new Touch[0];
			keys.Clear();
			keysBefore.Clear();
			mousePosition = Vector3.zero;
		}
	}

	public enum ScreenOrientation { Unknown, Portrait, PortraitUpsideDown, LandscapeLeft, LandscapeRight, AutoRotation }

	public static class Screen
	{
		/// <summary>
		/// These are fixed values that code may overwrite, whereas Unity reports the device's
		/// actual screen.
		/// </summary>
		public static int width = 1280;
		public static int height = 720;
		public static float dpi = 320f;
		public static ScreenOrientation orientation = ScreenOrientation.LandscapeLeft;
		public static bool autorotateToLandscapeLeft = true, autorotateToLandscapeRight = true;
		public static bool autorotateToPortrait, autorotateToPortraitUpsideDown;
	}

	public enum RuntimePlatform { IPhonePlayer, Android, WindowsEditor }

	public enum SystemLanguage { English, Portuguese }

	public static class Application
	{
		public static RuntimePlatform platform = RuntimePlatform.Android;
		public static string persistentDataPath { get; internal set; }
		public static int targetFrameRate = -1;
		public static SystemLanguage systemLanguage = SystemLanguage.English;

		// Sends OnApplicationQuit; the host stops running frames.
		public static void Quit() { Engine.Broadcast("OnApplicationQuit", null, false); }

		public static void LoadLevelAdditive(string name) { Engine.QueueLoad(new AsyncOperation(name, true)); }

		// The load takes about half a second of unscaled time, then the scene switches at the end of a frame.
		public static AsyncOperation LoadLevelAsync(string name)
		{
			AsyncOperation op = new AsyncOperation(name, false);
			Engine.asyncLoads.Add(op);
			return op;
		}
	}

	public class AsyncOperation : YieldInstruction
	{
		internal readonly string scene;
		internal readonly bool additive;
		readonly float start;

		internal AsyncOperation(string scene, bool additive)
		{
			this.scene = scene;
			this.additive = additive;
			start = Time.realtimeSinceStartup;
		}

		public float progress { get; private set; }
		public bool isDone { get; private set; }

		internal bool Advance()
		{
			progress = Math.Min(0.9f, 0.9f * (Time.realtimeSinceStartup - start) / 0.5f);
			return progress >= 0.9f;
		}

		internal void Finish() { progress = 1f; isDone = true; }
	}

	public static class SystemInfo
	{
		/// <summary>
		/// Each value here is a fixed field that code may overwrite, whereas Unity's are read-only
		/// properties that report the actual device.
		/// </summary>
		public static string deviceModel = "Stand-in Device";
		public static string graphicsDeviceName = "Stand-in GPU";
		public static string deviceName = "Stand-in";
		public static string deviceType = "Handheld";
		public static string deviceUniqueIdentifier = "0000000000000000";
		public static int graphicsDeviceID = 0;
		public static string graphicsDeviceVendor = "Stand-in";
		public static int graphicsDeviceVendorID = 0;
		public static string graphicsDeviceVersion = "OpenGL ES 2.0";
		public static int graphicsMemorySize = 512;
		public static int graphicsPixelFillrate = -1;
		public static int graphicsShaderLevel = 30;
		public static string operatingSystem = "Android OS";
		public static int processorCount = 4;
		public static string processorType = "ARMv7";
		public static int supportedRenderTargetCount = 1;
		public static bool supports3DTextures = false;
		public static bool supportsAccelerometer = true;
		public static bool supportsComputeShaders = false;
		public static bool supportsGyroscope = true;
		public static bool supportsImageEffects = true;
		public static bool supportsInstancing = false;
		public static bool supportsLocationService = true;
		public static bool supportsRenderTextures = true;
		public static bool supportsShadows = false;
		public static bool supportsVertexPrograms = true;
		public static bool supportsVibration = true;
		public static int systemMemorySize = 2048;
	}

	public static class QualitySettings
	{
		static int level = 3;
		public static int GetQualityLevel() { return level; }
		public static void SetQualityLevel(int index) { level = index; }
	}

	public static class RenderSettings
	{
		public static Color ambientLight = new Color(0.2f, 0.2f, 0.2f, 1f);
	}

	public static class Debug
	{
		public static void Log(object message) { Console.Out.WriteLine(message); }
		/// <summary>
		/// Unity logs warnings and errors under their own log type rather than with a text prefix;
		/// here all three write plain text to standard output.
		/// </summary>
		public static void LogWarning(object message) { Console.Out.WriteLine("Warning: " + message); }
		public static void LogError(object message) { Console.Out.WriteLine("Error: " + message); }
	}

	[AttributeUsage(AttributeTargets.Class)]
	public sealed class AddComponentMenu : Attribute
	{
		public AddComponentMenu(string menuName) { }
	}

	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
	public sealed class RequireComponent : Attribute
	{
		internal readonly Type type;
		public RequireComponent(Type requiredComponent) { type = requiredComponent; }
	}
}
