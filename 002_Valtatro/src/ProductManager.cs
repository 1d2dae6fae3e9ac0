using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Holds the Product children and runs purchases and restores through the store. A completed
/// purchase grants its coins, lives or unlock here, and each grant saves.
/// </summary>
public class ProductManager : Singleton<ProductManager>
{
	public string DoubleCoinsIabId;
	public string FusionPackIabId;

	public event System.Action ProductsChange;

	private List<Product> products;
	public IEnumerable<Product> Products { get { return products; } }

	public Product DoubleCoinsProduct { get; private set; }
	public Product FusionPackProduct { get; private set; }

	private void Awake()
	{
		products = new List<Product>(GetComponentsInChildren<Product>());
		foreach (Product p in products)
		{
			if (p.IabId == DoubleCoinsIabId)
				DoubleCoinsProduct = p;
			else if (p.IabId == FusionPackIabId)
				FusionPackProduct = p;
		}
		UpdateFromStore();
	}

	public Product GetProduct(string iapId, string iabId)
	{
		foreach (Product p in products)
		{
			if (p.IapId == iapId && p.IabId == iabId)
				return p;
		}
		return null;
	}

	/// <summary>
	/// The store is asked on the next frame, so the caller has subscribed to Complete before the
	/// answer comes.
	/// </summary>
	public IapResponder PurchaseProduct(Product product)
	{
		IapResponder responder = new IapResponder();
		StartCoroutine(Purchase(product, responder));
		return responder;
	}

	public IapResponder RestorePurchases()
	{
		IapResponder responder = new IapResponder();
		StartCoroutine(Restore(responder));
		return responder;
	}

	/// <summary>
	/// A product the store does not list is unavailable. The Google store is used, so products
	/// are known to it by IabId.
	/// </summary>
	private void UpdateFromStore()
	{
		foreach (Product p in products)
		{
			string price;
			p.Available = Store.Products.TryGetValue(p.IabId, out price);
			p.Price = price;
		}
		if (ProductsChange != null)
			ProductsChange();
	}

	private IEnumerator Purchase(Product product, IapResponder responder)
	{
		yield return null;
		Store.Purchase(product.IabId, delegate(StorePurchaseResult result, string error)
		{
			if (result == StorePurchaseResult.Purchased)
			{
				Grant(product);
				Account account = Singleton<AccountManager>.Instance.Account;
				if (!account.HasSpent)
				{
					account.SetSpent();
					FirstSpendEvent e = new FirstSpendEvent();
					e.Product = product.IabId;
					e.Coins = product.Coins;
					e.Lives = product.Lives;
					AnalyticsManager.Instance.LogEvent(e, false);
				}
			}
			else if (result == StorePurchaseResult.Cancelled)
			{
				IapCancelledEvent e = new IapCancelledEvent();
				e.Product = product.IabId;
				AnalyticsManager.Instance.LogEvent(e, false);
			}
			else
			{
				IapErrorEvent e = new IapErrorEvent();
				e.Error = error;
				AnalyticsManager.Instance.LogEvent(e, false);
			}
			responder.SignalComplete();
		});
	}

	/// <summary>
	/// Only one-time unlocks are restored; packs were used up when bought.
	/// </summary>
	private IEnumerator Restore(IapResponder responder)
	{
		yield return null;
		Store.Restore(delegate(List<string> owned)
		{
			foreach (Product p in products)
			{
				if (p.Coins == 0 && p.Lives == 0 && owned.Contains(p.IabId))
					Grant(p);
			}
			responder.SignalComplete();
		});
	}

	private void Grant(Product product)
	{
		Account account = Singleton<AccountManager>.Instance.Account;
		if (product.Coins > 0)
			account.AddCoins(product.Coins);
		if (product.Lives > 0)
			account.AddLives(product.Lives);
		if (product == FusionPackProduct)
			account.AddUnlimitedPlays();
		if (product == DoubleCoinsProduct)
			Singleton<PowerUpManager>.Instance.PlayerPowerUps.AddCoins2x();
	}
}
