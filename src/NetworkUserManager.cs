using System;
using System.Collections.Generic;
using BestHTTP;
using BestHTTP.Forms;
using UnityEngine;

public class NetworkUserManager : SingletonMonoBehaviour<NetworkUserManager>
{
	#region Constants
	private const string API_URI_LOGIN = "/v1/users/login";
	private const string API_URI_TOKEN = "/v1/users/token";
	private const string API_URI_CURRENT_USER = "/v1/users/me";
	private const string API_URI_NICKNAME = "/v1/users/nickname";
	private const string TOKEN_EXPIRED = "TOKEN_EXPIRED";

	private const string KEY_TOKEN_ACCESS = "network_user_token_access";
	private const string KEY_TOKEN_REFRESH = "network_user_token_refresh";
	private const string KEY_USER_ID = "network_user_id";
	private const string KEY_FACEBOOK_ID = "network_user_facebook_id";
	private const string KEY_GAMECENTER_ID = "network_user_gamecenter_id";
	private const string KEY_GOOGLE_ID = "network_user_google_id";
	#endregion

	#region Events
	public static event Action<bool> OnGetUserDataInfo;
	public static event Action OnUserLogout;
	public static Action<ErrorInfo> OnGetUnauthorizedError;
	#endregion

	#region Properties
	public static bool IsUserHaveAccount
	{
		get { return !string.IsNullOrEmpty(CustomPlayerPrefs.GetString(KEY_TOKEN_REFRESH)); }
	}

	public NetworkUser CurrentNetworkUser { get; private set; }

	public string CurrentUserNickname
	{
		get { return CurrentNetworkUser != null ? CurrentNetworkUser.Nickname : string.Empty; }
	}

	public string UserFacebookID { get { return CustomPlayerPrefs.GetString(KEY_FACEBOOK_ID); } }
	public string UserGamecenterID { get { return CustomPlayerPrefs.GetString(KEY_GAMECENTER_ID); } }
	public string UserGoogleID { get { return CustomPlayerPrefs.GetString(KEY_GOOGLE_ID); } }

	public bool IsChangeLoginFailed { get; set; }
	public bool IsLoginFromSettings { get; set; }
	public bool IsLoginFacebookFailed { get; set; }
	public bool IsLoginGamecenterFailed { get; set; }
	public bool IsLoginGoogleFailed { get; set; }

	private Dictionary<string, string> AuthHeaders
	{
		get { return new Dictionary<string, string> { { "Authorization", "Bearer " + CustomPlayerPrefs.GetString(KEY_TOKEN_ACCESS) } }; }
	}
	#endregion

	#region Login
	public void TryAutologinUserWithGamecenter(Action<bool> callback)
	{
		Social.localUser.Authenticate((result) => LogIn(result ? Social.localUser.id : null, callback));
	}

	public void TryLoginAuthorizedUser(Action<bool> callback)
	{
		if (IsUserHaveAccount)
		{
			RequestUserInfo(callback);
		}
		else if (callback != null)
		{
			callback(false);
		}
	}

	public void LogInGameCenter(Action<bool> callback)
	{
		Social.localUser.Authenticate((result) =>
		{
			IsLoginGamecenterFailed = !result;
			if (result)
			{
				LogIn(Social.localUser.id, callback);
			}
			else if (callback != null)
			{
				callback(false);
			}
		});
	}

	public void LogInWithGoogle(Action<bool> callback)
	{
		Action<bool> onSignIn = null;
		onSignIn = (result) =>
		{
			LLGoogleManager.OnSignIn -= onSignIn;
			IsLoginGoogleFailed = !result;
			if (result)
			{
				LogIn(null, callback);
				return;
			}
			GUIManager.ShowMessagePopup(MessagePopup.MessageType.SomethingWentWrong);
			if (callback != null)
			{
				callback(false);
			}
		};
		LLGoogleManager.OnSignIn += onSignIn;
		LLGoogleManager.InitializeSignIn();
		LLGoogleManager.SignIn();
	}

	public void LogInWithFacebook(Action<bool> callback)
	{
		CustomDebug.Log("NetworkUserManager: Facebook sign-in refused (no Facebook SDK)");
		IsLoginFacebookFailed = true;
		GUIManager.ShowMessagePopup(MessagePopup.MessageType.SomethingWentWrong);
		if (callback != null)
		{
			callback(false);
		}
	}

	public void LogOutCurrentUser()
	{
		CurrentNetworkUser = null;
		foreach (string key in new[] { KEY_TOKEN_ACCESS, KEY_TOKEN_REFRESH, KEY_USER_ID, KEY_FACEBOOK_ID, KEY_GAMECENTER_ID, KEY_GOOGLE_ID, "Is_Nickname_Selected" })
		{
			CustomPlayerPrefs.DeleteKey(key);
		}
		if (OnUserLogout != null)
		{
			OnUserLogout();
		}
	}
	#endregion

	#region User info
	public void GetCurrentUserInfo()
	{
		TryLoginAuthorizedUser(null);
	}

