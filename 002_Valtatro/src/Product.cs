using UnityEngine;

/// <summary>
/// One store item, a child of the ProductManager. Coins or Lives above zero make it a consumable
/// pack; anything else is a one-time unlock. Price and Available come from the store's product
/// list when the ProductManager wakes.
/// </summary>
public class Product : MonoBehaviour
{
	public string IapId;
	public string IabId;
	public string Name;
	public string Details;
	public string Description;
	public GameObject Icon;
	public int Coins;
	public int Lives;

	public string Price;
	public bool Available;
}
