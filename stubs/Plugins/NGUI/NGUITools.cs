// Stand-in for NGUI 2.x helpers (NGUITools, NGUIMath); the library is not available here.
using UnityEngine;

public static class NGUITools
{
	private static AudioSource source;

	// Plays the clip once on the UI's shared audio source (made on first use).
	public static AudioSource PlaySound(AudioClip clip, float volume, float pitch)
	{
		if (clip == null)
		{
			return null;
		}
		if (source == null)
		{
			GameObject go = new GameObject("NGUITools Sound");
			Object.DontDestroyOnLoad(go);
			source = go.AddComponent<AudioSource>();
		}
		source.pitch = pitch;
		source.PlayOneShot(clip, volume);
		return source;
	}

	// The first T on the object or one of its parents; null if none.
	public static T FindInParents<T>(GameObject go) where T : Component
	{
		for (Transform t = go.transform; t != null; t = t.parent)
		{
			T component = t.GetComponent<T>();
			if (component != null)
			{
				return component;
			}
		}
		return null;
	}
}

public static class NGUIMath
{
	// Unclamped.
	public static float Lerp(float from, float to, float factor)
	{
		return from * (1f - factor) + to * factor;
	}
}
