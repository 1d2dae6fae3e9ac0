using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Debug helper from ObjectPool.GeneratePreinstantiator: fills the pool with the recorded instance
/// counts when it starts.
/// </summary>
public class Preinstantiator : MonoBehaviour
{
	private Dictionary<GameObject, int> instanceCounts = new Dictionary<GameObject, int>();

	void Start()
	{
		foreach (KeyValuePair<GameObject, int> pair in instanceCounts)
		{
			ObjectPool.Instance.Preinstantiate(pair.Key, pair.Value, false);
		}
	}

	public void AddInstanceCounts(Dictionary<GameObject, int> counts)
	{
		foreach (KeyValuePair<GameObject, int> pair in counts)
		{
			instanceCounts[pair.Key] = pair.Value;
		}
	}
}
