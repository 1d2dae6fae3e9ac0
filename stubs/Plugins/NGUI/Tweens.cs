// Stand-in for NGUI 2.x tweens (UITweener, TweenPosition, TweenAlpha, SpringPanel); the library is
// not available here. They run on the frame loop, on unscaled time unless ignoreTimeScale is off.
using UnityEngine;

public abstract class UITweener : MonoBehaviour
{
	public float duration = 1f;
	public bool ignoreTimeScale = true;
	// When the tween ends, eventReceiver gets the message callWhenFinished (if both are set).
	public GameObject eventReceiver;
	public string callWhenFinished;

	private float factor;
	private float direction = 1f;
	private float lastRealTime = -1f;

	// Runs forward (0 to 1) or back (1 to 0) from where it is.
	public void Play(bool forward)
	{
		direction = forward ? 1f : -1f;
		lastRealTime = Time.realtimeSinceStartup;
		enabled = true;
	}

	// Back to the start of the current direction, applied at once.
	public void Reset()
	{
		factor = direction > 0 ? 0f : 1f;
		Sample(factor);
	}

	void Update()
	{
		float now = Time.realtimeSinceStartup;
		float delta = ignoreTimeScale ? (lastRealTime < 0 ? 0f : now - lastRealTime) : Time.deltaTime;
		lastRealTime = now;
		factor = Mathf.Clamp01(factor + (duration > 0 ? delta / duration : 1f) * direction);
		Sample(factor);
		if ((direction > 0 && factor >= 1f) || (direction < 0 && factor <= 0f))
		{
			enabled = false;
			if (eventReceiver != null && !string.IsNullOrEmpty(callWhenFinished))
			{
				eventReceiver.SendMessage(callWhenFinished);
			}
		}
	}

	protected abstract void Sample(float factor);
}

public class TweenPosition : UITweener
{
	public Vector3 from;
	public Vector3 to;

	protected override void Sample(float factor)
	{
		transform.localPosition = from * (1f - factor) + to * factor;
	}
}

public class TweenAlpha : UITweener
{
	public float from = 1f;
	public float to = 1f;

	protected override void Sample(float factor)
	{
		UIWidget widget = GetComponent<UIWidget>();
		if (widget != null)
		{
			widget.alpha = from * (1f - factor) + to * factor;
		}
	}
}

// Springs an object's local position to a target on unscaled time, then switches itself off.
public class SpringPanel : MonoBehaviour
{
	public Vector3 target;
	public float strength = 10f;

	private float lastRealTime = -1f;

	public static SpringPanel Begin(GameObject go, Vector3 pos, float strength)
	{
		SpringPanel spring = go.GetComponent<SpringPanel>();
		if (spring == null)
		{
			spring = go.AddComponent<SpringPanel>();
		}
		spring.target = pos;
		spring.strength = strength;
		spring.lastRealTime = Time.realtimeSinceStartup;
		spring.enabled = true;
		return spring;
	}

	void Update()
	{
		float now = Time.realtimeSinceStartup;
		float delta = lastRealTime < 0 ? 0f : now - lastRealTime;
		lastRealTime = now;
		float step = 1f - (float)System.Math.Exp(-strength * delta);
		Vector3 position = Vector3.Lerp(transform.localPosition, target, step);
		if ((position - target).magnitude < 0.001f)
		{
			position = target;
			enabled = false;
		}
		transform.localPosition = position;
	}
}
