/*
 * Hides the dropship during the listed gameplay-related GUI states and None, and shows it in every
 * other state.
 */
using UnityEngine;

public class Dropship : Singleton<Dropship>
{
	public DropshipCharacterController Character { get; private set; }

	private void Start()
	{
		// The handler stays subscribed while the object is inactive, so a later state change can
		// switch it back on.
		Singleton<GUIController>.Instance.OnStateChanged += OnGUIStateChanged;
		Character = GetComponentInChildren<DropshipCharacterController>();
	}

	private void Update()
	{
	
	}

	private void OnGUIStateChanged(GUIController controller)
	{
		if (controller.CurrentState == GUIController.GUIState.Game ||
			controller.CurrentState == GUIController.GUIState.Continue ||
			controller.CurrentState == GUIController.GUIState.Countdown ||
			controller.CurrentState == GUIController.GUIState.Paused ||
			controller.CurrentState == GUIController.GUIState.BankInGame ||
			controller.CurrentState == GUIController.GUIState.GameOver ||
			controller.CurrentState == GUIController.GUIState.None)
		{
			gameObject.SetActive(false);
		}
		else
		{
			gameObject.SetActive(true);
		}
	}
}
