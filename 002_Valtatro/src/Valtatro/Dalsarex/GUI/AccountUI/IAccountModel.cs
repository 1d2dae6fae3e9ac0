/// <summary>
/// A GUI model that adds bank and lives toggle commands to IGUIModel.
/// </summary>
public interface IAccountModel : IGUIModel
{
	void ToggleBank();
	void ToggleLives();
}
