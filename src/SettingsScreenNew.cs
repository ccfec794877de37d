/*
 * Drives a settings screen with music and sound switches, purchase and progress restore, a
 * control-type choice, and social-network login plus nickname editing for an online account. Show
 * builds the screen state from AudioManager and NetworkUserManager. Switch clicks disable screen
 * input and start a Spine tumbler animation, and the animation's named events later re-enable
 * input and show the matching On or Off label. Login buttons link a network to an existing user,
 * log in a stored account, or start a fresh network login, and NetworkUserManager events refresh
 * the layout afterwards. A failed nickname change sets a flag that is cleared, with the nickname
 * restored, when the next message popup closes.
 */
using System;
using UnityEngine;
using Spine.Unity;
using Spine;

public class SettingsScreenNew : GUIScreen
{
	/// <summary>
	/// Static callback raised at the start of every Hide, before input is re-enabled and before the
	/// base hide runs.
	/// </summary>
	public static Action OnSettingsHide;

	#region main_settings

	[SerializeField]
	[Header("Buttons")]
	private tk2dUIItem buttonMusic;

	[SerializeField]
	private tk2dUIItem buttonSound;

	[SerializeField]
	private tk2dUIItem buttonRestorePurchaces;

	[SerializeField]
	private tk2dUIItem buttonRestoreProgress;

	[SerializeField]
	private tk2dUIItem buttonControlType;

	[SerializeField]
	private tk2dUIItem buttonBack;

	[SerializeField]
	private tk2dUIItem buttonFaceBookLogin;

	[SerializeField]
	private tk2dUIItem buttonGameCenterLogin;

	[SerializeField]
	private tk2dUIItem buttonGooglePlusLogin;

	[SerializeField]
	private tk2dUIItem buttonLogOut;

	#endregion main_settings

	#region multiplayer_login

	[SerializeField]
	[Header("MultiplayerElements")]
	private GUIControl controlSideMenu;


	[SerializeField]
	private GameObject editNicknameIcon;

	[SerializeField]
	private UITextInput textInput;

	[SerializeField]
	private GameObject notloginLayouter;

	[SerializeField]
	private GameObject loginLayouter;

	#endregion multiplayer_login


	[SerializeField]
	[Header("Labels")]
	private tk2dTextMesh labelMusicOn;

	[SerializeField]
	private tk2dTextMesh labelMusicOff;

	[SerializeField]
	private tk2dTextMesh labelSoundsOn;

	[SerializeField]
	private tk2dTextMesh labelSoundsOff;

	[SerializeField]
	private tk2dSprite spriteStatusIconFacebook;

	[SerializeField]
	private tk2dSprite spriteStatusIconGamecenter;

	[SerializeField]
	private tk2dSprite spriteStatusIconGoogle;

	[SerializeField]
	private SkeletonAnimation musicTumblerAnimation;

	[SerializeField]
	private SkeletonAnimation soundsTumblerAnimation;

	/// <summary>
	/// Spine animation names shared by both tumblers, although the attributes list them against the
	/// music skeleton. Each switch plays one of these to animate a change, or poses its first frame
	/// to show a state at once.
	/// </summary>
	[SerializeField]
	[SpineAnimation("", "musicTumblerAnimation")]
	private string tumblerTurnOn;

	[SpineAnimation("", "musicTumblerAnimation")]
	[SerializeField]
	private string tumblerTurnOff;

	/// <summary>
	/// Spine event names that mark when each tumbler animation reaches its On or Off point. They
	/// are resolved to EventData through the cached properties below.
	/// </summary>
	[SerializeField]
	[SpineEvent("", "musicTumblerAnimation")]
	private string nameEventTurnOnMusic;

	[SpineEvent("", "musicTumblerAnimation")]
	[SerializeField]
	private string nameEventTurnOffMusic;

	[SpineEvent("", "soundsTumblerAnimation")]
	[SerializeField]
	private string nameEventTurnOnSounds;

	[SerializeField]
	[SpineEvent("", "soundsTumblerAnimation")]
	private string nameEventTurnOffSounds;

