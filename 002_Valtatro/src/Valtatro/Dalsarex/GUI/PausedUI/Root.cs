/*
 * Binding context for the pause screen: holds two bindable mute flags and forwards resume, title,
 * sound and music actions to the model given to the constructor. The flags are only stored here;
 * nothing in this class ties them to the model's toggles.
 */
using EZData;
using Valtatro.Dalsarex.GUI.PausedUI;

namespace Valtatro.Dalsarex.GUI.PausedUI
{
    public class Root : GUIRoot
    {
        /// <summary>
        /// Each flag lives in a Property so bindings can observe it, and the plain bool wrappers
        /// below read and write that Property.
        /// </summary>
        readonly Property<bool> _mute = new Property<bool>();
        readonly Property<bool> _musicMute = new Property<bool>();
        private IPausedModel model;

        public Root(IPausedModel model)
        {
            this.model = model;
        }

        public Property<bool> MuteProperty
        {
            get { return _mute; }
        }

        // Use the following property with the {binding Mute} syntax
        public bool Mute
        {
            get { return MuteProperty.GetValue(); }
            set { MuteProperty.SetValue(value); }
        }

        public Property<bool> MusicMuteProperty
        {
            get { return _musicMute; }
        }

        // Use the following property with the {binding MusicMute} syntax
        public bool MusicMute
        {
            get { return MusicMuteProperty.GetValue(); }
            set { MusicMuteProperty.SetValue(value); }
        }

        /// <summary>
        /// Each action only delegates, so a null model throws on the first call.
        /// </summary>
        public void Resume()
        {
            model.Resume();
        }

        public void ShowTitle()
        {
            model.ShowTitle();

        }

        public void ToggleSound()
        {
            model.ToggleSound();

        }

        public void ToggleMusic()
        {
            model.ToggleMusic();
        }
    }
}
