/*
 * Scales this object to fit a label's measured size on the chosen axes, adding padding. It
 * recomputes only when the label's relativeSize changes.
 */
using UnityEngine;

[AddComponentMenu("NGUI/NData/Label Size Binding")]
public class LabelSizeBinding : MonoBehaviour {  
	public UILabel Label;
    public bool Horizontal = false;
    public bool Vertical = false;
    public float HorizontalPadding = 0;
    public float VerticalPadding = 0;

	private Vector2 labelSize;

    void Start()
    {
        Update();
    }
	
	void Update() {
		var size = Label.relativeSize;
		if (size != labelSize)
        {
            labelSize = size;

            var localScale = Label.transform.localScale;
            // relativeSize is in the label's local units, so multiplying by its localScale gives
            // the parent-space size: 4 at scale 20 plus padding 10 gives 90.
            float newX = Horizontal ? size.x * localScale.x + HorizontalPadding : transform.localScale.x;
            float newY = Vertical ? size.y * localScale.y + VerticalPadding : transform.localScale.y;
            float newZ = transform.localScale.z;

            transform.localScale = new Vector3(newX, newY, newZ);
		}
	}
}
