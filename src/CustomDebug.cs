using UnityEngine;

public static class CustomDebug
{
	public static void Log(object message)
	{
		Debug.Log(message);
	}

	public static void LogWarning(object message)
	{
		Debug.LogWarning(message);
	}

	public static void LogError(object message, Object context = null)
	{
		Debug.LogError(message, context);
	}
}
