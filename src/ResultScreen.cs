using UnityEngine;
using System.Collections;
using System.Collections.Generic;

using Spine.Unity;
using Spine;
using System.Text;

using Animation = Spine.Animation;
using AnimationState = Spine.AnimationState;

#if UNITY_ANALYTICS
using UnityEngine.Analytics;
#endif

public class ResultScreen : GUIScreen
{
	private const float SORTING_ORDER = -450f;
	private const string COINS_PREFIX = "+";

	public static System.Action OnResultShow = null;
	public static System.Action OnResultHide = null;

	public static System.Action OnRateUsChestShown = null;

    [SerializeField]
	private TweenScale mainTween = null;
	[SerializeField]
	private GUILayouter resultLayouter = null;
	[SerializeField]
	private GUILayouter chestLayouter = null;

	[SerializeField]
	private GUIControl swapControl = null;

	[SerializeField]
	private Transform[] tutorialChestObjects = null;
	[SerializeField]
	private Transform[] videoChestObjects = null;


	[SerializeField]
	private GUIControl newHighScoreControl = null;
	[SerializeField]
	private GUIControl buttonControl = null;
	[SerializeField]
	private GUIControl rewardControl = null;
	[SerializeField]
	private GUIControl getProposalButtonControl = null;
	[SerializeField]
	private GUIControl chestControl = null;

	[SerializeField]
	private float delayBetweenStars = 0.3f;
	[SerializeField]
	private float delayIdleStars = 0.1f;

    //-------------------------------------------------------------------------
    [SerializeField]
    private tk2dTextMesh headerLabel;

    [SerializeField]
    [Header("Flag")]
    private tk2dSprite leftStar = null;
    [SerializeField]
    private tk2dSprite middleStar = null;
    [SerializeField]
    private tk2dSprite rightStar = null;
    [SpriteName("leftStar")]
    [SerializeField]
    private string nameSpriteActive = null;
    [SpriteName("leftStar")]
    [SerializeField]
    private string nameSpriteDisable = null;

	[SerializeField]
	[Header("Reward")]
	private float delayRewardScale = 0.1f;
	[SerializeField]
	private GUIDynamicCounter coinsForLevelLabel = null;
	[SerializeField]
	private tk2dSprite coinsForLevelIcon = null;
	[SerializeField]
	private tk2dTextMesh yourTimeLabel = null;
	[SerializeField]
	private tk2dTextMesh bestTimeLabel = null;
	[SerializeField]
	private float delayRewardForLevel = 0.1f;


	[SerializeField]
	private GUIDynamicCounter coinsHUDCounter = null;
	[SerializeField]
	private tk2dSprite coinsHUDIcon = null;
	[SerializeField]
	private float delayHUDCoins = 0.2f;

	[SerializeField]
	[Header("Proposal")]
	private SkeletonAnimation chestAnimation = null;
	[SerializeField]
	[SpineAnimation(dataField = "chestAnimation")]
	private string nameAnimationAppear = null;
	[SerializeField]
	[SpineAnimation(dataField = "chestAnimation")]
	private string nameAnimationIdle = null;
	[SerializeField]
	[SpineAnimation(dataField = "chestAnimation")]
	private string nameAnimationUnlock = null;
	[SerializeField]
	[SpineAnimation(dataField = "chestAnimation")]
	private string nameAnimationOpen = null;

	[SerializeField]
	[SpineEvent(dataField = "chestAnimation")]
	private string nameEventAppearEnd = null;
	[SerializeField]
	[SpineEvent(dataField = "chestAnimation")]
	private string nameEventUnlockStart = null;
	[SerializeField]
	[SpineEvent(dataField = "chestAnimation")]
	private string nameEventUnlockEnd = null;
	[SerializeField]
	[SpineEvent(dataField = "chestAnimation")]
	private string nameEventOpenJumpStart = null;
	[SerializeField]
	[SpineEvent(dataField = "chestAnimation")]
	private string nameEventOpenStartOpen = null;
	[SerializeField]
	[SpineEvent(dataField = "chestAnimation")]
	private string nameEventOpenEndOpen = null;


	[SerializeField]
	private SkeletonUtilityBone boneChest = null;
	[SerializeField]
	private Transform chestCellTransform = null;


