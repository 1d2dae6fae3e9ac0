/*
 * On Awake, builds the power-ups Root context from Model, binds it to the view and gives Model a
 * back-reference.
 */
using Valtatro.Dalsarex.GUI.PowerUpsUI;
using UnityEngine;
public class PowerUpsViewModel : GUIViewModel
{
    public PowerUpsModel Model;
    public Root Context
	{
		get {
			return (Root)this.context;
		}
	}
	private void Awake()
	{
		this.state = GUIController.GUIState.PowerUps;
		this.context = new Root(this.Model);
		this.View.SetContext(this.context);
		this.Model.ViewModel = this;
	}
}
