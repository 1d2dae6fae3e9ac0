/*
 * Describes one tracked stat, and Add forwards an amount to StatManager under this Id.
 */
using LitJson;
using UnityEngine;

public class Stat : MonoBehaviour 
{
	public string Id;
	public string Name;
	public string Units;
	public GameObject Icon;

	public void Add(int amount)
	{
		StatManager.Instance.Add(Id,amount);
	}

	public int SortIndex { get; set; }
}
