/// <summary>
/// HUD model commands to pause and toggle the flux resistor, added to IGUIModel.
/// </summary>
public interface IHudModel : IGUIModel
{
	void Pause();
	void ToggleFluxResistor();
}
