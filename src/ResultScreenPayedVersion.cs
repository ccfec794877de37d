/*
 * Runs the level result screen. On show it credits the level's coins, resets the chest skeleton
 * and starts a coroutine that plays the chest appear and star animations, fills in the time labels
 * and coin counters step by step, and finally shows the buttons. Spine events raised by the chest
 * animation drive the rest: they light the stars, switch to the idle loop, and during the open
 * animation lift the chest above the GUI, spawn effects and launch the roulette. Button handlers
 * choose between opening the chest and leaving for the next level or the packs screen, and the
 * roulette popup closing ends the flow. Effects created here are kept in two lists that Update
 * steps with unscaled time and that Hide destroys.
 */
#pragma warning disable 0618
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using com.ootii.Messages;
using Spine;
using Spine.Unity;
using UnityEngine;

public class ResultScreenPayedVersion : GUIScreen
{
	/// <summary>
	/// Used as the world z of the chest while it jumps out, so it sits at that depth while on the
	/// overlay sorting layer.
	/// </summary>
	const float SORTING_ORDER = -450f;
	const string COINS_PREFIX = "+";

	/// <summary>
	/// Static hooks raised at the start of Show and Hide; each call is null-checked, so no
	/// subscriber is required.
	/// </summary>
	public static Action OnResultShow;
	public static Action OnResultHide;

	/// <summary>
	/// Действие при показе кнопки "Get proposal now" с сундуком
	/// </summary>
	public static Action OnRateUsChestShown;

	#region Inspector variables

	[SerializeField] TweenScale mainTween;

	[SerializeField] tk2dSprite star1;
	[SerializeField] tk2dSprite star2;
	[SerializeField] tk2dSprite star3;

	[SerializeField] GUILayouter resultLayouter;
	[SerializeField] GUILayouter chestLayouter;

	[SerializeField] GUIControl swapControl;

	// Пустые layouter-ы для наполнения сундуками.

	[SerializeField] UnityEngine.Transform[] tutorialChestObjects;
	[SerializeField] UnityEngine.Transform[] videoChestObjects;

	[SerializeField] GUILayouter layouterChestFree;
	[SerializeField] GUILayouter layouterChestVideo;
	// ---

	[SerializeField] GUIControl newHighScoreControl;
	[SerializeField] GUIControl buttonControl;
	[SerializeField] GUIControl rewardControl;
	[SerializeField] GUIControl chestControl;

	[SerializeField] GUIControl getProposalButtonControl;

	[SerializeField] tk2dTextMesh headerLabel;

	[SerializeField] GUIDynamicCounter coinsForLevelLabel;
	[SerializeField] tk2dSprite coinsForLevelIcon;
	[SerializeField] tk2dTextMesh yourTimeLabel;
	[SerializeField] tk2dTextMesh bestTimeLabel;
	[SerializeField] GUIDynamicCounter coinsHUDCounter;
	[SerializeField] tk2dSprite coinsHUDIcon;

    /// <summary>
    /// Chest skeleton whose animations and events drive the star display, the chest opening and the
    /// roulette start; the names below are looked up in its skeleton data.
    /// </summary>
    [SerializeField, Header("Proposal")] SkeletonAnimation chestAnimation;
	[SerializeField, SpineAnimation(dataField: "chestAnimation")] string nameAnimationAppear;
	[SerializeField, SpineAnimation(dataField: "chestAnimation")] string nameAnimationIdle;
	[SerializeField, SpineAnimation(dataField: "chestAnimation")] string nameAnimationUnlock;
	[SerializeField, SpineAnimation(dataField: "chestAnimation")] string nameAnimationOpen;

	[SerializeField, SpineAnimation(dataField: "chestAnimation")] string nameAnimatioOneStar;
	[SerializeField, SpineAnimation(dataField: "chestAnimation")] string nameAnimationTwoStars;
	[SerializeField, SpineAnimation(dataField: "chestAnimation")] string nameAnimationThreeStars;

