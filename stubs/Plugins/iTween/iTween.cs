// Stand-in for iTween (MoveTo, ValueTo, AudioTo, AudioFrom); the library is not available here. Each
// tween is an iTween component on the object that advances in Update, on scaled time or, with
// "ignoretimescale", on unscaled time. A new tween of the same kind on an object replaces the
// running one. Callbacks go by name through SendMessage: "onupdate" (with the value) to
// "onupdatetarget", "oncomplete" to "oncompletetarget", each defaulting to the tweened object.
using System.Collections;
using UnityEngine;

public class iTween : MonoBehaviour
{
	public enum EaseType
	{
		linear,
		easeOutExpo
	}

	private enum Kind
	{
		Move,
		Value,
		Audio
	}

	private Kind kind;
	private float duration;
	private bool ignoreTimeScale;
	private EaseType easeType;
	private float elapsed;
	private float lastRealTime;
	private Vector3 fromPosition, toPosition;
	private float fromValue, toValue;
	private AudioSource source;
	private float fromVolume, toVolume, fromPitch, toPitch;
	private string onUpdate, onComplete;
	private GameObject onUpdateTarget, onCompleteTarget;

	// Tweens here need no preparation; kept for the callers.
	public static void Init(GameObject target)
	{
	}

	// Moves the object's world position to "position".
	public static void MoveTo(GameObject target, Hashtable args)
	{
		iTween tween = Begin(target, Kind.Move, args);
		tween.fromPosition = target.transform.position;
		tween.toPosition = (Vector3)args["position"];
	}

	// Runs a float from "from" to "to", sending it to "onupdate" each frame.
	public static void ValueTo(GameObject target, Hashtable args)
	{
		iTween tween = Begin(target, Kind.Value, args);
		tween.fromValue = System.Convert.ToSingle(args["from"]);
		tween.toValue = System.Convert.ToSingle(args["to"]);
	}

	// Fades the AudioSource ("audiosource", else the object's) to "volume" (and "pitch").
	public static void AudioTo(GameObject target, Hashtable args)
	{
		iTween tween = Begin(target, Kind.Audio, args);
		tween.source = args.Contains("audiosource") ? (AudioSource)args["audiosource"] : target.GetComponent<AudioSource>();
		tween.fromVolume = tween.source.volume;
		tween.fromPitch = tween.source.pitch;
		tween.toVolume = args.Contains("volume") ? System.Convert.ToSingle(args["volume"]) : tween.fromVolume;
		tween.toPitch = args.Contains("pitch") ? System.Convert.ToSingle(args["pitch"]) : tween.fromPitch;
	}

	// Sets the object's AudioSource to volume and pitch at once and fades back to its present values.
	public static void AudioFrom(GameObject target, float volume, float pitch, float time)
	{
		Hashtable args = new Hashtable();
		args.Add("time", time);
		iTween tween = Begin(target, Kind.Audio, args);
		tween.source = target.GetComponent<AudioSource>();
		tween.toVolume = tween.source.volume;
		tween.toPitch = tween.source.pitch;
		tween.fromVolume = volume;
		tween.fromPitch = pitch;
		tween.source.volume = volume;
		tween.source.pitch = pitch;
	}

	private static iTween Begin(GameObject target, Kind kind, Hashtable args)
	{
		foreach (iTween running in target.GetComponentsInChildren<iTween>())
		{
			if (running.gameObject == target && running.kind == kind && running.enabled)
			{
				running.enabled = false;
				Destroy(running);
			}
		}
		iTween tween = target.AddComponent<iTween>();
		tween.kind = kind;
		tween.duration = args.Contains("time") ? System.Convert.ToSingle(args["time"]) : 1f;
		tween.ignoreTimeScale = args.Contains("ignoretimescale") && (bool)args["ignoretimescale"];
		tween.easeType = args.Contains("easetype") ? (EaseType)args["easetype"] : EaseType.easeOutExpo;
		tween.onUpdate = (string)args["onupdate"];
		tween.onComplete = (string)args["oncomplete"];
		tween.onUpdateTarget = args.Contains("onupdatetarget") ? (GameObject)args["onupdatetarget"] : target;
		tween.onCompleteTarget = args.Contains("oncompletetarget") ? (GameObject)args["oncompletetarget"] : target;
		tween.lastRealTime = Time.realtimeSinceStartup;
		return tween;
	}

	void Update()
	{
		float now = Time.realtimeSinceStartup;
		elapsed += ignoreTimeScale ? now - lastRealTime : Time.deltaTime;
		lastRealTime = now;
		float t = duration > 0 ? Mathf.Clamp01(elapsed / duration) : 1f;
		float eased = easeType == EaseType.linear ? t : (t >= 1f ? 1f : 1f - Mathf.Pow(2f, -10f * t));
		switch (kind)
		{
			case Kind.Move:
				transform.position = fromPosition + (toPosition - fromPosition) * eased;
				break;
			case Kind.Value:
				float value = fromValue + (toValue - fromValue) * eased;
				if (onUpdate != null)
				{
					onUpdateTarget.SendMessage(onUpdate, value);
				}
				break;
			case Kind.Audio:
				source.volume = fromVolume + (toVolume - fromVolume) * eased;
				source.pitch = fromPitch + (toPitch - fromPitch) * eased;
				break;
		}
		if (t >= 1f)
		{
			enabled = false;
			Destroy(this);
			if (onComplete != null)
			{
				onCompleteTarget.SendMessage(onComplete);
			}
		}
	}
}
