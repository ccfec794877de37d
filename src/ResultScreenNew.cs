/*
 * The screen shown after a level is finished, and the flow that follows it up to the chest
 * roulette. Show resets the layout and builds the header, then starts CoroutineShowResult. That
 * coroutine reveals the earned stars one by one using real-time waits, claims the challenge reward
 * at three stars, animates the coins and finally shows the buttons. The next buttons either leave
 * for the packs or main screen, or swap to the chest layout through ShowChestResult. A successful
 * proposal or rate-us click plays the chest unlock animation, and its Spine events chain the open
 * animation, the effects and the delayed roulette. Effects from CreateSystem are kept in two
 * lists, advanced by hand in Update and destroyed in Hide.
 */
using UnityEngine;
using System.Collections;
using Spine.Unity;
using Spine;
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine.Analytics;

public class ResultScreenNew : GUIScreen {
	/// <summary>
	/// Assigned as the world z coordinate of the chest when the OpenJumpStart Spine event fires; it
	/// is a position value, not a renderer sorting order.
	/// </summary>
	private const float SORTING_ORDER = -450f;

	/// <summary>
	/// Passed to coinsForLevelLabel so the level reward shows with a leading plus sign.
	/// </summary>
	private const string COINS_PREFIX = "+";

	// Events
	public static Action OnResultShow;
	/// <summary>
	/// Raised first in Hide, before coroutines are stopped and effects are destroyed; OnResultShow
	/// is likewise raised before Show resets anything.
	/// </summary>
	public static Action OnResultHide;
	/// <summary>
	/// Raised only from ButtonRateUs_OnClick, and only when the internet is available, just before
	/// the rating page is opened.
	/// </summary>
	public static Action OnRateUsChestShown;

	// Settings
	[SerializeField]
	private float delayBetweenStars = 0.3f;
	/// <summary>
	/// Gap between a star's appear effect and the switch of its sprite to the active one, at which
	/// point its looping idle effect starts.
	/// </summary>
	[SerializeField]
	private float delayIdleStars = 0.1f;
	[HeaderAttribute("Reward")]
	[SerializeField]
	private float delayRewardScale = 0.1f;
	/// <summary>
	/// Wait after the looping lamp effect starts on the coin icon, before the coin step begins.
	/// </summary>
	[SerializeField]
	private float delayRewardForLevel = 0.1f;
	/// <summary>
	/// Wait after the claimed-label flip, before the collect sound and the HUD counter update.
	/// </summary>
	[SerializeField]
	private float delayHUDCoins = 0.2f;
	[HeaderAttribute("Buttons")]
	[SerializeField]
	private float delayButtonFade = 0.1f;

	// Layouts
	[SerializeField]
	private TweenScale mainTween;
	[SerializeField]
	private GUILayouter resultLayouter;
	[SerializeField]
	private GUILayouter chestLayouter;

	// Controls
	[SerializeField]
	private GUIControl swapControl;
	[SerializeField]
	private Transform[] tutorialChestObjects;
	[SerializeField]
	private Transform[] videoChestObjects;
	[SerializeField]
	private GUIControl buttonControl;
	[SerializeField]
	private GUIControl rewardControl;
	[SerializeField]
	private GUIControl getProposalButtonControl;
	[SerializeField]
	private GUIControl chestControl;
	[SerializeField]
	private GUIControl labelScaleControl;

