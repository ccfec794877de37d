using UnityEngine;

// Signing in again (PopupType.Login, when the saved account can't sign in): Game Center, Google, Facebook or the account
// the server gives the device. A success hands on through NetworkUserManager.OnGetUserDataInfo to the caller's path;
// a failure closes the popup with a message, after which the main screen opens it again.
public class LoginPopup : GUIPopup
{
	#region Variables
	[SerializeField] private tk2dUIItem buttonGameCenterLogin;
	[SerializeField] private tk2dUIItem buttonGooglePlusLogin;
	[SerializeField] private tk2dUIItem buttonFaceBookLogin;
	[SerializeField] private tk2dUIItem buttonDeviceLogin;
	#endregion

	#region Mono
	protected override void OnEnable()
	{
		buttonGameCenterLogin.OnClick += ButtonGameCenterLogin_OnClick;
		buttonGooglePlusLogin.OnClick += ButtonGooglePlusLogin_OnClick;
		buttonFaceBookLogin.OnClick += ButtonFaceBookLogin_OnClick;
		buttonDeviceLogin.OnClick += ButtonDeviceLogin_OnClick;

		base.OnEnable();
	}

	protected override void OnDisable()
	{
		buttonGameCenterLogin.OnClick -= ButtonGameCenterLogin_OnClick;
		buttonGooglePlusLogin.OnClick -= ButtonGooglePlusLogin_OnClick;
		buttonFaceBookLogin.OnClick -= ButtonFaceBookLogin_OnClick;
		buttonDeviceLogin.OnClick -= ButtonDeviceLogin_OnClick;

		base.OnDisable();
	}
	#endregion

	#region Events
	private void ButtonGameCenterLogin_OnClick()
	{
		SingletonMonoBehaviour<AudioManager>.Instance.PlaySingleAudioWithKey("ButtonPress2");
		GUIManager.InputDisable(this);
		NetworkUserManager.Instance.LogInGameCenter((result) =>
		{
			if (!result)
			{
				GUIManager.ShowMessagePopup(MessagePopup.MessageType.LoginGamecenterError);
			}
			NetworkUserManager_OnLogIn(result);
		});
	}

	private void ButtonGooglePlusLogin_OnClick()
	{
		SingletonMonoBehaviour<AudioManager>.Instance.PlaySingleAudioWithKey("ButtonPress2");
		GUIManager.InputDisable(this);
		NetworkUserManager.Instance.LogInWithGoogle(NetworkUserManager_OnLogIn);
	}

	private void ButtonFaceBookLogin_OnClick()
	{
		SingletonMonoBehaviour<AudioManager>.Instance.PlaySingleAudioWithKey("ButtonPress2");
		GUIManager.InputDisable(this);
		NetworkUserManager.Instance.LogInWithFacebook(NetworkUserManager_OnLogIn);
	}

	// without a Game Center account the server gives the device its own
	private void ButtonDeviceLogin_OnClick()
	{
		SingletonMonoBehaviour<AudioManager>.Instance.PlaySingleAudioWithKey("ButtonPress2");
		GUIManager.InputDisable(this);
		NetworkUserManager.Instance.TryAutologinUserWithGamecenter(NetworkUserManager_OnLogIn);
	}

	private void NetworkUserManager_OnLogIn(bool result)
	{
		GUIManager.InputEnable(this);
		Hide();
	}
	#endregion
}
