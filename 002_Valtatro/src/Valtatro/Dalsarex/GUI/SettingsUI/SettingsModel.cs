/*
 * Keeps the settings screen's context in step with SettingsManager and QualityManager. Start
 * subscribes to each setting's change event and copies the current values into ViewModel.Context,
 * and each event handler recopies just its own value. Toggle methods only flip the stored setting;
 * the context itself is written only by those handlers. Navigation goes through GUIController, and
 * quality selection opens a dialog whose handlers only detach themselves.
 */
using Valtatro.Dalsarex.GUI.SettingsUI;
using UnityEngine;

namespace Valtatro.Dalsarex.GUI.SettingsUI
{
    public class SettingsModel : GUIModel, ISettingsModel
    {
        public GameObject QualityLevelDialog;
        public SettingsViewModel ViewModel { get; set; }

        /// <summary>
        /// Needs ViewModel set before it runs. Subscribing first and then copying every value means
        /// the context starts with the current settings and follows later changes.
        /// </summary>
        private void Start()
        {
            Singleton<GUIController>.Instance.OnStateChanged += OnGUIStateChanged;
            Singleton<SettingsManager>.Instance.Settings.MusicMuteChanged += OnMusicMuteChanged;
            Singleton<SettingsManager>.Instance.Settings.MuteChanged += OnMuteChanged;
            Singleton<SettingsManager>.Instance.Settings.IntroActiveChanged += OnIntroActiveChanged;
            Singleton<SettingsManager>.Instance.Settings.TutorialActiveChanged += OnTutorialActiveChanged;
            Singleton<Quality.QualityManager>.Instance.OnQualityLevelChanged += OnQualityLevelChanged;
            UpdateMusicMute();
            UpdateIntroActive();
            UpdateTutorialActive();
            UpdateMute();
            UpdateQuality();
            ViewModel.UpdateVisibility();
        }
        public void Back()
        {
            Singleton<GUIController>.Instance.Back();
        }
        public void ShowDev()
        {
            Singleton<GUIController>.Instance.SetState(GUIController.GUIState.Dev);
        }
        public void ShowCredits()
        {
            Singleton<GUIController>.Instance.SetState(GUIController.GUIState.Credits);
        }
        /// <summary>
        /// Flips only the stored Mute value; ViewModel.Context.Mute is rewritten by OnMuteChanged,
        /// not here.
        /// </summary>
        public void ToggleSound()
        {
            Singleton<SettingsManager>.Instance.Settings.Mute = !Singleton<SettingsManager>.Instance.Settings.Mute;
        }
        /// <summary>
        /// Same pattern for MusicMute, via OnMusicMuteChanged.
        /// </summary>
        public void ToggleMusic()
        {
            Singleton<SettingsManager>.Instance.Settings.MusicMute = !Singleton<SettingsManager>.Instance.Settings.MusicMute;
        }
        /// <summary>
        /// IntroActive is the flag PreloaderModel.Start reads to choose between the Intro and Game
        /// scenes.
        /// </summary>
        public void ToggleIntro()
        {
            Singleton<SettingsManager>.Instance.Settings.IntroActive = !Singleton<SettingsManager>.Instance.Settings.IntroActive;
        }
        public void ToggleTutorial()
        {
            Singleton<SettingsManager>.Instance.Settings.TutorialActive = !Singleton<SettingsManager>.Instance.Settings.TutorialActive;
        }
        public void SelectQualityLevel()
        {
            ShowQualityLevelDialog();
        }
        /// <summary>
        /// Only visibility is refreshed on a state change; the setting values rely on their own
        /// events.
        /// </summary>
        private void OnGUIStateChanged(GUIController controller)
        {
            ViewModel.UpdateVisibility();
        }
        private void OnMusicMuteChanged(Settings settings)
        {
            UpdateMusicMute();
        }
        private void OnMuteChanged(Settings settings)
        {
            UpdateMute();
        }
        private void OnIntroActiveChanged(Settings settings)
        {
            UpdateIntroActive();
        }
        private void OnTutorialActiveChanged(Settings settings)
        {
            UpdateTutorialActive();
        }
        private void OnQualityLevelChanged()
        {
            UpdateQuality();
        }
        /// <summary>
        /// The clicked text is not used. Like OnQualityLevelCancelled, it only removes both
        /// handlers added in ShowQualityLevelDialog, so they do not fire for later dialogs.
        /// </summary>
        private void OnQualityLevelClicked(string text)
        {
            DialogManager.ButtonClicked -= OnQualityLevelClicked;
            DialogManager.Cancelled -= OnQualityLevelCancelled;
        }
        private void OnQualityLevelCancelled()
        {
            DialogManager.ButtonClicked -= OnQualityLevelClicked;
            DialogManager.Cancelled -= OnQualityLevelCancelled;
        }

        private void UpdateMusicMute()
        {
            ViewModel.Context.MusicMute = Singleton<SettingsManager>.Instance.Settings.MusicMute;
        }
        private void UpdateMute()
        {
            ViewModel.Context.Mute = Singleton<SettingsManager>.Instance.Settings.Mute;
        }
        private void UpdateIntroActive()
        {
            ViewModel.Context.IntroActive = Singleton<SettingsManager>.Instance.Settings.IntroActive;
        }
        private void UpdateTutorialActive()
        {
            ViewModel.Context.TutorialActive = Singleton<SettingsManager>.Instance.Settings.TutorialActive;
        }
        /// <summary>
        /// Shows the level's name from QualityManager rather than an index.
        /// </summary>
        private void UpdateQuality()
        {
            ViewModel.Context.Quality = Singleton<Quality.QualityManager>.Instance.CurrentLevelName;
        }
        /// <summary>
        /// Attaches both handlers before showing QualityLevelDialog, so the dialog's first click or
        /// cancel reaches them.
        /// </summary>
        private void ShowQualityLevelDialog()
        {
            DialogManager.ButtonClicked += OnQualityLevelClicked;
            DialogManager.Cancelled += OnQualityLevelCancelled;
            DialogManager.ShowDialog(QualityLevelDialog);
        }
    }
}