	// Elements
	[SerializeField]
	private tk2dTextMesh headerLabel;
	[SerializeField]
	[HeaderAttribute("Flag")]
	private tk2dSprite leftStar;
	[SerializeField]
	private tk2dSprite middleStar;
	[SerializeField]
	private tk2dSprite rightStar;
	/// <summary>
	/// All three stars are reset to nameSpriteDisable at the start of each reveal, and each earned
	/// star switches to nameSpriteActive.
	/// </summary>
	[SpriteName("leftStar")]
	[SerializeField]
	private string nameSpriteActive;
	[SpriteName("leftStar")]
	[SerializeField]
	private string nameSpriteDisable;
	[SerializeField]
	private GUIDynamicCounter coinsForLevelLabel;
	[SerializeField]
	private tk2dSprite coinsForLevelIcon;
	[SerializeField]
	private GameObject chalengeRewardLabel;
	[SerializeField]
	private GameObject claimedChallengeRewardLabel;
	[SerializeField]
	private GUIDynamicCounter coinsHUDCounter;
	[SerializeField]
	private tk2dSprite coinsHUDIcon;
	[SerializeField]
	[HeaderAttribute("Proposal")]
	private SkeletonAnimation chestAnimation;
    /// <summary>
    /// This and the following Spine animation and event names are resolved lazily into the cached
    /// fields by the Cached properties below.
    /// </summary>
    [SerializeField]
    [SpineAnimation(dataField: "chestAnimation")]
    private string nameAnimationAppear;
    [SerializeField]
    [SpineAnimation(dataField: "chestAnimation")]
    private string nameAnimationIdle;
    [SerializeField]
    [SpineAnimation(dataField: "chestAnimation")]
	private string nameAnimationUnlock;
    [SerializeField]
    [SpineAnimation(dataField: "chestAnimation")]
	private string nameAnimationOpen;
    [SerializeField]
    [SpineEvent(dataField: "chestAnimation")]
	private string nameEventAppearEnd;
    [SerializeField]
    [SpineEvent(dataField: "chestAnimation")]
	private string nameEventUnlockStart;
    [SerializeField]
    [SpineEvent(dataField: "chestAnimation")]
	private string nameEventUnlockEnd;
    [SerializeField]
    [SpineEvent(dataField: "chestAnimation")]
	private string nameEventOpenJumpStart;
    [SerializeField]
    [SpineEvent(dataField: "chestAnimation")]
	private string nameEventOpenStartOpen;
    [SerializeField]
    [SpineEvent(dataField: "chestAnimation")]
	private string nameEventOpenEndOpen;
	[SerializeField]
	private SkeletonUtilityBone boneChest;
	[SerializeField]
	private Transform chestCellTransform;
	[SerializeField]
	private GameObject fullScreenBack;
	[SerializeField]
	private tk2dUIItem buttonRestart;
	[SerializeField]
	private tk2dUIItem buttonNext;
	[SerializeField]
	private tk2dUIItem buttonOnlyNext;
	[SerializeField]
	private tk2dUIItem buttonRateUs;
	[SerializeField]
	private tk2dUIItem buttonGetProposal;
	[SerializeField]
	private tk2dUIItem buttonGetProposalOnChest;
	[SerializeField]
	private tk2dUIItem buttonRateUsOnChest;
	[SerializeField]
	private tk2dUIItem buttonCloseProposal;
	[SerializeField]
	private GUIControl buttonCloseProposalControl;
	[SerializeField]
	private tk2dSprite coinsLevelReward;

	/// <summary>
	/// A null entry means the lookup has not succeeded yet, so a name missing from the skeleton
	/// data is searched again on every access.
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
	/// activeSystems holds the result effects (stars, lamp, coins) and is emptied in both Show and
	/// Hide; activeSystemsChest holds the chest effects and is emptied only in Hide.
	/// </summary>
	private List<ParticleSystemHandler> activeSystems = new List<ParticleSystemHandler>();
	private List<ParticleSystemHandler> activeSystemsChest = new List<ParticleSystemHandler>();

	private bool tutorialPass = false;

	/// <summary>
	/// Reset in Show, set by RouletteManager_OnCharacterWin, and read in GUIPopup_OnHide to pick
	/// the screen that follows the roulette.
	/// </summary>
	private bool winCharaceterInRoulette;

	/// <summary>
	/// Each Cached property looks up its Spine data by name in chestAnimation's skeleton data on
	/// first use, so chestAnimation must already be initialized, which Awake does.
	/// </summary>
	public Spine.Animation CachedAnimationAppear
	{
		get {
			if (cachedAnimationAppear == null) {
				cachedAnimationAppear = chestAnimation.Skeleton.Data.FindAnimation(nameAnimationAppear);
			}

			return cachedAnimationAppear;
		}
	}

	public Spine.Animation CachedAnimationIdle
	{
		get {
			if (cachedAnimationIdle == null) {
				cachedAnimationIdle = chestAnimation.Skeleton.Data.FindAnimation(nameAnimationIdle);
			}

			return cachedAnimationIdle;
		}
	}

	public Spine.Animation CachedAnimationUnlock
	{
		get {
			if (cachedAnimationUnlock == null) {
				cachedAnimationUnlock = chestAnimation.Skeleton.Data.FindAnimation(nameAnimationUnlock);
			}

			return cachedAnimationUnlock;
		}
	}

	public Spine.Animation CachedAnimationOpen
	{
		get {
			if (cachedAnimationOpen == null) {
				cachedAnimationOpen = chestAnimation.Skeleton.Data.FindAnimation(nameAnimationOpen);
			}

			return cachedAnimationOpen;
		}
	}

	/// <summary>
	/// The cached EventData objects are compared by reference against e.Data in
	/// ChestAnimation_State_Event to tell which chest event fired.
	/// </summary>
	public EventData CachedEventAppearEnd
	{
		get {
			if (cachedEventAppearEnd == null) {
				cachedEventAppearEnd = chestAnimation.Skeleton.Data.FindEvent(nameEventAppearEnd);
			}

			return cachedEventAppearEnd;
		}
	}

