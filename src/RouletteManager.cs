using System;
using System.Collections.Generic;
using UnityEngine;

public class RouletteManager : SingletonMonoBehaviour<RouletteManager>
{
	#region Constants
	public const int SLOTS_COUNT = 17;
	private const string CHESTS_OPENED_KEY = "Roulette_Chests_Opened";
	#endregion

	#region Events
	public static Action<string> OnCharacterWin;
	public static Action<string> OnCharacterUpgraded;
	#endregion

	#region Inspector
	[SerializeField]
	private int[] coinsRewards = { 25, 50, 100, 250 };
	[SerializeField]
	private int[] coinsWeights = { 40, 30, 20, 10 };
	[SerializeField]
	private int chestsForCharacter = 3;
	#endregion

	#region Variables
	private RouletteChestType chestType;
	private RouletteReward[] currentRewards;
	private bool isRewardOpened;
	private List<KeyValuePair<string, RouletteRewardType>> characterRewards;
	#endregion

	#region Properties
	public RouletteChestType ChestType
	{
		get { return chestType; }
	}

	// The last slot holds the reward won.
	public RouletteReward[] CurrentRewards
	{
		get { return currentRewards; }
	}

	public bool IsCharacterUpgraded { get; set; }

	public string UpgradedCharacterId { get; private set; }

	public bool IsAvalaiblePremiumCharacters
	{
		get { return CharacterRewards.ContainsValue(RouletteRewardType.PremiumCharacter); }
	}

	public bool IsAvailableUpdateCharacters
	{
		get { return CharacterRewards.ContainsValue(RouletteRewardType.UpgradeCharacter); }
	}

	// Video and tutorial chests win a character or an upgrade every chestsForCharacter chests.
	public int ChestsForCharacter
	{
		get { return chestsForCharacter; }
	}

	public int ChestsOpenedForCharacter
	{
		get { return CustomPlayerPrefs.GetInt(CHESTS_OPENED_KEY) % Mathf.Max(1, chestsForCharacter); }
	}

	private Dictionary<string, RouletteRewardType> CharacterRewards
	{
		get
		{
			StoreItemPremiumChest premiumChest = SingletonMonoBehaviour<ShopManager>.Instance.PremiumChest;
			premiumChest.GetRewardsCount();
			return premiumChest.AvailableRewards;
		}
	}
	#endregion

	#region Methods
	public void OpenChest(RouletteChestType type)
	{
		chestType = type;
		isRewardOpened = false;
		characterRewards = new List<KeyValuePair<string, RouletteRewardType>>(CharacterRewards);
		currentRewards = new RouletteReward[SLOTS_COUNT];
		for (int i = 0; i < SLOTS_COUNT - 1; i++)
		{
			currentRewards[i] = i % 4 == 3 ? RandomCharacterReward() ?? RandomCoinsReward() : RandomCoinsReward();
		}
		currentRewards[SLOTS_COUNT - 1] = WinReward(type) ?? RandomCoinsReward();
		GUIManager.ShowPopup(PopupType.Roulette);
	}

	public void OpenReward(Action<RouletteRewardType> callback)
	{
		if (currentRewards == null || isRewardOpened)
		{
			return;
		}
		isRewardOpened = true;
		RouletteReward reward = currentRewards[SLOTS_COUNT - 1];
		StoreItemCharacter character = SingletonMonoBehaviour<ShopManager>.Instance.StoreItemsCharacters.Find((obj) => obj.CharacterID == reward.characterID);
		switch (reward.rewardType)
		{
			case RouletteRewardType.PremiumCharacter:
				character.OpenShopItem();
				if (OnCharacterWin != null)
				{
					OnCharacterWin(reward.characterID);
				}
				break;
			case RouletteRewardType.UpgradeCharacter:
				character.UpgradeCharacter();
				IsCharacterUpgraded = true;
				UpgradedCharacterId = reward.characterID;
				if (OnCharacterUpgraded != null)
				{
					OnCharacterUpgraded(reward.characterID);
				}
				break;
			default:
				SingletonMonoBehaviour<StatisticsManager>.Instance.Coins += reward.coins;
				break;
		}
		if (callback != null)
		{
			callback(reward.rewardType);
		}
	}

	private RouletteReward WinReward(RouletteChestType type)
	{
		switch (type)
		{
			case RouletteChestType.Premium:
				return RandomCharacterReward();
			case RouletteChestType.Tutorial:
				StoreItemCharacter tutorialCharacter = SingletonMonoBehaviour<ShopManager>.Instance.StoreItemsCharacters.Find((obj) => obj.IsSpecialTutorial && !obj.CanChoose);
				if (tutorialCharacter != null)
				{
					return new RouletteReward(RouletteRewardType.PremiumCharacter, 0, tutorialCharacter.CharacterID);
				}
				return CharacterChestReward();
			case RouletteChestType.Video:
				return CharacterChestReward();
			default:
				return null;
		}
	}

	private RouletteReward CharacterChestReward()
	{
		int opened = CustomPlayerPrefs.GetInt(CHESTS_OPENED_KEY) + 1;
		CustomPlayerPrefs.SetInt(CHESTS_OPENED_KEY, opened, true);
		return opened % Mathf.Max(1, chestsForCharacter) == 0 ? RandomCharacterReward() : null;
	}

	private RouletteReward RandomCharacterReward()
	{
		if (characterRewards.Count == 0)
		{
			return null;
		}
		KeyValuePair<string, RouletteRewardType> reward = characterRewards[UnityEngine.Random.Range(0, characterRewards.Count)];
		return new RouletteReward(reward.Value, 0, reward.Key);
	}

	private RouletteReward RandomCoinsReward()
	{
		int total = 0;
		for (int i = 0; i < coinsWeights.Length; i++)
		{
			total += coinsWeights[i];
		}
		int random = UnityEngine.Random.Range(0, total);
		int index = 0;
		while (index < coinsWeights.Length - 1 && random >= coinsWeights[index])
		{
			random -= coinsWeights[index];
			index++;
		}
		int coins = coinsRewards[index] * (SingletonMonoBehaviour<StatisticsManager>.Instance.IsDoubleCoins ? 2 : 1);
		return new RouletteReward(RouletteRewardType.Coins1 + index, coins, null);
	}
	#endregion
}
