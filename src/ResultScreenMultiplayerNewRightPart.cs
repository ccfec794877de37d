/*
 * Runs the right half of the multiplayer result screen. It credits the coin reward for the
 * player's place and animates the coin counters. It then plays a Spine chest through its appear,
 * idle, unlock and open animations until the roulette opens. Show is the entry point: it blocks
 * input, reveals the panel, credits coins, picks which chest buttons are visible and starts the
 * chest's appear animation. Every way of opening the chest (video proposal, rate-us, free tutorial
 * chest, a result cell's event, a league delta reward) sets the unlock animation, and from then on
 * events raised by the chest skeleton drive each later step. When the roulette popup hides, flags
 * set by roulette events decide how the game returns to the main screen.
 */
using System;
using System.Collections;
using Spine;
using Spine.Unity;
using UnityEngine;
using UnityEngine.Analytics;

public class ResultScreenMultiplayerNewRightPart : MonoBehaviour
{
    /// <summary>
    /// Raised only from the rate-us branch of ButtonGetProposal_OnClick, right after the unlock
    /// animation has been started.
    /// </summary>
    public static Action OnRateUsResult;
    /// <summary>
    /// World z given to the chest when it jumps to the Overlayer layer at the open-jump event.
    /// StartRouletteWithDelay later resets its local position to zero.
    /// </summary>
    private const float SORTING_ORDER = -450f;
    /// <summary>
    /// Prepended to the level coins label, so a reward of 200 is shown as "+200".
    /// </summary>
    private const string COINS_PREFIX = "+";

    [SerializeField] private float delayRewardScale = 0.1f;
    [SerializeField] private float delayRewardForLevel = 0.1f;
    [SerializeField] private float delayHUDCoins = 0.2f;
    [SerializeField] private SkeletonAnimation chestAnimation;
    /// <summary>
    /// Names picked in the inspector from chestAnimation's skeleton data. The Cached properties
    /// below resolve them to Spine objects on first use.
    /// </summary>
    [SerializeField] [SpineAnimation(dataField: "chestAnimation")] private string nameAnimationAppear;
    [SpineAnimation(dataField: "chestAnimation")] [SerializeField] private string nameAnimationIdle;
    [SpineAnimation(dataField: "chestAnimation")] [SerializeField] private string nameAnimationUnlock;
    [SpineAnimation(dataField: "chestAnimation")] [SerializeField] private string nameAnimationOpen;
    /// <summary>
    /// Event names raised by the chest animations. ChestAnimation_State_Event matches them through
    /// the cached EventData instances.
    /// </summary>
    [SerializeField] [SpineEvent(dataField: "chestAnimation")] private string nameEventAppearEnd;
    [SpineEvent(dataField: "chestAnimation")] [SerializeField] private string nameEventUnlockStart;
    [SerializeField] [SpineEvent(dataField: "chestAnimation")] private string nameEventUnlockEnd;
    [SerializeField] [SpineEvent(dataField: "chestAnimation")] private string nameEventOpenJumpStart;
    [SerializeField] [SpineEvent(dataField: "chestAnimation")] private string nameEventOpenStartOpen;
    [SerializeField] [SpineEvent(dataField: "chestAnimation")] private string nameEventOpenEndOpen;
    /// <summary>
    /// Bone follower on the chest skeleton. Its transform parents the shine, lock and open particle
    /// effects so they move with the chest.
    /// </summary>
    [SerializeField] private SkeletonUtilityBone boneChest;
    [SerializeField] private Transform chestCellTransform;
    [SerializeField] private GUIDynamicCounter coinsForLevelLabel;
    [SerializeField] private GUIDynamicCounter coinsHUDCounter;
    [SerializeField] private tk2dSprite coinsHUDIcon;

