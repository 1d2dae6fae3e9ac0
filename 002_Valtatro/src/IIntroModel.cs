/// <summary>
/// Contract with two parameterless commands, LoadGame and Skip, for implementing models.
/// </summary>
public interface IIntroModel
{
	void LoadGame();
	void Skip();
}