	public EventData CachedEventUnlockStart
	{
		get {
			if (cachedEventUnlockStart == null) {
				cachedEventUnlockStart = chestAnimation.Skeleton.Data.FindEvent(nameEventUnlockStart);
			}

			return cachedEventUnlockStart;
		}
	}

	public EventData CachedEventUnlockEnd
	{
		get {
			if (cachedEventUnlockEnd == null) {
				cachedEventUnlockEnd = chestAnimation.Skeleton.Data.FindEvent(nameEventUnlockEnd);
			}

			return cachedEventUnlockEnd;
		}
	}

	public EventData CachedEventOpenJumpStart
	{
		get {
			if (cachedEventOpenJumpStart == null) {
				cachedEventOpenJumpStart = chestAnimation.Skeleton.Data.FindEvent(nameEventOpenJumpStart);
			}

			return cachedEventOpenJumpStart;
		}
	}

	public EventData CachedEventOpenStartOpen
	{
		get {
			if (cachedEventOpenStartOpen == null) {
				cachedEventOpenStartOpen = chestAnimation.Skeleton.Data.FindEvent(nameEventOpenStartOpen);
			}

			return cachedEventOpenStartOpen;
		}
	}

	public EventData CachedEventOpenEndOpen
	{
		get {
			if (cachedEventOpenEndOpen == null) {
				cachedEventOpenEndOpen = chestAnimation.Skeleton.Data.FindEvent(nameEventOpenEndOpen);
			}

			return cachedEventOpenEndOpen;
		}
	}

	/// <summary>
	/// The skeleton and its state are built here, so that Skeleton.Data and State exist before
	/// OnEnable subscribes to State.Event and before any cached lookup runs.
	/// </summary>
	private void Awake() {
		chestAnimation.Initialize(true);
		chestAnimation.InitializeMesh();
	}

	/// <summary>
	/// Both proposal buttons share one handler, and both rate-us buttons share another. The static
	/// RouletteManager and GUIPopup events are detached again in OnDisable, so a disabled screen
	/// never reacts to them.
	/// </summary>
	private void OnEnable() {
		buttonRestart.OnClick += ButtonRestart_OnClick;
		buttonNext.OnClick += ButtonNext_OnClick;
		buttonOnlyNext.OnClick += ButtonOnlyNext_OnClick;
        buttonGetProposal.OnClick += ButtonGetProposal_OnClick;
        buttonGetProposalOnChest.OnClick += ButtonGetProposal_OnClick;
        buttonRateUs.OnClick += ButtonRateUs_OnClick;
        buttonRateUsOnChest.OnClick += ButtonRateUs_OnClick;
        buttonCloseProposal.OnClick += ButtonCloseProposal_OnClick;
		chestAnimation.State.Event += ChestAnimation_State_Event;
		RouletteManager.OnCharacterWin += RouletteManager_OnCharacterWin;
		GUIPopup.OnHide += GUIPopup_OnHide;
	}

	private void OnDisable() {
		buttonRestart.OnClick -= ButtonRestart_OnClick;
		buttonNext.OnClick -= ButtonNext_OnClick;
		buttonOnlyNext.OnClick -= ButtonOnlyNext_OnClick;
        buttonGetProposal.OnClick -= ButtonGetProposal_OnClick;
        buttonGetProposalOnChest.OnClick -= ButtonGetProposal_OnClick;
        buttonRateUs.OnClick -= ButtonRateUs_OnClick;
        buttonRateUsOnChest.OnClick -= ButtonRateUs_OnClick;
        buttonCloseProposal.OnClick -= ButtonCloseProposal_OnClick;
		chestAnimation.State.Event -= ChestAnimation_State_Event;
		RouletteManager.OnCharacterWin -= RouletteManager_OnCharacterWin;
		GUIPopup.OnHide -= GUIPopup_OnHide;
	}

	/// <summary>
	/// While open, every tracked effect is advanced by the unscaled frame time, so effects keep
	/// pace with the real-time waits in the coroutines. Null entries are skipped.
	/// </summary>
	private void Update() {
		if (IsOpen)
		{
			for (int i = 0; i < activeSystems.Count; i++) {
				ParticleSystemHandler system = activeSystems[i];
				if (system != null) {
					system.Simulate(Time.unscaledDeltaTime, true, false);
				}
			}

			for (int i = 0; i < activeSystemsChest.Count; i++) {
				ParticleSystemHandler system = activeSystemsChest[i];
				if (system != null) {
					system.Simulate(Time.unscaledDeltaTime, true, false);
				}
			}
		}
	}

