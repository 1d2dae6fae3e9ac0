/*
 * Loads the named scene additively on Awake, then in Start removes the objects named Themes, Cops
 * and TestLight at once.
 */
using UnityEngine;

public class TestScene : MonoBehaviour 
{
	public string SceneName;

	void Awake()
	{
		Application.LoadLevelAdditive(SceneName);
	}

	// Use this for initialization
	void Start () 
	{	
		GameObject themes = GameObject.Find ("Themes");
		DestroyImmediate (themes);
		GameObject cops = GameObject.Find ("Cops");
		DestroyImmediate (cops);
		GameObject testLight = GameObject.Find ("TestLight");
		DestroyImmediate (testLight);
	}
	

}
