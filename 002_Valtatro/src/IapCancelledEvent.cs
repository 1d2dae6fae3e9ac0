using UnityEngine;
using System.Collections.Generic;

// Player has cancelled purchase
public class IapCancelledEvent : CustomEvent
{
	public string Product;

	public string Name
	{
        get
        { return  "iap_cancelled"; }
	}

	/// <summary>
	/// One product entry, rebuilt on each read.
	/// </summary>
	public Dictionary<string, string> Parameters
	{ 
		get 
		{
			Dictionary<string, string> parameters = new Dictionary<string, string>();
			parameters.Add("product", this.Product);
 			return parameters;
		}
	}
	
	/// <summary>
	/// Marked as a checkpoint, unlike the gameplay events here.
	/// </summary>
	public bool IsCheckpoint
	{ get { return true; } }	
}
