/*
 * Calls the inherited bound command once AnimationComplete is called, after waiting Delay seconds
 * when Delay is positive.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq.Expressions;
using UnityEngine;

[System.Serializable]
[AddComponentMenu("NGUI/NData/AnimationComplete Event Binding")]
public class AnimationCompleteEventBinding : NguiCommandBinding
{
    public float Delay;

    public void AnimationComplete()
    {
        StartCoroutine(FinishedCoroutine());
    }

    private IEnumerator FinishedCoroutine()
    {
        if (Delay > 0)
        {
            // WaitForSeconds counts scaled game time.
            yield return new WaitForSeconds(Delay);
        }

        // No bound command means the wait ends without any call.
        if (_command != null)
        {
            _command.DynamicInvoke();
        }
    }
}
