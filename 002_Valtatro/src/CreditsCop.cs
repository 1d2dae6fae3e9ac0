/*
 * Shows lights and plays siren and cackle sounds for two seconds; activations while already active
 * are ignored.
 */
using UnityEngine;

public class CreditsCop : MonoBehaviour
{
	public GameObject Lights;
	public RandomSound SirenSounds;
	public RandomSound CackleSounds;

	private bool copActive;

	public void Activate()
	{
		if (copActive)
			return;
			
		Lights.SetActive(true);
		SirenSounds.Play(audio);
		CackleSounds.Play(audio);
		copActive = true;
		// Deactivate clears the flag, allowing the next activation.
		Invoke("Deactivate", 2.0f);
	}

	private void Deactivate()
	{
		Lights.SetActive(false);
		copActive = false;
	}
}
