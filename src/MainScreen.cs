/*
 * Drives the start menu. On each Show it resets the chosen mode and navigation flags, unlocks mode
 * buttons by comparing passed levels with unlock counts, and queues proposal, upgrade and
 * character popups before the base show animation runs. The first Show keeps the button container
 * hidden until the opening animation ends or the background is tapped; that first pass also starts
 * the delayed menu theme and logo animation. Mode buttons store a static chosen mode, then either
 * navigate at once or start a login; the login callback or the later user-data event navigates,
 * and the modEnter flag lets only the first of them act. Popup-hide events re-enable input and
 * chain follow-up popups, and a debug overlay edits gift dates, the current level and character
 * upgrades.
 */
using System;
using System.Collections.Generic;
using System.Collections;

using UnityEngine;
using UnityEngine.Analytics;

using Spine.Unity;


/// <summary>
/// Класс стартового меню игры.
/// </summary>
public class MainScreen : GUIScreen
{
  #region Fields

  private const string SOUND_START_EVENT_NAME = "Sound_Start";

  private const string CUR_COUNT_KEY = "%curCount%";

  private const string NEED_COUNT_KEY = "%needCount%";

  /// <summary>
  /// Задержка проигрывания звука при появлении Внимания 1.
  /// </summary>
  [SerializeField]
  private float menuThemeDelay = 1.0f;

  /// <summary>
  /// Количество уровней необходимых для доступности режима FriendRace.
  /// </summary>
  [SerializeField]
  private tk2dTextMesh levelsToUnlockFriendRace;

  /// <summary>
  /// Количество уровней необходимых для доступности режима Challenge.
  /// </summary>
  [SerializeField]
  private tk2dTextMesh levelsToUnlockChallenge;

  /// <summary>
  /// Кнопка входа в режим OnlineRace.
  /// </summary>
  [SerializeField]
  private tk2dUIItem buttonOnlineRace;

  /// <summary>
  /// Кнопка входа в режим FriendRace.
  /// </summary>
  [SerializeField]
  private tk2dUIItem buttonFriendRace;

  /// <summary>
  /// Кнопка входа в режим FriendRace до разблокировки.
  /// </summary>
  [SerializeField]
  private tk2dUIItem buttonFriendRaceLocked;

  /// <summary>
  /// Кнопка входа в режим Challenge.
  /// </summary>
  [SerializeField]
  private tk2dUIItem buttonChallenge;

  /// <summary>
  /// Кнопка входа в режим Challenge до разблокировки.
  /// </summary>
  [SerializeField]
  private tk2dUIItem buttonChallengeLocked;

  /// <summary>
  /// Кнопка открытия экрана настроек.
  /// </summary>
  [SerializeField]
  private tk2dUIItem buttonSettings;

  /// <summary>
  /// Кнопка открытия экрана лидер-борда и достижений.
  /// </summary>
  [SerializeField]
  private tk2dUIItem buttonAchievements;

  /// <summary>
  /// Плашка "New!" для режима FriendRace.
  /// </summary>
  [SerializeField]
  private GUILayouter newFrandRace;

  /// <summary>
  /// Плашка "New!" для режима Challenge.
  /// </summary>
  [SerializeField]
  private GUILayouter newChallenge;

  /// <summary>
  /// Свечение кнопки OnlineRace.
  /// </summary>
  [SerializeField]
  private GUIButtonGlow glowCampaign;

  /// <summary>
  /// Кнопка обхода окна с Кэсси.
  /// </summary>
  [SerializeField]
  private tk2dUIItem buttonBackground;

  /// <summary>
  /// Контейнер с кнопками вохда в игру.
  /// </summary>
  [SerializeField]
  private GUIControl mainControl;

  /// <summary>
  /// Кнопка "No ADS" для открытия попапа NoAds.
  /// </summary>
  [SerializeField]
  private NoAdsButton noAdsButton;

  /// <summary>
  /// Партикля появления плашки "New!".
  /// </summary>
  [SerializeField, ResourceLink]
  private AssetLink openGameModeSystemLink;

  /// <summary>
  /// Контроллер анимаций логотипа "Tower Madness" из центра экрана.
  /// </summary>
  [SerializeField]
  private SkeletonAnimation logoSkeletonAnimation;

  /// <summary>
  /// Текущая анимация логтипа "Tower Madness" из центра экрана.
  /// </summary>
  [SerializeField, SpineAnimation(dataField = "logoSkeletonAnimation")]
  private string logoAnimation;

  /// <summary>
  /// Кэшированная анимация пуска взротов.
  /// </summary>
  private Spine.Animation cachedLogoAnimation;

  /// <summary>
  /// Флаг запуска экарана лидер-борда. Если false, значит запущен экран настроек.
  /// </summary>
  private bool isAchievmentsScreen = false;

  /// <summary>
  /// Флаг запуска экарана настроек. Если оба поля false, значит были запущены не экраны настроек и лидер-борда.
  /// </summary>
  private bool isSettingsScreen = false;

  /// <summary>
  /// Флаг открытия попаопа входа после нажатия кнопки одного из игровых режимов.
  /// </summary>
  private bool isBeginEnteringNickname = false;

  /// <summary>
  /// Флаг открытия попаопа входа после неудачной попытки входа в аккаунт.
  /// </summary>
  private bool isNicknameChangeFailed = false;

