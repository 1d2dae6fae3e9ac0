using UnityEngine;

public class Obstacle : Prop
{
	void OnTriggerEnter(Collider other) {
		PerformCollision(collider, other);
	}

	/// <summary>
	/// Ends the collision state on the player whenever the player leaves the trigger.
	/// </summary>
	void OnTriggerExit(Collider other) {
		if (other.tag == "Player") GameManager.Instance.Player.Controller.RemoveCollision();
	}

	public override void OnChildTriggerEnter(Collider local, Collider other) {
		PerformCollision(local, other);
	}

	protected virtual void PerformCollision(Collider local, Collider other) {
		// Trigger() is consumed before the position checks, so the player's rejected first contact
		// still uses up the obstacle.
		if (other.tag != "Player") return;
		if (!Trigger() || !Hitable) return;

		PlayerState player = GameManager.Instance.Player;

		// Don't collide when behind.
		if (player.TrackPosition.z > TrackPosition.z) return;

		// Don't collide if above.
		if (PlayerAbove(player, local)) return;

		// Collide

		if (player.Shield.Active && Destructible) {
			player.Shield.Hit(true);
			player.Controller.Hit();
			Smash();

		} else if (player.Controller.CanSmash && Destructible) {
			Smash();
			player.Controller.Smash();

		} else {
			player.Controller.Crash(CrashType);
			
			if (ExplodeOnCrash) {
				Explode();
			}
		}
	}

	bool PlayerAbove(PlayerState player, Collider local) {
		// Checks if the player is above the collider.

		Vector3 position = player.Controller.transform.position;

		// Fast check against the top of the bounds.
		if (position.y > local.bounds.max.y) {
			return true;
		}

		// Casts down from 100 units above, over a distance of 1, so it only hits if the collider
		// surface lies just under that start point.
		Vector3 dir = Vector3.up * 100;

		RaycastHit hit;
		return local.Raycast(new Ray(position + dir, Vector3.down), out hit, 1);
	}

	void Smash() {
		CameraController.Instance.Shake(0.1f, 1.2f);
		Explode();

		ActionManager.Instance.PerformAction("smash");
	}

	void Explode() {
		if (!Destructible) return;

		PlayerState player = GameManager.Instance.Player;

		GameObject go = ObjectPool.Instance.GetObject(Explosion, true);
		// The explosion spawns at the player, carrying 1.5 times the player's ground velocity.
		go.transform.position = player.Controller.transform.position;

		Vector3 velocity = player.Velocity * 1.5f;
		velocity.y = 0;
		Explosion explosion = go.GetComponent<Explosion>();
		explosion.SetVelocity(velocity);
		explosion.Play();

		// Disable instead of Destroy.
		gameObject.SetActive(false);
	}
}
