/// <summary>
/// Contract for models offering a Back command; GUIModel implements it.
/// </summary>
public interface IGUIModel
{
	void Back();
}
