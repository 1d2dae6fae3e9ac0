/*
 * Turns the first touch, or mouse button 1 while it is held, into at most one OnSwipe per gesture.
 * Positions are converted to inches using Screen.dpi, with 160 used when the DPI is unknown. A
 * swipe fires once movement along the dominant axis reaches SwipeDistance inches. UpdateTimeout
 * restarts the gesture after SwipeTime seconds, so a slow drag keeps re-anchoring instead of
 * firing.
 */
using System;
using UnityEngine;

public delegate void SwipeEventHandler(SwipeDirection direction);

public class SwipeInput : MonoBehaviour
{
	public event SwipeEventHandler OnSwipe;
	
	public float SwipeDistance = 0.1f;
	public float SwipeTime = 0.5f;
	
	private float startTime;
	private Vector3 startPosition;
	private bool swipeStarted;
	private bool swipeEnded;
	
	// Use this for initialization
	void Start ()
	{
	
	}
	
	// Update is called once per frame
	void Update ()
	{
		UpdateTimeout();
		UpdateTouchInput();
		UpdateMouseInput();
	}
	
	public void ResetState()
	{
		this.swipeStarted = false;
		this.swipeEnded = false;
	}
	
	private void UpdateTouchInput()
	{
		if (Input.touchCount <= 0)
			return;
			
		Touch touch = Input.touches[0];
		Vector2 position = GetSwipePosition(touch.position);
				
		if (touch.phase == TouchPhase.Began)
			StartSwipe(position);
			
		if (touch.phase == TouchPhase.Moved || 
			touch.phase == TouchPhase.Ended)
			UpdateSwipe(position);
		
		if (touch.phase == TouchPhase.Ended)
			ResetSwipe();
	}
	
	private void UpdateMouseInput()
	{
		// Abort swipe if mouse has been let up
		if (Input.GetMouseButtonUp(1))
			ResetSwipe();
		
		// Ignore if mouse button isn't clicked
		if (!Input.GetMouseButton(1))
			return;
		
		Vector2 position = GetSwipePosition(Input.mousePosition);
		UpdateSwipe(position);
	}
	
	private void UpdateTimeout()
	{
		double elapsed = (Time.time - this.startTime);
		if (elapsed < this.SwipeTime)
			return;
		
		ResetSwipe();
	}
	
	private void UpdateSwipe(Vector3 position)
	{		
		// Ignore if swipe done
		if (swipeEnded)
			return;
		
		// The mouse path has no start event, so the first held frame anchors the swipe here.
		if (!swipeStarted)
		{
			StartSwipe(position);
			return;
		}
		
		// For example, moving from (1.0, 1.0) to (1.3, 1.1) inches: |0.3| beats |0.1|, so X is the
		// dominant axis, and 0.3 >= 0.1 fires Right. When both axes move equally, the Y branch is
		// used.
		float threshold = SwipeDistance;
		float deltaX = (position.x - startPosition.x);
		float deltaY = (position.y - startPosition.y);
		if (Math.Abs(deltaX) > Math.Abs(deltaY))
		{
			if (deltaX >= threshold)
				DispatchSwipeEvent(SwipeDirection.Right);
			else if (deltaX <= -threshold)
				DispatchSwipeEvent(SwipeDirection.Left);
		}
		else
		{
			if (deltaY >= threshold)
				DispatchSwipeEvent(SwipeDirection.Up);
			else if (deltaY <= -threshold)
				DispatchSwipeEvent(SwipeDirection.Down);
		}
	}
	
	private void StartSwipe(Vector3 position)
	{
		this.startTime = Time.time;
		this.startPosition = position;
		this.swipeStarted = true;
	}
	
	private void ResetSwipe()
	{
		swipeStarted = false;
		swipeEnded = false;
	}
	
	// Convert position from pixels to inches
	private Vector2 GetSwipePosition(Vector2 screenPosition)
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

	private void DispatchSwipeEvent(SwipeDirection direction)
	{
		if (OnSwipe == null)
			return;
		
		OnSwipe(direction);
		// Set only when a subscriber exists. It blocks further swipes in the same gesture until
		// ResetSwipe clears it.
		swipeEnded = true;
	}
}