	[SerializeField]
	private tk2dSprite statusIconsSprite;

	/// <summary>
	/// Sprite names from the status icon collection, chosen by CheckSocialNetworks for linked and
	/// unlinked networks. An empty name leaves that icon's sprite unchanged.
	/// </summary>
	[SpriteName("statusIconsSprite")]
	[SerializeField]
	private string loginStatus;

	[SerializeField]
	[SpriteName("statusIconsSprite")]
	private string logoutStatus;

	/// <summary>
	/// Lazily filled EventData for the event names, so skeleton data is searched once rather than
	/// on every animation event.
	/// </summary>
	private EventData cachedEventTurnOnMusic;
	private EventData cachedEventTurnOffMusic;

	private EventData cachedEventTurnOnSounds;
	private EventData cachedEventTurnOffSounds;

	/// <summary>
	/// Set when ChangeNickName reports failure and cleared by GUIPopup_OnHide, which then puts the
	/// server nickname back into the text field.
	/// </summary>
	private bool isNicknameChangeFailed;
    [SerializeField]
    [Header("Android")]
    private tk2dUIItem androidFacebookButton;

    [SerializeField]
    private tk2dUIItem androidGoogleButton;

    [SerializeField]
    private tk2dUIItem androidLogoutButton;

    /// <summary>
    /// Android and iOS layout roots; Show activates exactly one of them according to isAndroid.
    /// </summary>
    [SerializeField]
    private GameObject androidLayout;

    [SerializeField]
    private GameObject iosLayout;

    [SerializeField]
    private tk2dSprite androidSpriteStatusIconFacebook;

    [SerializeField]
    private tk2dSprite androidSpriteStatusIconGoogle;

    private bool isAndroid;

    #region cache

    /// <summary>
    /// Looks up the event by name on the first read and keeps it. If FindEvent finds nothing, the
    /// field stays null, the lookup repeats on the next read, and comparisons against real event
    /// data never match.
    /// </summary>
    private EventData CachedEventTurnOnMusic
	{
		get
		{
			if (cachedEventTurnOnMusic == null)
			{
				cachedEventTurnOnMusic = musicTumblerAnimation.Skeleton.Data.FindEvent(nameEventTurnOnMusic);
			}

			return cachedEventTurnOnMusic;
		}
	}

	private EventData CachedEventTurnOffMusic
	{
		get
		{
			if (cachedEventTurnOffMusic == null)
			{
				cachedEventTurnOffMusic = musicTumblerAnimation.Skeleton.Data.FindEvent(nameEventTurnOffMusic);
			}

			return cachedEventTurnOffMusic;
		}
	}

	private EventData CachedEventTurnOnSounds
	{
		get
		{
			if (cachedEventTurnOnSounds == null)
			{
				cachedEventTurnOnSounds = musicTumblerAnimation.Skeleton.Data.FindEvent(nameEventTurnOnSounds);
			}

			return cachedEventTurnOnSounds;
		}
	}

	private EventData CachedEventTurnOffSounds
	{
		get
		{
			if (cachedEventTurnOffSounds == null)
			{
				cachedEventTurnOffSounds = musicTumblerAnimation.Skeleton.Data.FindEvent(nameEventTurnOffSounds);
			}

			return cachedEventTurnOffSounds;
		}
	}

	#endregion cache

	#region MonoBehaviour