  /// <summary>
  /// Предыдущий активный игровой режим.
  /// </summary>
  private static GameMode chosenGameMode = GameMode.None;

  /// <summary>
  /// Флаг показа плашки "Follow us on Chat" (пока не показывается).
  /// </summary>
  private bool isFollowUsShown;

  /// <summary>
  /// Флаг показа экарана меню (нужен для уккоректного показа анимаций в первый раз).
  /// </summary>
  private bool isInit = false;

  /// <summary>
  /// Флаг, что игра уже была запущена при помощи кнопки.
  /// </summary>
  private bool modEnter = false;

  #endregion Fields

  #region Properties

  /// <summary>
  /// Возвращает предыдущий активный игровой режим.
  /// </summary>
  public static GameMode ChosenGameMode
  {
    // Static, so the mode chosen by a button click is kept in one place that other code can read.
    // Show resets it to None.
    get
    {
      return chosenGameMode;
    }
  }

  /// <summary>
  /// Хранит коалась анимацию логотипа.
  /// </summary>
  private Spine.Animation CachedLogoAnimation
  {
    get
    {
      // The serialized logoAnimation name is looked up on first access only, and later reads reuse
      // the found animation.
      if (this.cachedLogoAnimation == null)
      {
        // Needs logoSkeletonAnimation and its skeleton to be ready. PlayMenuThemeAfterDelay
        // re-initialises the skeleton through RefreshSkeletonAnimation before its first read.
        this.cachedLogoAnimation = this.logoSkeletonAnimation.Skeleton.Data.FindAnimation(this.logoAnimation);
      }

      return this.cachedLogoAnimation;
    }
  }

  #endregion Properties

  #region Methods

  #region Mono

  private void Awake()
  {
    // Subscribed for the object's whole life in Awake and OnDestroy rather than OnEnable and
    // OnDisable, so the handler stays attached while the screen is disabled.
    RouletteManager.OnCharacterUpgraded += this.RouletteManager_OnCharacterUpgraded;
  }

  private void OnDestroy()
  {
    RouletteManager.OnCharacterUpgraded -= this.RouletteManager_OnCharacterUpgraded;
  }

  private void OnEnable()
  {
    // Every subscription here has a matching removal in OnDisable. Static and button events
    // therefore stop reaching this screen while it is inactive, and handlers are not added twice
    // when it is re-enabled.
    GUIEnterNicknamePopup.OnNickNameChanged += this.GUIEnterNicknamePopup_OnNickNameChanged;

    CustomGUI.OnDebugGUI += this.CustomGUI_OnDebugGUI;
    GUIBackgroundScreen.OnCharactersContact += this.GUIBackgroundScreen_OnCharactersContact;
    NetworkUserManager.OnGetUserDataInfo += this.NetworkUserManager_OnGetUserDataInfo;

    this.buttonBackground.OnClick += this.ButtonBackground_OnClick;
    this.buttonOnlineRace.OnClick += this.ButtonOnlineRace_OnClick;
    this.buttonFriendRace.OnClick += this.ButtonFriendRace_OnClick;
    this.buttonFriendRaceLocked.OnClick += this.ButtonFriendRaceLocked_OnClick;
    this.buttonSettings.OnClick += this.ButtonSettings_OnClick;
    this.buttonAchievements.OnClick += this.ButtonAchievements_OnClick;
    this.buttonChallenge.OnClick += this.ButtonChallenge_OnClick;
    this.buttonChallengeLocked.OnClick += this.ButtonChallengeLocked_OnClick;

    GUIPopup.OnHide += this.GUIPopup_OnHide;
    GUIPopup.OnShow += this.GUIPopup_OnShow;

    ProposalManager.OnCornerTypeChange += this.ProposalManager_OnCornerTypeChange;
  }

  private void OnDisable()
  {
    GUIEnterNicknamePopup.OnNickNameChanged -= this.GUIEnterNicknamePopup_OnNickNameChanged;

    CustomGUI.OnDebugGUI -= this.CustomGUI_OnDebugGUI;
    GUIBackgroundScreen.OnCharactersContact -= this.GUIBackgroundScreen_OnCharactersContact;
    NetworkUserManager.OnGetUserDataInfo -= this.NetworkUserManager_OnGetUserDataInfo;

    this.buttonBackground.OnClick -= this.ButtonBackground_OnClick;
    this.buttonOnlineRace.OnClick -= this.ButtonOnlineRace_OnClick;
    this.buttonFriendRace.OnClick -= this.ButtonFriendRace_OnClick;
    this.buttonFriendRaceLocked.OnClick -= this.ButtonFriendRaceLocked_OnClick;
    this.buttonSettings.OnClick -= this.ButtonSettings_OnClick;
    this.buttonAchievements.OnClick -= this.ButtonAchievements_OnClick;
    this.buttonChallenge.OnClick -= this.ButtonChallenge_OnClick;
    this.buttonChallengeLocked.OnClick -= this.ButtonChallengeLocked_OnClick;

    ProposalManager.OnCornerTypeChange -= this.ProposalManager_OnCornerTypeChange;
    GUIPopup.OnHide -= this.GUIPopup_OnHide;
    GUIPopup.OnShow -= this.GUIPopup_OnShow;
  }

  /// <summary>
  /// Активные партиклы плашек "New!".
  /// </summary>
  private List<ParticleSystem> activeSystems = new List<ParticleSystem>();

