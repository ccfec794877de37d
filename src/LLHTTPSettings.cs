using System;

public static class LLHTTPSettings
{
	#region Constants
	private const string SERVER_URL_VARIABLE = "HAPPYRACING_SERVER";
	private const string DEFAULT_SERVER_URL = "http://127.0.0.1:8080";
	#endregion

	#region Public methods
	public static string ServerURL()
	{
		string url = Environment.GetEnvironmentVariable(SERVER_URL_VARIABLE);
		return string.IsNullOrEmpty(url) ? DEFAULT_SERVER_URL : url.TrimEnd('/');
	}
	#endregion
}