	/// <summary>
	/// Event names are matched against events raised on the chest skeleton's state in
	/// ChestAnimation_State_Event; an event whose name is not found in the data is never matched.
	/// </summary>
	[SerializeField, SpineEvent(dataField: "chestAnimation")] string nameEventStarsEnded;
	[SerializeField, SpineEvent(dataField: "chestAnimation")] string nameEventAppearEnd;
	[SerializeField, SpineEvent(dataField: "chestAnimation")] string nameEventUnlockStart;
	[SerializeField, SpineEvent(dataField: "chestAnimation")] string nameEventUnlockEnd;
	[SerializeField, SpineEvent(dataField: "chestAnimation")] string nameEventOpenJumpStart;
	[SerializeField, SpineEvent(dataField: "chestAnimation")] string nameEventOpenStartOpen;
	[SerializeField, SpineEvent(dataField: "chestAnimation")] string nameEventOpenEndOpen;

	[SerializeField, SpineEvent(dataField: "chestAnimation")] string nameEventStarFirst;
	[SerializeField, SpineEvent(dataField: "chestAnimation")] string nameEventStarSecond;
	[SerializeField, SpineEvent(dataField: "chestAnimation")] string nameEventStarThird;

	/// <summary>
	/// Bone whose transform parents the chest-opening effects.
	/// </summary>
	[SerializeField] SkeletonUtilityBone boneChest;
	[SerializeField] UnityEngine.Transform chestCellTransform;
	/// <summary>
	/// Backdrop shown once the GUI close animation ends during the chest jump, and hidden again on
	/// Show and when the roulette starts.
	/// </summary>
	[SerializeField] GameObject fullScreenBack;

	/// <summary>
	/// Pauses in seconds between the steps of CoroutineShowResult; WaitForSecondsRealtime makes
	/// them independent of Time.timeScale.
	/// </summary>
	[SerializeField, Header("Reward")] float delayRewardScale = 0.1f;
	[SerializeField] float delayRewardForLevel = 0.1f;
	[SerializeField] float delayHUDCoins = 0.2f;

	[SerializeField, Header("Buttons")] float delayButtonFade = 0.1f;
	
	[SerializeField] private Transform lockTransform;

	[SerializeField] tk2dUIItem buttonRestart;
	[SerializeField] tk2dUIItem buttonNext;
	[SerializeField] tk2dUIItem buttonOnlyNext;
	[SerializeField] tk2dUIItem buttonCloseProposal;
	[SerializeField] tk2dUIItem buttonRateUs;
	[SerializeField] GUIControl buttonCloseProposalControl;
    [SerializeField] tk2dSprite coinsLevelReward;
    [SerializeField] GUILayouter buttonRateUsLayouter;
    [SerializeField] GUILayouter buttonGetProposal;
    #endregion

    /// <summary>
    /// Effects created by CreateSystem for the result panel and for the chest. Update steps both
    /// lists while the screen is open, and Hide stops and destroys every entry before clearing
    /// them.
    /// </summary>
    List<ParticleSystemHandler> activeSystems = new List<ParticleSystemHandler>();
	List<ParticleSystemHandler> activeSystemsChest = new List<ParticleSystemHandler>();

	/// <summary>
	/// Reusable buffer for SetTimeToLabel, emptied at the start of each call.
	/// </summary>
	StringBuilder sb = new StringBuilder();
    private GUIComboCounterScreen comboCounterScreen;

	/// <summary>
	/// Read from ProposalManager on each Show; when set, the Next button opens the chest even if no
	/// paid chest is available.
	/// </summary>
	bool isRateUsResult;
	/// <summary>
	/// Captured on Show. It picks the tutorial or video chest objects, the roulette chest type, and
	/// whether a next level sends the player to the packs screen.
	/// </summary>
	bool tutorialPass;
	/// <summary>
	/// Reset on Show and set when the roulette reports a won character; it decides where the
	/// roulette popup's closing leads.
	/// </summary>
	bool winCharaceterInRoulette;
	/// <summary>
	/// Star count of the current level, which selects the star animation after the chest appears.
	/// </summary>
	int stars;

    #region cached animations and events
    /// <summary>
    /// Each cached getter looks its name up in the chest skeleton data on first use and keeps the
    /// result; a null lookup is retried on the next access.
    /// </summary>
    Spine.Animation cachedAnimationAppear;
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

	Spine.Animation cachedAnimationIdle;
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

	Spine.Animation cachedAnimationUnlock;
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

	Spine.Animation cachedAnimationOpen;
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

    Spine.EventData cachedEventAppearEnd;