  private void Update()
  {
    // Unity's object equality makes a destroyed system compare equal to null, so systems destroyed
    // in Hide are skipped by the check below.
    for (int i = 0, n = this.activeSystems.Count; i < n; i++)
    {
      ParticleSystem system = this.activeSystems[i];

      if (system != null)
      {
        // Advances each system by hand using unscaled time, with children and without restarting.
        // The "New!" particles keep moving even when Time.timeScale is zero.
        system.Simulate(Time.unscaledDeltaTime, true, false);
      }
    }
  }

  #endregion Mono

  /// <summary>
  /// Анимированно показывает экран.
  /// </summary>
  public override void Show(Action<GUIControl> onFinished, bool immediately, float delay, bool callInvokes)
  {
    // On the first Show the button container is hidden. OpenAnimationEnd or a background tap
    // reveals it later.
    if (this.isInit == false)
    {
      this.mainControl.HideImmediately();

      // The no-ads proposal is shown only when the tutorial is passed and no-ads is not active.
      // Otherwise the no-ads button is hidden and the proposal is turned off.
      if (SingletonMonoBehaviour<StatisticsManager>.Instance.TutorialPass && (SingletonMonoBehaviour<StatisticsManager>.Instance.IsNoADSEnable == false))
      {
        GUIManager.ProposalScreen.ShowNoAdsProposal(true);
        GUIManager.ProposalScreen.ShowNoADsButton(false);
      }
      else
      {
        GUIManager.ProposalScreen.HideNoADsButton(false);
        GUIManager.ProposalScreen.ShowNoAdsProposal(false);
      }
    }
    else
    {
      // On later Shows the first-run sequence is already done, so the buttons and proposals appear
      // at once.
      this.mainControl.ShowImmediately();
      this.ShowProposals();
      GUIManager.ProposalScreen.HideNoADsButton(false);
    }

    // Resets per-visit state. Flags and a chosen mode left from an earlier visit would otherwise
    // let a late login result or user-data event navigate, or suppress its error message.
    this.isAchievmentsScreen = false;
    this.isSettingsScreen = false;
    chosenGameMode = GameMode.None;
    this.modEnter = false;

    #region Unblock buttons on enter of level 6 and 9
    // A mode unlocks when the passed-level count reaches its unlock count, and equality counts as
    // unlocked.
    bool canPlayFriendRace = SingletonMonoBehaviour<StatisticsManager>.Instance.LevelsPass >= SingletonMonoBehaviour<StatisticsManager>.Instance.CountLevelsToUnlockFriendRace;
    bool canPlayChallenge = SingletonMonoBehaviour<StatisticsManager>.Instance.LevelsPass >= SingletonMonoBehaviour<StatisticsManager>.Instance.CountLevelsToUnlockChallenge;

    this.buttonFriendRace.gameObject.SetActive(canPlayFriendRace);
    // For each mode exactly one of the normal and locked buttons is active.
    this.buttonFriendRaceLocked.gameObject.SetActive(!canPlayFriendRace);

    if (!canPlayFriendRace)
    {
      // Shows how many more levels are needed. With an unlock count of 6 and 4 levels passed, the
      // label reads "2 " followed by the localised text.
      this.levelsToUnlockFriendRace.text
        = (SingletonMonoBehaviour<StatisticsManager>.Instance.CountLevelsToUnlockFriendRace - SingletonMonoBehaviour<StatisticsManager>.Instance.LevelsPass) + " " + LocalisationManager.LocalizedStringOrSource("ui.main.button.unlock.game.mode");
    }

    this.buttonChallenge.gameObject.SetActive(canPlayChallenge);
    this.buttonChallengeLocked.gameObject.SetActive(!canPlayChallenge);

    if (!canPlayChallenge)
    {
      this.levelsToUnlockChallenge.text
        = (SingletonMonoBehaviour<StatisticsManager>.Instance.CountLevelsToUnlockChallenge - SingletonMonoBehaviour<StatisticsManager>.Instance.LevelsPass) + " " + LocalisationManager.LocalizedStringOrSource("ui.main.button.unlock.game.mode");
    }
    #endregion

    #region New! frame for unblocked modes

    // Both badges start hidden on every Show. Only the first Show after a mode unlocks turns one
    // on.
    this.newFrandRace.gameObject.SetActive(false);
    this.newChallenge.gameObject.SetActive(false);

    // The stored availability flag is set as soon as the mode is seen unlocked. Passing the unlock
    // count therefore shows "New!" and its particle on that visit only.
    if (canPlayFriendRace && !SingletonMonoBehaviour<StatisticsManager>.Instance.IsFriendRaceAvailable)
    {
      SingletonMonoBehaviour<StatisticsManager>.Instance.IsFriendRaceAvailable = true;
      this.newFrandRace.gameObject.SetActive(true);

      // CreateSystem can return null, so only real systems join the list that Update advances and
      // Hide destroys.
      ParticleSystem sys = this.CreateSystem(this.openGameModeSystemLink, this.buttonFriendRace.transform);
      if (sys != null)
      {
        this.activeSystems.Add(sys);
      }
    }

    if (canPlayChallenge && !SingletonMonoBehaviour<StatisticsManager>.Instance.IsChallengeAvailable)
    {
      SingletonMonoBehaviour<StatisticsManager>.Instance.IsChallengeAvailable = true;
      this.newChallenge.gameObject.SetActive(true);

      ParticleSystem sys = this.CreateSystem(this.openGameModeSystemLink, this.buttonChallenge.transform);
      if (sys != null)
      {
        this.activeSystems.Add(sys);
      }
    }
    #endregion

    // A proposal popup already pending in the proposal manager is requested now.
    ProposalPopupType proposalPopupType = SingletonMonoBehaviour<ProposalManager>.Instance.CurrentProposalPopup;
    if (proposalPopupType != ProposalPopupType.None)
    {
      SingletonMonoBehaviour<ProposalManager>.Instance.GetProposalPopup();
    }

    #region Character upgrade popup 
    RouletteManager rouletteManager = SingletonMonoBehaviour<RouletteManager>.Instance;
    // The upgrade popup is shown once. Clearing the flag stops the next Show or a closing roulette
    // popup from showing it again.
    if (rouletteManager.IsCharacterUpgraded)
    {
      UpgradeCharacterPopup.ShowPopup(rouletteManager.UpgradedCharacterId, RewardType.Upgrade);
      rouletteManager.IsCharacterUpgraded = false;
    }
    #endregion

    if (SingletonMonoBehaviour<AdvertisingManager>.Instance.IsNeedCharacterUnlockedPopup)
    {
      GUIManager.ShowPopup(PopupType.VideoCharacter, null, null);
    }

    // Input is re-enabled here in case an earlier click handler left it disabled.
    GUIManager.InputEnable(this);

    // The base show runs last, so button states, badges and popups are all set before the
    // animation starts.
    base.Show(onFinished, immediately, delay, callInvokes);
  }