    [SerializeField] private tk2dUIItem buttonSkip;
    [SerializeField] private tk2dUIItem buttonGetProposalOnChest;
    [SerializeField] private tk2dUIItem buttonRateUs;
    [SerializeField] private tk2dUIItem buttonOpenFreeChest;
    [SerializeField] private GameObject fullScreenBack;
    /// <summary>
    /// Shown at the open-jump event, while the chest is lifted above the rest of the GUI.
    /// </summary>
    [SerializeField] private GUIControl chestControl;
    [SerializeField] private GameObject videoIcon;
    [SerializeField] private GUIControl skipButtonControl;
    [SerializeField] private GUIControl showControl;
    private GUIComboCounterScreen comboCounterScreen;

    /// <summary>
    /// Lookup caches that stay null until their property is first read.
    /// </summary>
    private Spine.Animation cachedAnimationAppear;

    private Spine.Animation cachedAnimationIdle;
    private Spine.Animation cachedAnimationUnlock;
    private Spine.Animation cachedAnimationOpen;
    private EventData cachedEventAppearEnd;
    private EventData cachedEventUnlockStart;
    private EventData cachedEventUnlockEnd;
    private EventData cachedEventOpenJumpStart;
    private EventData cachedEventOpenStartOpen;
    private EventData cachedEventOpenEndOpen;

    /// <summary>
    /// Only set to true, by the roulette events, and read in GUIPopup_OnHide to choose how to leave
    /// the screen.
    /// </summary>
    private bool winCharaceterInRoulette;
    private bool isUpgradeCharacterInRoulette;

    /// <summary>
    /// Cleared at the start of Show and then copied from ProposalManager once the tutorial is
    /// passed. It picks which branch ButtonGetProposal_OnClick takes.
    /// </summary>
    private bool isRateUsResult;

    /// <summary>
    /// Looks the animation up by name in the skeleton data on first read and keeps it. If the name
    /// is not found, FindAnimation returns null, so the lookup is simply repeated on the next read.
    /// </summary>
    public Spine.Animation CachedAnimationAppear
    {
        get
        {
            if (cachedAnimationAppear == null)
            {
                cachedAnimationAppear = chestAnimation.Skeleton.Data.FindAnimation(nameAnimationAppear);
            }

            return cachedAnimationAppear;
        }
    }

    public Spine.Animation CachedAnimationIdle
    {
        get
        {
            if (cachedAnimationIdle == null)
            {
                cachedAnimationIdle = chestAnimation.Skeleton.Data.FindAnimation(nameAnimationIdle);
            }

            return cachedAnimationIdle;
        }
    }

    public Spine.Animation CachedAnimationUnlock
    {
        get
        {
            if (cachedAnimationUnlock == null)
            {
                cachedAnimationUnlock = chestAnimation.Skeleton.Data.FindAnimation(nameAnimationUnlock);
            }

            return cachedAnimationUnlock;
        }
    }

    public Spine.Animation CachedAnimationOpen
    {
        get
        {
            if (cachedAnimationOpen == null)
            {
                cachedAnimationOpen = chestAnimation.Skeleton.Data.FindAnimation(nameAnimationOpen);
            }

            return cachedAnimationOpen;
        }
    }

    /// <summary>
    /// The handler compares these by reference with e.Data. This works because FindEvent returns
    /// the same EventData object that the skeleton's events carry.
    /// </summary>
    public Spine.EventData CachedEventAppearEnd
    {
        get
        {
            if (cachedEventAppearEnd == null)
            {
                cachedEventAppearEnd = chestAnimation.Skeleton.Data.FindEvent(nameEventAppearEnd);
            }

            return cachedEventAppearEnd;
        }
    }

    public Spine.EventData CachedEventUnlockStart
    {
        get
        {
            if (cachedEventUnlockStart == null)
            {
                cachedEventUnlockStart = chestAnimation.Skeleton.Data.FindEvent(nameEventUnlockStart);
            }

            return cachedEventUnlockStart;
        }
    }

    public Spine.EventData CachedEventUnlockEnd
    {
        get
        {
            if (cachedEventUnlockEnd == null)
            {
                cachedEventUnlockEnd = chestAnimation.Skeleton.Data.FindEvent(nameEventUnlockEnd);
            }

            return cachedEventUnlockEnd;
        }
    }

