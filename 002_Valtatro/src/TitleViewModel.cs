/*
 * Awake builds the title Root context from Model, which must already be assigned, gives it to View
 * and links Model back.
 */
using Valtatro.Dalsarex.GUI.TitleUI;

using UnityEngine;

public class TitleViewModel : GUIViewModel
{
	public new Root Context
	{
		get
		{
			return (Root)context;
		}
	}

	public TitleModel Model;

	private void Awake()
	{
		state = GUIController.GUIState.Title;
		context = new Root(Model);

		View.SetContext(context);

		Model.ViewModel = this;
	}
}
