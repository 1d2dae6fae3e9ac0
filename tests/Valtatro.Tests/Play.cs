using System;
using System.IO;
using System.Reflection;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Valtatro.Tests
{
	/// <summary>
	/// Each test gets a fresh data folder and starts the program as the host does.
	/// </summary>
	public abstract class Play : IDisposable
	{
		protected readonly string Data = Path.Combine(Path.GetTempPath(), "valtatro-" + Guid.NewGuid().ToString("N"));

		protected Play()
		{
			Directory.CreateDirectory(Data);
		}

		/// <summary>
		/// Starts (or restarts, keeping the data folder) the program at the Preloader.
		/// </summary>
		protected void Start()
		{
			ClearStatics();
			Host.Program.Start(Data);
		}

		/// <summary>
		/// A new process starts with these statics unset; the tests share one process.
		/// </summary>
		static void ClearStatics()
		{
			foreach (var (type, name) in new[] { (typeof(PowerUpPickup), "PropMap"), (typeof(BoostPickup), "lastActiveTime"), (typeof(CoinPickup), "soundStartedTime"), (typeof(Lightmap), "nextOffset"), (typeof(DialogManager), "ButtonClicked"), (typeof(DialogManager), "Cancelled") })
			{
				FieldInfo field = type.GetField(name, BindingFlags.Static | BindingFlags.NonPublic | BindingFlags.Public);
				field.SetValue(null, field.FieldType.IsValueType ? Activator.CreateInstance(field.FieldType) : null);
			}
			Store.Reset();
			FlurryAndroid.Events.Clear();
		}

		/// <summary>
		/// Runs frames until the scene is loaded, at most the given seconds.
		/// </summary>
		protected void WaitFor(string scene, float seconds = 20.0f)
		{
			for (float t = 0; t < seconds && Engine.LoadedScene != scene; t += Engine.Step)
				Engine.Frame();
			Assert.Equal(scene, Engine.LoadedScene);
		}

		protected static string Do(string line)
		{
			StringWriter output = new StringWriter();
			Host.Commands.Execute(line, output);
			return output.ToString();
		}

		public void Dispose()
		{
			Directory.Delete(Data, true);
		}
	}
}