	/// <summary>
	/// All state is reset before the reveal coroutine starts and before base.Show runs, so the
	/// reveal always begins from hidden controls and disabled stars.
	/// </summary>
	public override void Show(Action<GUIControl> onFinished, bool immediately, float delay, bool callInvokes) {
		if (OnResultShow != null) {
			OnResultShow();
		}

		fullScreenBack.SetActive(false);

		SingletonMonoBehaviour<AudioManager>.Instance.PlayGameplayRadioTheme();

		// Star and coin effects left from an earlier showing are stopped and destroyed; chest
		// effects are left to Hide.
		for (int i = 0; i < activeSystems.Count; i++) {
			ParticleSystemHandler system = activeSystems[i];
			if (system != null) {
				system.Stop();
				Destroy(system.gameObject);
				system = null;
			}
		}
		activeSystems.Clear();

		// The header is the localized prefix, then the level number, then the localized postfix;
		// for level 12 it is the prefix text, 12, and the postfix text, joined with nothing
		// between them.
		StringBuilder sb = new StringBuilder();
		sb.Append(SingletonMonoBehaviour<LocalisationManager>.Instance.GetTextByKey("ui.result.level.prefix"));
		sb.Append(SingletonMonoBehaviour<LevelManager>.Instance.CurrentLevelNumber);
		sb.Append(SingletonMonoBehaviour<LocalisationManager>.Instance.GetTextByKey("ui.result.level.postfix"));
		headerLabel.text = sb.ToString();

		resultLayouter.gameObject.SetActive(true);
		chestLayouter.gameObject.SetActive(false);

		// Cleared so that a roulette win from an earlier showing cannot send the next roulette
		// close to the main screen.
		winCharaceterInRoulette = false;

		// Tutorial chest groups and rate-us buttons are hidden and video chest groups and
		// get-proposal buttons shown, so each showing starts on the video chest path.
		foreach (Transform chestGroup in tutorialChestObjects) {
			chestGroup.gameObject.SetActive(false);
		}
		foreach (Transform chestGroup in videoChestObjects) {
			chestGroup.gameObject.SetActive(true);
		}
		buttonRateUs.gameObject.SetActive(false);
		buttonRateUsOnChest.gameObject.SetActive(false);
		buttonGetProposalOnChest.gameObject.SetActive(true);
		buttonGetProposal.gameObject.SetActive(true);

		// Controls are hidden without animation here so that the coroutine and ShowChestResult can
		// animate them in later.
		mainTween.SetBeginStateImmediately();
		swapControl.HideImmediately();
		buttonControl.HideImmediately();
		rewardControl.HideImmediately();
		getProposalButtonControl.ShowImmediately();
		StartCoroutine(CoroutineShowResult());
		base.Show(onFinished, immediately, delay, callInvokes);
	}

	public override void Hide(Action<GUIControl> onFinished, bool immediately, float delay, bool callInvokes) {
		if (OnResultHide != null) {
			OnResultHide();
		}

		// Halts the reveal coroutine and any pending StartRouletteWithDelay before the effects
		// they would spawn or use are destroyed.
		StopAllCoroutines();

		for (int i = 0; i < activeSystems.Count; i++) {
			ParticleSystemHandler system = activeSystems[i];
			if (system != null) {
				system.Stop();
				Destroy(system.gameObject);
				system = null;
			}
		}
		activeSystems.Clear();

		for (int i = 0; i < activeSystemsChest.Count; i++) {
			ParticleSystemHandler system = activeSystemsChest[i];
			if (system != null) {
				system.Stop();
				Destroy(system.gameObject);
				system = null;
			}
		}
		activeSystemsChest.Clear();

		mainTween.SetBeginState();
		base.Hide(onFinished, immediately, delay, callInvokes);
	}

