// Stand-in for the company's Google Play Games plug-in (LLSocialGPGS): activation is only logged; Social sign-in itself refuses (UnityEngine.Social).
using UnityEngine;

public static class LLSocialGPGS
{
	public static void Activate()
	{
		Debug.Log("LLSocialGPGS.Activate");
	}
}
