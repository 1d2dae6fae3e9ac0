using UnityEngine;

public class AlertDialogViewModel : MonoBehaviour
{
	public NguiRootContext View;
	public AlertDialogModel Model;

	protected Alert.Root context;

	public Alert.Root Context
	{
		get { return context; }
	}

	/// <summary>
	/// Model must be assigned before Awake runs, since the Root and the back-reference use it.
	/// </summary>
	protected void Awake()
	{
		CreateContext();
		View.SetContext(context);
		Model.ViewModel = this;
	}

	protected virtual void CreateContext()
	{
		context = new Alert.Root(Model);
	}
}