	/// <summary>
	/// With 2 stars and the default delays, the timeline runs: 0.3 s wait, left appear effect, 0.1
	/// s, left active, 0.3 s, middle appear effect, 0.1 s, middle active, then 0.1 s before the
	/// reward step.
	/// </summary>
	private IEnumerator CoroutineShowResult() {
		labelScaleControl.HideImmediately();
		claimedChallengeRewardLabel.transform.localScale = new Vector3(1, 1, 1);

		// The level reward shown as "+N" is the three-star challenge amount, whatever star count
		// was earned.
		int coinsReward = SingletonMonoBehaviour<LevelManager>.Instance.ThreeStarsRewardChallenge;
		bool isChallengeRewardAvailable = SingletonMonoBehaviour<ProposalManager>.Instance.IsChallengeRewardAvailable;

		chalengeRewardLabel.SetActive(isChallengeRewardAvailable);
		claimedChallengeRewardLabel.SetActive(!isChallengeRewardAvailable);

		mainTween.SetEndState(0f);

		leftStar.SetSprite(nameSpriteDisable);
		middleStar.SetSprite(nameSpriteDisable);
		rightStar.SetSprite(nameSpriteDisable);
		coinsForLevelLabel.SetValue(coinsReward, true, COINS_PREFIX);
		// The HUD counter is set to the coin total from before any claim; the coin step sets it
		// again after the claim, so the difference shows between the two calls.
		coinsHUDCounter.SetValue(SingletonMonoBehaviour<StatisticsManager>.Instance.Coins, true);

		int stars = SingletonMonoBehaviour<LevelManager>.Instance.CurrentLevelStars;

		yield return new WaitForSecondsRealtime(delayBetweenStars);

		// The nested thresholds reveal as many stars as were earned, from left to right; with 0
		// stars only the first 0.3 s wait passes.
		if (stars > 0) {
			CreateSystem("FX_Result_star_appear", leftStar.CachedTransform, activeSystems);
			yield return new WaitForSecondsRealtime(delayIdleStars);
			leftStar.SetSprite(nameSpriteActive);
			CreateSystem("FX_Result_star_idle", leftStar.CachedTransform, activeSystems, true);
			SingletonMonoBehaviour<AudioManager>.Instance.PlayAudioWithKey("UnlockLevel2");

		}

		if (stars > 1) {
			yield return new WaitForSecondsRealtime(delayBetweenStars);

			CreateSystem("FX_Result_star_appear", middleStar.CachedTransform, activeSystems);
			yield return new WaitForSecondsRealtime(delayIdleStars);
			middleStar.SetSprite(nameSpriteActive);
			CreateSystem("FX_Result_star_idle", middleStar.CachedTransform, activeSystems, true);
			SingletonMonoBehaviour<AudioManager>.Instance.PlayAudioWithKey("UnlockLevel2");

		}

		if (stars > 2) {
			yield return new WaitForSecondsRealtime(delayBetweenStars);

			CreateSystem("FX_Result_star_appear", rightStar.CachedTransform, activeSystems);
			yield return new WaitForSecondsRealtime(delayIdleStars);
			rightStar.SetSprite(nameSpriteActive);
			CreateSystem("FX_Result_star_idle", rightStar.CachedTransform, activeSystems, true);
			SingletonMonoBehaviour<AudioManager>.Instance.PlayAudioWithKey("UnlockLevel2");
			// Only the third star adds this extra single-play sound.
			SingletonMonoBehaviour<AudioManager>.Instance.PlaySingleAudioWithKey("YouAreChampion");
			
		}

		yield return new WaitForSecondsRealtime(delayRewardScale);

		bool isRewardClaimed = false;
		// The reward is claimed only with exactly 3 stars while the challenge reward is still
		// available; isRewardClaimed later triggers the label flip.
		if (stars == 3) {
			if (isChallengeRewardAvailable) {
				SingletonMonoBehaviour<LevelManager>.Instance.ClaimChallengeReward();
				isRewardClaimed = true;
			}
		}

        // Read once here; when a proposal popup is pending, it is requested now and ShowADResult
        // is skipped at the end.
        ProposalPopupType typePopupProposal = SingletonMonoBehaviour<ProposalManager>.Instance.CurrentProposalPopup;

        if (typePopupProposal != ProposalPopupType.None) {
            SingletonMonoBehaviour<ProposalManager>.Instance.GetProposalPopup();
		}

		rewardControl.Show();

        yield return new WaitForSecondsRealtime(0.3f);
        CreateSystem("FX_Game_TryPreview_lamp", coinsForLevelIcon.CachedTransform, activeSystems, true);

        yield return new WaitForSecondsRealtime(delayRewardForLevel);

        // The coin effects, the label flip and the HUD counter update all run only when the reward
        // amount is above zero.
        if (coinsReward > 0) {
            yield return new WaitForSecondsRealtime(0.5f);
            CreateSystem("FX_HUD_Coins", coinsForLevelIcon.CachedTransform, activeSystems);


            yield return new WaitForSecondsRealtime(0.5f);

            if (isRewardClaimed) {
                labelScaleControl.Show();
                chalengeRewardLabel.SetActive(false);
                claimedChallengeRewardLabel.SetActive(true);
                // The y scale of -1 is why the coroutine resets this label's scale to (1, 1, 1) at
                // the start of each reveal.
                claimedChallengeRewardLabel.transform.localScale = new Vector3(1, -1, 1);
            }

            yield return new WaitForSecondsRealtime(delayHUDCoins);

            SingletonMonoBehaviour<AudioManager>.Instance.PlayAudioWithKey("CoinsCollect");
            coinsHUDCounter.SetValue(SingletonMonoBehaviour<StatisticsManager>.Instance.Coins, false);
			// The HUD coin burst depends only on the reward having been available at the start of
			// the reveal, not on whether it was claimed.
			if (isChallengeRewardAvailable) {
				CreateSystem("FX_HUD_Coins", coinsHUDIcon.CachedTransform, activeSystems);
			}
        }

        yield return new WaitForSecondsRealtime(delayButtonFade);

        // ShowUnlockSecretCharacterPopup is called in every case, and the buttons are shown last,
        // after all reward animations.
        if (typePopupProposal == ProposalPopupType.None) {
	        SingletonMonoBehaviour<ProposalManager>.Instance.ShowADResult();
		}

		SingletonMonoBehaviour<ProposalManager>.Instance.ShowUnlockSecretCharacterPopup();
		buttonControl.Show();
	}

