using System;
using System.Globalization;
using MenuController;
using UnityEngine;

public class StatisticsManager : SingletonMonoBehaviour<StatisticsManager>
{
	#region Constants
	private const string COINS_KEY = "Coins";
	private const string STARS_KEY = "Stars";
	private const string PREMIUM_CHEST_COUNT_KEY = "Premium_Chest_Count";
	private const string SPENT_BUCKS_KEY = "Spent_Bucks";
	private const string PRODUCT_VERSION_KEY = "Product_Version";
	private const string NO_ADS_KEY = "No_ADS";
	private const string PACK_REWARD_KEY = "IsRewardGivenPack_";
	private const string TOTAL_GAME_SECONDS_KEY = "Total_Game_Seconds";
	#endregion

	#region Events
	public static event Action<int> OnCoinsChanged;
	#endregion

	#region Variables
	[SerializeField]
	private int startCoins;

	private bool isFirstLaunch;
	private float gameSeconds;
	#endregion

	#region Properties
	public static int PremiumChestCount
	{
		get { return CustomPlayerPrefs.GetInt(PREMIUM_CHEST_COUNT_KEY); }
		set { CustomPlayerPrefs.SetInt(PREMIUM_CHEST_COUNT_KEY, Mathf.Max(0, value)); }
	}

	public int Coins
	{
		get { return CustomPlayerPrefs.GetInt(COINS_KEY, startCoins); }
		set
		{
			value = Mathf.Max(0, value);
			CustomPlayerPrefs.SetInt(COINS_KEY, value);
			if (OnCoinsChanged != null)
			{
				OnCoinsChanged(value);
			}
		}
	}

	public int Stars
	{
		get { return CustomPlayerPrefs.GetInt(STARS_KEY); }
		set { CustomPlayerPrefs.SetInt(STARS_KEY, value); }
	}

	public int LevelPassStars
	{
		get { return Stars; }
	}

	public decimal SpentBucks
	{
		get
		{
			decimal value;
			return decimal.TryParse(CustomPlayerPrefs.GetString(SPENT_BUCKS_KEY, "0"), NumberStyles.Number, CultureInfo.InvariantCulture, out value) ? value : 0m;
		}
		set { CustomPlayerPrefs.SetString(SPENT_BUCKS_KEY, value.ToString(CultureInfo.InvariantCulture)); }
	}

	public string ProductVersion
	{
		get { return CustomPlayerPrefs.GetString(PRODUCT_VERSION_KEY); }
		set { CustomPlayerPrefs.SetString(PRODUCT_VERSION_KEY, value); }
	}

	public bool IsFirstLaunch
	{
		get { return isFirstLaunch; }
	}

	public int LevelsPass
	{
		get { return CustomPlayerPrefs.GetInt("Levels_Pass"); }
		set { CustomPlayerPrefs.SetInt("Levels_Pass", value); }
	}

	public int SingleLevelsPass
	{
		get { return CustomPlayerPrefs.GetInt("Single_Levels_Pass"); }
		set { CustomPlayerPrefs.SetInt("Single_Levels_Pass", value); }
	}

	public int ChallengeLevelsPass
	{
		get { return SingleLevelsPass; }
	}

	public int LevelsOpen
	{
		get { return CustomPlayerPrefs.GetInt("Levels_Open"); }
	}

	public int PacksComplete
	{
		get { return CustomPlayerPrefs.GetInt("Packs_Complete"); }
	}

	public int LevelAttempts
	{
		get { return GetLevelAttemptsWithoutStarsIncrease(SingletonMonoBehaviour<LevelManager>.Instance.CurrentLevelID); }
	}

	public int CharactersOpened
	{
		get { return SingletonMonoBehaviour<ShopManager>.Instance.StoreItemsCharacters.FindAll(character => character.Bought).Count; }
	}

	public int TotalGameMinutes
	{
		get { return (int)((CustomPlayerPrefs.GetInt(TOTAL_GAME_SECONDS_KEY) + gameSeconds) / 60f); }
	}

	public int CountLevelsToUnlockFriendRace
	{
		get { return GameModeUnlock.LEVELS_TO_UNLOCK_FRIEND_RACE; }
	}

	public int CountLevelsToUnlockChallenge
	{
		get { return GameModeUnlock.LEVELS_TO_UNLOCK_CHALLENGE; }
	}

	public bool TutorialPassPhase1
	{
		get { return CustomPlayerPrefs.GetBool("Tutorial_Pass_Phase1"); }
		set { CustomPlayerPrefs.SetBool("Tutorial_Pass_Phase1", value); }
	}

	public bool TutorialPassPhase2
	{
		get { return CustomPlayerPrefs.GetBool("Tutorial_Pass_Phase2"); }
		set { CustomPlayerPrefs.SetBool("Tutorial_Pass_Phase2", value); }
	}

