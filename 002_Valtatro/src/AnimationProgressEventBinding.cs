/*
 * Invokes the bound command when AnimationProgress is called, waiting Delay seconds first if it is
 * positive; with no delay the coroutine runs the command at once, and a null command is skipped.
 */
using System.Collections;
using UnityEngine;

[System.Serializable]
[AddComponentMenu("NGUI/NData/AnimationProgress Event Binding")]
public class AnimationProgressEventBinding : NguiCommandBinding
{
    public float Delay = 0.0f;

    public void AnimationProgress()
    {
        StartCoroutine(FinishedCoroutine());
    }

	private IEnumerator FinishedCoroutine()
    {
        if(Delay > 0.0f)
        {
            yield return new WaitForSeconds(Delay);
        }

        if (_command != null)
        {
            _command.DynamicInvoke();
        }
    }
}