	/// <summary>
	/// Every case listed does the same thing; any other proposal result only plays the rotate
	/// sound. Input stays disabled until the swap finishes. Then the chest is reset to its setup
	/// pose, the appear animation is set and the idle loop queued, and Update(0) applies the pose
	/// at once. The close button is enabled only after its own show finishes.
	/// </summary>
	private void ShowChestResult() {
		SingletonMonoBehaviour<AudioManager>.Instance.PlayAudioWithKey("ResultScreenRotate");
		switch (SingletonMonoBehaviour<ProposalManager>.Instance.CurrentProposalResult) {
			case ProposalResultType.VideoChest:
            case ProposalResultType.TutorialChest:
            case ProposalResultType.None:
				chestLayouter.gameObject.SetActive(true);
				chestAnimation.gameObject.SetActive(false);
				buttonCloseProposalControl.HideImmediately();
				buttonCloseProposal.enabled = false;
				GUIManager.InputDisable(this);
                swapControl.Show((obj) => {
					GUIManager.InputEnable(this);
                    resultLayouter.gameObject.SetActive(false);
					chestControl.HideImmediately();
					chestAnimation.gameObject.SetActive(true);
					CreateSystem("FX_Result_Chest_spawn", chestCellTransform, activeSystemsChest);
					SingletonMonoBehaviour<AudioManager>.Instance.PlayAudioWithKey("GetCharacterCommon");
                    chestAnimation.Skeleton.SetToSetupPose();
                    chestAnimation.State.SetAnimation(0, CachedAnimationAppear, false);
                    chestAnimation.Update(0);
                    chestAnimation.State.AddAnimation(0, CachedAnimationIdle, true, 0);
                    chestAnimation.Update(0);
                    buttonCloseProposalControl.Show((control) => {
						buttonCloseProposal.enabled = true;
					});
				});
				break;
		}
	}

	/// <summary>
	/// Does nothing while the level manager is busy. A non-empty NextLevelID becomes the current
	/// level before NextGame runs; an empty one returns to the packs screen.
	/// </summary>
	private void ShowNextLevel() {
		if (!SingletonMonoBehaviour<LevelManager>.Instance.IsManagerBusy) {
			if (!string.IsNullOrEmpty(SingletonMonoBehaviour<LevelManager>.Instance.NextLevelID)) {
				SingletonMonoBehaviour<LevelManager>.Instance.CurrentLevelID = SingletonMonoBehaviour<LevelManager>.Instance.NextLevelID;
                SingletonMonoBehaviour<GameManager>.Instance.NextGame();
            } else {
				SingletonMonoBehaviour<GameManager>.Instance.StopGame(ScreenType.Packs);
			}
		}
	}

	/// <summary>
	/// Returns null and tracks nothing when the name is empty, the parent or list is null, or the
	/// manager returns no system. Otherwise the system sits at the parent's origin with unit scale,
	/// plays, and is added to the list so Update advances it and Show or Hide destroys it.
	/// </summary>
	private ParticleSystemHandler CreateSystem(string assetLinkString, Transform parent, List<ParticleSystemHandler> list, bool loop = false, float delay = 0) {
		if (!string.IsNullOrEmpty(assetLinkString) && parent != null && list != null) {
			ParticleSystemHandler system = SingletonMonoBehaviour<ParticleSystemManager>.Instance.CreateSystem(assetLinkString, loop, Vector3.zero, Quaternion.identity, parent, TransformMode.Local);
			if (system != null) {
				system.transform.localScale = Vector3.one;
				if (delay > 0) {
					system.SetPlayDelay(delay);
				}
				system.Play(true);
				list.Add(system);
				return system;
			}
		}
		return null;
	}

