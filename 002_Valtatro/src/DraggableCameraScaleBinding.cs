using UnityEngine;

[System.Serializable]
[AddComponentMenu("NGUI/NData/Draggable Camera Selection Binding")]
public class DraggableCameraScaleBinding : MonoBehaviour
{
    // - We use a clamped distance scale calculation
    public Vector3 MinScale = new Vector3(1, 1, 1);
    /// <summary>
    /// MinScale and MaxScale start equal, so no scaling shows until they are set.
    /// </summary>
    public Vector3 MaxScale = new Vector3(1, 1, 1);

    /// <summary>
    /// Viewport coordinates run from 0 to 1 on each axis.
    /// </summary>
    public Vector3 ViewportSelectionPoint = new Vector3(0.5f, 0.5f, 0);     // Center of the screen
    public float MinDistanceClamp = 0.01f;
    public float MaxDistanceClamp = 1.2f;

    private Transform t;
    private UIDraggableCamera draggableCamera;
    private NguiListItemTemplate listItemTemplate;
    
    private void Start()
    {
        // Cache
        t = transform;
        NguiListItemTemplate itemTemplate = NguiUtils.GetComponentInParents<NguiListItemTemplate>(gameObject);
        // An NguiListItemTemplate must exist on this object or a parent.
        draggableCamera = itemTemplate.DraggableCamera;
    }
    
    private void Update()
    {
        UpdateScale();
    }


    /// <summary>
    /// This is the distance/viewport ratio version
    /// 
    /// To use this, the item screen distance from the camera is used to determine the scale
    /// This works well if you place the world items along the negative Z axis (away from the camera)
    /// </summary>
    private void UpdateScale()
    {
        // Mark some position in world space which matches up with a screen space selection point
        Vector3 nonScaledSelectedWorldPoint = draggableCamera.camera.ViewportToWorldPoint(ViewportSelectionPoint);

        // Take the X from the selection point, and use the Y and Z of this transform
        nonScaledSelectedWorldPoint = new Vector3(nonScaledSelectedWorldPoint.x, t.position.y, t.position.z);
        
        // Measure how far away the point is from the selection point
        Vector3 difference = t.position - nonScaledSelectedWorldPoint;
        // Y and Z were copied from this transform, so this is only the X distance to the selection
        // point.
        float nonScaledSelectedDistance = difference.magnitude;

        // Clamp the distance
        nonScaledSelectedDistance = Mathf.Clamp(nonScaledSelectedDistance, MinDistanceClamp, MaxDistanceClamp);

        // Apply scale
        float distanceRange = MaxDistanceClamp - MinDistanceClamp;
        // MaxDistanceClamp must exceed MinDistanceClamp. With 0.01 and 1.2, a distance of 0.01
        // gives 1 (MaxScale), 0.605 gives 0.5, and 1.2 or more gives 0 (MinScale).
        float scaleLerp = 1 - ((nonScaledSelectedDistance - MinDistanceClamp) / distanceRange);

        float xScale = NGUIMath.Lerp(MinScale.x, MaxScale.x, scaleLerp);
        float yScale = NGUIMath.Lerp(MinScale.y, MaxScale.y, scaleLerp);
        float zScale = NGUIMath.Lerp(MinScale.z, MaxScale.z, scaleLerp);
        
        t.localScale = new Vector3(xScale, yScale, zScale);
    }
}
