// Stand-in for the Prime31 in-app billing plugin: the store answers unpaid. Products are listed
// by id with an empty price and currency, every purchase fails with "billing unavailable", and
// nothing is owned, except what a test marks bought with markBoughtForTest.
using System;
using System.Collections.Generic;

public static class IAP
{
	static readonly List<GooglePurchase> s_bought = new List<GooglePurchase>();

	public static List<GooglePurchase> androidPurchasedItems
	{
		get { return new List<GooglePurchase>(s_bought); }
	}

	public static void init(string androidPublicKey)
	{
	}

	public static void requestProductData(string[] iosProductIdentifiers, string[] androidSkus, Action<List<IAPProduct>> completionHandler)
	{
		List<IAPProduct> products = new List<IAPProduct>();
		foreach (string id in androidSkus)
		{
			IAPProduct product = new IAPProduct();
			product.productId = id;
			product.title = id;
			product.price = string.Empty;
			product.currencyCode = string.Empty;
			products.Add(product);
		}
		completionHandler(products);
	}

	public static void purchaseNonconsumableProduct(string productId, Action<bool, string> completionHandler)
	{
		if (isBought(productId))
		{
			completionHandler(true, null);
		}
		else
		{
			completionHandler(false, "billing unavailable");
		}
	}

	// Hands the last restored product to the handler; none without a test's mark.
	public static void restoreCompletedTransactions(Action<string> completionHandler)
	{
		foreach (GooglePurchase purchase in s_bought)
		{
			completionHandler(purchase.productId);
		}
	}

	// For tests only: the one way a product becomes owned.
	public static void markBoughtForTest(string productId)
	{
		if (!isBought(productId))
		{
			GooglePurchase purchase = new GooglePurchase();
			purchase.productId = productId;
			s_bought.Add(purchase);
		}
	}

	static bool isBought(string productId)
	{
		return s_bought.Exists(p => p.productId == productId);
	}
}

public class IAPProduct
{
	public string productId;
	public string title;
	public string price;
	public string currencyCode;
}

public class GooglePurchase
{
	public string productId;
}
