/*
 * Holds the data for a league rank reward and runs the popup that presents it. ShowPopup opens the
 * popup through GUIManager and calls Initialize, which hides both reward slots and lets SetReward
 * fill each one as gold, challenge pack, multiplayer pack or an animated chest. Pressing the
 * button either closes the popup or, when a chest was set up, starts the chest's unlock animation.
 * From then on Spine events drive the chain: unlock end starts the open animation, and jump start
 * lifts the chest into the overlay layer behind a screen transition. Start open then spawns
 * effects and, after 0.7 s, hands over to the roulette and hides the popup.
 */
using System.Collections;
using System.Collections.Generic;
using Spine;
using Spine.Unity;
using UnityEngine;
using Event = Spine.Event;
using EventData = Spine.EventData;
using Animation = Spine.Animation;
using AnimationState = Spine.AnimationState;

[System.Serializable]
public class LeagueRewardInfo
{
    /// <summary>
    /// firstRewardType fills the left slot and secondRewardType the right one; the pack ids and the
    /// gold amount are read only for the matching reward types.
    /// </summary>
    public int rank;
    public LeagueRewardType firstRewardType;
    public LeagueRewardType secondRewardType;
    [Enum(typeof(LevelPackID))]
    public string challengePackId;
    [Enum(typeof(MultiplayerLevelPackID))]
    public string multiplayerPackId;
    public int gold;

    /// <summary>
    /// Doubles the configured amount while double coins is active, so gold 50 is reported as 100.
    /// </summary>
    public int Gold
    {
        get
        {
            return SingletonMonoBehaviour<StatisticsManager>.Instance.IsDoubleCoins ? gold * 2 : gold;
        }
    }    
}

public class LeagueProgressPopup : GUIPopup
{    
    /// <summary>
    /// Written as the chest's world z at jump start; the roulette callback later puts the chest
    /// back at its local origin.
    /// </summary>
    const float SORTING_ORDER = -450f;

    [SerializeField]
    private tk2dTextMesh leftRewardLabel;
    [SerializeField]
    private tk2dTextMesh rightRewardLabel;
    [SerializeField]
    private tk2dUIItem buyButton;
    [SerializeField]
    private GUIControl chestControl;
    [SerializeField]
    private GameObject fullScreenBack;
    [SerializeField]
    private SkeletonUtilityBone boneChest;

    [SpineAnimation("", "leftChestAnimation"), SerializeField]
    private string nameAnimationAppear;
    [SpineAnimation("", "leftChestAnimation"), SerializeField]
    private string nameAnimationIdle;              
    [SerializeField, SpineAnimation("", "leftChestAnimation")]
    private string nameAnimationUnlock;
    [SpineAnimation("", "leftChestAnimation"), SerializeField]
    private string nameAnimationOpen;

    [SpineEvent("", "leftChestAnimation"), SerializeField]
    private string nameEventAppearEnd;
    [SpineEvent("", "leftChestAnimation"), SerializeField]
    private string nameEventUnlockStart;
    [SpineEvent("", "leftChestAnimation"), SerializeField]
    private string nameEventUnlockEnd;
    [SpineEvent("", "leftChestAnimation"), SerializeField]
    private string nameEventOpenJumpStart;
    [SpineEvent("", "leftChestAnimation"), SerializeField]
    private string nameEventOpenStartOpen;
    [SpineEvent("", "leftChestAnimation"), SerializeField]
    private string nameEventOpenEndOpen;

    [Header("LeftReward")]
    [SerializeField]
    private tk2dSprite leftRewardIconFlat;
    [SerializeField]
    private tk2dSprite leftRewardIconLogos;
    [SerializeField]
    private SkeletonAnimation leftChestAnimation;

    [Header("RightReward")]
    [SerializeField]
    private tk2dSprite rightRewardIconFlat;
    [SerializeField]
    private tk2dSprite rightRewardIconLogos;
    [SerializeField]
    private SkeletonAnimation rightChestAnimation;

    [SerializeField, SpriteName("leftRewardIconFlat")]
    private string goldRewardSpriteName;
    [SerializeField, SpriteName("leftRewardIconLogos")]
    private string multiplayerRewardSpriteName;    

    private LeagueRewardInfo currentRewardInfo;
    /// <summary>
    /// Set by any chest slot and read by the buy button to choose between opening the chest and
    /// closing the popup.
    /// </summary>
    private bool isChestNeedOpen;
    /// <summary>
    /// The chest that events act on. If both slots are chests, it is the right one, because that
    /// slot is filled second.
    /// </summary>
    private SkeletonAnimation activeChestAnimation;
    /// <summary>
    /// Spawned effect handlers: chest effects and slot effects are kept in separate lists.
    /// </summary>
    private List<ParticleSystemHandler> activeSystemsChest = new List<ParticleSystemHandler>();
    private List<ParticleSystemHandler> activeSystems = new List<ParticleSystemHandler>();