	[SerializeField]
	private GameObject fullScreenBack = null;
    

    //-------------------------------------------------------------------------
    [SerializeField]
	private tk2dUIItem buttonRestart = null;
    [SerializeField]
	private tk2dUIItem buttonNext = null;
	[SerializeField]
	private tk2dUIItem buttonOnlyNext = null;
	[SerializeField]
	[Header("Buttons")]
	private float delayButtonFade = 0.1f;
	[SerializeField]
	private tk2dUIItem buttonRateUs = null;
	[SerializeField]
	private tk2dUIItem buttonGetProposal = null;
	[SerializeField]
	private tk2dUIItem buttonGetProposalOnChest = null;
	[SerializeField]
	private tk2dUIItem buttonRateUsOnChest = null;
	[SerializeField]
	private tk2dUIItem buttonCloseProposal = null;
	[SerializeField]
	private GUIControl buttonCloseProposalControl = null;

	[SerializeField]
	private tk2dSprite coinsLevelReward = null;

	private GUIComboCounterScreen comboCounterScreen;

	private List<ParticleSystemHandler> activeSystems = new List<ParticleSystemHandler> (); 
	private List<ParticleSystemHandler> activeSystemsChest = new List<ParticleSystemHandler> (); 
	private StringBuilder sb = new StringBuilder();

	private Animation cachedAnimationAppear = null;
	private Animation cachedAnimationIdle = null;
	private Animation cachedAnimationUnlock = null;
	private Animation cachedAnimationOpen = null;
	private EventData cachedEventAppearEnd = null;
	private EventData cachedEventUnlockStart = null;
	private EventData cachedEventUnlockEnd = null;
	private EventData cachedEventOpenJumpStart = null;
	private EventData cachedEventOpenStartOpen = null;
	private EventData cachedEventOpenEndOpen = null;

	private bool tutorialPass = false;
	private bool winCharaceterInRoulette = false;
	private bool isCharacterUpgradedInRoulette = false;

	private bool isRateUsResult = false;

	public Animation CachedAnimationAppear
	{
		get 
		{ 
			if (cachedAnimationAppear == null)
			{
				cachedAnimationAppear = chestAnimation.Skeleton.Data.FindAnimation (nameAnimationAppear);
			}
			return cachedAnimationAppear; 
		}
	}

	public Animation CachedAnimationIdle
	{
		get 
		{ 
			if (cachedAnimationIdle == null)
			{
				cachedAnimationIdle = chestAnimation.Skeleton.Data.FindAnimation (nameAnimationIdle);
			}
			return cachedAnimationIdle; 
		}
	}

	public Animation CachedAnimationUnlock
	{
		get 
		{ 
			if (cachedAnimationUnlock == null)
			{
				cachedAnimationUnlock = chestAnimation.Skeleton.Data.FindAnimation (nameAnimationUnlock);
			}
			return cachedAnimationUnlock; 
		}
	}

	public Animation CachedAnimationOpen
	{
		get 
		{ 
			if (cachedAnimationOpen == null)
			{
				cachedAnimationOpen = chestAnimation.Skeleton.Data.FindAnimation (nameAnimationOpen);
			}
			return cachedAnimationOpen; 
		}
	}

	public EventData CachedEventAppearEnd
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

	public EventData CachedEventUnlockStart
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

	public EventData CachedEventUnlockEnd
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

	public EventData CachedEventOpenJumpStart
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

	public EventData CachedEventOpenStartOpen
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

	public EventData CachedEventOpenEndOpen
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


	private void Awake()
	{
		chestAnimation.Initialize(true);
		chestAnimation.InitializeMesh();
	}

    //-------------------------------------------------------------------------
    private void OnEnable()
    {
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
		RouletteManager.OnCharacterUpgraded += RouletteManager_OnCharacterUpgraded;
		GUIPopup.OnHide += GUIPopup_OnHide;
    }

    private void OnDisable()
    {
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
		RouletteManager.OnCharacterUpgraded -= RouletteManager_OnCharacterUpgraded;
		GUIPopup.OnHide -= GUIPopup_OnHide;
    }

