/*
 * Scrolls an ancestor draggable panel so this object is centred when the bound boolean turns true.
 * A true value that arrives before the panel is found is held in ApplyAfterStart and re-applied at
 * the end of Start.
 */
using UnityEngine;

    /// <summary>
    /// Center on object. The scroll view must be scrollable for this component to work.
    /// </summary>
[AddComponentMenu("NGUI/NData/Center On Object Binding")]
public class CenterOnObjectBinding : NguiBooleanBinding
{
    public UIDraggablePanel DragPanel;
    public Vector3 Offset = Vector3.zero;
    public bool ApplyAfterStart;

    public override void Start()
    {
        base.Start();

        Transform trans = transform;

        // Climbs the parents until a UIDraggablePanel turns up or the root is reached, leaving
        // DragPanel null if none exists.
        while (DragPanel == null && trans.parent != null)
        {
            trans = trans.parent;
            DragPanel = trans.GetComponent<UIDraggablePanel>();
        }

        if (ApplyAfterStart)
        {
            OnChange();
        }
    }

    protected override void ApplyNewValue(bool newValue)
    {
        if (newValue)
        {
            if (DragPanel == null)
            {
                ApplyAfterStart = true;
            }
            else
            {
                ApplyAfterStart = false;

                // localPos is the object's offset inside the panel, and springing the panel to its
                // negative cancels that offset: an item at (120, -40) drives the panel toward
                // (-120, 40).
                Vector3 localPos = DragPanel.transform.worldToLocalMatrix.MultiplyPoint3x4(transform.position + Offset);
                SpringPanel.Begin(DragPanel.gameObject, -localPos, 8f);
            }
        }
    }


}
