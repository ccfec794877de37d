/*
 * Switches between full-screen GUI screens and keeps a stack of visited screen types for back
 * navigation. When the game loads, prefabs are indexed by type, types listed in
 * screensCreateWithLoad are instantiated once and kept inactive, and the start screen is Menu or
 * Tutorial depending on tutorial progress. Each switch disables input, runs a close animation, and
 * hides the current screen, deactivating a preloaded one and destroying any other. It then shows
 * the next screen, sets the background and runs an open animation before input is enabled again.
 * The serialized type lists decide per screen whether animations are skipped, history is cleared
 * or the background is hidden.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using System.Linq;

public class GUIScreenManager : MonoBehaviour
{
	#region Constants

	#endregion
	#region Variables

	[SerializeField] private List<GUIScreen> screens;
	[SerializeField] private List<ScreenType> screensWithoutSwitchAnimation;
	[SerializeField] private List<ScreenType> screensClearingHistory;
	[SerializeField] private List<ScreenType> screensWithoutBackground;
	[SerializeField] private List<ScreenType> screensWithoutBanner;
    [SerializeField] private List<ScreenType> screensWithComboCounter;
    [SerializeField] private List<ScreenType> screensCreateWithLoad;

	/// <summary>
	/// Preloaded, inactive instances that ShowScreen reactivates instead of instantiating a new
	/// copy.
	/// </summary>
	private Dictionary<ScreenType, GUIScreen> loadScreens = new Dictionary<ScreenType, GUIScreen>();
    private List<GUIScreen> loadedScreens;

    /// <summary>
    /// Reads ActiveScreen.Type, so it throws while ActiveScreen is null, which is the case after a
    /// hide finishes and before the next screen is shown.
    /// </summary>
    public bool IsActiveScreenWithoutBanner => screensWithoutBanner.Contains (ActiveScreen.Type);

    /// <summary>
    /// Holds prefabs, not instances; ShowScreen instantiates from these.
    /// </summary>
    private Dictionary<ScreenType, GUIScreen> screenByType = new Dictionary<ScreenType, GUIScreen>();
    /// <summary>
    /// The top is the active screen's type; types are pushed in ShowActiveScreen and at startup.
    /// </summary>
    private Stack <ScreenType> historyScreens = new Stack<ScreenType>();
	private Transform cachedTransform;
	private GUIScreen activeScreen;
	private ScreenType lastScreenType;

    private bool isLevels;

    #endregion
    #region Properties

    public GUIScreen ActiveScreen {
		get {
			return activeScreen; }
		private set {
			activeScreen = value; }
    }

   

    public Transform CachedTransform {
		get {
			if (cachedTransform == null) {
				cachedTransform = transform;
			}
			return cachedTransform;
		}
	}

    public Stack<ScreenType> ScreenHistory {
		get {
			// Enumerating a Stack yields the top first and the constructor pushes in that order,
			// so the copy is reversed: its top is the oldest entry.
			return new Stack<ScreenType> (historyScreens);
		}
	}

	public ScreenType LastScreenType {
		get
		{
			return lastScreenType;
		}
    }

    #endregion Properties

    #region Mono & Events

    private void Awake() 
	{
		GameManager.OnGameLoaded += GameManager_OnGameLoaded;
		PacksScreen.OnLevelsSelected += PacksScreen_OnScreenSwitch;

    }

    private void OnDestroy()
	{
		GameManager.OnGameLoaded -= GameManager_OnGameLoaded;
		PacksScreen.OnLevelsSelected -= PacksScreen_OnScreenSwitch;

    }

    #endregion

    #region Methods

    public void ShowNextScreen(ScreenType t, Action callback = null, bool disableSwitchAnimation = false) {
		// Passes needRemoveFromHistory as false so the current type stays in history and
		// ShowPreviousScreen can return to it. The animation is skipped if the target type is
		// listed or the caller asks for that.
		HideActiveScreen (delegate {
            GC.Collect(2, GCCollectionMode.Forced);
			ShowActiveScreen(t, callback, disableSwitchAnimation);
		}, screensWithoutSwitchAnimation.Contains(t) || disableSwitchAnimation, false);
	}

	public void ShowPreviousScreen(Action callback = null, bool disableSwitchAnimation = false) {
        // Example: with history Menu, Packs and Packs on top, hiding pops Packs, this pops Menu,
        // and ShowActiveScreen pushes Menu back, leaving only Menu.
        HideActiveScreen (delegate {
            // With an empty history nothing is shown and ActiveScreen stays null.
            if (historyScreens.Count > 0) {
                ScreenType type = historyScreens.Pop();
                ShowActiveScreen(type, callback, disableSwitchAnimation);
            }
        }, disableSwitchAnimation, true);
	}

	public T GetScreenByType<T> (ScreenType type) where T : GUIScreen {
		return screenByType[type] as T;
	}

	public GUIScreen GetScreenByType(ScreenType type)
	{
		return screenByType[type];
	}

    public List <GUIScreen> LoadedScreens 
    {
        get
        {
            return loadedScreens;
        }
    }

    private void ShowActiveScreen(ScreenType t, Action callback = null, bool disableSwitchAnimation = false) {
		// History is cleared before the push, so a listed screen becomes the only history entry.
		bool isNeedClearingHistory = screensClearingHistory.Contains(t);

		if (isNeedClearingHistory) historyScreens.Clear();


		ActiveScreen = ShowScreen(t);

        historyScreens.Push(ActiveScreen.Type);
        if (screensWithoutBackground.Contains(t)) 
        {
			GUIManager.HideBackground();
		} else 
        {
			GUIManager.ShowBackground(t);
		} //end if

		if (!screensWithoutBanner.Contains(t)) 
        {
            AdvertisingManager.BannerType bannerType = AdvertisingManager.BannerType.Small;
            switch (t)
            {
                case ScreenType.Game:
                    bannerType = AdvertisingManager.BannerType.Small;
                    break;
                case ScreenType.Packs:
                    if (isLevels)
                        bannerType = AdvertisingManager.BannerType.Small;
                    else
                        bannerType = AdvertisingManager.BannerType.Big;
                    break;
                case ScreenType.Shop:
                case ScreenType.Settings:
                    bannerType = AdvertisingManager.BannerType.Big;
                    break;
                default:
                    bannerType = AdvertisingManager.BannerType.Small;
                    break;
            }
		} //end if

		// The open animation starts only after the screen's own Show completes, and the caller's
		// callback runs after OpenAnimationEnd.
		ActiveScreen.Show(delegate(GUIControl control) {
			Action afterOpenFinished = delegate
            {
				if (ActiveScreen != null) {
					ActiveScreen.OpenAnimationEnd();
				}

				if (callback != null) callback();
			};


			if (ActiveScreen != null) {
				ActiveScreen.OpenAnimationStart();
			}

            GUIManager.InputEnable(this);

			if (screensWithoutSwitchAnimation.Contains(t) || disableSwitchAnimation) {
				afterOpenFinished();
			} else {
				GUIManager.OpenAnimation(afterOpenFinished);
			}
		});
	}

	private void HideActiveScreen(Action callback = null, bool disableSwitchAnimation = false, bool needRemoveFromHistory = true) {
        // Input is disabled here and enabled again only in ShowActiveScreen, once the next
        // screen's Show completes.
        SingletonMonoBehaviour<ProposalManager>.Instance.HideBanner();
		Action afterCloseFinished = delegate {
			if (ActiveScreen != null) {
				ActiveScreen.CloseAnimationEnd();

				ActiveScreen.Hide(delegate(GUIControl control) {
                    // Preloaded screens are only deactivated, so loadScreens keeps a live instance
                    // for ShowScreen to reactivate.
                    if (screensCreateWithLoad.Contains(ActiveScreen.Type))
                        ActiveScreen.gameObject.SetActive(false);
                    else
                        Destroy(ActiveScreen.gameObject);

					// Pops only when the top is this screen's type, so an entry that is already
					// gone is not removed twice.
					if (needRemoveFromHistory && historyScreens.Peek() == ActiveScreen.Type) {
						historyScreens.Pop ();
					}

					// Cleared before the callback so that the next ShowActiveScreen starts with no
					// active screen.
					ActiveScreen = null;

					if (callback != null) callback();
				});
			} else {
				if (callback != null) callback();
			}
		};

		if (ActiveScreen != null) {
			ActiveScreen.CloseAnimationStart();

			// Recorded before the close animation, so LastScreenType names the screen being left
			// even while the switch is still running.
			lastScreenType = ActiveScreen.Type;
		}

        GUIManager.InputDisable(this);

        if (disableSwitchAnimation) {
			afterCloseFinished();
		} else {
			GUIManager.CloseAnimation(afterCloseFinished);
		}
	}

    private GUIScreen ShowScreen(ScreenType type)
    {
        GUIScreen loadScreen;
        // A type found here with a null value logs an error and returns null rather than falling
        // back to the prefab.
        if (loadScreens.TryGetValue(type, out loadScreen))
        {
            if (loadScreen != null)
            {
                loadScreen.gameObject.SetActive(true);

                return loadScreen;
            }
            else
            {
                CustomDebug.LogError("Can not find match screen in list!", this);
                return null;
            }

        }

        GUIScreen screen;
        if (screenByType.TryGetValue(type, out screen))
        {
            GUIScreen newScreen = Instantiate(screen, CachedTransform);
            newScreen.transform.localPosition = Vector3.zero;
            return newScreen;
        }
        else
        {
            CustomDebug.LogError(type + " ref is null");
        }
        return null;

    }

    private void PacksScreen_OnScreenSwitch (bool isLevelsLayouter)
    {
        // Stored for the next ShowActiveScreen and applied to the banner at once.
        isLevels = isLevelsLayouter;

        if (isLevels)
            AdvertisingManager.Instance.ResizeBanner(AdvertisingManager.BannerType.Small);
        else
            AdvertisingManager.Instance.ResizeBanner(AdvertisingManager.BannerType.Big);
    }

    private void GameManager_OnGameLoaded()
    {
        // Input stays disabled until the start screen has been shown immediately, without
        // animation.
        GUIManager.InputDisable(this);

        loadedScreens = new List<GUIScreen>();

        foreach (GUIScreen item in screens)
        {

            if (screensCreateWithLoad.Contains(item.Type))
            {
                GUIScreen obj = Instantiate(item);
                obj.name = item.name;

                obj.CachedTransform.parent = CachedTransform;
                obj.CachedTransform.localPosition = Vector3.zero;
                obj.CachedTransform.localScale = Vector3.one;

                obj.gameObject.SetActive(false);
                loadedScreens.Add(obj);
                loadScreens.Add(obj.Type, obj);
            }
            // Every prefab is indexed, preloaded ones included, so GetScreenByType returns prefabs
            // rather than the live instances.
            screenByType.Add(item.Type, item);

        }

        // The list is emptied after indexing, and the dictionaries keep the references from then
        // on.
        screens.Clear();

        ScreenType screenType = SingletonMonoBehaviour<StatisticsManager>.Instance.TutorialPassPhase1 ? ScreenType.Menu : ScreenType.Tutorial;

        GUIScreen activeScreen = screenByType [screenType];

        // The start screen is always a new instance, even when its type is also preloaded.
        ActiveScreen = Instantiate(activeScreen, CachedTransform);
        ActiveScreen.transform.localPosition = Vector3.zero;

        historyScreens.Push(screenType);

        GUIManager.ShowBackground(screenType);

        ActiveScreen.ShowImmediately();

        GUIManager.InputEnable(this);
    }

    #endregion
}