	public bool TutorialPassPhase3
	{
		get { return CustomPlayerPrefs.GetBool("Tutorial_Pass_Phase3"); }
		set { CustomPlayerPrefs.SetBool("Tutorial_Pass_Phase3", value); }
	}

	public bool TutorialPass
	{
		get { return TutorialPassPhase1 && TutorialPassPhase2 && TutorialPassPhase3; }
	}

	public bool IsDoubleCoins
	{
		get { return CustomPlayerPrefs.GetBool("Is_Double_Coins"); }
		set { CustomPlayerPrefs.SetBool("Is_Double_Coins", value); }
	}

	public bool IsNoADSEnable
	{
		get { return CustomPlayerPrefs.GetBool(NO_ADS_KEY); }
		set { CustomPlayerPrefs.SetBool(NO_ADS_KEY, value); }
	}

	public bool IsVIP
	{
		get { return CustomPlayerPrefs.GetBool("Is_VIP"); }
		set { CustomPlayerPrefs.SetBool("Is_VIP", value); }
	}

	public bool IsSecretCharacterAvailable
	{
		get
		{
			StoreItemCharacter secretCharacter = SingletonMonoBehaviour<ShopManager>.Instance.CachedSecretCharacter;
			return secretCharacter != null && SingleLevelsPass >= secretCharacter.CountLevelsToUnlockSecret;
		}
	}

	public bool IsFriendRaceAvailable
	{
		get { return CustomPlayerPrefs.GetBool("Is_Friend_Race_Available"); }
		set { CustomPlayerPrefs.SetBool("Is_Friend_Race_Available", value); }
	}

	public bool IsChallengeAvailable
	{
		get { return CustomPlayerPrefs.GetBool("Is_Challenge_Available"); }
		set { CustomPlayerPrefs.SetBool("Is_Challenge_Available", value); }
	}

	public bool IsFirstPurchaseCompleted
	{
		get { return CustomPlayerPrefs.GetBool("Is_First_Purchase_Completed"); }
		set { CustomPlayerPrefs.SetBool("Is_First_Purchase_Completed", value); }
	}

	public bool IsSecondPurchaseCompleted
	{
		get { return CustomPlayerPrefs.GetBool("Is_Second_Purchase_Completed"); }
		set { CustomPlayerPrefs.SetBool("Is_Second_Purchase_Completed", value); }
	}

	public bool IsFirstShopPurchaseCompleted
	{
		get { return CustomPlayerPrefs.GetBool("Is_First_Shop_Purchase_Completed"); }
		set { CustomPlayerPrefs.SetBool("Is_First_Shop_Purchase_Completed", value); }
	}

	public bool IsFirstOfferPurchaseCompleted
	{
		get { return CustomPlayerPrefs.GetBool("Is_First_Offer_Purchase_Completed"); }
		set { CustomPlayerPrefs.SetBool("Is_First_Offer_Purchase_Completed", value); }
	}

	public bool CharacterPurchaseTutorialCompleted
	{
		get { return CustomPlayerPrefs.GetBool("Character_Purchase_Tutorial_Completed"); }
		set { CustomPlayerPrefs.SetBool("Character_Purchase_Tutorial_Completed", value); }
	}

	public bool IsFreeChestTaken
	{
		get { return CustomPlayerPrefs.GetBool("Is_Free_Chest_Taken"); }
		set { CustomPlayerPrefs.SetBool("Is_Free_Chest_Taken", value); }
	}

	public bool IsStartCampaign
	{
		get { return CustomPlayerPrefs.GetBool("Is_Start_Campaign"); }
		set { CustomPlayerPrefs.SetBool("Is_Start_Campaign", value); }
	}

	public bool IsUnlockedCharacterPopupShown
	{
		get { return CustomPlayerPrefs.GetBool("Is_Unlocked_Character_Popup_Shown"); }
		set { CustomPlayerPrefs.SetBool("Is_Unlocked_Character_Popup_Shown", value); }
	}

	public int TryRecommendedCount
	{
		get { return CustomPlayerPrefs.GetInt("Try_Recommended_Count"); }
		set { CustomPlayerPrefs.SetInt("Try_Recommended_Count", value); }
	}

	public int VideoWatchedCount
	{
		get { return CustomPlayerPrefs.GetInt("Video_Watched_Count"); }
		set { CustomPlayerPrefs.SetInt("Video_Watched_Count", value); }
	}

	public int CurrentRank
	{
		get { return CustomPlayerPrefs.GetInt("Current_Rank"); }
		set { CustomPlayerPrefs.SetInt("Current_Rank", value); }
	}

	public string OpenMultiplauerPackID
	{
		get
		{
			var packs = SingletonMonoBehaviour<LevelManager>.Instance.MultiplayerPacksList;
			return packs == null || packs.Count == 0 ? null : packs[Mathf.Clamp(CurrentRank, 0, packs.Count - 1)].PackId;
		}
	}
	#endregion