    public Spine.EventData CachedEventOpenJumpStart
    {
        get
        {
            if (cachedEventOpenJumpStart == null)
            {
                cachedEventOpenJumpStart = chestAnimation.Skeleton.Data.FindEvent(nameEventOpenJumpStart);
            }
            return cachedEventOpenJumpStart;
        }
    }

    public Spine.EventData CachedEventOpenStartOpen
    {
        get
        {
            if (cachedEventOpenStartOpen == null)
            {
                cachedEventOpenStartOpen = chestAnimation.Skeleton.Data.FindEvent(nameEventOpenStartOpen);
            }

            return cachedEventOpenStartOpen;
        }
    }

    public Spine.EventData CachedEventOpenEndOpen
    {
        get
        {
            if (cachedEventOpenEndOpen == null)
            {
                cachedEventOpenEndOpen = chestAnimation.Skeleton.Data.FindEvent(nameEventOpenEndOpen);
            }

            return cachedEventOpenEndOpen;
        }
    }

    /// <summary>
    /// Captured in Show. It decides which chest buttons appear and which roulette chest type
    /// StartRouletteWithDelay opens.
    /// </summary>
    private bool tutorialPass;

    /// <summary>
    /// The skeleton is initialized here so that Skeleton and State exist before OnEnable subscribes
    /// to State.Event and before any Cached property reads Skeleton.Data. The OnOpenChest
    /// subscription is made once, not per enable, so a result cell can start the unlock even while
    /// this component is disabled.
    /// </summary>
    private void Awake()
    {
        chestAnimation.Initialize(true);
        chestAnimation.InitializeMesh();
        GUIMultiplayerResultCellUser.OnOpenChest += GUIMultiplayerResultCellUser_OnOpenChest;
    }

    /// <summary>
    /// Every subscription here is undone in OnDisable, so re-enabling the component never doubles a
    /// handler.
    /// </summary>
    private void OnEnable()
    {
        buttonSkip.OnClick += ButtonSkip_OnClick;
        buttonGetProposalOnChest.OnClick += ButtonGetProposal_OnClick;
        buttonRateUs.OnClick += ButtonRateUs_OnClick;
        buttonOpenFreeChest.OnClick += ButtonOpenFreeChest_OnClick;

        chestAnimation.State.Event += ChestAnimation_State_Event;

        RouletteManager.OnCharacterWin += RouletteManager_OnCharacterWin;
        RouletteManager.OnCharacterUpgraded += RouletteManager_OnCharacterUpgraded;

        GUIPopup.OnHide += GUIPopup_OnHide;
    }

    private void OnDisable()
    {
        buttonSkip.OnClick -= ButtonSkip_OnClick;
        buttonGetProposalOnChest.OnClick -= ButtonGetProposal_OnClick;
        buttonRateUs.OnClick -= ButtonRateUs_OnClick;
        buttonOpenFreeChest.OnClick -= ButtonOpenFreeChest_OnClick;

        chestAnimation.State.Event -= ChestAnimation_State_Event;
        RouletteManager.OnCharacterWin -= RouletteManager_OnCharacterWin;
        RouletteManager.OnCharacterUpgraded -= RouletteManager_OnCharacterUpgraded;

        GUIPopup.OnHide -= GUIPopup_OnHide;
    }

    /// <summary>
    /// Unity runs Start as a coroutine on its own. Show also starts it again when a league reward
    /// animation is pending. In both cases input is re-enabled after 5 real-time seconds, so the
    /// wait is unaffected by Time.timeScale.
    /// </summary>
    private IEnumerator Start()
    {
        yield return new WaitForSecondsRealtime(5f);
        GUIManager.InputEnable(this);
    }

