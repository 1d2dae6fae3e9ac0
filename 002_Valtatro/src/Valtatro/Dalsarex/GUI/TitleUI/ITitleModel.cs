/// <summary>
/// Title screen commands: start play, or open one of four menu screens.
/// </summary>
public interface ITitleModel : IGUIModel
{
	void Play();
	void ShowCharacters();
	void ShowPowerUps();
	void ShowAchievements();
	void ShowSettings();
}
