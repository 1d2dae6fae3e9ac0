// Stand-in for NData's NGUI bindings (NguiBaseBinding, NguiBinding and the boolean, visibility,
// command, numeric and items-source bindings); the library is not available here.
using System.Collections.Generic;
using EZData;
using UnityEngine;

public class NguiBaseBinding : MonoBehaviour
{
	// Bindings that have started, so that a root context set later can rebind the ones below it.
	private static readonly List<NguiBaseBinding> started = new List<NguiBaseBinding>();

	public virtual void Awake()
	{
	}

	// Binds once the object starts.
	public virtual void Start()
	{
		started.Add(this);
		UpdateBinding();
	}

	public virtual void UpdateBinding()
	{
	}

	// The nearest data context, on this object or up its parents, whose context resolves path.
	public NguiDataContext GetContext(string path)
	{
		for (Transform t = transform; t != null; t = t.parent)
		{
			NguiDataContext context = t.GetComponent<NguiDataContext>();
			if (context != null && context.Find(path) != null)
			{
				return context;
			}
		}
		return null;
	}

	internal static void RebindUnder(Transform root)
	{
		started.RemoveAll(binding => binding == null);
		foreach (NguiBaseBinding binding in started.ToArray())
		{
			for (Transform t = binding.transform; t != null; t = t.parent)
			{
				if (t == root)
				{
					binding.UpdateBinding();
					break;
				}
			}
		}
	}
}

public class NguiBinding : NguiBaseBinding
{
	public string Path;

	private Property _property;

	internal Property BoundProperty
	{
		get { return _property; }
	}

	// Follows the property at Path: OnPropertyChange runs now and on each change.
	internal void BindProperty()
	{
		if (_property != null)
		{
			_property.OnChange -= OnPropertyChange;
		}
		NguiDataContext context = GetContext(Path);
		_property = context == null ? null : context.Find(Path) as Property;
		if (_property != null)
		{
			_property.OnChange += OnPropertyChange;
			OnPropertyChange();
		}
	}

	internal virtual void OnPropertyChange()
	{
	}

	protected virtual void OnDestroy()
	{
		if (_property != null)
		{
			_property.OnChange -= OnPropertyChange;
		}
	}
}

// Applies the bound value as a bool: a bool as is, a number when not 0, a string when not empty,
// anything else when not null.
public class NguiBooleanBinding : NguiBinding
{
	public override void UpdateBinding()
	{
		BindProperty();
	}

	internal override void OnPropertyChange()
	{
		OnChange();
	}

	protected void OnChange()
	{
		if (BoundProperty == null)
		{
			return;
		}
		object value = BoundProperty.ObjectValue;
		bool newValue;
		if (value is bool)
		{
			newValue = (bool)value;
		}
		else if (value is string)
		{
			newValue = ((string)value).Length > 0;
		}
		else if (value is int || value is float || value is double || value is long)
		{
			newValue = System.Convert.ToDouble(value) != 0;
		}
		else
		{
			newValue = value != null;
		}
		ApplyNewValue(newValue);
	}

	protected virtual void ApplyNewValue(bool newValue)
	{
	}
}

// Shows or hides the widgets on this object and below it (inactive ones included).
public class NguiVisibilityBinding : NguiBooleanBinding
{
	protected override void ApplyNewValue(bool newValue)
	{
		SetVisible(transform, newValue);
	}

	private static void SetVisible(Transform t, bool visible)
	{
		UIWidget widget = t.GetComponent<UIWidget>();
		if (widget != null)
		{
			widget.enabled = visible;
		}
		for (int i = 0; i < t.childCount; i++)
		{
			SetVisible(t.GetChild(i), visible);
		}
	}
}

// Runs the context's public method named by Path when clicked (NGUI's OnClick message).
public class NguiCommandBinding : NguiBinding
{
	protected System.Delegate _command;

