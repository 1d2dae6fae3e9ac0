/*
 * Binds a path to a GameObject-typed property and reparents whatever object that property holds
 * under this object, activating it when Activate is set. Awake seeds the property table with a
 * single GameObject key. UpdateBinding unsubscribes from the previous property, looks up the new
 * one and subscribes to it, and OnChange then applies the current value.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using EZData;

/// <summary>
/// Represents a binding to the generic GameObject
/// </summary>
[System.Serializable]
[AddComponentMenu("NGUI/NData/GameObject Binding")]
public class GameObjectBinding : NguiBinding
{
    private readonly Dictionary<Type, Property> _properties = new Dictionary<Type, Property>();
    public bool Activate = true;

    public override void Awake()
    {
        base.Awake();
        _properties.Add(typeof(GameObject), null);
    }

    public override void Start()
    {
        base.Start();   
    }

    public override void UpdateBinding()
    {
        // The table has only the one key, so at most one entry is detached. The break ends
        // enumeration right after the dictionary write.
        foreach (var item in _properties)
        {
            if (item.Value != null)
            {
                item.Value.OnChange -= OnChange;
                _properties[item.Key] = null;
                break;
            }
        }

        var context = GetContext(Path);
        if (context == null)
        {
            Debug.LogWarning("NguiSpriteBinding.UpdateBinding - context is null");
            return;
        }

        _properties[typeof(GameObject)] = context.FindProperty<GameObject>(Path, this);

        foreach (var item in _properties)
        {
            if (item.Value != null)
            {
                item.Value.OnChange += OnChange;
            }
        }
        OnChange();
    }

    public void OnChange()
    {
        if (_properties[typeof(GameObject)] != null)
        {
            var value = (_properties[typeof(GameObject)] as Property<GameObject>).GetValue();
            if (value == null)
            {
                // A null value leaves the object attached earlier where it is.
                return;
            }
            value.transform.parent = gameObject.transform;
            if (Activate)
            {
                value.SetActive(true);
            }
        }
    }
}
