/// <summary>
/// Singleton.
/// Base class for Singleton MonoBehaviours
/// </summary>
using UnityEngine;

public class Singleton<T> : MonoBehaviour where T : MonoBehaviour
{		
	protected static T instance;
	
	/// <summary>
	/// Finds the scene's object of type T on first use and caches it statically. If none exists, it
	/// logs an error and returns null.
	/// </summary>
	public static T Instance
	{
		get
		{
			if (instance == null)
			{
				instance = (T)FindObjectOfType(typeof(T));
				if (instance == null)
				{
					Debug.LogError ("An instance of " + typeof(T) + 
					                " is needed in the scene, but there is none.");
				}
			}
			
			return instance;
		}
	}

	/// <summary>
	/// Searches the scene on every call and does not fill the cache.
	/// </summary>
	public static bool HasInstance
	{
		get
		{
			return (FindObjectOfType(typeof(T)) != null);
		}
	}
}
