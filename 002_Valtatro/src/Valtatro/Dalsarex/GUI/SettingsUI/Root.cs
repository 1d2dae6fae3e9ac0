/*
 * Binding context for the settings screen. It holds five observable EZData values, four bool flags
 * and one quality string, for a view to bind to, and passes each command on to the settings model
 * given at construction. Each value pairs a readonly Property object, which is exposed for
 * binding, with a plain wrapper that reads and writes through it. Root never writes these values
 * itself, so they change only when outside code sets them.
 */
namespace Valtatro.Dalsarex.GUI.SettingsUI
{
    public class Root : GUIRoot
    {
        /// <summary>
        /// Receives every command below. It is not checked for null here, so with a null model each
        /// command would throw when invoked.
        /// </summary>
        private ISettingsModel model;
		
		/// <summary>
		/// Created once per Root and never replaced, so bindings made to MuteProperty stay valid
		/// for the Root's lifetime.
		/// </summary>
		readonly EZData.Property<bool > _privateMuteProperty = new EZData.Property<bool >();
        
        public Root(ISettingsModel model)
        {
            this.model = model;
        }
		
        public EZData.Property<bool > MuteProperty
        {
            get
            {
                return _privateMuteProperty;
            }
        }
		
        public bool Mute
        {
            get
            {
                return MuteProperty.GetValue();
            }
            set
            {
                MuteProperty.SetValue(value);
            }
        }
		
		readonly EZData.Property<bool > _privateMusicMuteProperty = new EZData.Property<bool >();
        
        public EZData.Property<bool > MusicMuteProperty
        {
            get
            {
                return _privateMusicMuteProperty;
            }
        }
		
        public bool MusicMute
        {
            get
            {
                return MusicMuteProperty.GetValue();
            }
            set
            {
                MusicMuteProperty.SetValue(value);
            }
        }
		
		readonly EZData.Property<bool > _privateIntroActiveProperty = new EZData.Property<bool >();
        
        public EZData.Property<bool > IntroActiveProperty
        {
            get
            {
                return _privateIntroActiveProperty;
            }
        }
		
        public bool IntroActive
        {
            get
            {
                return IntroActiveProperty.GetValue();
            }
            set
            {
                IntroActiveProperty.SetValue(value);
            }
        }
		
		readonly EZData.Property<bool > _privateTutorialActiveProperty = new EZData.Property<bool >();
        
        public EZData.Property<bool > TutorialActiveProperty
        {
            get
            {
                return _privateTutorialActiveProperty;
            }
        }
		
        public bool TutorialActive
        {
            get
            {
                return TutorialActiveProperty.GetValue();
            }
            set
            {
                TutorialActiveProperty.SetValue(value);
            }
        }
		
		/// <summary>
		/// Held as text rather than as a level index, and set only from outside this class.
		/// </summary>
		readonly EZData.Property<string > _privateQualityProperty = new EZData.Property<string >();
        
        public EZData.Property<string > QualityProperty
        {
            get
            {
                return _privateQualityProperty;
            }
        }
		
        public string Quality
        {
            get
            {
                return QualityProperty.GetValue();
            }
            set
            {
                QualityProperty.SetValue(value);
            }
        }
        
        /// <summary>
        /// Command handlers have no logic of their own; each is a one-line call to the matching
        /// model method.
        /// </summary>
        public void Back(){model.Back();}

        public void ShowDev(){model.ShowDev();}

        public void ShowCredits(){model.ShowCredits();}

        public void ToggleSound(){model.ToggleSound();}

        public void ToggleMusic(){model.ToggleMusic();}

        public void ToggleIntro(){model.ToggleIntro();}

        public void ToggleTutorial(){model.ToggleTutorial();}

        /// <summary>
        /// Takes no argument, so the model, not Quality here, decides which level is picked.
        /// </summary>
        public void SelectQualityLevel(){model.SelectQualityLevel();}
    }
}