    /// <summary>
    /// Maps places 1 to 4 to the manager's reward values and gives 0 for any other place. Show adds
    /// this to the user's rating to predict the rating after the match.
    /// </summary>
    private int GetReward(int place)
    {
        MultiplayerGameManager multiplayerGameManager = MultiplayerGameManager.Instance;

        switch (place)
        {
            case 1:
                return multiplayerGameManager.RewardFirstPlace;
            case 2:
                return multiplayerGameManager.RewardSecondPlace;
            case 3:
                return multiplayerGameManager.RewardThirdPlace;
            case 4:
                return multiplayerGameManager.RewardFourthPlace;
            default:
                return 0;
        }
    }

    public void Show()
    {
        isRateUsResult = false;
        // Hiding first makes the panel always animate in from a hidden state, even if Show is
        // called twice.
        showControl.HideImmediately();
        GUIManager.InputDisable(this);
        // The reward work runs inside the callback given to showControl.Show, whereas the chest
        // and button setup below runs right away.
        showControl.Show(obj =>
        {
            MultiplayerRoom room = MultiplayerGameManager.Instance.Room;
            // Finds the local player's entry by matching the connection ID against the room's
            // current ID.
            MultiplayerUserInformation userInformation = room.PlayersInformations.Find(inf => inf.connectionID == room.CurrentID);

            if (userInformation != null)
            {
                NetworkUser user = NetworkUserManager.Instance.CurrentNetworkUser;
                if (user != null)
                {
                    // Example: a rating of 980, place 2 and RewardSecondPlace of 40 give 1020. If
                    // the league manager reports a reward between 980 and 1020, the Start
                    // coroutine re-enables input after 5 seconds.
                    int initalCount = user.Rating;
                    int updatedCount = user.Rating + GetReward(userInformation.place);
                    bool animationAvailable = LeagueProgressRewardManager.Instance.CheckIfRewardAvailable(initalCount, updatedCount);

                    if (animationAvailable)
                    {
                        StartCoroutine(Start());
                    }
                }
            }
            else
            {
                // If the local player has no entry, input is re-enabled at once.
                GUIManager.InputEnable(this);
            }

            MultiplayerUserInformation currentUserInformation = room.GetUserInformation(room.CurrentID);
            // The level's coins are the default. Places 1 to 4 replace them with fixed amounts
            // that are doubled under double coins, for example place 1 gives 200, or 400 when
            // doubled.
            int totalCoins = LevelManager.Instance.CoinsCurrentLevel;

            if (currentUserInformation != null)
            {
                switch (currentUserInformation.place)
                {
                    case 1:
                        totalCoins = 200 * (StatisticsManager.Instance.IsDoubleCoins ? 2 : 1);
                        break;
                    case 2:
                        totalCoins = 100 * (StatisticsManager.Instance.IsDoubleCoins ? 2 : 1);
                        break;
                    case 3:
                        totalCoins = 50 * (StatisticsManager.Instance.IsDoubleCoins ? 2 : 1);
                        break;
                    case 4:
                        totalCoins = 10 * (StatisticsManager.Instance.IsDoubleCoins ? 2 : 1);
                        break;
                }
            }

            // The label is called with true and then with false, the second time with the "+"
            // prefix.
            coinsForLevelLabel.SetValue(totalCoins, true);
            coinsForLevelLabel.SetValue(totalCoins, false, COINS_PREFIX);

            // Coins are credited here, at reveal time, before and regardless of the chest being
            // opened.
            StatisticsManager.Instance.Coins += totalCoins;

            // The HUD counter goes from the pre-reward total, clamped at 0, to the new total. For
            // example, with 150 coins and a reward of 100, it receives 150 and then 250.
            coinsHUDCounter.SetValue(Mathf.Clamp(StatisticsManager.Instance.Coins - totalCoins, 0, int.MaxValue), true);
            coinsHUDCounter.SetValue(StatisticsManager.Instance.Coins, false);

            AudioManager.Instance.PlayAudioWithKey("CoinsCollect");

            CreateSystem("FX_HUD_Coins", coinsHUDIcon.CachedTransform, activeSystems);

            // In Record mode with a delta reward pending, the chest opens by itself one second
            // later if TryGetDeltaReward reports a level-up. In this branch the skip button is not
            // shown.
            if (LeagueProgressRewardManager.Instance.IsDeltaRewardAvailable && MultiplayerGameManager.Instance.CurrentMultiplayerType == MultiplayerType.Record)
            {
                bool leveledUp = LeagueProgressRewardManager.Instance.TryGetDeltaReward();

                if (leveledUp)
                {
                    StartCoroutine(OpenChestWithDelayCoroutine(1f));
                }
            }
            else
            {
                // ShowChestResult disabled the skip button, so it only becomes clickable once its
                // show callback runs.
                skipButtonControl.Show(control =>
                {
                    buttonSkip.enabled = true;
                }, false, true);
            }

        });

        ShowChestResult();

        tutorialPass = StatisticsManager.Instance.TutorialPass;
        // Before the tutorial is passed, only the free chest button is offered and skipping is
        // hidden.
        if (tutorialPass == false)
        {
            StuffUtility.SetObjectActive(buttonGetProposalOnChest.gameObject, false);
            StuffUtility.SetObjectActive(buttonRateUs.gameObject, false);
            StuffUtility.SetObjectActive(buttonSkip.gameObject, false);
            StuffUtility.SetObjectActive(buttonOpenFreeChest.gameObject, true);
        }
        else
        {
            // After the tutorial, either the rate-us button or the video proposal button is shown.
            // The video icon is only shown with the proposal.
            isRateUsResult = ProposalManager.Instance.IsRateUsResult;
            StuffUtility.SetObjectActive(buttonGetProposalOnChest.gameObject, !isRateUsResult);
            StuffUtility.SetObjectActive(buttonRateUs.gameObject, isRateUsResult);
            StuffUtility.SetObjectActive(buttonOpenFreeChest.gameObject, false);
            videoIcon.gameObject.SetActive(!isRateUsResult);
        }
    }

