/*
 * Pause menu model. On Start it subscribes to GUI state and mute-setting changes, copies the
 * current mute flags into the view context and updates visibility, so ViewModel must already be
 * set. Resume, the title return and the mute toggles are view actions, and the Android back button
 * resumes.
 */
using UnityEngine;

namespace Valtatro.Dalsarex.GUI.PausedUI
{
	public class PausedModel : GUIModel, IPausedModel
	{
		public PausedViewModel ViewModel { get; set; }

		public void Start()
		{
			Singleton<GUIController>.Instance.OnStateChanged += OnGUIStateChanged;

			Singleton<SettingsManager>.Instance.Settings.MusicMuteChanged += OnMusicMuteChanged;
			Singleton<SettingsManager>.Instance.Settings.MuteChanged += OnMuteChanged;

			UpdateMusicMute();
			UpdateMute();

			ViewModel.UpdateVisibility();
		}

		public void Update()
		{
			if (AndroidBackButton.Pressed)
				Resume();
		}

		public void Resume()
		{
			// A living player resumes through the Countdown state, while a dead player skips it
			// and resumes the game straight into the Game state.
			if (!Singleton<GameManager>.Instance.Player.Dead)
			{
				Singleton<GUIController>.Instance.SetState(GUIController.GUIState.Countdown);
			}
			else
			{
				Singleton<GameManager>.Instance.Game.Resume();
				Singleton<GUIController>.Instance.SetState(GUIController.GUIState.Game);
			}
		}

		public void ShowTitle()
		{
			// Resume runs before Stop, so the game is unpaused before it is stopped.
			Singleton<GameManager>.Instance.Game.Resume();
			Singleton<GameManager>.Instance.Game.Stop();

			Singleton<GUIController>.Instance.SetState(GUIController.GUIState.Title);
		}

		public void ToggleSound()
		{
			Singleton<SettingsManager>.Instance.Settings.Mute = !Singleton<SettingsManager>.Instance.Settings.Mute;
		}

		public void ToggleMusic()
		{
			Singleton<SettingsManager>.Instance.Settings.MusicMute = !Singleton<SettingsManager>.Instance.Settings.MusicMute;
		}

		void OnGUIStateChanged(GUIController controller)
		{
			ViewModel.UpdateVisibility();
		}

		void OnMusicMuteChanged(Settings settings)
		{
			UpdateMusicMute();
		}

		void OnMuteChanged(Settings settings)
		{
			UpdateMute();
		}

		void UpdateMusicMute()
		{
			ViewModel.Context.MusicMute = Singleton<SettingsManager>.Instance.Settings.MusicMute;
		}

		void UpdateMute()
		{
			ViewModel.Context.Mute = Singleton<SettingsManager>.Instance.Settings.Mute;
		}
	}
}
