/// <summary>
/// Pause screen commands: resume, return to title, and sound and music toggles.
/// </summary>
public interface IPausedModel : IGUIModel
{
	void Resume();
	void ShowTitle();
	void ToggleSound();
	void ToggleMusic();
}