	/// <summary>
	/// The event caches are compared by reference with each raised event's data, which matches
	/// because both come from the same skeleton data.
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

	Spine.EventData cachedEventStarsEnded;

	public Spine.EventData CachedEventStarsEnded
	{
		get
		{
			if (cachedEventStarsEnded == null)
			{
				cachedEventStarsEnded = chestAnimation.Skeleton.Data.FindEvent(nameEventStarsEnded);
			}

			return cachedEventStarsEnded;
		}
	}

	Spine.EventData cachedEventUnlockStart;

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

	Spine.EventData cachedEventUnlockEnd;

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

	Spine.EventData cachedEventOpenJumpStart;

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

	Spine.EventData cachedEventOpenStartOpen;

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

	Spine.EventData cachedEventOpenEndOpen;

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

	Spine.EventData cachedEventStarFirst;

	public Spine.EventData CachedEventStarFirst
	{
		get
		{
			if (cachedEventStarFirst == null)
			{
				cachedEventStarFirst = chestAnimation.Skeleton.Data.FindEvent(nameEventStarFirst);
			}

			return cachedEventStarFirst;
		}
	}

	Spine.EventData cachedEventStarSecond;

	public Spine.EventData CachedEventStartSecond
	{
		get
		{
			if (cachedEventStarSecond == null)
			{
				cachedEventStarSecond = chestAnimation.Skeleton.Data.FindEvent(nameEventStarSecond);
			}

			return cachedEventStarSecond;
		}
	}

	Spine.EventData cachedEventStarThird;

	public Spine.EventData CachedEventStartThird
	{
		get
		{
			if (cachedEventStarThird == null)
			{
				cachedEventStarThird = chestAnimation.Skeleton.Data.FindEvent(nameEventStarThird);
			}

			return cachedEventStarThird;
		}
	}
    #endregion

	void OnApplicationPause(bool pause)
	{
	}

	/// <summary>
	/// Initializing here gives chestAnimation a state before OnEnable, which subscribes to that
	/// state's Event.
	/// </summary>
	void Awake()
	{
        chestAnimation.Initialize(true);
        chestAnimation.InitializeMesh();
	}

	/// <summary>
	/// Every subscription here is undone one for one in OnDisable; otherwise the static
	/// RouletteManager and GUIPopup events would keep calling into a disabled screen.
	/// </summary>
	void OnEnable()
	{
		buttonRestart.OnClick += ButtonRestart_OnClick;
		buttonNext.OnClick += ButtonNext_OnClick;
		buttonOnlyNext.OnClick += ButtonOnlyNext_OnClick;
		buttonRateUs.OnClick += ButtonRateUs_OnClick;

		chestAnimation.state.Event += ChestAnimation_State_Event;

		RouletteManager.OnCharacterWin += RouletteManager_OnCharacterWin;

		buttonCloseProposal.OnClick += ButtonCloseProposal_OnClick;
		GUIPopup.OnHide += GUIPopup_OnHide;
	}

	void OnDisable()
	{
		buttonRestart.OnClick -= ButtonRestart_OnClick;
		buttonNext.OnClick -= ButtonNext_OnClick;
		buttonOnlyNext.OnClick -= ButtonOnlyNext_OnClick;
		buttonRateUs.OnClick -= ButtonRateUs_OnClick;

		chestAnimation.state.Event -= ChestAnimation_State_Event;

		RouletteManager.OnCharacterWin -= RouletteManager_OnCharacterWin;

		buttonCloseProposal.OnClick -= ButtonCloseProposal_OnClick;
		GUIPopup.OnHide -= GUIPopup_OnHide;
	}

	/// <summary>
	/// Effects are stepped by hand with Time.unscaledDeltaTime, and only while the screen is open,
	/// so each step's length ignores Time.timeScale.
	/// </summary>
	void Update()
	{
		if (IsOpen)
		{
			// particles

			for (int i = 0; i < activeSystems.Count; i++)
			{
				var systemParticle = activeSystems[i];
				if (systemParticle != null)
				{
					systemParticle.Simulate(Time.unscaledDeltaTime, true, false);
				}
			}

			for (int i = 0; i < activeSystemsChest.Count; i++)
			{
				var systemParticle = activeSystemsChest[i];
				if (systemParticle != null)
				{
					systemParticle.Simulate(Time.unscaledDeltaTime, true, false);
				}
			}
		}
	}

