// Stand-in for the company's Google sign-in plug-in (LLGoogleManager): sign-in is refused; OnSignIn reports false.
using System;
using UnityEngine;

public static class LLGoogleManager
{
	public static event Action<bool> OnSignIn;

	public static void InitializeSignIn()
	{
		Debug.Log("LLGoogleManager.InitializeSignIn");
	}

	public static void AdvancedBasicProfile()
	{
		Debug.Log("LLGoogleManager.AdvancedBasicProfile");
	}

	public static void SignIn()
	{
		Debug.Log("LLGoogleManager.SignIn: refused");
		if (OnSignIn != null)
		{
			OnSignIn(false);
		}
	}

	public static void SignOut()
	{
		Debug.Log("LLGoogleManager.SignOut");
	}

	public static void Disconnect()
	{
		Debug.Log("LLGoogleManager.Disconnect");
	}

	public static void GetUserContacts()
	{
		Debug.Log("LLGoogleManager.GetUserContacts: not signed in");
	}
}
