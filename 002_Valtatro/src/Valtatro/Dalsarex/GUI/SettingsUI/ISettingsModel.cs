/// <summary>
/// Settings screen commands: open dev or credits, four toggles, and quality selection.
/// </summary>
public interface ISettingsModel : IGUIModel
{
	void ShowDev();
	void ShowCredits();
	void ToggleSound();
	void ToggleMusic();
	void ToggleIntro();
	void ToggleTutorial();
	void SelectQualityLevel();
}
