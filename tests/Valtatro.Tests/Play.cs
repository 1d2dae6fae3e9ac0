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
		/// Loads the Game scene straight away (a returning player who has turned the intro off),
		/// by default past the first play and the tutorial, and runs frames until the title shows.
		/// </summary>
		protected void StartGame(bool firstPlay = false, System.Action built = null)
		{
			Load("Game");
			if (built != null)
				built();
			if (!firstPlay)
			{
				SettingsManager.Instance.Settings.TutorialActive = false;
				AccountManager.Instance.Account.ClearFTU();
			}
			Until(() => GUIController.Instance.CurrentState == GUIController.GUIState.Title, 2);
		}

		/// <summary>
		/// Builds a scene in a fresh program without running a frame.
		/// </summary>
		protected void Load(string scene)
		{
			ClearStatics();
			Scenes.Register();
			Engine.Reset(Data, Path.Combine(AppContext.BaseDirectory, "Resources"));
			Engine.LoadScene(scene);
		}

		/// <summary>
		/// Runs frames until the condition holds, failing after the given seconds.
		/// </summary>
		protected static void Until(Func<bool> condition, float seconds)
		{
			for (float t = 0; !condition(); t += Engine.Step)
			{
				Assert.True(t < seconds, "timed out");
				Engine.Frame();
			}
		}

		/// <summary>
		/// Presses Play on the title and runs until the run has started.
		/// </summary>
		protected void StartRun()
		{
			Do("click Play");
			Until(() => GameManager.Instance.Game.Started, 5);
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
