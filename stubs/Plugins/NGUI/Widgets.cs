// Stand-in for NGUI 2.x widgets and roots (UIWidget, UILabel, UISprite, UIRoot, UICamera,
// UITablePositioned); the library is not available here. Nothing is drawn: widgets hold their state.
using UnityEngine;

public class UIWidget : MonoBehaviour
{
	public float alpha = 1f;
}

public class UILabel : UIWidget
{
	public string text;

	// The printed size in units of the font size: (longest line's characters * 0.5, lines), as for a
	// font whose glyphs are half as wide as they are high. Zero for no text.
	public Vector2 relativeSize
	{
		get
		{
			if (string.IsNullOrEmpty(text))
			{
				return Vector2.zero;
			}
			string[] lines = text.Split('\n');
			int longest = 0;
			foreach (string line in lines)
			{
				longest = Mathf.Max(longest, line.Length);
			}
			return new Vector2(longest * 0.5f, lines.Length);
		}
	}
}

public class UISprite : UIWidget
{
}

public class UIRoot : MonoBehaviour
{
	// The UI's height in virtual pixels.
	public int manualHeight = 720;
}

// The UI's input camera. The first one awake is the shared event handler; whoever clicks sends
// OnClick/OnPress to the widget objects directly.
public class UICamera : MonoBehaviour
{
	public static UICamera eventHandler;

	public bool useMouse = true;
	public bool useTouch = true;

	void Awake()
	{
		if (!eventHandler)
		{
			eventHandler = this;
		}
	}
}

// Lays its active children out in one row, left to right in child order, centred on this object:
// each takes its label's width (UILabel.relativeSize.x * localScale.x, else localScale.x) plus
// padding.x.
public class UITablePositioned : MonoBehaviour
{
	public Vector2 padding;

	public void Reposition()
	{
		float total = 0;
		for (int i = 0; i < transform.childCount; i++)
		{
			total += Width(transform.GetChild(i));
		}
		float x = -total * 0.5f;
		for (int i = 0; i < transform.childCount; i++)
		{
			Transform child = transform.GetChild(i);
			float width = Width(child);
			if (width > 0)
			{
				child.localPosition = new Vector3(x + width * 0.5f, child.localPosition.y, child.localPosition.z);
			}
			x += width;
		}
	}

	private float Width(Transform child)
	{
		if (!child.gameObject.activeSelf)
		{
			return 0;
		}
		UILabel label = child.GetComponent<UILabel>();
		float width = label != null ? label.relativeSize.x * child.localScale.x : child.localScale.x;
		return width + padding.x;
	}
}