	/// <summary>
	/// Every subscription here has a matching removal in OnDisable, so handlers are attached only
	/// while the screen is active. The Android buttons reuse the same login and logout handlers as
	/// the iOS buttons.
	/// </summary>
	private void OnEnable()
	{
		buttonMusic.OnClick += ButtonMusic_OnClick;
		buttonSound.OnClick += ButtonSound_OnClick;
		buttonRestorePurchaces.OnClick += ButtonRestore_OnClick;
		buttonRestoreProgress.OnClick += ButtonRestoreProgress_OnClick;

		buttonControlType.OnClick += ButtonControl_OnClick;
		buttonBack.OnClick += ButtonControlClose_OnClick;

		buttonFaceBookLogin.OnClick += ButtonFaceBookLogin_OnClick;
		buttonGameCenterLogin.OnClick += ButtonGameCenterLogin_OnClick;
		buttonGooglePlusLogin.OnClick += ButtonGooglePlusLogin_OnClick;
		buttonLogOut.OnClick += ButtonLogOut_OnClick;

        androidFacebookButton.OnClick += ButtonFaceBookLogin_OnClick;
        androidGoogleButton.OnClick += ButtonGooglePlusLogin_OnClick;
        androidLogoutButton.OnClick += ButtonLogOut_OnClick;

        textInput.OnTextInputEnded += TextInput_OnTextInputEnded;

		musicTumblerAnimation.State.Event += MusicTumblerAnimation_State_Event;
		soundsTumblerAnimation.State.Event += SoundsTumblerAnimation_State_Event;

		// The NetworkUserManager and GUIPopup events are static, so their handlers stay registered
		// until OnDisable removes them.
		NetworkUserManager.OnGetUserDataInfo += MultiplayerGameManager_OnGetUserDataInfo;

		NetworkUserManager.OnUserLogout += NetworkUserManager_OnUserLogout;

		GUIPopup.OnHide += GUIPopup_OnHide;
	}

	/// <summary>
	/// Removes each handler added in OnEnable; a disabled screen then no longer reacts to clicks,
	/// animation events, user data or popup hides.
	/// </summary>
	private void OnDisable()
	{
		buttonMusic.OnClick -= ButtonMusic_OnClick;
		buttonSound.OnClick -= ButtonSound_OnClick;
		buttonRestorePurchaces.OnClick -= ButtonRestore_OnClick;
		buttonRestoreProgress.OnClick -= ButtonRestoreProgress_OnClick;

		buttonControlType.OnClick -= ButtonControl_OnClick;
		buttonBack.OnClick -= ButtonControlClose_OnClick;

		buttonFaceBookLogin.OnClick -= ButtonFaceBookLogin_OnClick;
		buttonGameCenterLogin.OnClick -= ButtonGameCenterLogin_OnClick;
		buttonGooglePlusLogin.OnClick -= ButtonGooglePlusLogin_OnClick;
		buttonLogOut.OnClick -= ButtonLogOut_OnClick;

        androidFacebookButton.OnClick -= ButtonFaceBookLogin_OnClick;
        androidGoogleButton.OnClick -= ButtonGooglePlusLogin_OnClick;
        androidLogoutButton.OnClick -= ButtonLogOut_OnClick;


        textInput.OnTextInputEnded -= TextInput_OnTextInputEnded;

		musicTumblerAnimation.State.Event -= MusicTumblerAnimation_State_Event;
		soundsTumblerAnimation.State.Event -= SoundsTumblerAnimation_State_Event;

		NetworkUserManager.OnGetUserDataInfo -= MultiplayerGameManager_OnGetUserDataInfo;

		NetworkUserManager.OnUserLogout -= NetworkUserManager_OnUserLogout;

		GUIPopup.OnHide -= GUIPopup_OnHide;
	}

    #endregion MonoBehaviour

    #region GUIScreen

    /// <summary>
    /// Rebuilds the whole screen state before the base show starts, so the first visible frame
    /// already reflects the current audio and login state.
    /// </summary>
    public override void Show(Action<GUIControl> onFinished, bool immediately, float delay, bool callInvokes)
	{
        // isAndroid is set to true here, so the iOS layout is hidden, the Android layout is shown
        // and the restore-progress button is hidden.
        isAndroid = true;
        iosLayout.SetActive(!isAndroid);
        androidLayout.SetActive(isAndroid);
        buttonRestoreProgress.gameObject.SetActive(!isAndroid);
        

        // Clears open popups so the settings screen is not shown beneath them.
        GUIManager.ClearPopups();

		AudioManager.Instance.PlaySingleAudioWithKey("UIWindowsAppear", null);

		// Passing true poses the tumblers and labels at once instead of animating them, so input
		// is not left waiting for a tumbler event.
		CheckSound(true);
		CheckMusic(true);
		CheckSocialNetworks();

		controlSideMenu.ShowImmediately();

		var networkUserManager = NetworkUserManager.Instance;

		// A logged-in user gets the nickname editor filled with the current nickname. Otherwise
		// the not-logged-in layout is shown and the text field is disabled.
		if (networkUserManager.CurrentNetworkUser != null)
		{
			loginLayouter.SetActive(true);
			notloginLayouter.SetActive(false);
			textInput.Text = networkUserManager.CurrentUserNickname;
			editNicknameIcon.gameObject.SetActive(true);
			textInput.enabled = true;
		}
		else
		{
			loginLayouter.SetActive(false);
			notloginLayouter.SetActive(true);
			textInput.enabled = false;
		}

		base.Show(onFinished, immediately, delay, callInvokes);
	}



