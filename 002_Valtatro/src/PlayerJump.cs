/*
 * Produces the extra rotation of a jump trick. Jump starts a new jump only when none is running.
 * It randomly picks a flip, an olley or a spin, plus a sideways offset angle and a spin direction.
 * Update, called each fixed step, rebuilds Rotation from identity by multiplying in the parts of
 * the chosen trick, all timed from the same start time.
 */
using System;
using UnityEngine;

public class PlayerJump
{
	public Quaternion Rotation { get; private set; }

	public bool Jumping
	{
		get { return Time.fixedTime - this.startTime < this.duration; }
	}

	private enum JumpType
	{
		Flip,
		Olley,
		Spin
	};

	private Interpolate.Function easeFlip;
	private EaseInOut easeInOut;
	private float startTime;
	private float duration;
	private float offsetAngle;
	/// <summary>
	/// Holds Flip until Jump has run once.
	/// </summary>
	private JumpType jumpType;

	private float olleyAngle = 40;
	private float spinAngle = 360;
	private float flipAngle = 360;

	public PlayerJump(float inDuration, float pauseDuration, float outDuration)
	{
		this.easeFlip = Interpolate.Ease(Interpolate.EaseType.EaseOutQuad);

		this.easeInOut = new EaseInOut(
			Interpolate.EaseType.EaseOutQuad,
			Interpolate.EaseType.EaseInOutQuad,
			inDuration,
			pauseDuration,
			outDuration);

		this.duration = inDuration + pauseDuration + outDuration;
		this.startTime = -this.duration;
	}

	public void Jump()
	{
		if (this.Jumping)
		{
			return;
		}

		this.startTime = Time.fixedTime;
		this.jumpType = this.GetJumpType();
		// Only the olley uses the offset, turning sideways by it and back again.
		this.offsetAngle = UnityEngine.Random.Range(-90f, 90f);
		this.spinAngle = UnityEngine.Random.value < 0.5f ? 360 : -360;
	}

	public void Update()
	{
		this.Rotation = Quaternion.identity;

		switch (this.jumpType)
		{
			case JumpType.Flip:
				this.UpdateFlip();
				break;

			case JumpType.Olley:
				this.UpdateOffset();
				this.UpdateOlley();
				break;

			case JumpType.Spin:
				this.UpdateSpin();
				this.UpdateOlley();
				break;
		}
	}

	private JumpType GetJumpType()
	{
		float value = UnityEngine.Random.value;

		// Roughly a third each: below 0.33 gives an olley, below 0.66 a spin, and the remaining
		// 34% or so a flip.
		if (value < 0.33f)
		{
			return JumpType.Olley;
		}
		
		if (value < 0.66f)
		{
			return JumpType.Spin;
		}

		return JumpType.Flip;
	}

	private void UpdateFlip()
	{
		// Eases pitch from 0 through a full 360 across the whole jump duration, so the rotation
		// ends where it started.
		float flip = this.easeFlip(
			0, this.flipAngle,
			Time.fixedTime - this.startTime,
			this.duration);

		this.Rotation *= Quaternion.Euler(flip, 0f, 0f);
	}

	private void UpdateSpin()
	{
		float spin = this.easeFlip(
			0, this.spinAngle,
			Time.fixedTime - this.startTime,
			this.duration);

		this.Rotation *= Quaternion.Euler(0f, spin, 0f);
	}

	private void UpdateOlley()
	{
		float olley = this.easeInOut.ease(
			0, -this.olleyAngle, 0,
			Time.fixedTime - this.startTime);

		this.Rotation *= Quaternion.Euler(olley, 0f, 0f);
	}

	private void UpdateOffset()
	{
		float offset = this.easeInOut.ease(
			0, -this.offsetAngle, 0,
			Time.fixedTime - this.startTime);

		this.Rotation *= Quaternion.Euler(0f, offset, 0f);
	}
}
