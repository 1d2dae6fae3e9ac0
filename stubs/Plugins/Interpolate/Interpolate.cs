// Stand-in for the Unify wiki "Interpolate" easing helper (EaseType, Function, Ease); the script is
// not available here.
using UnityEngine;

public static class Interpolate
{
	public enum EaseType
	{
		EaseInQuad,
		EaseOutQuad,
		EaseInOutQuad
	}

	// The value at `elapsed` of an ease from start to start + distance taking duration; elapsed past
	// duration gives the end value.
	public delegate float Function(float start, float distance, float elapsed, float duration);

	public static Function Ease(EaseType type)
	{
		switch (type)
		{
			case EaseType.EaseInQuad:
				return EaseInQuad;
			case EaseType.EaseOutQuad:
				return EaseOutQuad;
			default:
				return EaseInOutQuad;
		}
	}

	public static Vector3 Ease(Function ease, Vector3 start, Vector3 distance, float elapsed, float duration)
	{
		return new Vector3(
			ease(start.x, distance.x, elapsed, duration),
			ease(start.y, distance.y, elapsed, duration),
			ease(start.z, distance.z, elapsed, duration));
	}

	private static float Progress(float elapsed, float duration)
	{
		return elapsed >= duration ? 1f : elapsed / duration;
	}

	private static float EaseInQuad(float start, float distance, float elapsed, float duration)
	{
		float t = Progress(elapsed, duration);
		return start + distance * t * t;
	}

	private static float EaseOutQuad(float start, float distance, float elapsed, float duration)
	{
		float t = Progress(elapsed, duration);
		return start + distance * t * (2f - t);
	}

	private static float EaseInOutQuad(float start, float distance, float elapsed, float duration)
	{
		float t = Progress(elapsed, duration);
		return t < 0.5f ? start + distance * 2f * t * t : start + distance * (1f - 2f * (1f - t) * (1f - t));
	}
}
