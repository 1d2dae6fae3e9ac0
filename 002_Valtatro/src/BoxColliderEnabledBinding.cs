/*
 * Switches a box collider's hit area on and off from a bound boolean by shrinking its size to zero
 * and restoring the size recorded in Awake. It targets this object unless another object is
 * assigned.
 */
using UnityEngine;

[System.Serializable]
[AddComponentMenu("NGUI/NData/ColliderEnabled Binding")]
public class BoxColliderEnabledBinding : NguiBooleanBinding
{
    public GameObject ColliderGameObject;

    private BoxCollider boxCollider;
    private Vector3 originalSize;
    
    public override void Awake()
    {
        base.Awake();

        if(ColliderGameObject == null)
        {
            ColliderGameObject = this.gameObject;
        }
        
        boxCollider = ColliderGameObject.GetComponent<BoxCollider>();
        // Awake needs a BoxCollider on the target. The size is captured only here, so a resize
        // made later is overwritten on the next re-enable.
        originalSize = boxCollider.size;
    }

    protected override void ApplyNewValue(bool newValue)
    {
        UpdateCollider(newValue);
    }

    private void UpdateCollider(bool enabled)
    {
        if(boxCollider == null) return;

        if (!enabled)
        {
            boxCollider.size = Vector3.zero;
        }
        else
        {
            boxCollider.size = originalSize;
        }
    }
}
