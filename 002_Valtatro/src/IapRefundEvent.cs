using UnityEngine;
using System.Collections.Generic;

// Player has refunded purchase
public class IapRefundEvent : CustomEvent
{
	public string Product;

	public string Name
	{
        get
        { return  "iap_refund"; }
	}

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
	/// Marked as a checkpoint, like the other purchase events.
	/// </summary>
	public bool IsCheckpoint
	{ get { return true; } }
}