	public override void UpdateBinding()
	{
		NguiDataContext context = GetContext(Path);
		_command = context == null ? null : context.Find(Path) as System.Delegate;
	}

	public void OnClick()
	{
		if (_command != null)
		{
			_command.DynamicInvoke();
		}
	}
}

// Hands the bound number to SetValue whenever it differs from GetValue.
public class NguiPollingCustomBoundsNumericBinding : NguiBinding
{
	public override void UpdateBinding()
	{
		BindProperty();
	}

	internal override void OnPropertyChange()
	{
		double value = System.Convert.ToDouble(BoundProperty.ObjectValue);
		if (value != GetValue())
		{
			SetValue(value);
		}
	}

	protected virtual double GetValue()
	{
		return 0;
	}

	protected virtual void SetValue(double value)
	{
	}
}

// Makes one row per item of the collection at Path: a copy of the NguiListItemTemplate's Template,
// as a child of this object, with an NguiItemDataContext holding the item and its index. The rows
// follow the collection's inserts, clears and selection.
public class NguiItemsSourceBinding : NguiBinding
{
	private Collection _collection;

	public override void UpdateBinding()
	{
		if (_collection != null)
		{
			_collection.OnItemInsert -= InsertRow;
			_collection.OnItemsClear -= ClearRows;
			_collection.OnSelectionChange -= UpdateSelection;
		}
		NguiDataContext context = GetContext(Path);
		_collection = context == null ? null : context.FindCollection(Path, this);
		ClearRows();
		if (_collection == null)
		{
			return;
		}
		_collection.OnItemInsert += InsertRow;
		_collection.OnItemsClear += ClearRows;
		_collection.OnSelectionChange += UpdateSelection;
		for (int i = 0; i < _collection.ItemsCount; i++)
		{
			InsertRow(i, _collection.GetBaseItem(i));
		}
	}

	protected override void OnDestroy()
	{
		base.OnDestroy();
		if (_collection != null)
		{
			_collection.OnItemInsert -= InsertRow;
			_collection.OnItemsClear -= ClearRows;
			_collection.OnSelectionChange -= UpdateSelection;
		}
	}

	// Selects the item of the row that holds this object.
	public void OnSelectionChange(GameObject row)
	{
		NguiItemDataContext item = NguiUtils.GetComponentInParents<NguiItemDataContext>(row);
		if (_collection != null && item != null)
		{
			_collection.SelectItem(item.Index);
		}
	}

	private List<NguiItemDataContext> Rows()
	{
		List<NguiItemDataContext> rows = new List<NguiItemDataContext>();
		for (int i = 0; i < transform.childCount; i++)
		{
			NguiItemDataContext row = transform.GetChild(i).GetComponent<NguiItemDataContext>();
			if (row != null)
			{
				rows.Add(row);
			}
		}
		return rows;
	}

	private void InsertRow(int position, Context item)
	{
		NguiListItemTemplate template = GetComponent<NguiListItemTemplate>();
		if (template == null || template.Template == null)
		{
			return;
		}
		foreach (NguiItemDataContext other in Rows())
		{
			if (other.Index >= position)
			{
				other.SetItem(other.GetContext(), other.Index + 1);
			}
		}
		GameObject copy = (GameObject)Instantiate(template.Template);
		copy.transform.parent = transform;
		NguiItemDataContext row = copy.GetComponent<NguiItemDataContext>();
		if (row == null)
		{
			row = copy.AddComponent<NguiItemDataContext>();
		}
		row.SetItem(item, position);
		UpdateSelection();
	}

	private void ClearRows()
	{
		foreach (NguiItemDataContext row in Rows())
		{
			row.transform.parent = null;
			Destroy(row.gameObject);
		}
	}

	private void UpdateSelection()
	{
		foreach (NguiItemDataContext row in Rows())
		{
			row.SetSelected(row.Index == _collection.SelectedIndex);
		}
	}
}
