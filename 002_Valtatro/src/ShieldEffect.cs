/*
 * Drives the shield visuals each frame from the player's ShieldState. It picks a pulse, empty or
 * flicker animation and tints the material by the hits left. It also spins a field direction
 * vector in the shader and eases the rotation toward the track direction. PulseComplete and
 * EmptyComplete advance the pulse count and return the object to the pool.
 */
using UnityEngine;

public class ShieldEffect : MonoBehaviour
{
	public float PulseAlpha = 1;
	public int TotalPulses = 5;
	public float FlickerSpeed = 4;
	public Color MinColor;
	public Color MaxColor;
	public float ForwardBias = 0.4f;
	public float ForwardSpeed = 4;
	Renderer shieldRenderer;

	int pulseCount;

	Quaternion rotation;

	private void Start() {
		shieldRenderer = GetComponentInChildren<Renderer>();
		// Assumes a legacy Animation component with a "ShieldFlicker" clip; its playback speed is
		// set once here.
		animation["ShieldFlicker"].speed = FlickerSpeed;
		rotation = transform.rotation;
	}

	void Update() {
		UpdateAnimation();
		UpdateFieldDirection();
		UpdateRotation();
	}

	/// <summary>
	/// The pulse count and alpha are reset on every enable, since the object is reused from the
	/// pool.
	/// </summary>
	void OnEnable() {
		pulseCount = 0;
		PulseAlpha = 1;
	}

	/// <summary>
	/// The first three pulses play the shield's use sound. At TotalPulses, alpha is restored and
	/// the animation stops, so UpdateAnimation falls back to flicker.
	/// </summary>
	public void PulseComplete() {
		++pulseCount;

		if (pulseCount <= 3) {
			ShieldState shield = GameManager.Instance.Player.Shield;
			PlayerState player = GameManager.Instance.Player;
			player.Controller.PlayOneShot(shield.PowerUp.UseSound, 1);
		}

		if (pulseCount >= TotalPulses) {
			PulseAlpha = 1;
			animation.Stop();
		}
	}

	public void EmptyComplete() {
		// Returns the effect to the pool instead of destroying it.
		ObjectPool.Instance.ReturnObject(gameObject, true);
	}

	void UpdateFieldDirection() {
		// Fast pinwheel directional effect.
		Quaternion xRot = Quaternion.Euler(Time.time * 150, 
		                                   Time.time * 120, 
		                                   Time.time * 100);
		// The three angles grow at different rates, so the direction keeps tumbling and never
		// settles into one axis.
		Vector3 dir = xRot * Vector3.forward;
		shieldRenderer.material.SetVector("_FieldDirection", dir);
	}

	void UpdateAnimation() {
		ShieldState shield = GameManager.Instance.Player.Shield;
		int hits 		 = shield.Hits;
		int maxHits  	 = shield.Level.MaxHits;

		// With one hit left on a multi-hit shield, it pulses until pulseCount moves past 0. At
		// zero hits it plays the empty animation. Otherwise it flickers whenever nothing else is
		// playing.
		if (hits == 1 && maxHits > 1 && pulseCount <= 0) {
			animation.Play("ShieldPulse");
		} else if (hits == 0) {
			animation.Play("ShieldEmpty");
		} else if (!animation.isPlaying) {
			animation.Play("ShieldFlicker");
		}

		UpdateColor(hits, maxHits);
	}

	void UpdateRotation() {
		if (!transform.parent) {
			return;
		}

		Vector3 playerPosition = GameManager.Instance.Player.TrackPosition;
		Quaternion trackRotation = Track.Instance.Path.GetRotationFacing(playerPosition.z, 
		                                                                 playerPosition.x);

		Quaternion parentRotation = transform.parent.transform.rotation;
		Quaternion target = Quaternion.Slerp(trackRotation, parentRotation, ForwardBias);
		// Scaling by deltaTime × ForwardSpeed makes the rotation follow the target smoothly
		// instead of snapping; ForwardBias 0.4 puts the target 40% of the way from the track
		// facing to the parent facing.
		rotation = Quaternion.Slerp(rotation, target, Time.deltaTime * ForwardSpeed);
		transform.rotation = rotation;
	}
		
	void UpdateColor(int hits, int maxHits) {
		// Example: for maxHits 3 and 2 hits, value is 0.667. Zero hits is treated as 1, so an
		// empty shield still shows the lowest tint instead of MinColor.
		float value = (float) Mathf.Max(hits, 1) / (float) maxHits;
		Color color = Color.Lerp(MinColor, MaxColor, value);
		color.a *= PulseAlpha;
		shieldRenderer.material.color = color;
	}
}