  /// <summary>
  /// Анимированно скрывает экран.
  /// </summary>
  public override void Hide(Action<GUIControl> onFinished, bool immediately, float delay, bool callInvokes)
  {
    // Pairs with ProposalCornerEnable in ShowProposals.
    GUIManager.ProposalCornerDisable();

    for (int i = 0, n = this.activeSystems.Count; i < n; i++)
    {
      ParticleSystem system = this.activeSystems[i];

      if (system != null)
      {
        // Destroying the game object removes the particle, and the list entry then compares equal
        // to null in Update.
        GameObject.Destroy(system.gameObject);
        system = null;
      }
    }

    GUIManager.InputEnable(this);

    base.Hide(onFinished, immediately, delay, callInvokes);
  }

  /// <summary>
  /// Отрабатывает завершение анимации открытия экрана.
  /// </summary>
  public override void OpenAnimationEnd()
  {
    // The first completion of the open animation runs the one-time start sequence. Later
    // completions only show the background characters.
    if (this.isInit == false)
    {
      this.isInit = true;
      // The menu theme and logo start after menuThemeDelay seconds of real time.
      this.StartCoroutine(this.PlayMenuThemeAfterDelay(this.menuThemeDelay));

      GUIManager.RemoveSplash(() => { });

      GUIManager.ShowBackgroundCharacters();

      // The button container animates in first. Only when it finishes are input re-enabled and
      // proposals shown, so proposals appear over a complete menu.
      this.mainControl.Show((obj) =>
      {
        GUIManager.InputEnable(this);

        this.ShowProposals();

        // Same no-ads rule as in Show, applied again once the container has appeared.
        if (SingletonMonoBehaviour<StatisticsManager>.Instance.TutorialPass && (SingletonMonoBehaviour<StatisticsManager>.Instance.IsNoADSEnable == false))
        {
          GUIManager.ProposalScreen.ShowNoAdsProposal(true);
          GUIManager.ProposalScreen.ShowNoADsButton(false);
        }
        else
        {
          GUIManager.ProposalScreen.HideNoADsButton(false);
          GUIManager.ProposalScreen.ShowNoAdsProposal(false);
        }
      });
    }
    else
    {
      GUIManager.ShowBackgroundCharacters();
    }

    base.OpenAnimationEnd();
  }

  /// <summary>
  /// Отрабатывает завершение анимации закрытия экрана.
  /// </summary>
  public override void CloseAnimationEnd()
  {
    // Hides the background characters that OpenAnimationEnd showed, once the close animation is
    // over.
    GUIManager.HideBackgroundCharacters();

    base.CloseAnimationEnd();
  }

  /// <summary>
  /// Создает партиклу из префабаса <see cref="ParticleSystemManager"/>.
  /// </summary>
  /// <param name="link">Ссылка на префаб.</param>
  /// <param name="parent">Родительский транспорм.</param>
  /// <returns>Партикля.</returns>
  private ParticleSystem CreateSystem(AssetLink link, Transform parent)
  {
    // Returns null when there is no parent or when the manager creates no system.
    if (parent != null)
    {
      ParticleSystem system = ParticleSystemManager.CreateSystem(link);

      if (system != null)
      {
        // Parenting the system and zeroing its local position puts the particle on the parent's
        // origin, here the unlocked mode button.
        system.transform.parent = parent;
        system.transform.localPosition = Vector3.zero;

        return system;
      }
    }

    return null;
  }

