using UnityEngine;

public static partial class Scenes
{
	static void BuildServices()
	{
		Object("SaveManager").AddComponent<SaveManager>();
		Object("SettingsManager").AddComponent<SettingsManager>();
	}

	static void BuildContent()
	{
	}

	static void BuildWorld()
	{
	}
}
