// Stand-in for the company's Tapdaq cross-promotion plug-in (LLTapdaqManager): no interstitial is ever available.
using UnityEngine;

public static class LLTapdaqManager
{
	public static bool IsInterstitialAvailable { get { return false; } }

	public static void Initialize()
	{
		Debug.Log("LLTapdaqManager.Initialize");
	}

	public static void ShowInterstitial()
	{
		Debug.Log("LLTapdaqManager.ShowInterstitial: no ad available");
	}
}
