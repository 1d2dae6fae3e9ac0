/*
 * Runs a timed duck animation on the fixed-step clock. Duck starts it, and Update eases a yaw and
 * a roll out and back. The results are exposed as a rotation, a downward position offset and a
 * DuckValue from 0 to 1.
 */
using UnityEngine;

public class PlayerDuck
{
	public Quaternion Rotation { get; private set; }

	public Vector3 Position { get; private set; }

	public bool Ducking
	{
		get { return Time.fixedTime - this.startTime < this.duration; }
	}

	public float DuckValue
	{
		get { return this.duckValue; }
	}

	private EaseInOut easeInOut;
	private float duration;

	private float startTime;
	private float duckValue;

	private float yawAngle = 90;
	private float rollAngle = 80;
	private float heightOffset = -0.75f;

	public PlayerDuck(float inDuration, float pauseDuration, float outDuration)
	{
		this.easeInOut = new EaseInOut(
			Interpolate.EaseType.EaseOutQuad,
			Interpolate.EaseType.EaseInOutQuad,
			inDuration,
			pauseDuration,
			outDuration);

		this.duration = inDuration + pauseDuration + outDuration;
		// Places the start one full duration in the past so Ducking is false at first: at
		// fixedTime 0 the elapsed time equals duration, which fails the less-than test.
		this.startTime = -this.duration;
	}

	public void Duck()
	{
		if (this.Ducking)
		{
			return;
		}

		this.startTime = Time.fixedTime;
	}

	public void Interrupt()
	{
		float t = Time.fixedTime;

		// Moves the start back so the elapsed time equals InPauseDuration, letting the rest of the
		// curve begin at once.
		if (t - this.startTime < this.easeInOut.InPauseDuration)
		{
			this.startTime = t - this.easeInOut.InPauseDuration;
		}
	}

	public void Update()
	{
		float t = Time.fixedTime - this.startTime;

		float yaw = this.easeInOut.ease(0f, this.yawAngle, 0f, t);
		float roll = this.easeInOut.ease(0f, -this.rollAngle, 0f, t);

		// Yaw is normalised by its peak; for example, 45 of 90 gives 0.5 and a height of -0.375.
		this.duckValue = yaw / this.yawAngle;

		float y = Mathf.Lerp(0, this.heightOffset, this.duckValue);

		this.Position = new Vector3(0, y, 0);
		this.Rotation = Quaternion.Euler(0f, yaw, roll);
	}
}
