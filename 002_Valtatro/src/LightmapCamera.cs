using UnityEngine;

/// <summary>
/// One-shot camera that renders once into a lightmap target, then deactivates itself.
/// </summary>
public class LightmapCamera : MonoBehaviour
{		
	private bool renderComplete;
	private float offset;
	private Camera cameraComponent;
	
	// Use this for initialization
	private void Start ()
	{
	}
	
	// Update is called once per frame
	private void Update ()
	{
		if (renderComplete) {
			// Deactivating happens in the Update after the render, not inside OnPostRender.
			gameObject.SetActive(false);
			renderComplete = false;
		}
	}
	
	// Callback when rendering is complete
	private void OnPostRender()
	{
		renderComplete = true;
	}
	
	// Initializes with a Lightmap object
	public void Initialize(Lightmap lightmap)
	{
		cameraComponent = GetComponent<Camera>();
		cameraComponent.targetTexture = lightmap.Target;
		offset = lightmap.Offset;
	}
	
	// Sets the layout for the camera
	public void SetLayout(LayoutData layoutData)
	{
		// An orthographic size is half the view height, so the full layout Length fits. Initialize
		// must run before this, because it sets cameraComponent.
		float size = layoutData.Length * 0.5f;
		
		cameraComponent.orthographicSize = size;
		transform.localPosition = new Vector3(offset, size, 0);
		cameraComponent.aspect = layoutData.Aspect;
	}
}
