/*
 * Plays one randomly chosen clip through an AudioSource with random volume and pitch, either at
 * once or after a random delay. Play stores the source, and PlayImmediate takes a clip from
 * GetRandomClip, which retries TryRandomClip while subclasses reject clips through
 * IsClipAcceptable.
 */
using System;
using UnityEngine;

[RequireComponent(typeof(AudioSource))]
public class RandomSound : MonoBehaviour 
{
	private const int RandomAttempts = 10;
	public AudioClip[] Sounds;
	public float MinVolume = 0.5f;
	public float MaxVolume = 1f;
	public float MinPitch = 1f;
	public float MaxPitch = 1f;
	public float MinDelay;
	public float MaxDelay;
	public bool AllowSameSequential;

	private AudioSource source;
	private int lastIndex = -1;

	public virtual void Play(AudioSource source = null)
	{
		if (source == null)
		{
			// Falls back to this object's own AudioSource, which RequireComponent keeps present.
			this.source = audio;
		}
		else
		{
			this.source = source;
		}
		
		if (MaxDelay == 0)
		{
			PlayImmediate();
		}
		else
		{
			// MinDelay only counts when MaxDelay is nonzero, and a delayed call uses whatever
			// source the latest Play stored.
			Invoke ("PlayImmediate", UnityEngine.Random.Range (MinDelay,MaxDelay));
		}
	}

	void PlayImmediate()
	{
		AudioClip clip = GetRandomClip ();
		
		// These checks run at play time because a delayed call may find the source disabled or
		// deactivated.
		if (source && clip && source.enabled && source.gameObject.activeInHierarchy)
		{
			float volume = UnityEngine.Random.Range(MinVolume,MaxVolume);
			source.pitch = UnityEngine.Random.Range(MinPitch,MaxPitch) * AudioManager.Instance.Pitch;
			source.PlayOneShot(clip,volume);
		}
	}

	public virtual AudioClip GetRandomClip()
	{
		int c = Sounds.Length;
		AudioClip clip = null;
		if (c <= 0) return null;
		if (c == 1) return Sounds [0];
		//occasionally we can randomly pick the same sound ten times in a row -> avoid!
		for (int i = 0; i < RandomAttempts; ++i)
		{
			clip = TryRandomClip();
			if (IsClipAcceptable(clip)) return clip;
		}

		// After ten rejected tries the last candidate is used anyway.
		return clip;
	}

	AudioClip TryRandomClip()
	{
		int r = UnityEngine.Random.Range(0,Sounds.Length);
		//if we don't allow same twice then find the next clip along
		if ((AllowSameSequential == false) && (r == lastIndex))
		{
			// With three sounds and lastIndex 2, a roll of 2 becomes 3 and wraps to 0.
			r++;
			if (r >= Sounds.Length) r = 0;
		}
		lastIndex = r;

		if (r < 0 || r >= Sounds.Length) return null;
		return Sounds[r];
	}

	protected virtual bool IsClipAcceptable(AudioClip clip)
	{
		return true;
	}
}
