// Stand-in for NData's NGUI data contexts (NguiDataContext, NguiRootContext, NguiItemDataContext,
// NguiListItemTemplate, NguiUtils); the library is not available here.
using System;
using System.Reflection;
using EZData;
using UnityEngine;

// A component that holds a Context for the bindings on its object and below it.
public class NguiDataContext : MonoBehaviour
{
	protected Context _context;

	public Context GetContext()
	{
		return _context;
	}

	public Collection FindCollection(string path, NguiBaseBinding binding)
	{
		return Find(path) as Collection;
	}

	public Property<T> FindProperty<T>(string path, NguiBaseBinding binding)
	{
		return Find(path) as Property<T>;
	}

	// Resolves a binding path against the context. "A.B.X" walks the public members A and B (each a
	// Context); the last name X is the member XProperty (a Property), else the member X (a Collection),
	// else a public parameterless void method X (returned as a System.Action). Null if none.
	public object Find(string path)
	{
		if (_context == null || string.IsNullOrEmpty(path))
		{
			return null;
		}
		string[] names = path.Split('.');
		object target = _context;
		for (int i = 0; i < names.Length - 1 && target != null; i++)
		{
			target = Member(target, names[i]);
		}
		if (target == null)
		{
			return null;
		}
		string name = names[names.Length - 1];
		object found = Member(target, name + "Property") as Property;
		if (found == null)
		{
			found = Member(target, name) as Collection;
		}
		if (found == null)
		{
			MethodInfo method = target.GetType().GetMethod(name, BindingFlags.Public | BindingFlags.Instance, null, Type.EmptyTypes, null);
			if (method != null && method.ReturnType == typeof(void))
			{
				found = Delegate.CreateDelegate(typeof(System.Action), target, method);
			}
		}
		return found;
	}

	// The value of the public instance property or field `name`, the most derived declaration first.
	private static object Member(object target, string name)
	{
		BindingFlags flags = BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly;
		for (Type type = target.GetType(); type != null; type = type.BaseType)
		{
			PropertyInfo property = type.GetProperty(name, flags);
			if (property != null && property.GetIndexParameters().Length == 0)
			{
				return property.GetValue(target, null);
			}
			FieldInfo field = type.GetField(name, flags);
			if (field != null)
			{
				return field.GetValue(target);
			}
		}
		return null;
	}
}

// The view's data context, set by its view model.
public class NguiRootContext : NguiDataContext
{
	// Sets the context and rebinds the started bindings below this object.
	public void SetContext(Context context)
	{
		_context = context;
		NguiBaseBinding.RebindUnder(transform);
	}
}

// One row of a list: the row's item context, its index and whether it is the selected one.
public class NguiItemDataContext : NguiDataContext
{
	public event System.Action OnSelectedChange;

	public bool Selected { get; private set; }

	public int Index { get; private set; }

	// Called by NguiItemsSourceBinding for the rows it makes.
	public void SetItem(Context item, int index)
	{
		_context = item;
		Index = index;
	}

	// OnSelectedChange is raised when the flag changes.
	public void SetSelected(bool selected)
	{
		if (Selected == selected)
		{
			return;
		}
		Selected = selected;
		if (OnSelectedChange != null)
		{
			OnSelectedChange();
		}
	}
}

// Sits on a list (beside its NguiItemsSourceBinding): the row object to copy per item, and the
// draggable camera that scrolls the list.
public class NguiListItemTemplate : MonoBehaviour
{
	public GameObject Template;
	public UIDraggableCamera DraggableCamera;
}

public static class NguiUtils
{
	// The first T on the object or on one of its parents; null if none.
	public static T GetComponentInParents<T>(GameObject gameObject) where T : Component
	{
		for (Transform t = gameObject.transform; t != null; t = t.parent)
		{
			T component = t.GetComponent<T>();
			if (component != null)
			{
				return component;
			}
		}
		return null;
	}

	public static T GetComponentAs<T>(GameObject gameObject) where T : Component
	{
		return gameObject.GetComponent<T>();
	}
}
