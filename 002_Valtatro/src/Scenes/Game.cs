using UnityEngine;

public static partial class Scenes
{
	public static void Game()
	{
		Object("SaveManager").AddComponent<SaveManager>();
		Object("SettingsManager").AddComponent<SettingsManager>();
	}
}