    public void Hide()
    {
    }

    /// <summary>
    /// Starts the same unlock sequence as the chest buttons, after a real-time delay. Input stays
    /// disabled until StartRouletteWithDelay re-enables it.
    /// </summary>
    private IEnumerator OpenChestWithDelayCoroutine(float delay)
    {
        yield return new WaitForSecondsRealtime(delay);
        Analytics.CustomEvent("open_chest");
        GUIManager.InputDisable(this);
        chestAnimation.State.SetAnimation(0, CachedAnimationUnlock, false);
        AudioManager.Instance.PlaySingleAudioWithKey("Prize");
    }

    /// <summary>
    /// Resets the chest and skip controls to hidden, then starts the chest entrance for the current
    /// proposal result.
    /// </summary>
    private void ShowChestResult()
    {
        chestControl.HideImmediately();
        skipButtonControl.HideImmediately();

        buttonSkip.enabled = false;
        AudioManager.Instance.PlayAudioWithKey("ResultScreenRotate");

        ProposalResultType proposalResult = ProposalManager.Instance.CurrentProposalResult;

        // Only these three results spawn and animate the chest. Any other value leaves the chest
        // object as it already is.
        switch (proposalResult)
        {
            case ProposalResultType.VideoChest:
            case ProposalResultType.TutorialChest:
            case ProposalResultType.None:
                chestAnimation.gameObject.SetActive(true);

                CreateSystem("FX_Result_Chest_spawn", chestCellTransform, activeSystemsChest);
                AudioManager.Instance.PlayAudioWithKey("GetCharacterCommon");

                // Resetting to the setup pose clears any pose left from an earlier run. Each
                // Update(0) applies the new state at once, so the first rendered frame is not
                // stale.
                chestAnimation.Skeleton.SetToSetupPose();
                chestAnimation.State.SetAnimation(0, CachedAnimationAppear, false);
                chestAnimation.Update(0);

                // Idle is queued to loop after appear finishes, because a delay of 0 on
                // AddAnimation means it starts when the previous entry ends.
                chestAnimation.State.AddAnimation(0, CachedAnimationIdle, true, 0);
                chestAnimation.Update(0);
                break;
        }
    }

