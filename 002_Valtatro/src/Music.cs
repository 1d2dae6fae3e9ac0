using UnityEngine;
using System.Collections;

/// <summary>
/// Fades its AudioSource in and out with iTween. playing is the requested state, and playingActual
/// is the audible state once mute is applied.
/// </summary>
public class Music : MonoBehaviour
{
    // Public

    public bool PlayOnAwake;
    public float FadeInTime = 0.5f;
    public float FadeOutTime = 1.0f;
    public float Volume = 1.0f;


    // Private

    bool playing = false;
    bool playingActual = false;

    AudioLowPassFilter lowPassFilter;


    // Methods

    public virtual void Start()
    {
        // Subscribe to when the music mute changes
        Settings settings = Singleton<SettingsManager>.Instance.Settings;
        settings.MusicMuteChanged += OnMusicMuteChanged;

        // Music should always start off
        audio.volume = 0;

        // Reflect the actual music volume
        UpdateMusicAudio();

        // Subscribe to when the game is paused to apply a low-pass filter
        Singleton<GameManager>.Instance.Game.OnStateChanged += OnGameStateChanged;
        lowPassFilter = GetComponent<AudioLowPassFilter>();

        if (PlayOnAwake)
        {
            SetPlaying(true);
        }
    }

    /// <summary>
    /// With restart, a source still running silently is stopped and played again, so the track
    /// starts from the beginning instead of resuming.
    /// </summary>
    public void SetPlaying(bool value, bool restart = true)
    {
        playing = value;

        if (restart)
        {
            // Stop the source if it's playing but we're playing externally
            if (playing && !playingActual)
            {
                audio.Stop();
            }
        }

        // Play the source if it's about to be playing but is not
        if (playing && !audio.isPlaying)
        {
            audio.Play();
        }

        // Reflect the actual music
        UpdateMusicAudio();
    }

    void OnMusicMuteChanged(Settings settings)
    {
        UpdateMusicAudio();
    }

    public void OnGameStateChanged(GameState state)
    {
        // If the game state changed but we have no filter to alter, we're done
        if (lowPassFilter == null)
        {
            return;
        }

        // Alter the low-pass filter based on game state
        lowPassFilter.enabled = state.Paused;
    }

    void UpdateMusicAudio()
    {
        // Determine if we need to fade the track in or out
        Settings settings = Singleton<SettingsManager>.Instance.Settings;

        bool muted = settings.MusicMute;

        // Mute counts as not playing, so muting fades the track out without stopping it.
        bool playingNew = playing && !muted;

        // Fades in
        if (playingNew && !playingActual)
        {
            Hashtable fadeInArgs = new Hashtable();
            fadeInArgs.Add("volume", Volume);
            fadeInArgs.Add("time", FadeInTime);
            // ignoretimescale lets the fade run while Time.timeScale is 0.
            fadeInArgs.Add("ignoretimescale", true);

            iTween.AudioTo(gameObject, fadeInArgs);
        }
        // Fades out
        else if (!playingNew && playingActual)
        {
            Hashtable fadeOutArgs = new Hashtable();
            fadeOutArgs.Add("volume", 0.0f);
            fadeOutArgs.Add("time", FadeOutTime);
            fadeOutArgs.Add("ignoretimescale", true);

            iTween.AudioTo(gameObject, fadeOutArgs);
        }

        // Updated at once, before the fade finishes, so a quick toggle starts a new tween over the
        // running one.
        playingActual = playingNew;
    }

}
