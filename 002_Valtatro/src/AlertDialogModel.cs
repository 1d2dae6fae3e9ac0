using UnityEngine;

/// <summary>
/// The texts and picture of an alert, and its answers, which go to DialogManager.
/// </summary>
public class AlertDialogModel : MonoBehaviour
{
	public string Title;
	public string Message;
	public string YesLabel;
	public string NoLabel;
	public GameObject Picture;

	public AlertDialogViewModel ViewModel { get; set; }

	public virtual void Yes()
	{
		DialogManager.Click(YesLabel);
	}

	public void No()
	{
		DialogManager.Click(NoLabel);
	}

	public void Cancel()
	{
		DialogManager.Cancel();
	}
}
