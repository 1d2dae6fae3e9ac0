/*
 * Plays this object's audio only while its assigned Theme is current, fading the volume in or out
 * with iTween over FadeTime. Pausing the game stops playback, and unpausing restarts it if the
 * theme still matches. When a fade ends, the audio is stopped if the theme no longer matches.
 */
using System.Collections;
using UnityEngine;

public class ThemedAudio : ThemeObserver
{
	public Theme Theme;
	public float FadeTime = 5;

	private bool _enabled;

	public void Start()
	{
		Singleton<ThemeManager>.Instance.RegisterObserver(this);
		Singleton<GameManager>.Instance.Game.OnStateChanged += OnGameStateChanged;

		audio.enabled = false;
		audio.volume = 0.0f;
		_enabled = false;
		UpdateAudio(Singleton<ThemeManager>.Instance.CurrentTheme);
	}

	public void OnEnable()
	{
		UpdateAudio(Singleton<ThemeManager>.Instance.CurrentTheme);
	}

	public void OnDisable()
	{
		_enabled = false;
		audio.enabled = false;
	}

	public override void ThemeChanged(Theme theme)
	{
		UpdateAudio(theme);
	}

	void OnGameStateChanged(GameState game)
	{
		if (game.Paused && audio.enabled)
		{
			audio.enabled = false;
			audio.Stop();
		}
		else if (!game.Paused && !audio.enabled && _enabled)
		{
			audio.enabled = true;
			audio.Play();
		}
	}

	void UpdateAudio(Theme theme)
	{
		if (!gameObject.activeInHierarchy)
			return;
		
		// _enabled records whether the theme matches; returning when it is unchanged keeps
		// repeated calls from restarting the fade.
		bool enabled = (theme == Theme);
		if (_enabled == enabled)
			return;

		_enabled = enabled;
		if (!gameObject.activeInHierarchy)
			return;

		if (_enabled && !audio.enabled)
		{
			audio.enabled = true;
			audio.Play();
		}
		
		Hashtable options = new Hashtable();
		options.Add("volume", _enabled ? 1 : 0);
		options.Add("time", FadeTime);
		// The callback also fires after fade-ins, but only acts when _enabled is false.
		options.Add("oncomplete", "OnFadeOutComplete");
		iTween.AudioTo(gameObject, options);
	}

	private void OnFadeOutComplete()
	{
		if (!_enabled && audio.enabled)
		{
			audio.enabled = false;
			audio.Stop();
		}
	}
}
