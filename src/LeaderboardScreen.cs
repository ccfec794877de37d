/*
 * Runs the leaderboard screen. It shows the current player's rating, nickname, flag and world
 * place, colours each league threshold the rating has reached, and sets the state of the silver,
 * gold and platina cups and reward icons. Tabs switch between the league view and a rating list;
 * the world, country and friends lists arrive through MultiplayerGameManager events and fill a
 * pool of cells built once in Awake. Each Show clears the shine effects and rebuilds the screen
 * state. If a league reward is pending, a coroutine plays an unlock splash, refreshes the cups
 * after a delay and opens the unlock popup, and hiding a popup rebuilds the screen again.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Spine.Unity;

public class LeaderboardScreen : GUIScreen
{
    /// <summary>
    /// Sprite used for the player's flag when no sprite matches the upper-cased country code.
    /// </summary>
    private const string DEFAULT_COUNTRY_FLAG_NAME = "unknown";

    public enum LeaderboardScreenType
    {
        League,
        RatingWorld,
        RatingCountry,
        RatingFriends
    }

    #region SerilizeFields
    [SerializeField] private GUIControl silverControl;
    [SerializeField] private GUIControl goldControl;
    [SerializeField] private GUIControl platinaControl;
    [SerializeField] private GUILayouter rootLayouter;
    [SerializeField] private ScrollView scrollView;

    [SerializeField] private tk2dUIItem buttonLeague;
    [SerializeField] private tk2dUIItem buttonWorld;
    [SerializeField] private tk2dUIItem buttonCountry;
    [SerializeField] private tk2dUIItem buttonFriends;

    [SerializeField] private tk2dUIItem buttonBack;

    [SerializeField] private tk2dTextMesh labelNickname;
    [SerializeField] private tk2dTextMesh labelPlace;
    [SerializeField] private tk2dTextMesh labelScore;

    [SerializeField] private tk2dSprite currentPlayerFlag;

    [SerializeField] private tk2dTextMesh labelScoreBronzeLeague;
    [SerializeField] private tk2dTextMesh labelScoreSilverLeague;
    [SerializeField] private tk2dTextMesh labelScoreGoldLeague;
    [SerializeField] private tk2dTextMesh labelScorePlatinaLeague;

    [SerializeField] private Transform effectTransformCurrentBronze;
    [SerializeField] private Transform effectTransformCurrentSilver;
    [SerializeField] private Transform effectTransformCurrentGold;
    [SerializeField] private Transform effectTransformCurrentPlatina;

    [SerializeField] private GUIControl controlRewardSilver;
    [SerializeField] private GUIControl controlRewardGold;
    [SerializeField] private GUIControl controlRewardPlatina;

    [SerializeField] private tk2dSprite spriteRewardSilver;
    [SerializeField] private tk2dSprite spriteRewardGold;
    [SerializeField] private tk2dSprite spriteRewardPlatina;

    [SpriteName("spriteRewardSilver"), SerializeField] private string spriteButtonActive;
    [SpriteName("spriteRewardSilver"), SerializeField] private string spriteButtonInactive;

    [SerializeField] private tk2dSprite silverCupSprite;
    [SpriteName("spriteRewardSilver"), SerializeField] private string silverCupUnlockedSprite;
    [SpriteName("spriteRewardSilver"), SerializeField] private string silverCupLockedSprite;

    [SerializeField] private tk2dSprite goldCupSprite;
    [SpriteName("spriteRewardSilver"), SerializeField] private string goldCupUnlockedSprite;
    [SpriteName("spriteRewardSilver"), SerializeField] private string goldCupLockedSprite;

    [SerializeField] private tk2dSprite platinaCupSprite;
    [SpriteName("spriteRewardSilver"), SerializeField] private string platinaCupUnlockedSprite;
    [SpriteName("spriteRewardSilver"), SerializeField] private string platinaCupLockedSprite;

    [SerializeField] private tk2dSlicedSprite buttonLeagueSprite;
    [SerializeField] private tk2dSlicedSprite buttonWorldSprite;
    [SerializeField] private tk2dSlicedSprite buttonCountrySprite;
    [SerializeField] private tk2dSlicedSprite buttonFriendsSprite;

    [SerializeField] private Transform scrollContentTransform;
    [SerializeField] private GUILayouter leagueLayouter;
    [SerializeField] private GUILayouter ratingLayouter;
    [SerializeField] private GUILayoutCell ratingHeaderLayouter;
    [SerializeField] private GUIRatingInfoCell guiRatingInfoCell;
    [SerializeField] private GUILayoutCell ratingItemsHandlerCell;
    [SerializeField] private int numberRatingCells = 25;
    #endregion

    #region Variables
    /// <summary>
    /// Starts as League, the first enum member, so the first Show opens the league view.
    /// </summary>
    private LeaderboardScreenType leaderboardScreenType;

    public LeaderboardScreenType LeaderboardType
    {
        get { return leaderboardScreenType; }
        private set
        {
            // CheckLayouters runs only when the value changes, so clicking the tab that is already
            // selected does not re-apply the layout. The click handlers still send a new list
            // request.
            if (leaderboardScreenType != value)
            {
                leaderboardScreenType = value;
                CheckLayouters();
            }
        }
    }

    /// <summary>
    /// Single looping idle effect on the highlighted cup. It is kept outside rewardsShineEffects,
    /// so ClearEffects does not destroy it; CheckEffects reuses it and moves it to another cup.
    /// </summary>
    private ParticleSystemHandler currentCupEffectIdle;
    /// <summary>
    /// Looping shine effects on unclaimed reward icons. Update advances them each frame, and
    /// ClearEffects destroys them and empties the list.
    /// </summary>
    private List<ParticleSystemHandler> rewardsShineEffects = new List<ParticleSystemHandler>();

    private string silverLeagueGuiCharacterIconName;
    private string goldLeagueGuiCharacterIconName;
    private string platinaLeagueGuiCharacterIconName;

    /// <summary>
    /// Kept between calls, so if CheckEffects matches no case, the idle effect stays on the cup it
    /// used last time.
    /// </summary>
    private Transform idleEffectParentTransform;

    /// <summary>
    /// Pool of list cells created once in Awake; InitRatingInfoCells reuses it for every list and
    /// only toggles and re-initialises the cells.
    /// </summary>
    private List<GUIRatingInfoCell> ratingInfoCells = new List<GUIRatingInfoCell>();

    /// <summary>
    /// Colour for league threshold labels the player's rating has reached; labels not yet reached
    /// are white.
    /// </summary>
    private Color colorReached = new Color(144.0f / 255.0f, 89.0f / 255.0f, 195.0f / 255.0f, 1.0f);
    #endregion

    /// <summary>
    /// The reward icons and the cell pool are built once per instance; each Show refreshes
    /// everything else.
    /// </summary>
    private void Awake()
    {
        SetLeaguesRewards();
        CreateScrollViewContent(leaderboardScreenType);
    }

    /// <summary>
    /// Subscriptions are paired with OnDisable because the manager and popup events are static and
    /// would otherwise keep calling this screen after it is disabled.
    /// </summary>
    private void OnEnable()
    {
        buttonWorld.OnClick += ButtonWorld_OnClick;
        buttonLeague.OnClick += ButtonLeague_OnClick;
        buttonCountry.OnClick += ButtonCountry_OnClick;
        buttonFriends.OnClick += ButtonFriends_OnClick;
        buttonBack.OnClick += ButtonBack_OnClick;

        MultiplayerGameManager.OnGetTopWorldRatingPlayers += MultiplayerGameManager_OnGetTopRatingPlayers;
        MultiplayerGameManager.OnGetTopFriendsRatingPlayers += MultiplayerGameManager_OnGetTopFriendsRatingPlayers;
        MultiplayerGameManager.OnGetTopCountryRatingPlayers += MultiplayerGameManager_OnGetTopCountryRatingPlayers;

        GUIPopup.OnHide += UnlockLeagueCharacterPopup_OnHide;
    }

    private void OnDisable()
    {
        buttonWorld.OnClick -= ButtonWorld_OnClick;
        buttonLeague.OnClick -= ButtonLeague_OnClick;
        buttonCountry.OnClick -= ButtonCountry_OnClick;
        buttonFriends.OnClick -= ButtonFriends_OnClick;
        buttonBack.OnClick -= ButtonBack_OnClick;

        MultiplayerGameManager.OnGetTopWorldRatingPlayers -= MultiplayerGameManager_OnGetTopRatingPlayers;
        MultiplayerGameManager.OnGetTopFriendsRatingPlayers -= MultiplayerGameManager_OnGetTopFriendsRatingPlayers;
        MultiplayerGameManager.OnGetTopCountryRatingPlayers -= MultiplayerGameManager_OnGetTopCountryRatingPlayers;

        GUIPopup.OnHide -= UnlockLeagueCharacterPopup_OnHide;
    }

    /// <summary>
    /// Advances the shine effects by unscaled frame time, so they move at the same rate whatever
    /// Time.timeScale is.
    /// </summary>
    private void Update()
    {
        if (rewardsShineEffects != null)
        {
            for (int i = 0, count = rewardsShineEffects.Count; i < count; i++)
            {
                ParticleSystemHandler effect = rewardsShineEffects[i];
                if (effect != null)
                {
                    effect.Simulate(Time.unscaledDeltaTime);
                }
            }
        }
    }

    /// <summary>
    /// Rebuilds the whole screen state. Old shine effects are cleared first, so calling this again
    /// does not stack them. If a league reward is pending, the cup, effect and reward refresh is
    /// left to the UnlockCharacter coroutine and the method returns early.
    /// </summary>
    private void ShowSequence()
    {
        ClearEffects();

        var multiplayerGameManager = SingletonMonoBehaviour<MultiplayerGameManager>.Instance;
        GUIManager.ProposalCornerDisable();

        SetTextLabels();
        CheckLayouters();

        // Only the first pending league in silver, gold, platina order gets the splash. If none of
        // the three flags is set, the transform stays null and the coroutine skips the sound and
        // splash but still refreshes and opens the popup.
        if (multiplayerGameManager.IsLeagueRewardAvailable)
        {
            Transform unlockCharacterEffectTransform = null;

            if (multiplayerGameManager.IsSilverLeagueRewardAvailable)
            {
                unlockCharacterEffectTransform = effectTransformCurrentSilver;
            }
            else if (multiplayerGameManager.IsGoldLeagueRewardAvailable)
            {
                unlockCharacterEffectTransform = effectTransformCurrentGold;
            }
            else if (multiplayerGameManager.IsPlatinaLeagueRewardAvailable)
            {
                unlockCharacterEffectTransform = effectTransformCurrentPlatina;
            }

            StartCoroutine(UnlockCharacter(unlockCharacterEffectTransform));
            return;
        }

        CheckCupSprites();
        CheckEffects();
        CheckRewards();
    }

    /// <summary>
    /// The state is built before base.Show, so the labels, layout and cups are correct when the
    /// screen appears.
    /// </summary>
    public override void Show(Action<GUIControl> onFinished, bool immediately, float delay, bool callInvokes)
    {
        ShowSequence();
        base.Show(onFinished, immediately, delay, callInvokes);
    }

    /// <summary>
    /// Shine effects are destroyed when the screen hides; the idle cup effect is not in that list
    /// and survives.
    /// </summary>
    public override void Hide(Action<GUIControl> onFinished, bool immediately, float delay, bool callInvokes)
    {
        ClearEffects();
        base.Hide(onFinished, immediately, delay, callInvokes);
    }

    public override void OpenAnimationEnd()
    {
        base.OpenAnimationEnd();
    }

    /// <summary>
    /// Background characters are hidden only once the close animation has finished.
    /// </summary>
    public override void CloseAnimationEnd()
    {
        GUIManager.HideBackgroundCharacters();
        base.CloseAnimationEnd();
    }

    /// <summary>
    /// Both waits use real time, so the 0.2 s splash lead and the 1.0 s pause before the popup
    /// ignore Time.timeScale. The popup opens 1.2 s after the coroutine starts, and hiding that
    /// popup reruns ShowSequence through UnlockLeagueCharacterPopup_OnHide.
    /// </summary>
    private IEnumerator UnlockCharacter(Transform effectTransform)
    {
        if (effectTransform != null)
        {
            SingletonMonoBehaviour<AudioManager>.Instance.PlaySingleAudioWithKey("GetCharacterCommon", effectTransform);

            SingletonMonoBehaviour<ParticleSystemManager>.Instance.PlaySystemOnce("FX_LeaderBoard_splash", Vector3.zero, Quaternion.identity, effectTransform, TransformMode.Local);
        }
        
        yield return new WaitForSecondsRealtime(0.2f);

        // The reward icons and cups are refreshed only after the splash has started, so the change
        // appears under the splash.
        CheckRewards();
        
        CheckCupSprites();

        CheckEffects();

        yield return new WaitForSecondsRealtime(1.0f);
        
        GUIManager.ShowPopup(PopupType.UnlockLeagueCharacter);
    }

    /// <summary>
    /// Destroys the GameObject of each non-null shine effect, then empties the list so Update no
    /// longer touches destroyed handlers.
    /// </summary>
    private void ClearEffects()
    {
        if (rewardsShineEffects != null)
        {
            for (int i = 0, count = rewardsShineEffects.Count; i < count; i++)
            {
                var systemHandler = rewardsShineEffects[i];
                if (systemHandler != null)
                {
                    Destroy(systemHandler.gameObject);
                }
            }

            rewardsShineEffects.Clear();
        }
    }

    /// <summary>
    /// Fills the player panel and league threshold labels from the current network user. The place
    /// label is filled later by a callback.
    /// </summary>
    private void SetTextLabels()
    {
        int rating = NetworkUserManager.Instance.CurrentNetworkUser.Rating;

        labelScore.text = rating.ToString();
        labelNickname.text = NetworkUserManager.Instance.CurrentUserNickname;

        // SetSprite returns false when no sprite matches the upper-cased code; the flag then falls
        // back to the default sprite.
        if (!currentPlayerFlag.SetSprite(NetworkUserManager.Instance.CurrentNetworkUser.CountryCode.ToUpper()))
        {
            currentPlayerFlag.SetSprite(DEFAULT_COUNTRY_FLAG_NAME);
        }

        // Preffer to use world position instead of friends 
        SingletonMonoBehaviour<MultiplayerGameManager>.Instance.GetCurrentUserWorldPosition((int position) =>
        {
            // Runs whenever the manager delivers the world position, which may be after this
            // method has returned.
            labelPlace.text = position.ToString();
        });

        // The thresholds are cast to int, so any fractional part is dropped. For example, a
        // threshold of 1500.7 shows as 1500, while the colour checks use the int value.
        int silverLeagueRating = (int)SingletonMonoBehaviour<MultiplayerGameManager>.Instance.RatingForSilverLeagueOpen;
        int goldLeagueRating = (int)SingletonMonoBehaviour<MultiplayerGameManager>.Instance.RatingForGoldLeagueOpen;
        int platinaLeagueRating = (int)SingletonMonoBehaviour<MultiplayerGameManager>.Instance.RatingForPlatinaLeagueOpen;

        // Bronze has no threshold, so it always shows 0 and is coloured as reached for any
        // non-negative rating.
        labelScoreBronzeLeague.text = "0";
        labelScoreBronzeLeague.color = rating >= 0 ? colorReached : Color.white;

        labelScoreSilverLeague.text = silverLeagueRating.ToString();
        labelScoreSilverLeague.color = rating >= silverLeagueRating ? colorReached : Color.white;

        labelScoreGoldLeague.text = goldLeagueRating.ToString();
        labelScoreGoldLeague.color = rating >= goldLeagueRating ? colorReached : Color.white;

        labelScorePlatinaLeague.text = platinaLeagueRating.ToString();
        labelScorePlatinaLeague.color = rating >= platinaLeagueRating ? colorReached : Color.white;
    }

    /// <summary>
    /// All three cups are hidden first, so only the branches below decide what is visible.
    /// </summary>
    private void CheckCupSprites()
    {
        silverControl.HideImmediately();
        goldControl.HideImmediately();
        platinaControl.HideImmediately();

        var multiplayerGameManager = SingletonMonoBehaviour<MultiplayerGameManager>.Instance;
        int rating = NetworkUserManager.Instance.CurrentNetworkUser.Rating;

        // These saved flags record that a league's character reward was already claimed.
        bool isSilverLeagueCharRec = CustomPlayerPrefs.GetBool("Is_silver_league_reward_recieved");
        bool isGoldLeagueCharRec = CustomPlayerPrefs.GetBool("Is_gold_league_reward_recieved");
        bool isPlatinaLeagueCharRec = CustomPlayerPrefs.GetBool("Is_platina_league_reward_recieved");
        
        // For a claimed league, the cup shows at once only when no reward is pending for it and
        // the rating still meets its threshold.
        if (isSilverLeagueCharRec)
        {
            if (!multiplayerGameManager.IsSilverLeagueRewardAvailable && rating >= multiplayerGameManager.RatingForSilverLeagueOpen)
            {
                silverControl.ShowImmediately();
            }
            else
            {
                silverControl.HideImmediately();
            }
        }
        else
        {
            // An unclaimed league with a pending reward gets the animated Show; otherwise its cup
            // sprite is set to the locked image.
            if (multiplayerGameManager.IsSilverLeagueRewardAvailable)
            {
                silverControl.Show();
            }
            else
            {
                silverCupSprite.SetSprite(silverCupLockedSprite);
            }
        }

        if (isGoldLeagueCharRec)
        {
            if (!multiplayerGameManager.IsGoldLeagueRewardAvailable && rating >= multiplayerGameManager.RatingForGoldLeagueOpen)
            {
                goldControl.ShowImmediately();
            }
            else
            {
                goldControl.HideImmediately();
            }
        }
        else
        {
            // Gold animates only when silver has no pending reward, so at most one cup animates,
            // in silver, gold, platina order.
            if (!multiplayerGameManager.IsSilverLeagueRewardAvailable && multiplayerGameManager.IsGoldLeagueRewardAvailable)
            {
                goldControl.Show();
            }
            else
            {
                goldCupSprite.SetSprite(goldCupLockedSprite);
            }
        }

        if (isPlatinaLeagueCharRec)
        {
            if (!multiplayerGameManager.IsPlatinaLeagueRewardAvailable && rating >= multiplayerGameManager.RatingForPlatinaLeagueOpen)
            {
                platinaControl.ShowImmediately();
            }
            else
            {
                platinaControl.HideImmediately();
            }
        }
        else
        {
            // Platina animates only when neither silver nor gold has a pending reward.
            if (!multiplayerGameManager.IsSilverLeagueRewardAvailable && !multiplayerGameManager.IsGoldLeagueRewardAvailable && multiplayerGameManager.IsPlatinaLeagueRewardAvailable)
            {
                platinaControl.Show();
            }
            else
            {
                platinaCupSprite.SetSprite(platinaCupLockedSprite);
            }
        }
    }

    /// <summary>
    /// Shows a league's reward icon only while its claimed flag is unset and its cached store
    /// character is not bought. Each shown icon gets a looping shine effect.
    /// </summary>
    private void CheckRewards()
    {
        var multiplayerGameManager = SingletonMonoBehaviour<MultiplayerGameManager>.Instance;

        bool isSilverLeagueCharRec = CustomPlayerPrefs.GetBool("Is_silver_league_reward_recieved");
        bool isGoldLeagueCharRec = CustomPlayerPrefs.GetBool("Is_gold_league_reward_recieved");
        bool isPlatinaLeagueCharRec = CustomPlayerPrefs.GetBool("Is_platina_league_reward_recieved");

        // For example, an unclaimed gold reward whose character was already bought in the store is
        // hidden and gets no effect.
        bool isShowSilverReward = !isSilverLeagueCharRec && !multiplayerGameManager.CachedSilverStoreCharacter.Bought;
        bool isShowGoldReward = !isGoldLeagueCharRec && !multiplayerGameManager.CachedGoldStoreCharacter.Bought;
        bool isShowPlatinaReward = !isPlatinaLeagueCharRec && !multiplayerGameManager.CachedPlatinaStoreCharacter.Bought;

        controlRewardSilver.gameObject.SetActive(isShowSilverReward);
        controlRewardGold.gameObject.SetActive(isShowGoldReward);
        controlRewardPlatina.gameObject.SetActive(isShowPlatinaReward);

        if (isShowSilverReward)
        {
            CreateEffect("FX_Leaderboard_Cup_idle", true, effectTransformCurrentSilver);
        }

        if (isShowGoldReward)
        {
            CreateEffect("FX_Leaderboard_Cup_idle", true, effectTransformCurrentGold);
        }

        if (isShowPlatinaReward)
        {
            CreateEffect("FX_Leaderboard_Cup_idle", true, effectTransformCurrentPlatina);
        }
    }

    /// <summary>
    /// Creates the effect at the parent's local origin and starts it; it is tracked in
    /// rewardsShineEffects so Update and ClearEffects can reach it.
    /// </summary>
    private void CreateEffect(string effectName, bool isLoop, Transform parentTransform)
    {
        ParticleSystemHandler currentEffect = SingletonMonoBehaviour<ParticleSystemManager>.Instance.CreateSystem(effectName, isLoop,  Vector3.zero, Quaternion.identity, parentTransform, TransformMode.Local);
        // A null result from the manager is skipped, so it is not added to the list.
        if (currentEffect != null)
        {
            currentEffect.Play();
            rewardsShineEffects.Add(currentEffect);
        }
    }

    /// <summary>
    /// Places the single idle effect on a cup. With no pending reward it marks the player's current
    /// league; otherwise it marks the first league with a pending reward, in silver, gold, platina
    /// order.
    /// </summary>
    private void CheckEffects()
    {
        var multiplayerGameManager = SingletonMonoBehaviour<MultiplayerGameManager>.Instance;

        if (!multiplayerGameManager.IsLeagueRewardAvailable)
        {
            switch (multiplayerGameManager.CurrentLeague)
            {
                case LeagueType.Bronze:
                    idleEffectParentTransform = effectTransformCurrentBronze;
                    break;
                case LeagueType.Silver:
                    idleEffectParentTransform = effectTransformCurrentSilver;
                    break;
                case LeagueType.Gold:
                    idleEffectParentTransform = effectTransformCurrentGold;
                    break;
                case LeagueType.Platina:
                    idleEffectParentTransform = effectTransformCurrentPlatina;
                    break;
            }
        }
        else
        {
            if (multiplayerGameManager.IsSilverLeagueRewardAvailable)
            {
                idleEffectParentTransform = effectTransformCurrentSilver;
            }
            else if (!multiplayerGameManager.IsSilverLeagueRewardAvailable && multiplayerGameManager.IsGoldLeagueRewardAvailable)
            {
                idleEffectParentTransform = effectTransformCurrentGold;
            }
            else if (!multiplayerGameManager.IsSilverLeagueRewardAvailable && !multiplayerGameManager.IsGoldLeagueRewardAvailable && multiplayerGameManager.IsPlatinaLeagueRewardAvailable)
            {
                idleEffectParentTransform = effectTransformCurrentPlatina;
            }
        }

        // The effect is created on the first call with a valid parent. Later calls reparent the
        // existing one and reset it to the parent's origin before playing it again.
        if (idleEffectParentTransform)
        {
            if (currentCupEffectIdle == null)
            {
                currentCupEffectIdle = SingletonMonoBehaviour<ParticleSystemManager>.Instance.CreateSystem("FX_Popup_LevelPack_idle_2", true, Vector3.zero, Quaternion.identity, idleEffectParentTransform, TransformMode.Local);
            }

            if (currentCupEffectIdle != null)
            {
                currentCupEffectIdle.transform.SetParent(idleEffectParentTransform);
                currentCupEffectIdle.transform.localPosition = Vector3.zero;

                currentCupEffectIdle.Play();
            }
        }
    }

    /// <summary>
    /// The League tab shows the league layout and hides the rating list and its header; each rating
    /// tab does the opposite.
    /// </summary>
    private void CheckLayouters()
    {
        switch (leaderboardScreenType)
        {
            case LeaderboardScreenType.League:
                leagueLayouter.gameObject.SetActive(true);
                ratingLayouter.gameObject.SetActive(false);
                ratingHeaderLayouter.gameObject.SetActive(false);

                // The selected tab's button always gets spriteButtonInactive and the other three
                // get spriteButtonActive.
                buttonLeagueSprite.SetSprite(spriteButtonInactive);
                buttonWorldSprite.SetSprite(spriteButtonActive);
                buttonCountrySprite.SetSprite(spriteButtonActive);
                buttonFriendsSprite.SetSprite(spriteButtonActive);
                break;
            case LeaderboardScreenType.RatingWorld:
                leagueLayouter.gameObject.SetActive(false);
                ratingLayouter.gameObject.SetActive(true);
                ratingHeaderLayouter.gameObject.SetActive(true);

                buttonLeagueSprite.SetSprite(spriteButtonActive);
                buttonWorldSprite.SetSprite(spriteButtonInactive);
                buttonCountrySprite.SetSprite(spriteButtonActive);
                buttonFriendsSprite.SetSprite(spriteButtonActive);
                break;
            case LeaderboardScreenType.RatingCountry:
                leagueLayouter.gameObject.SetActive(false);
                ratingLayouter.gameObject.SetActive(true);
                ratingHeaderLayouter.gameObject.SetActive(true);

                buttonLeagueSprite.SetSprite(spriteButtonActive);
                buttonWorldSprite.SetSprite(spriteButtonActive);
                buttonCountrySprite.SetSprite(spriteButtonInactive);
                buttonFriendsSprite.SetSprite(spriteButtonActive);
                break;
            case LeaderboardScreenType.RatingFriends:
                leagueLayouter.gameObject.SetActive(false);
                ratingLayouter.gameObject.SetActive(true);
                ratingHeaderLayouter.gameObject.SetActive(true);

                buttonLeagueSprite.SetSprite(spriteButtonActive);
                buttonWorldSprite.SetSprite(spriteButtonActive);
                buttonCountrySprite.SetSprite(spriteButtonActive);
                buttonFriendsSprite.SetSprite(spriteButtonInactive);
                break;
        }
    }

    /// <summary>
    /// Finds the shop characters marked as silver, gold or platina league rewards. It looks up the
    /// matching GUI character by CharacterID and puts that icon on the reward sprite. If several
    /// store items share a league, the last one wins, and an empty icon name leaves the sprite
    /// unchanged.
    /// </summary>
    private void SetLeaguesRewards()
    {
        for (int i = 0, count = SingletonMonoBehaviour<ShopManager>.Instance.StoreItemsCharacters.Count; i < count; i++)
        {
            var storeItem = SingletonMonoBehaviour<ShopManager>.Instance.StoreItemsCharacters[i];
            if (storeItem != null)
            {
                if (storeItem.SpecialLeagueType == LeagueCharacterEnum.Silver)
                {
                    var character = GUIManager.GUICharacters.Find((e) => storeItem.CharacterID == e.CharacterID);
                    silverLeagueGuiCharacterIconName = character.CharacterIcon;

                    if (!string.IsNullOrEmpty(silverLeagueGuiCharacterIconName))
                    {
                        spriteRewardSilver.SetSprite(silverLeagueGuiCharacterIconName);
                    }
                }

                if (storeItem.SpecialLeagueType == LeagueCharacterEnum.Gold)
                {
                    var character = GUIManager.GUICharacters.Find((e) => storeItem.CharacterID == e.CharacterID);
                    goldLeagueGuiCharacterIconName = character.CharacterIcon;

                    if (!string.IsNullOrEmpty(goldLeagueGuiCharacterIconName))
                    {
                        spriteRewardGold.SetSprite(goldLeagueGuiCharacterIconName);
                    }
                }

                if (storeItem.SpecialLeagueType == LeagueCharacterEnum.Platina)
                {
                    var character = GUIManager.GUICharacters.Find((e) => storeItem.CharacterID == e.CharacterID);
                    platinaLeagueGuiCharacterIconName = character.CharacterIcon;
                    
                    if (!string.IsNullOrEmpty(platinaLeagueGuiCharacterIconName))
                    {
                        spriteRewardPlatina.SetSprite(platinaLeagueGuiCharacterIconName);
                    }
                }
            }
        }
    }

    private void RefreshSkeletonAnimation(SkeletonAnimation skeletonAnimation)
    {
        if (skeletonAnimation != null)
        {
            var atlases = skeletonAnimation.skeletonDataAsset.atlasAssets;
            foreach (var atlasAsset in atlases)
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
    /// Instantiates numberRatingCells copies of the cell prefab under the scroll content. Each
    /// cell's root layouter is registered with ratingItemsHandlerCell so layout positions it, and
    /// the cell is kept in ratingInfoCells for reuse.
    /// </summary>
    private void CreateScrollViewContent(LeaderboardScreenType type)
    {
        for (int i = 0; i < numberRatingCells; ++i)
        {
            var ratingInfoCell = Instantiate(guiRatingInfoCell, scrollContentTransform);

            ratingItemsHandlerCell.LayoutHandlerObjects.Add(ratingInfoCell.RootLayouter.gameObject);
            ratingInfoCells.Add(ratingInfoCell);
        }
    }

    /// <summary>
    /// Fills the pooled cells from a list received from the manager, then resizes the scroll view.
    /// Place is index plus one, so the list order is taken as the ranking.
    /// </summary>
    private void InitRatingInfoCells(List<NetworkUser> users)
    {
        int lastUserIndex = 0;
        // With null users the cells keep their previous contents; only the layout and scroll view
        // are reset. An empty list hides every cell.
        if (users != null)
        {
            for (int i = 0, count = users.Count; i < count; i++)
            {
                var user = users[i];
                // Users without a nickname are shown as "Noname".
                string nickname = string.IsNullOrEmpty(user.Nickname) ? "Noname" : user.Nickname;
                string score = user.Rating.ToString();
                string place = (i + 1).ToString();
                string countryFlag = user.CountryCode;

                ratingInfoCells[i].gameObject.SetActive(true);
                ratingInfoCells[i].Init(score, nickname, place, countryFlag);
                lastUserIndex = i;
            }

            // Cells beyond the received count are hidden, so a shorter list does not leave stale
            // rows.
            for (int i = users.Count; i < ratingInfoCells.Count; i++)
            {
                ratingInfoCells[i].gameObject.SetActive(false);
            }
        }

        // The layout is updated before the scroll view is reset, so the container reset sees the
        // final cell positions.
        rootLayouter.UpdateLayout();

        scrollView.contentContainer = scrollContentTransform;

        // The snap transform is aligned to the content position before ResetContainer, so the list
        // starts from its laid-out origin.
        scrollView.SnapTransform.localPosition = scrollView.contentContainer.localPosition;

        scrollView.ResetContainer();

        // Uses the last filled index, not the count. For example, 25 users with row height 80 give
        // 24 * 80 + 20 = 1940; zero or one user gives 20.
        float scrollContentSize = lastUserIndex * ratingItemsHandlerCell.RecievedRect.height + 20f;
        
        scrollView.contentLength = scrollContentSize;
    }

    private void GetPlayersRatingInfo(LeaderboardScreenType type)
    {
        switch (type)
        {
            case LeaderboardScreenType.RatingWorld:
                break;
            case LeaderboardScreenType.RatingCountry:
                break;
            case LeaderboardScreenType.RatingFriends:
                break;
            default:
                break;
        }
    }

    #region ButtonEvents
    /// <summary>
    /// Back leaves for the multiplayer screen; effects are cleared by Hide when this screen hides.
    /// </summary>
    private void ButtonBack_OnClick()
    {
        SingletonMonoBehaviour<AudioManager>.Instance.PlaySingleAudioWithKey("ButtonPress2");

        GUIManager.ShowNextScreen(ScreenType.Multiplayer);
    }

    private void ButtonFriends_OnClick()
    {
        SingletonMonoBehaviour<AudioManager>.Instance.PlaySingleAudioWithKey("ButtonPress2");

        // The tab is switched first, so the list layout is active before the request's result
        // arrives.
        LeaderboardType = LeaderboardScreenType.RatingFriends;

        // The requests ask for numberRatingCells players, the same number as the cells in the
        // pool.
        SingletonMonoBehaviour<MultiplayerGameManager>.Instance.GetTopFriendsPlayers(numberRatingCells);
    }

    private void ButtonCountry_OnClick()
    {
        SingletonMonoBehaviour<AudioManager>.Instance.PlaySingleAudioWithKey("ButtonPress2");

        LeaderboardType = LeaderboardScreenType.RatingCountry;

        SingletonMonoBehaviour<MultiplayerGameManager>.Instance.GetTopCountryPlayers(numberRatingCells);
    }

    private void ButtonWorld_OnClick()
    {
        SingletonMonoBehaviour<AudioManager>.Instance.PlaySingleAudioWithKey("ButtonPress2");

        LeaderboardType = LeaderboardScreenType.RatingWorld;

        SingletonMonoBehaviour<MultiplayerGameManager>.Instance.GetTopWorldPlayers(numberRatingCells);
    }

    private void ButtonLeague_OnClick()
    {
        SingletonMonoBehaviour<AudioManager>.Instance.PlaySingleAudioWithKey("ButtonPress2");

        // The league view needs no request; it uses the data set in ShowSequence.
        LeaderboardType = LeaderboardScreenType.League;
    }

    /// <summary>
    /// The world, friends and country results all go to the same filler, so the last result to
    /// arrive sets the visible list.
    /// </summary>
    private void MultiplayerGameManager_OnGetTopRatingPlayers(List<NetworkUser> users)
    {
        InitRatingInfoCells(users);
    }

    private void MultiplayerGameManager_OnGetTopFriendsRatingPlayers(List<NetworkUser> users)
    {
        InitRatingInfoCells(users);
    }

    private void MultiplayerGameManager_OnGetTopCountryRatingPlayers(List<NetworkUser> users)
    {
        InitRatingInfoCells(users);
    }

    /// <summary>
    /// Runs whenever the static GUIPopup.OnHide event is raised while this screen is enabled. It
    /// rebuilds the screen and then repeats the effect and reward checks.
    /// </summary>
    private void UnlockLeagueCharacterPopup_OnHide(GUIControl control)
    {
        ShowSequence();
        CheckEffects();
        CheckRewards();
    }
    #endregion
}
