using UnityEngine;

public class StoreItemCharacter : StoreItem
{
	#region Inspector
	[SerializeField, Enum(typeof(CharacterID))]
	private string characterID;
	[SerializeField]
	private bool defaultCharacter;
	[SerializeField]
	private bool isPremium;
	[SerializeField]
	private bool isSecretCharacter;
	[SerializeField]
	private int countLevelsToUnlockSecret = 10;
	[SerializeField]
	private bool isSpecialStarterPack;
	[SerializeField]
	private bool isSpecialTutorial;
	[SerializeField]
	private bool isSpecialChallenge;
	[SerializeField]
	private bool isSpecialVideo;
	[SerializeField]
	private bool isFreeCharacter;
	[SerializeField]
	private bool isNewCharacter;
	[SerializeField]
	private bool canWinInPremiumRoulette = true;
	[SerializeField]
	private int maxCharacterUpgradeLevel = 2;
	[SerializeField]
	private SpecialDailyType specialDailyType;
	[SerializeField]
	private LeagueCharacterEnum specialLeagueType;
	[SerializeField]
	private InviteManager.InviteType specialInviteType;
	[SerializeField]
	private SubscribeType subscribeType;
	[SerializeField]
	private SubscriptionType subscribeOrInviteType;
	[SerializeField]
	private bool isSpecialInvite;
	[SerializeField]
	private bool isSpecialSubscribe;
	#endregion

	#region Properties
	public string CharacterID
	{
		get { return characterID; }
	}

	public bool DefaultCharacter
	{
		get { return defaultCharacter; }
	}

	public bool CanChoose
	{
		get { return defaultCharacter || Bought || (isSecretCharacter && SingletonMonoBehaviour<StatisticsManager>.Instance.IsSecretCharacterAvailable); }
	}

	// Sold in the shop: not owned and not one of the characters got another way.
	public bool CanBuy
	{
		get
		{
			return !CanChoose && !isSecretCharacter && !isSpecialStarterPack && !isSpecialTutorial && !isSpecialChallenge && !isSpecialVideo
				&& specialDailyType == SpecialDailyType.NoSpecial && specialLeagueType == LeagueCharacterEnum.None
				&& SpecialInviteType == InviteManager.InviteType.None && SubscribeType == SubscribeType.None;
		}
	}

	public bool IsPremium { get { return isPremium; } }
	public bool IsSecretCharacter { get { return isSecretCharacter; } }
	public int CountLevelsToUnlockSecret { get { return countLevelsToUnlockSecret; } }
	public bool IsSpecialStarterPack { get { return isSpecialStarterPack; } }
	public bool IsSpecialTutorial { get { return isSpecialTutorial; } }
	public bool IsSpecialChallenge { get { return isSpecialChallenge; } }
	public bool IsSpecialVideo { get { return isSpecialVideo; } }
	public bool IsFreeCharacter { get { return isFreeCharacter; } }
	public bool IsNewCharacter { get { return isNewCharacter; } }
	public bool CanWinInPremiumRoulette { get { return canWinInPremiumRoulette; } }
	public int MaxCharacterUpgradeLevel { get { return maxCharacterUpgradeLevel; } }
	public SpecialDailyType SpecialDailyType { get { return specialDailyType; } }
	public LeagueCharacterEnum SpecialLeagueType { get { return specialLeagueType; } }
	public SubscriptionType SubscribeOrInviteType { get { return subscribeOrInviteType; } }

	public bool IsSpecialInvite
	{
		get { return isSpecialInvite; }
		set { isSpecialInvite = value; }
	}

	public bool IsSpecialSubscribe
	{
		get { return isSpecialSubscribe; }
		set { isSpecialSubscribe = value; }
	}

	// A subscribe-or-invite character is got by inviting or by subscribing, whichever of the two it is switched to.
	public InviteManager.InviteType SpecialInviteType
	{
		get { return isSpecialInvite && subscribeOrInviteType != SubscriptionType.NoSubscribe ? (InviteManager.InviteType)subscribeOrInviteType : specialInviteType; }
		set { specialInviteType = value; }
	}

	public SubscribeType SubscribeType
	{
		get { return isSpecialSubscribe && subscribeOrInviteType != SubscriptionType.NoSubscribe ? (SubscribeType)subscribeOrInviteType : subscribeType; }
		set { subscribeType = value; }
	}
	#endregion

	#region Methods
	public void UpgradeCharacter()
	{
		int level = SingletonMonoBehaviour<StatisticsManager>.Instance.GetCharacterUpgradeLevel(characterID);
		if (level < maxCharacterUpgradeLevel)
		{
			SingletonMonoBehaviour<StatisticsManager>.Instance.SetCharacterUpgradeLevel(characterID, level + 1);
		}
	}
	#endregion
}
