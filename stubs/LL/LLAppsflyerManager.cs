// Stand-in for the company's AppsFlyer attribution plug-in (LLAppsflyerManager): events are only logged.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public static class LLAppsflyerManager
{
	public static void LogEvent(string eventName, string value)
	{
		Debug.Log("LLAppsflyerManager.LogEvent(" + eventName + ", " + value + ")");
	}

	public static void LogRichEvent(string eventName, Dictionary<string, string> values)
	{
		Debug.Log("LLAppsflyerManager.LogRichEvent(" + eventName + ", {" + (values == null ? "" : string.Join(", ", values.Select(p => p.Key + "=" + p.Value))) + "})");
	}
}
