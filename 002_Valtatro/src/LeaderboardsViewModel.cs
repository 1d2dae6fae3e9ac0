/*
 * Registers as the Leaderboards GUI state, then builds the Root context, links the model back, and
 * binds the view.
 */
using UnityEngine;

using Valtatro.Dalsarex.GUI.LeaderboardsUI;

public class LeaderboardsViewModel : GUIViewModel
{
	public LeaderboardsModel Model;

	public Root Context { get { return (Root)context; } }

	private void Awake()
	{
		state = GUIController.GUIState.Leaderboards;

		context = new Root(Model);
		Model.ViewModel = this;
		View.SetContext(context);
	}
}
