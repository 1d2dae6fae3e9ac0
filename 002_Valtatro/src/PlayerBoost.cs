/*
 * Holds a boost's acceleration, speed increase and tilt; the owner calls Update regularly, and
 * once fixed time passes start plus duration it clears Active and raises OnComplete.
 */
using UnityEngine;


public class PlayerBoost
{
    float startTime;
    float duration;

    public event PlayerBoostEventHandler OnComplete;

    public bool Active { get; private set; }
    public Vector3 Acceleration { get; private set; }
    public float MaxSpeedIncrease { get; private set; }
    public float Tilt { get; private set; }

    public PlayerBoost (Vector3 acceleration, float maxSpeedIncrease, float tilt, float duration)
    {
        Acceleration = acceleration;
        MaxSpeedIncrease = maxSpeedIncrease;
        Tilt = tilt;
        startTime = Time.fixedTime;
        this.duration = duration;

        Active = true;
    }

    public void Update ()
    {
        // Uses the fixed-time clock captured at construction: start 2.0 and duration 1.5 complete
        // at 3.5, and zero duration completes on the first Update.
        if (Time.fixedTime >= (startTime + duration)) {
            Complete ();
        }
    }

    void Complete ()
    {
        Active = false;
        if (OnComplete != null) {
            OnComplete (this);
        }
    }
}
