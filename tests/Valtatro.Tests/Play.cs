using System;
using System.IO;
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
			Host.Program.Start(Data);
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
