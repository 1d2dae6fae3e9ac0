using UnityEngine;

/// <summary>
/// Loads the player's settings and applies Mute to all audio. Needed in the Preloader scene as well
/// as in Game.
/// </summary>
public class SettingsManager : Singleton<SettingsManager>
{
	private Settings settings;

	public Settings Settings
	{
		get
		{
			// Loaded on first use, so the settings are ready whichever Awake or Start asks first.
			if (settings == null)
			{
				settings = new Settings();
				settings.Load();
				settings.MuteChanged += OnMuteChanged;
				ApplyMute();
			}
			return settings;
		}
	}

	private void OnMuteChanged(Settings settings)
	{
		ApplyMute();
	}

	/// <summary>
	/// Nothing else applies Mute, so it silences everything through the listener. Music applies
	/// MusicMute itself.
	/// </summary>
	private void ApplyMute()
	{
		AudioListener.volume = settings.Mute ? 0f : 1f;
	}
}