	public void ChangeNickName(string nickname, Action<bool> callback)
	{
		SendAuthorized(API_URI_NICKNAME, new Dictionary<string, string> { { "nickname", nickname } }, (response) =>
		{
			bool result = SetUser(response);
			if (!result)
			{
				GUIManager.ShowMessagePopup(MessagePopup.MessageType.SomethingWentWrong);
			}
			if (callback != null)
			{
				callback(result);
			}
		}, true);
	}
	#endregion

	#region Tokens
	public void GetAcessTokenWithRefreshToken(Action<HTTPResponse> callback)
	{
		var fields = new Dictionary<string, string> { { "tokenRefresh", CustomPlayerPrefs.GetString(KEY_TOKEN_REFRESH) } };
		LLNetworkManager.SendPOSTRequest(LLHTTPSettings.ServerURL() + API_URI_TOKEN, fields, null, HTTPFormUsage.RawJSon, callback, null);
	}

	public void SaveAuthInfo(string tokenAccess, string tokenRefresh, string userId)
	{
		CustomPlayerPrefs.SetString(KEY_TOKEN_ACCESS, tokenAccess);
		CustomPlayerPrefs.SetString(KEY_TOKEN_REFRESH, tokenRefresh);
		CustomPlayerPrefs.SetString(KEY_USER_ID, userId);
	}
	#endregion

	#region Private methods
	private void LogIn(string gameCenterId, Action<bool> callback)
	{
		var fields = new Dictionary<string, string> { { "deviceId", SystemInfo.deviceUniqueIdentifier }, { "gameCenterId", gameCenterId ?? string.Empty } };
		LLNetworkManager.SendPOSTRequest(LLHTTPSettings.ServerURL() + API_URI_LOGIN, fields, null, HTTPFormUsage.RawJSon, (response) =>
		{
			if (SaveTokens(response))
			{
				if (!string.IsNullOrEmpty(gameCenterId))
				{
					CustomPlayerPrefs.SetString(KEY_GAMECENTER_ID, gameCenterId);
				}
				RequestUserInfo(callback);
			}
			else
			{
				FinishUserInfo(false, callback);
			}
		}, null);
	}

	private void RequestUserInfo(Action<bool> callback)
	{
		SendAuthorized(API_URI_CURRENT_USER, null, (response) =>
		{
			MultiplayerGameManager manager = MultiplayerGameManager.Instance;
			if (!SetUser(response))
			{
				FinishUserInfo(false, callback);
			}
			else if (manager == null || manager.IsRecievedLeaguesValues)
			{
				FinishUserInfo(true, callback);
			}
			else
			{
				manager.GetLeaguesValues((result) => FinishUserInfo(result, callback));
			}
		}, true);
	}

	// the user come, the notification goes first: the main screen leads on from it and the caller's callback finds the way
	// taken; a failure is left to the caller (the main screen shows the Login popup)
	private void FinishUserInfo(bool result, Action<bool> callback)
	{
		if (result && OnGetUserDataInfo != null)
		{
			OnGetUserDataInfo(result);
		}
		if (callback != null)
		{
			callback(result);
		}
	}

	private bool SetUser(HTTPResponse response)
	{
		NetworkUser user = response != null && response.StatusCode == 200 ? NetworkUser.Create(JsonUtility.FromJson<NetworkUserData>(response.DataAsText).user) : null;
		if (user != null)
		{
			CurrentNetworkUser = user;
		}
		return user != null;
	}

	private bool SaveTokens(HTTPResponse response)
	{
		FacebookTokenInfo info = response != null && response.StatusCode == 200 ? JsonUtility.FromJson<FacebookTokenInfo>(response.DataAsText) : null;
		if (info == null || string.IsNullOrEmpty(info.tokenRefresh))
		{
			return false;
		}
		SaveAuthInfo(info.tokenAccess, info.tokenRefresh, info.userId);
		return true;
	}

	// sends with the saved access token; an expired one is renewed with the refresh token (once), other 401 errors go to OnGetUnauthorizedError
	private void SendAuthorized(string uri, Dictionary<string, string> fields, Action<HTTPResponse> callback, bool renew)
	{
		Action<HTTPResponse> onResponse = (response) =>
		{
			ErrorInfo error = response != null && response.StatusCode == 401 ? JsonUtility.FromJson<ErrorInfo>(response.DataAsText) : null;
			if (error != null && error.code == TOKEN_EXPIRED && renew)
			{
				GetAcessTokenWithRefreshToken((refresh) =>
				{
					if (SaveTokens(refresh))
					{
						SendAuthorized(uri, fields, callback, false);
					}
					else
					{
						callback(response);
					}
				});
				return;
			}
			if (error != null && error.code != TOKEN_EXPIRED && OnGetUnauthorizedError != null)
			{
				OnGetUnauthorizedError(error);
			}
			callback(response);
		};
		if (fields == null)
		{
			LLNetworkManager.SendGETRequest(LLHTTPSettings.ServerURL() + uri, AuthHeaders, onResponse);
		}
		else
		{
			LLNetworkManager.SendPOSTRequest(LLHTTPSettings.ServerURL() + uri, fields, null, HTTPFormUsage.RawJSon, onResponse, AuthHeaders);
		}
	}
	#endregion
}
