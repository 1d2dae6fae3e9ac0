/*
 * Sets the alpha of every UIWidget under this object to On when the bound boolean is true and to
 * Off when it is false, keeping the last value applied in CurrentAlpha.
 */
using System;
using System.Linq.Expressions;
using UnityEngine;

[System.Serializable]
[AddComponentMenu("NGUI/NData/Alpha Boolean Binding")]
public class AlphaBooleanBinding : NguiBooleanBinding
{
    private UIWidget[] widgets;
    private float _alpha;
    
    public float CurrentAlpha
    {
        get { return _alpha; }
        set
        {
            foreach (UIWidget widget in widgets)
            {
                widget.alpha = value;
            }
            _alpha = value;
        }
    }

    public float On;
    public float Off;

    public override void Awake ()
    {
        base.Awake ();
        // Widgets are gathered once here, so widgets added later are not faded.
        widgets = GetComponentsInChildren<UIWidget>();
    }

    protected override void ApplyNewValue (bool newValue)
    {
        if (newValue)
        {
            CurrentAlpha = On;
        }
        else
        {
            CurrentAlpha = Off;
        }
    }
}
