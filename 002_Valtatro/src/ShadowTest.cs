/*
 * Gives props under this object a flat shadow and keeps each shadow near the ground as the props
 * move. Start walks the hierarchy once, then LateUpdate rewrites each shadow's local height from
 * its parent's world height and scale.
 */
using UnityEngine;
using System.Collections.Generic;

public class ShadowTest : MonoBehaviour
{
    private List<GameObject> shadows;

    private void Start()
    {
        shadows = new List<GameObject>();
        CreateShadows(transform);
    }

    private void LateUpdate()
    {
        foreach (GameObject shadow in shadows)
        {
            Vector3 pos = shadow.transform.parent.position;
            Vector3 scale = shadow.transform.parent.localScale;
            Vector3 p = shadow.transform.localPosition;

            // Dividing by the parent's y scale puts the offset in parent-local units; a parent at
            // height 2 with scale 2 gives local y -0.99.
            shadow.transform.localPosition = new Vector3(p.x, -(pos.y / scale.y) + 0.01f, p.z);
        }
    }

    /// <summary>
    /// Depth-first: a node whose Prop has a Shadow gets one and its children are not visited;
    /// otherwise the walk continues into each child.
    /// </summary>
    private void CreateShadows(Transform node)
    {
        Prop prop = node.GetComponent<Prop>();
        if (prop != null && prop.Shadow != null)
        {
            GameObject shadow = (GameObject)Instantiate(prop.Shadow);

            float x = node.position.x + prop.ShadowOffset.x;
            float z = node.position.z + prop.ShadowOffset.y;

            shadow.transform.parent = node;
            shadow.transform.position = new Vector3(x, 0.01f, z);
            shadow.transform.localRotation = Quaternion.AngleAxis(90, Vector3.right);
            shadow.transform.localScale = new Vector3(prop.ShadowScale.x, prop.ShadowScale.y, 1);

            shadows.Add(shadow);
        }
        else
        {
            foreach (Transform child in node)
            {
                CreateShadows(child);
            }
        }
    }
}