    /// <summary>
    /// Does nothing while the level manager is busy. For the three listed multiplayer types it
    /// stops the game and goes to the main screen; any other type does nothing.
    /// </summary>
    private void ShowNextLevel()
    {
        if (!LevelManager.Instance.IsManagerBusy)
        {
            switch (MultiplayerGameManager.Instance.CurrentMultiplayerType)
            {
                case MultiplayerType.Tutorial:
                case MultiplayerType.Record:
                    GameManager.Instance.StopGame(ScreenType.Main);
                    break;
                case MultiplayerType.WiFi:
                    GameManager.Instance.StopGame(ScreenType.Main);
                    break;
            }
        }
    }

    /// <summary>
    /// Returns null when the name is empty, the parent or list is null, or the manager creates no
    /// system. Otherwise it places the system at the parent's local origin with unit scale, applies
    /// any positive delay, plays it and records it in the given list.
    /// </summary>
    private ParticleSystemHandler CreateSystem(string assetLinkString, Transform parent, System.Collections.Generic.List<ParticleSystemHandler> list, bool loop = false, float delay = 0)
    {
        if (string.IsNullOrEmpty(assetLinkString) == false && parent != null && list != null)
        {
            var system = SingletonMonoBehaviour<ParticleSystemManager>.Instance.CreateSystem(assetLinkString, loop, Vector3.zero, Quaternion.identity, parent, TransformMode.Local);

            if (system != null)
            {
                system.transform.localScale = Vector3.one;

                if (delay > 0)
                {
                    system.SetPlayDelay(delay);
                }

                system.Play();
                list.Add(system);

                return system;
            }
        }

        return null;
    }

    /// <summary>
    /// Chest effects and HUD coin effects are tracked in separate lists.
    /// </summary>
    private System.Collections.Generic.List<ParticleSystemHandler> activeSystemsChest = new System.Collections.Generic.List<ParticleSystemHandler>();
    private System.Collections.Generic.List<ParticleSystemHandler> activeSystems = new System.Collections.Generic.List<ParticleSystemHandler>();

    /// <summary>
    /// After the delay, the overlay callback undoes the open jump: it hides the full-screen back,
    /// returns the chest to the GUI_Elements layer and its local origin, and re-enables input. It
    /// then opens the roulette, with the yellow multiplayer chest used only when the tutorial is
    /// not passed.
    /// </summary>
    private IEnumerator StartRouletteWithDelay(float delay)
    {
        yield return new WaitForSecondsRealtime(delay);
        GUIManager.ShowOverlay(() =>
        {
            fullScreenBack.SetActive(false);
            GUIManager.InputEnable(this);
            chestAnimation.MeshRenderer.sortingLayerName = "GUI_Elements";
            chestAnimation.transform.transform.localPosition = Vector3.zero;
            RouletteManager.Instance.OpenChest(tutorialPass ? RouletteChestType.Multiplayer : RouletteChestType.MultiplayerYellow);
        }, false);
    }

    /// <summary>
    /// Swaps the rate-us button back to the proposal button after a real-time delay and re-enables
    /// input.
    /// </summary>
    private IEnumerator RateUsButtonReplace(float delay)
    {
        yield return new WaitForSecondsRealtime(delay);
        buttonRateUs.gameObject.SetActive(false);
        buttonGetProposalOnChest.gameObject.SetActive(true);
        GUIManager.InputEnable(this);
    }

    /// <summary>
    /// With internet, this blocks input for 5 seconds, records the rate prompt as shown, opens the
    /// store rating and swaps in the proposal button. Because isRateUsResult stays true, the next
    /// press of that button opens the chest without a video.
    /// </summary>
    private void ButtonRateUs_OnClick()
    {
        AudioManager.Instance.PlaySingleAudioWithKey("ButtonPress2");

        if (AdvertisingManager.Instance.IsInternetAvailable)
        {
            GUIManager.InputDisable(this);
            GUIManager.InputEnableAfterDelay(5f, this);
            
            CustomPlayerPrefs.SetBool("Is_Rate_Result_Shown", true, true);
            RateMeManager.Instance.RateItunes();
            buttonRateUs.gameObject.SetActive(false);
            buttonGetProposalOnChest.gameObject.SetActive(true);
        }
        else
        {
            GUIManager.ShowPopup(PopupType.NoInternet);
        }
    }

