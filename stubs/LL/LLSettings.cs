// Stand-in for the company's plug-in settings (LLSupersonicSettings, LLTapjoySettings, LLTenjinSettings, LLGoogleSettings): no real keys, empty values, debug options off.
public static class LLSupersonicSettings
{
	public static string AppKey() { return string.Empty; }
	public static bool ValidateIntegration() { return false; }
}

public static class LLTapjoySettings
{
	public static string AppKey() { return string.Empty; }
	public static bool EnableDebug() { return false; }
}

public static class LLTenjinSettings
{
	public static string ApiKey() { return string.Empty; }
}

public static class LLGoogleSettings
{
	public static string AppID() { return string.Empty; }
}
