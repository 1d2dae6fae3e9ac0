namespace Valtatro.Dalsarex.GUI.TitleUI
{
	/// <summary>
	/// Binding root for the title screen; each button handler passes straight to the model.
	/// </summary>
	public class Root : GUIRoot
	{
		private ITitleModel model;

		public Root(ITitleModel model)
		{
			this.model = model;
		}

		public void Play(){model.Play();}

		public void ShowCharacters(){model.ShowCharacters();}

		public void ShowPowerUps(){model.ShowPowerUps();}

		public void ShowAchievements(){model.ShowAchievements();}

		public void ShowSettings(){model.ShowSettings();}
	}
}
