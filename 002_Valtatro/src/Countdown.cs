using UnityEngine;

/// <summary>
/// Counts whole seconds down from start on real time, so it runs while the time scale is 0.
/// </summary>
public class Countdown
{
	private int start;
	private float startTime;
	private bool paused;

	public Countdown(int start)
	{
		this.start = start;
		Reset();
	}

	public int Count { get; private set; }

	public bool Complete
	{
		get { return Count <= 0; }
	}

	public void Update()
	{
		if (paused)
			return;

		Count = start - (int)(Time.realtimeSinceStartup - startTime);
	}

	/// <summary>
	/// Starts again from start. A pause stays on; Resume then counts on from start.
	/// </summary>
	public void Reset()
	{
		startTime = Time.realtimeSinceStartup;
		Count = start;
	}

	public void Pause()
	{
		paused = true;
	}

	/// <summary>
	/// Counts on from the count shown when paused.
	/// </summary>
	public void Resume()
	{
		paused = false;
		startTime = Time.realtimeSinceStartup - (start - Count);
	}
}
