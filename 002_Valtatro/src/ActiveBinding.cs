/*
 * Shows or hides either Target or, when Target is unset, this component's own GameObject,
 * following the bound visibility value. True activates at once. False deactivates at once when
 * Delay is zero or less, otherwise after Delay seconds of real time. deactivationTime is shared
 * with the coroutine: any Activate or Deactivate resets it to zero, which cancels a pending
 * delayed deactivation.
 */
using System;
using System.Collections;
using System.Linq.Expressions;
using UnityEngine;

[System.Serializable]
[AddComponentMenu("NGUI/NData/Active Binding")]
public class ActiveBinding : NguiVisibilityBinding
{
    public GameObject Target;
    public float Delay = 0;

    private float deactivationTime;

    protected override void ApplyNewValue(bool newValue)
    {
        base.ApplyNewValue(newValue);
        if (newValue)
        {
            Activate();
            return;
        }

        if (Delay <= 0)
        {
            Deactivate();
        }
        else if (gameObject.activeInHierarchy)
        {
            // Only started while this object is active in the hierarchy; when it is inactive and
            // Delay is positive, false changes nothing.
            StartCoroutine(ScheduleDeactivation());
        }
    }

    private void Activate()
    {
        if (Target != null)
        {
            Target.SetActive(true);
        }
        else
        {
            gameObject.SetActive(true);
        }

        // Zeroing here ends a waiting ScheduleDeactivation loop, and the check after the loop then
        // skips Deactivate.
        deactivationTime = 0;
    }

    private void Deactivate()
    {
        if (Target != null)
        {
            Target.SetActive(false);
        }
        else
        {
            gameObject.SetActive(false);
        }

        deactivationTime = 0;
    }

    private IEnumerator ScheduleDeactivation()
    {
        // Uses real time, so timeScale has no effect. With Delay 0.5 and false at 10.0, the target
        // goes inactive at 10.5 unless true arrives first.
        deactivationTime = Time.realtimeSinceStartup + Delay;

        // Wait for the appointed time.
        while (deactivationTime > 0 && Time.realtimeSinceStartup < deactivationTime)
        {
            yield return null;
        }

        if (deactivationTime != 0)
        {
            Deactivate();
        }
    }
}
