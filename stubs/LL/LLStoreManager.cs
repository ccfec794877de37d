// Stand-in for the company's billing plug-in (LLStoreManager): requested products are reported valid (no price known), but nothing is ever paid:
// every purchase and restore fails. Only a test may set TestPaid to make them succeed; the start never sets it.
using System;
using System.Collections.Generic;
using UnityEngine;

public static class LLStoreManager
{
	public static event Action<string, bool> OnReceiveProduct;
	public static event Action<string, string, bool, bool> OnPurchaseSuccessful;
	public static event Action<string, string> OnPurchaseFailed;
	public static event Action<bool> OnRestoreComplete;

	public static bool TestPaid;

	static readonly HashSet<string> products = new HashSet<string>();

	public static void Initialize()
	{
		Debug.Log("LLStoreManager.Initialize");
	}

	public static void SetConsumableProducts(string[] productIDs)
	{
		Debug.Log("LLStoreManager.SetConsumableProducts(" + string.Join(", ", productIDs) + ")");
	}

	public static void RequestProducts(string[] productIDs)
	{
		Debug.Log("LLStoreManager.RequestProducts(" + string.Join(", ", productIDs) + ")");
		foreach (string id in productIDs)
		{
			products.Add(id);
			if (OnReceiveProduct != null)
			{
				OnReceiveProduct(id, true);
			}
		}
	}

	public static bool IsAvailableProduct(string productID)
	{
		return productID != null && products.Contains(productID);
	}

	public static string LocalizedPriceProduct(string productID)
	{
		return string.Empty;
	}

	public static void PurchaseProduct(string productID, string rewardID)
	{
		Debug.Log("LLStoreManager.PurchaseProduct(" + productID + "): " + (TestPaid ? "paid (test)" : "not paid"));
		if (TestPaid)
		{
			if (OnPurchaseSuccessful != null)
			{
				OnPurchaseSuccessful(productID, rewardID, false, false);
			}
		}
		else if (OnPurchaseFailed != null)
		{
			OnPurchaseFailed(productID, rewardID);
		}
	}

	public static void RestorePurchases()
	{
		Debug.Log("LLStoreManager.RestorePurchases: " + (TestPaid ? "restored (test)" : "nothing paid"));
		if (OnRestoreComplete != null)
		{
			OnRestoreComplete(TestPaid);
		}
	}
}
