using EZData;

/// <summary>
/// Base of the screen Roots. Visible is bindable, so the view can follow Show and Hide.
/// </summary>
public class GUIRoot : Context
{
	readonly Property<bool> _privateVisibleProperty = new Property<bool>();

	public Property<bool> VisibleProperty
	{
		get { return _privateVisibleProperty; }
	}

	public bool Visible
	{
		get { return VisibleProperty.GetValue(); }
		set { VisibleProperty.SetValue(value); }
	}
}