  /// <summary>
  /// Запускает основную музыку с задержкой и проигрывание анимации логотипа.
  /// </summary>
  private IEnumerator PlayMenuThemeAfterDelay(float delay)
  {
    // WaitForSecondsRealtime ignores Time.timeScale, so the delay runs out even while game time is
    // paused.
    yield return new WaitForSecondsRealtime(delay);

    // Skipped when the theme is already playing, so the logo sound and animation do not restart.
    if (SingletonMonoBehaviour<AudioManager>.Instance.IsMenuThemePlaying == false)
    {
      SingletonMonoBehaviour<AudioManager>.Instance.PlayMenuTheme();
      SingletonMonoBehaviour<AudioManager>.Instance.PlayAudioWithKey("LogoSound");

      // The logo skeleton is rebuilt before the animation is set on track 0 without looping.
      this.RefreshSkeletonAnimation(this.logoSkeletonAnimation);

      this.logoSkeletonAnimation.State.SetAnimation(0, this.CachedLogoAnimation, false);
    }
  }

  /// <summary>
  /// Создание и анимированный показ проосалов.
  /// </summary>
  private void ShowProposals()
  {
    if (SingletonMonoBehaviour<ProposalManager>.Instance.CurrentProposalPopup != ProposalPopupType.Rate || SingletonMonoBehaviour<ProposalManager>.Instance.CurrentProposalPopup != ProposalPopupType.None)
    {
      // A proposal popup is requested only when no other popup is open, so it never opens on top
      // of one.
      if (GUIManager.ActivePopup == null)
      {
        SingletonMonoBehaviour<ProposalManager>.Instance.GetProposalPopup();
      }
    }

    GUIManager.ProposalCornerEnable();

    // The campaign button glows only while at most one level is open. For example, LevelsOpen 1
    // plays the glow and 2 stops it.
    if (SingletonMonoBehaviour<StatisticsManager>.Instance.LevelsOpen > 1)
    {
      this.glowCampaign.Stop();
    }
    else
    {
      this.glowCampaign.Play(true);
    }

    SingletonMonoBehaviour<ProposalManager>.Instance.ShowCrossPromo();
    SingletonMonoBehaviour<ProposalManager>.Instance.ShowWhatsNewPopup();
  }

  private void RefreshSkeletonAnimation(SkeletonAnimation skeletonAnimation)
  {
    if (skeletonAnimation != null)
    {
      // Each non-null atlas asset is reset, then the data asset, then the component is initialised
      // with overwrite. The skeleton is thus rebuilt from freshly loaded data.
      foreach (AtlasAsset atlasAsset in skeletonAnimation.skeletonDataAsset.atlasAssets)
      {
        if (atlasAsset != null)
        {
          atlasAsset.Reset();
        }
      }

      skeletonAnimation.skeletonDataAsset.Reset();
      skeletonAnimation.Initialize(true);
    }
  }

  /// <summary>
  /// Online Race needs internet. The login path it takes depends on whether a nickname has been
  /// chosen.
  /// </summary>
  private void ButtonOnlineRace_OnClick()
  {
    // Without internet only the no-internet popup appears, and no mode is recorded.
    if (SingletonMonoBehaviour<AdvertisingManager>.Instance.IsInternetAvailable == true)
    {
      SingletonMonoBehaviour<AudioManager>.Instance.PlaySingleAudioWithKey("ButtonPress2");
      // Stored before any login, so NetworkUserManager_OnGetUserDataInfo can route to the right
      // screen when user data arrives.
      chosenGameMode = GameMode.Online;

      // Without a chosen nickname an autologin is tried. Input stays disabled until a result
      // re-enables it one second later.
      if (CustomPlayerPrefs.GetBool("Is_Nickname_Selected") == false)
      {
        GUIManager.InputDisable(this);
        // Marks that nickname entry began from a mode button. GUIPopup_OnHide uses this to reopen
        // nickname entry after a server error message.
        this.isBeginEnteringNickname = true;
        NetworkUserManager.Instance.TryAutologinUserWithGamecenter((result) =>
        {
          if (result == true)
          {
            Analytics.CustomEvent("player_autologin_gc");
            GUIManager.InputEnableAfterDelay(1.0f, this);
          }
          else
          {
            Analytics.CustomEvent("player_autologin_gc_failed");
            // A failed autologin opens the login popup, and its callback re-enables input after
            // one second.
            GUIManager.ShowPopup(PopupType.Login, (obj) =>
            {
              GUIManager.InputEnableAfterDelay(1.0f, this);
            }, null);
          }
        });
      }
      else
      {
        GUIManager.InputDisable(this);
        // With a nickname the saved account logs in. The callback acts only if neither it nor the
        // user-data event has already navigated.
        NetworkUserManager.Instance.TryLoginAuthorizedUser((result) =>
        {
          CustomDebug.Log("NetworkUserManager.Instance.TryLoginAuthorizedUser" + result);

          if (this.modEnter == false)
          {
            if (result == false)
            {
              GUIManager.ShowPopup(PopupType.Login, (obj) =>
              {
                GUIManager.InputEnableAfterDelay(1.0f, this);
              }, null);
            }
            else
            {
              // Setting modEnter before navigating keeps a later user-data event from opening a
              // second screen.
              this.modEnter = true;
              GUIManager.ShowNextScreen(ScreenType.Shop);
              GUIManager.InputEnableAfterDelay(1.0f, this);
            }
          }
        });
      }
    }
    else
    {
      GUIManager.ShowPopup(PopupType.NoInternet, null, null);
    }
  }