	/// <summary>
	/// Started with 0.7 s by the OpenStartOpen event. The overlay callback re-enables input that
	/// was disabled when the unlock began, and it moves the chest back from the "Overlayer" layer
	/// and its jump position before opening the video roulette.
	/// </summary>
	private IEnumerator StartRouletteWithDelay(float delay) {
		yield return new WaitForSecondsRealtime(delay);
		GUIManager.ShowOverlay(delegate() {
			fullScreenBack.SetActive(false);
			GUIManager.InputEnable(this);
			chestAnimation.MeshRenderer.sortingLayerName = "GUI_Elements";
			chestAnimation.transform.transform.localPosition = Vector3.zero;
			SingletonMonoBehaviour<RouletteManager>.Instance.OpenChest(RouletteChestType.Video);
		});
	}

	#region Buttons
	private void ButtonLevels_OnClick() {
		SingletonMonoBehaviour<AudioManager>.Instance.PlaySingleAudioWithKey("ButtonPress2");
	}

	/// <summary>
	/// A restart click while the level manager is busy only plays the sound.
	/// </summary>
	private void ButtonRestart_OnClick() {
		SingletonMonoBehaviour<AudioManager>.Instance.PlaySingleAudioWithKey("ButtonPress2");
		if (!SingletonMonoBehaviour<LevelManager>.Instance.IsManagerBusy) {
			SingletonMonoBehaviour<GameManager>.Instance.RestartGame();
		}
	}

	/// <summary>
	/// Three-way choice: if a pack reward is available, it is flagged and the game returns to
	/// packs; else if the character-unlocked popup is needed, the game goes to the main screen;
	/// otherwise the chest layout is shown.
	/// </summary>
	private void ButtonNext_OnClick() {
		SingletonMonoBehaviour<AudioManager>.Instance.PlaySingleAudioWithKey("ButtonPress2");

		if (SingletonMonoBehaviour<SinglePlayerRewardManager>.Instance.CheckIfRewardAvailable(SingletonMonoBehaviour<LevelManager>.Instance.CurrentLevelsPack.PackId)) {
			SingletonMonoBehaviour<SinglePlayerRewardManager>.Instance.IsNeedOpenReward = true;
			SingletonMonoBehaviour<GameManager>.Instance.StopGame(ScreenType.Packs);
		}
		else if (SingletonMonoBehaviour<AdvertisingManager>.Instance.IsNeedCharacterUnlockedPopup)
		{
			SingletonMonoBehaviour<GameManager>.Instance.StopGame(ScreenType.Main);
		}
		else
		{
			ShowChestResult();
		}
	}

	/// <summary>
	/// Makes the same three-way choice as ButtonNext_OnClick.
	/// </summary>
	private void ButtonOnlyNext_OnClick() {
		SingletonMonoBehaviour<AudioManager>.Instance.PlaySingleAudioWithKey("ButtonPress2");
		if (SingletonMonoBehaviour<SinglePlayerRewardManager>.Instance.CheckIfRewardAvailable(SingletonMonoBehaviour<LevelManager>.Instance.CurrentLevelsPack.PackId))
		{
			SingletonMonoBehaviour<SinglePlayerRewardManager>.Instance.IsNeedOpenReward = true;
			SingletonMonoBehaviour<GameManager>.Instance.StopGame(ScreenType.Packs);
		}
		else if (SingletonMonoBehaviour<AdvertisingManager>.Instance.IsNeedCharacterUnlockedPopup)
		{
			SingletonMonoBehaviour<GameManager>.Instance.StopGame(ScreenType.Main);
		}
		else
		{
			ShowChestResult();
		}
	}

	/// <summary>
	/// Input is disabled until the proposal result callback runs. On success the button hides and
	/// the unlock animation starts, and the Spine events then drive the rest. On failure a no-video
	/// popup is shown when the internet is available, and a no-internet popup otherwise.
	/// </summary>
	void ButtonGetProposal_OnClick()
	{
		SingletonMonoBehaviour<AudioManager>.Instance.PlaySingleAudioWithKey("ButtonPress2");

		GUIManager.InputDisable(this);

		SingletonMonoBehaviour<ProposalManager>.Instance.GetProposalResult(
			(bool obj) => {
				GUIManager.InputEnable(this);
                if (obj) {
                    Analytics.CustomEvent("singleplayer_videowatched");
                    getProposalButtonControl.Hide();

		            Analytics.CustomEvent("open_chest");
					// Input stays disabled through the whole unlock and open chain; the only place
					// it is re-enabled is the overlay callback in StartRouletteWithDelay.
					GUIManager.InputDisable(this);
					chestAnimation.State.SetAnimation(0, CachedAnimationUnlock, false);
					SingletonMonoBehaviour<AudioManager>.Instance.PlaySingleAudioWithKey("Prize");
				}
				else if (SingletonMonoBehaviour<AdvertisingManager>.Instance.IsInternetAvailable) {
					GUIManager.ShowPopup(PopupType.NoVideoAvailable);
				}
                else {
                    GUIManager.ShowPopup(PopupType.NoInternet);
                }
			}
		);
	}

