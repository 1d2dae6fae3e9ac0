/*
 * Spawns a 100 by 100 grid of Prop copies 4 units apart and hides the 300 in the three leftmost
 * columns. Each frame it then toggles and moves 50 of those hidden ones, cycling through the list.
 */
using UnityEngine;
using System.Collections.Generic;

public class PhysicsTest : MonoBehaviour 
{
	public GameObject Prop;
	private List<GameObject> trees = new List<GameObject>();

	// Use this for initialization
	void Start () 
	{
		for(float z = -200f; z < 200f; z+=4)
		{
			for (float x = -200f; x < 200f; x+=4)
			{
				GameObject prop = (GameObject)Instantiate(Prop);
				prop.transform.localPosition = new Vector3 (x, 0f, z);

				// x values -200, -196 and -192 pass here, giving 3 columns of 100 props each.
				if (x < -190)
				{
					trees.Add (prop);
					prop.SetActive(false);
				}
			}
		}
	}

	int i;
	void Update () 
	{
		for (int j = i; j < (i + 50); ++j)
		{
			trees[j].SetActive((trees[j].activeSelf == false));
			trees[j].rigidbody.position = new Vector3(500f + UnityEngine.Random.value * 100, 0f, UnityEngine.Random.value * 100);
		}

		i += 50;
		if (i >= trees.Count) i = 0;
	}
}