    private Animation cachedAnimationIdle;
    /// <summary>
    /// Animations are looked up by name in the left chest's skeleton data on first read and cached.
    /// A name that is not found returns null, and the lookup is repeated on each read.
    /// </summary>
    public Animation CachedAnimationAppear
    {
        get { return cachedAnimationAppear != null ? cachedAnimationAppear : cachedAnimationAppear = this.leftChestAnimation.Skeleton.Data.FindAnimation(this.nameAnimationAppear); }
    }
    public Animation CachedAnimationIdle
    {
        get { return cachedAnimationIdle != null ? cachedAnimationIdle : cachedAnimationIdle =  this.leftChestAnimation.Skeleton.Data.FindAnimation(this.nameAnimationIdle); }
    }
    private Animation cachedAnimationAppear;
    private Animation cachedAnimationUnlock;
    private Animation cachedAnimationOpen;

    public Animation CachedAnimationUnlock
    {
        get { return cachedAnimationUnlock != null ? cachedAnimationUnlock : cachedAnimationUnlock = this.leftChestAnimation.Skeleton.Data.FindAnimation(this.nameAnimationUnlock); }
    }
    public Animation CachedAnimationOpen
    {
        get { return cachedAnimationOpen != null ? cachedAnimationOpen : cachedAnimationOpen = this.leftChestAnimation.Skeleton.Data.FindAnimation(this.nameAnimationOpen); }
    }

    private EventData cachedEventAppearEnd;
    private EventData cachedEventUnlockStart;
    private EventData cachedEventUnlockEnd;
    private EventData cachedEventOpenJumpStart;
    private EventData cachedEventOpenStartOpen;
    private EventData cachedEventOpenEndOpen;

    /// <summary>
    /// Event data is cached the same way. The state event handler compares incoming events to these
    /// by reference.
    /// </summary>
    public EventData CachedEventAppearEnd
    {
        get { return cachedEventAppearEnd != null ? cachedEventAppearEnd : cachedEventAppearEnd = this.leftChestAnimation.Skeleton.Data.FindEvent(this.nameEventAppearEnd); }
    }
    public EventData CachedEventUnlockStart
    {
        get { return cachedEventUnlockStart != null ? cachedEventUnlockStart : cachedEventUnlockStart = this.leftChestAnimation.Skeleton.Data.FindEvent(this.nameEventUnlockStart); }
    }
    public EventData CachedEventUnlockEnd
    {
        get { return cachedEventUnlockEnd != null ? cachedEventUnlockEnd : cachedEventUnlockEnd = this.leftChestAnimation.Skeleton.Data.FindEvent(this.nameEventUnlockEnd); }
    }
    public EventData CachedEventOpenJumpStart
    {
        get { return cachedEventOpenJumpStart != null ? cachedEventOpenJumpStart : cachedEventOpenJumpStart = this.leftChestAnimation.Skeleton.Data.FindEvent(this.nameEventOpenJumpStart); }
    }
    public EventData CachedEventOpenStartOpen
    {
        get { return cachedEventOpenStartOpen != null ? cachedEventOpenStartOpen : cachedEventOpenStartOpen = this.leftChestAnimation.Skeleton.Data.FindEvent(this.nameEventOpenStartOpen); }
    }
    public EventData CachedEventOpenEndOpen
    {
        get { return cachedEventOpenEndOpen != null ? cachedEventOpenEndOpen : cachedEventOpenEndOpen = this.leftChestAnimation.Skeleton.Data.FindEvent(this.nameEventOpenEndOpen); }
    }

    protected override void OnEnable()
    {
        base.OnEnable();
        this.buyButton.OnClick += this.BuyButton_OnClick;
        // Both chests share one handler, which always acts on activeChestAnimation, whichever
        // chest raised the event.
        this.leftChestAnimation.State.Event += ChestAnimation_State_Event;
        this.rightChestAnimation.State.Event += ChestAnimation_State_Event;
    }

    protected override void OnDisable()
    {
        base.OnDisable();
        // Mirrors OnEnable so that a disabled popup no longer reacts to clicks or chest events.
        this.buyButton.OnClick -= this.BuyButton_OnClick;
        this.leftChestAnimation.State.Event -= ChestAnimation_State_Event;
        this.rightChestAnimation.State.Event -= ChestAnimation_State_Event;
    }    

