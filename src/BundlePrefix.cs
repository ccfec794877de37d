// Store product and leaderboard ids are the bundle id followed by the item id.
public static class BundlePrefix
{
	public static string PrefixInAppPurchaseID()
	{
		return "com." + TargetSettings.TargetApplicationName().ToLower() + ".";
	}

	public static string PrefixLeaderboardID()
	{
		return PrefixInAppPurchaseID();
	}
}
