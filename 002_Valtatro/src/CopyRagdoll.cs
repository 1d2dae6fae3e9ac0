/*
 * Copies a ragdoll's physics setup from one bone hierarchy onto a fresh clone of another. Copy
 * records every Source descendant whose name contains SourcePrefix, keyed by its name with the
 * prefix removed. It then instantiates Dest and walks the clone. Each clone bone whose stripped
 * name matches gets the source bone's local rotation, any missing colliders and rigidbody, and a
 * rebuilt character joint. Dest itself is left untouched, and the clone is the result.
 */
using UnityEngine;
using System.Collections.Generic;

public class CopyRagdoll : MonoBehaviour 
{
    public GameObject Source;
    public GameObject Dest;
    public string SourcePrefix;
    public string DestPrefix;
    public bool CopyColliders;
    
    private Dictionary<string, Transform> sourceMap;
    
    public void Copy()
    {
        // Rebuilt on every call; Dictionary.Add throws if two source bones reduce to the same
        // name.
        sourceMap = new Dictionary<string, Transform>();
        ProcessSourceChild(Source.transform);
        
        // copy destination object and add props from source
        GameObject copy = Instantiate(Dest) as GameObject;
        // The walk visits a parent before its children, so when a joint is copied its ancestors
        // already have their rigidbodies and FindParentRigidbody can connect to them.
        ProcessDestChild(copy.transform);
    }
    
    private void ProcessSourceChild(Transform t)
    {
        string name = GetChildName(t.name, SourcePrefix);
        if (name != null)
        {
            sourceMap.Add(name, t);
        }
        
        foreach (Transform child in t)
        {
            ProcessSourceChild(child);   
        }
    }
    
    private void ProcessDestChild(Transform t)
    {
        string name = GetChildName(t.name, DestPrefix);
        if (name != null && sourceMap.ContainsKey(name))
        {
            CopyProperties(sourceMap[name], t);
        }
       
        foreach (Transform child in t)
        {
            ProcessDestChild(child);   
        }
    }
    
    /// <summary>
    /// Only checks that the prefix occurs somewhere, then cuts off prefix.Length leading characters
    /// and trims. With prefix "Bip01", "Bip01 Spine" gives "Spine" and "Bip01" alone gives "Root".
    /// Returns null when the prefix is absent, so such nodes are skipped.
    /// </summary>
    private string GetChildName(string name, string prefix)
    {
        if (!name.Contains(prefix))
        {
        	return null;   
        }
        
        string id = name.Substring(prefix.Length);
        if (id.Length <= 0)
        {
            id = "Root";
        }
        else
        {
            id = id.Trim();   
        }
        
        return id;
    }
    
    private void CopyProperties(Transform source, Transform dest)
    {
        if (source == null || dest == null)
        {
            return;   
        }  
        
        CopyTransform(source, dest);
        CopyCollider(source, dest);
        CopyRigidbody(source, dest);
        CopyCharacterJoint(source, dest);
    }
    
    private void CopyTransform(Transform source, Transform dest)
    {
        // Only local rotation is copied; the position and scale of the clone's bones stay as
        // instantiated.
        dest.localRotation = source.localRotation;   
    }
    
    private void CopyCollider(Transform source, Transform dest)
    {
        CopyCapsuleCollider(source, dest);
        CopySphereCollider(source, dest);
        CopyBoxCollider(source, dest);
    }
    
    private void CopyCapsuleCollider(Transform source, Transform dest)
    {
        CapsuleCollider sourceCollider = source.GetComponent<CapsuleCollider>();
        CapsuleCollider destCollider = dest.GetComponent<CapsuleCollider>();

        // A capsule is only created when the destination has none; an existing one keeps its size
        // and only takes the source's direction below.
        if (sourceCollider != null && destCollider == null)
        {
            destCollider = dest.gameObject.AddComponent(typeof(CapsuleCollider))
                as CapsuleCollider;
            destCollider.radius = sourceCollider.radius;
            destCollider.height = sourceCollider.height;
            destCollider.center = sourceCollider.center;
        }

        if (sourceCollider != null && destCollider != null)
        {
            destCollider.direction = sourceCollider.direction;
        }
    }
    