    public static void ShowPopup(LeagueRewardInfo info)
    {
        // The callback receives the shown popup. Initialization and the rank sound happen only if
        // it is a LeagueProgressPopup and info is not null.
        GUIManager.ShowPopup(PopupType.ProgressLeague, null, (obj) =>
        {
            var leaguePopup = obj as LeagueProgressPopup;
            if (leaguePopup != null && info != null)
            {
                leaguePopup.Initialize(info);
                SingletonMonoBehaviour<AudioManager>.Instance.PlaySingleAudioWithKey("ANewRankReched");
            }                
        });
    }

    public void Initialize(LeagueRewardInfo info)
    {
        currentRewardInfo = info;

        // Every slot visual is turned off before filling, so a reused popup shows only the current
        // rewards.
        this.leftRewardIconFlat.gameObject.SetActive(false);
        this.leftRewardIconLogos.gameObject.SetActive(false);
        this.leftChestAnimation.gameObject.SetActive(false);

        this.rightRewardIconFlat.gameObject.SetActive(false);
        this.rightRewardIconLogos.gameObject.SetActive(false);
        this.rightChestAnimation.gameObject.SetActive(false);
        SetReward(currentRewardInfo.firstRewardType, leftRewardIconFlat, leftRewardIconLogos, leftRewardLabel, leftChestAnimation);
        SetReward(currentRewardInfo.secondRewardType, rightRewardIconFlat, rightRewardIconLogos, rightRewardLabel, rightChestAnimation);
    }

    public override void Show(System.Action<GUIControl> onFinished, bool immediately, float delay, bool callInvokes)
    {
        // The popup sound starts on show and is stopped by key in Hide.
        SingletonMonoBehaviour<AudioManager>.Instance.PlaySingleAudioWithKey("LeaguePopup");
        base.Show(onFinished, immediately, delay, callInvokes);
    }

    public override void Hide(System.Action<GUIControl> onFinished, bool immediately, float delay, bool callInvokes)
    {
        SingletonMonoBehaviour<AudioManager>.Instance.StopAudioWithKey("LeaguePopup");
        base.Hide(onFinished, immediately, delay, callInvokes);
    }

    private IEnumerator StartRouletteWithDelay(float delay)
    {
        // Runs inside the overlay callback: input is re-enabled after the buy button disabled it,
        // and the full-screen backing is hidden. The chest returns to the GUI_Elements layer at
        // its local origin, undoing the jump-start changes. The Video roulette chest then opens
        // and the popup hides.
        yield return new WaitForSecondsRealtime(delay);

        GUIManager.ShowOverlay(() =>
        {
            GUIManager.InputEnable(this);
            this.fullScreenBack.SetActive(false);
            GUIManager.InputEnable(this);           
            activeChestAnimation.MeshRenderer.sortingLayerName = "GUI_Elements";
            activeChestAnimation.transform.transform.localPosition = Vector3.zero;
            SingletonMonoBehaviour<RouletteManager>.Instance.OpenChest(RouletteChestType.Video);
            this.Hide();
        });        
    }

    private ParticleSystemHandler CreateSystem(string assetLinkString, Transform parent, List<ParticleSystemHandler> list, bool loop = false, float delay = 0f)
    {
        // Returns null without spawning when the name is empty, the parent or list is null, or the
        // manager yields no handler.
        if (!string.IsNullOrEmpty(assetLinkString) && parent != null && list != null)
        {
            ParticleSystemHandler psh = SingletonMonoBehaviour<ParticleSystemManager>.Instance.CreateSystem(assetLinkString, loop, Vector3.zero, Quaternion.identity, parent);
            if (psh != null)
            {
                // Resets the scale to one under the parent; a play delay is set only when
                // positive, so 0 plays immediately.
                psh.transform.localScale = Vector3.one;
                if (delay > 0)
                    psh.SetPlayDelay(delay);
                psh.Play();
                list.Add(psh);
                return psh;
            }
        }
        return null;
    }

    private void SetIdleChestAnimation()
    {
        // Resets to the setup pose and queues the looping idle animation. Update(0) applies it at
        // once, so the first rendered frame already shows the idle pose.
        this.activeChestAnimation.Skeleton.SetToSetupPose();
        this.activeChestAnimation.State.AddAnimation(0, this.CachedAnimationIdle, true, 0f);        
        this.activeChestAnimation.Update(0);
    }

