// Stands in for the app-store billing plugin. Payments count as supported and product data is
// answered for any id asked, but nobody pays: a purchase stays pending in purchasingProduct until
// a test reports it paid (TestCompletePurchase) or failed (TestFailPurchase), or Timeout gives up.
using System;
using System.Collections.Generic;
using UnityEngine;

public class RemotePurchase
{
	public class ProductData
	{
		public string Identifier;
		public string Title;
		public string Price;
		public string CurrencySymbol;
	}

	#region Singleton
	private static RemotePurchase _instance;

	public static RemotePurchase Instance
	{
		get
		{
			if(_instance == null)
			{
				_instance = new RemotePurchase();
			}
			return _instance;
		}
	}
	#endregion

	#region Events
	public Action<string, int> EventPurchaseSucessfull;
	public Action<string> EventPurchaseFail;
	public Action<List<ProductData>> EventProductDataReceived;
	public Action<string> EventProductDataFail;
	public Action<bool> EventCanMakePaiments;
	#endregion

	#region State
	// Product id of the purchase waiting for payment; null when none is pending.
	public object purchasingProduct;
	// Every product id whose data was asked for, and every purchase requested, in order.
	public readonly List<string> RequestedProducts = new List<string>();
	public readonly List<string> PurchaseRequests = new List<string>();
	#endregion

	#region Store calls
	public void CanMakePaiments()
	{
		if(EventCanMakePaiments != null)
		{
			EventCanMakePaiments(true);
		}
	}

	// The stand-in store has no price list: it knows every id, with empty price and symbol.
	public void RequestProductData(string productId)
	{
		RequestedProducts.Add(productId);
		ProductData data = new ProductData();
		data.Identifier = productId;
		data.Title = productId;
		data.Price = string.Empty;
		data.CurrencySymbol = string.Empty;
		if(EventProductDataReceived != null)
		{
			EventProductDataReceived(new List<ProductData> { data });
		}
	}

	public void PurchaseProduct(string productId, int quantity)
	{
		Debug.Log("[RemotePurchase] purchase pending, unpaid: " + productId + " x" + quantity);
		PurchaseRequests.Add(productId);
		purchasingProduct = productId;
	}

	public void EndTransactions()
	{
		purchasingProduct = null;
	}

	public void Timeout()
	{
		ReportFailure("purchase.timeout");
	}
	#endregion

	#region Test calls (only tests call these; nothing in the game or the example does)
	// Reports a purchase of productId as paid: clears the pending request and raises the success event.
	public static void TestCompletePurchase(string productId)
	{
		RemotePurchase store = Instance;
		store.purchasingProduct = null;
		if(store.EventPurchaseSucessfull != null)
		{
			store.EventPurchaseSucessfull(productId, 1);
		}
	}

	// Reports the pending purchase as failed with the store's error code, e.g. "purchase.cancelled",
	// "purchase.nonetwork", "paiment.supported.no"; any other text is a general failure.
	public static void TestFailPurchase(string error)
	{
		Instance.ReportFailure(error);
	}
	#endregion

	private void ReportFailure(string error)
	{
		purchasingProduct = null;
		if(EventPurchaseFail != null)
		{
			EventPurchaseFail(error);
		}
	}
}
