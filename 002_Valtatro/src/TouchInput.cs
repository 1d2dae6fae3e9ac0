using UnityEngine;

public delegate void TouchEventHandler(TouchAction action);

/// <summary>
/// Reports hold start/stop and double taps from mouse and touch. A press must stay nearly still for
/// ThresholdDuration before Start fires; Stop fires on release.
/// </summary>
public class TouchInput : MonoBehaviour
{
	public event TouchEventHandler OnTouch;
	
	public int TouchIndex;
	public float MouseThreshold = 0.5f;
	public int MouseButton = 1;
	/// <summary>
	/// Compared with the per-frame touch deltaPosition in pixels. MouseThreshold is compared with
	/// the mouse axis values.
	/// </summary>
	public float TouchThreshold = 20.0f;
	public float ThresholdDuration = 0.1f;
	/// <summary>
	/// Timeout is seconds allowed between taps. DoubleTapThreshold is the largest distance between
	/// them, in inches.
	/// </summary>
	public float DoubleTapTimeout = 0.25f;
	public float DoubleTapThreshold = 0.25f;
	
	private bool mouseDown;
	private bool touchDown;
	private float thresholdTime;
	private bool firstTap;
	private Vector2 firstTapPosition;
	private float doubleTapTime;
	
	// Use this for initialization
	void Start ()
	{
	    SwipeInput swipeInput = GameObject.Find("SwipeInput").GetComponent<SwipeInput>();
		swipeInput.OnSwipe += OnSwipe;
	}
	
	// Update is called once per frame
	void Update ()
	{
		UpdateMouseInput();
		UpdateTouchInput();
		
		// Double tap threshold maybe reached
		if (firstTap && (Time.time - doubleTapTime) > DoubleTapTimeout)
			this.firstTap = false;
	}
	
	/// <summary>
	/// A swipe between taps cancels a pending double tap.
	/// </summary>
	private void OnSwipe(SwipeDirection direction)
	{
		// Cancel double tap if user has swiped
		firstTap = false;
	}
	
	private void UpdateMouseInput()
	{
		UpdateMouseDoubleTap();
		
		bool mousePressed = Input.GetMouseButton(MouseButton);
		
		// Mouse has just been pressed
		if (mousePressed && !mouseDown)
		{
			// Ignore if mouse is being dragged around a lot
			float deltaX = Mathf.Abs(Input.GetAxis("Mouse X"));
			float deltaY = Mathf.Abs(Input.GetAxis("Mouse Y"));
			if (deltaX > MouseThreshold || deltaY > MouseThreshold)
			{
				// Any large movement restarts the hold timer, so the hold must be still and
				// continuous.
				this.thresholdTime = 0.0f;
				return;
			}
			
			// Wait for mouse to be held down for a duration
			this.thresholdTime += Time.deltaTime;
			if (this.thresholdTime >= ThresholdDuration)
			{	
				this.mouseDown = true;
				this.thresholdTime = 0.0f;
				DispatchTouchEvent(TouchAction.Start);
			}
		}
		// Mouse has just been let up
		else if (!mousePressed && mouseDown)
		{
			this.mouseDown = false;
			DispatchTouchEvent(TouchAction.Stop);
		}
	}
	
	private void UpdateMouseDoubleTap()
	{
		// First tap
		if (Input.GetMouseButtonDown(MouseButton))
		{
			if (!firstTap)
			{
				// Save tap stuff
				this.firstTap = true;
				this.firstTapPosition = GetTouchPosition(Input.mousePosition);
				this.doubleTapTime = Time.time;
			}
			else
			{
				// Ignore if second tap is in a different position
				this.firstTap = false;
				// A second tap always clears firstTap. A far-off second tap does not become a new
				// first tap; the next tap starts over.
				Vector2 position = GetTouchPosition(Input.mousePosition);
				if ((position - firstTapPosition).magnitude > DoubleTapThreshold)
					return;
				
				// Double tap registered
				DispatchTouchEvent(TouchAction.DoubleTap);
			}
		}
	}
	
	private void UpdateTouchInput()
	{
		bool touchingScreen = (Input.touchCount > 0);
		
		UpdateTouchDoubleTap();
		
		// Touch has just started
		if (touchingScreen && !this.touchDown)
		{
			// Ignore if mouse is being dragged around a lot
			Touch touch = Input.GetTouch(this.TouchIndex);
			float deltaX = Mathf.Abs(touch.deltaPosition.x);
			float deltaY = Mathf.Abs(touch.deltaPosition.y);
			if (deltaX > TouchThreshold || deltaY > TouchThreshold)
			{
				this.thresholdTime = 0.0f;
				return;
			}

			// Wait for touch to be held down for a duration
			this.thresholdTime += Time.deltaTime;
			if (this.thresholdTime >= ThresholdDuration)
			{	
				this.touchDown = true;
				this.thresholdTime = 0.0f;
				DispatchTouchEvent(TouchAction.Start);
			}
		}
		// Touch has just stopped
		else if (!touchingScreen && this.touchDown)
		{
			this.touchDown = false;
			DispatchTouchEvent(TouchAction.Stop);
		}
	}
	
	private void UpdateTouchDoubleTap()
	{
		if (Input.touchCount > 0)
		{
			Touch touch = Input.GetTouch(this.TouchIndex);
			
			// First tap
			if (touch.phase == TouchPhase.Began)
			{
				if (!firstTap)
				{
					// Save tap stuff
					this.firstTap = true;
					this.firstTapPosition = GetTouchPosition(touch.position);
					this.doubleTapTime = Time.time;
				}
				else
				{
					// Ignore if second tap is in a different position
					this.firstTap = false;
					Vector2 position = GetTouchPosition(touch.position);
					if ((position - firstTapPosition).magnitude > DoubleTapThreshold)
						return;
					
					// Double tap registered
					DispatchTouchEvent(TouchAction.DoubleTap);
				}
			}
		}
	}
	
	// Convert position from pixels to inches
	private Vector2 GetTouchPosition(Vector2 screenPosition)
	{
		float dpi = GetDPI();
		return (screenPosition / dpi);
	}
	
	// Get the DPI for the platform
	private float GetDPI()
	{
		// Get dpi from device
		float dpi = Screen.dpi;
		if (dpi <= 0)
			dpi = 160.0f;
		return dpi;
	}

	private void DispatchTouchEvent(TouchAction action)
	{
		// Events with no listener are dropped with no state change.
		if (OnTouch == null)
			return;
		
		OnTouch(action);
	}
}