	private void Update()
	{
		if (IsOpen)
		{
			for (int i = 0; i < activeSystems.Count; i++)
			{
				ParticleSystemHandler handler = activeSystems[i];

				if (handler != null)
				{
					handler.Simulate(Time.unscaledDeltaTime, true, false);
				}
			}

			for (int i = 0; i < activeSystemsChest.Count; i++)
			{
				ParticleSystemHandler handler = activeSystemsChest[i];

				if (handler != null)
				{
					handler.Simulate(Time.unscaledDeltaTime, true, false);
				}
			}
		}
	}

	public override void Show(System.Action<GUIControl> onFinished = null, bool immediately = false, float delay = 0f, bool callInvokes = false)
	{
		if (OnResultShow != null)
		{
			OnResultShow();
		}

		fullScreenBack.SetActive (false);

		SingletonMonoBehaviour<AudioManager>.Instance.PlayGameplayRadioTheme ();

		for (int i = 0; i < activeSystems.Count; i++)
		{
			ParticleSystemHandler handler = activeSystems[i];

			if (handler != null)
			{
				handler.Stop ();
				Destroy (handler.gameObject);
				handler = null;
			}
		}
		activeSystems.Clear ();

		StringBuilder nameLevelStringBuilder = new StringBuilder ();
		nameLevelStringBuilder.Append (SingletonMonoBehaviour<LocalisationManager>.Instance.GetTextByKey ("ui.result.level.prefix"));
		nameLevelStringBuilder.Append (SingletonMonoBehaviour<LevelManager>.Instance.CurrentLevelNumber);
		nameLevelStringBuilder.Append (SingletonMonoBehaviour<LocalisationManager>.Instance.GetTextByKey ("ui.result.level.postfix"));
		headerLabel.text = nameLevelStringBuilder.ToString ();

		resultLayouter.gameObject.SetActive (true);
		chestLayouter.gameObject.SetActive (false);
		winCharaceterInRoulette = false;
		isCharacterUpgradedInRoulette = false;

		tutorialPass = SingletonMonoBehaviour<StatisticsManager>.Instance.TutorialPass;
		foreach (Transform tutorialChestObject in tutorialChestObjects)
		{
			tutorialChestObject.gameObject.SetActive (!tutorialPass);
		}

		foreach (Transform videoChestObject in videoChestObjects)
		{
			videoChestObject.gameObject.SetActive (tutorialPass);
		}

		isRateUsResult = SingletonMonoBehaviour<ProposalManager>.Instance.IsRateUsResult;
		buttonRateUs.gameObject.SetActive (isRateUsResult);
		buttonRateUsOnChest.gameObject.SetActive (isRateUsResult);
		buttonGetProposalOnChest.gameObject.SetActive (!isRateUsResult);
		buttonGetProposal.gameObject.SetActive (!isRateUsResult);

		mainTween.SetBeginStateImmediately ();

		swapControl.HideImmediately ();

		newHighScoreControl.HideImmediately ();
		buttonControl.HideImmediately ();
		rewardControl.HideImmediately ();
		getProposalButtonControl.ShowImmediately ();

		SingletonMonoBehaviour<StatisticsManager>.Instance.Coins += SingletonMonoBehaviour<LevelManager>.Instance.CoinsCurrentLevel + SingletonMonoBehaviour<LevelManager>.Instance.CoinsTrickCurrentLevel;

		comboCounterScreen = GUIManager.GUIComboCounter;
		StartCoroutine (CoroutineShowResult ());

		base.Show (onFinished, immediately, delay, callInvokes);
	}

	public override void Hide(System.Action<GUIControl> onFinished = null, bool immediately = false, float delay = 0f, bool callInvokes = false)
	{
		if (OnResultHide != null)
		{
			OnResultHide();
		}

		StopAllCoroutines ();

		for (int i = 0; i < activeSystems.Count; i++)
		{
			ParticleSystemHandler handler = activeSystems[i];

			if (handler != null)
			{
				handler.Stop ();
				Destroy (handler.gameObject);
				handler = null;
			}
		}
		activeSystems.Clear ();

		for (int i = 0; i < activeSystemsChest.Count; i++)
		{
			ParticleSystemHandler handler = activeSystemsChest[i];

			if (handler != null)
			{
				handler.Stop ();
				Destroy (handler.gameObject);
				handler = null;
			}
		}
		activeSystemsChest.Clear ();

		mainTween.SetBeginState ();

		base.Hide (onFinished, immediately, delay, callInvokes);
	}

