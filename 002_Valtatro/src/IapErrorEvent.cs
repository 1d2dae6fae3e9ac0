using UnityEngine;
using System.Collections.Generic;

// IAP error reported by store
public class IapErrorEvent : CustomEvent
{
	public string Error;

	public string Name
	{
        get
        { return  "iap_error"; }
	}

	public Dictionary<string, string> Parameters
	{ 
		get 
		{
			// One error entry, rebuilt on each read.
			Dictionary<string, string> parameters = new Dictionary<string, string>();
            parameters.Add("error", Error);
 			return parameters;
		}
	}
	
	public bool IsCheckpoint
	{ get { return true; } }	
}