	/// <summary>
	/// Goes to the main screen when the character-unlocked popup is needed; otherwise it takes the
	/// next-level path, which is ignored while the level manager is busy.
	/// </summary>
	private void ButtonCloseProposal_OnClick() {
		SingletonMonoBehaviour<AudioManager>.Instance.PlaySingleAudioWithKey("ButtonPress2");

		if (SingletonMonoBehaviour<AdvertisingManager>.Instance.IsNeedCharacterUnlockedPopup)
		{
			SingletonMonoBehaviour<GameManager>.Instance.StopGame(ScreenType.Main);
			return;
		}

		ShowNextLevel();
	}
	#endregion

	#region SpineCallbacks
	/// <summary>
	/// The chain runs as follows. AppearEnd starts the looping shine, and UnlockStart adds the lock
	/// effect. UnlockEnd replaces unlock with open on track 0. OpenJumpStart lifts the chest to the
	/// overlay layer and z, and shows the full-screen back between the close and open screen
	/// animations. OpenStartOpen adds the open effect and schedules the roulette.
	/// </summary>
	private void ChestAnimation_State_Event(Spine.AnimationState state, int trackIndex, Spine.Event e) {
	    if (e.Data == CachedEventAppearEnd) {
			CreateSystem("FX_Result_Chest_shine_idle", boneChest.CachedTransform, activeSystemsChest, true);
		} else if (e.Data == CachedEventUnlockStart) {
			CreateSystem("FX_Result_Chest_lock_open", boneChest.CachedTransform, activeSystemsChest);
		} else if (e.Data == CachedEventUnlockEnd) {
			chestAnimation.State.SetAnimation(0, CachedAnimationOpen, false);
		} else if (e.Data == CachedEventOpenJumpStart) {
			SingletonMonoBehaviour<AudioManager>.Instance.PlaySingleAudioWithKey("OpenChest");
			chestAnimation.MeshRenderer.sortingLayerName = "Overlayer";
			Vector3 pos = chestAnimation.transform.position;
			pos.z = SORTING_ORDER;
			chestAnimation.transform.position = pos;
			GUIManager.CloseAnimation(
				delegate() {
					fullScreenBack.SetActive(true);
					GUIManager.OpenAnimation(null, true);
				}
			);
			chestControl.Show();
		} else if (e.Data == CachedEventOpenStartOpen) {
			CreateSystem("FX_Result_Chest_open", boneChest.CachedTransform, activeSystemsChest);
			StartCoroutine(StartRouletteWithDelay(0.7f));
		}
	}

	/// <summary>
	/// Only the roulette popup counts: a roulette character win or a pending character-unlocked
	/// popup leads to the main screen, and anything else leads to the next level.
	/// </summary>
	private void GUIPopup_OnHide(GUIPopup popup) {
		if (popup.TypePopup == PopupType.Roulette) {

			if (winCharaceterInRoulette || SingletonMonoBehaviour<AdvertisingManager>.Instance.IsNeedCharacterUnlockedPopup)
			{
				SingletonMonoBehaviour<GameManager>.Instance.StopGame(ScreenType.Main);
			}
			else
			{
				ShowNextLevel();
			}
		}
	}

	/// <summary>
	/// A null character ID leaves the flag unchanged, so it is counted as no win.
	/// </summary>
	private void RouletteManager_OnCharacterWin(string characterID) {
		if (characterID != null) {
			winCharaceterInRoulette = true;
		}
	}

	/// <summary>
	/// Requires internet. On success it raises OnRateUsChestShown, opens the rating page and starts
	/// the same unlock sequence as a successful proposal, without waiting for any result.
	/// </summary>
	private void ButtonRateUs_OnClick()
	{
		SingletonMonoBehaviour<AudioManager>.Instance.PlaySingleAudioWithKey("ButtonPress2");
		if (SingletonMonoBehaviour<AdvertisingManager>.Instance.IsInternetAvailable)
		{
			if (OnRateUsChestShown != null)
			{
				OnRateUsChestShown();
			}

			// Переходим в iTunes
			SingletonMonoBehaviour<RateMeManager>.Instance.RateItunes();

			getProposalButtonControl.Hide();

		    Analytics.CustomEvent("open_chest");
			GUIManager.InputDisable(this);
			chestAnimation.State.SetAnimation(0, CachedAnimationUnlock, false);
			SingletonMonoBehaviour<AudioManager>.Instance.PlaySingleAudioWithKey("Prize");
		}
		else {
			GUIManager.ShowPopup(PopupType.NoInternet);
		}
	}
	#endregion
}
