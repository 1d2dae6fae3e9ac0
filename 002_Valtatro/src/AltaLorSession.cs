/*
 * Keeps the login flag and the current user on one object that survives scene loads. Init reuses
 * an existing instance, found in the static field or by a scene search, and otherwise creates one.
 */
using UnityEngine;

public class AltaLorSession : Singleton<AltaLorSession> 
{
	public bool LoggedIn = false;
	public UserJson User;

	//Awake is called only once and before any of the Start functions
	void Awake () 
	{
		DontDestroyOnLoad(transform.gameObject);
	}

	public static void Init()
	{
		if(!InstanceExists())
		{
			Create();
		}
	}

	private static bool InstanceExists()
	{
		if (instance != null) return true;
		instance = (AltaLorSession) FindObjectOfType(typeof(AltaLorSession));
		return (instance != null);
	}
	
	private static void Create()
	{
		var go = new GameObject("AltaLorSession");
		go.AddComponent(typeof (AltaLorSession).ToString());
	}

}