	/// <summary>
	/// Resets the screen to its starting state, credits the level's coins and starts
	/// CoroutineShowResult before the base show runs.
	/// </summary>
	public override void Show(Action<GUIControl> onFinished, bool immediately, float delay, bool callInvokes)
	{

        if (OnResultShow != null)
		{
			OnResultShow();
		}

		RefreshSkeletonAnimation(chestAnimation);
		fullScreenBack.SetActive(false);
		AudioManager.Instance.PlayGameplayRadioTheme();

		// Leftover result effects from an earlier showing are destroyed here; chest effects are
		// handled by Hide.
		for (int i = 0; i < activeSystems.Count; i++)
		{
			var systemParticle = activeSystems[i];
			if (systemParticle != null)
			{
				systemParticle.Stop();
				Destroy(systemParticle.gameObject);
				systemParticle = null;
			}
		}

		star1.gameObject.SetActive(false);
		star2.gameObject.SetActive(false);
		star3.gameObject.SetActive(false);

		activeSystems.Clear();

        // Clearing the tracks and returning to the setup pose removes any open or idle animation
        // left from the last showing, so the appear animation starts clean.
        chestAnimation.State.ClearTracks();
		chestAnimation.Skeleton.SetToSetupPose();

        // The header is a localized prefix, the level number and a localized postfix; for level 7
        // that is the prefix text, then 7, then the postfix text.
        StringBuilder sb = new StringBuilder();
        sb.Append(LocalisationManager.Instance.GetTextByKey("ui.result.level.prefix"));
        sb.Append(LevelManager.Instance.CurrentLevelNumber);
        sb.Append(LocalisationManager.Instance.GetTextByKey("ui.result.level.postfix"));

        headerLabel.text = sb.ToString();

		resultLayouter.gameObject.SetActive(true);

		winCharaceterInRoulette = false;

		tutorialPass = StatisticsManager.Instance.TutorialPass;

		// Only one chest set is visible: the tutorial objects before the tutorial is passed, the
		// video objects after.
		foreach (var objectChest in tutorialChestObjects)
		{
			objectChest.gameObject.SetActive(tutorialPass == false);
		}
		foreach (var objectChest in videoChestObjects)
		{
			objectChest.gameObject.SetActive(tutorialPass);
		}
		// Rate-us mode shows the rate button in place of the get-proposal button; otherwise the
		// get-proposal button is shown.
		isRateUsResult = ProposalManager.Instance.IsRateUsResult;
		if (isRateUsResult)
		{
			buttonRateUsLayouter.gameObject.SetActive(isRateUsResult);
			buttonGetProposal.gameObject.SetActive(!isRateUsResult);
		}
		else 
		{
            buttonRateUsLayouter.gameObject.SetActive(false);
            buttonGetProposal.gameObject.SetActive(true);
        }

		// Controls are hidden instantly so that CoroutineShowResult can reveal them one by one.
		mainTween.SetBeginStateImmediately();
		swapControl.HideImmediately();
		newHighScoreControl.HideImmediately();
		buttonControl.HideImmediately();
		rewardControl.HideImmediately();

        // Level and combo coins are credited now, before any animation, and the coroutine counts
        // up from the old balance. Example: 100 held plus 20 level and 5 combo coins stores 125,
        // and the HUD counter starts at 100.
        StatisticsManager.Instance.Coins += LevelManager.Instance.CoinsCurrentLevel + LevelManager.Instance.CoinsTrickCurrentLevel;
        comboCounterScreen = GUIManager.GUIComboCounter;

        StartCoroutine(CoroutineShowResult());

		base.Show(onFinished, immediately, delay, callInvokes);
		// The close-proposal button is shown only once the tutorial is passed, and its click is
		// enabled when that show finishes.
		if (StatisticsManager.Instance.TutorialPass)
		{
			buttonCloseProposalControl.Show((control) =>
			{
				buttonCloseProposal.enabled = true;
			}, false, true);
		}
	}