	/// <summary>
	/// Re-enables input for this screen in case a tumbler animation was still running and its event
	/// had not yet re-enabled it.
	/// </summary>
	public override void Hide(Action<GUIControl> onFinished, bool immediately, float delay, bool callInvokes)
	{
		if (OnSettingsHide != null)
		{
			OnSettingsHide();
		}

		GUIManager.InputEnable(this);

		base.Hide(onFinished, immediately, delay, callInvokes);
	}

	#endregion GUIScreen

	#region multiple_settings

	/// <summary>
	/// Clears and disables the nickname field and hides the side menu and edit icon at once.
	/// </summary>
	private void HideMultiplayerElements()
	{
		controlSideMenu.HideImmediately();
		editNicknameIcon.gameObject.SetActive(false);
		textInput.Text = string.Empty;
		textInput.enabled = false;
	}

	#endregion multiple_settings

	#region settings private methods

	/// <summary>
	/// With isImmediately true, the label is set directly and the skeleton is posed from the other
	/// animation. Setting that animation and updating by zero applies its first frame, leaving the
	/// tumbler where that animation begins, and clearing the tracks stops it from playing on. With
	/// false, the animation toward the current state plays, and its event later sets the label and
	/// re-enables input.
	/// </summary>
	private void CheckSound(bool isImmediately = false)
	{
		// Clears any running tumbler animation so a new click restarts from a single track-0
		// animation.
		soundsTumblerAnimation.State.ClearTracks();

		if (AudioManager.Instance.IsSoundsEnabled)
		{
			if (isImmediately)
			{
				labelSoundsOn.gameObject.SetActive(true);
				labelSoundsOff.gameObject.SetActive(false);
				soundsTumblerAnimation.State.SetAnimation(0, tumblerTurnOff, false);
				soundsTumblerAnimation.Update(0);
				soundsTumblerAnimation.State.ClearTracks();
			}
			else
			{
				soundsTumblerAnimation.State.SetAnimation(0, tumblerTurnOn, false);
			}
		}
		else
		{
			if (isImmediately)
			{
				labelSoundsOn.gameObject.SetActive(false);
				labelSoundsOff.gameObject.SetActive(true);
				soundsTumblerAnimation.State.SetAnimation(0, tumblerTurnOn, false);
				soundsTumblerAnimation.Update(0);
				soundsTumblerAnimation.State.ClearTracks();
			}
			else
			{
				soundsTumblerAnimation.State.SetAnimation(0, tumblerTurnOff, false);
			}
		}
	}

