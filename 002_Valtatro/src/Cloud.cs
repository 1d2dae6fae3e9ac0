/*
 * Restarts its particle system from empty each time the prop's state is reset, after the base
 * class clears the trigger flag.
 */
using UnityEngine;

public class Cloud : Prop
{
	public override void ResetState() {
		base.ResetState();

		ParticleSystem ps = GetComponent<ParticleSystem>();
		ps.Stop();
		ps.Clear();
		ps.Play();
	}
}
