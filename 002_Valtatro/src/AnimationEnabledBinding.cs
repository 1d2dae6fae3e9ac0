/*
 * Plays the assigned Animation when the bound boolean is true, and stops it and rewinds it when
 * the value is false.
 */
using System;
using System.Linq.Expressions;
using UnityEngine;

[System.Serializable]
[AddComponentMenu("NGUI/NData/AnimationEnabled Binding")]
public class AnimationEnabledBinding : NguiBooleanBinding
{
    public Animation animation;
    
    public override void Awake ()
    {
        base.Awake ();
    }

    protected override void ApplyNewValue (bool newValue)
    {
        if (animation == null)
        {
            // Without an Animation, each value change only logs this warning.
            Debug.LogWarning("Animation has not been set on AnimationEnabled Binding");
            return;
        }

        if (newValue)
        {
            animation.Play();
        }
        else
        {
            animation.Stop();
            // Resets the animation time to its start after stopping.
            animation.Rewind();
        }
    }
}