	private void SetTimeToLabel(tk2dTextMesh label)
	{
		if (label != null && sb != null)
		{
			if (sb.Length > 0)
			{
				sb.Remove (0, sb.Length);
			}

			string prefix = null;
			float time = 0f;
			if (label == bestTimeLabel)
			{
				prefix = SingletonMonoBehaviour<LocalisationManager>.Instance.GetTextByKey ("ui.result.best.time.prefix");
				time = SingletonMonoBehaviour<LevelManager>.Instance.PreviousBestScore;
				if (time < 0)
				{
					time = SingletonMonoBehaviour<LevelManager>.Instance.CurrentLevelResult;
				}
			}
			else
			{
				prefix = SingletonMonoBehaviour<LocalisationManager>.Instance.GetTextByKey ("ui.result.your.time.prefix");
				time = SingletonMonoBehaviour<LevelManager>.Instance.CurrentLevelResult;
			}
			sb.Append (prefix);
			sb.Append (time.ToString("F1"));
			sb.Append (SingletonMonoBehaviour<LevelManager>.Instance.CurrentGameModeLocalizationPostfix);
			label.text = sb.ToString ();
		}
	}

	private IEnumerator CoroutineShowResult()
	{
		int coins = SingletonMonoBehaviour<LevelManager>.Instance.CoinsCurrentLevel;
        int comboCoins = SingletonMonoBehaviour<LevelManager>.Instance.CoinsTrickCurrentLevel;

		mainTween.SetEndState ();

		leftStar.SetSprite (nameSpriteDisable);
		middleStar.SetSprite (nameSpriteDisable);
		rightStar.SetSprite (nameSpriteDisable);

		coinsForLevelLabel.SetValue(coins, true);
		coinsHUDCounter.SetValue(SingletonMonoBehaviour<StatisticsManager>.Instance.Coins - coins - comboCoins, true);

		SetTimeToLabel(yourTimeLabel);
		SetTimeToLabel(bestTimeLabel);


		int stars = SingletonMonoBehaviour<LevelManager>.Instance.CurrentLevelStars;
		int starsGet = SingletonMonoBehaviour<LevelManager>.Instance.CurrentLevelStarsGet;

		yield return new WaitForSecondsRealtime (delayBetweenStars);

		if (stars > 0)
		{
			CreateSystem ("FX_Result_star_appear", leftStar.CachedTransform, activeSystems);
			yield return new WaitForSecondsRealtime (delayIdleStars);
			leftStar.SetSprite (nameSpriteActive);
			CreateSystem ("FX_Result_star_idle", leftStar.CachedTransform, activeSystems, true);
			SingletonMonoBehaviour<AudioManager>.Instance.PlayAudioWithKey ("UnlockLevel2");
		}
		if (stars > 1)
		{
			yield return new WaitForSecondsRealtime (delayBetweenStars);
			CreateSystem ("FX_Result_star_appear", middleStar.CachedTransform, activeSystems);
			yield return new WaitForSecondsRealtime (delayIdleStars);
			middleStar.SetSprite (nameSpriteActive);
			CreateSystem ("FX_Result_star_idle", middleStar.CachedTransform, activeSystems, true);
			SingletonMonoBehaviour<AudioManager>.Instance.PlayAudioWithKey ("UnlockLevel2");
		}
		if (stars > 2)
		{
			yield return new WaitForSecondsRealtime (delayBetweenStars);
			CreateSystem ("FX_Result_star_appear", rightStar.CachedTransform, activeSystems);
			yield return new WaitForSecondsRealtime (delayIdleStars);
			rightStar.SetSprite (nameSpriteActive);
			CreateSystem ("FX_Result_star_idle", rightStar.CachedTransform, activeSystems, true);
			SingletonMonoBehaviour<AudioManager>.Instance.PlayAudioWithKey ("UnlockLevel2");
		}


		float curLevelResult = SingletonMonoBehaviour<LevelManager>.Instance.CurrentLevelResult;
		float bestLevelResult = SingletonMonoBehaviour<LevelManager>.Instance.PreviousBestScore;
		if (SingletonMonoBehaviour<LevelManager>.Instance.IsBestScore)
		{
			yield return new WaitForSecondsRealtime (delayBetweenStars);
			newHighScoreControl.Show ();
		}


        yield return new WaitForSecondsRealtime(delayRewardScale);

        ProposalPopupType typePopupProposal = SingletonMonoBehaviour<ProposalManager>.Instance.CurrentProposalPopup;

        if (typePopupProposal != ProposalPopupType.None)
        {
            SingletonMonoBehaviour<ProposalManager>.Instance.GetProposalPopup();
        }

        rewardControl.Show ();

		yield return new WaitForSecondsRealtime (0.300f);
		CreateSystem ("FX_Game_TryPreview_lamp", coinsForLevelIcon.CachedTransform, activeSystems, true);

		yield return new WaitForSecondsRealtime (delayRewardForLevel);
		if (coins > 0)
		{
			coinsForLevelLabel.SetValue (coins, false, COINS_PREFIX);
			yield return new WaitForSecondsRealtime (0.500f);
            if(comboCounterScreen.TotalReward > 0)
            {
				// FlyingCoins from ResultScreen.cs coinsForLevel to ResultScreen.cs LevelCoins

				SingletonMonoBehaviour<AudioManager>.Instance.PlayAudioWithKey("CoinsFew");

				comboCounterScreen.PLayFlashEffect(comboCounterScreen.HUDEffectTransform);
                comboCounterScreen.SetEffectPositionTweener(coinsLevelReward.transform);
                comboCounterScreen.Reset(false);
                yield return new WaitForSecondsRealtime(comboCounterScreen.TweenerPosition.duration);
				comboCounterScreen.HideCoin();

                comboCounterScreen.PLayFlashEffect(coinsLevelReward.transform);
                coinsForLevelLabel.SetValue(coins + comboCoins, false);

            }
            yield return new WaitForSecondsRealtime (delayHUDCoins);
			SingletonMonoBehaviour<AudioManager>.Instance.PlayAudioWithKey ("CoinsCollect");
			coinsHUDCounter.SetValue (SingletonMonoBehaviour<StatisticsManager>.Instance.Coins);
			CreateSystem ("FX_HUD_Coins", coinsHUDIcon.CachedTransform, activeSystems);
		}

		yield return new WaitForSecondsRealtime (delayButtonFade);

        if (typePopupProposal == ProposalPopupType.None)
        {
            SingletonMonoBehaviour<ProposalManager>.Instance.ShowADResult();
        }

        SingletonMonoBehaviour<ProposalManager>.Instance.ShowUnlockSecretCharacterPopup();

        buttonControl.Show ();
	}