    private void ButtonSkip_OnClick()
    {
        AudioManager.Instance.PlaySingleAudioWithKey("ButtonPress2");
        ShowNextLevel();
    }

    private void ButtonGetProposal_OnClick()
    {
        AudioManager.Instance.PlaySingleAudioWithKey("ButtonPress2");

        // The rate-us path opens the chest directly and notifies any OnRateUsResult subscribers.
        if (isRateUsResult)
        {
            Analytics.CustomEvent("open_chest");
            GUIManager.InputDisable(this);
            chestAnimation.State.SetAnimation(0, CachedAnimationUnlock, false);
            AudioManager.Instance.PlaySingleAudioWithKey("Prize");

            if (OnRateUsResult != null)
            {
                OnRateUsResult();
            }
        }
        else
        {
            GUIManager.InputDisable(this);
            // Input is re-enabled as soon as the proposal answers, so a popup can be used. On
            // success it is disabled again while the chest unlocks.
            ProposalManager.Instance.GetProposalResult(obj =>
            {
                GUIManager.InputEnable(this);
                if (obj)
                {
                    Analytics.CustomEvent("multiplayer_videowatched");
                    Analytics.CustomEvent("open_chest");
                    GUIManager.InputDisable(this);
                    chestAnimation.State.SetAnimation(0, CachedAnimationUnlock, false);
                    AudioManager.Instance.PlaySingleAudioWithKey("Prize");
                }
                else if (AdvertisingManager.Instance.IsInternetAvailable)
                {
                    GUIManager.ShowPopup(PopupType.NoVideoAvailable);
                }
                else
                {
                    GUIManager.ShowPopup(PopupType.NoInternet);
                }
            });
        }
    }

    /// <summary>
    /// Chains the chest sequence through skeleton events. Appear end starts a looping shine, unlock
    /// start adds lock particles, and unlock end switches to the open animation. Open jump lifts
    /// the chest above the GUI during a screen transition, and start open spawns open particles and
    /// then starts the roulette after 0.7 seconds.
    /// </summary>
    private void ChestAnimation_State_Event(Spine.AnimationState state, int trackIndex, Spine.Event e)
    {
        if (e.Data == CachedEventAppearEnd)
        {
            var shineSystem = CreateSystem("FX_Result_Chest_shine_idle", boneChest.CachedTransform, activeSystemsChest, true);
            if (shineSystem != null)
            {
                // The shine is put on the GUI_Elements layer with sort value 4 and scaled to 0.85
                // so it sits with the chest.
                SingletonMonoBehaviour<ParticleSystemManager>.Instance.SetLayer(shineSystem, SortingLayer.NameToID("GUI_Elements"));
                SingletonMonoBehaviour<ParticleSystemManager>.Instance.SortSystem(shineSystem, 4);
                shineSystem.CachedTransform.localScale = Vector3.one * 0.85f;
            }
        }
        else if (e.Data == CachedEventUnlockStart)
        {
            CreateSystem("FX_Result_Chest_lock_open", boneChest.CachedTransform, activeSystemsChest);
        }
        else if (e.Data == CachedEventUnlockEnd)
        {
            chestAnimation.State.SetAnimation(0, CachedAnimationOpen, false);
        }
        else if (e.Data == CachedEventOpenJumpStart)
        {
            AudioManager.Instance.PlaySingleAudioWithKey("OpenChest");
            // The Overlayer layer and a z of -450 keep the chest drawn above the screen while the
            // close and open transition plays.
            chestAnimation.MeshRenderer.sortingLayerName = "Overlayer";
            Vector3 position = chestAnimation.transform.position;
            position.z = SORTING_ORDER;
            chestAnimation.transform.position = position;
            // The full-screen back is only turned on once the close animation has finished, and
            // then the screen opens again over it.
            GUIManager.CloseAnimation(() =>
            {
                fullScreenBack.SetActive(true);
                GUIManager.OpenAnimation(null, true);
            }, false);
            chestControl.Show(null, false, false);
        }
        else if (e.Data == CachedEventOpenStartOpen)
        {
            CreateSystem("FX_Result_Chest_open", boneChest.CachedTransform, activeSystemsChest);
            StartCoroutine(StartRouletteWithDelay(.7f));
        }
    }

