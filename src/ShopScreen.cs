/*
 * Builds the character shop from a CSV text asset and controls which shop cards appear in the
 * scroll view. Awake creates one card per parsed entry once, sizes them through the root layouter,
 * and parks them under hiddenItems. Show re-initialises each card from its entry by matching
 * index. OpenAnimationStart moves cards that pass their status check into the scroll content and
 * selects a character. Hide tears the cards down again. Buying a card plays a particle effect on
 * it, and choosing one routes to the next screen based on the last screen and the game mode.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
public class ShopScreen : GUIScreen
{
	/// <summary>
	/// Raised at the very start of Hide, before any card is deinitialized or reparented.
	/// </summary>
	public static Action OnShopHide;

	[SerializeField]
	private tk2dUIItem buttonBack;

	[SerializeField]
	private GUIShopCard templateCard;

	[SerializeField]
	private GUIDynamicCounter labelCoins;

	[SerializeField]
	private GUILayouter rootLayouter;

	[SerializeField]
	private ScrollView scrollView;

	[SerializeField]
	private GUILayoutCell scrollCellItems;

	[SerializeField]
	private Transform hiddenItems;

	[SerializeField]
	private Transform visibleItems;

	[SerializeField]
	private TextAsset shopItemsDescription;

	/// <summary>
	/// Both effect systems are created once in Initialize and stopped. A purchase moves the
	/// matching one under the bought card and plays it, and Show stops both again.
	/// </summary>
	private ParticleSystemHandler activePremiumSystem;

	private ParticleSystemHandler activeCommonSystem;

	/// <summary>
	/// Kept parallel to allItems: Show initialises allItems[j] with shopItems[j].
	/// </summary>
	private List<ShopCardInfo> shopItems = new List<ShopCardInfo>();

	private List<GUIShopCard> allItems = new List<GUIShopCard>();

	/// <summary>
	/// The cards currently under the scroll content, in allItems order, so a scroll index maps
	/// directly to a position in this list.
	/// </summary>
	private List<GUIShopCard> scrollItems = new List<GUIShopCard>();

	private bool isInitialize;

	private bool isCharacterUpgraded;

	/// <summary>
	/// One-shot override consumed and cleared by the next OpenAnimationStart.
	/// </summary>
	private string forcedCharacterSelect;

	private string upgradedCharacterId;

	private static Action<SoundObject> aud;

	private void Awake()
	{
		// These handlers are registered in Awake and removed only in OnDestroy, so coin changes,
		// roulette wins and popup closes are recorded even while the screen is disabled.
		StatisticsManager.OnCoinsChanged += StatisticsManager_OnCoinsChanged;
		RouletteManager.OnCharacterWin += RouletteManager_OnCharacterWin;
		GUIPopup.OnHide += GUIPopup_OnHide;
		Initialize();
	}

	private void OnEnable()
	{
		// The card events are static, so the handlers are attached only while this screen is
		// enabled and detached in OnDisable.
		buttonBack.OnClick += ButtonBack_OnClick;
		scrollView.OnContentIndexChange += ScrollView_OnContentIndexChange;
		GUIShopCard.OnCharacterBuy += GUIShopCard_OnCharacterBuy;
		GUIShopCard.OnCharacterChooseBefore += GUIShopCard_OnCharacterChooseBefore;
		GUIShopCard.OnCharacterChooseAfter += GUIShopCard_OnCharacterChooseAfter;
	}

	private void OnDisable()
	{
		buttonBack.OnClick -= ButtonBack_OnClick;
		scrollView.OnContentIndexChange -= ScrollView_OnContentIndexChange;
		GUIShopCard.OnCharacterBuy -= GUIShopCard_OnCharacterBuy;
		GUIShopCard.OnCharacterChooseBefore -= GUIShopCard_OnCharacterChooseBefore;
		GUIShopCard.OnCharacterChooseAfter -= GUIShopCard_OnCharacterChooseAfter;
	}

	private void OnDestroy()
	{
		StatisticsManager.OnCoinsChanged -= StatisticsManager_OnCoinsChanged;
		RouletteManager.OnCharacterWin -= RouletteManager_OnCharacterWin;
		GUIPopup.OnHide -= GUIPopup_OnHide;
	}

	public override void Show(Action<GUIControl> onFinished, bool immediately, float delay, bool callInvokes)
	{
		SingletonMonoBehaviour<AudioManager>.Instance.PlaySingleAudioWithKey("ChoseYouCharacter", null);
		if (activePremiumSystem != null)
		{
			activePremiumSystem.Stop();
		}
		if (activeCommonSystem != null)
		{
			activeCommonSystem.Stop();
		}
		labelCoins.SetValue(SingletonMonoBehaviour<StatisticsManager>.Instance.Coins, true);
		// Every card is first brought under visibleItems and re-initialised. OpenAnimationStart
		// later splits them between the scroll content and hiddenItems.
		for (int i = 0; i < allItems.Count; i++)
		{
			GUIShopCard card = allItems[i];
			if (card != null)
			{
				ReplaceItem(card, visibleItems);
			}
		}
		for (int j = 0; j < shopItems.Count; j++)
		{
			ShopCardInfo info = shopItems[j];
			allItems[j].Initialize(info);
		}
		// The upgrade popup is shown on a single Show, and then the flag and id are cleared.
		if (isCharacterUpgraded)
		{
			UpgradeCharacterPopup.ShowPopup(upgradedCharacterId, RewardType.Upgrade);
			upgradedCharacterId = null;
			isCharacterUpgraded = false;
		}
		base.Show(onFinished, immediately, delay, callInvokes);
	}

	public override void OpenAnimationStart()
	{
		// Priority for the focused character: the shop tutorial character, then the forced id,
		// then the current character. The forced id is cleared even when the tutorial overrides
		// it.
		string text = SingletonMonoBehaviour<CharacterManager>.Instance.CurrentCharacterID;
		if (forcedCharacterSelect != null)
		{
			text = forcedCharacterSelect;
			forcedCharacterSelect = null;
		}
		if (SingletonMonoBehaviour<ProposalManager>.Instance.IsShopTutorialEnable && SingletonMonoBehaviour<ProposalManager>.Instance.ShopTutorialCharacter != null)
		{
			StoreItemCharacter shopTutorialCharacter = SingletonMonoBehaviour<ProposalManager>.Instance.ShopTutorialCharacter;
			if (shopTutorialCharacter != null)
			{
				text = shopTutorialCharacter.CharacterID;
			}
		}
		ResortScrollView(text);
		if (!SingletonMonoBehaviour<AudioManager>.Instance.IsMenuThemePlaying)
		{
			SingletonMonoBehaviour<AudioManager>.Instance.PlayGameplayRadioTheme();
		}
		base.OpenAnimationStart();
	}

	public override void Hide(Action<GUIControl> onFinished, bool immediately, float delay, bool callInvokes)
	{
		if (OnShopHide != null)
		{
			OnShopHide();
		}
		GUIManager.ProposalCornerDisable();
		// After this, scrollItems is empty and the scroll view has no content until the next
		// OpenAnimationStart resorts it.
		for (int i = 0; i < allItems.Count; i++)
		{
			GUIShopCard card = allItems[i];
			if (card != null)
			{
				card.Deinitialize();
				ReplaceItem(card, hiddenItems);
			}
		}
		scrollItems.Clear();
		scrollView.ResetContainer();
		base.Hide(onFinished, immediately, delay, callInvokes);
	}

	private void Initialize()
	{
		if (!isInitialize)
		{
			// Entries are read as [0, i] = type and [1, i] = id, for i from 0 up to but excluding
			// GetUpperBound(1). Parsing happens only when GetUpperBound(0) exceeds 1. Entries with
			// an empty type are skipped, and a non-numeric type becomes 0. Example: type "3" with
			// id "vippacknew" yields (ShopCardType)3 with id "vippack".
			string[,] array = CSVReader.SplitCsvGrid(shopItemsDescription.text);
			if (array.GetUpperBound(0) > 1)
			{
				for (int i = 0; i < array.GetUpperBound(1); i++)
				{
					int result = 0;
					string sellID = string.Empty;
					ShopCardInfo shopCardInfo = new ShopCardInfo();
					string typeText = StringExtension.RemoveCharsControl(array[0, i]);
					string idText = StringExtension.RemoveCharsControl(array[1, i]);
					if (idText != null && idText.Equals("vippacknew"))
					{
						idText = "vippack";
					}
					if (!string.IsNullOrEmpty(typeText))
					{
						if (!int.TryParse(typeText, out result))
						{
							result = 0;
						}
						shopCardInfo.type = (ShopCardType)result;
						sellID = idText;
						shopCardInfo.id = sellID;
						shopItems.Add(shopCardInfo);
					}
				}
			}
			for (int j = 0; j < shopItems.Count; j++)
			{
				// Cards stay under visibleItems and are registered in the layout cell while
				// rootLayouter is reset and initialised. Only after that are they moved under
				// hiddenItems.
				GUIShopCard card = UnityEngine.Object.Instantiate(templateCard);
				if (card != null)
				{
					allItems.Add(card);
					scrollCellItems.LayoutHandlerObjects.Add(card.gameObject);
					ReplaceItem(card, visibleItems);
				}
			}
			rootLayouter.ResetLayouter();
			rootLayouter.Initialize();
			for (int k = 0; k < allItems.Count; k++)
			{
				GUIShopCard card = allItems[k];
				if (card != null)
				{
					ReplaceItem(card, hiddenItems);
				}
			}
			// The effects are created only when the screen has a cached transform. Otherwise both
			// stay null, and the purchase handler skips them.
			if (CachedTransform != null)
			{
				activePremiumSystem = SingletonMonoBehaviour<ParticleSystemManager>.Instance.CreateSystem("FX_Shop_buy_character_rare", isGuiEffect: false, Vector3.zero, Quaternion.identity, CachedTransform);
				if (activePremiumSystem != null)
				{
					activePremiumSystem.Stop();
				}
				activeCommonSystem = SingletonMonoBehaviour<ParticleSystemManager>.Instance.CreateSystem("FX_Shop_buy_character_common", isGuiEffect: false, Vector3.zero, Quaternion.identity, CachedTransform);
				if (activeCommonSystem != null)
				{
					activeCommonSystem.Stop();
				}
			}
			isInitialize = true;
		}
	}

	/// <summary>
	/// Activates only the card at index and deactivates the others. An index outside scrollItems
	/// leaves every card inactive. Pass setScrollView only when the scroll view itself must move;
	/// the scroll callback omits it because the view is already there.
	/// </summary>
	private void SelectItem(int index, bool setScrollView = false)
	{
		if (setScrollView)
		{
			scrollView.SelectIndex(index);
		}
		for (int i = 0; i < scrollItems.Count; i++)
		{
			scrollItems[i].SetActive(i == index);
		}
	}

	private void CheckItems()
	{
		for (int i = 0; i < scrollItems.Count; i++)
		{
			scrollItems[i].CheckStatus();
		}
	}

	/// <summary>
	/// Resets the local position, rotation and scale so the card sits at its new parent's origin.
	/// Nothing happens if the item or the parent is null.
	/// </summary>
	private void ReplaceItem(GUIShopCard item, Transform parent)
	{
		if (item != null && parent != null)
		{
			item.CachedTransform.parent = parent;
			item.CachedTransform.localPosition = Vector3.zero;
			item.CachedTransform.localScale = Vector3.one;
			item.CachedTransform.localEulerAngles = Vector3.zero;
		}
	}

	/// <summary>
	/// Order is kept from allItems. Example: with cards A, B and C where B fails CheckStatus,
	/// scrollItems becomes A, C, and selecting C's id gives index 1. An unknown or null id selects
	/// index 0.
	/// </summary>
	private void ResortScrollView(string selectCharacterID = null)
	{
		scrollItems.Clear();
		for (int i = 0; i < allItems.Count; i++)
		{
			GUIShopCard card = allItems[i];
			if (card.CheckStatus())
			{
				ReplaceItem(card, scrollView.contentContainer);
				scrollItems.Add(card);
			}
			else
			{
				ReplaceItem(card, hiddenItems);
			}
		}
		scrollView.ResetContainer();
		int selectedIndex = 0;
		if (selectCharacterID != null)
		{
			for (int j = 0; j < scrollItems.Count; j++)
			{
				string characterID = scrollItems[j].CharacterID;
				if (selectCharacterID == characterID)
				{
					selectedIndex = j;
					break;
				}
			}
		}
		SelectItem(selectedIndex, setScrollView: true);
	}

	/// <summary>
	/// The premium or common effect is chosen by the card's IsPremium flag. Afterwards the statuses
	/// of the scroll cards are refreshed without re-sorting.
	/// </summary>
	private void GUIShopCard_OnCharacterBuy(GUIShopCard sender)
	{
		if (sender)
		{
			if (sender.IsPremium)
			{
				SingletonMonoBehaviour<AudioManager>.Instance.PlaySingleAudioWithKey("GetCharacterRare");
				if (activePremiumSystem != null)
				{
					activePremiumSystem.transform.parent = sender.EffectsTransform;
					activePremiumSystem.transform.localPosition = Vector3.zero;
					activePremiumSystem.transform.localEulerAngles = Vector3.zero;
					activePremiumSystem.transform.localScale = Vector3.one;
					activePremiumSystem.Play();
				}
			}
			else
			{
				SingletonMonoBehaviour<AudioManager>.Instance.PlaySingleAudioWithKey("GetCharacterCommon");
				if (activeCommonSystem != null)
				{
					activeCommonSystem.transform.parent = sender.EffectsTransform;
					activeCommonSystem.transform.localPosition = Vector3.zero;
					activeCommonSystem.transform.localEulerAngles = Vector3.zero;
					activeCommonSystem.transform.localScale = Vector3.one;
					activeCommonSystem.Play();
				}
			}
			CheckItems();
		}
	}

	private void GUIShopCard_OnCharacterChooseBefore(GUIShopCard sender)
	{
		if (sender != null)
		{
			CheckItems();
		}
	}

	private void GUIShopCard_OnCharacterChooseAfter(GUIShopCard sender)
	{
		if (sender == null)
		{
			return;
		}
		// If the previous screen was not a result screen: coming from Game restarts the game, and
		// otherwise Wifi goes back, Challenge opens Packs and Online opens the versus screen. Any
		// other mode does nothing. From a result screen, the game starts if a level id is set, and
		// otherwise Packs opens.
		if (GUIManager.LastScreenType != ScreenType.Result && GUIManager.LastScreenType != ScreenType.ResultPayed)
		{
			if (GUIManager.LastScreenType == ScreenType.Game)
			{
				SingletonMonoBehaviour<GameManager>.Instance.StartGame(null);
				return;
			}
			switch (MainScreen.ChosenGameMode)
			{
			case MainScreen.GameMode.Wifi:
				GUIManager.ShowPreviousScreen();
				break;
			case MainScreen.GameMode.Challenge:
				GUIManager.ShowNextScreen(ScreenType.Packs);
				break;
			case MainScreen.GameMode.Online:
				GUIManager.ShowNextScreen(ScreenType.VersusScreen);
				break;
			}
		}
		else if (SingletonMonoBehaviour<LevelManager>.Instance.CurrentLevelID != null)
		{
			SingletonMonoBehaviour<GameManager>.Instance.StartGame(null);
		}
		else
		{
			GUIManager.ShowNextScreen(ScreenType.Packs);
		}
	}

	private void GUIPopup_OnHide(GUIPopup sender)
	{
		// These popups re-sort with no character id, so the first visible card becomes selected.
		// Closing the secret-unlock popup instead queues the cached secret character, or null, for
		// the next open.
		switch (sender.TypePopup)
		{
		case PopupType.BecomeVipPlayer:
		case PopupType.PremiumChest:
		case PopupType.NoAds:
		case PopupType.DoubleCoins:
			ResortScrollView();
			break;
		case PopupType.UnlockSecretCharacter:
			forcedCharacterSelect = ((!(SingletonMonoBehaviour<ShopManager>.Instance.CachedSecretCharacter != null)) ? null : SingletonMonoBehaviour<ShopManager>.Instance.CachedSecretCharacter.CharacterID);
			break;
		}
	}

	private void ButtonBack_OnClick()
	{
		SingletonMonoBehaviour<AudioManager>.Instance.PlaySingleAudioWithKey("ButtonPress2");
		// Uses the same result-screen check as the choose handler: from a result screen, Back
		// opens Packs instead of the previous screen.
		if (GUIManager.LastScreenType != ScreenType.Result && GUIManager.LastScreenType != ScreenType.ResultPayed)
		{
			GUIManager.ShowPreviousScreen();
		}
		else
		{
			GUIManager.ShowNextScreen(ScreenType.Packs);
		}
	}

	private void ScrollView_OnContentIndexChange(int index)
	{
		SelectItem(index);
		// The callback sets the scroll sound's volume to 1.5 once the sound object is supplied.
		SingletonMonoBehaviour<AudioManager>.Instance.PlayAudioWithKey("Scroll", delegate(SoundObject sound)
		{
			sound.Volume = 1.5f;
		});
	}

	private void StatisticsManager_OnCoinsChanged(int coins)
	{
		labelCoins.SetValue(coins, false);
	}

	private void RouletteManager_OnCharacterWin(string characterID)
	{
		// Stored so the next OpenAnimationStart focuses the character that was won.
		forcedCharacterSelect = characterID;
	}
}