	private void ShowChestResult()
	{
		SingletonMonoBehaviour<AudioManager>.Instance.PlayAudioWithKey ("ResultScreenRotate");

		switch (SingletonMonoBehaviour<ProposalManager>.Instance.CurrentProposalResult)
		{
			case ProposalResultType.TutorialChest:
			case ProposalResultType.VideoChest:
			case ProposalResultType.None:
            {
				chestLayouter.gameObject.SetActive (true);
				chestAnimation.gameObject.SetActive (false);

				buttonCloseProposalControl.HideImmediately ();
				buttonCloseProposal.enabled = false;

				GUIManager.InputDisable (this);

				swapControl.Show (delegate(GUIControl obj)
				{
					GUIManager.InputEnable (this);

					resultLayouter.gameObject.SetActive (false);
					chestControl.HideImmediately ();

					chestAnimation.gameObject.SetActive (true);

					CreateSystem ("FX_Result_Chest_spawn", chestCellTransform, activeSystemsChest);
					SingletonMonoBehaviour<AudioManager>.Instance.PlayAudioWithKey ("GetCharacterCommon");

					chestAnimation.Skeleton.SetToSetupPose ();

					chestAnimation.State.SetAnimation (0, CachedAnimationAppear, false);
					chestAnimation.Update(0);

					chestAnimation.State.AddAnimation (0, CachedAnimationIdle, true, 0);
					chestAnimation.Update(0);

                    if (SingletonMonoBehaviour<StatisticsManager>.Instance.TutorialPass)
                    {
                        buttonCloseProposalControl.Show(delegate (GUIControl control)
                        {
                            buttonCloseProposal.enabled = true;
                        });
                    }
                });
			}
				break;
		}
	}