  private void ButtonChallenge_OnClick()
  {
    // Challenge needs no network or login and goes straight to the shop.
    chosenGameMode = GameMode.Challenge;

    GUIManager.ShowNextScreen(ScreenType.Shop);

    SingletonMonoBehaviour<AudioManager>.Instance.PlaySingleAudioWithKey("ButtonPress2");
  }

  private void ButtonChallengeLocked_OnClick()
  {
    SingletonMonoBehaviour<AudioManager>.Instance.PlaySingleAudioWithKey("ButtonPress3");
  }

  private void ButtonFriendRace_OnClick()
  {
    if (SingletonMonoBehaviour<AdvertisingManager>.Instance.IsInternetAvailable == true)
    {
      // Clears the settings-login flag so this login is not handled as one started from settings.
      NetworkUserManager.Instance.IsLoginFromSettings = false;

      SingletonMonoBehaviour<AudioManager>.Instance.PlaySingleAudioWithKey("ButtonPress2");
      chosenGameMode = GameMode.Wifi;

      // Unlike Online Race there is no nickname check here, and input is not disabled during the
      // login.
      NetworkUserManager.Instance.TryLoginAuthorizedUser((result) =>
      {
        CustomDebug.Log("NetworkUserManager.Instance.TryLoginAuthorizedUser" + result);

        if (this.modEnter == false)
        {
          if (result == false)
          {
            GUIManager.ShowPopup(PopupType.Login, null, null);
          }
          else
          {
            // As with Online Race, the first successful route sets modEnter, so only one screen
            // opens.
            this.modEnter = true;

            GUIManager.ShowNextScreen(ScreenType.MultiplayerWifi);
          }
        }
      });
    }
    else
    {
      GUIManager.ShowPopup(PopupType.NoInternet, null, null);
    }
  }

  private void ButtonFriendRaceLocked_OnClick()
  {
    SingletonMonoBehaviour<AudioManager>.Instance.PlaySingleAudioWithKey("ButtonPress3");
  }

  private void ButtonSettings_OnClick()
  {
    // Tells NetworkUserManager_OnGetUserDataInfo to skip its generic error message for logins
    // started here.
    this.isSettingsScreen = true;

    // Logs in first only when a nickname is chosen, an account exists, nobody is logged in yet and
    // the device reports reachability. The multiplayer settings screen then opens whatever the
    // login result.
    if ((CustomPlayerPrefs.GetBool("Is_Nickname_Selected"))
      && (NetworkUserManager.IsUserHaveAccount == true)
      && (NetworkUserManager.Instance.CurrentNetworkUser == null)
      && (Application.internetReachability != NetworkReachability.NotReachable))
    {
      // Set for the length of this login and cleared in its callback.
      NetworkUserManager.Instance.IsLoginFromSettings = true;

      GUIManager.InputDisable(this);
      NetworkUserManager.Instance.TryLoginAuthorizedUser((result) =>
      {
        GUIManager.ShowNextScreen(ScreenType.SettingsMultiplayer);
        GUIManager.InputEnableAfterDelay(1.0f, this);

        SingletonMonoBehaviour<AudioManager>.Instance.PlaySingleAudioWithKey("ButtonPress2");

        NetworkUserManager.Instance.IsLoginFromSettings = false;
      });
    }
    else if (SingletonMonoBehaviour<GameManager>.Instance.IsPayedVersion == true)
    {
      // Without that login, the paid version opens plain settings and every other version opens
      // multiplayer settings.
      GUIManager.ShowNextScreen(ScreenType.Settings);

      SingletonMonoBehaviour<AudioManager>.Instance.PlaySingleAudioWithKey("ButtonPress2");
    }
    else
    {
      GUIManager.ShowNextScreen(ScreenType.SettingsMultiplayer);

      SingletonMonoBehaviour<AudioManager>.Instance.PlaySingleAudioWithKey("ButtonPress2");
    }
  }

  private void ButtonHeadToHeadLocked_OnClick()
  {

  }

  private void ButtonAchievements_OnClick()
  {
    // Suppresses the generic user-data error message in the same way the settings flag does.
    this.isAchievmentsScreen = true;

    // Same login gate as settings. The leaderboard opens after the login whatever its result, or
    // at once when the gate is not met.
    if ((CustomPlayerPrefs.GetBool("Is_Nickname_Selected"))
      && (NetworkUserManager.IsUserHaveAccount == true)
      && (NetworkUserManager.Instance.CurrentNetworkUser == null)
      && (Application.internetReachability != NetworkReachability.NotReachable))
    {
      NetworkUserManager.Instance.TryLoginAuthorizedUser((result) =>
      {
        CustomDebug.Log("TryLoginAuthorizedUser in ButtonAchievements_OnClick " + result);

        SingletonMonoBehaviour<AudioManager>.Instance.PlaySingleAudioWithKey("ButtonPress2");
        GUIManager.ShowNextScreen(ScreenType.Leaderboard);
      });
    }
    else
    {
      SingletonMonoBehaviour<AudioManager>.Instance.PlaySingleAudioWithKey("ButtonPress2");
      GUIManager.ShowNextScreen(ScreenType.Leaderboard);
    }
  }

  private void GUIBackgroundScreen_OnCharactersContact()
  {

  }

  private void ButtonBackground_OnClick()
  {
    // Tapping the background before the first open animation ends reveals the buttons early.
    // isInit is set, so OpenAnimationEnd then takes its later-show branch.
    if (this.isInit == false)
    {
      this.isInit = true;
      this.mainControl.Show((obj) =>
      {
        GUIManager.InputEnable(this);
        this.ShowProposals();
      });
    }
  }

