/*
 * Turns a UIDragCamera on or off from the bound boolean. The component is looked up once in Awake
 * on DragCameraGameObject, or on this object when that field is unset.
 */
using System;
using System.Linq.Expressions;
using UnityEngine;

[System.Serializable]
[AddComponentMenu("NGUI/NData/DragCamera Enabled Binding")]
public class DragCameraEnabledBinding : NguiBooleanBinding
{
    public GameObject DragCameraGameObject;

    private UIDragCamera dragCamera;
    private Vector3 originalExtents;
    
    public override void Awake()
    {
        base.Awake();

        if (DragCameraGameObject == null)
        {
            DragCameraGameObject = gameObject;
        }

        // May find nothing, and then every later value change is ignored.
        dragCamera = DragCameraGameObject.GetComponent<UIDragCamera>();
    }

    protected override void ApplyNewValue (bool newValue)
    {
        UpdateDragCamera(newValue);
    }

    private void UpdateDragCamera(bool enabled)
    {
        // Without a UIDragCamera, binding updates have no effect.
        if (dragCamera == null)
        {
            return;
        }
        dragCamera.enabled = enabled;
    }
}
