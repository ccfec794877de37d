// Stand-in for the company's AdMob plug-in (LLAdmobManager and its banner enums): no banner ever loads; ShowBanner reports the failure through OnBannerLoad.
using System;
using UnityEngine;

public enum InitializeBannerType { Default }

public enum BannerSize { kGADAdSizeBannerType, kGADAdSizeSmartBannerLandscapeType }

public enum BannerPosition { Bottom }

public static class LLAdmobManager
{
	public static event Action<bool> OnBannerLoad;

	public static void Initialize(InitializeBannerType type)
	{
		Debug.Log("LLAdmobManager.Initialize(" + type + ")");
	}

	public static void ShowBanner()
	{
		Debug.Log("LLAdmobManager.ShowBanner: no ad available");
		if (OnBannerLoad != null)
		{
			OnBannerLoad(false);
		}
	}

	public static void HideBanner()
	{
		Debug.Log("LLAdmobManager.HideBanner");
	}

	public static void Resize(BannerSize size, BannerPosition position)
	{
		Debug.Log("LLAdmobManager.Resize(" + size + ", " + position + ")");
	}
}
