/*
 * Sends a screen's Back request to the GUIController singleton.
 */
using UnityEngine;

public class GUIModel : MonoBehaviour, IGUIModel
{
	public void Back()
	{
		Singleton<GUIController>.Instance.Back();
	}
}
