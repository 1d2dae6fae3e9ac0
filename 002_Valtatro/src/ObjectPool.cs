/*
 * Pools GameObject instances by name. Preinstantiate fills a stack ahead of time, GetObject pops
 * from it or instantiates when it is empty, and ReturnObject deactivates an object and pushes it
 * back. Every new instance is renamed to its prefab's name, which is what lets a returned instance
 * land in the same stack as the prefab it came from. Per-prefab creation counts feed Report and
 * GeneratePreinstantiator.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class ObjectPool : Singleton<ObjectPool>
{
	private Dictionary<string, Stack<GameObject>> objectLists;
	/// <summary>
	/// The instances the pool has created, per prefab; Report and GeneratePreinstantiator read them.
	/// </summary>
	private Dictionary<GameObject, int> instanceCounts;

	public ObjectPool()
	{
		this.objectLists = new Dictionary<string, Stack<GameObject>>();
		this.instanceCounts = new Dictionary<GameObject, int>();
	}

	public void Preinstantiate(GameObject type, int n = 1, bool active = true)
	{
		if (type == null) { return; }

		var objectList = this.GetObjectList(type);

		for (int i = 0; i < n; i++)
		{
			GameObject o = (GameObject)Instantiate(type);
			o.name = type.name;

			if (active == false)
			{
				o.SetActive(false);
			}

			objectList.Push(o);
		}
		this.AddInstanceCount(type, n);
	}

	public GameObject GetObject(GameObject type, bool active = true)
	{
		Stack<GameObject> objectList = this.GetObjectList(type);

		if (objectList.Count <= 0)
		{
			GameObject o = (GameObject)Instantiate(type);
			this.AddInstanceCount(type, 1);
			o.name = type.name;

			if (active == false)
			{
				o.SetActive(false);
			}

			return o;
		}

		GameObject o2 = objectList.Pop();

		// A popped object is only ever activated here; with active false it keeps whatever state
		// it had in the stack.
		if (active) { o2.SetActive(true); }

		return o2;
	}

	public void ReturnObject(GameObject o, bool unparent = false)
	{
		if (o == null) { return; }

		o.SetActive(false);

		if (unparent) { o.transform.parent = null; }

		Stack<GameObject> objectList = this.GetObjectList(o);

		objectList.Push(o);
	}

	public void Report()
	{
		string report = string.Empty;

		int total = 0;

		foreach (var pair in this.instanceCounts)
		{
			string name = pair.Key.name;
			int count = pair.Value;

			total += count;

			// Each line is the prefab name, eight tabs and its count; the total sums all counts.
			report += name + "\t\t\t\t\t\t\t\t" + count + "\n";
		}

		report += "\nTotal = " + total;

		Debug.Log(report);
	}

	public void GeneratePreinstantiator()
	{
		GameObject preinstantiatorO = new GameObject("Preinstantiator");
		var preinstantiator = (Preinstantiator)preinstantiatorO.AddComponent(typeof(Preinstantiator));
		preinstantiator.AddInstanceCounts(this.instanceCounts);
	}

	private void AddInstanceCount(GameObject type, int n)
	{
		int count;
		// A missing prefab leaves count at 0, so the first call stores n; for example, adding 3
		// and then 1 gives 4.
		this.instanceCounts.TryGetValue(type, out count);
		this.instanceCounts[type] = count + n;
	}

	private Stack<GameObject> GetObjectList(UnityEngine.Object type)
	{
		// Lookup goes by name only, so different prefabs that share a name share one stack.
		string key = type.name;

		Stack<GameObject> objectList;

		if (this.objectLists.ContainsKey(key) == false)
		{
			objectList = new Stack<GameObject>();
			this.objectLists.Add(key, objectList);
		}
		else
		{
			objectList = this.objectLists[key];
		}

		return objectList;
	}
}
