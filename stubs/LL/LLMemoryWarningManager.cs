// Stand-in for the company's memory warning plug-in (LLMemoryWarningManager): keeps the registered actions; SendMemoryWarning (for tests) raises them.
using System;
using UnityEngine;

public static class LLMemoryWarningManager
{
	static Action callbacks;

	public static void RegisterMemoryWarning(Action callback)
	{
		callbacks += callback;
	}

	public static void SendMemoryWarning()
	{
		Debug.Log("LLMemoryWarningManager: memory warning");
		if (callbacks != null)
		{
			callbacks();
		}
	}
}