    /// <summary>
    /// Only the hiding of the roulette popup matters. A won character, or a pending
    /// unlocked-character popup, stops the game to the main screen. An upgrade does the same for
    /// the listed types, and anything else falls back to ShowNextLevel, which also respects the
    /// level manager's busy state.
    /// </summary>
    private void GUIPopup_OnHide(GUIPopup popup)
    {
        if (popup.TypePopup == PopupType.Roulette)
        {
            if (winCharaceterInRoulette || AdvertisingManager.Instance.IsNeedCharacterUnlockedPopup)
            {
                GameManager.Instance.StopGame(ScreenType.Main);
            }
            else if (isUpgradeCharacterInRoulette)
            {
                switch (MultiplayerGameManager.Instance.CurrentMultiplayerType)
                {
                    case MultiplayerType.Tutorial:
                    case MultiplayerType.Record:
                        GameManager.Instance.StopGame(ScreenType.Main);
                        break;
                    case MultiplayerType.WiFi:
                        GameManager.Instance.StopGame(ScreenType.Main);
                        break;
                }
            }
            else
            {
                ShowNextLevel();
            }
        }
    }

    /// <summary>
    /// Any non-null ID sets the flag, including an empty string.
    /// </summary>
    private void RouletteManager_OnCharacterWin(string characterID)
    {
        if (characterID != null)
        {
            winCharaceterInRoulette = true;
        }
    }

    /// <summary>
    /// Unlike the win handler, an empty ID is ignored here.
    /// </summary>
    private void RouletteManager_OnCharacterUpgraded(string characterID)
    {
        if (!string.IsNullOrEmpty(characterID))
        {
            isUpgradeCharacterInRoulette = true;
        }
    }

    /// <summary>
    /// Each click marks at most one tutorial phase as finished, always the first unfinished one,
    /// and then starts the same chest unlock as the other buttons.
    /// </summary>
    private void ButtonOpenFreeChest_OnClick()
    {
        AudioManager.Instance.PlaySingleAudioWithKey("ButtonPress2");

        if (!StatisticsManager.Instance.TutorialPassPhase1)
        {
            StatisticsManager.Instance.TutorialPassPhase1 = true;
            Analytics.CustomEvent("tutorial_1_finish");
        }
        else if (!StatisticsManager.Instance.TutorialPassPhase2)
        {
            StatisticsManager.Instance.TutorialPassPhase2 = true;
            Analytics.CustomEvent("tutorial_2_finish");
        }
        else if (!StatisticsManager.Instance.TutorialPassPhase3)
        {
            StatisticsManager.Instance.TutorialPassPhase3 = true;
            Analytics.CustomEvent("tutorial_3_finish");
        }

        Analytics.CustomEvent("open_chest");
        GUIManager.InputDisable(this);
        chestAnimation.State.SetAnimation(0, CachedAnimationUnlock, false);
        AudioManager.Instance.PlaySingleAudioWithKey("Prize");
    }

    /// <summary>
    /// A result cell's open request starts the unlock directly, without the analytics event the
    /// buttons send.
    /// </summary>
    private void GUIMultiplayerResultCellUser_OnOpenChest(GUIMultiplayerResultCellUser obj)
    {
        GUIManager.InputDisable(this);
        chestAnimation.State.SetAnimation(0, CachedAnimationUnlock, false);
        AudioManager.Instance.PlaySingleAudioWithKey("Prize");
    }
}
