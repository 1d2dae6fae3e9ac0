using UnityEngine;

/// Attaching this script to a game object will cycle through an array of textures
/// swapping the material's texture to create a "gif" animation. 
public class MaterialAnimation : MonoBehaviour 
{
	public Texture[] Textures;
	public float[] Times;	
	
	private int index;
	private float nextFrameTime;
	
	public void Start()
	{
		// Start already advances the index, so the first texture shown is Textures[1], or
		// Textures[0] when there is only one.
		UpdateFrame();
	}
	
	public void Update()
	{
		if(Time.time >= nextFrameTime)
		{
			UpdateFrame();
		}
	}
	
	private void UpdateFrame()
	{
		int length = Textures.Length;
		// Times must be at least as long as Textures, since Times[i] is how long frame i stays. An
		// empty Textures array throws here.
		index = (index + 1) % length;
		renderer.sharedMaterial.mainTexture = Textures[index];
		nextFrameTime = Time.time + Times[index];
	}
}