	/// <summary>
	/// Every network reads as unlinked when there is no current user. With a user, a network reads
	/// as linked when its stored ID is non-empty.
	/// </summary>
	private void CheckSocialNetworks()
	{
		bool isFacebookLogined = false;
		bool isGameCenterLogined = false;
		bool isGooglePlusLogined = false;

		if (NetworkUserManager.Instance.CurrentNetworkUser != null)
		{
			isFacebookLogined = !String.IsNullOrEmpty(NetworkUserManager.Instance.UserFacebookID);
            isGameCenterLogined = !String.IsNullOrEmpty(NetworkUserManager.Instance.UserGamecenterID);
            isGooglePlusLogined = !String.IsNullOrEmpty(NetworkUserManager.Instance.UserGoogleID);
		}

		string statusFacebook = isFacebookLogined ? loginStatus : logoutStatus;
		string statusGameCenter = isGameCenterLogined ? loginStatus : logoutStatus;
		string statusGooglePlus = isGooglePlusLogined ? loginStatus : logoutStatus;


        // The Facebook and Google icon fields are pointed at the Android icons, so the status
        // sprites below land on the Android layout.
        spriteStatusIconFacebook = androidSpriteStatusIconFacebook;
        spriteStatusIconGoogle = androidSpriteStatusIconGoogle;


        if (!String.IsNullOrEmpty(statusFacebook))
		{
			spriteStatusIconFacebook.SetSprite(statusFacebook);
		}

		if (!String.IsNullOrEmpty(statusGameCenter))
		{
			spriteStatusIconGamecenter.SetSprite(statusGameCenter);
		}

		if (!String.IsNullOrEmpty(statusGooglePlus))
		{
			spriteStatusIconGoogle.SetSprite(statusGooglePlus);
		}
	}

	private void CheckMusic(bool isImmediately = false)
	{
		musicTumblerAnimation.State.ClearTracks();

		if (AudioManager.Instance.IsMusicEnabled)
		{
			if (isImmediately)
			{
				labelMusicOn.gameObject.SetActive(true);
				labelMusicOff.gameObject.SetActive(false);
				musicTumblerAnimation.State.SetAnimation(0, tumblerTurnOff, false);
				musicTumblerAnimation.Update(0);
				musicTumblerAnimation.State.ClearTracks();
			}
			else
			{
				musicTumblerAnimation.State.SetAnimation(0, tumblerTurnOn, false);
			}
		}
		else
		{
			if (isImmediately)
			{
				labelMusicOn.gameObject.SetActive(false);
				labelMusicOff.gameObject.SetActive(true);
				musicTumblerAnimation.State.SetAnimation(0, tumblerTurnOn, false);
				musicTumblerAnimation.Update(0);
				musicTumblerAnimation.State.ClearTracks();
			}
			else
			{
				musicTumblerAnimation.State.SetAnimation(0, tumblerTurnOff, false);
			}
		}
	}

	#endregion

	#region settings listeners

	/// <summary>
	/// Opens the restore-progress popup; the button is reachable only when Show leaves it active.
	/// </summary>
	private void ButtonRestoreProgress_OnClick()
	{
		AudioManager.Instance.PlaySingleAudioWithKey("ButtonPress2", null);
		GUIManager.ShowPopup(PopupType.RestoreProgress, null, null);
	}

	/// <summary>
	/// Hides both labels and blocks input until the tumbler event shows the new label. The click
	/// sound plays only when sounds are being enabled, after they are on, so muting is silent.
	/// </summary>
	private void ButtonSound_OnClick()
	{
		labelSoundsOn.gameObject.SetActive(false);
		labelSoundsOff.gameObject.SetActive(false);

		GUIManager.InputDisable(this);

		if (AudioManager.Instance.IsSoundsEnabled)
		{
			AudioManager.Instance.DisableSounds();
		}
		else
		{
			AudioManager.Instance.EnableSounds();
			AudioManager.Instance.PlaySingleAudioWithKey("ButtonPress2", null);
		}

		CheckSound(false);
	}

	/// <summary>
	/// Unlike the sound switch, the click sound plays before the toggle, so it is heard in both
	/// directions.
	/// </summary>
	private void ButtonMusic_OnClick()
	{
		labelMusicOn.gameObject.SetActive(false);
		labelMusicOff.gameObject.SetActive(false);

		GUIManager.InputDisable(this);

		AudioManager.Instance.PlaySingleAudioWithKey("ButtonPress2", null);

		if (AudioManager.Instance.IsMusicEnabled)
		{
			AudioManager.Instance.DisableMusic();
		}
		else
		{
			AudioManager.Instance.EnableMusic();
		}

		CheckMusic(false);
	}

