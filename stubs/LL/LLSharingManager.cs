// Stand-in for the company's sharing plug-in (LLSharingManager): the service URL is only logged.
using UnityEngine;

public static class LLSharingManager
{
	public static void OpenService(string url)
	{
		Debug.Log("LLSharingManager.OpenService(" + url + ")");
	}
}