	/// <summary>
	/// Stopping all coroutines cancels a result sequence or roulette delay still in progress, so
	/// none of its later steps run after hiding.
	/// </summary>
	public override void Hide(Action<GUIControl> onFinished, bool immediately, float delay, bool callInvokes)
	{
		if (OnResultHide != null)
		{
			OnResultHide();
		}
		chestControl.Hide();

		StopAllCoroutines();

		for (int i = 0; i < activeSystems.Count; i++)
		{
			var systemParticle = activeSystems[i];
			if (systemParticle != null)
			{
				systemParticle.Stop();
				Destroy(systemParticle.gameObject);
				systemParticle = null;
			}
        }

        activeSystems.Clear();

		for (int i = 0; i < activeSystemsChest.Count; i++)
		{
			var systemParticle = activeSystemsChest[i];
			if (systemParticle != null)
			{
				systemParticle.Stop();
				Destroy(systemParticle.gameObject);
				systemParticle = null;
			}
		}

		activeSystemsChest.Clear();

		mainTween.SetBeginState();

		base.Hide(onFinished, immediately, delay, callInvokes);
	}

	/// <summary>
	/// Builds one time line in the shared buffer: the localized prefix, the time with one decimal,
	/// then the game mode postfix. The best-time label uses PreviousBestScore and falls back to the
	/// current result when that is negative; e.g. -1 previous and 12.34 current prints 12.3. Any
	/// other label gets the your-time prefix and the current result.
	/// </summary>
	void SetTimeToLabel(tk2dTextMesh label)
	{
		if (sb.Length > 0)
		{
			sb.Remove(0, sb.Length);
		}

		string prefix = null;
		float time = 0f;

		if (label == bestTimeLabel)
		{
			prefix = LocalisationManager.Instance.GetTextByKey("ui.result.best.time.prefix");
			time = LevelManager.Instance.PreviousBestScore;

			if (time < 0)
			{
				time = LevelManager.Instance.CurrentLevelResult;
			}
        }
        else
		{
            prefix = LocalisationManager.Instance.GetTextByKey("ui.result.your.time.prefix");
            time = LevelManager.Instance.CurrentLevelResult;
        }

		sb.Append(prefix);
		sb.Append(time.ToString("F1"));

		sb.Append(LevelManager.Instance.CurrentGameModeLocalizationPostfix);

		label.text = sb.ToString();
    }

    /// <summary>
    /// Resets a skeleton to its setup pose, guarded against a null component or skeleton.
    /// </summary>
    void RefreshSkeletonAnimation(SkeletonAnimation skeletonAnimation)
    {
        if (skeletonAnimation != null && skeletonAnimation.Skeleton != null)
        {
            skeletonAnimation.Skeleton.SetToSetupPose();
        }
    }

