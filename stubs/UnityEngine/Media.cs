// Stand-in for Unity's audio, animation and particle types (engine not available here).
// They keep their state and time out like the real ones; nothing is heard or drawn.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class AudioClip : Object
	{
		public float length { get; private set; }

		// Stand-in API for scene builders: a silent clip of the given length in seconds.
		public static AudioClip Create(string name, float length) { return new AudioClip { name = name, length = length }; }
	}

	public static class AudioListener
	{
		public static float volume = 1f;
		public static bool pause;
	}

	public class AudioLowPassFilter : Behaviour { }

	// Plays in unscaled time at its pitch; isPlaying stays true until the clip's length has passed unless it loops.
	public class AudioSource : Behaviour, ITimed
	{
		public AudioClip clip;
		public float volume = 1f;
		public float pitch = 1f;
		public bool loop;
		public bool playOnAwake = true;
		public float minDistance = 1f;
		[NonSerialized] bool playing;
		[NonSerialized] float position, oneShotLeft;

		public bool isPlaying { get { return playing || oneShotLeft > 0; } }

		public void Play() { Play(0UL); }

		// The delay counts samples at 44.1 kHz.
		public void Play(ulong delay)
		{
			if (clip == null) return;
			playing = true;
			position = -(delay / 44100f);
			Engine.StartTimer(this);
		}

		public void Stop() { playing = false; oneShotLeft = 0; }

		public void PlayOneShot(AudioClip clip, float volumeScale)
		{
			if (clip == null) return;
			oneShotLeft = Math.Max(oneShotLeft, clip.length);
			Engine.StartTimer(this);
		}

		internal override void EngineEnable() { if (playOnAwake && clip != null) Play(); }
		internal override void EngineDisable() { Stop(); }

		bool ITimed.Tick()
		{
			if (AudioListener.pause) return true;
			float step = Engine.Step * Math.Abs(pitch);
			oneShotLeft = Math.Max(0, oneShotLeft - step);
			if (playing)
			{
				position += step;
				if (clip == null || (!loop && position >= clip.length)) playing = false;
			}
			return isPlaying;
		}
	}

	public class AnimationEvent
	{
		public string functionName;
		public float time;
	}

	public class AnimationClip : Object
	{
		// Stand-in: builders give the clip its length.
		public float length;
		internal readonly List<AnimationEvent> events = new List<AnimationEvent>();
		public void AddEvent(AnimationEvent evt) { events.Add(evt); }
	}

	[Serializable]
	public class AnimationState
	{
		public AnimationClip clip;
		public string name;
		public float speed = 1f;
		public float time;
		internal bool playing;
		public float length { get { return clip.length; } }
	}

	// A clip played by name is playing for its length (divided by its speed), then stops;
	// its events are sent as messages to the object when playback passes their time.
	public class Animation : Behaviour, ITimed
	{
		public AnimationClip clip;
		readonly List<AnimationState> states = new List<AnimationState>();

		public void AddClip(AnimationClip clip, string newName)
		{
			states.RemoveAll(s => s.name == newName);
			states.Add(new AnimationState { clip = clip, name = newName });
			if (this.clip == null) this.clip = clip;
		}

		public AnimationState this[string name]
		{
			get { return states.Find(s => s.name == name); }
		}

		public bool isPlaying { get { return states.Exists(s => s.playing); } }

		public bool Play()
		{
			AnimationState s = clip != null ? states.Find(x => x.clip == clip) : null;
			return s != null && Play(s.name);
		}

		// As in Unity, a state already playing is not rewound; the others stop.
		public bool Play(string animation)
		{
			AnimationState state = this[animation];
			if (state == null) return false;
			foreach (AnimationState s in states)
				if (s != state) { s.playing = false; s.time = 0; }
			state.playing = true;
			Engine.StartTimer(this);
			return true;
		}

		public void Stop()
		{
			foreach (AnimationState s in states) { s.playing = false; s.time = 0; }
		}

		public void Rewind()
		{
			foreach (AnimationState s in states) s.time = 0;
		}

		internal override void EngineDisable() { Stop(); }

		bool ITimed.Tick()
		{
			foreach (AnimationState s in states.ToArray())
			{
				if (!s.playing) continue;
				float before = s.time;
				s.time += Time.deltaTime * Math.Abs(s.speed);
				foreach (AnimationEvent e in s.clip.events.ToArray())
					if ((before == 0 ? e.time >= 0 : e.time > before) && e.time <= Math.Min(s.time, s.clip.length))
						gameObject.SendMessage(e.functionName, e, SendMessageOptions.RequireReceiver);
				if (s.time >= s.clip.length) { s.playing = false; s.time = 0; }
			}
			return isPlaying;
		}
	}

	public class Animator : Behaviour
	{
		// Nothing reads the animator's parameters: it plays nothing.
		public void SetBool(string name, bool value) { }
	}

	// Plays for its duration (scaled time) unless it loops; particles stay alive for their lifetime after emission ends.
	public class ParticleSystem : Component
	{
		public float duration = 5f;
		public bool loop = true;
		public bool playOnAwake = true;
		public float startLifetime = 5f;
		public bool enableEmission = true;
		public float emissionRate = 10f;
		[NonSerialized] bool playing;
		[NonSerialized] float startTime, aliveUntil;

		public bool isPlaying { get { return playing && (loop || Time.time < startTime + duration); } }

		public void Play()
		{
			if (!isPlaying) startTime = Time.time;
			playing = true;
		}

		public void Stop()
		{
			if (isPlaying) aliveUntil = Time.time + startLifetime;
			else if (playing) aliveUntil = startTime + duration + startLifetime;
			playing = false;
		}

		public void Clear() { aliveUntil = 0; }

		public bool IsAlive()
		{
			if (playing && !loop && Time.time >= startTime + duration) return Time.time < startTime + duration + startLifetime;
			return isPlaying || Time.time < aliveUntil;
		}

		internal override void EngineEnable() { if (playOnAwake) Play(); }
	}

	public struct Keyframe
	{
		public float time, value, inTangent, outTangent;
		public Keyframe(float time, float value) { this.time = time; this.value = value; inTangent = outTangent = 0; }
		public Keyframe(float time, float value, float inTangent, float outTangent)
		{
			this.time = time; this.value = value; this.inTangent = inTangent; this.outTangent = outTangent;
		}
	}

	// Hermite curve through its keys (tangents as given), held flat outside them.
	[Serializable]
	public class AnimationCurve
	{
		public Keyframe[] keys;
		public AnimationCurve(params Keyframe[] keys) { this.keys = keys; }

		public float Evaluate(float time)
		{
			if (keys == null || keys.Length == 0) return 0;
			if (time <= keys[0].time) return keys[0].value;
			for (int i = 1; i < keys.Length; i++)
			{
				Keyframe a = keys[i - 1], b = keys[i];
				if (time > b.time) continue;
				float dt = b.time - a.time, t = (time - a.time) / dt, t2 = t * t, t3 = t2 * t;
				return (2 * t3 - 3 * t2 + 1) * a.value + (t3 - 2 * t2 + t) * dt * a.outTangent
					+ (-2 * t3 + 3 * t2) * b.value + (t3 - t2) * dt * b.inTangent;
			}
			return keys[keys.Length - 1].value;
		}
	}

	public struct GradientColorKey
	{
		public Color color;
		public float time;
		public GradientColorKey(Color col, float time) { color = col; this.time = time; }
	}

	public struct GradientAlphaKey
	{
		public float alpha, time;
		public GradientAlphaKey(float alpha, float time) { this.alpha = alpha; this.time = time; }
	}

	// Linear blend between its color keys and its alpha keys.
	[Serializable]
	public class Gradient
	{
		public GradientColorKey[] colorKeys = { new GradientColorKey(Color.white, 0), new GradientColorKey(Color.white, 1) };
		public GradientAlphaKey[] alphaKeys = { new GradientAlphaKey(1, 0), new GradientAlphaKey(1, 1) };

		public void SetKeys(GradientColorKey[] colorKeys, GradientAlphaKey[] alphaKeys)
		{
			this.colorKeys = colorKeys;
			this.alphaKeys = alphaKeys;
		}

		public Color Evaluate(float time)
		{
			Color c = colorKeys[colorKeys.Length - 1].color;
			for (int i = 0; i < colorKeys.Length; i++)
			{
				if (time > colorKeys[i].time) continue;
				if (i == 0) { c = colorKeys[0].color; break; }
				GradientColorKey a = colorKeys[i - 1], b = colorKeys[i];
				c = Color.Lerp(a.color, b.color, (time - a.time) / (b.time - a.time));
				break;
			}
			float alpha = alphaKeys[alphaKeys.Length - 1].alpha;
			for (int i = 0; i < alphaKeys.Length; i++)
			{
				if (time > alphaKeys[i].time) continue;
				if (i == 0) { alpha = alphaKeys[0].alpha; break; }
				GradientAlphaKey a = alphaKeys[i - 1], b = alphaKeys[i];
				alpha = Mathf.Lerp(a.alpha, b.alpha, (time - a.time) / (b.time - a.time));
				break;
			}
			c.a = alpha;
			return c;
		}
	}
}
