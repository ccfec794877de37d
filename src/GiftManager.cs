using System;
using UnityEngine;

public class GiftManager : SingletonMonoBehaviour<GiftManager>
{
	#region Constants
	private const string GIFT_LAST_DATE_KEY = "Gift_LastDate";
	private const string FREE_CHEST_LAST_DATE_KEY = "Free_Chest_LastDate";
	private const string GIFT_LAST_NUMBER_KEY = "Gift_LastNumber";
	private const string GIFT_SECOND_SEQUENCE_KEY = "Gift_SecondSequence";
	#endregion

	#region Variables
	[SerializeField]
	private float freeChestIntervalHours = 4f;
	[SerializeField]
	private int giftCoins = 100;
	#endregion

	#region Properties
	public bool IsGiftAvailable
	{
		get { return DateTime.Now.Date > CustomPlayerPrefs.GetDate(GIFT_LAST_DATE_KEY).Date; }
	}

	// Today's gift day, 1 to 3: the days of the first sequence give the shop's daily characters First, Second, Third.
	public int GiftNumber
	{
		get { return CustomPlayerPrefs.GetInt(GIFT_LAST_NUMBER_KEY) + 1; }
	}

	// The daily character today's gift gives; none in the second sequence or when it is owned: the gift gives coins then.
	public StoreItemCharacter GiftCharacter
	{
		get
		{
			if (CustomPlayerPrefs.GetBool(GIFT_SECOND_SEQUENCE_KEY))
			{
				return null;
			}
			return SingletonMonoBehaviour<ShopManager>.Instance.StoreItemsCharacters.Find(obj => obj.SpecialDailyType == (SpecialDailyType)GiftNumber && !obj.CanChoose);
		}
	}

	public int GiftCoins
	{
		get { return giftCoins; }
	}

	public TimeSpan FreeChestTimeNeed
	{
		get
		{
			TimeSpan left = CustomPlayerPrefs.GetDate(FREE_CHEST_LAST_DATE_KEY).AddHours(freeChestIntervalHours) - DateTime.Now;
			return left > TimeSpan.Zero ? left : TimeSpan.Zero;
		}
	}

	public bool IsFreeChestAvailable
	{
		get { return FreeChestTimeNeed <= TimeSpan.Zero; }
	}

	public bool IsFirstTutorialChestAvalailaible
	{
		get { return !SingletonMonoBehaviour<StatisticsManager>.Instance.TutorialPassPhase1; }
	}

	public bool IsSecondTutorialChestAvalaible
	{
		get { return SingletonMonoBehaviour<StatisticsManager>.Instance.TutorialPassPhase1 && !SingletonMonoBehaviour<StatisticsManager>.Instance.TutorialPassPhase2; }
	}

	public bool IsThirdTutorialChestAvalaible
	{
		get { return SingletonMonoBehaviour<StatisticsManager>.Instance.TutorialPassPhase2 && !SingletonMonoBehaviour<StatisticsManager>.Instance.TutorialPassPhase3; }
	}
	#endregion

	#region Public functions
	// Takes today's gift once: its character or coins, then the next day of the sequence; after the third day the second sequence.
	public void OpenGift()
	{
		if (!IsGiftAvailable)
		{
			return;
		}
		StoreItemCharacter character = GiftCharacter;
		if (character != null)
		{
			character.OpenShopItem();
		}
		else
		{
			SingletonMonoBehaviour<StatisticsManager>.Instance.Coins += giftCoins;
		}
		int number = GiftNumber;
		if (number >= (int)SpecialDailyType.Third)
		{
			number = 0;
			CustomPlayerPrefs.SetBool(GIFT_SECOND_SEQUENCE_KEY, true);
		}
		CustomPlayerPrefs.SetInt(GIFT_LAST_NUMBER_KEY, number);
		CustomPlayerPrefs.SetDate(GIFT_LAST_DATE_KEY, DateTime.Now);
	}
	#endregion

	#region Unity lifecycle
	protected override void Awake()
	{
		base.Awake();
		GUIPopup.OnHide += GUIPopup_OnHide;
	}

	protected override void OnDestroy()
	{
		GUIPopup.OnHide -= GUIPopup_OnHide;
		base.OnDestroy();
	}
	#endregion

	#region Events handlers
	private void GUIPopup_OnHide(GUIPopup popup)
	{
		if (popup.TypePopup == PopupType.Roulette && SingletonMonoBehaviour<RouletteManager>.Instance.ChestType == RouletteChestType.Free)
		{
			CustomPlayerPrefs.SetDate(FREE_CHEST_LAST_DATE_KEY, DateTime.Now);
		}
	}
	#endregion
}