	private void ShowNextLevel()
	{
		if (!SingletonMonoBehaviour<LevelManager>.Instance.IsManagerBusy)
		{
			if (!string.IsNullOrEmpty(SingletonMonoBehaviour<LevelManager>.Instance.NextLevelID))
			{
				SingletonMonoBehaviour<LevelManager>.Instance.CurrentLevelID = SingletonMonoBehaviour<LevelManager>.Instance.NextLevelID;
				SingletonMonoBehaviour<GameManager>.Instance.NextGame ();
			}
			else
			{
				SingletonMonoBehaviour<GameManager>.Instance.StopGame (ScreenType.Packs);
			}
		}
	}

	private ParticleSystemHandler CreateSystem(string assetLinkString, Transform parent, List<ParticleSystemHandler> list, bool loop = false, float delay = 0f)
	{
		if (!string.IsNullOrEmpty (assetLinkString) && parent != null && list != null)
		{
			ParticleSystemHandler handler = SingletonMonoBehaviour<ParticleSystemManager>.Instance.CreateSystem (assetLinkString, loop, Vector3.zero, Quaternion.identity, parent, TransformMode.Local);
			if (handler != null)
			{
				handler.transform.localScale = Vector3.one;
				if (delay > 0)
				{
					handler.SetPlayDelay (delay);
				}
				handler.Play (true);
				list.Add (handler);
				return handler;
			}
		}
		return null;
	}

	private IEnumerator StartRouletteWithDelay(float delay)
	{
		yield return new WaitForSecondsRealtime (delay);

		GUIManager.ShowOverlay (delegate 
		{
			fullScreenBack.SetActive (false);
			GUIManager.InputEnable (this);
			chestAnimation.MeshRenderer.sortingLayerName = "GUI_Elements";
			chestAnimation.transform.transform.localPosition = Vector3.zero;
			SingletonMonoBehaviour<RouletteManager>.Instance.OpenChest (RouletteChestType.Video);
		});
	}

    //-------------------------------------------------------------------------
    private void ButtonLevels_OnClick()
    {        
        SingletonMonoBehaviour<AudioManager>.Instance.PlaySingleAudioWithKey ("ButtonPress2");
	}


    //-------------------------------------------------------------------------
    private void ButtonRestart_OnClick()
    {
		SingletonMonoBehaviour<AudioManager>.Instance.PlaySingleAudioWithKey ("ButtonPress2");

		if (!SingletonMonoBehaviour<LevelManager>.Instance.IsManagerBusy)
		{
			SingletonMonoBehaviour<GameManager>.Instance.RestartGame ();
		}
	}

	private void ButtonNext_OnClick()
    {
		comboCounterScreen.SetBeginState();

		SingletonMonoBehaviour<AudioManager>.Instance.PlaySingleAudioWithKey ("ButtonPress2");

		if (SingletonMonoBehaviour<GameManager>.Instance.IsPayedVersion && !isRateUsResult)
		{
			if (!SingletonMonoBehaviour<LevelManager>.Instance.IsManagerBusy)
			{
				SingletonMonoBehaviour<GameManager>.Instance.StopGame (ScreenType.Packs);		
			}
		}
		else
		{
			ShowChestResult();
		}
	}

	private void ButtonOnlyNext_OnClick()
    {
		comboCounterScreen.SetBeginState();

		SingletonMonoBehaviour<AudioManager>.Instance.PlaySingleAudioWithKey ("ButtonPress2");

		if (SingletonMonoBehaviour<GameManager>.Instance.IsPayedVersion && !isRateUsResult)
		{
			if (!SingletonMonoBehaviour<LevelManager>.Instance.IsManagerBusy)
			{
				SingletonMonoBehaviour<GameManager>.Instance.StopGame (ScreenType.Packs);		
			}
		}
		else
		{
			ShowChestResult();
		}
	}

