/*
 * Scene component for one power-up: id, sounds, objects and levels taken from child components.
 * PopulateLevels must run before MaxLevel or UpdateFromConfig is used.
 */
using UnityEngine;
using LitJson;

public class PowerUp : MonoBehaviour
{
	public string Id;
	public AudioClip ActivateSound;
	public AudioClip DeactivateSound;
	public AudioClip UseSound;
	public AudioClip FailSound;
	public GameObject HeldObject;
	public GameObject EffectObject;
	public bool SaveState = true;

	public PowerUpLevel[] Levels { get; private set; }

	public int MaxLevel
	{
		get
		{
			return Levels.Length - 1;
		}
	}

	private void Start()
	{
	}

	public void PopulateLevels()
	{
		Levels = GetComponentsInChildren<PowerUpLevel>();
	}

	public void UpdateFromConfig(ConfigSection config)
	{
		JsonData j = config.GetData(Id);
		if (j == null) {
			return;
		}

		for (int i = 0; i < Levels.Length; i++) {
			PowerUpLevel level = Levels[i];
			// Level entries are keyed "0", "1", ... matching child order.
			JsonData lj = j[i.ToString()];
			if (lj == null) {
				continue;
			}
			level.UpdateFromConfig(lj);
		}
	}
}