    /// <summary>
    /// Main result sequence. Each wait uses real time, and Hide stops the sequence at whatever step
    /// it has reached.
    /// </summary>
    IEnumerator CoroutineShowResult()
	{
		// Show has already added both of these to StatisticsManager.Coins.
		int coins = LevelManager.Instance.CoinsCurrentLevel;
		int comboCoins = LevelManager.Instance.CoinsTrickCurrentLevel; // монеты с комбо

		mainTween.SetEndState();

		coinsForLevelLabel.SetValue(coins, true);
		// Starting the HUD at the balance minus this level's coins lets the later SetValue count
		// up to the new total.
		coinsHUDCounter.SetValue(StatisticsManager.Instance.Coins - coins - comboCoins, true);

		SetTimeToLabel(yourTimeLabel);
		SetTimeToLabel(bestTimeLabel);

		this.stars = LevelManager.Instance.CurrentLevelStars;

		var starsGet = LevelManager.Instance.CurrentLevelStarsGet;

		// The star animation starts only after the appear animation completes; a star count
		// outside 1 to 3 starts none.
		TrackEntry track = chestAnimation.state.SetAnimation(0, nameAnimationAppear, loop: false);

		yield return new WaitForSpineAnimationComplete(track);

		switch (this.stars)
		{
			case 1:
				chestAnimation.state.SetAnimation(0, nameAnimatioOneStar, loop: false);
				break;
			case 2:
				chestAnimation.state.SetAnimation(0, nameAnimationTwoStars, loop: false);
				break;
			case 3:
				chestAnimation.state.SetAnimation(0, nameAnimationThreeStars, loop: false);
				break;
		}

		var curLevelResult = LevelManager.Instance.CurrentLevelResult;
		var bestLevelResult = LevelManager.Instance.PreviousBestScore;

		if (LevelManager.Instance.IsBestScore)
		{
			newHighScoreControl.Show();
		}

		yield return new WaitForSecondsRealtime(delayRewardScale);

		// Read once and reused after the coin steps. Any type other than None requests the
		// proposal popup here, and any type except Rate triggers ShowADResult later.
		ProposalPopupType typePopupProposal = ProposalManager.Instance.CurrentProposalPopup;

		if (typePopupProposal != ProposalPopupType.None)
		{
			ProposalManager.Instance.GetProposalPopup();
		}

		rewardControl.Show();

        yield return new WaitForSecondsRealtime(.3f);

		// Looping effect on the level coin icon, kept in activeSystems until Hide.
		CreateSystem("FX_Game_TryPreview_lamp", coinsForLevelIcon.CachedTransform, activeSystems, true);

		yield return new WaitForSecondsRealtime(delayRewardForLevel);

		// Coin animations run only when level coins are positive, and the combo part only if the
		// combo counter screen holds a reward. The combo coin tweens from the HUD effect to the
		// reward icon; after the tween's duration the label shows level plus combo coins, e.g. 20
		// + 5 shows 25.
		if (coins > 0)
		{
			coinsForLevelLabel.SetValue(coins, false, "+");
			yield return new WaitForSecondsRealtime(.5f);
            if (comboCounterScreen.TotalReward > 0)
            {
                AudioManager.Instance.PlayAudioWithKey("CoinsFew", null);

                comboCounterScreen.PLayFlashEffect(comboCounterScreen.HUDEffectTransform);
                comboCounterScreen.SetEffectPositionTweener(coinsLevelReward.transform);
                comboCounterScreen.Reset();
                yield return new WaitForSecondsRealtime(comboCounterScreen.TweenerPosition.duration);
                comboCounterScreen.HideCoin();

				comboCounterScreen.PLayFlashEffect(coinsLevelReward.transform);
                coinsForLevelLabel.SetValue(coins + comboCoins, false, null);
            }

            yield return new WaitForSecondsRealtime(delayHUDCoins);

			AudioManager.Instance.PlayAudioWithKey("CoinsCollect", null);
			
            // The HUD counter now moves to the credited balance.
            coinsHUDCounter.SetValue(StatisticsManager.Instance.Coins, false);
			CreateSystem("FX_HUD_Coins", coinsHUDIcon.CachedTransform, activeSystems);
		}

		if (typePopupProposal != ProposalPopupType.Rate)
		{
			ProposalManager.Instance.ShowADResult();
		}

		yield return new WaitForSecondsRealtime(delayButtonFade);

		// buttonControl is shown last, after every reward step.
		buttonControl.Show();
	}
	#region Show Level
	/// <summary>
	/// Does nothing while LevelManager is busy. If there is a next level, it becomes the current
	/// level; then a passed tutorial returns to the packs screen, otherwise the next game starts.
	/// Without a next level it goes to the packs screen.
	/// </summary>
	void ShowNextLevel()
	{
		if (LevelManager.Instance.IsManagerBusy == false)
		{
			if (string.IsNullOrEmpty(LevelManager.Instance.NextLevelID) == false)
			{
				LevelManager.Instance.CurrentLevelID = LevelManager.Instance.NextLevelID;

				if (tutorialPass)
				{
					GameManager.Instance.StopGame(ScreenType.Packs);
				}
				else
				{
					GameManager.Instance.NextGame();
				}

			}
			else
			{
				GameManager.Instance.StopGame(ScreenType.Packs);
			}
		}
	}
	#endregion

