using UnityEngine;

/// <summary>
/// One modal dialog at a time. Dialog is the open one; its Alert.Root commands answer it, which
/// closes it and raises ButtonClicked with the button's label, or Cancelled.
/// </summary>
public static class DialogManager
{
	public static event System.Action<string> ButtonClicked;

	public static event System.Action Cancelled;

	/// <summary>
	/// The open dialog, or null when none is open.
	/// </summary>
	public static GameObject Dialog { get; private set; }

	/// <summary>
	/// Builds the alert from the arguments: its View carries an Alert.Root with the texts, the
	/// picture and the Yes, No and Cancel commands.
	/// </summary>
	public static void ShowPictureAlert(GameObject picture, string title, string message, string yesLabel, string noLabel)
	{
		GameObject dialog = new GameObject("PictureAlert");
		AlertDialogModel model = dialog.AddComponent<AlertDialogModel>();
		model.Picture = picture;
		model.Title = title;
		model.Message = message;
		model.YesLabel = yesLabel;
		model.NoLabel = noLabel;
		dialog.AddComponent<NguiRootContext>().SetContext(new Alert.Root(model));
		Dialog = dialog;
	}

	/// <summary>
	/// The dialog is a prefab holding an AlertDialogModel and an AlertDialogViewModel; the open
	/// dialog is a copy of it.
	/// </summary>
	public static void ShowDialog(GameObject dialog)
	{
		Dialog = (GameObject)GameObject.Instantiate(dialog);
	}

	public static void Click(string text)
	{
		Close();
		if (ButtonClicked != null)
			ButtonClicked(text);
	}

	public static void Cancel()
	{
		Close();
		if (Cancelled != null)
			Cancelled();
	}

	private static void Close()
	{
		GameObject.Destroy(Dialog);
		Dialog = null;
	}
}
