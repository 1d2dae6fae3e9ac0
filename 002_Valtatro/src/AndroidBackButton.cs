using UnityEngine;

/// <summary>
/// The Android back key arrives as KeyCode.Escape.
/// </summary>
public static class AndroidBackButton
{
	public static bool Pressed
	{
		get { return Input.GetKeyDown(KeyCode.Escape); }
	}
}