	/// <summary>
	/// Restore runs only if the device reports some reachability. The loading screen shows,
	/// purchases restore, the loading screen hides, and then the Restore popup opens whatever the
	/// restore callback's argument holds.
	/// </summary>
	private void ButtonRestore_OnClick()
	{
		if (Application.internetReachability != NetworkReachability.NotReachable)
		{
			AudioManager.Instance.PlaySingleAudioWithKey("ButtonPress2", null);
			GUIManager.ShowLoadingScreen(() =>
			{
				ShopManager.Instance.RestoreStorePurchases((obj) =>
				{
					GUIManager.HideLoadingScreen(() =>
					{
						GUIManager.ShowPopup(PopupType.Restore, null, null);
					});
				});
			});
		}
		else
		{
			GUIManager.ShowPopup(PopupType.NoInternet, null, null);
		}
	}

	private void ButtonLogOut_OnClick()
	{
		AudioManager.Instance.PlaySingleAudioWithKey("ButtonPress2", null);
		GUIManager.ShowPopup(PopupType.LogOut, null, null);
	}

	/// <summary>
	/// Three cases. A logged-in user with no stored Google ID links Google. With no current user, a
	/// stored account is logged in and the screen refreshed on success. Failing both, a fresh
	/// Google login starts. Input is re-enabled after 3 seconds as a fallback and 1 second after
	/// the callback returns.
	/// </summary>
	private void ButtonGooglePlusLogin_OnClick()
	{
		if (AdvertisingManager.Instance.IsInternetAvailable)
		{
			// A logged-in user who already has a Google ID stored only gets a log line and no
			// login attempt.
			if (NetworkUserManager.Instance.CurrentNetworkUser != null)
			{
				if (String.IsNullOrEmpty(CustomPlayerPrefs.GetString("network_user_google_id")))
				{
					CustomDebug.Log("---Try Merge google");
					GUIManager.InputDisable(this);
					GUIManager.InputEnableAfterDelay(3f, this);
					NetworkUserManager.Instance.LogInWithGoogle((result) =>
					{
						GUIManager.InputEnableAfterDelay(1f, this);
					});
				}
				else
				{
					CustomDebug.Log("---!!!!!!!!!!!!!!!!!!");
				}
			}
			else
			{
				if (NetworkUserManager.IsUserHaveAccount)
				{
					GUIManager.InputDisable(this);
					// Only this branch refreshes the screen itself. The other login paths rely on
					// OnGetUserDataInfo reaching MultiplayerGameManager_OnGetUserDataInfo.
					NetworkUserManager.Instance.TryLoginAuthorizedUser((result) =>
					{
						GUIManager.InputEnableAfterDelay(1f, this);
						if (result)
						{
							UpdateInfo();
						}
					});

					CustomDebug.Log("---TryLoginCurrentUserGoogle");
				}
				else
				{
					GUIManager.InputDisable(this);
					GUIManager.InputEnableAfterDelay(3f, this);
					NetworkUserManager.Instance.LogInWithGoogle((result) =>
					{
						GUIManager.InputEnableAfterDelay(1f, this);
					});

					CustomDebug.Log("---login with google");
				}
			}
		}
		else
		{
			GUIManager.ShowPopup(PopupType.NoInternet, null, null);
		}
	}

	/// <summary>
	/// Follows the Google handler, but a logged-in user whose Facebook ID is already stored gets no
	/// action and no log line.
	/// </summary>
	private void ButtonFaceBookLogin_OnClick()
	{
		if (AdvertisingManager.Instance.IsInternetAvailable)
		{
			if (NetworkUserManager.Instance.CurrentNetworkUser != null)
			{
				if (String.IsNullOrEmpty(CustomPlayerPrefs.GetString("network_user_facebook_id")))
				{
					GUIManager.InputDisable(this);
					GUIManager.InputEnableAfterDelay(3f, this);
					NetworkUserManager.Instance.LogInWithFacebook((result) =>
					{
						GUIManager.InputEnableAfterDelay(1f, this);
					});
				}
			}
			else
			{
				if (NetworkUserManager.IsUserHaveAccount)
				{
					GUIManager.InputDisable(this);
					NetworkUserManager.Instance.TryLoginAuthorizedUser((result) =>
					{
						GUIManager.InputEnableAfterDelay(1f, this);
						if (result)
						{
							UpdateInfo();
						}
					});
				}
				else
				{
					GUIManager.InputDisable(this);
					GUIManager.InputEnableAfterDelay(3f, this);
					NetworkUserManager.Instance.LogInWithFacebook((result) =>
					{
						GUIManager.InputEnableAfterDelay(1f, this);
					});
				}
			}
		}
		else
		{
			GUIManager.ShowPopup(PopupType.NoInternet, null, null);
		}
	}

