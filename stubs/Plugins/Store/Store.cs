// Stand-in for the store's billing service (Google Play In-App Billing behind the game's store plugin); nothing can be paid here.
using System;
using System.Collections.Generic;

public enum StorePurchaseResult { Purchased, Cancelled, Failed }

/// <summary>
/// Answers unpaid: a purchase is cancelled and a restore finds nothing owned. Only a test's own
/// call to Pay makes the next purchase of that product complete.
/// </summary>
public static class Store
{
	// The service's product list: product id and display price.
	public static readonly Dictionary<string, string> Products = new Dictionary<string, string>
	{
		{ "coins_pack_1", "$0.99" },
		{ "coins_pack_2", "$2.99" },
		{ "coins_pack_3", "$4.99" },
		{ "lives_pack_1", "$0.99" },
		{ "lives_pack_2", "$2.99" },
		{ "double_coins", "$1.99" },
		{ "fusion_pack", "$2.99" },
	};

	static readonly List<string> paid = new List<string>();
	static readonly List<string> owned = new List<string>();

	public static void Purchase(string productId, Action<StorePurchaseResult, string> callback)
	{
		if (!Products.ContainsKey(productId))
		{
			callback(StorePurchaseResult.Failed, "Item unavailable: " + productId);
			return;
		}
		if (!paid.Remove(productId))
		{
			callback(StorePurchaseResult.Cancelled, null);
			return;
		}
		owned.Add(productId);
		callback(StorePurchaseResult.Purchased, null);
	}

	/// <summary>Answers the ids of the products bought (completed purchases).</summary>
	public static void Restore(Action<List<string>> callback)
	{
		callback(new List<string>(owned));
	}

	/// <summary>Test only: the next purchase of productId is paid.</summary>
	public static void Pay(string productId)
	{
		paid.Add(productId);
	}

	/// <summary>Test only: forgets payments and owned products.</summary>
	public static void Reset()
	{
		paid.Clear();
		owned.Clear();
	}
}