	/// <summary>
	/// Spawns an effect at the local origin of parent with unit scale, plays it and adds it to
	/// list, so Update steps it and Hide destroys it. It returns null and adds nothing for an empty
	/// name, a null parent or list, or when the manager returns no system.
	/// </summary>
	ParticleSystemHandler CreateSystem(string assetLinkString, Transform parent, List<ParticleSystemHandler> list, bool loop = false, float delay = 0)
	{
		if (string.IsNullOrEmpty(assetLinkString) == false && parent != null && list != null)
		{
			var system = ParticleSystemManager.Instance.CreateSystem(assetLinkString, loop, Vector3.zero, Quaternion.identity, parent, TransformMode.Local);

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
	/// Runs after the open animation ends. Once the overlay appears it hides the backdrop and
	/// restores input. It then moves the chest back to its local origin and returns it and both
	/// time labels to the GUI sorting layer. Finally it opens the tutorial chest if the tutorial is
	/// not yet passed, and the season chest otherwise.
	/// </summary>
	IEnumerator StartRouletteWithDelay(float delay)
	{
		yield return new WaitForSecondsRealtime(delay);

		GUIManager.ShowOverlay(() =>
		{
			fullScreenBack.SetActive(false);
			GUIManager.InputEnable(this);

			chestAnimation.transform.transform.localPosition = Vector3.zero;
			ChangeSortingLayer(chestAnimation.gameObject, "GUI_Elements");
			ChangeSortingLayer(yourTimeLabel.gameObject, "GUI_Elements");
			ChangeSortingLayer(bestTimeLabel.gameObject, "GUI_Elements");
			RouletteManager.Instance.OpenChest(tutorialPass ? RouletteChestType.Tutorial : RouletteChestType.Season);
		}, false);
	}

	/// <summary>
	/// Changes only a MeshRenderer on the object itself; objects without one, and child objects,
	/// are left as they are.
	/// </summary>
	void ChangeSortingLayer(GameObject go, string layerName)
	{
		var meshRenderer = go.GetComponent<MeshRenderer>();

		if (meshRenderer != null)
		{
			meshRenderer.sortingLayerName = layerName;
		}
	}

	#region Buttons
	void ButtonLevels_OnClick()
	{
		AudioManager.Instance.PlaySingleAudioWithKey("ButtonPress2");

		if (LevelManager.Instance.IsManagerBusy == false)
		{
			GameManager.Instance.StopGame(ScreenType.Packs);
		}
	}

	/// <summary>
	/// Ignored while LevelManager is busy.
	/// </summary>
	void ButtonRestart_OnClick()
	{
		AudioManager.Instance.PlaySingleAudioWithKey("ButtonPress2");

		if (LevelManager.Instance.IsManagerBusy == false)
		{
			GameManager.Instance.RestartGame();
		}
	}

	/// <summary>
	/// Opens the chest when a paid chest is available or this is a rate-us result; otherwise goes
	/// straight to the next level.
	/// </summary>
	void ButtonNext_OnClick()
	{
        comboCounterScreen.SetBeginState();
		AudioManager.Instance.PlaySingleAudioWithKey("ButtonPress2");

		if (ProposalManager.Instance.IsPayedChestAvalaible || isRateUsResult)
		{
			OpenChest();
		}
		else
		{
			ShowNextLevel();
		}
	}

	/// <summary>
	/// Opens the chest without the availability checks of the Next button.
	/// </summary>
	void ButtonOnlyNext_OnClick()
	{
		comboCounterScreen.SetBeginState();
		AudioManager.Instance.PlaySingleAudioWithKey("ButtonPress2");
		OpenChest();
	}
	/// <summary>
	/// Input stays disabled from here until StartRouletteWithDelay re-enables it, and the open
	/// animation's events run the rest. The chest-given flag is stored under the level ID as soon
	/// as the animation starts.
	/// </summary>
	void OpenChest()
	{
		RefreshSkeletonAnimation(chestAnimation);
		AudioManager.Instance.PlaySingleAudioWithKey("ButtonPress2");
		GUIManager.InputDisable(this);
		RefreshSkeletonAnimation(chestAnimation);

		// The open animation replaces whatever runs on track 0, including the idle loop.
		chestAnimation.state.SetAnimation(0, CachedAnimationOpen, loop: false);
		AudioManager.Instance.PlaySingleAudioWithKey("Prize");

		CustomPlayerPrefs.SetBool("IsChestGivenLavel_" + LevelManager.Instance.CurrentLevelID, true);
	}

	void ButtonCloseProposal_OnClick()
	{
		AudioManager.Instance.PlaySingleAudioWithKey("ButtonPress2");

		ShowNextLevel();
	}

	/// <summary>
	/// Dispatches chest skeleton events by comparing their data with the cached event data. Each
	/// star event lights one star, and the stars-ended event starts the idle loop. The three open
	/// events lift the chest above the GUI, spawn the opening effects and schedule the roulette.
	/// </summary>
	void ChestAnimation_State_Event(Spine.AnimationState state, int trackIndex, Spine.Event e)
	{
		if (e.Data == CachedEventStarFirst)
		{
			star1.gameObject.SetActive(true);
			AudioManager.Instance.PlayAudioWithKey("UnlockLevel2");
		}
		else if (e.Data == CachedEventStartSecond)
		{
			star2.gameObject.SetActive(true);
			AudioManager.Instance.PlayAudioWithKey("UnlockLevel2");
		}
		else if (e.Data == CachedEventStartThird)
		{
			star3.gameObject.SetActive(true);
			AudioManager.Instance.PlayAudioWithKey("UnlockLevel2");
		}
		else if (e.Data == CachedEventStarsEnded)
		{
			chestAnimation.state.SetAnimation(0, CachedAnimationIdle, loop: true);
		}
		else if (e.Data == CachedEventOpenJumpStart)
		{
			AudioManager.Instance.PlaySingleAudioWithKey("OpenChest");
			// The chest and both time labels move to the overlay layer and the chest to z
			// SORTING_ORDER, so they stay in front while the GUI closes behind them and the
			// backdrop appears.
			ChangeSortingLayer(chestAnimation.gameObject, "Overlayer");
			ChangeSortingLayer(yourTimeLabel.gameObject, "Overlayer");
			ChangeSortingLayer(bestTimeLabel.gameObject, "Overlayer");
			Vector3 position = chestAnimation.transform.position;
			position.z = SORTING_ORDER;
			chestAnimation.transform.position = position;
			GUIManager.CloseAnimation(() =>
			{
				fullScreenBack.SetActive(true);
				GUIManager.OpenAnimation();
			});
			chestControl.Show();
		}
		else if (e.Data == CachedEventOpenStartOpen)
		{
			// Stars are hidden as the lid opens, and two effects are attached to the chest bone.
			star1.gameObject.SetActive(false);
			star2.gameObject.SetActive(false);
			star3.gameObject.SetActive(false);

			CreateSystem("FX_ChestOpen", boneChest.CachedTransform, activeSystemsChest);
			CreateSystem("FX_Result_Chest_open_02", boneChest.CachedTransform, activeSystemsChest);
		}
		else if (e.Data == CachedEventOpenEndOpen)
		{
			// The roulette opens 0.7 seconds of real time after the open animation's end event.
			StartCoroutine(StartRouletteWithDelay(0.7f));
		}
	}
	#endregion

	/// <summary>
	/// Reacts only to the roulette popup closing: a won character ends the game to the main screen,
	/// and anything else continues to the next level.
	/// </summary>
	void GUIPopup_OnHide(GUIPopup popup)
	{
		if (popup.TypePopup == PopupType.Roulette)
		{
			if (winCharaceterInRoulette)
			{
				GameManager.Instance.StopGame(ScreenType.Main);
			}
			else
			{
                ShowNextLevel();
			}
		}
	}

	#region Roulette
	/// <summary>
	/// Any non-null character ID marks a win for the current showing; the flag is reset only in
	/// Show.
	/// </summary>
	void RouletteManager_OnCharacterWin(string characterID)
	{
		if (characterID != null)
		{
			winCharaceterInRoulette = true;
		}
	}
	#endregion

	/// <summary>
	/// Without internet a NoInternet popup appears and nothing else changes. With it,
	/// OnRateUsChestShown subscribers are notified, rating is requested, and the rate button is
	/// swapped back for the get-proposal button before buttonControl is shown. isRateUsResult stays
	/// set, so Next then opens the chest.
	/// </summary>
	void ButtonRateUs_OnClick()
	{
		AudioManager.Instance.PlaySingleAudioWithKey("ButtonPress2");

		if (AdvertisingManager.Instance.IsInternetAvailable)
		{
			if (OnRateUsChestShown != null)
			{
				OnRateUsChestShown();
			}
			RateMeManager.Instance.RateItunes();
			getProposalButtonControl.Hide();
			buttonGetProposal.gameObject.SetActive(true);
			buttonRateUsLayouter.gameObject.SetActive(false);
			buttonControl.Show();
		}
		else
		{
			GUIManager.ShowPopup(PopupType.NoInternet);
		}

    }


}
