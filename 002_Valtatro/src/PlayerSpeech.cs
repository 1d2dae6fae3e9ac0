/*
 * Throttles player speech with a cooldown shared by every instance through static fields. Play is
 * skipped while the next-speech time lies ahead, and afterwards pushes that time 0.7 seconds on.
 * The clip last chosen by any instance is reported as not acceptable.
 */
using UnityEngine;

public class PlayerSpeech : RandomEnableSound
{
	private const float SpeechTimeout = 0.7f;

	public bool IgnoreSpeechTimeout;
	public bool UpdateSpeechTimeout = true;

	private static float NextSpeechTime;

	private static AudioClip lastSpeechClip;

	public PlayerSpeech()
	{
	}

	public void Start()
	{
	}

	public static bool CanSpeak()
	{
		return Time.time >= NextSpeechTime;
	}

	public static void UpdateTimeout()
	{
		NextSpeechTime = Time.time + SpeechTimeout;
	}

	public override void Play(AudioSource source = null)
	{
		if (this.IgnoreSpeechTimeout == false && CanSpeak() == false)
		{
			return;
		}

		base.Play(source);

		if (this.UpdateSpeechTimeout)
		{
			UpdateTimeout();
		}
	}

	public override AudioClip GetRandomClip()
	{
		lastSpeechClip = base.GetRandomClip();

		return lastSpeechClip;
	}

	protected override bool IsClipAcceptable(AudioClip clip)
	{
		return clip != lastSpeechClip;
	}
}