  private void ProposalManager_OnCornerTypeChange(ProposalCornerType type)
  {
    // On a corner type change, only Sale and Starter proposals are requested, and only when no
    // popup is open.
    if (SingletonMonoBehaviour<ProposalManager>.Instance.CurrentProposalPopup == ProposalPopupType.Sale || SingletonMonoBehaviour<ProposalManager>.Instance.CurrentProposalPopup == ProposalPopupType.Starter)
    {
      if (GUIManager.ActivePopup == null)
      {
        SingletonMonoBehaviour<ProposalManager>.Instance.GetProposalPopup();
      }
    }
  }

  private void GUIPopup_OnShow(GUIPopup popup)
  {
  }

  private void GUIPopup_OnHide(GUIPopup popup)
  {
    if (popup != null)
    {
      // Any popup that closes re-enables input after one second, whatever its type.
      GUIManager.InputEnableAfterDelay(1.0f, this);

      if (popup.TypePopup == PopupType.NoAds)
      {
        // After the no-ads popup closes, the no-ads button is hidden once no-ads is active and the
        // tutorial is passed.
        if (SingletonMonoBehaviour<StatisticsManager>.Instance.TutorialPass && SingletonMonoBehaviour<StatisticsManager>.Instance.IsNoADSEnable)
        {
          GUIManager.ProposalScreen.HideNoADsButton(false);
        }
      }
      else if (popup.TypePopup == PopupType.Login)
      {
        // do nothing
      }
      else if (popup.TypePopup == PopupType.Roulette)
      {
        RouletteManager rouletteManager = SingletonMonoBehaviour<RouletteManager>.Instance;
        // An upgrade won on the roulette shows its popup as soon as the roulette closes. The flag
        // is cleared as in Show, so the popup is not repeated.
        if (rouletteManager.IsCharacterUpgraded)
        {
          UpgradeCharacterPopup.ShowPopup(rouletteManager.UpgradedCharacterId, RewardType.Upgrade);
          rouletteManager.IsCharacterUpgraded = false;
        }
      }
      else if (popup.TypePopup == PopupType.MessagePopup && CustomPlayerPrefs.GetBool("Is_Nickname_Selected"))
      {
        // "Sorry change failed!" message closed.
        NetworkUserManager networkUserManager = NetworkUserManager.Instance;
        // When a message closes after any social login failed, the login popup reopens. All three
        // failure flags are cleared so it reopens only once.
        if ((networkUserManager.IsLoginFacebookFailed == true) || (networkUserManager.IsLoginGamecenterFailed == true) || (networkUserManager.IsLoginGoogleFailed == true))
        {
          GUIManager.ShowPopup(PopupType.Login);
          networkUserManager.IsLoginFacebookFailed = false;
          networkUserManager.IsLoginGamecenterFailed = false;
          networkUserManager.IsLoginGoogleFailed = false;
        }
      }
      else if (popup.TypePopup == PopupType.MessagePopup && this.isBeginEnteringNickname == true && NetworkUserManager.Instance.IsChangeLoginFailed == true)
      {
        // "Oops there is something wrong in server!" message closed.
        GUIManager.ShowPopup(PopupType.EnterNickname);
        // Reached only when no nickname is selected, because a message popup with a selected
        // nickname is taken by the branch above. Clearing the flag keeps nickname entry from
        // reopening on the next message.
        NetworkUserManager.Instance.IsChangeLoginFailed = false;
      }
    }
  }

  /// <summary>
  /// Raised when user data arrives after a login. This handler and the button login callbacks race
  /// to navigate, and modEnter lets only the first one succeed.
  /// </summary>
  private void NetworkUserManager_OnGetUserDataInfo(bool result)
  {
    // With a nickname, a successful result routes once to the chosen mode's screen. Any other case
    // shows an error unless settings or the leaderboard started the login.
    if (CustomPlayerPrefs.GetBool("Is_Nickname_Selected"))
    {
      // None means no mode button was pressed since the last Show, so nothing navigates.
      if (result == true && this.modEnter == false && chosenGameMode != GameMode.None)
      {
        this.modEnter = true;

        switch (chosenGameMode)
        {
          case GameMode.Challenge:
            // Challenge goes to packs here, although its button opens the shop directly.
            GUIManager.ShowNextScreen(ScreenType.Packs);
            break;
          case GameMode.Online:
            GUIManager.ShowNextScreen(ScreenType.Shop);
            break;
          case GameMode.Wifi:
            GUIManager.ShowNextScreen(ScreenType.MultiplayerWifi);
            break;
          default:
            break;
        }
      }
      else
      {
        // Settings and the leaderboard open their screens from their own callbacks, so the generic
        // error is not shown for them.
        if (this.isAchievmentsScreen == false && this.isSettingsScreen == false)
        {
          GUIManager.ShowMessagePopup(MessagePopup.MessageType.SomethingWentWrong);
        }

        CustomDebug.Log("NetworkUserManager_OnGetUserDataInfo(bool result)" + result);
      }
    }
    else if (result == true)
    {
      // Without a nickname, successful user data leads to nickname entry, and the popup callback
      // re-enables input after one second.
      GUIManager.ShowPopup(PopupType.EnterNickname, (obj) =>
      {
        GUIManager.InputEnableAfterDelay(1.0f, this);
      }, null);

      this.isBeginEnteringNickname = true;
    }
  }

