/*
 * Builds the settings screen's binding context from the assigned model when Unity calls Awake,
 * then hands it to the view.
 */
using EZData;
using Valtatro.Dalsarex.GUI.SettingsUI;

using UnityEngine;

public class SettingsViewModel : GUIViewModel
{
	public Root Context
	{
		get
		{
			return (Root)context;
		}
	}

	public SettingsModel Model;

	private void Awake()
    {
		state = GUIController.GUIState.Settings;
        context = new Root(Model);

        View.SetContext(context);

		Model.ViewModel = this;
    }
}
