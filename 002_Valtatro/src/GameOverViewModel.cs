/*
 * Wraps the assigned model in a GameOverUI Root context, binds it to the view, and links the model
 * back.
 */
using Valtatro.Dalsarex.GUI.GameOverUI;

public class GameOverViewModel : GUIViewModel
{
	public GameOverModel Model;

	public Root Context { get { return (Root)context; } }

	private void Awake()
	{
		state = GUIController.GUIState.GameOver;

		context = new Root(Model);
		View.SetContext(context);

		Model.ViewModel = this;
	}
}
