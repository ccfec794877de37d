/*
 * Runs a roulette reward popup driven by a Spine spin animation. Show fills the slots from
 * RouletteManager's current rewards, resets the skeleton and starts the spin only after the
 * overlay hides. Named events fired by the spin then drive the rest: fade start reveals labels and
 * prepares slots, switch sound plays audio, and spin end starts a coroutine that opens the reward,
 * spawns particle effects by reward type and closes the popup. Particle handlers live in
 * currentEffects and are stepped by hand in Update, and Show and Hide destroy them.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Spine.Unity;
using Spine;

public class RoulettePopup : GUIPopup
{
	/// <summary>
	/// These strings must match event and animation names in the skeleton data; the handler
	/// compares the EventData objects they resolve to, not the names.
	/// </summary>
	const string SPIN_EVENT_END = "Spin_End";
	const string SPIN_EVENT_SLOT_CHANGE = "Item_Switch";
	const string SPIN_EVENT_FADE_START = "Fade_Start";
	const string SPIN_EVENT_EFFECTS_START = "Effects_Start";
	const string SPIN_EVENT_SWITCH_SOUND = "Switch_Sound";
	const string SPIN_ANIMATION_NAME = "spin";

	[SerializeField]
	GUIDynamicCounter   	coinsLabel;
	[SerializeField]
	SkeletonAnimation   	rouletteAnimation;
	[SerializeField]
	tk2dTextMesh        	wonLabel;
	[SerializeField]
	GUIControl				hideControl;

	[SerializeField]
	GUIControl				rewardLabelControl;
	[SerializeField]
	GUIControl				starCoinsLabelControl;

	[SerializeField]
	GUIRouletteSlotsCreator     slotsCreator;
	[SerializeField]
	tk2dSprite                  rewardEffectParent;
	[SerializeField]
	float       				getRewardCreateCoinsEffectDelay		= 0.5f;
	[SerializeField]
	float                       hudDelayCoins    					= 0.3f;
	[SerializeField]
	float                       timeCloseDelay    					= 1f;
	[SerializeField]
	GUIRouletteProgressBar      rouletteProgressBar;
	[SerializeField]
	GameObject                  indicatorLayouter;
	[SerializeField]
	Transform                   incognitoEffectTransform;


	/// <summary>
	/// Filled lazily by the properties below; while skeletonDataAsset is unassigned they stay null
	/// and the lookup is retried on the next access.
	/// </summary>
	EventData                               cachedEvenetSpinEnd;
	EventData                               cachedEventSlotChange;
	EventData                               cachedEventFadeStart;
	EventData                               cachedEventEffectsStart;
	EventData                               cachedEventSwitchSound;
	Spine.Animation                         cachedSpinAnimation;
	ParticleSystemHandler                   idleIncognitoEffect;

	/// <summary>
	/// Resolved once from the running skeleton's data; Spine's FindAnimation yields null if no
	/// animation has that name.
	/// </summary>
	Spine.Animation CachedSpinAnimation
	{
		get
		{
			if (cachedSpinAnimation == null)
			{
				cachedSpinAnimation = rouletteAnimation.Skeleton.Data.FindAnimation(SPIN_ANIMATION_NAME);
			}
			return cachedSpinAnimation;
		}
	}
	EventData CachedEvenetSpinEnd
	{
		get
		{
			if (cachedEvenetSpinEnd == null && rouletteAnimation.skeletonDataAsset)
			{
				cachedEvenetSpinEnd = rouletteAnimation.skeletonDataAsset.GetSkeletonData(true).FindEvent(SPIN_EVENT_END);
			}
			return cachedEvenetSpinEnd;
		}
	}
	EventData CachedEventSlotChange
	{
		get
		{
			if (cachedEventSlotChange == null && rouletteAnimation.skeletonDataAsset)
			{
				cachedEventSlotChange = rouletteAnimation.skeletonDataAsset.GetSkeletonData(true).FindEvent(SPIN_EVENT_SLOT_CHANGE);
			}
			return cachedEventSlotChange;
		}
	}
	EventData CachedEventFadeStart
	{
		get
		{
			if (cachedEventFadeStart == null && rouletteAnimation.skeletonDataAsset)
			{
				cachedEventFadeStart = rouletteAnimation.skeletonDataAsset.GetSkeletonData(true).FindEvent(SPIN_EVENT_FADE_START);
			}
			return cachedEventFadeStart;
		}
	}
	EventData CachedEventEffectsStart
	{
		get
		{
			if (cachedEventEffectsStart == null && rouletteAnimation.skeletonDataAsset)
			{
				cachedEventEffectsStart = rouletteAnimation.skeletonDataAsset.GetSkeletonData(true).FindEvent(SPIN_EVENT_EFFECTS_START);
			}
			return cachedEventEffectsStart;
		}
	}
	EventData CachedEventSwitchSound
	{
		get
		{
			if (cachedEventSwitchSound == null && rouletteAnimation.skeletonDataAsset)
			{
				cachedEventSwitchSound = rouletteAnimation.skeletonDataAsset.GetSkeletonData(true).FindEvent(SPIN_EVENT_SWITCH_SOUND);
			}
			return cachedEventSwitchSound;

		}
	}
	/// <summary>
	/// Built once in Awake; slot i is filled from rewards[i] in InitializeSlots.
	/// </summary>
	List<GUIRouletteSlot>                   cachedSlots = new List<GUIRouletteSlot>();
	/// <summary>
	/// Effects spawned by this popup; Update steps them, and Show and Hide destroy them.
	/// </summary>
	List<ParticleSystemHandler>             currentEffects = new List<ParticleSystemHandler>();
	
	#region Callbacks
	
	void Awake()
	{
		cachedSlots = slotsCreator.CreateSlots();
	}
	
	protected override void OnEnable()
	{
		base.OnEnable();

		// Paired with the removals in OnDisable so handlers don't stack up when the popup is
		// enabled again.
		rouletteAnimation.State.Event += RouletteAnimation_Event;

		StatisticsManager.OnCoinsChanged += StatisticsManager_OnCoinsChanged;
		RouletteManager.OnCharacterWin	 += RouletteManager_OnCharacterWin;
	}
	
	protected override void OnDisable()
	{
		base.OnDisable();

		rouletteAnimation.State.Event -= RouletteAnimation_Event;

		StatisticsManager.OnCoinsChanged -= StatisticsManager_OnCoinsChanged;
		RouletteManager.OnCharacterWin	 -= RouletteManager_OnCharacterWin;
	}

	/// <summary>
	/// Steps every tracked effect with unscaled delta time; destroyed handlers compare equal to
	/// null under Unity's operator and are skipped.
	/// </summary>
	void Update()
	{
		for (int i = 0; i < currentEffects.Count; i++)
		{
			ParticleSystemHandler handler = currentEffects[i];
			if (handler != null)
				handler.Simulate(Time.unscaledDeltaTime);
		}
		if (idleIncognitoEffect != null)
		{
			idleIncognitoEffect.Simulate(Time.unscaledDeltaTime);
		}
	}
	
	#endregion

	#region GUIPopup callbacks

	/// <summary>
	/// The progress indicator and idle incognito effect appear only when premium or update
	/// characters are available and the chest type is Tutorial or Video; every other case hides the
	/// indicator.
	/// </summary>
	public override void Show(System.Action<GUIControl> onFinished, bool immediately = false, float delay = -1.0f, bool callInvokes = true)
	{
		if (SingletonMonoBehaviour<RouletteManager>.Instance.IsAvalaiblePremiumCharacters || SingletonMonoBehaviour<RouletteManager>.Instance.IsAvailableUpdateCharacters)
		{
			if (SingletonMonoBehaviour<RouletteManager>.Instance.ChestType == RouletteChestType.Tutorial || SingletonMonoBehaviour<RouletteManager>.Instance.ChestType == RouletteChestType.Video)
			{
				indicatorLayouter.SetActive(true);
				rouletteProgressBar.Initialize();
				idleIncognitoEffect = SingletonMonoBehaviour<ParticleSystemManager>.Instance.CreateSystem("FX_Roulette_incognito_idle", true, Vector3.zero, Quaternion.identity, incognitoEffectTransform, TransformMode.Local);
				if (idleIncognitoEffect != null)
				{
					idleIncognitoEffect.Play(true);
				}
			}
			else
			{
				indicatorLayouter.SetActive(false);
			}
		}
		else
		{
			indicatorLayouter.SetActive(false);
		}

		coinsLabel.SetValue(SingletonMonoBehaviour<StatisticsManager>.Instance.Coins, true);
		hideControl.HideImmediately();


		rewardLabelControl.HideImmediately();
		starCoinsLabelControl.HideImmediately();

		GUIManager.ShowOverlay(null, true);

		// Clears effects left over from an earlier show; setting handler to null only clears the
		// local variable.
		for (int i = 0; i < currentEffects.Count; i++)
		{
			ParticleSystemHandler handler = currentEffects[i];
			GameObject.Destroy(handler.gameObject);
			handler = null;
		}
		currentEffects.Clear();

		// Created looping, so it persists until Show or Hide destroys it.
		ParticleSystemHandler starEffect = CraeteEffect("FX_Level_HUD_star", rewardEffectParent.CachedTransform, true);
		if (starEffect != null)
		{
			currentEffects.Add(starEffect);
		}

		// Leaves the skeleton in its setup pose with no active track, so nothing plays until the
		// overlay has hidden.
		rouletteAnimation.State.SetAnimation(0, CachedSpinAnimation, false);
		rouletteAnimation.Skeleton.SetToSetupPose();
		rouletteAnimation.State.ClearTracks();

		InitializeSlots();

		// Calls the caller's callback first, then hides the overlay; the spin starts only in the
		// overlay's completion callback.
		System.Action<GUIControl> showOnFinished = (GUIControl control) => {
			if (onFinished != null) onFinished(control);
			GUIManager.HideOverlay(
				() => 
				{
					rouletteAnimation.State.SetAnimation(0, CachedSpinAnimation, false);
				}
				,
				false
			);
		};

		base.Show(showOnFinished, immediately, delay, callInvokes);
	}

	/// <summary>
	/// Destroys all effects, including the idle incognito one, and resets the slots before the base
	/// hide runs.
	/// </summary>
	public override void Hide(System.Action<GUIControl> onFinished, bool immediately = false, float delay = -1, bool callInvokes = true)
	{
		for (int i = 0; i < currentEffects.Count; i++)
		{
			ParticleSystemHandler handler = currentEffects[i];
			GameObject.Destroy(handler.gameObject);
			handler = null;
		}
		if (idleIncognitoEffect != null)
		{
			GameObject.Destroy(idleIncognitoEffect.gameObject);
			idleIncognitoEffect = null;
		}
		currentEffects.Clear();

		DeinitializeSlots();

		System.Action<GUIControl> hideOnFinished = (GUIControl control) => {
			if (onFinished != null)
				onFinished(control);
		};

		// Re-enables the input that CoroutineOpenReward disabled before closing.
		GUIManager.InputEnable(this);
		base.Hide(hideOnFinished, immediately, delay, callInvokes);
	}

	#endregion
	
	/// <summary>
	/// Does nothing if CurrentRewards is null; otherwise rewards needs at least one entry per slot,
	/// and at least 17 entries because index 16 feeds the won label.
	/// </summary>
	void InitializeSlots()
	{
		RouletteReward[] rewards = SingletonMonoBehaviour<RouletteManager>.Instance.CurrentRewards;

		if (rewards != null)
		{
			for (int i = 0; i < cachedSlots.Count; i++)
			{
				cachedSlots[i].InitSlot(rewards[i]);
			}
			if (wonLabel != null)
			{
				wonLabel.text = rewards[16].WinDescription();
			}
		}
	}

	void DeinitializeSlots()
	{
		for (int i = 0; i < cachedSlots.Count; i++)
			cachedSlots[i].DeinitSlot();
	}

	/// <summary>
	/// Matches e.Data by reference against the cached EventData; Effects_Start and Item_Switch are
	/// recognised but trigger nothing.
	/// </summary>
	void RouletteAnimation_Event(Spine.AnimationState state, int trackIndex, Spine.Event e)
	{
		if (e.Data == CachedEvenetSpinEnd)
		{
			// StartCoroutine needs an active, enabled component, so the check skips the reward
			// sequence when the popup is already off.
			if (isActiveAndEnabled) StartCoroutine(CoroutineOpenReward());
		}
		else if (e.Data == CachedEventFadeStart)
		{
			hideControl.Show();
			// Fade start hides the indicator, shows the hide and reward-label controls, and
			// prepares every slot.
			indicatorLayouter.SetActive(false);


			rewardLabelControl.Show();

			for (int i = 0; i < cachedSlots.Count; i++)
			{
				cachedSlots[i].PrepareSlot();
			}
		}
		else if (e.Data == CachedEventEffectsStart)
		{

		}
		else if (e.Data == CachedEventSlotChange)
		{

		}
		else if (e.Data == CachedEventSwitchSound)
		{
			SingletonMonoBehaviour<AudioManager>.Instance.PlayAudioWithKey("RouletteSpin");
		}
	}

	void StatisticsManager_OnCoinsChanged(int obj = 0)
	{
	}

	void RouletteManager_OnCharacterWin(string characterId)
	{
		indicatorLayouter.SetActive(false);
	}

	/// <summary>
	/// Returns null when rewardEffectParent is unassigned or creation fails; the sorting layer and
	/// order always come from rewardEffectParent's renderer, even when parent is a different
	/// transform such as coinsLabel.
	/// </summary>
	ParticleSystemHandler CraeteEffect(string assetLinkString, Transform parent, bool loop = false)
	{
		if (rewardEffectParent != null)
		{
			ParticleSystemHandler system = SingletonMonoBehaviour<ParticleSystemManager>.Instance.CreateSystem(assetLinkString, loop, Vector3.zero, Quaternion.identity, parent, TransformMode.Local);

			if (system != null)
			{
				SingletonMonoBehaviour<ParticleSystemManager>.Instance.SetLayer(system, rewardEffectParent.CachedRenderer.sortingLayerID);
				SingletonMonoBehaviour<ParticleSystemManager>.Instance.SortSystem(system, rewardEffectParent.CachedRenderer.sortingOrder);

				system.transform.localScale = Vector3.one;

				return system;
			}
		}

		return null;
	}
	
	/// <summary>
	/// Opens every slot, then asks RouletteManager to open the reward; its callback picks the
	/// effects from the reward type while this coroutine goes on to close the popup.
	/// </summary>
	IEnumerator CoroutineOpenReward()
	{
		for (int i = 0; i < cachedSlots.Count; i++)
			cachedSlots[i].OpenSlot();

		SingletonMonoBehaviour<RouletteManager>.Instance.OpenReward((RouletteRewardType rewardType) => 
		{
			// Premium character rewards skip the star-coins label; coin rewards start the coin
			// counter effect only once that label has finished showing.
			if (rewardType != RouletteRewardType.PremiumCharacter && starCoinsLabelControl != null)
			{
				starCoinsLabelControl.Show((obj) => 
				{
					switch (rewardType)
					{
						case RouletteRewardType.Coins1:
						case RouletteRewardType.Coins2:
						case RouletteRewardType.Coins3:
						case RouletteRewardType.Coins4:
							if (isActiveAndEnabled) 
								StartCoroutine(CoroutineCoinsEffect());
							break;
					}
				});
			}
			if (isActiveAndEnabled) 
				StartCoroutine(CoroutineRewardEffect(rewardType));
		});

		// Counted in real time and started right after OpenReward returns, not after its callback
		// finishes.
		yield return new WaitForSecondsRealtime(timeCloseDelay);

		// Input stays disabled through the close animation and Hide until a branch below turns it
		// back on.
		GUIManager.InputDisable(this);
		GUIManager.CloseAnimation(() => 
		{
			this.Hide((ctrl) => 
			{
				// On result screens input comes back at once; elsewhere it comes back only after
				// the open animation completes.
				if (GUIManager.ActiveScreen != null && (GUIManager.ActiveScreen.Type == ScreenType.Result || GUIManager.ActiveScreen.Type == ScreenType.ResultPayed))
				{
					GUIManager.InputEnable(this);
				}
				else
				{
					GUIManager.OpenAnimation(() => 
					{
						GUIManager.InputEnable(this);
					});
				}

			});
		});
	}

	/// <summary>
	/// Waits getRewardCreateCoinsEffectDelay real seconds (0.5 by default), then spawns
	/// FX_HUD_Coins for the four coin types only; other types add nothing.
	/// </summary>
	IEnumerator CoroutineRewardEffect(RouletteRewardType rewardType)
	{
		yield return new WaitForSecondsRealtime(getRewardCreateCoinsEffectDelay);
		
		ParticleSystemHandler system = null;

		switch (rewardType)
		{
			case RouletteRewardType.Coins1:
			case RouletteRewardType.Coins2:
			case RouletteRewardType.Coins3:
			case RouletteRewardType.Coins4:
				system = CraeteEffect("FX_HUD_Coins", rewardEffectParent.CachedTransform);
				break;
		}

		if (system != null)
		{
			currentEffects.Add(system);
		}
	}

	
	/// <summary>
	/// Runs hudDelayCoins real seconds (0.3 by default) after the star-coins label has finished
	/// showing, so with the defaults the coin counter moves 0.3 seconds after that.
	/// </summary>
	IEnumerator CoroutineCoinsEffect()
	{
		yield return new WaitForSecondsRealtime(hudDelayCoins);

		SingletonMonoBehaviour<AudioManager>.Instance.PlayAudioWithKey("CoinsCollect");

		// Called without the true flag that Show passes, so the counter can animate to the new
		// total instead of jumping straight to it.
		coinsLabel.SetValue(SingletonMonoBehaviour<StatisticsManager>.Instance.Coins);

		// Attached to the coin label but sorted with rewardEffectParent's renderer settings by
		// CraeteEffect.
		ParticleSystemHandler newSystem = CraeteEffect("FX_HUD_Popup_Coins", coinsLabel.transform);

		if (newSystem != null)
		{
			currentEffects.Add(newSystem);
		}
	}
}
