/*
 * Moves this transform between the local positions From and To. The bound number is passed through
 * AnimationCurve, and the result is the blend factor for From and To.
 */
using System.Linq;
using UnityEngine;


[AddComponentMenu("NGUI/NData/Local Position Binding")]
public class LocalPositionBinding : NguiPollingCustomBoundsNumericBinding
{
    public AnimationCurve AnimationCurve;       // Edit to control the interpolation function between from and to
    public Vector3 From;
    public Vector3 To;

    private float currentValue;

    protected override double GetValue()
    {
        return currentValue;
    }

    protected override void SetValue(double val)
    {
        float newValue = (float)val;

        // Changes of 0.001 or less are ignored and currentValue is kept. For example, a linear
        // curve with 0.5 gives the point halfway between From and To.
        if (Mathf.Abs(newValue - currentValue) > 0.001f)
        {
            float curveValue = AnimationCurve.Evaluate(newValue);
            transform.localPosition = Vector3.Lerp(From, To, curveValue);
            // Stored only after moving, so GetValue reports the value last applied.
            currentValue = newValue;
        }
    }

}
