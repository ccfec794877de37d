// Stand-in for the company's AppLovin plug-in (LLAppLovinManager): no ad is ever available; show calls report the failure through the show events.
using System;
using UnityEngine;

public static class LLAppLovinManager
{
	public static event Action<bool> OnAppLovinVideoShow;
	public static event Action OnAppLovinVideoFinish;
	public static event Action<bool> OnAppLovinInterstitialShow;
	public static event Action OnAppLovinInterstitialClicked;
	public static event Action OnAppLovinInterstitialFinish;

	public static bool IsVideoAvailable { get { return false; } }
	public static bool IsInterstitialAvailable { get { return false; } }

	public static void Initialize()
	{
		Debug.Log("LLAppLovinManager.Initialize");
	}

	public static void ShowVideo()
	{
		Debug.Log("LLAppLovinManager.ShowVideo: no ad available");
		if (OnAppLovinVideoShow != null)
		{
			OnAppLovinVideoShow(false);
		}
	}

	public static void ShowInterstitial()
	{
		Debug.Log("LLAppLovinManager.ShowInterstitial: no ad available");
		if (OnAppLovinInterstitialShow != null)
		{
			OnAppLovinInterstitialShow(false);
		}
	}
}
