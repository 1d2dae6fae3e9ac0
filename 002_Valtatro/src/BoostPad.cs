/*
 * Gives the player a speed boost once, when this pad's own collider or a child collider is
 * entered. The acceleration, speed-cap increase, tilt and duration all come from its
 * BoostPadTemplate. Afterwards it reports a "boostPad" or "boostRamp" action, depending on the
 * object's name.
 */
using UnityEngine;

public class BoostPad : Prop 
{
	public Vector3 Acceleration  { get { return ((BoostPadTemplate) Template).Acceleration; } }
	public float MaxSpeedIncrement { get { return ((BoostPadTemplate) Template).MaxSpeedIncrement; } }
	public float Duration  { get { return ((BoostPadTemplate) Template).Duration; } }
	public float Tilt  { get { return ((BoostPadTemplate) Template).Tilt; } }

	void OnTriggerEnter(Collider other) {
		PerformCollision(collider, other);
	}

	public override void OnChildTriggerEnter(Collider local, Collider other) {
		PerformCollision(local, other);
	}

	protected virtual void PerformCollision(Collider local, Collider other) {
		if (!Trigger()) return; 

		PlayerController controller = GameManager.Instance.Player.Controller;
		// Trigger() has already been spent at this point, so a contact made after the player is
		// past the pad on z disables the pad without giving a boost.
		if (TrackPosition.z < controller.TrackPosition.z) return;

		PlayCollisionSound();
		controller.AddBoost(Acceleration, MaxSpeedIncrement, Tilt, Duration);

		// Only an object named exactly "BoostPad" counts as a pad; every other name, including
		// pooled copies whose names differ, reports as a ramp.
		if (name == "BoostPad") {
			ActionManager.Instance.PerformAction("boostPad");
		} else {
			ActionManager.Instance.PerformAction("boostRamp");
		}
	}
}