    private void CopySphereCollider(Transform source, Transform dest)
    {
        SphereCollider sourceCollider = source.GetComponent<SphereCollider>();
        SphereCollider destCollider = dest.GetComponent<SphereCollider>();

        // Sphere, box and rigidbody copies follow the same rule but leave an existing destination
        // component entirely untouched.
        if (sourceCollider != null && destCollider == null)
        {
            destCollider = dest.gameObject.AddComponent(typeof(SphereCollider))
                as SphereCollider;
            destCollider.radius = sourceCollider.radius;
            destCollider.center = sourceCollider.center;
        }
    }
    
    private void CopyBoxCollider(Transform source, Transform dest)
    {
        BoxCollider sourceCollider = source.GetComponent<BoxCollider>();
        BoxCollider destCollider = dest.GetComponent<BoxCollider>();

        if (sourceCollider != null && destCollider == null)
        {
            destCollider = dest.gameObject.AddComponent(typeof(BoxCollider))
                as BoxCollider;
            destCollider.size = sourceCollider.size;
            destCollider.center = sourceCollider.center;
        }
    }
    
    private void CopyRigidbody(Transform source, Transform dest)
    {
        Rigidbody sourceRigidbody = source.rigidbody;
        Rigidbody destRigidbody = dest.rigidbody;

        // Mass, drag, gravity, interpolation, collision mode and constraints are copied only onto
        // a newly added body.
        if (sourceRigidbody != null && destRigidbody == null)
        {
            destRigidbody = dest.gameObject.AddComponent(typeof(Rigidbody))
                as Rigidbody;
            destRigidbody.mass = sourceRigidbody.mass;
            destRigidbody.drag = sourceRigidbody.drag;
            destRigidbody.angularDrag = sourceRigidbody.angularDrag;
            destRigidbody.useGravity = sourceRigidbody.useGravity;
            destRigidbody.interpolation = sourceRigidbody.interpolation;
            destRigidbody.collisionDetectionMode = sourceRigidbody.collisionDetectionMode;
            destRigidbody.constraints = sourceRigidbody.constraints;
        }
    }
    
    private void CopyCharacterJoint(Transform source, Transform dest)
    {
        CharacterJoint sourceJoint = source.GetComponent<CharacterJoint>();
        // Bones without a source joint keep whatever joint they already had.
        if (sourceJoint == null)
        {
            return;
        }

        // Any existing joint is removed first, so the new one starts from default settings before
        // the source values are applied; an EnhancedCharacterJoint is added alongside it.
        CharacterJoint destJoint = dest.gameObject.GetComponent<CharacterJoint>();
        DestroyImmediate(destJoint);
    
        CharacterJoint copy = dest.gameObject.AddComponent(typeof(CharacterJoint)) as CharacterJoint;
        dest.gameObject.AddComponent(typeof(EnhancedCharacterJoint));
        copy.anchor = sourceJoint.anchor;
        copy.axis = sourceJoint.axis;
        copy.swingAxis = sourceJoint.swingAxis;
        copy.swing1Limit = sourceJoint.swing1Limit;
        copy.swing2Limit = sourceJoint.swing2Limit;
        copy.highTwistLimit = sourceJoint.highTwistLimit;
        copy.lowTwistLimit = sourceJoint.lowTwistLimit;
        copy.breakForce = sourceJoint.breakForce;
        copy.breakTorque = sourceJoint.breakTorque;
        // Connects to the nearest rigidbody strictly above this bone, or null when no ancestor has
        // one.
        copy.connectedBody = FindParentRigidbody(dest.parent);
    }
    
    private Rigidbody FindParentRigidbody(Transform t)
    {
        if (t == null)
        	return null;   
        
        if (t.rigidbody != null)
        {
        	return t.rigidbody;   
        }
        
        return FindParentRigidbody(t.parent);
    }
}
