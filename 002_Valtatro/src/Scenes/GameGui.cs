using UnityEngine;

public static partial class Scenes
{
	static void BuildGui()
	{
	}

	/// <summary>
	/// A notification prefab (Notification with its labels and tweens); callers set Text and Score.
	/// </summary>
	public static GameObject NotificationPrefab(string name)
	{
		return Engine.MakePrefab(name);
	}
}
