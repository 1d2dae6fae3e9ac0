using UnityEngine;

/// <summary>
/// Base of the screen view models. The model and the view model sit on one GameObject and the View
/// on a child of it, so Hide, which deactivates that GameObject, also stops the model's Update.
/// </summary>
public class GUIViewModel : MonoBehaviour
{
	public NguiRootContext View;

	protected GUIRoot context;

	protected GUIController.GUIState state;

	public GUIRoot Context
	{
		get { return context; }
	}

	public bool IsCurrent
	{
		get { return Singleton<GUIController>.Instance.CurrentState == state; }
	}

	public void UpdateVisibility()
	{
		if (IsCurrent)
			Show();
		else
			Hide();
	}

	public void Show()
	{
		gameObject.SetActive(true);
		context.Visible = true;
	}

	public void Hide()
	{
		context.Visible = false;
		gameObject.SetActive(false);
	}
}
