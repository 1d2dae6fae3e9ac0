// The host example: what the Unity player and the phone do, and nothing of the game. It registers
// the scene builders (the build settings), sets the data and Resources folders, loads Preloader,
// runs frames on the fixed step, turns typed lines into input and prints what the screen shows.
using System;
using System.IO;
using UnityEngine;

namespace Host
{
	public static class Program
	{
		public static int Main(string[] args)
		{
			string data = Path.Combine(Directory.GetCurrentDirectory(), "data");
			TextReader input = Console.In;
			for (int i = 0; i < args.Length; i++)
			{
				if (args[i] == "--data" && i + 1 < args.Length)
					data = args[++i];
				else
					input = new StreamReader(args[i]);
			}
			Directory.CreateDirectory(data);
			Start(data);
			string line;
			while ((line = input.ReadLine()) != null)
			{
				Console.WriteLine("> " + line);
				if (!Commands.Execute(line, Console.Out))
					break;
			}
			return 0;
		}

		/// <summary>
		/// Registers the scenes, points the engine at the data and Resources folders and loads the
		/// first scene.
		/// </summary>
		public static void Start(string dataPath)
		{
			Scenes.Register();
			Engine.Reset(dataPath, Path.Combine(AppContext.BaseDirectory, "Resources"));
			Engine.LoadScene("Preloader");
		}
	}
}
