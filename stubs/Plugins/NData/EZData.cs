// Stand-in for NData's EZData data model (Context, Property, Collection); the library is not available here.
using System.Collections.Generic;

namespace EZData
{
	// Base of every view-model; a bindable X is the pair `Property<T> XProperty` plus `T X`.
	public class Context
	{
	}

	public abstract class Property
	{
		// Raised after SetValue stores a different value.
		public event System.Action OnChange;

		// The current value, untyped (bindings and the host read it this way).
		public abstract object ObjectValue { get; }

		protected void RaiseChange()
		{
			if (OnChange != null)
			{
				OnChange();
			}
		}
	}

	public class Property<T> : Property
	{
		private T _value;

		public T GetValue()
		{
			return _value;
		}

		public void SetValue(T value)
		{
			if (EqualityComparer<T>.Default.Equals(_value, value))
			{
				return;
			}
			_value = value;
			RaiseChange();
		}

		public override object ObjectValue
		{
			get { return _value; }
		}
	}

	public abstract class Collection
	{
		private int _selectedIndex = -1;

		public event System.Action OnSelectionChange;
		// (position, item) after an item is inserted.
		public event System.Action<int, Context> OnItemInsert;
		// After Clear removed every item.
		public event System.Action OnItemsClear;

		public abstract int ItemsCount { get; }

		public int Count
		{
			get { return ItemsCount; }
		}

		// -1 when nothing is selected.
		public int SelectedIndex
		{
			get { return _selectedIndex; }
		}

		// An index outside the items clears the selection; OnSelectionChange is raised on a change.
		public void SelectItem(int index)
		{
			if (index < 0 || index >= ItemsCount)
			{
				index = -1;
			}
			if (index == _selectedIndex)
			{
				return;
			}
			_selectedIndex = index;
			if (OnSelectionChange != null)
			{
				OnSelectionChange();
			}
		}

		// The item at index as a Context (rows of a list binding use it).
		public abstract Context GetBaseItem(int index);

		protected void RaiseInsert(int position)
		{
			if (OnItemInsert != null)
			{
				OnItemInsert(position, GetBaseItem(position));
			}
		}

		protected void RaiseClear()
		{
			if (OnItemsClear != null)
			{
				OnItemsClear();
			}
			SelectItem(-1);
		}
	}

	public class Collection<T> : Collection
	{
		private readonly List<T> _items = new List<T>();

		public Collection(bool includeViewModels)
		{
		}

		public override int ItemsCount
		{
			get { return _items.Count; }
		}

		public void Add(T item)
		{
			_items.Add(item);
			RaiseInsert(_items.Count - 1);
		}

		public void Clear()
		{
			_items.Clear();
			RaiseClear();
		}

		public T GetItem(int index)
		{
			return _items[index];
		}

		// default(T) when nothing is selected.
		public T SelectedItem
		{
			get { return SelectedIndex < 0 ? default(T) : _items[SelectedIndex]; }
		}

		public override Context GetBaseItem(int index)
		{
			return _items[index] as Context;
		}
	}
}
