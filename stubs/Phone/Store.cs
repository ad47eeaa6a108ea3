// Stand-in for the phone plug-in's store (AndroidInAppPurchaseManager, BillingResult,
// GooglePurchaseTemplate, GoogleProductTemplate, AndroidInventory). It answers on the next frame and
// unpaid: a purchase fails and nothing is owned, unless a test's own RecordPurchase call says that
// the player paid.
using System;
using System.Collections.Generic;
using UnityEngine;

public class GooglePurchaseTemplate
{
	public string SKU;
}

public class GoogleProductTemplate
{
	public string SKU;
	public string LocalizedPrice = "";
}

public class BillingResult
{
	public readonly bool isSuccess;
	public readonly GooglePurchaseTemplate purchase;

	internal BillingResult(bool success, GooglePurchaseTemplate purchase)
	{
		isSuccess = success;
		this.purchase = purchase;
	}
}

public class AndroidInventory
{
	internal readonly Dictionary<string, GoogleProductTemplate> m_products = new Dictionary<string, GoogleProductTemplate>();
	internal readonly HashSet<string> m_purchased = new HashSet<string>();

	public bool IsProductPurchased(string SKU) { return m_purchased.Contains(SKU); }

	/// <summary>The product added under that SKU, or null.</summary>
	public GoogleProductTemplate GetProductDetails(string SKU)
	{
		GoogleProductTemplate product;
		return m_products.TryGetValue(SKU, out product) ? product : null;
	}
}

public class AndroidInAppPurchaseManager : SA_Singleton<AndroidInAppPurchaseManager>
{
	public static event Action<BillingResult> ActionBillingSetupFinished;
	public static event Action<BillingResult> ActionRetrieveProducsFinished;
	public static event Action<BillingResult> ActionProductPurchased;

	static AndroidInAppPurchaseManager()
	{
		Engine.Resetting += () => { ActionBillingSetupFinished = null; ActionRetrieveProducsFinished = null; ActionProductPurchased = null; };
	}

	readonly AndroidInventory m_inventory = new AndroidInventory();

	public AndroidInventory Inventory { get { return m_inventory; } }

	/// <summary>Host: the SKUs the game added.</summary>
	public IEnumerable<string> Products { get { return m_inventory.m_products.Keys; } }

	public void AddProduct(string SKU)
	{
		if (!m_inventory.m_products.ContainsKey(SKU))
			m_inventory.m_products[SKU] = new GoogleProductTemplate { SKU = SKU };
	}

	/// <summary>Host: the price the store shows for a product.</summary>
	public void SetPrice(string SKU, string price) { m_inventory.GetProductDetails(SKU).LocalizedPrice = price; }

	public void LoadStore() { Answer(() => ActionBillingSetupFinished, true, null); }

	public void RetrieveProducDetails() { Answer(() => ActionRetrieveProducsFinished, true, null); }

	/// <summary>The player does not pay here: the purchase fails.</summary>
	public void Purchase(string SKU) { Answer(() => ActionProductPurchased, false, SKU); }

	/// <summary>Host, for a test only: the player paid for the product; it is owned, and the store
	/// reports the purchase on the next frame.</summary>
	public void RecordPurchase(string SKU)
	{
		m_inventory.m_purchased.Add(SKU);
		Answer(() => ActionProductPurchased, true, SKU);
	}

	static void Answer(Func<Action<BillingResult>> handlers, bool success, string SKU)
	{
		BillingResult result = new BillingResult(success, SKU == null ? null : new GooglePurchaseTemplate { SKU = SKU });
		Engine.Later(() =>
		{
			Action<BillingResult> handler = handlers();
			if (handler != null)
				handler(result);
		});
	}
}