	#region Unity lifecycle
	protected override void Awake()
	{
		base.Awake();
		isFirstLaunch = ProductVersion != Application.version;
	}

	private void Update()
	{
		gameSeconds += Time.unscaledDeltaTime;
		if (gameSeconds >= 60f)
		{
			SaveGameTime();
		}
	}

	private void OnApplicationPause(bool pause)
	{
		if (pause)
		{
			SaveGameTime();
		}
	}

	private void OnApplicationQuit()
	{
		SaveGameTime();
	}
	#endregion

	#region Levels
	public int GetStarsLevel(string levelID)
	{
		return CustomPlayerPrefs.GetInt("Level_Stars_" + levelID, -1);
	}

	public void SetStarsLevel(string levelID, int stars)
	{
		CustomPlayerPrefs.SetInt("Level_Stars_" + levelID, stars);
	}

	public int GetOpenStatusLevel(string levelID)
	{
		return CustomPlayerPrefs.GetInt("Level_Open_Status_" + levelID, LocationStatus.CLOSED);
	}

	public void SetOpenStatusLevel(string levelID, int status)
	{
		if (GetOpenStatusLevel(levelID) == LocationStatus.CLOSED && status != LocationStatus.CLOSED)
		{
			CustomPlayerPrefs.SetInt("Levels_Open", LevelsOpen + 1);
		}
		CustomPlayerPrefs.SetInt("Level_Open_Status_" + levelID, status);
	}

	public float GetBestLevelResult(string levelID)
	{
		float result;
		return float.TryParse(CustomPlayerPrefs.GetString("Level_Best_Result_" + levelID, null), NumberStyles.Float, CultureInfo.InvariantCulture, out result) ? result : -1f;
	}

	public void SetBestLevelResult(string levelID, float result)
	{
		CustomPlayerPrefs.SetString("Level_Best_Result_" + levelID, result.ToString("R", CultureInfo.InvariantCulture));
	}

	public int GetLevelAttemptsWithoutStarsIncrease(string levelID)
	{
		return CustomPlayerPrefs.GetInt("Level_Attempts_Without_Stars_" + levelID);
	}

	public void SetLevelAttemptsWithoutStarsIncrease(string levelID, int attempts)
	{
		CustomPlayerPrefs.SetInt("Level_Attempts_Without_Stars_" + levelID, attempts);
	}

	public int GetGlobalAttemptsCountLevel(string levelID)
	{
		return CustomPlayerPrefs.GetInt("Level_Attempts_" + levelID);
	}

	public void IncreaseGlobalAttemptsLevel(string levelID)
	{
		CustomPlayerPrefs.SetInt("Level_Attempts_" + levelID, GetGlobalAttemptsCountLevel(levelID) + 1);
	}

	public void IncreaseGlobalFreeTryLevel(string levelID)
	{
		CustomPlayerPrefs.SetInt("Level_Free_Try_" + levelID, CustomPlayerPrefs.GetInt("Level_Free_Try_" + levelID) + 1);
	}
	#endregion

	#region Packs
	public bool IsLevelPackPass(string packID)
	{
		return CustomPlayerPrefs.GetBool("Pack_Pass_" + packID);
	}

	public void SetLevelPackPassStatus(string packID, bool isPass)
	{
		if (IsLevelPackPass(packID) != isPass)
		{
			CustomPlayerPrefs.SetInt("Packs_Complete", PacksComplete + (isPass ? 1 : -1));
			CustomPlayerPrefs.SetBool("Pack_Pass_" + packID, isPass);
		}
	}

	public int GetInviteForPack(string packID)
	{
		return CustomPlayerPrefs.GetInt("Pack_Invites_" + packID);
	}

	public void SetInviteForPack(string packID, int invites)
	{
		CustomPlayerPrefs.SetInt("Pack_Invites_" + packID, invites);
	}

	public bool IsPackRewardRecieved(string packID)
	{
		return CustomPlayerPrefs.GetBool(PACK_REWARD_KEY + packID);
	}
	#endregion

	#region Characters
	public int GetCharacterUpgradeLevel(string characterID)
	{
		return CustomPlayerPrefs.GetInt("Character_Upgrade_Level_" + characterID);
	}

	public void SetCharacterUpgradeLevel(string characterID, int level)
	{
		CustomPlayerPrefs.SetInt("Character_Upgrade_Level_" + characterID, level);
	}
	#endregion

	#region Private functions
	private void SaveGameTime()
	{
		int seconds = (int)gameSeconds;
		gameSeconds -= seconds;
		CustomPlayerPrefs.SetInt(TOTAL_GAME_SECONDS_KEY, CustomPlayerPrefs.GetInt(TOTAL_GAME_SECONDS_KEY) + seconds);
	}
	#endregion
}