	private void ButtonGetProposal_OnClick()
	{
		SingletonMonoBehaviour<AudioManager>.Instance.PlaySingleAudioWithKey ("ButtonPress2");

		SingletonMonoBehaviour<ProposalManager>.Instance.GetProposalResult(delegate(bool obj)
		{
			if (obj)
			{
				getProposalButtonControl.Hide ();
#if UNITY_ANALYTICS
            Analytics.CustomEvent ("open_chest");
#endif




				GUIManager.InputDisable (this);
				chestAnimation.State.SetAnimation (0, CachedAnimationUnlock, false);
				SingletonMonoBehaviour<AudioManager>.Instance.PlaySingleAudioWithKey ("Prize");
			}
			else
			{
				if (!SingletonMonoBehaviour<AdvertisingManager>.Instance.IsInternetAvailable)
				{
					GUIManager.ShowPopup (PopupType.NoInternet);
				}
				else
				{
					GUIManager.ShowPopup (PopupType.NoVideoAvailable);
				}
			}
		});
	}

	private void ButtonCloseProposal_OnClick()
	{
		SingletonMonoBehaviour<AudioManager>.Instance.PlaySingleAudioWithKey ("ButtonPress2");

		ShowNextLevel ();
	}

	private void ChestAnimation_State_Event(AnimationState state, int trackIndex, Spine.Event e)
	{
		if (e.Data == CachedEventAppearEnd)
		{
			CreateSystem ("FX_Result_Chest_shine_idle", boneChest.CachedTransform, activeSystemsChest, true);
		}
		else if (e.Data == CachedEventUnlockStart)
		{
			CreateSystem ("FX_Result_Chest_lock_open", boneChest.CachedTransform, activeSystemsChest);
		}
		else if (e.Data == CachedEventUnlockEnd)
		{
			chestAnimation.State.SetAnimation (0, CachedAnimationOpen, false);
		}
		else if (e.Data == CachedEventOpenJumpStart)
		{
			SingletonMonoBehaviour<AudioManager>.Instance.PlaySingleAudioWithKey ("OpenChest");

			chestAnimation.MeshRenderer.sortingLayerName = "Overlayer";
			Vector3 chestPosition = chestAnimation.transform.position;
			chestPosition.z = SORTING_ORDER;
			chestAnimation.transform.position = chestPosition;
			GUIManager.CloseAnimation (delegate
			{
				fullScreenBack.SetActive(true);

				GUIManager.OpenAnimation (null, true);
			});
			chestControl.Show ();
		}
		else if (e.Data == CachedEventOpenStartOpen)
		{
			CreateSystem ("FX_Result_Chest_open", boneChest.CachedTransform, activeSystemsChest);
			StartCoroutine (StartRouletteWithDelay (0.7f));
		}
	}

	private void GUIPopup_OnHide(GUIPopup popup)
	{
		if (popup.TypePopup == PopupType.Roulette)
		{
			 
			if (winCharaceterInRoulette || isCharacterUpgradedInRoulette)
			{
				 
				SingletonMonoBehaviour<GameManager>.Instance.StopGame (ScreenType.Main);
			}
			else
			{
				
				ShowNextLevel();
			}
		}
	}

	private void RouletteManager_OnCharacterWin(string characterID)
	{
		if (characterID != null)
		{
			winCharaceterInRoulette = true;
		}
	}

	private void RouletteManager_OnCharacterUpgraded(string characterID)
	{
		if (characterID != null)
		{
			isCharacterUpgradedInRoulette = true;
		}
	}
		
	private void ButtonRateUs_OnClick()
	{
		SingletonMonoBehaviour<AudioManager>.Instance.PlaySingleAudioWithKey ("ButtonPress2");

		if (SingletonMonoBehaviour<AdvertisingManager>.Instance.IsInternetAvailable)
		{
			if (OnRateUsChestShown != null)
			{
				OnRateUsChestShown ();
			}
		
			SingletonMonoBehaviour<RateMeManager>.Instance.RateItunes ();

			getProposalButtonControl.Hide ();
#if UNITY_ANALYTICS
			Analytics.CustomEvent ("open_chest");
#endif
			GUIManager.InputDisable (this);
			chestAnimation.State.SetAnimation (0, CachedAnimationUnlock, false);
			SingletonMonoBehaviour<AudioManager>.Instance.PlaySingleAudioWithKey ("Prize");
		}
		else
		{
			GUIManager.ShowPopup (PopupType.NoInternet);
		}
	}
}