	/// <summary>
	/// Follows the Google handler, and in addition shows a Game Center error message whenever a
	/// Game Center login callback reports failure.
	/// </summary>
	private void ButtonGameCenterLogin_OnClick()
	{
		if (AdvertisingManager.Instance.IsInternetAvailable)
		{
			if (NetworkUserManager.Instance.CurrentNetworkUser != null)
			{
				if (String.IsNullOrEmpty(CustomPlayerPrefs.GetString("network_user_gamecenter_id")))
				{
					CustomDebug.LogError("---Try Merge gamecenter");
					GUIManager.InputDisable(this);
					GUIManager.InputEnableAfterDelay(3f, this);
					NetworkUserManager.Instance.LogInGameCenter((result) =>
					{
						GUIManager.InputEnableAfterDelay(1f, this);
						if (!result)
						{
							GUIManager.ShowMessagePopup(MessagePopup.MessageType.LoginGamecenterError);
						}
					});
				}
				else
				{
					CustomDebug.Log("---!!!!!!!!!!!!!!!!!!");
				}
			}
			else
			{
				if (NetworkUserManager.IsUserHaveAccount)
				{
					GUIManager.InputDisable(this);
					NetworkUserManager.Instance.TryLoginAuthorizedUser((result) =>
					{
						GUIManager.InputEnableAfterDelay(1f, this);
						if (result)
						{
							UpdateInfo();
						}
					});

					CustomDebug.LogError("---TryLoginCurrentUseGameCenter");
				}
				else
				{
					GUIManager.InputDisable(this);
					GUIManager.InputEnableAfterDelay(3f, this);
					NetworkUserManager.Instance.LogInGameCenter((result) =>
					{
						GUIManager.InputEnableAfterDelay(1f, this);
						if (!result)
						{
							GUIManager.ShowMessagePopup(MessagePopup.MessageType.LoginGamecenterError);
						}
					});

					CustomDebug.LogError("---login with gamecenter");
				}
			}
		}
		else
		{
			GUIManager.ShowPopup(PopupType.NoInternet, null, null);
		}
	}

	private void ButtonControl_OnClick()
	{
		AudioManager.Instance.PlaySingleAudioWithKey("ButtonPress2", null);
		GUIManager.ShowPopup(PopupType.ChooseControl, null, null);
	}

	/// <summary>
	/// Returns to the main screen and then asks ProposalManager for its settings advert.
	/// </summary>
	private void ButtonControlClose_OnClick()
	{
		AudioManager.Instance.PlaySingleAudioWithKey("ButtonPress2", null);
		GUIManager.ShowNextScreen(ScreenType.Main, null, false);
		ProposalManager.Instance.ShowADSettings();
	}

	#endregion settings listeners

	#region tumbler listeners

	/// <summary>
	/// Both checks run on every Spine event from the sounds tumbler, but only the two configured
	/// events change the labels and re-enable input.
	/// </summary>
	private void SoundsTumblerAnimation_State_Event(Spine.AnimationState state, int trackIndex, Spine.Event e)
	{
		if (e.Data == CachedEventTurnOnSounds)
		{
			GUIManager.InputEnable(this);
			labelSoundsOn.gameObject.SetActive(true);
			labelSoundsOff.gameObject.SetActive(false);
		}

		if (e.Data == CachedEventTurnOffSounds)
		{
			GUIManager.InputEnable(this);
			labelSoundsOn.gameObject.SetActive(false);
			labelSoundsOff.gameObject.SetActive(true);
		}
	}

