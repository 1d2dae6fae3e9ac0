/*
 * Measures frame rate over fixed intervals while the GUI is in the Game state, keeping the latest,
 * minimum, maximum and mean interval values. Each frame adds timeScale/deltaTime to an
 * accumulator. After FramerateUpdateInterval seconds, Current becomes the mean of those samples
 * and the running statistics update.
 */
using UnityEngine;

public class FramerateTracker : Singleton<FramerateTracker>
{
    public float FramerateUpdateInterval = 0.5f;

	private float accum = 0;
	private int frames = 0;
	private float intervalTime = 0;

    private long count = 0;
    private double sum = 0;

    public float Current { get; private set; }

    public float Min { get; private set; }

    public float Max { get; private set; }

    /// <summary>
    /// Mean over completed intervals; the divisor is clamped to 1, so this reads 0 before the first
    /// interval.
    /// </summary>
    public float Avg
    {
        get { return (float)(sum / (count > 0 ? count : 1)); }
    }

    private void Awake()
    {
        // Min and Max keep these sentinels until the first interval completes.
        Min = float.MaxValue;
        Max = float.MinValue;
        Current = 0;
        accum = 0;
        frames = 0;
        intervalTime = 0;

        count = 0;
        sum = 0;
    }

    private void Update()
    {
    	UpdateFramerate();
    }

    private void UpdateFramerate()
    {
        // Don't bother calculating unless the player is playing
        if (Singleton<GUIController>.Instance.CurrentState != GUIController.GUIState.Game)
        {
            return;
        }

        if (Time.deltaTime <= 0)
        {
            return;
        }

        intervalTime += Time.deltaTime;
        accum += (Time.timeScale / Time.deltaTime);
        ++frames;

        // With a 0.5 s interval and steady 1/60 s frames at timeScale 1, about 30 frames sum to
        // about 1800, so Current is 60.
        if (intervalTime >= FramerateUpdateInterval)
        {
            Current = accum / frames;
            intervalTime = 0;
            accum = 0;
            frames = 0;

            if (Current < Min)
            {
                Min = Current;
            }
            if (Current > Max)
            {
                Max = Current;
            }

            sum += Current;
            ++count;
        }
    }
}
