/*
 * Plays a random sound once, when Start runs.
 */
using UnityEngine;

public class RandomStartSound : RandomSound 
{
	public void Start()
	{
		Play ();
	}
}
