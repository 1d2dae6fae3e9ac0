/*
 * Maps elapsed time to a value in three phases: start to peak, a hold at peak, then peak to end.
 * ease works on floats and easeVector3 on vectors, and both use the same time boundaries.
 */
using UnityEngine;

/// <summary>
/// Three-phase ease: start to peak over inDuration, a hold at peak for pauseDuration, then peak to
/// end over outDuration. After that it stays at end.
/// </summary>
public class EaseInOut
{
	private Interpolate.Function easeIn;
	private Interpolate.Function easeOut;
	private float inDuration;
	private float pauseDuration;
	private float outDuration;

	public float InPauseDuration
	{
		get { return inDuration + pauseDuration; }
	}

	public EaseInOut(Interpolate.EaseType inEase, Interpolate.EaseType outEase, float inDuration, float pauseDuration, float outDuration)
	{
		this.easeIn = Interpolate.Ease(inEase);
		this.easeOut = Interpolate.Ease(outEase);
		this.inDuration = inDuration;
		this.pauseDuration = pauseDuration;
		this.outDuration = outDuration;
	}

	public float ease(float start, float peak, float end, float elapsed)
	{
		if (elapsed < inDuration)
		{
			// Arguments are start, change, time and duration. With start 0, peak 10 and inDuration
			// 1, an elapsed of 0.5 calls easeIn(0, 10, 0.5, 1).
			return easeIn(start, peak - start, elapsed, inDuration);
		}

		if (elapsed < InPauseDuration)
		{
			return peak;
		}

		if (!isComplete(elapsed))
		{
			// Out-phase time counts from the end of the hold. With in 1, hold 2 and out 1, an
			// elapsed of 3.5 calls easeOut(peak, end - peak, 0.5, 1).
			return easeOut(peak, end - peak, elapsed - InPauseDuration, outDuration);
		}

		return end;
	}

	public Vector3 easeVector3(Vector3 start, Vector3 peak, Vector3 end, float elapsed)
	{
		if (elapsed < inDuration)
		{
			return Interpolate.Ease(easeIn, start, peak - start, elapsed, inDuration);
		}

		if (elapsed < InPauseDuration)
		{
			return peak;
		}

		if (!isComplete(elapsed))
		{
			return Interpolate.Ease(easeOut, peak, end - peak, elapsed - InPauseDuration, outDuration);
		}

		return end;
	}

	public bool isInComplete(float elapsed)
	{
		return elapsed >= inDuration;
	}

	public bool isComplete(float elapsed)
	{
		// With in 1, hold 2 and out 1, this is true from 4 seconds on.
		return elapsed >= InPauseDuration + outDuration;
	}
}