	/// <summary>
	/// Completes a music switch click: the event at the animation's On or Off point shows the
	/// matching label and re-enables the input that ButtonMusic_OnClick disabled.
	/// </summary>
	private void MusicTumblerAnimation_State_Event(Spine.AnimationState state, int trackIndex, Spine.Event e)
	{
		if (e.Data == CachedEventTurnOnMusic)
		{
			GUIManager.InputEnable(this);
			labelMusicOn.gameObject.SetActive(true);
			labelMusicOff.gameObject.SetActive(false);
		}

		if (e.Data == CachedEventTurnOffMusic)
		{
			GUIManager.InputEnable(this);
			labelMusicOn.gameObject.SetActive(false);
			labelMusicOff.gameObject.SetActive(true);
		}
	}

	#endregion tumbler listeners


	#region multiple_settings_listeners


	/// <summary>
	/// Input stays disabled until the server answers. On success the nickname-selected flag is
	/// saved and the field shows the server's nickname. On failure the typed text stays until the
	/// next message popup closes.
	/// </summary>
	private void TextInput_OnTextInputEnded(string newNickName)
	{
		GUIManager.InputDisable(this);


		NetworkUserManager.Instance.ChangeNickName
		(
			newNickName,
			(result) =>
			{
				GUIManager.InputEnable(this);
				if (result)
				{
					CustomPlayerPrefs.SetBool("Is_Nickname_Selected", true, true);


					textInput.Text = NetworkUserManager.Instance.CurrentNetworkUser.Nickname;
				}
				else
				{
					isNicknameChangeFailed = true;
				}
			}
		);
	}

	/// <summary>
	/// Applies the logged-in layout, as Show does for a present user, and refreshes the network
	/// status icons.
	/// </summary>
	private void UpdateInfo()
	{
		CustomDebug.Log("-----Settings screen refreshed");
		notloginLayouter.SetActive(false);
		loginLayouter.SetActive(true);
		CheckSocialNetworks();
		textInput.Text = NetworkUserManager.Instance.CurrentUserNickname;
		editNicknameIcon.gameObject.SetActive(true);
		textInput.enabled = true;
	}

	/// <summary>
	/// Runs when user data arrives from NetworkUserManager. A false result leaves the screen
	/// unchanged. On success the layout refreshes like UpdateInfo, and the nickname field takes
	/// focus if no nickname has been chosen before.
	/// </summary>
	private void MultiplayerGameManager_OnGetUserDataInfo(bool result)
	{
		if (result)
		{
			CustomDebug.Log("-----Settings screen refreshed");
			notloginLayouter.SetActive(false);
			loginLayouter.SetActive(true);
			CheckSocialNetworks();
			textInput.Text = NetworkUserManager.Instance.CurrentUserNickname;
			editNicknameIcon.gameObject.SetActive(true);
			textInput.enabled = true;

			if (!CustomPlayerPrefs.GetBool("Is_Nickname_Selected"))
			{
				textInput.SetFocus(true);
			}
		}
	}

	/// <summary>
	/// Reacts to a logout by calling Show, with no parameters.
	/// </summary>
	private void NetworkUserManager_OnUserLogout()
	{
		Show();
	}

	/// <summary>
	/// Only the close of a message popup acts on a pending failed nickname change. The flag is
	/// cleared even with no current user, in which case the text field is left unchanged.
	/// </summary>
	private void GUIPopup_OnHide(GUIPopup popup)
	{
		if(popup != null && popup.TypePopup == PopupType.MessagePopup)
		{
			if(isNicknameChangeFailed)
			{
				isNicknameChangeFailed = false;
				if (NetworkUserManager.Instance.CurrentNetworkUser != null)
				{
					textInput.Text = NetworkUserManager.Instance.CurrentNetworkUser.Nickname;
				}
			}
		}
	}

	#endregion multiple_settings_listeners
}
