using UnityEngine;

namespace Valtatro.Dalsarex.GUI.TitleUI
{
	/// <summary>
	/// The menu hub: Play makes the rider on the dropship jump, which starts the run unless the
	/// play limit is cooling down or a leap is already under way; the other commands open the menu
	/// screens.
	/// </summary>
	public class TitleModel : GUIModel, ITitleModel
	{
		public TitleViewModel ViewModel { get; set; }

		private void Start()
		{
			Singleton<GUIController>.Instance.OnStateChanged += OnGUIStateChanged;
			ViewModel.UpdateVisibility();
		}

		public void Play()
		{
			// The play limit holds here as on the game-over screen: while the board charges (the
			// dropship shows it), there is no run.
			if (Singleton<GameManager>.Instance.Game.CoolingDown)
				return;
			// One leap gives one run: while a leap is under way or due (the first-play leap), Play
			// starts nothing more.
			DropshipCharacterController character = Singleton<Dropship>.Instance.Character;
			if (character.IsInvoking("Jump") || character.IsInvoking("StartGame"))
				return;
			character.Jump();
		}

		public void ShowCharacters()
		{
			Singleton<GUIController>.Instance.SetState(GUIController.GUIState.Characters);
		}

		public void ShowPowerUps()
		{
			Singleton<GUIController>.Instance.SetState(GUIController.GUIState.PowerUps);
		}

		public void ShowAchievements()
		{
			Singleton<GUIController>.Instance.SetState(GUIController.GUIState.Achievements);
		}

		public void ShowSettings()
		{
			Singleton<GUIController>.Instance.SetState(GUIController.GUIState.Settings);
		}

		private void OnGUIStateChanged(GUIController controller)
		{
			ViewModel.UpdateVisibility();
		}
	}
}