  private void GUIEnterNicknamePopup_OnNickNameChanged(bool result, GUIPopup popup)
  {
    if (result == true)
    {
      // Storing the flag sends later Online Race clicks down the saved-account login path.
      CustomPlayerPrefs.SetBool("Is_Nickname_Selected", true, true);
      this.isBeginEnteringNickname = false;
    }
    else
    {

    }

    if (popup != null)
    {
      // The popup is hidden whether the change succeeded or failed.
      popup.Hide();
    }
  }

  private void RouletteManager_OnCharacterUpgraded(string characterId)
  {

  }

  /// <summary>
  /// Показвыает полю с кнопками дебага.
  /// </summary>
  private void CustomGUI_OnDebugGUI()
  {
    // The debug "+ DAY" button stores a gift date one day before now, and "- DAY" stores one a day
    // after now.
    if (GUI.Button(new Rect(Screen.width / 2 - 50, Screen.height - 50, 50, 50), "+ DAY"))
    {
      DateTime dt = DateTime.Now - TimeSpan.FromDays(1.0);
      CustomPlayerPrefs.SetDate("Gift_LastDate", dt, true);
    }

    if (GUI.Button(new Rect(Screen.width / 2 + 50, Screen.height - 50, 50, 50), "- DAY"))
    {
      DateTime dt = DateTime.Now + TimeSpan.FromDays(1.0);
      CustomPlayerPrefs.SetDate("Gift_LastDate", dt, true);
    }

    if (GUI.Button(new Rect(Screen.width / 2, Screen.height - 50, 50, 50), "R"))
    {
      // "R" resets the stored gift counter to 0 and turns off the second-sequence flag.
      CustomPlayerPrefs.SetInt("Gift_LastNumber", 0, true);
      CustomPlayerPrefs.SetBool("Gift_SecondSequence", false, true);
    }

    if (GUI.Button(new Rect(Screen.width / 2 + 200, Screen.height - 50, 50, 50), "ShowVSScreen"))
    {
      GUIManager.ShowNextScreen(ScreenType.VersusScreen);
    }

    if (GUI.Button(new Rect(Screen.width / 2 + 150, Screen.height - 50, 50, 50), "AddTestRating"))
    {
    }

    // Draws one button for each level ID of every multiplayer pack, and pressing it sets the
    // current level.
    List<MultiplayerPack> allPacks = SingletonMonoBehaviour<LevelManager>.Instance.MultiplayerPacksList;
    float y = 0;
    float change = 0;
    for (int i = 0; i < allPacks.Count; i++)
    {
      List<string> allPacksLevels = allPacks[i].LevelsIDsPack;
      for (int j = 0; j < allPacksLevels.Count; j++)
      {
        // y is checked before drawing, so buttons at 0 to 385 fill a column of eight, and the
        // ninth starts a new column 120 pixels to the right of x 300. y carries over between
        // packs, so a column can hold levels from several packs.
        if (y > 400)
        {
          y = 0;
          change += 120;
        }

        if (GUI.Button(new Rect(new Vector2(300 + change, y), new Vector2(100, 50)), allPacksLevels[j]))
        {
          SingletonMonoBehaviour<LevelManager>.Instance.CurrentLevelID = allPacksLevels[j];
        }

        y += 55;
      }
    }

    // The buttons labelled 1, 2 and 0 set every character's upgrade level to that number.
    if (GUI.Button(new Rect(new Vector2(100, 100), new Vector2(100, 50)), 1.ToString()))
    {
      string[] characters = SingletonMonoBehaviour<CharacterManager>.Instance.CharactersIDs;
      for (int i = 0; i < characters.Length; i++)
      {
        SingletonMonoBehaviour<StatisticsManager>.Instance.SetCharacterUpgradeLevel(characters[i], 1);
      }
    }
    if (GUI.Button(new Rect(new Vector2(100, 150), new Vector2(100, 50)), 2.ToString()))
    {
      string[] characters = SingletonMonoBehaviour<CharacterManager>.Instance.CharactersIDs;
      for (int i = 0; i < characters.Length; i++)
      {
        SingletonMonoBehaviour<StatisticsManager>.Instance.SetCharacterUpgradeLevel(characters[i], 2);
      }
    }
    if (GUI.Button(new Rect(new Vector2(100, 200), new Vector2(100, 50)), 0.ToString()))
    {
      string[] characters = SingletonMonoBehaviour<CharacterManager>.Instance.CharactersIDs;
      for (int i = 0; i < characters.Length; i++)
      {
        SingletonMonoBehaviour<StatisticsManager>.Instance.SetCharacterUpgradeLevel(characters[i], 0);
      }
    }

    if (GUI.Button(new Rect(new Vector2(100, 250), new Vector2(100, 50)), "+20"))
    {
      SingletonMonoBehaviour<Recorder>.Instance.SendPlace(1);
    }
  }
  #endregion Methods

  /// <summary>
  /// Игровые режимы первого экрана.
  /// </summary>
  public enum GameMode
  {
    /// <summary>
    /// No mode chosen since the last Show. NetworkUserManager_OnGetUserDataInfo navigates nowhere
    /// for it.
    /// </summary>
    None,
    Online,
    Wifi,
    Challenge
  }
}