    private void SetReward(LeagueRewardType type, tk2dSprite rewardIconFlat, tk2dSprite rewardIconLogo, tk2dTextMesh label, SkeletonAnimation chestAnim)
    {
        switch (type)
        {
            case LeagueRewardType.ChallengePack:
                // Finds the level pack whose PackId equals challengePackId and shows its icon.
                var challengePack = SingletonMonoBehaviour<LevelManager>.Instance.Packs.Find(item => item.PackId == currentRewardInfo.challengePackId);
                rewardIconLogo.SetSprite(challengePack.PackIconName);
                rewardIconLogo.gameObject.SetActive(true);
                label.text = LocalisationManager.LocalizedStringOrSource("ui.popup.league.progress.label.challenges");
                break;
            case LeagueRewardType.Chest:
                chestAnim.gameObject.SetActive(true);
                activeChestAnimation = chestAnim;
                SetIdleChestAnimation();
                label.text = LocalisationManager.LocalizedStringOrSource("ui.popup.league.progress.label.chest");
                // Marks the popup so that the button opens the chest instead of closing.
                isChestNeedOpen = true;
                break;
            case LeagueRewardType.Gold:
                rewardIconFlat.SetSprite(goldRewardSpriteName);
                rewardIconFlat.gameObject.SetActive(true);
                // Formats the doubled-aware amount, so Gold 100 shows "+100" followed by the
                // localized gold word.
                label.text = string.Format("+{0} {1}", this.currentRewardInfo.Gold.ToString(), LocalisationManager.LocalizedStringOrSource("ui.popup.league.progress.label.gold"));
                // A looping coin effect is attached under the gold icon.
                CreateSystem("FX_DailyBonus_coin_idle_4", rewardIconFlat.transform, activeSystems, true);
                break;
            case LeagueRewardType.MultiplayerPack:
                rewardIconLogo.gameObject.SetActive(true);
                rewardIconLogo.SetSprite(multiplayerRewardSpriteName);
                label.text = LocalisationManager.LocalizedStringOrSource("ui.popup.league.progress.label.mult");
                break;
        }
    }

    private void CachedStoreLevelPack_OnPriceChanged(StoreItem obj)
    {
    }

    private void BuyButton_OnClick()
    {
        // Input is disabled on every press; on the chest path it is re-enabled in the roulette
        // overlay callback.
        GUIManager.InputDisable(this);
        SingletonMonoBehaviour<AudioManager>.Instance.PlaySingleAudioWithKey("ButtonPress2");
        if (this.isChestNeedOpen)
        {
            // The unlock animation replaces idle on track 0, and the rest of the chest sequence
            // follows from its events.
            this.activeChestAnimation.State.SetAnimation(0, this.CachedAnimationUnlock, false);
			SingletonMonoBehaviour<AudioManager>.Instance.PlaySingleAudioWithKey("Prize");
        }
        else
        {
            this.Hide();
        }
    }

    private void ChestAnimation_State_Event(AnimationState state, int trackIndex, Event e)
    {
        if (e.Data == this.CachedEventAppearEnd)
        {
            // When the appear animation ends, a looping shine is attached to the chest bone.
            CreateSystem("FX_Result_Chest_shine_idle", this.boneChest.transform, this.activeSystemsChest, true);           
        }
        else if (e.Data == this.CachedEventUnlockStart)
        {
            // A one-shot lock effect plays on the chest bone as it unlocks.
            CreateSystem("FX_Result_Chest_lock_open", this.boneChest.transform, this.activeSystemsChest, false);
        }
        else if (e.Data == this.CachedEventUnlockEnd)
        {
            // The end of the unlock animation chains straight into the open animation.
            this.activeChestAnimation.State.SetAnimation(0, this.CachedAnimationOpen, false);
        }
        else if (e.Data == this.CachedEventOpenJumpStart)
        {
            SingletonMonoBehaviour<AudioManager>.Instance.PlaySingleAudioWithKey("OpenChest");
            // The chest moves to the Overlayer layer and the fixed z so it stays visible over the
            // close animation. The full-screen backing is switched on while the screen is covered,
            // then the open animation plays.
            activeChestAnimation.MeshRenderer.sortingLayerName = "Overlayer";

            var position = activeChestAnimation.transform.position;
            position.z = SORTING_ORDER;

            activeChestAnimation.transform.position = position;

            GUIManager.CloseAnimation(() =>
            {
                fullScreenBack.SetActive(true);
                GUIManager.OpenAnimation(null, true);
            });
            chestControl.Show(null, false, false);
         
        }
        else if (e.Data == this.CachedEventOpenStartOpen)
        {
            // The open effect plays on the chest bone; 0.7 s later the roulette takes over.
            CreateSystem("FX_Result_Chest_open", this.boneChest.transform, this.activeSystemsChest);           
            StartCoroutine(StartRouletteWithDelay(0.7f));
        }      
    }
}
