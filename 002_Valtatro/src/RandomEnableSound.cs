/*
 * Plays a random sound on each enable with chance Probability, so a Probability of 1 always plays.
 */
using System;
using UnityEngine;

public class RandomEnableSound : RandomSound 
{
	public float Probability = 1f;

	public void OnEnable()
	{
		if (UnityEngine.Random.value > Probability) return;

		Play();
	}
}
