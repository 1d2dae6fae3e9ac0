// Stand-in for NGUI 2.x dragging (UIDraggablePanel, UIDraggableCamera, UIDragCamera); the library is
// not available here. Nobody drags here: the state is what the game and whoever drives input set.
using UnityEngine;

// A scrollable panel (the target of SpringPanel.Begin).
public class UIDraggablePanel : MonoBehaviour
{
}

// Forwards drags on its object to a UIDraggableCamera (switched on and off by the game).
public class UIDragCamera : MonoBehaviour
{
}

// A camera dragged across a list; its momentum keeps it gliding and fades away.
public class UIDraggableCamera : MonoBehaviour
{
	// Which axes move (1) and which stay (0).
	public Vector2 scale = Vector2.one;
	// Glide speed in world units per second; halves about every 0.1 s of unscaled time.
	public Vector2 currentMomentum;
	// True while a finger or the mouse holds the camera.
	public bool IsPressed;

	private float lastRealTime = -1f;

	// The camera never springs back into bounds here (there are no bounds), so there is nothing to stop.
	public void DisableSpringMovement()
	{
	}

	void Update()
	{
		float now = Time.realtimeSinceStartup;
		float delta = lastRealTime < 0 ? 0f : now - lastRealTime;
		lastRealTime = now;
		if (IsPressed || currentMomentum.magnitude < 0.0001f)
		{
			return;
		}
		transform.position += new Vector3(currentMomentum.x * scale.x, currentMomentum.y * scale.y, 0) * delta;
		currentMomentum = currentMomentum * (float)System.Math.Pow(0.5, delta / 0.1);
	}
}
