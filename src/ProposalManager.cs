/*
 * Chooses which monetization proposals the game offers and when: the corner widget, forced offer
 * popups after a result screen, result-screen chests, recommended trial characters, and
 * interstitial, cross-promo and banner ads. Awake subscribes to game, level, shop and screen
 * events. GameManager_OnGameLoaded parses the recommended-character table, restores persisted
 * offer dates and sets isLoaded, which lets Update start its once-per-second pass; that pass
 * raises timer events, picks the corner type and activates the next timed sale from offersQueue.
 * Each result screen increments counters and precomputes currentProposalResult and
 * currentProposalPopup, which UI code later consumes through GetProposalResult, GetProposalPopup
 * and GetProposalCorner. Dates, counters and last-shown types are kept in fields and mirrored to
 * CustomPlayerPrefs, so cooldowns and rotations carry over to the next run.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.Analytics;

/// <summary>
/// Most properties are recomputed on every read from other managers' singleton instances and the
/// current time, so two reads a moment apart can disagree; the handlers and Update read them fresh
/// instead of caching them.
/// </summary>
public class ProposalManager : SingletonMonoBehaviour<ProposalManager>
{

    #region Constants
    /// <summary>
    /// CustomPlayerPrefs keys: the date the last timed offer was activated, the last forced popup's
    /// OfferType stored as an int, the number of result screens since the last forced popup, and
    /// the date the free-character popup was last shown.
    /// </summary>
    private const string LAST_OFFER_DATE_KEY = "LastOfferDateKey";
    private const string LAST_FORCE_POPUP_TYPE = "LastForcePopupType";
    private const string RESULTS_BETWEEN_FORCED_POPUPS = "ResultsBetweenForcedPopup";
    private  const string LAST_DATE_SHOW_FREE_CHARACTER_POPUP_KEY = "LastDateShowFreeCharacterPopupKey";
    #endregion

    #region Events
    /// <summary>
    /// Static, so subscribers attach without an instance. OnCornerTypeChange fires only when
    /// CurrentProposalCorner actually changes, while the three timer events are raised from Update
    /// about once a second with the remaining time.
    /// </summary>
    public static Action<ProposalCornerType> OnCornerTypeChange;
    public static Action<TimeSpan> OnSaleTimeChange;
    public static Action<TimeSpan> OnFreeChestTimeChange;
    public static Action<TimeSpan> OnStarterPackTimeChange;
    #endregion


    #region Serialized Variables
    /// <summary>
    /// Minimum minutes between video chests on the result screen. OnGameLoaded backdates
    /// dateLastVideoChest by this amount, so the first video chest of a run is not held back by the
    /// cooldown.
    /// </summary>
    [Header("Result")]
    [SerializeField]
    private int minutesBetweenVideoChest;
    [SerializeField]
    private int levelsNeedPassForRateResult;

    [Header("IN GAME - Reccomended")]
    [SerializeField]
    private TextAsset recommendedCharacters;
    [SerializeField]
    private int numberAttemtsWithoutResultIncreaseBeforeTryCharactersAppear = 3;
    [SerializeField]
    private int numberDeathBeforeTryCharactersAppear = 3;
    [SerializeField]
    private int minutesBetweenLevelRecommended = 1;
    [SerializeField]
    private int minRestartsLevelRecommended;
    /// <summary>
    /// Number of trials granted without a video or coins, compared against
    /// StatisticsManager.TryRecommendedCount in IsRecommendedFree; e.g. with 2 here, trial counts 0
    /// and 1 are free and the third trial is not.
    /// </summary>
    [SerializeField]
    private int countFreeRecommended;
    /// <summary>
    /// Restarts in one session needed before IsRecommendedRemindEnable turns true; the counter is
    /// reset in GameManager_OnGameStop and counted up in GameManager_OnGameRestart.
    /// </summary>
    [SerializeField]
    private int minRestartsRemindLevelRecommended;
    [SerializeField]
    private int minLevelsLevelRecommended;
    /// <summary>
    /// Coins charged for a trial in the paid build once the free trials are used up (see
    /// PopupFreeRecommendedCharacter).
    /// </summary>
    [SerializeField]
    private int tryCharacterCoinsPrice;

    /// <summary>
    /// Level gates for the corner widget: the daily bonus needs minLevelsDailyBonus levels passed,
    /// and the free-chest timer needs minLevelsFreeChest.
    /// </summary>
    [Header("Corner")]
    [SerializeField]
    private int minLevelsDailyBonus;
    [SerializeField]
    private int minLevelsFreeChest;

    /// <summary>
    /// Each timed offer has a level gate, a cooldown measured from its own last activation, a gap
    /// measured from the last offer of any kind, an active duration, and a priority. The offer
    /// rotation is sorted by ascending priority, so a lower value is placed earlier.
    /// </summary>
    [SerializeField]
    private int minLevelsSaleVIP;
    [SerializeField]
    private int minutesBetweenSaleVIP;
    [SerializeField]
    private int minutesBetweenOtherOffersForSaleVip;
    [SerializeField]
    private int minutesDurationSaleVIP;
    [SerializeField]
    private int vipPriority;

    [SerializeField]
    private int minLevelsSaleLevels;
    [SerializeField]
    private int minutesBetweenSaleLevels;
    [SerializeField]
    private int minutesBetweenOtherOffersForSaleLevels;
    [SerializeField]
    private int minutesDurationSaleLevels;
    [SerializeField]
    private int levelsSalePriority;

    [SerializeField]
    private int minLevelsSaleX2;
    [SerializeField]
    private int minutesBetweenSaleX2;
    [SerializeField]
    private int minutesBetweenOtherOffersForSaleX2;
    [SerializeField]
    private int minutesDurationSaleX2;
    [SerializeField]
    private int doubleCoinsPriority;

    [SerializeField]
    private int minLevelsStarterPack;
    [SerializeField]
    private int minutesBetweenStarterPack;
    [SerializeField]
    private int minutesBetweenOtherOffersForStarterPack;
    [SerializeField]
    private int minutesDurationStarterPack;
    [SerializeField]
    private int starterPriority;

    /// <summary>
    /// Rate popup gates: levels passed, minutes since the last rate popup, and stars earned on the
    /// current level.
    /// </summary>
    [Header("Popup")]
    [SerializeField]
    private int minLevelsRateItunes;
    [SerializeField]
    private int minutesBetweenRateItunes;
    [SerializeField]
    private int minStarsLevelRateItunes;

    /// <summary>
    /// Forced popups need at least resultsBetweenForcedPopup result screens since the last one and
    /// minLevelsForcedPopup levels passed. The priorities order the forced-popup rotation in
    /// ascending order; only Starter, VIP and X2 take part in that rotation.
    /// </summary>
    [Header("Forced Popup")]
    [SerializeField]
    private int resultsBetweenForcedPopup;
    [SerializeField]
    private int minLevelsForcedPopup;
    [SerializeField]
    private int forcePopupLevelsPriority;
    [SerializeField]
    private int forcePopupStarterPriority;
    [SerializeField]
    private int forcePopupVipPriority;
    [SerializeField]
    private int forcePopupDoubleCoinsPriority;

    /// <summary>
    /// Result interstitials need minLevelsInterstitial single-mode levels passed and
    /// resultsBetweenInterstitial result screens since the last one. Settings interstitials need
    /// settingsBetweenInterstitial closes of the settings screen since the last one.
    /// </summary>
    [Header("AD - Interstitial")]
    [SerializeField]
    private int minLevelsInterstitial;
    [SerializeField]
    private int resultsBetweenInterstitial;
    [SerializeField]
    private int settingsBetweenInterstitial = 1;
    /// <summary>
    /// Threshold used both against lastGameTime, which is the LevelResult recorded at death, and
    /// against the current level's LevelResult in IsVideoAfterDeathAvailable.
    /// </summary>
    [SerializeField]
    private float timeBeforeIntersticialAfterDeath = 10f;
    
    /// <summary>
    /// Result-screen counts between cross promos. The first promo needs none, then
    /// resultsFirstCrossPromo, then resultsSecondCrossPromo, and after that resultsNextCrossPromo
    /// while that value differs from the other two (see ShowCrossPromo).
    /// </summary>
    [Header("AD - Cross Promo")]
    [SerializeField]
    private int resultsFirstCrossPromo;
    [SerializeField]
    private int resultsSecondCrossPromo;
    [SerializeField]
    private int resultsNextCrossPromo;

    [Header("AD - Banner")]
    [SerializeField]
    private int minLevelsBanner;

    [Header("Shop Tutorial")]
    [SerializeField]
    private int minLevelsShopTutorial;
    /// <summary>
    /// Result screens needed before the shop tutorial is enabled again; the counter resets when the
    /// shop closes while the tutorial is enabled.
    /// </summary>
    [SerializeField]
    private int resultsBetweenShopTutorial;

    [Header("Free Character Popup")]
    [SerializeField]
    private int minLevelsPassForCharacter;
    /// <summary>
    /// Compared against the persisted date of the last free-character popup, so this cooldown
    /// carries over from one run to the next.
    /// </summary>
    [SerializeField]
    private int minutesBetweenShowFreeCharacterPopup;

	[Header("No ADS button")]
	[SerializeField]
	private int minLevelNoADSAvailable;

    /// <summary>
    /// Levels passed before IsControlPopupAvailable turns true.
    /// </summary>
    [SerializeField]
    private int numberOfLevelsShowControlPopup;
    #endregion

    #region Cached Vairables
    /// <summary>
    /// Lazily resolved offer entries. The Sale variants come from ShopManager.StoreItemsOffersSale
    /// and the others from StoreItemsOffers, matched by OfferType; each entry is kept once a match
    /// has been found.
    /// </summary>
    private StoreItemOffer cachedOfferSaleVIP;
    private StoreItemOffer cachedOfferVIP;
    private StoreItemOffer cachedOfferSaleLevels;
    private StoreItemOffer cachedOfferLevels;
    private StoreItemOffer cachedOfferSaleX2;
    private StoreItemOffer cachedOfferX2;
    private StoreItemOffer cachedOfferStarterPack;
    #endregion

    #region Non-Serialized Variables
    /// <summary>
    /// Last-use timestamps start at the current time, so every cooldown looks freshly started until
    /// OnGameLoaded restores or backdates them.
    /// </summary>
    private DateTime dateLastVideoChest = DateTime.Now;
    private ProposalResultType currentProposalResult;
    /// <summary>
    /// Character currently offered in the Try popup. GetRecommendedCharacter sets it, and it is
    /// cleared after a purchase or after a trial is granted.
    /// </summary>
    private StoreItemCharacter characterFree;
    /// <summary>
    /// Recommendations for the level in play, assigned by reference from the matching list in
    /// cachedRecommended; null between games.
    /// </summary>
    private List<StoreItemCharacter> currentRecommended;
    private Dictionary<string, List<StoreItemCharacter>> cachedRecommended = new Dictionary<string, List<StoreItemCharacter>>();
    private DateTime dateLastLevelRecommended = DateTime.Now;
    /// <summary>
    /// Per-session restart counters, zeroed in GameManager_OnGameStop and counted up on each
    /// restart.
    /// </summary>
    private int countRestartsLevelRecommended;
    private int countRestartsRemindLevelRecommended;
    private bool enableShowHandRecommended = false;

    private DateTime dateLastSaleVIP = DateTime.Now;
    private DateTime dateLastSaleLevels = DateTime.Now;
    private DateTime dateLastSaleX2 = DateTime.Now;
    /// <summary>
    /// Shared stamp for any activated timed offer, including the starter pack. Every offer's gap
    /// from other offers, and LeftTimeStoreSale, are measured from it.
    /// </summary>
    private DateTime dateLastOffer = DateTime.Now;
    private DateTime dateLastStarterPack = DateTime.Now;

    /// <summary>
    /// The sale currently advertised. minutesDurationStoreSale is copied from the matching
    /// serialized duration when an offer activates, and the sale's remaining time is counted from
    /// dateLastOffer.
    /// </summary>
    private StoreItemOffer storeSale;
    private int minutesDurationStoreSale;
    private DateTime dateAtivateStoreSale;

    private DateTime dateLastRateItunes = DateTime.Now;
    private ProposalPopupType currentProposalPopup;

    private bool popupStarterPackShow = false;
    private ProposalPopupType lastTypeForcedPopup = ProposalPopupType.Double;
    private int countResultsBetweenForcedPopup = 0;
    /// <summary>
    /// offersQueue drives Update's timed-offer rotation. offersList is a scratch list that both
    /// FillOffersQueue and FillForcePopupQueue clear and rebuild on every call.
    /// </summary>
    private Queue<OfferType> offersQueue = new Queue<OfferType>();
    private List<OfferType> offersList = new List<OfferType>();

    /// <summary>
    /// Rotation of forced popups; GetProposalPopup consumes one entry at a time and
    /// GenerateProposalPopup refills it when it is empty.
    /// </summary>
    private Queue<OfferType> forcePopupsQueue = new Queue<OfferType>();

    /// <summary>
    /// Starts at None; changes go through the CurrentProposalCorner setter so that
    /// OnCornerTypeChange fires.
    /// </summary>
    private ProposalCornerType currentProposalCorner = ProposalCornerType.None;

    /// <summary>
    /// Counted up on result screens and on settings closes, and reset to 0 when the matching
    /// interstitial is requested.
    /// </summary>
    private int countResultsBetweenInterstitial = 0;
    private int countSettingsBetweenInterstitial = 0;

    /// <summary>
    /// currentResultsCrossPromo is the result count needed for the next cross promo and starts at
    /// 0, so the first promo needs no results. countResultsCrossPromo counts result screens since
    /// the last promo.
    /// </summary>
    private int currentResultsCrossPromo;
    private int countResultsCrossPromo;
    
    /// <summary>
    /// Accumulates unscaled frame time so that Update's main body runs about once per real second,
    /// even while Time.timeScale is zero.
    /// </summary>
    private float deltaUnscalledTime;

    /// <summary>
    /// Coin-buyable characters sorted by ascending coin price; built on the first read of
    /// CachedShopTutorialCharacters.
    /// </summary>
    private StoreItemCharacter[] cachedShopTutorialCharacters = null;
    private int countResultsBetweenShopTutorial = 0;
    /// <summary>
    /// Set in GameManager_OnGameLoaded. Until then Update only accumulates time.
    /// </summary>
    private bool isLoaded = false;

    /// <summary>
    /// Death state reset by ShowInterstitialAfterDeath. CompanyLevel.OnCharacterDead sets
    /// isCharacterDead and lastGameTime, and reaching the finish platform sets
    /// isFinishPlatformEnter.
    /// </summary>
    private bool isCharacterDead = false;
    private bool isFinishPlatformEnter = false;
    private bool isTryPopupShown = false;

    /// <summary>
    /// Interstitials shown after deaths since the count was last cleared; it is cleared on reaching
    /// the finish platform or when the no-ads popup is shown.
    /// </summary>
    private int numberOfDeathIntShown;
    private float lastGameTime;

    /// <summary>
    /// Limits ShowFreeCharacterPopup to one display for the lifetime of this instance, in addition
    /// to the persisted cooldown.
    /// </summary>
    private bool isShown;
    #endregion

    #region Properties
    public int MinLevelNoADSAvailable
    {
        get
        {
            return minLevelNoADSAvailable;
        }
    }

    /// <summary>
    /// All three conditions must hold: enough levels passed, the cooldown since the stored show
    /// date has elapsed, and InviteManager reports an invite character as available.
    /// </summary>
    public bool IsPopupFreeCharacterAvailable
    {
        get
        {
            bool result = SingletonMonoBehaviour<StatisticsManager>.Instance.LevelsPass >= minLevelsPassForCharacter;
            result &= (DateTime.Now - CustomPlayerPrefs.GetDate(LAST_DATE_SHOW_FREE_CHARACTER_POPUP_KEY)).TotalMinutes >= minutesBetweenShowFreeCharacterPopup;
            result &= SingletonMonoBehaviour<InviteManager>.Instance.IsInviteCharacterAvailable;
            return result;
        }
    }

    /// <summary>
    /// Requires the tutorial passed, the rate result not yet marked as shown, an internet
    /// connection, and a levels-passed count divisible by 5. For example, 10 or 15 levels passes
    /// the modulo test while 12 does not; 0 also passes it.
    /// </summary>
    public bool IsRateUsResult
    {
        get
        {
            bool result = SingletonMonoBehaviour<StatisticsManager>.Instance.TutorialPass;
            result &= !CustomPlayerPrefs.GetBool("Is_Rate_Result_Shown");
            result &= SingletonMonoBehaviour<StatisticsManager>.Instance.LevelsPass % 5 == 0;
            result &= SingletonMonoBehaviour<AdvertisingManager>.Instance.IsInternetAvailable;
            return result;
        }
    }

    /// <summary>
    /// True only on a first launch, when the install flag is unset and the What's New popup has not
    /// been recorded as shown.
    /// </summary>
    public bool IsWhatsNewAvailable
    {
        get
        {
            bool result = !CustomPlayerPrefs.GetBool("Is_First_Install");
            result &= SingletonMonoBehaviour<StatisticsManager>.Instance.IsFirstLaunch;
            result &= !CustomPlayerPrefs.GetBool("Is_Whats_New_Shown");
            return result;
        }
    }

    /// <summary>
    /// The flag is written by GameControlTypePopup_OnControlChange and cleared once
    /// ShowTutorialPopup displays the tutorial.
    /// </summary>
    public bool IsControlTutorialPopupAvailable
    {
        get
        {
            bool result = SingletonMonoBehaviour<GameManager>.Instance.TypeControl == ControlType.Gyroscope;
            result &= CustomPlayerPrefs.GetBool("Is_need_show_tutorial");
            return result;
        }
    }

    public bool IsInterstitialAfterDeathAvailable
    {
        get
        {
            bool result = SingletonMonoBehaviour<AdvertisingManager>.Instance.IsInterstitialAvailable;
            result &= lastGameTime >= timeBeforeIntersticialAfterDeath;
            result &= !SingletonMonoBehaviour<StatisticsManager>.Instance.IsNoADSEnable;
            result &= isCharacterDead;
            result &= !isFinishPlatformEnter;
            result = false;
            return result;
        }
    }

    public int LevelsNeedPassForRateResult
    {
        get
        {
            return levelsNeedPassForRateResult;
        }
    }

    /// <summary>
    /// Character to restore when a trial ends. It is persisted, so a trial left active when the app
    /// quits is undone by ResetFreeCharacter on the next load; an empty string means no trial is
    /// active.
    /// </summary>
    private string CharacterFreeTryBackID
    {
        get
        {
            return CustomPlayerPrefs.GetString("LastCharacter_TryBackID", string.Empty);
        }
        set
        {
            CustomPlayerPrefs.SetString("LastCharacter_TryBackID", value, saveInMemory: true);
        }
    }

    /// <summary>
    /// Needs ads still enabled, at least two death interstitials counted, and at least two attempts
    /// on the current level.
    /// </summary>
    public bool IsNoAddPopupAvailable
    {
        get
        {
            bool result = !SingletonMonoBehaviour<StatisticsManager>.Instance.IsNoADSEnable;
            result &= numberOfDeathIntShown >= 2;
            result &= SingletonMonoBehaviour<StatisticsManager>.Instance.LevelAttempts >= 2;
            return result;
        }
    }

    /// <summary>
    /// Compares the current level's LevelResult with timeBeforeIntersticialAfterDeath; e.g. with a
    /// threshold of 10, a LevelResult of 12 passes and 8 does not.
    /// </summary>
    public bool IsVideoAfterDeathAvailable
    {
        get
        {
            bool result = SingletonMonoBehaviour<AdvertisingManager>.Instance.IsVideoAvailable;
            result &= SingletonMonoBehaviour<LevelManager>.Instance.CurrentLevel.LevelResult >= timeBeforeIntersticialAfterDeath;
            result &= !SingletonMonoBehaviour<StatisticsManager>.Instance.IsNoADSEnable;
            return result;
        }
    }

    public bool IsControlPopupAvailable
    {
        get
        {
            bool result = SingletonMonoBehaviour<StatisticsManager>.Instance.LevelsPass >= numberOfLevelsShowControlPopup;
            return result;
        }
    }

    /// <summary>
    /// Looks the entry up only while the cache is null and the sale list exists. If no VIP entry is
    /// found, the lookup repeats on every read until one appears.
    /// </summary>
    public StoreItemOffer CachedOfferSaleVIP
    {
        get
        {
            if(cachedOfferSaleVIP == null && SingletonMonoBehaviour<ShopManager>.Instance.StoreItemsOffersSale != null)
            {
                cachedOfferSaleVIP = SingletonMonoBehaviour<ShopManager>.Instance.StoreItemsOffersSale.Find(delegate(StoreItemOffer offer)
                    {
                        return offer.TypeOffer == OfferType.VIP;
                    });
            }
            return cachedOfferSaleVIP;
        }
    }

    /// <summary>
    /// Same lazy lookup as CachedOfferSaleVIP, but against the regular offer list.
    /// </summary>
    public StoreItemOffer CachedOfferVIP
    {
        get
        {
            if(cachedOfferVIP == null && SingletonMonoBehaviour<ShopManager>.Instance.StoreItemsOffers != null)
            {
                cachedOfferVIP = SingletonMonoBehaviour<ShopManager>.Instance.StoreItemsOffers.Find(delegate(StoreItemOffer offer)
                    {
                        return offer.TypeOffer == OfferType.VIP;
                    });
            }
            return cachedOfferVIP;
        }
    }

    /// <summary>
    /// Same lazy lookup for the Levels entry in the sale list.
    /// </summary>
    public StoreItemOffer CachedOfferSaleLevels
    {
        get
        {
            if(cachedOfferSaleLevels == null && SingletonMonoBehaviour<ShopManager>.Instance.StoreItemsOffersSale != null)
            {
                cachedOfferSaleLevels = SingletonMonoBehaviour<ShopManager>.Instance.StoreItemsOffersSale.Find(delegate(StoreItemOffer offer)
                    {
                        return offer.TypeOffer == OfferType.Levels;
                    });
            }
            return cachedOfferSaleLevels;
        }
    }

    public StoreItemOffer CachedOfferLevels
    {
        get
        {
            if(cachedOfferLevels == null && SingletonMonoBehaviour<ShopManager>.Instance.StoreItemsOffers != null)
            {
                cachedOfferLevels = SingletonMonoBehaviour<ShopManager>.Instance.StoreItemsOffers.Find(delegate(StoreItemOffer offer)
                    {
                        return offer.TypeOffer == OfferType.Levels;
                    });
            }
            return cachedOfferLevels;
        }
    }

    public StoreItemOffer CachedOfferSaleX2
    {
        get
        {
            if(cachedOfferSaleX2 == null && SingletonMonoBehaviour<ShopManager>.Instance.StoreItemsOffersSale != null)
            {
                cachedOfferSaleX2 = SingletonMonoBehaviour<ShopManager>.Instance.StoreItemsOffersSale.Find(delegate(StoreItemOffer offer)
                    {
                        return offer.TypeOffer == OfferType.X2;
                    });
            }
            return cachedOfferSaleX2;
        }
    }

    public StoreItemOffer CachedOfferX2
    {
        get
        {
            if(cachedOfferX2 == null && SingletonMonoBehaviour<ShopManager>.Instance.StoreItemsOffers != null)
            {
                cachedOfferX2 = SingletonMonoBehaviour<ShopManager>.Instance.StoreItemsOffers.Find(delegate(StoreItemOffer offer)
                    {
                        return offer.TypeOffer == OfferType.X2;
                    });
            }
            return cachedOfferX2;
        }
    }

    /// <summary>
    /// The starter pack entry is taken from the regular offer list; it has no sale variant.
    /// </summary>
    public StoreItemOffer CachedOfferStarterPack
    {
        get
        {
            if(cachedOfferStarterPack == null && SingletonMonoBehaviour<ShopManager>.Instance.StoreItemsOffers != null)
            {
                cachedOfferStarterPack = SingletonMonoBehaviour<ShopManager>.Instance.StoreItemsOffers.Find(delegate(StoreItemOffer offer)
                    {
                        return offer.TypeOffer == OfferType.Starter;
                    });
            }
            return cachedOfferStarterPack;
        }
    }

    /// <summary>
    /// Keyed per level. With no current level ID, the reward is reported as unavailable.
    /// </summary>
    public bool IsChallengeRewardAvailable
    {
        get
        {
            bool result = false;
            string levelID = SingletonMonoBehaviour<LevelManager>.Instance.CurrentLevelID;
            if(!string.IsNullOrEmpty(levelID))
            {
                result = !CustomPlayerPrefs.GetBool("IsChallengeRewardGivenLevel_" + levelID);
            }
            return result;
        }
    }

    /// <summary>
    /// Unlike IsChallengeRewardAvailable, this has no empty-ID guard and reads the key built from
    /// whatever level ID is current.
    /// </summary>
    public bool IsChallengeRewardClaimed
    {
        get
        {
            string levelID = SingletonMonoBehaviour<LevelManager>.Instance.CurrentLevelID;
            return CustomPlayerPrefs.GetBool("IsChallengeRewardGivenLevel_" + levelID);
        }
    }

    /// <summary>
    /// Starts from the paid-build flag. When a level ID exists, it also needs three stars on that
    /// level and no chest yet given for it; with no level ID, only the paid-build flag decides.
    /// </summary>
    public bool IsPayedChestAvalaible
    {
        get
        {
            bool result = SingletonMonoBehaviour<GameManager>.Instance.IsPayedVersion;

            string levelID = SingletonMonoBehaviour<LevelManager>.Instance.CurrentLevelID;
            if (!string.IsNullOrEmpty(levelID))
            {
                int levelStars = SingletonMonoBehaviour<StatisticsManager>.Instance.GetStarsLevel(levelID);
                result &= (!CustomPlayerPrefs.GetBool("IsChestGivenLavel_"+levelID));
                result &= levelStars == 3;
            }


            return result;
        }
    }

    /// <summary>
    /// Free build only. Needs a loaded video and at least minutesBetweenVideoChest since
    /// dateLastVideoChest, which GetProposalResult stamps when the video is requested.
    /// </summary>
    public bool IsVideoChestAvalaible
    {
        get
        {
            bool result = SingletonMonoBehaviour<AdvertisingManager>.Instance.IsVideoAvailable;
            result &= !SingletonMonoBehaviour<GameManager>.Instance.IsPayedVersion;
            result &= (DateTime.Now - dateLastVideoChest).TotalMinutes >= minutesBetweenVideoChest;
            return result;
        }
    }

    /// <summary>
    /// True if any one of the three tutorial chests is available.
    /// </summary>
    public bool IsTutorialChestAvalaible
    {
        get
        {
            bool result = SingletonMonoBehaviour<GiftManager>.Instance.IsFirstTutorialChestAvalailaible;
            result |= SingletonMonoBehaviour<GiftManager>.Instance.IsSecondTutorialChestAvalaible;
            result |= SingletonMonoBehaviour<GiftManager>.Instance.IsThirdTutorialChestAvalaible;
            return result;
        }
    }

    public ProposalResultType CurrentProposalResult
    {
        get
        {
            return currentProposalResult;
        }
    }

    /// <summary>
    /// Returns a copy, so callers cannot change the list shared with cachedRecommended.
    /// </summary>
    public StoreItemCharacter[] CurrentRecommended
    {
        get
        {
            return currentRecommended.ToArray();
        }
    }

    /// <summary>
    /// Requires exactly three recommended characters and no attempts yet on the level; a null list
    /// yields false.
    /// </summary>
    public bool IsRecommendedAvalaible
    {
        get
        {
            bool result = currentRecommended != null;
            if (result)
            {
                result &= currentRecommended.Count == 3;
                result &= SingletonMonoBehaviour<StatisticsManager>.Instance.LevelAttempts == 0;
            }

            return result;
        }
    }

    public StoreItemCharacter CharacterFree
    {
        get
        {
            return characterFree;
        }
    }

    private bool IsCharacterFreeAvalaible
    {
        get
        {
            bool result = characterFree != null;
            return result;
        }
    }

    /// <summary>
    /// True once the tutorial trial level has been attempted and no trial has been used yet.
    /// </summary>
    public bool IsRecommendedTutorialEnable
    {
        get
        {
            bool result = SingletonMonoBehaviour<StatisticsManager>.Instance.GetGlobalAttemptsCountLevel(SingletonMonoBehaviour<LevelManager>.Instance.TutorialLevelTryID) > 0;
            result &= SingletonMonoBehaviour<StatisticsManager>.Instance.TryRecommendedCount < 1;
            return result;
        }
    }

    public bool IsRecommendedRemindEnable
    {
        get
        {
            // Compares this session's restart count with the configured minimum; e.g. with a
            // minimum of 3, the third restart enables the reminder.
            bool result = countRestartsRemindLevelRecommended >= minRestartsRemindLevelRecommended;
            return result;
        }
    }

    public bool IsRecommendedFree
    {
        get
        {
            bool result = SingletonMonoBehaviour<StatisticsManager>.Instance.TryRecommendedCount < countFreeRecommended;
            return result;
        }
    }

    public int TryCharacterCoinsPrice
    {
        get
        {
            return tryCharacterCoinsPrice;
        }
    }

    public bool IsPopupStoreSaleAvalaible
    {
        get
        {
            bool result = IsStoreSaleAvalaible;
            return result;
        }
    }

    /// <summary>
    /// Combines RateMeManager's own check with the local cooldown, a levels-passed gate and a stars
    /// gate on the current level.
    /// </summary>
    public bool IsPopupRateItunesAvalaible
    {
        get
        {
            bool result = SingletonMonoBehaviour<RateMeManager>.Instance.IsRateItunesAvalaible;
            result &= (DateTime.Now - dateLastRateItunes).TotalMinutes >= minutesBetweenRateItunes;
            result &= SingletonMonoBehaviour<StatisticsManager>.Instance.LevelsPass >= minLevelsRateItunes;
            result &= SingletonMonoBehaviour<LevelManager>.Instance.CurrentLevelStars >= minStarsLevelRateItunes;
            return result;
        }
    }

    public bool IsPopupSarterPackAvalaible
    {
        get
        {
            bool result = IsStarterPackAvalaible;
            return result;
        }
    }

    /// <summary>
    /// The null check is a separate step because &amp;= on bool still evaluates its right side, so
    /// CanBuyOffer must not be read on a missing offer. The other three forced checks follow the
    /// same pattern.
    /// </summary>
    public bool IsPopupForcedVipAvalaible
    {
        get
        {
            bool result = CachedOfferVIP != null;
            if(result)
            {
                result = CachedOfferVIP.CanBuyOffer;
                result &= countResultsBetweenForcedPopup >= resultsBetweenForcedPopup;
                result &= SingletonMonoBehaviour<StatisticsManager>.Instance.LevelsPass >= minLevelsForcedPopup;
            }
            return result;
        }
    }

    public bool IsPopupForcedLevelsAvalaible
    {
        get
        {
            bool result = CachedOfferLevels != null;
            if(result)
            {
                result = CachedOfferLevels.CanBuyOffer;
                result &= countResultsBetweenForcedPopup >= resultsBetweenForcedPopup;
                result &= SingletonMonoBehaviour<StatisticsManager>.Instance.LevelsPass >= minLevelsForcedPopup;
            }
            return result;
        }
    }

    public bool IsPopupForcedX2Avalaible
    {
        get
        {
            bool result = CachedOfferX2 != null;
            if(result)
            {
                result = CachedOfferX2.CanBuyOffer;
                result &= countResultsBetweenForcedPopup >= resultsBetweenForcedPopup;
                result &= SingletonMonoBehaviour<StatisticsManager>.Instance.LevelsPass >= minLevelsForcedPopup;
            }
            return result;
        }
    }

    public bool IsPopupForcedStarterPack
    {
        get
        {
            bool result = CachedOfferStarterPack != null;
            if(result)
            {
                result = CachedOfferStarterPack.CanBuyOffer;
                result &= countResultsBetweenForcedPopup >= resultsBetweenForcedPopup;
                result &= SingletonMonoBehaviour<StatisticsManager>.Instance.LevelsPass >= minLevelsForcedPopup;
            }
            return result;
        }
    }

    public ProposalPopupType CurrentProposalPopup
    {
        get
        {
            return currentProposalPopup;
        }
    }

    /// <summary>
    /// An offer window is open when either the full cooldown since this sale's last activation has
    /// passed, or the sale is still inside its active duration. For example, with 60 minutes
    /// between sales and 30 of duration, 10 and 70 minutes since activation pass while 45 does not.
    /// The level gate and the gap since any offer must also hold, and both the sale and the regular
    /// VIP entries must be buyable.
    /// </summary>
    private bool IsStoreSaleVIPReady
    {
        get
        {
            bool result = true;
            result &= SingletonMonoBehaviour<StatisticsManager>.Instance.LevelsPass >= minLevelsSaleVIP;
            result &= (DateTime.Now - dateLastOffer).TotalMinutes >= minutesBetweenOtherOffersForSaleVip;
            if(result)
            {
                result &= (DateTime.Now - dateLastSaleVIP).TotalMinutes >= minutesBetweenSaleVIP || (DateTime.Now - dateLastSaleVIP).TotalMinutes <= minutesDurationSaleVIP;
            }
            result &= CachedOfferSaleVIP != null;
            result &= CachedOfferVIP != null;
            if(result)
            {
                result = CachedOfferSaleVIP.CanBuyOffer;
                result &= CachedOfferVIP.CanBuyOffer;
            }
            return result;
        }
    }

    /// <summary>
    /// Same rules as IsStoreSaleVIPReady, applied to the Levels sale and regular pair.
    /// </summary>
    private bool IsStoreSaleLevelsReady
    {
        get
        {
            bool result = true;
            result &= SingletonMonoBehaviour<StatisticsManager>.Instance.LevelsPass >= minLevelsSaleLevels;
            result &= (DateTime.Now - dateLastOffer).TotalMinutes >= minutesBetweenOtherOffersForSaleLevels;
            if(result)
            {
                result &= (DateTime.Now - dateLastSaleLevels).TotalMinutes >= minutesBetweenSaleLevels || (DateTime.Now - dateLastSaleLevels).TotalMinutes <= minutesDurationSaleLevels;
            }
            result &= CachedOfferSaleLevels != null;
            result &= CachedOfferLevels != null;
            if(result)
            {
                result = CachedOfferSaleLevels.CanBuyOffer;
                result &= CachedOfferLevels.CanBuyOffer;
            }
            return result;
        }
    }

    /// <summary>
    /// Same rules as IsStoreSaleVIPReady, applied to the X2 sale and regular pair.
    /// </summary>
    private bool IsStoreSaleX2Ready
    {
        get
        {
            bool result = true;
            result &= SingletonMonoBehaviour<StatisticsManager>.Instance.LevelsPass >= minLevelsSaleX2;
            result &= (DateTime.Now - dateLastOffer).TotalMinutes >= minutesBetweenOtherOffersForSaleX2;
            if(result)
            {
                result &= (DateTime.Now - dateLastSaleX2).TotalMinutes >= minutesBetweenSaleX2 || (DateTime.Now - dateLastSaleX2).TotalMinutes <= minutesDurationSaleX2;
            }
            result &= CachedOfferSaleX2 != null;
            result &= CachedOfferX2 != null;
            if(result)
            {
                result = CachedOfferSaleX2.CanBuyOffer;
                result &= CachedOfferX2.CanBuyOffer;
            }
            return result;
        }
    }

    /// <summary>
    /// The setter also persists the offer's ShopItemID, or an empty string when the sale is
    /// cleared.
    /// </summary>
    public StoreItemOffer StoreSale
    {
        get
        {
            return storeSale;
        }
        private set
        {
            storeSale = value;
            CustomPlayerPrefs.SetString("Pack_LastID", storeSale == null ? string.Empty : storeSale.ShopItemID, saveInMemory: true);
        }
    }

    /// <summary>
    /// Remaining time is the duration minus the time since dateLastOffer, floored at zero; e.g. 30
    /// minutes of duration with 12 elapsed leaves 18, while 35 elapsed leaves zero.
    /// </summary>
    public TimeSpan LeftTimeStoreSale
    {
        get
        {
            TimeSpan timeLeft = TimeSpan.Zero;
            TimeSpan timeTarget = TimeSpan.FromMinutes(minutesDurationStoreSale);
            TimeSpan passedTime = DateTime.Now - dateLastOffer;
            if(timeTarget >= passedTime)
            {
                timeLeft = timeTarget - passedTime;
            }
            return timeLeft;
        }
    }

    /// <summary>
    /// A sale counts only while it is set, still buyable, and has time left.
    /// </summary>
    public bool IsStoreSaleAvalaible
    {
        get
        {
            bool result = StoreSale != null;
            if(result)
            {
                result = StoreSale.CanBuyOffer;
                result &= LeftTimeStoreSale > TimeSpan.Zero;
            }
            return result;
        }
    }

    /// <summary>
    /// Null whenever IsStoreSaleAvalaible is false, so callers test HasValue before switching on
    /// the type.
    /// </summary>
    public OfferType? TypeStoreSale
    {
        get
        {
            OfferType? result = null;
            if(IsStoreSaleAvalaible)
            {
                result = StoreSale.TypeOffer;
            }
            return result;
        }
    }

    /// <summary>
    /// Same window rule as the sale checks, using the starter pack's own cooldown and duration;
    /// only the starter offer itself must be buyable.
    /// </summary>
    private bool IsStarterPackReady
    {
        get
        {
            bool result = true;
            result &= SingletonMonoBehaviour<StatisticsManager>.Instance.LevelsPass >= minLevelsStarterPack;
            double timeOffers = (DateTime.Now - dateLastOffer).TotalMinutes;
            result &= timeOffers >= minutesBetweenOtherOffersForStarterPack;
            if(result)
            {
                result &= (DateTime.Now - dateLastStarterPack).TotalMinutes >= minutesBetweenStarterPack || (DateTime.Now - dateLastStarterPack).TotalMinutes <= minutesDurationStarterPack;
            }
            result &= CachedOfferStarterPack != null;
            if(result)
            {
                result = CachedOfferStarterPack.CanBuyOffer;
            }
            return result;
        }
    }

    /// <summary>
    /// Unlike IsStarterPackReady, this ignores cooldowns and checks only the level gate,
    /// buyability, and remaining starter time.
    /// </summary>
    public bool IsStarterPackAvalaible
    {
        get
        {
            bool result = CachedOfferStarterPack != null;
            result &= SingletonMonoBehaviour<StatisticsManager>.Instance.LevelsPass >= minLevelsStarterPack;
            if(result)
            {
                result = CachedOfferStarterPack.CanBuyOffer;
                result &= LeftTimeStarterPack > TimeSpan.Zero;
            }
            return result;
        }
    }

    /// <summary>
    /// Measured from dateLastStarterPack rather than dateLastOffer, and floored at zero like
    /// LeftTimeStoreSale.
    /// </summary>
    public TimeSpan LeftTimeStarterPack
    {
        get
        {
            TimeSpan timeLeft = TimeSpan.Zero;
            TimeSpan timeTarget = TimeSpan.FromMinutes(minutesDurationStarterPack);
            TimeSpan passedTime = DateTime.Now - dateLastStarterPack;
            if(timeTarget >= passedTime)
            {
                timeLeft = timeTarget - passedTime;
            }
            return timeLeft;
        }
    }

    /// <summary>
    /// Delegates to the premium chest item's own corner flag.
    /// </summary>
    private bool IsPremiumChestAvailable
    {
        get
        {
            return SingletonMonoBehaviour<ShopManager>.Instance.PremiumChest.IsCornerProposalEnable;
        }
    }

    /// <summary>
    /// The gift corner needs GiftManager's gift and the level gate.
    /// </summary>
    private bool IsDailyBonusAvalaible
    {
        get
        {
            bool result = SingletonMonoBehaviour<GiftManager>.Instance.IsGiftAvailable;
            result &= SingletonMonoBehaviour<StatisticsManager>.Instance.LevelsPass >= minLevelsDailyBonus;
            return result;
        }
    }

    /// <summary>
    /// Needs GiftManager's free chest and the tutorial passed; the minLevelsFreeChest gate applies
    /// only to the timer check below.
    /// </summary>
    public bool IsFreeChestAvalaible
    {
        get
        {
            bool result = SingletonMonoBehaviour<GiftManager>.Instance.IsFreeChestAvailable;
            result &= SingletonMonoBehaviour<StatisticsManager>.Instance.TutorialPass;
            return result;
        }
    }

    public bool IsFreeChestTimerAvalaible
    {
        get
        {
            bool result = SingletonMonoBehaviour<StatisticsManager>.Instance.LevelsPass >= minLevelsFreeChest;
            return result;
        }
    }

    public TimeSpan LeftTimeFreeChest
    {
        get
        {
            return SingletonMonoBehaviour<GiftManager>.Instance.FreeChestTimeNeed;
        }
    }

    /// <summary>
    /// Raises OnCornerTypeChange only on a real change, so Update can assign the value every second
    /// without repeating the event.
    /// </summary>
    public ProposalCornerType CurrentProposalCorner
    {
        get
        {
            return currentProposalCorner;
        }
        private set
        {
            if(currentProposalCorner != value)
            {
                currentProposalCorner = value;
                if(OnCornerTypeChange != null)
                {
                    OnCornerTypeChange(currentProposalCorner);
                }
            }
        }
    }

    /// <summary>
    /// Counts settings-screen closes since the last settings interstitial; the paid build never
    /// qualifies.
    /// </summary>
    public bool IsADInterstitialAvalaibleSettings
    {
        get
        {
            bool result = SingletonMonoBehaviour<AdvertisingManager>.Instance.IsInterstitialAvailable;
            result &= countSettingsBetweenInterstitial >= settingsBetweenInterstitial;
            result &= !SingletonMonoBehaviour<GameManager>.Instance.IsPayedVersion;
            return result;
        }
    }

    /// <summary>
    /// Also false while a secret character is available and its unlock popup is not yet recorded as
    /// shown.
    /// </summary>
    public bool IsADInterstitialAvalaibleResult
    {
        get
        {
            bool result = SingletonMonoBehaviour<AdvertisingManager>.Instance.IsInterstitialAvailable;
            result &= SingletonMonoBehaviour<StatisticsManager>.Instance.SingleLevelsPass >= minLevelsInterstitial;
            result &= countResultsBetweenInterstitial >= resultsBetweenInterstitial;
            result &= !SingletonMonoBehaviour<GameManager>.Instance.IsPayedVersion;
            result &= !(SingletonMonoBehaviour<StatisticsManager>.Instance.IsSecretCharacterAvailable && !CustomPlayerPrefs.GetBool("Is_Secret_Character_Popup_Shown"));
            return result;
        }
    }

    /// <summary>
    /// Blocked while the What's New or free-character popups are available. The count check passes
    /// at once before the first promo, because the threshold starts at 0.
    /// </summary>
    public bool IsADCrossPromoAvalaible
    {
        get
        {
            bool result = SingletonMonoBehaviour<AdvertisingManager>.Instance.IsCrossPromoAvailable;
            result &= countResultsCrossPromo >= currentResultsCrossPromo;
            result &= !IsWhatsNewAvailable;
            result &= !IsPopupFreeCharacterAvailable;
            return result;
        }
    }

    public bool IsADBannerAvalaible
    {
        get
        {
            return SingletonMonoBehaviour<StatisticsManager>.Instance.LevelsPass >= minLevelsBanner;
        }
    }

    /// <summary>
    /// Builds the sorted array once and keeps it, so later changes to the shop's character list are
    /// not reflected.
    /// </summary>
    private StoreItemCharacter[] CachedShopTutorialCharacters
    {
        get
        {
            if(cachedShopTutorialCharacters == null)
            {
                List<StoreItemCharacter> charactersList = new List<StoreItemCharacter>();
                foreach(StoreItemCharacter character in SingletonMonoBehaviour<ShopManager>.Instance.StoreItemsCharacters.ToArray())
                {
                    if(character != null && character.CanBuyForCoins)
                    {
                        charactersList.Add(character);
                    }
                }
                // Ascending by PriceCoins. Equal prices compare as 0, and List.Sort does not keep
                // such entries in a stable order.
                charactersList.Sort(delegate(StoreItemCharacter x, StoreItemCharacter y)
                    {
                        int result = 0;
                        if(x.PriceCoins > y.PriceCoins)
                        {
                            result = 1;
                        }
                        else if(x.PriceCoins < y.PriceCoins)
                        {
                            result = -1;
                        }
                        return result;
                    });
                cachedShopTutorialCharacters = charactersList.ToArray();
            }

            return cachedShopTutorialCharacters;
        }
    }

    /// <summary>
    /// Walks the price-ascending list and keeps the last buyable character that is still
    /// affordable. For example, prices 100, 200 and 500 with 300 coins return the 200 character if
    /// it is buyable, otherwise the 100 one, or null if neither is.
    /// </summary>
    public StoreItemCharacter ShopTutorialCharacter
    {
        get
        {
            StoreItemCharacter result = null;
            int coins = SingletonMonoBehaviour<StatisticsManager>.Instance.Coins;
            for(int i = 0; i < CachedShopTutorialCharacters.Length; i++)
            {
                StoreItemCharacter cachedCharacter = CachedShopTutorialCharacters[i];
                if(cachedCharacter != null)
                {
                    // Because the array is sorted ascending, the first unaffordable price ends the
                    // search; every later character costs at least as much.
                    if(coins < CachedShopTutorialCharacters[i].PriceCoins)
                    {
                        break;
                    }
                    if(cachedCharacter.CanBuy && cachedCharacter.CanBuyForCoins)
                    {
                        result = cachedCharacter;
                    }
                }
            }
            return result;
        }
    }

    /// <summary>
    /// ShopScreen_OnShopHide resets the counter, so after each showing enough further result
    /// screens are needed.
    /// </summary>
    public bool IsShopTutorialEnable
    {
        get
        {
            bool result = !SingletonMonoBehaviour<StatisticsManager>.Instance.CharacterPurchaseTutorialCompleted;
            result &= SingletonMonoBehaviour<StatisticsManager>.Instance.LevelsPass >= minLevelsShopTutorial;
            result &= countResultsBetweenShopTutorial >= resultsBetweenShopTutorial;
            return result;
        }
    }
    #endregion

    #region MonoBehaviour

    /// <summary>
    /// Subscribes to static events on other classes. Each subscription here has a matching removal
    /// in OnDestroy, so adding one means adding its counterpart there.
    /// </summary>
    protected override void Awake()
    {
        base.Awake();
        ResultScreenNew.OnResultShow += ResultScreen_OnResultShow;
        GameManager.OnGameLoaded += GameManager_OnGameLoaded;
        GameManager.OnGameStart += GameManager_OnGameStart;
        GameManager.OnGameStop += GameManager_OnGameStop;
        GameManager.OnGameRestart += GameManager_OnGameRestart;
        GameManager.OnGameUnload += GameManager_OnGameUnload;
        ResultScreen.OnResultShow += ResultScreen_OnResultShow;
        ResultScreenMultiplayerNew.OnResultShow += ResultScreen_OnResultShow;
        ResultScreen.OnResultHide += ResultScreen_OnResultHide;
        ResultScreenMultiplayerNew.OnResultHide += ResultScreen_OnResultHide;
        ResultScreenPayedVersion.OnResultShow += ResultScreen_OnResultShow;
        ResultScreenPayedVersion.OnResultHide += ResultScreen_OnResultHide;
        SettingsScreenNew.OnSettingsHide += SettingsScreen_OnSettingsHide;
        ShopScreen.OnShopHide += ShopScreen_OnShopHide;
        ShopManager.OnPurchaseSuccessful += ShopManager_OnPurchaseSuccessful;
        CompanyLevel.OnCharacterDead += CompanyLevel_OnCharacterDead;
        CompanyLevel.OnEnterFinishPlatform += CompanyLevel_OnEnterFinishPlatform;
        GameControlTypePopup.OnControlChange += GameControlTypePopup_OnControlChange;
        GameManager.OnGameUpdate += GameManager_OnGameUpdate;
        ResultScreen.OnRateUsChestShown += ResultScreen_OnRateUsShown;
        ResultScreenPayedVersion.OnRateUsChestShown += ResultScreen_OnRateUsShown;
        ResultScreenMultiplayerNewRightPart.OnRateUsResult += ResultScreenMultiplayerNewRightPart_OnRateUsResult;
    }

    /// <summary>
    /// Static events would otherwise keep this destroyed instance reachable and still call into it;
    /// the removals mirror Awake.
    /// </summary>
    protected override void OnDestroy()
    {
        base.OnDestroy();
        ResultScreenNew.OnResultShow -= ResultScreen_OnResultShow;
        GameManager.OnGameLoaded -= GameManager_OnGameLoaded;
        GameManager.OnGameStart -= GameManager_OnGameStart;
        GameManager.OnGameStop -= GameManager_OnGameStop;
        GameManager.OnGameRestart -= GameManager_OnGameRestart;
        GameManager.OnGameUnload -= GameManager_OnGameUnload;
        ResultScreen.OnResultShow -= ResultScreen_OnResultShow;
        ResultScreenMultiplayerNew.OnResultShow -= ResultScreen_OnResultShow;
        ResultScreen.OnResultHide -= ResultScreen_OnResultHide;
        ResultScreenMultiplayerNew.OnResultHide -= ResultScreen_OnResultHide;
        ResultScreenPayedVersion.OnResultShow -= ResultScreen_OnResultShow;
        ResultScreenPayedVersion.OnResultHide -= ResultScreen_OnResultHide;
        SettingsScreenNew.OnSettingsHide -= SettingsScreen_OnSettingsHide;
        ShopScreen.OnShopHide -= ShopScreen_OnShopHide;
        ShopManager.OnPurchaseSuccessful -= ShopManager_OnPurchaseSuccessful;
        CompanyLevel.OnCharacterDead -= CompanyLevel_OnCharacterDead;
        CompanyLevel.OnEnterFinishPlatform -= CompanyLevel_OnEnterFinishPlatform;
        GameControlTypePopup.OnControlChange -= GameControlTypePopup_OnControlChange;
        GameManager.OnGameUpdate -= GameManager_OnGameUpdate;
        ResultScreen.OnRateUsChestShown -= ResultScreen_OnRateUsShown;
        ResultScreenPayedVersion.OnRateUsChestShown -= ResultScreen_OnRateUsShown;
        ResultScreenMultiplayerNewRightPart.OnRateUsResult -= ResultScreenMultiplayerNewRightPart_OnRateUsResult;
    }

    /// <summary>
    /// Driven by unscaled time, so offer timers and the corner keep updating while the game is
    /// paused through timeScale.
    /// </summary>
    private void Update()
    {
        deltaUnscalledTime += Time.unscaledDeltaTime;
        if(deltaUnscalledTime >= 1f)
        {
            // Only the fractional part is kept, e.g. 1.3 seconds becomes 0.3, so the cadence stays
            // near one pass per second across uneven frames; a long stall still produces just one
            // pass.
            deltaUnscalledTime = deltaUnscalledTime - (int)deltaUnscalledTime;

            if(isLoaded)
            {
                // Timer events fire only while their feature is active, so listeners stop
                // receiving ticks once it ends.
                if(IsFreeChestTimerAvalaible)
                {
                    if(OnFreeChestTimeChange != null)
                    {
                        OnFreeChestTimeChange(LeftTimeFreeChest);
                    }
                }
                if(IsStoreSaleAvalaible)
                {
                    if(OnSaleTimeChange != null)
                    {
                        OnSaleTimeChange(LeftTimeStoreSale);
                    }
                }
                if(IsStarterPackAvalaible)
                {
                    if(OnStarterPackTimeChange != null)
                    {
                        OnStarterPackTimeChange(LeftTimeStarterPack);
                    }
                }



                // PremiumChest stays until SetPremiumChestCornerProposal changes it. Otherwise the
                // first available of gift, free chest, starter pack, sale and free-chest timer
                // wins, with None as the fallback.
                if(CurrentProposalCorner != ProposalCornerType.PremiumChest)
                {
                    if(IsDailyBonusAvalaible)
                    {
                        CurrentProposalCorner = ProposalCornerType.Gift;
                    }
                    else if(IsFreeChestAvalaible)
                    {
                        CurrentProposalCorner = ProposalCornerType.FreeChest;
                    }
                    else if(IsStarterPackAvalaible)
                    {
                        CurrentProposalCorner = ProposalCornerType.Starter;
                    }
                    else if(IsStoreSaleAvalaible)
                    {
                        CurrentProposalCorner = ProposalCornerType.Sale;
                    }
                    else if(IsFreeChestTimerAvalaible)
                    {
                        CurrentProposalCorner = ProposalCornerType.TimerChest;
                    }
                    else
                    {
                        CurrentProposalCorner = ProposalCornerType.None;
                    }
                }

                // Refilled only once it has drained. A refill that finds nothing buyable leaves
                // the queue empty, and the next pass tries again.
                if(offersQueue.Count == 0)
                {
                    FillOffersQueue();
                }
                if(offersQueue.Count > 0)
                {
                    // Only the head is checked, so an offer that isn't ready blocks the others
                    // until it becomes ready or a purchase rebuilds the queue.
                    OfferType nextOffer = offersQueue.Peek();
                    if(IsStarterPackReady && nextOffer == OfferType.Starter)
                    {
                        // Activating the starter pack clears StoreSale because the starter pack is
                        // timed by its own date and LeftTimeStarterPack; dateLastOffer is still
                        // stamped so the other offers keep their gap.
                        StoreSale = null;
                        minutesDurationStoreSale = minutesDurationStarterPack;
                        dateLastStarterPack = DateTime.Now;
                        dateLastOffer = DateTime.Now;
                        offersQueue.Dequeue();
                        CustomPlayerPrefs.SetDate(LAST_OFFER_DATE_KEY, dateLastOffer, saveInMemory: true);
                        CustomPlayerPrefs.SetInt("Pack_LastType", (int)OfferType.Starter, saveInMemory: true);
                        CustomPlayerPrefs.SetDate("Pack_Starter_LastDate", dateLastStarterPack, saveInMemory: true);
                    }
                    else if(IsStoreSaleVIPReady && nextOffer == OfferType.VIP)
                    {
                        // Activating a sale sets the advertised offer and its duration, stamps
                        // both its own date and the shared offer date, removes it from the queue,
                        // and persists the type and dates for OnGameLoaded to restore.
                        StoreSale = CachedOfferSaleVIP;
                        minutesDurationStoreSale = minutesDurationSaleVIP;
                        dateLastSaleVIP = DateTime.Now;
                        dateLastOffer = DateTime.Now;
                        offersQueue.Dequeue();
                        CustomPlayerPrefs.SetDate(LAST_OFFER_DATE_KEY, dateLastOffer, saveInMemory: true);
                        CustomPlayerPrefs.SetInt("Pack_LastType", (int)OfferType.VIP, saveInMemory: true);
                        CustomPlayerPrefs.SetDate("Pack1_LastDate", dateLastSaleVIP, saveInMemory: true);
                    }
                    else if(IsStoreSaleX2Ready && nextOffer == OfferType.X2)
                    {
                        StoreSale = CachedOfferSaleX2;
                        minutesDurationStoreSale = minutesDurationSaleX2;
                        dateLastSaleX2 = DateTime.Now;
                        dateLastOffer = DateTime.Now;
                        offersQueue.Dequeue();
                        CustomPlayerPrefs.SetDate(LAST_OFFER_DATE_KEY, dateLastOffer, saveInMemory: true);
                        CustomPlayerPrefs.SetInt("Pack_LastType", (int)OfferType.X2, saveInMemory: true);
                        CustomPlayerPrefs.SetDate("Pack3_LastDate", dateLastSaleX2, saveInMemory: true);
                    }
                }
            }
        }
    }
    #endregion

    #region Public Methods
    /// <summary>
    /// The only place in this class that enters or leaves the PremiumChest corner, since Update
    /// skips its corner selection while PremiumChest is set.
    /// </summary>
    public void SetPremiumChestCornerProposal()
    {
        CurrentProposalCorner = IsPremiumChestAvailable ? ProposalCornerType.PremiumChest : ProposalCornerType.None;
    }


    /// <summary>
    /// Shows the unlock popup at most once and records it, which also stops
    /// IsADInterstitialAvalaibleResult from holding back result interstitials.
    /// </summary>
    public void ShowUnlockSecretCharacterPopup()
    {
        bool show = SingletonMonoBehaviour<ShopManager>.Instance.CachedSecretCharacter != null;
        show &= SingletonMonoBehaviour<StatisticsManager>.Instance.IsSecretCharacterAvailable;
        show &= !CustomPlayerPrefs.GetBool("Is_Secret_Character_Popup_Shown");

        if (show)
        {
            GUIManager.ShowPopup(PopupType.UnlockSecretCharacter);
            
            CustomPlayerPrefs.SetBool("Is_Secret_Character_Popup_Shown", true, saveInMemory: true);
        }
    }

    public void ShowFreeCharacterPopup()
    {
        // Guarded both by the persisted cooldown and by isShown, so the popup appears at most once
        // per instance even when the cooldown is short.
        if (IsPopupFreeCharacterAvailable && !isShown)
        {
            isShown = true;
            SingletonMonoBehaviour<InviteManager>.Instance.ShowPopup();
            
            CustomPlayerPrefs.SetDate(LAST_DATE_SHOW_FREE_CHARACTER_POPUP_KEY, DateTime.Now, saveInMemory: true);
        }
    }

    /// <summary>
    /// Marks the popup as shown right after requesting it, so it does not appear again.
    /// </summary>
    public void ShowWhatsNewPopup()
    {
        if (IsWhatsNewAvailable)
        {
            GUIManager.ShowPopup(PopupType.WhatsNew);
            CustomPlayerPrefs.SetBool("Is_Whats_New_Shown", true, saveInMemory: true);
        }
    }

    public void ShowTutorialPopup()
    {
        if (IsControlTutorialPopupAvailable)
        {
            GUIManager.ShowPopup(PopupType.ControlTutorial);
            CustomPlayerPrefs.SetBool("Is_need_show_tutorial", false, saveInMemory: true);
        }
    }

    /// <summary>
    /// Clears the death state on every call, whether or not an interstitial is shown, so the next
    /// death starts fresh.
    /// </summary>
    public void ShowInterstitialAfterDeath(Action callback = null)
    {
        if (IsInterstitialAfterDeathAvailable)
        {
            numberOfDeathIntShown++;
            StartCoroutine(ShowInterstitialAfterDeathCoroutine(callback));
        }

        isCharacterDead = false;
        isFinishPlatformEnter = false;
        lastGameTime = 0;
    }

    /// <summary>
    /// Acts on the result precomputed by GenerateProposalResult when the result screen appeared.
    /// Each listed case reports through callback, with false when the chest is no longer available;
    /// any other enum value leaves callback uninvoked.
    /// </summary>
    public void GetProposalResult(Action<bool> callback = null)
    {
        switch(CurrentProposalResult)
        {
            case ProposalResultType.VideoChest:
                if(IsVideoChestAvalaible)
                {
                    // The cooldown is stamped when the video is requested, not when it finishes,
                    // so an unfinished video still starts the wait.
                    dateLastVideoChest = DateTime.Now;
                    SingletonMonoBehaviour<AdvertisingManager>.Instance.ShowVideo(delegate(bool result)
                        {
                            if (result)
                            {
                                // Analytics events are sent only for a completed video; the count
                                // sent is whatever StatisticsManager holds when the callback runs.
                                Analytics.CustomEvent("video_finish_sum");
                                Analytics.CustomEvent("number_video_watch", new Dictionary<string, object>
                                {
                                     {
                                        "videos_number", SingletonMonoBehaviour<StatisticsManager>.Instance.VideoWatchedCount
                                     }
                                });

                            }
                            // Cleared after the video ends whatever the outcome, so the chest is
                            // not offered again for this result.
                            currentProposalResult = ProposalResultType.None;
                            if(callback != null)
                            {
                                callback(result);
                            }
                        });
                }
                else
                {
                    if(callback != null)
                    {
                        callback(false);
                    }
                }
                break;
            case ProposalResultType.TutorialChest:
                if(IsTutorialChestAvalaible)
                {
                    currentProposalResult = ProposalResultType.None;
                    if(callback != null)
                    {
                        callback(true);
                    }
                }
                else
                {
                    if(callback != null)
                    {
                        callback(false);
                    }
                }
                break;
            case ProposalResultType.PayedVersionChest:
                if(IsPayedChestAvalaible)
                {
                    currentProposalResult = ProposalResultType.None;
                    if(callback != null)
                    {
                        callback(true);
                    }
                }
                else
                {
                    if(callback != null)
                    {
                        callback(false);
                    }
                }
                break;
            case ProposalResultType.None:
                if(callback != null)
                {
                    callback(false);
                }
                break;
        }
    }
    #endregion

    #region Private Methods
    /// <summary>
    /// WaitForSecondsRealtime keeps the one-second lead-in even when timeScale pauses the game.
    /// Input stays disabled for that second, and callback runs right after ShowInterstitial is
    /// called.
    /// </summary>
    private IEnumerator ShowInterstitialAfterDeathCoroutine(Action callback = null)
    {
        SingletonMonoBehaviour<AudioManager>.Instance.PlaySingleAudioWithKey("Commercial");
        GUIManager.InputDisable(this);
        yield return new WaitForSecondsRealtime(1);
        GUIManager.InputEnable(this);
        SingletonMonoBehaviour<AdvertisingManager>.Instance.ShowInterstitial();
        if(callback != null)
        {
            callback();
        }
    }
    /// <summary>
    /// Picks the paid-version chest first, then the video chest, otherwise None.
    /// </summary>
    private void GenerateProposalResult()
    {
        if(IsPayedChestAvalaible)
        {
            currentProposalResult = ProposalResultType.PayedVersionChest;
        }
        else if(IsVideoChestAvalaible)
        {
            currentProposalResult = ProposalResultType.VideoChest;
        }
        else
        {
            currentProposalResult = ProposalResultType.None;
        }
    }

    /// <summary>
    /// Runs when the result screen hides; PayedVersionChest is not listed in the switch, so it is
    /// left in place.
    /// </summary>
    private void ResetProposalResult()
    {
        switch(CurrentProposalResult)
        {
            case ProposalResultType.TutorialChest:
            case ProposalResultType.VideoChest:
                currentProposalResult = ProposalResultType.None;
                break;
            case ProposalResultType.None:
                break;
        }
    }

    /// <summary>
    /// Finds the character by ID among the current recommendations and opens the Try popup unless
    /// it is already the active character; the recommendation date is restamped either way.
    /// </summary>
    public void GetRecommendedCharacter(string characterID)
    {
        dateLastLevelRecommended = DateTime.Now;
        StoreItemCharacter character = currentRecommended.Find(delegate(StoreItemCharacter cur)
            {
                return cur.CharacterID == characterID;
            });

        if(character.CharacterID != SingletonMonoBehaviour<CharacterManager>.Instance.CurrentCharacterID)
        {
            characterFree = character;
            GUIManager.ShowPopup(PopupType.Try);
        }
    }

    /// <summary>
    /// Characters the player can already choose are switched to directly, followed by a restart;
    /// the others go through the Try popup with characterFree set.
    /// </summary>
    public void GetRecommendedCharacter(int index)
    {
        dateLastLevelRecommended = DateTime.Now;
        StoreItemCharacter character = currentRecommended[index];
        if(character.CharacterID != SingletonMonoBehaviour<CharacterManager>.Instance.CurrentCharacterID)
        {
            if(!character.CanChoose)
            {
                characterFree = character;
                GUIManager.ShowPopup(PopupType.Try);
            }
            else
            {
                SingletonMonoBehaviour<CharacterManager>.Instance.CurrentCharacterID = character.CharacterID;
                SingletonMonoBehaviour<GameManager>.Instance.RestartGame();
            }
        }
    }

    public void PopupBuyRecommendedCharacter(Action<bool> callback)
    {
        // Refuses while no trial character is selected or while LevelManager is busy, answering
        // callback(false) at once.
        if(IsCharacterFreeAvalaible && !SingletonMonoBehaviour<LevelManager>.Instance.IsManagerBusy)
        {
            GUIManager.InputDisable(this);
            GUIManager.ShowLoadingScreen();
            characterFree.Buy(delegate(bool result)
                {
                    GUIManager.HideLoadingScreen();
                    GUIManager.InputEnable(this);
                    if(callback != null)
                    {
                        callback(result);
                    }
                    // The caller hears the result before the switch and restart happen. Clearing
                    // CharacterFreeTryBackID makes the purchase permanent, because
                    // ResetFreeCharacter would otherwise revert to the stored character.
                    if(result)
                    {
                        SingletonMonoBehaviour<CharacterManager>.Instance.CurrentCharacterID = characterFree.CharacterID;
                        characterFree = null;
                        CharacterFreeTryBackID = string.Empty;
                        SingletonMonoBehaviour<GameManager>.Instance.RestartGame();
                    }
                });
        }
        else
        {
            if(callback != null)
            {
                callback(false);
            }
        }
    }

    /// <summary>
    /// Same flow as PopupBuyRecommendedCharacter, but the player pays with coins through
    /// BuyForCoins.
    /// </summary>
    public void PopupBuyRecommendedCharacterCoins(Action<bool> callback)
    {
        if(IsCharacterFreeAvalaible && !SingletonMonoBehaviour<LevelManager>.Instance.IsManagerBusy)
        {
            GUIManager.InputDisable(this);
            GUIManager.ShowLoadingScreen();
            characterFree.BuyForCoins(delegate(bool result)
                {
                    GUIManager.HideLoadingScreen();
                    GUIManager.InputEnable(this);
                    if(callback != null)
                    {
                        callback(result);
                    }
                    if(result)
                    {
                        SingletonMonoBehaviour<CharacterManager>.Instance.CurrentCharacterID = characterFree.CharacterID;
                        characterFree = null;
                        CharacterFreeTryBackID = string.Empty;
                        SingletonMonoBehaviour<GameManager>.Instance.RestartGame();
                    }
                });
        }
        else
        {
            if(callback != null)
            {
                callback(false);
            }
        }
    }

    /// <summary>
    /// Grants a trial in one of three ways: free while TryRecommendedCount is below
    /// countFreeRecommended, after a watched video in the free build, or for tryCharacterCoinsPrice
    /// coins in the paid build. For example, with countFreeRecommended at 2, the first two trials
    /// are free and the third needs a video or coins.
    /// </summary>
    public void PopupFreeRecommendedCharacter(Action<bool> callback)
    {
        if(IsCharacterFreeAvalaible && !SingletonMonoBehaviour<LevelManager>.Instance.IsManagerBusy)
        {
            if(IsRecommendedFree)
            {
                if(callback != null)
                {
                    callback(true);
                }
                // SetFreeCharacter reads characterFree, so it must run before the field is
                // cleared.
                SetFreeCharacter();
                characterFree = null;
                SingletonMonoBehaviour<GameManager>.Instance.RestartGame();
            }
            else if(!SingletonMonoBehaviour<GameManager>.Instance.IsPayedVersion)
            {
                // Input stays disabled for the whole video and is re-enabled in its callback,
                // whatever the outcome.
                GUIManager.InputDisable(this);
                SingletonMonoBehaviour<AdvertisingManager>.Instance.ShowVideo(delegate(bool result)
                    {
                        GUIManager.InputEnable(this);
                        if(callback != null)
                        {
                            callback(result);
                        }
                        if(result)
                        {
                            SetFreeCharacter();
                            characterFree = null;
                            SingletonMonoBehaviour<GameManager>.Instance.RestartGame();
                        }
                    });
            }
            else
            {
                // Coins are deducted directly. With too few coins nothing happens, and this branch
                // does not call callback in either case.
                int coins = SingletonMonoBehaviour<StatisticsManager>.Instance.Coins;
                if(coins >= tryCharacterCoinsPrice)
                {
                    SingletonMonoBehaviour<StatisticsManager>.Instance.Coins -= tryCharacterCoinsPrice;
                    SetFreeCharacter();
                    characterFree = null;
                    SingletonMonoBehaviour<GameManager>.Instance.RestartGame();
                }
            }
        }
        else
        {
            if(callback != null)
            {
                callback(false);
            }
        }
    }

    /// <summary>
    /// Only the first trial records the character to return to, so chained trials still go back to
    /// the original one. For example, owning A and trying B stores A; trying C afterwards keeps A.
    /// </summary>
    public void SetFreeCharacter(string characterID)
    {
        SingletonMonoBehaviour<StatisticsManager>.Instance.TryRecommendedCount++;
        if(CharacterFreeTryBackID == string.Empty)
        {
            CharacterFreeTryBackID = SingletonMonoBehaviour<CharacterManager>.Instance.CurrentCharacterID;
        }
        SingletonMonoBehaviour<CharacterManager>.Instance.CurrentCharacterID = characterID;
    }

    /// <summary>
    /// Leaves currentRecommended as it is when the level has no row; GameManager_OnGameStop and
    /// GameManager_OnGameUnload set it to null between games.
    /// </summary>
    private void GenerateRecommendedCharacters()
    {
        string levelID = SingletonMonoBehaviour<LevelManager>.Instance.CurrentLevelID;
        if(!string.IsNullOrEmpty(levelID) && cachedRecommended.ContainsKey(levelID))
        {
            currentRecommended = cachedRecommended[levelID];
        }
    }

    private void ResetRecommendedCharacters()
    {
        if(currentRecommended != null)
        {
            currentRecommended = null;
        }
    }

    /// <summary>
    /// Consumes the popup chosen by GenerateProposalPopup. The forced cases re-check availability
    /// and the queue head, then dequeue and store the shown type, so FillForcePopupQueue rotates
    /// past it next time.
    /// </summary>
    public void GetProposalPopup()
    {
        switch(CurrentProposalPopup)
        {
            case ProposalPopupType.Rate:
                if(IsPopupRateItunesAvalaible)
                {
                    GUIManager.ShowPopup(PopupType.Rate);
                    dateLastRateItunes = DateTime.Now;
                }
                break;
            // Shows the popup matching the active sale and stores its type, without touching
            // forcePopupsQueue or the result counter.
            case ProposalPopupType.Sale:
                if(IsPopupStoreSaleAvalaible)
                {
                    if(TypeStoreSale.HasValue)
                    {
                        switch(TypeStoreSale.Value)
                        {
                            case OfferType.VIP:
                                GUIManager.ShowPopup(PopupType.BecomeVipPlayer);
                                lastTypeForcedPopup = ProposalPopupType.Vip;
                                CustomPlayerPrefs.SetInt(LAST_FORCE_POPUP_TYPE, (int)OfferType.VIP, saveInMemory: true);
                                break;
                            case OfferType.X2:
                                GUIManager.ShowPopup(PopupType.DoubleCoins);
                                lastTypeForcedPopup = ProposalPopupType.Double;
                                CustomPlayerPrefs.SetInt(LAST_FORCE_POPUP_TYPE, (int)OfferType.X2, saveInMemory: true);
                                break;
                        }
                    }
                }
                break;
            case ProposalPopupType.Starter:
                if(IsPopupSarterPackAvalaible || IsPopupForcedStarterPack)
                {
                    if(forcePopupsQueue.Count > 0 && forcePopupsQueue.Peek() == OfferType.Starter)
                    {
                        GUIManager.ShowPopup(PopupType.StarterPack);
                        lastTypeForcedPopup = ProposalPopupType.Starter;
                        forcePopupsQueue.Dequeue();
                        // Only the in-memory counter is reset here; the stored value is rewritten
                        // on the next result screen.
                        countResultsBetweenForcedPopup = 0;
                        CustomPlayerPrefs.SetInt(LAST_FORCE_POPUP_TYPE, (int)OfferType.Starter, saveInMemory: true);
                    }
                }
                break;
            case ProposalPopupType.Double:
                if(IsPopupForcedX2Avalaible && forcePopupsQueue.Count > 0 && forcePopupsQueue.Peek() == OfferType.X2)
                {
                    GUIManager.ShowPopup(PopupType.DoubleCoins);
                    countResultsBetweenForcedPopup = 0;
                    CustomPlayerPrefs.SetInt(RESULTS_BETWEEN_FORCED_POPUPS, countResultsBetweenForcedPopup, saveInMemory: true);
                    lastTypeForcedPopup = ProposalPopupType.Double;
                    forcePopupsQueue.Dequeue();
                    CustomPlayerPrefs.SetInt(LAST_FORCE_POPUP_TYPE, (int)OfferType.X2, saveInMemory: true);
                }
                break;
            case ProposalPopupType.Vip:
                if(IsPopupForcedVipAvalaible && forcePopupsQueue.Count > 0 && forcePopupsQueue.Peek() == OfferType.VIP)
                {
                    GUIManager.ShowPopup(PopupType.BecomeVipPlayer);
                    countResultsBetweenForcedPopup = 0;
                    CustomPlayerPrefs.SetInt(RESULTS_BETWEEN_FORCED_POPUPS, countResultsBetweenForcedPopup, saveInMemory: true);
                    lastTypeForcedPopup = ProposalPopupType.Vip;
                    forcePopupsQueue.Dequeue();
                    CustomPlayerPrefs.SetInt(LAST_FORCE_POPUP_TYPE, (int)OfferType.VIP, saveInMemory: true);
                }
                break;
        }
    }

    /// <summary>
    /// Builds the forced-popup rotation: the three types are sorted by ascending forced priority,
    /// then walked starting at the last shown type, keeping buyable ones. For example, with the
    /// order Starter, VIP, X2 and VIP last shown, indexes 1, 2, 0 give VIP, X2, Starter; if all are
    /// buyable, the leading VIP is dropped, leaving X2 then Starter.
    /// </summary>
    private void FillForcePopupQueue()
    {
        forcePopupsQueue.Clear();
        offersList.Clear();
        offersList.Add(OfferType.Starter);
        offersList.Add(OfferType.VIP);
        offersList.Add(OfferType.X2);
        offersList.Sort(delegate(OfferType x, OfferType y)
            {
                if(GetForcePopupPriority(x) > GetForcePopupPriority(y))
                {
                    return 1;
                }
                else if(GetForcePopupPriority(x) < GetForcePopupPriority(y))
                {
                    return -1;
                }
                else
                {
                    return 0;
                }
            });
        // When the stored value is not one of the three listed types, Contains is false and the
        // walk keeps its sorted order from index 0.
        int lastForcePopupType = CustomPlayerPrefs.GetInt(LAST_FORCE_POPUP_TYPE, -1);

        int offersCount = offersList.Count;
        for(int i = 0, max = offersCount; i < max; i++)
        {
            int index = i;
            if(offersList.Contains((OfferType)lastForcePopupType))
            {
                // Mathf.Repeat wraps the offset into the range 0 to count minus one; e.g. a start
                // of 2 plus i of 2, with a count of 3, gives 1.
                index = (int)Mathf.Repeat(offersList.IndexOf((OfferType)lastForcePopupType)+ i, offersCount);
            }

            OfferType offerType = offersList[index];
            // VIP and X2 are judged by their sale entries here, while the forced popups themselves
            // check the regular offers.
            StoreItemOffer storeItemOffer = GetItemOffer(offerType);
            if(storeItemOffer != null && storeItemOffer.CanBuyOffer)
            {
                forcePopupsQueue.Enqueue(offerType);
            }
        }
        // When the last shown type is still buyable it heads the queue, and dropping the head
        // keeps it from repeating at once; with only one candidate, nothing is dropped.
        if(forcePopupsQueue.Count > 1 && lastForcePopupType != -1)
        {
            forcePopupsQueue.Dequeue();
        }
    }

    /// <summary>
    /// Same rotation as FillForcePopupQueue, but it uses the corner offer priorities and the
    /// persisted Pack_LastType that Update writes when an offer activates.
    /// </summary>
    private void FillOffersQueue()
    {
        offersQueue.Clear();
        offersList.Clear();
        offersList.Add(OfferType.Starter);
        offersList.Add(OfferType.VIP);
        offersList.Add(OfferType.X2);
        offersList.Sort(delegate(OfferType x, OfferType y)
            {
                if(GetItemOfferPriority(x) > GetItemOfferPriority(y))
                {
                    return 1;
                }
                else if(GetItemOfferPriority(x) < GetItemOfferPriority(y))
                {
                    return -1;
                }
                else
                {
                    return 0;
                }
            });
        int lastWidgetOfferType = CustomPlayerPrefs.GetInt("Pack_LastType", -1);
        int offersCount = offersList.Count;
        for(int i = 0, max = offersCount; i < max; i++)
        {
            int index = i;
            if(offersList.Contains((OfferType)lastWidgetOfferType))
            {
                index = (int)Mathf.Repeat(offersList.IndexOf((OfferType)lastWidgetOfferType) + i, offersCount);
            }
            OfferType offerType = offersList[index];
            StoreItemOffer storeItemOffer = GetItemOffer(offerType);
            if(storeItemOffer != null && storeItemOffer.CanBuyOffer)
            {
                offersQueue.Enqueue(offerType);
            }
        }
        if(offersQueue.Count > 1 && lastWidgetOfferType != -1)
        {
            offersQueue.Dequeue();
        }
    }

    /// <summary>
    /// Any other type gets -1, which sorts it before every configured priority of zero or above.
    /// </summary>
    private int GetForcePopupPriority(OfferType offerType)
    {
        switch(offerType)
        {
            case OfferType.Starter:
                return forcePopupStarterPriority;
            case OfferType.VIP:
                return forcePopupVipPriority;
            case OfferType.X2:
                return forcePopupDoubleCoinsPriority;
            default:
                return -1;
        }
    }

    private int GetItemOfferPriority(OfferType offerType)
    {
        switch(offerType)
        {
            case OfferType.Starter:
                return starterPriority;
            case OfferType.VIP:
                return vipPriority;
            case OfferType.X2:
                return doubleCoinsPriority;
            default:
                return -1;
        }
    }

    /// <summary>
    /// VIP and X2 map to their sale entries, not to the regular offers.
    /// </summary>
    private StoreItemOffer GetItemOffer(OfferType offerType)
    {
        switch(offerType)
        {
            case OfferType.Starter:
                return CachedOfferStarterPack;
            case OfferType.VIP:
                return CachedOfferSaleVIP;
            case OfferType.X2:
                return CachedOfferSaleX2;
            default:
                return null;
        }
    }

    /// <summary>
    /// Runs on every result screen. Rate is considered only when the queue has entries and its head
    /// fails its forced check; if a refill leaves the queue empty, the choice stays None.
    /// </summary>
    private void GenerateProposalPopup()
    {
        currentProposalPopup = ProposalPopupType.None;

        // A drained queue is rebuilt before choosing, so the rotation resumes after the last shown
        // type.
        if(forcePopupsQueue.Count == 0)
        {
            FillForcePopupQueue();
        }
        if(forcePopupsQueue.Count > 0)
        {
            // Only the head can be chosen; if it fails its check, the other queued types are not
            // tried on this result.
            OfferType offerType = forcePopupsQueue.Peek();
            if(IsPopupForcedStarterPack && offerType == OfferType.Starter)
            {
                //StarterPack
                currentProposalPopup = ProposalPopupType.Starter;
            }

            else if(IsPopupForcedVipAvalaible && offerType == OfferType.VIP)
            {
                //VIP
                currentProposalPopup = ProposalPopupType.Vip;
            }

            else if(IsPopupForcedX2Avalaible && offerType == OfferType.X2)
            {
                //X2
                currentProposalPopup = ProposalPopupType.Double;
            }

            else if(IsPopupRateItunesAvalaible)
            {
                //Rate
                currentProposalPopup = ProposalPopupType.Rate;
            }
        }
    }


    /// <summary>
    /// Opens whatever the corner currently advertises after checking that it is still available;
    /// opening the premium chest also decrements StatisticsManager.PremiumChestCount.
    /// </summary>
    public void GetProposalCorner()
    {
        switch(CurrentProposalCorner)
        {
            case ProposalCornerType.Gift:
                if(IsDailyBonusAvalaible)
                {
                    GUIManager.ShowNextScreen(ScreenType.DailyGift);
                }
                break;
            case ProposalCornerType.Sale:
                if(IsStoreSaleAvalaible)
                {
                    // Only VIP and X2 sales have popups; a sale of any other type does nothing
                    // here.
                    switch(StoreSale.TypeOffer)
                    {
                        case OfferType.VIP:
                            GUIManager.ShowPopup(PopupType.BecomeVipPlayer);
                            break;
                        case OfferType.X2:
                            GUIManager.ShowPopup(PopupType.DoubleCoins);
                            break;
                    }
                }
                break;
            case ProposalCornerType.FreeChest:
                if(IsFreeChestAvalaible)
                {
                    SingletonMonoBehaviour<RouletteManager>.Instance.OpenChest(RouletteChestType.Free);
                }
                break;
            case ProposalCornerType.Starter:
                if(IsStarterPackAvalaible)
                {
                    GUIManager.ShowPopup(PopupType.StarterPack);
                }
                break;
            case ProposalCornerType.PremiumChest:
                if(IsPremiumChestAvailable)
                {
                    SingletonMonoBehaviour<RouletteManager>.Instance.OpenChest(RouletteChestType.Premium);
                    StatisticsManager.PremiumChestCount--;
                }
                break;
            case ProposalCornerType.None:
            case ProposalCornerType.TimerChest:
                break;
        }
    }

    /// <summary>
    /// The result counter is reset only when an interstitial has actually been requested.
    /// </summary>
    public void ShowADResult()
    {
        if(IsADInterstitialAvalaibleResult && !SingletonMonoBehaviour<StatisticsManager>.Instance.IsNoADSEnable)
        {
            SingletonMonoBehaviour<AdvertisingManager>.Instance.ShowInterstitial();
            countResultsBetweenInterstitial = 0;
        }
    }

    public void ShowADSettings()
    {
        if(IsADInterstitialAvalaibleSettings && !SingletonMonoBehaviour<StatisticsManager>.Instance.IsNoADSEnable)
        {
            SingletonMonoBehaviour<AdvertisingManager>.Instance.ShowInterstitial();
            countSettingsBetweenInterstitial = 0;
        }
    }

    /// <summary>
    /// Moves the threshold from 0 to resultsFirstCrossPromo, to resultsSecondCrossPromo, to
    /// resultsNextCrossPromo. For example, with 3, 5 and 8, promos show on the first eligible
    /// result, then after 3 results, then after 5, then every 8.
    /// </summary>
    public void ShowCrossPromo()
    {
        if(IsADCrossPromoAvalaible)
        {
            SingletonMonoBehaviour<AdvertisingManager>.Instance.ShowCrossPromo();
            if(currentResultsCrossPromo == 0)
            {
                currentResultsCrossPromo = resultsFirstCrossPromo;
            }
            else if(currentResultsCrossPromo == resultsFirstCrossPromo)
            {
                currentResultsCrossPromo = resultsSecondCrossPromo;
            }
            else if(currentResultsCrossPromo == resultsSecondCrossPromo)
            {
                currentResultsCrossPromo = resultsNextCrossPromo;
            }
            countResultsCrossPromo = 0;
        }
    }

    /// <summary>
    /// Shows and resizes the banner only past the level gate, and only when neither no-ads nor the
    /// paid build applies; HideBanner has no such conditions.
    /// </summary>
    public void ShowBanner(AdvertisingManager.BannerType type = AdvertisingManager.BannerType.Small)
    {
        if(IsADBannerAvalaible && !SingletonMonoBehaviour<StatisticsManager>.Instance.IsNoADSEnable && !SingletonMonoBehaviour<GameManager>.Instance.IsPayedVersion)
        {
            SingletonMonoBehaviour<AdvertisingManager>.Instance.ShowBanner();
            SingletonMonoBehaviour<AdvertisingManager>.Instance.ResizeBanner(type);
        }
    }

    public void HideBanner()
    {
        SingletonMonoBehaviour<AdvertisingManager>.Instance.HideBanner();
    }
    #endregion

    #region Private Methods

    /// <summary>
    /// Starts a trial with characterFree, counting it and remembering the character to return to,
    /// as in SetFreeCharacter(string).
    /// </summary>
    private void SetFreeCharacter()
    {
        SingletonMonoBehaviour<StatisticsManager>.Instance.TryRecommendedCount++;
        if(CharacterFreeTryBackID == string.Empty)
        {
            CharacterFreeTryBackID = SingletonMonoBehaviour<CharacterManager>.Instance.CurrentCharacterID;
        }
        SingletonMonoBehaviour<CharacterManager>.Instance.CurrentCharacterID = characterFree.CharacterID;
    }

    /// <summary>
    /// Restores the pre-trial character and clears the stored ID. With nothing stored it does
    /// nothing, so the repeated calls from start, stop, unload and load have no further effect.
    /// </summary>
    private void ResetFreeCharacter()
    {
        if(CharacterFreeTryBackID != string.Empty)
        {
            SingletonMonoBehaviour<CharacterManager>.Instance.CurrentCharacterID = CharacterFreeTryBackID;
            CharacterFreeTryBackID = string.Empty;
        }
    }


    #endregion

    #region Event Handlers
    /// <summary>
    /// Builds cachedRecommended from the CSV. Rows with fewer than two cells or an empty level ID
    /// are skipped, unknown character IDs are dropped, and a level is cached only if at least one
    /// character resolved; Dictionary.Add throws if a level ID appears twice.
    /// </summary>
    private void GameManager_OnGameLoaded()
    {
        string[] levelLines = CSVReader.SplitCsvGridByRows(recommendedCharacters.text);
        for(int j = 0; j < levelLines.Length; j++)
        {
            string[] levelCharacters = CSVReader.SplitCsvLine(levelLines[j]);
            if(levelCharacters.Length > 1)
            {
                string levelID = levelCharacters[0];
                List<StoreItemCharacter> characterList = new List<StoreItemCharacter>();
                if(!string.IsNullOrEmpty(levelID))
                {
                    for(int i = 1; i < levelCharacters.Length; i++)
                    {
                        if(!string.IsNullOrEmpty(levelCharacters[i]))
                        {
                            // Find runs within this iteration, so the lambda sees the current
                            // value of i.
                            StoreItemCharacter storeItemCharacter = SingletonMonoBehaviour<ShopManager>.Instance.StoreItemsCharacters.Find(delegate(StoreItemCharacter obj)
                                {
                                    return obj.CharacterID == levelCharacters[i];
                                });
                            if(storeItemCharacter != null)
                            {
                                characterList.Add(storeItemCharacter);
                            }
                        }
                    }
                    if(characterList.Count > 0)
                    {
                        cachedRecommended.Add(levelID, characterList);
                    }
                }
            }
        }

        // Restores the persisted offer timestamps; the starter date is restored further down.
        dateLastSaleVIP = CustomPlayerPrefs.GetDate("Pack1_LastDate");
        dateLastSaleLevels = CustomPlayerPrefs.GetDate("Pack2_LastDate");
        dateLastSaleX2 = CustomPlayerPrefs.GetDate("Pack3_LastDate");
        dateLastOffer = CustomPlayerPrefs.GetDate(LAST_OFFER_DATE_KEY);
        // From here on, Update's per-second pass runs.
        isLoaded = true;
        countResultsBetweenForcedPopup = CustomPlayerPrefs.GetInt(RESULTS_BETWEEN_FORCED_POPUPS, 0);
        // Restores the advertised sale from the last activated type; -1 or any unlisted value goes
        // to the default branch.
        OfferType lastOfferType = (OfferType)CustomPlayerPrefs.GetInt("Pack_LastType", -1);
        switch(lastOfferType)
        {
            case OfferType.VIP:
                minutesDurationStoreSale = minutesDurationSaleVIP;
                StoreSale = CachedOfferSaleVIP;
                break;
            case OfferType.X2:
                minutesDurationStoreSale = minutesDurationSaleX2;
                StoreSale = CachedOfferSaleX2;
                break;
            case OfferType.Starter:
                minutesDurationStoreSale = minutesDurationStarterPack;
                StoreSale = null;
                break;
            default:
                minutesDurationStoreSale = minutesDurationStarterPack;
                // Assigns the backing field, so unlike the other branches this one does not
                // rewrite the stored Pack_LastID.
                storeSale = null;
                break;
        }


        dateLastStarterPack = CustomPlayerPrefs.GetDate("Pack_Starter_LastDate");
        if(IsStarterPackReady && IsStarterPackAvalaible)
        {
        }

        // Undoes a trial left over from a previous run, using the persisted
        // CharacterFreeTryBackID.
        ResetFreeCharacter();
        // The asset is released after parsing; the table lives on in cachedRecommended.
        recommendedCharacters = null;
        // Backdating by each configured interval makes those cooldowns already elapsed; e.g. with
        // minutesBetweenVideoChest at 5, the video chest's 5-minute check passes immediately.
        dateLastLevelRecommended = DateTime.Now - TimeSpan.FromMinutes(minutesBetweenLevelRecommended);
        dateLastVideoChest = DateTime.Now - TimeSpan.FromMinutes(minutesBetweenVideoChest);
        dateLastRateItunes = DateTime.Now - TimeSpan.FromMinutes(minutesBetweenRateItunes);


    }

    /// <summary>
    /// Ends any trial still active and loads the new level's recommendations.
    /// </summary>
    private void GameManager_OnGameStart()
    {
        ResetFreeCharacter();
        GenerateRecommendedCharacters();
    }

    /// <summary>
    /// Clears the session restart counters, the recommendations and any active trial when play
    /// stops.
    /// </summary>
    private void GameManager_OnGameStop()
    {
        countRestartsLevelRecommended = 0;
        countRestartsRemindLevelRecommended = 0;
        ResetRecommendedCharacters();
        ResetFreeCharacter();
    }

    private void GameManager_OnGameRestart()
    {
        countRestartsLevelRecommended++;
        countRestartsRemindLevelRecommended++;
    }

    private void GameManager_OnGameUnload()
    {
        ResetFreeCharacter();
        ResetRecommendedCharacters();
    }

    /// <summary>
    /// Counters advance before the generators run, so GenerateProposalPopup already sees this
    /// result counted; the forced-popup counter is persisted each time.
    /// </summary>
    private void ResultScreen_OnResultShow()
    {
        countResultsBetweenInterstitial ++;
        countResultsBetweenShopTutorial ++;
        countResultsCrossPromo++;
        countResultsBetweenForcedPopup ++;
        CustomPlayerPrefs.SetInt(RESULTS_BETWEEN_FORCED_POPUPS, countResultsBetweenForcedPopup, saveInMemory: true);
        GenerateProposalResult();
        GenerateProposalPopup();
    }

    private void ResultScreen_OnResultHide()
    {
        ResetProposalResult();
    }

    private void SettingsScreen_OnSettingsHide()
    {
        countSettingsBetweenInterstitial ++;
    }

    /// <summary>
    /// Resets the counter only while the tutorial is enabled, that is, when it could have been
    /// shown.
    /// </summary>
    private void ShopScreen_OnShopHide()
    {
        if(IsShopTutorialEnable)
        {
            countResultsBetweenShopTutorial = 0;
        }
    }

    private void LLSupersonicManager_OnSupersonicInterstitialFinish()
    {
        if (IsNoAddPopupAvailable && !isTryPopupShown)
        {
            numberOfDeathIntShown = 0;
            GUIManager.ShowPopup(PopupType.NoAds);
        }
    }

    /// <summary>
    /// Marks the run as finished for the after-death checks and clears the death-interstitial
    /// count.
    /// </summary>
    private void CompanyLevel_OnEnterFinishPlatform()
    {
        isFinishPlatformEnter = true;
        numberOfDeathIntShown = 0;
    }

    /// <summary>
    /// The level's LevelResult at the moment of death becomes lastGameTime, for comparison with
    /// timeBeforeIntersticialAfterDeath.
    /// </summary>
    private void CompanyLevel_OnCharacterDead(CompanyLevel obj)
    {
        lastGameTime = obj.LevelResult;
        isCharacterDead = true;
    }

    /// <summary>
    /// A purchase can change CanBuyOffer, so both rotations are rebuilt at once instead of waiting
    /// for them to drain.
    /// </summary>
    private void ShopManager_OnPurchaseSuccessful(StoreItem storeItem)
    {
        FillOffersQueue();
        FillForcePopupQueue();
    }

    /// <summary>
    /// Only a switch to gyroscope control schedules the control tutorial; any other type cancels a
    /// pending one.
    /// </summary>
    private void GameControlTypePopup_OnControlChange(ControlType type)
    {
        if(type == ControlType.Gyroscope)
        {
            CustomPlayerPrefs.SetBool("Is_need_show_tutorial", true, saveInMemory: true);
        }
        else
        {
            CustomPlayerPrefs.SetBool("Is_need_show_tutorial", false, saveInMemory: true);
        }
    }

    private void GameManager_OnGameUpdate()
    {
        
    }

    /// <summary>
    /// Both rate-us callbacks set the flag that IsRateUsResult checks, so the rate result is
    /// offered only once.
    /// </summary>
    private void ResultScreen_OnRateUsShown()
    {
        CustomPlayerPrefs.SetBool("Is_Rate_Result_Shown", true, saveInMemory: true);
    }

    private void ResultScreenMultiplayerNewRightPart_OnRateUsResult()
    {
        CustomPlayerPrefs.SetBool("Is_Rate_Result_Shown", true, saveInMemory: true);
    }
    #endregion
}
