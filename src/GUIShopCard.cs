/*
 * Runs one card in the shop grid. Initialize reads the card type, looks up the matching character
 * or offer item from ShopManager, and shows one sub-layout. CheckStatus (through
 * CheckCharacterStatus for characters) then picks which buttons show and may deactivate the whole
 * card. The character's GUI object is instantiated lazily in Update once the card's back sprite is
 * visible. Flip and bounce effects play as Spine animations on track 0: input is disabled when one
 * starts, the Complete handler enables it again, and an end-of-bounce event runs the stored
 * callback that raises the static choose and buy events. Deinitialize undoes the price-change
 * subscription that Initialize or SetCharacter adds, so a reused card must pass through it before
 * its next Initialize.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Spine;
using Spine.Unity;
using UnityEngine;
using UnityEngine.Analytics;
using Animation = Spine.Animation;
using AnimationState = Spine.AnimationState;
using Event = Spine.Event;

public class GUIShopCard : MonoBehaviour, ILayoutCellHandler
{
	private const string MIM_ID = "mim";

	/// <summary>
	/// Sprite names set on labelNewCharacter in SetCharacter; ICON_FREE takes precedence when an
	/// item is both free and new.
	/// </summary>
	private const string ICON_NEW = "icon_new";

	private const string ICON_FREE = "icon_free";

	/// <summary>
	/// Raised right after a choose click has updated CharacterManager and network state, before the
	/// bounce animation starts.
	/// </summary>
	public static Action<GUIShopCard> OnCharacterChooseBefore;

	/// <summary>
	/// Raised from the end-of-bounce event that follows a choose click, so listeners run once the
	/// card animation reaches that event.
	/// </summary>
	public static Action<GUIShopCard> OnCharacterChooseAfter;

	/// <summary>
	/// Raised after the bounce that follows a successful coin or real-money purchase, or a
	/// completed subscribe or invite popup for this card's character.
	/// </summary>
	public static Action<GUIShopCard> OnCharacterBuy;

	[SerializeField]
	private GUILayouter internalRootLayouter;

	[SerializeField]
	private tk2dUIItem buttonBuyOnlyReal;

	[SerializeField]
	private tk2dUIItem buttonBuyReal;

	[SerializeField]
	private tk2dUIItem buttonBuyCoins;

	[SerializeField]
	private tk2dUIItem buttonChoose;

	[SerializeField]
	private tk2dUIItem buttonCurrent;

	[SerializeField]
	private tk2dUIItem buttonSpecialDaily;

	[SerializeField]
	private tk2dUIItem buttonSpecialVideo;

	[SerializeField]
	private tk2dUIItem buttonOffer;

	[SerializeField]
	private tk2dUIItem buttonDisableOffer;

	[SerializeField]
	private tk2dUIItem buttonRate;

	[SerializeField]
	private tk2dUIItem buttonFree;

	[SerializeField]
	private GUILayouter characterLayouter;

	[SerializeField]
	private GUILayouter offerLayouter;

	[SerializeField]
	private GUILayouter rateLayouter;

	[SerializeField]
	private GUILayouter bannerBlockLayouter;

	[SerializeField]
	private GUILayouter secretCharacterLayouter;

	[SerializeField]
	private Transform secretCharacterEffectTransform;

	[SerializeField]
	private tk2dTextMesh secretCharacterLevelsPassedCountLabel;

	[SerializeField]
	private tk2dSprite vipIcon;

	/// <summary>
	/// Every header in this array gets the same text: the character name, or the offer header
	/// chosen by offer type.
	/// </summary>
	[SerializeField]
	private tk2dTextMesh[] headers;

	/// <summary>
	/// Every label here receives the same real-money price string, both in CheckCharacterStatus and
	/// whenever the store item reports a price change.
	/// </summary>
	[SerializeField]
	private GUILabelPrice[] labelPriceReal;

	[SerializeField]
	private tk2dTextMesh labelPriceCoins;

	[SerializeField]
	private tk2dTextMesh labelDescriptionOffer;

	[SerializeField]
	private tk2dTextMesh labelButtonOffer;

	[SerializeField]
	private tk2dTextMesh labelButtonSpecialDaily;

	[SerializeField]
	private tk2dTextMesh blockBannerCoinsLabel;

	[SerializeField]
	private tk2dSprite iconOffer;

	[SerializeField]
	private tk2dProgressBar videoWatchedBar;

	[SerializeField]
	private tk2dTextMesh videoWatchedLabel;

	/// <summary>
	/// Sprite names applied to iconOffer in Initialize according to the offer type; the NoAds offer
	/// hides iconOffer and shows the banner block instead.
	/// </summary>
	[SerializeField]
	[SpriteName("iconOffer")]
	private string iconOfferNameX2;

	[SerializeField]
	[SpriteName("iconOffer")]
	private string iconOfferNameVIP;

	[SpriteName("iconOffer")]
	[SerializeField]
	private string iconOfferNamePremiumChest;

	/// <summary>
	/// Parent transform for the instantiated GUI character; the character is placed at its origin
	/// at 1.15 scale.
	/// </summary>
	[SerializeField]
	private Transform animationTransfrom;

	[SerializeField]
	private Transform effectsTransform;

	[SerializeField]
	private tk2dSprite labelNewCharacter;

	[SerializeField]
	private GUIControl labelNewControl;

	[SerializeField]
	private SkeletonAnimation animationCard;

	/// <summary>
	/// Animation names are resolved against animationCard's skeleton data through the Cached*
	/// properties on first use.
	/// </summary>
	[SerializeField]
	[SpineAnimation("", "animationCard")]
	private string nameAnimtionToBack;

	[SerializeField]
	[SpineAnimation("", "animationCard")]
	private string nameAnimtionToFront;

	[SpineAnimation("", "animationCard")]
	[SerializeField]
	private string nameAnimtionToBounce;

	/// <summary>
	/// The edge event fires partway through a flip and switches characterLayouter on or off; the
	/// end-bounce event triggers callbackAfterBounce.
	/// </summary>
	[SpineEvent("", "animationCard")]
	[SerializeField]
	private string nameEventEdge;

	[SpineEvent("", "animationCard")]
	[SerializeField]
	private string nameEventEndBounce;

	/// <summary>
	/// All glows play while the card is active and stop when it becomes inactive or is
	/// deinitialized.
	/// </summary>
	[SerializeField]
	private GUIButtonGlow[] buttonGlows;

	[SerializeField]
	private tk2dUIItem additionalButtonOffer;

	[SerializeField]
	private tk2dUIItem additionalButtonRate;

	[SerializeField]
	private GUIHand handTry;

	[SerializeField]
	private GUIHand handChoose;

	[SerializeField]
	private GUIUpgradeRate guiUpradeRate;

	/// <summary>
	/// Update watches this renderer's visibility to defer instantiating the character until the
	/// card is on screen.
	/// </summary>
	[SerializeField]
	private Renderer backSpriteRenderer;

	/// <summary>
	/// Upgrade effect component taken from the instantiated character; its effect is created on
	/// activation and cleared on deactivation.
	/// </summary>
	private GUICharacterUpgradeFX guiUpgrade;

	private StoreItemCharacter currentStoreCharacter;

	private StoreItemOffer currentStoreOffer;

	private GUICharacter currentGUICharacter;

	private ShopCardType currentType;

	private ParticleSystemHandler secretCharacterIdleEffect;

	private Transform cachedTransform;

	/// <summary>
	/// True while the card shows its back side; SwapToFront and SwapToBack use it as a guard so
	/// each flip plays only once.
	/// </summary>
	private bool isShowInformation;

	private bool isActiveCard;

	/// <summary>
	/// Set by the roulette win event and consumed, then cleared, by SetCharacter to arm the choose
	/// hand for a won tutorial character.
	/// </summary>
	private string winRouletteCharacterID;

	/// <summary>
	/// One-shot flag: CheckCharacterStatus plays the choose hand once and clears it.
	/// </summary>
	private bool needHandChoose;

	private Animation cachedAnimationToBack;

	private Animation cachedAnimationToFront;

	private Animation cachedAnimationToBounce;

	private EventData cachedEventEdge;

	private EventData cachedEventEndBounce;

	/// <summary>
	/// Stored by BounceCard and run once when the end-bounce event arrives; a later BounceCard
	/// before that event replaces it.
	/// </summary>
	private Action callbackAfterBounce;

	/// <summary>
	/// Set only by a choose click and reset on every enable, so the "current" button shows only
	/// after a choose made during this enable period.
	/// </summary>
	private bool isSelected;

	/// <summary>
	/// Reset by Initialize and set by Update on the first frame the back sprite is visible, so each
	/// initialization creates at most one character there.
	/// </summary>
	private bool isCharatcerCreated;

	public Transform CachedTransform
	{
		get
		{
			if (cachedTransform == null)
			{
				cachedTransform = base.transform;
			}
			return cachedTransform;
		}
	}

	public Transform EffectsTransform
	{
		get
		{
			return effectsTransform;
		}
	}

	public bool IsPremium
	{
		get
		{
			return (currentStoreCharacter == null) ? false : currentStoreCharacter.IsPremium;
		}
	}

	public string CharacterID
	{
		get
		{
			return (currentStoreCharacter == null) ? string.Empty : currentStoreCharacter.CharacterID;
		}
	}

	/// <summary>
	/// Each cached Spine lookup runs only while its field is null, so a name that is not found is
	/// searched again on every access.
	/// </summary>
	private Animation CachedAnimationToBack
	{
		get
		{
			if (cachedAnimationToBack == null)
			{
				cachedAnimationToBack = animationCard.Skeleton.Data.FindAnimation(nameAnimtionToBack);
			}
			return cachedAnimationToBack;
		}
	}

	private Animation CachedAnimationToFront
	{
		get
		{
			if (cachedAnimationToFront == null)
			{
				cachedAnimationToFront = animationCard.Skeleton.Data.FindAnimation(nameAnimtionToFront);
			}
			return cachedAnimationToFront;
		}
	}

	private Animation CachedAnimationToBounce
	{
		get
		{
			if (cachedAnimationToBounce == null)
			{
				cachedAnimationToBounce = animationCard.Skeleton.Data.FindAnimation(nameAnimtionToBounce);
			}
			return cachedAnimationToBounce;
		}
	}

	private EventData CachedEventEdge
	{
		get
		{
			if (cachedEventEdge == null)
			{
				cachedEventEdge = animationCard.Skeleton.Data.FindEvent(nameEventEdge);
			}
			return cachedEventEdge;
		}
	}

	private EventData CachedEventEndBounce
	{
		get
		{
			if (cachedEventEndBounce == null)
			{
				cachedEventEndBounce = animationCard.Skeleton.Data.FindEvent(nameEventEndBounce);
			}
			return cachedEventEndBounce;
		}
	}

	public void RepositionForCell(LayoutCellInfo info)
	{
		internalRootLayouter.RepositionForCell(info);
	}

	/// <summary>
	/// Global static events are joined here and left in OnDestroy, not OnEnable/OnDisable, so a
	/// disabled card still records roulette wins and popup results.
	/// </summary>
	private void Awake()
	{
		RouletteManager.OnCharacterWin = (Action<string>)Delegate.Combine(RouletteManager.OnCharacterWin, new Action<string>(RouletteManager_OnCharacterWin));
		InviteCharacterPopup.OnAllfriendsInvited = (Action<GUICharacter>)Delegate.Combine(InviteCharacterPopup.OnAllfriendsInvited, new Action<GUICharacter>(InviteCharacterPopup_OnAllfriendsInvited));
		SubscribeCharacterPopup.OnSubscribe = (Action<GUICharacter>)Delegate.Combine(SubscribeCharacterPopup.OnSubscribe, new Action<GUICharacter>(SubscribeCharacterPopup_OnSubscribe));
	}

	/// <summary>
	/// Removing in OnDisable with a fresh delegate works because delegate equality compares target
	/// and method, so each handler added here is detached exactly once.
	/// </summary>
	private void OnEnable()
	{
		buttonBuyCoins.OnClick = (Action)Delegate.Combine(buttonBuyCoins.OnClick, new Action(ButtonBuyCoins_OnClick));
		buttonBuyReal.OnClick = (Action)Delegate.Combine(buttonBuyReal.OnClick, new Action(ButtonBuyReal_OnClick));
		buttonBuyOnlyReal.OnClick = (Action)Delegate.Combine(buttonBuyOnlyReal.OnClick, new Action(ButtonBuyReal_OnClick));
		buttonChoose.OnClick = (Action)Delegate.Combine(buttonChoose.OnClick, new Action(ButtonChoose_OnClick));
		buttonOffer.OnClick = (Action)Delegate.Combine(buttonOffer.OnClick, new Action(ButtonOffer_OnClick));
		buttonRate.OnClick = (Action)Delegate.Combine(buttonRate.OnClick, new Action(ButtonRate_OnClick));
		buttonFree.OnClick = (Action)Delegate.Combine(buttonFree.OnClick, new Action(ButtonFree_OnClick));
		animationCard.State.Event += AnimationCard_State_Event;
		animationCard.State.Complete += AnimationCard_State_Complete;
		additionalButtonOffer.OnClick = (Action)Delegate.Combine(additionalButtonOffer.OnClick, new Action(AdditionalButtonOffer_OnClick));
		additionalButtonRate.OnClick = (Action)Delegate.Combine(additionalButtonRate.OnClick, new Action(AdditionalButtonRate_OnClick));
		GUIPopup.OnHide = (Action<GUIPopup>)Delegate.Combine(GUIPopup.OnHide, new Action<GUIPopup>(GUIPopup_OnHide));
		// Clearing isSelected means a re-enabled card shows the choose button, not the current
		// button, until chosen again.
		isSelected = false;
	}

	private void OnDisable()
	{
		buttonBuyCoins.OnClick = (Action)Delegate.Remove(buttonBuyCoins.OnClick, new Action(ButtonBuyCoins_OnClick));
		buttonBuyReal.OnClick = (Action)Delegate.Remove(buttonBuyReal.OnClick, new Action(ButtonBuyReal_OnClick));
		buttonBuyOnlyReal.OnClick = (Action)Delegate.Remove(buttonBuyOnlyReal.OnClick, new Action(ButtonBuyReal_OnClick));
		buttonChoose.OnClick = (Action)Delegate.Remove(buttonChoose.OnClick, new Action(ButtonChoose_OnClick));
		buttonOffer.OnClick = (Action)Delegate.Remove(buttonOffer.OnClick, new Action(ButtonOffer_OnClick));
		buttonRate.OnClick = (Action)Delegate.Remove(buttonRate.OnClick, new Action(ButtonRate_OnClick));
		buttonFree.OnClick = (Action)Delegate.Remove(buttonFree.OnClick, new Action(ButtonFree_OnClick));
		animationCard.State.Event -= AnimationCard_State_Event;
		animationCard.State.Complete -= AnimationCard_State_Complete;
		additionalButtonOffer.OnClick = (Action)Delegate.Remove(additionalButtonOffer.OnClick, new Action(AdditionalButtonOffer_OnClick));
		additionalButtonRate.OnClick = (Action)Delegate.Remove(additionalButtonRate.OnClick, new Action(AdditionalButtonRate_OnClick));
		GUIPopup.OnHide = (Action<GUIPopup>)Delegate.Remove(GUIPopup.OnHide, new Action<GUIPopup>(GUIPopup_OnHide));
	}

	private void OnDestroy()
	{
		RouletteManager.OnCharacterWin = (Action<string>)Delegate.Remove(RouletteManager.OnCharacterWin, new Action<string>(RouletteManager_OnCharacterWin));
		InviteCharacterPopup.OnAllfriendsInvited = (Action<GUICharacter>)Delegate.Remove(InviteCharacterPopup.OnAllfriendsInvited, new Action<GUICharacter>(InviteCharacterPopup_OnAllfriendsInvited));
		SubscribeCharacterPopup.OnSubscribe = (Action<GUICharacter>)Delegate.Remove(SubscribeCharacterPopup.OnSubscribe, new Action<GUICharacter>(SubscribeCharacterPopup_OnSubscribe));
		ClearEffects();
	}

	private void Update()
	{
		// Character creation waits for the first frame any camera renders the back sprite, which
		// keeps off-screen cards in a long grid from instantiating characters.
		if (!isCharatcerCreated && backSpriteRenderer.isVisible)
		{
			isCharatcerCreated = true;
			if (currentStoreCharacter != null)
			{
				GUICharacter characterPrefab = GUIManager.GUICharacters.Find((GUICharacter obj) => obj.CharacterID == currentStoreCharacter.CharacterID);
				if (characterPrefab != null)
				{
					currentGUICharacter = UnityEngine.Object.Instantiate(characterPrefab);
					currentGUICharacter.CachedTransform.parent = animationTransfrom;
					currentGUICharacter.CachedTransform.localPosition = Vector3.zero;
					// Stop leaves the character still; idle starts only from SetActive(true) or
					// the Complete handler on an active card.
					currentGUICharacter.CachedTransform.localScale = Vector3.one * 1.15f;
					currentGUICharacter.CachedTransform.localEulerAngles = Vector3.zero;
					currentGUICharacter.Stop();
					guiUpgrade = currentGUICharacter.GUICharacterUpgradeFX;
					// The upgrade effect starts here only for the active card; inactive cards get
					// it later from SetActive(true).
					if (guiUpgrade != null && isActiveCard)
					{
						guiUpgrade.CreateEffect("GUI_FX_Under", currentGUICharacter.SortingOrder);
						guiUpgrade.SetCustomSpace(base.transform);
						guiUpgrade.StartEffect();
					}
				}
			}
		}
	}

	public void Initialize(ShopCardInfo card)
	{
		// Each branch below first hides every sub-layout and stops both hands, then turns on only
		// the one this card type uses.
		isCharatcerCreated = false;
		internalRootLayouter.gameObject.SetActive(true);
		characterLayouter.gameObject.SetActive(false);
		offerLayouter.gameObject.SetActive(false);
		bannerBlockLayouter.gameObject.SetActive(false);
		secretCharacterLayouter.gameObject.SetActive(false);
		rateLayouter.gameObject.SetActive(false);
		handTry.Stop();
		handChoose.Stop();
		currentType = card.type;
		switch (currentType)
		{
		case ShopCardType.None:
			internalRootLayouter.gameObject.SetActive(false);
			break;
		case ShopCardType.Character:
		{
			characterLayouter.gameObject.SetActive(true);
			// A character id that ShopManager does not know hides the whole card instead of
			// showing an empty character layout.
			StoreItemCharacter characterItem = SingletonMonoBehaviour<ShopManager>.Instance.StoreItemsCharacters.Find((StoreItemCharacter obj) => obj.CharacterID == card.id);
			if (characterItem != null)
			{
				SetCharacter(characterItem);
			}
			else
			{
				internalRootLayouter.gameObject.SetActive(false);
			}
			break;
		}
		case ShopCardType.Rate:
			rateLayouter.gameObject.SetActive(true);
			break;
		case ShopCardType.Offer:
		{
			offerLayouter.gameObject.SetActive(true);
			StoreItemOffer offerItem = SingletonMonoBehaviour<ShopManager>.Instance.StoreItemsOffers.Find((StoreItemOffer obj) => obj.ShopItemID == card.id);
			if (offerItem != null)
			{
				switch (offerItem.TypeOffer)
				{
				case OfferType.PremiumChest_x1:
				case OfferType.PremiumChest_x5:
				case OfferType.PremiumChest_x10:
					labelDescriptionOffer.text = LocalisationManager.LocalizedStringOrSource("ui.shop.card.premium.chest.description");
					labelButtonOffer.text = LocalisationManager.LocalizedStringOrSource("ui.shop.card.premium.chest.message");
					tk2dTextMesh[] chestHeaders = headers;
					foreach (tk2dTextMesh header in chestHeaders)
					{
						header.text = LocalisationManager.LocalizedStringOrSource("ui.shop.card.premium.chest.header");
					}
					iconOffer.gameObject.SetActive(true);
					iconOffer.SetSprite(iconOfferNamePremiumChest);
					bannerBlockLayouter.gameObject.SetActive(false);
					break;
				case OfferType.X2:
				{
					labelDescriptionOffer.text = LocalisationManager.LocalizedStringOrSource("ui.shop.offer.double.description");
					labelButtonOffer.text = LocalisationManager.LocalizedStringOrSource("ui.shop.offer.double.button");
					tk2dTextMesh[] doubleHeaders = headers;
					foreach (tk2dTextMesh header in doubleHeaders)
					{
						header.text = LocalisationManager.LocalizedStringOrSource("ui.shop.offer.double.header");
					}
					iconOffer.gameObject.SetActive(true);
					iconOffer.SetSprite(iconOfferNameX2);
					bannerBlockLayouter.gameObject.SetActive(false);
					break;
				}
				case OfferType.VIP:
				{
					labelDescriptionOffer.text = LocalisationManager.LocalizedStringOrSource("ui.shop.offer.vip.description");
					labelButtonOffer.text = LocalisationManager.LocalizedStringOrSource("ui.shop.offer.vip.button");
					tk2dTextMesh[] vipHeaders = headers;
					foreach (tk2dTextMesh header in vipHeaders)
					{
						header.text = LocalisationManager.LocalizedStringOrSource("ui.shop.offer.vip.header");
					}
					iconOffer.gameObject.SetActive(true);
					iconOffer.SetSprite(iconOfferNameVIP);
					bannerBlockLayouter.gameObject.SetActive(false);
					break;
				}
				case OfferType.NoAds:
				{
					labelDescriptionOffer.text = LocalisationManager.LocalizedStringOrSource("ui.shop.card.banner.block.message");
					labelButtonOffer.text = LocalisationManager.LocalizedStringOrSource("ui.shop.card.banner.block.button");
					tk2dTextMesh[] noAdsHeaders = headers;
					foreach (tk2dTextMesh header in noAdsHeaders)
					{
						header.text = LocalisationManager.LocalizedStringOrSource("ui.shop.card.banner.block.header");
					}
					iconOffer.gameObject.SetActive(false);
					bannerBlockLayouter.gameObject.SetActive(true);
					// Only a StoreItemOfferNoAds carries a coin bonus; for example CoinsAdd of 500
					// shows "+500" in the banner block.
					StoreItemOfferNoAds storeItemOfferNoAds = offerItem as StoreItemOfferNoAds;
					if (storeItemOfferNoAds != null)
					{
						blockBannerCoinsLabel.text = "+" + storeItemOfferNoAds.CoinsAdd;
					}
					break;
				}
				}
				currentStoreOffer = offerItem;
				if (currentStoreOffer != null)
				{
					// This subscription is removed in Deinitialize; re-initializing without that
					// step would attach the handler a second time.
					currentStoreOffer.OnPriceChanged = (Action<StoreItem>)Delegate.Combine(currentStoreOffer.OnPriceChanged, new Action<StoreItem>(CurrentStoreItem_OnPriceChanged));
				}
				// CheckStatus may deactivate this GameObject when the offer cannot be bought.
				CheckStatus();
			}
			else
			{
				internalRootLayouter.gameObject.SetActive(false);
			}
			break;
		}
		case ShopCardType.SecretCharacter:
		{
			StoreItemCharacter storeItemCharacter = SingletonMonoBehaviour<ShopManager>.Instance.StoreItemsCharacters.Find((StoreItemCharacter obj) => obj.CharacterID == card.id);
			if (storeItemCharacter != null)
			{
				// A secret character that is still locked shows progress instead of the character,
				// e.g. "label 3/10" for 3 single levels passed of 10 needed; currentStoreCharacter
				// stays unset in that case.
				if (storeItemCharacter.IsSecretCharacter && !SingletonMonoBehaviour<StatisticsManager>.Instance.IsSecretCharacterAvailable)
				{
					secretCharacterLayouter.gameObject.SetActive(true);
					secretCharacterLevelsPassedCountLabel.text = string.Format("{0} {1}/{2}", LocalisationManager.LocalizedStringOrSource("ui.shopcard.secret.character.count"), SingletonMonoBehaviour<StatisticsManager>.Instance.SingleLevelsPass, storeItemCharacter.CountLevelsToUnlockSecret);
					// The idle effect is created once and kept across Initialize and Deinitialize
					// calls; only OnDestroy removes it through ClearEffects.
					if (secretCharacterIdleEffect == null)
					{
						secretCharacterIdleEffect = SingletonMonoBehaviour<ParticleSystemManager>.Instance.CreateSystem("FX_Secret_Character_idle", true, Vector3.zero, Quaternion.identity, secretCharacterEffectTransform, TransformMode.Local);
						if (secretCharacterIdleEffect != null)
						{
							secretCharacterIdleEffect.Play(true);
						}
					}
				}
				else
				{
					characterLayouter.gameObject.SetActive(true);
					SetCharacter(storeItemCharacter);
				}
			}
			else
			{
				internalRootLayouter.gameObject.SetActive(false);
			}
			break;
		}
		}
	}

	/// <summary>
	/// Returns the card to a blank state for reuse: detaches price handlers, destroys the
	/// instantiated character and hides the root layout. isCharatcerCreated is reset later by
	/// Initialize, not here.
	/// </summary>
	public void Deinitialize()
	{
		isShowInformation = false;
		isActiveCard = false;
		if (currentStoreCharacter != null)
		{
			currentStoreCharacter.OnPriceChanged = (Action<StoreItem>)Delegate.Remove(currentStoreCharacter.OnPriceChanged, new Action<StoreItem>(CurrentStoreItem_OnPriceChanged));
			currentStoreCharacter = null;
		}
		if (currentStoreOffer != null)
		{
			currentStoreOffer.OnPriceChanged = (Action<StoreItem>)Delegate.Remove(currentStoreOffer.OnPriceChanged, new Action<StoreItem>(CurrentStoreItem_OnPriceChanged));
			currentStoreOffer = null;
		}
		if (currentGUICharacter != null)
		{
			currentGUICharacter.Stop();
			UnityEngine.Object.Destroy(currentGUICharacter.gameObject);
			currentGUICharacter = null;
		}
		GUIButtonGlow[] glows = buttonGlows;
		foreach (GUIButtonGlow glow in glows)
		{
			glow.Stop();
		}
		internalRootLayouter.gameObject.SetActive(false);
	}

	/// <summary>
	/// Activation plays the character's idle and the glows and recreates the upgrade effect;
	/// deactivation stops them and flips a card showing its back to the front. Character handling
	/// applies only to character cards and to secret ones that are already unlocked.
	/// </summary>
	public void SetActive(bool isActive)
	{
		isActiveCard = isActive;
		if (currentType == ShopCardType.Character || (currentType == ShopCardType.SecretCharacter && SingletonMonoBehaviour<StatisticsManager>.Instance.IsSecretCharacterAvailable))
		{
			if (currentGUICharacter != null)
			{
				if (isActiveCard)
				{
					currentGUICharacter.PlayIdleSequence();
				}
				else
				{
					currentGUICharacter.Stop();
					SwapToFront();
				}
			}
		}
		if (isActiveCard)
		{
			GUIButtonGlow[] glows = buttonGlows;
			foreach (GUIButtonGlow glow in glows)
			{
				glow.Play(true);
			}
			if (guiUpgrade != null && currentGUICharacter != null)
			{
				guiUpgrade.CreateEffect("GUI_FX_Under", currentGUICharacter.SortingOrder);
				guiUpgrade.SetCustomSpace(base.transform);
				guiUpgrade.StartEffect();
			}
		}
		else
		{
			GUIButtonGlow[] glows = buttonGlows;
			foreach (GUIButtonGlow glow in glows)
			{
				glow.Stop();
			}
			if (guiUpgrade != null)
			{
				guiUpgrade.ClearEffect();
			}
		}
	}

	/// <summary>
	/// Hides all eight action buttons, then shows one group in priority order: current, choose,
	/// special daily, special video, invite or subscribe (both via the free button), and finally
	/// the buy buttons. Returns false only when a special-only character is not yet choosable and
	/// the card was deactivated.
	/// </summary>
	private bool CheckCharacterStatus()
	{
		bool result = true;
		buttonBuyOnlyReal.gameObject.SetActive(false);
		buttonBuyReal.gameObject.SetActive(false);
		buttonBuyCoins.gameObject.SetActive(false);
		buttonChoose.gameObject.SetActive(false);
		buttonSpecialDaily.gameObject.SetActive(false);
		buttonSpecialVideo.gameObject.SetActive(false);
		buttonCurrent.gameObject.SetActive(false);
		buttonFree.gameObject.SetActive(false);
		if (currentStoreCharacter != null)
		{
			vipIcon.gameObject.SetActive(currentStoreCharacter.IsPremium);
			// The current button needs both a choose click on this card since enabling and a
			// CharacterManager selection that matches this character.
			if (isSelected && SingletonMonoBehaviour<CharacterManager>.Instance.CurrentCharacterID == CharacterID)
			{
				buttonCurrent.gameObject.SetActive(true);
			}
			else if (currentStoreCharacter.CanChoose)
			{
				buttonChoose.gameObject.SetActive(true);
			}
			else if (currentStoreCharacter.SpecialDailyType != 0)
			{
				buttonSpecialDaily.gameObject.SetActive(true);
				string key = string.Empty;
				switch (currentStoreCharacter.SpecialDailyType)
				{
				case DailyCharacterEnum.First:
					key = "ui.shop.character.special.daily";
					break;
				case DailyCharacterEnum.Second:
					key = "ui.shop.character.special.daily2";
					break;
				case DailyCharacterEnum.Third:
					key = "ui.shop.character.special.daily3";
					break;
				}
				labelButtonSpecialDaily.text = LocalisationManager.LocalizedStringOrSource(key);
			}
			else if (currentStoreCharacter.IsSpecialVideo)
			{
				buttonSpecialVideo.gameObject.SetActive(true);
				int videoWatchedCount = SingletonMonoBehaviour<StatisticsManager>.Instance.VideoWatchedCount;
				int videoNeedOpenCharacter = SingletonMonoBehaviour<AdvertisingManager>.Instance.VideoNeedOpenCharacter;
				// Fill is watched over needed videos, e.g. 2 of 5 gives 0.4 and the label shows
				// "label 2/5".
				videoWatchedBar.fillAmount = (float)videoWatchedCount / (float)videoNeedOpenCharacter;
				videoWatchedLabel.text = string.Format("{0} {1}/{2}", LocalisationManager.LocalizedStringOrSource("ui.shop.character.special.video"), videoWatchedCount, videoNeedOpenCharacter);
			}
			else if (currentStoreCharacter.SpecialInviteType != 0)
			{
				buttonFree.gameObject.SetActive(true);
			}
			else if (currentStoreCharacter.SubscribeType != 0)
			{
				buttonFree.gameObject.SetActive(true);
			}
			else
			{
				// Characters that allow coins show both the real-money and coin buttons; others
				// show only the real-money button, which shares the same click handler.
				if (currentStoreCharacter.CanBuyForCoins)
				{
					buttonBuyReal.gameObject.SetActive(true);
					buttonBuyCoins.gameObject.SetActive(true);
				}
				else
				{
					buttonBuyOnlyReal.gameObject.SetActive(true);
				}
				GUILabelPrice[] priceLabels = labelPriceReal;
				foreach (GUILabelPrice priceLabel in priceLabels)
				{
					priceLabel.SetPrice(currentStoreCharacter.PriceString);
				}
				labelPriceCoins.text = currentStoreCharacter.PriceCoinsString;
			}
			// Tutorial, starter-pack, league and challenge characters are never sold from the
			// shop; the card is visible only once the character can be chosen.
			if (currentStoreCharacter.IsSpecialTutorial || currentStoreCharacter.IsSpecialStarterPack || currentStoreCharacter.SpecialLeagueType != 0 || currentStoreCharacter.IsSpecialChallenge)
			{
				if (currentStoreCharacter.CanChoose)
				{
					base.gameObject.SetActive(true);
				}
				else
				{
					// Deactivating this GameObject also runs OnDisable, which detaches every
					// button and animation handler until the card is enabled again.
					base.gameObject.SetActive(false);
					result = false;
				}
			}
			if (needHandChoose)
			{
				handChoose.PlayPoint();
				needHandChoose = false;
			}
			// The try hand points only at the character ProposalManager picked for the shop
			// tutorial, compared by reference to the store item.
			if (SingletonMonoBehaviour<ProposalManager>.Instance.IsShopTutorialEnable && SingletonMonoBehaviour<ProposalManager>.Instance.ShopTutorialCharacter == currentStoreCharacter)
			{
				handTry.PlayPoint();
			}
			else
			{
				handTry.Stop();
			}
		}
		return result;
	}

	/// <summary>
	/// Returns false when the card has hidden itself or has no offer item. The SecretCharacter
	/// branch always returns true and refreshes buttons only after the secret character is
	/// unlocked.
	/// </summary>
	public bool CheckStatus()
	{
		bool result = true;
		switch (currentType)
		{
		case ShopCardType.SecretCharacter:
			if (currentStoreCharacter != null && SingletonMonoBehaviour<StatisticsManager>.Instance.IsSecretCharacterAvailable)
			{
				CheckCharacterStatus();
			}
			break;
		case ShopCardType.Character:
			result = CheckCharacterStatus();
			break;
		case ShopCardType.Offer:
			if (currentStoreOffer != null)
			{
				if (currentStoreOffer.CanBuyOffer)
				{
					buttonOffer.gameObject.SetActive(true);
					buttonDisableOffer.gameObject.SetActive(false);
					base.gameObject.SetActive(true);
				}
				else
				{
					buttonOffer.gameObject.SetActive(false);
					buttonDisableOffer.gameObject.SetActive(true);
					// An offer that can no longer be bought hides the entire card, not just its
					// button.
					base.gameObject.SetActive(false);
					result = false;
				}
			}
			else
			{
				// A missing offer item returns false without changing any button or visibility.
				result = false;
			}
			break;
		}
		return result;
	}

	/// <summary>
	/// Coroutine that waits the given seconds, resets the card to its front pose and instantiates
	/// the character with the same placement Update uses.
	/// </summary>
	private IEnumerator SetCharacterAfterDelay(StoreItemCharacter storeItemCharacter, float delay)
	{
		yield return new WaitForSeconds(delay);
		GUICharacter newCharacter = GUIManager.GUICharacters.Find((GUICharacter obj) => obj.CharacterID == storeItemCharacter.CharacterID);
		if (newCharacter != null)
		{
			animationCard.State.ClearTracks();
			animationCard.State.SetAnimation(0, CachedAnimationToFront, false);
			currentGUICharacter = UnityEngine.Object.Instantiate(newCharacter);
			currentGUICharacter.CachedTransform.parent = animationTransfrom;
			currentGUICharacter.CachedTransform.localPosition = Vector3.zero;
			currentGUICharacter.CachedTransform.localScale = Vector3.one * 1.15f;
			currentGUICharacter.CachedTransform.localEulerAngles = Vector3.zero;
			currentGUICharacter.Stop();
		}
	}

	/// <summary>
	/// Fills the card from a character store item: the upgrade rate, the front pose, the new/free
	/// label, and the headers taken from the matching GUI character prefab. It then subscribes to
	/// price changes and refreshes the buttons.
	/// </summary>
	private void SetCharacter(StoreItemCharacter storeItemCharacter)
	{
		GUICharacter guiCharacter = GUIManager.GUICharacters.Find((GUICharacter obj) => obj.CharacterID == storeItemCharacter.CharacterID);
		guiUpradeRate.Initialize(storeItemCharacter.CharacterID, false);
		if (guiCharacter != null)
		{
			animationCard.State.ClearTracks();
			animationCard.State.SetAnimation(0, CachedAnimationToFront, false);
			if (storeItemCharacter.IsFreeCharacter)
			{
				labelNewCharacter.SetSprite(ICON_FREE);
			}
			else if (storeItemCharacter.IsNewCharacter)
			{
				labelNewCharacter.SetSprite(ICON_NEW);
			}
			// The label control is shown for choosable characters and for those that are neither
			// new nor free, and hidden for a new or free character that cannot be chosen yet.
			if (storeItemCharacter.CanChoose || (!storeItemCharacter.IsNewCharacter && !storeItemCharacter.IsFreeCharacter))
			{
				labelNewControl.ShowImmediately();
			}
			else
			{
				labelNewControl.HideImmediately();
			}
			tk2dTextMesh[] headerLabels = headers;
			foreach (tk2dTextMesh header in headerLabels)
			{
				header.text = guiCharacter.CharacterName;
			}
		}
		currentStoreCharacter = storeItemCharacter;
		if (currentStoreCharacter != null)
		{
			currentStoreCharacter.OnPriceChanged = (Action<StoreItem>)Delegate.Combine(currentStoreCharacter.OnPriceChanged, new Action<StoreItem>(CurrentStoreItem_OnPriceChanged));
		}
		// Arms the choose hand only for a tutorial character that was just won in the roulette;
		// clearing the id makes this happen once per win.
		if (currentStoreCharacter.IsSpecialTutorial && currentStoreCharacter.CharacterID == winRouletteCharacterID)
		{
			needHandChoose = true;
			winRouletteCharacterID = null;
		}
		CheckStatus();
	}

	private void ClearEffects()
	{
		if (secretCharacterIdleEffect != null)
		{
			UnityEngine.Object.Destroy(secretCharacterIdleEffect.gameObject);
			secretCharacterIdleEffect = null;
		}
	}

	/// <summary>
	/// Each flip disables input through GUIManager; AnimationCard_State_Complete enables it again
	/// when the animation finishes.
	/// </summary>
	private void SwapToFront()
	{
		if (isShowInformation)
		{
			isShowInformation = false;
			GUIManager.InputDisable(this);
			animationCard.State.SetAnimation(0, CachedAnimationToFront, false);
		}
	}

	private void SwapToBack()
	{
		if (!isShowInformation)
		{
			isShowInformation = true;
			GUIManager.InputDisable(this);
			// Only an active card can have a playing character, so only then is there anything to
			// stop before flipping.
			if (isActiveCard && currentGUICharacter != null)
			{
				currentGUICharacter.Stop();
			}
			animationCard.State.SetAnimation(0, CachedAnimationToBack, false);
		}
	}

	/// <summary>
	/// Disables input and plays the bounce; the callback runs on the end-bounce event, and input
	/// returns when the animation completes.
	/// </summary>
	private void BounceCard(Action callback)
	{
		GUIManager.InputDisable(this);
		animationCard.State.SetAnimation(0, CachedAnimationToBounce, false);
		callbackAfterBounce = callback;
	}

	private void ButtonBuyCoins_OnClick()
	{
		SingletonMonoBehaviour<AudioManager>.Instance.PlaySingleAudioWithKey("ButtonPress");
		if (currentStoreCharacter != null)
		{
			// Input stays disabled for the whole purchase; the result callback enables it again
			// whether the purchase succeeded or failed.
			GUIManager.InputDisable(this);
			currentStoreCharacter.BuyForCoins(delegate(bool result)
			{
				GUIManager.InputEnable(this);
				if (result)
				{
					if (currentStoreCharacter.IsNewCharacter)
					{
						labelNewControl.Show();
					}
					BounceCard(delegate
					{
						if (OnCharacterBuy != null)
						{
							OnCharacterBuy(this);
						}
					});
				}
			});
		}
	}

	private void ButtonBuyReal_OnClick()
	{
		SingletonMonoBehaviour<AudioManager>.Instance.PlaySingleAudioWithKey("ButtonPress");
		if (currentStoreCharacter != null)
		{
			GUIManager.InputDisable(this);
			currentStoreCharacter.Buy(delegate(bool result)
			{
				GUIManager.InputEnable(this);
				if (result)
				{
					if (currentStoreCharacter.IsNewCharacter)
					{
						labelNewControl.Show();
					}
					SingletonMonoBehaviour<ShopManager>.Instance.RefreshShopAnalytics();
					if (currentStoreCharacter != null)
					{
						// The event name is the prefix plus the character id, e.g. id "fox" gives
						// "buy_char_name_fox", sent with place "shop".
						string buyEventName = string.Format("{0}{1}", "buy_char_name_", CharacterID);
						string eventName = buyEventName;
						Dictionary<string, object> eventData = new Dictionary<string, object>
						{
							{
								"place",
								"shop"
							}
						};
						Analytics.CustomEvent(eventName, eventData);
					}
					BounceCard(delegate
					{
						if (OnCharacterBuy != null)
						{
							OnCharacterBuy(this);
						}
					});
				}
			});
		}
	}

	/// <summary>
	/// Choosing needs an instantiated character, because the id is read from currentGUICharacter
	/// rather than from the store item.
	/// </summary>
	private void ButtonChoose_OnClick()
	{
		SingletonMonoBehaviour<AudioManager>.Instance.PlaySingleAudioWithKey("ButtonPress");
		if (currentGUICharacter != null)
		{
			SingletonMonoBehaviour<AudioManager>.Instance.PlayAudioWithKey("CharacterChoose");
			SingletonMonoBehaviour<CharacterManager>.Instance.CurrentCharacterID = currentGUICharacter.CharacterID;
			SingletonMonoBehaviour<EventManager>.Instance.SendTrackEvent(EventKeys.CHOOSE_CHARCTER, currentGUICharacter.CharacterID);
			isSelected = true;
			if (OnCharacterChooseBefore != null)
			{
				OnCharacterChooseBefore(this);
			}
			BaseNetworkConnection baseNetworkConnection = null;
			// A started client takes precedence over a started server; the change is sent only
			// when the chosen connection is also connected.
			if (SingletonMonoBehaviour<MultiplayerGameManager>.Instance.NetworkClient.IsStarted)
			{
				baseNetworkConnection = SingletonMonoBehaviour<MultiplayerGameManager>.Instance.NetworkClient;
			}
			else if (SingletonMonoBehaviour<MultiplayerGameManager>.Instance.NetworkServer.IsStarted)
			{
				baseNetworkConnection = SingletonMonoBehaviour<MultiplayerGameManager>.Instance.NetworkServer;
			}
			if (baseNetworkConnection != null && baseNetworkConnection.IsConnected)
			{
				SingletonMonoBehaviour<MessageManager>.Instance.SendChangeCharacterMessage(currentGUICharacter.CharacterID, baseNetworkConnection);
				SingletonMonoBehaviour<MultiplayerGameManager>.Instance.Room.SetCharacter(baseNetworkConnection.ConnectionID, currentGUICharacter.CharacterID);
			}
			BounceCard(delegate
			{
				if (OnCharacterChooseAfter != null)
				{
					OnCharacterChooseAfter(this);
				}
			});
		}
	}

	/// <summary>
	/// Maps the offer type to the popup that handles its purchase; all three premium chest sizes
	/// share one popup.
	/// </summary>
	private void ButtonOffer_OnClick()
	{
		SingletonMonoBehaviour<AudioManager>.Instance.PlaySingleAudioWithKey("ButtonPress");
		if (currentStoreOffer != null)
		{
			switch (currentStoreOffer.TypeOffer)
			{
			case OfferType.X2:
				GUIManager.ShowPopup(PopupType.DoubleCoins);
				break;
			case OfferType.VIP:
				GUIManager.ShowPopup(PopupType.BecomeVipPlayer);
				break;
			case OfferType.NoAds:
				GUIManager.ShowPopup(PopupType.NoAds);
				break;
			case OfferType.PremiumChest_x1:
			case OfferType.PremiumChest_x5:
			case OfferType.PremiumChest_x10:
				GUIManager.ShowPopup(PopupType.PremiumChest);
				break;
			}
		}
	}

	/// <summary>
	/// Opens the same popups as the main offer button for X2, VIP and NoAds; other offer types open
	/// nothing here.
	/// </summary>
	private void AdditionalButtonOffer_OnClick()
	{
		SingletonMonoBehaviour<AudioManager>.Instance.PlaySingleAudioWithKey("ButtonPress");
		if (currentStoreOffer != null)
		{
			switch (currentStoreOffer.TypeOffer)
			{
			case OfferType.X2:
				GUIManager.ShowPopup(PopupType.DoubleCoins);
				break;
			case OfferType.VIP:
				GUIManager.ShowPopup(PopupType.BecomeVipPlayer);
				break;
			case OfferType.NoAds:
				GUIManager.ShowPopup(PopupType.NoAds);
				break;
			}
		}
	}

	/// <summary>
	/// Refreshes only the real-money price labels, using the item that raised the event; the coin
	/// price label keeps its old text.
	/// </summary>
	private void CurrentStoreItem_OnPriceChanged(StoreItem obj)
	{
		GUILabelPrice[] priceLabels = labelPriceReal;
		foreach (GUILabelPrice priceLabel in priceLabels)
		{
			priceLabel.SetPrice(obj.PriceString);
		}
	}

	private void ButtonBack_OnClick()
	{
		SingletonMonoBehaviour<AudioManager>.Instance.PlaySingleAudioWithKey("UIWindowsAppear");
		SwapToFront();
	}

	private void ButtonInformation_OnClick()
	{
		SingletonMonoBehaviour<AudioManager>.Instance.PlaySingleAudioWithKey("UIWindowsAppear");
		SwapToBack();
	}

	/// <summary>
	/// The edge event hides the character layout once the card turns to its back and shows it again
	/// on the way to the front, so it switches at the visual midpoint of the flip.
	/// </summary>
	private void AnimationCard_State_Event(AnimationState state, int trackIndex, Event e)
	{
		if (e.Data == CachedEventEdge)
		{
			if (isShowInformation)
			{
				characterLayouter.gameObject.SetActive(false);
			}
			else
			{
				characterLayouter.gameObject.SetActive(true);
			}
		}
		else if (e.Data == CachedEventEndBounce && callbackAfterBounce != null)
		{
			// The callback is cleared after it runs, so a bounce started from inside the callback
			// would have its own callback cleared here.
			callbackAfterBounce();
			callbackAfterBounce = null;
		}
	}

	/// <summary>
	/// Runs when any animation on the card completes: it enables input again after a flip or
	/// bounce, then stops the character on the back side or resumes idle on an active front-facing
	/// card.
	/// </summary>
	private void AnimationCard_State_Complete(AnimationState state, int trackIndex, int loopCount)
	{
		GUIManager.InputEnable(this);
		if (currentGUICharacter != null)
		{
			if (isShowInformation)
			{
				currentGUICharacter.Stop();
			}
			else if (isActiveCard)
			{
				currentGUICharacter.PlayIdleSequence();
			}
		}
	}

	private void RouletteManager_OnCharacterWin(string characterID)
	{
		winRouletteCharacterID = characterID;
	}

	private void ButtonRate_OnClick()
	{
		SingletonMonoBehaviour<AudioManager>.Instance.PlaySingleAudioWithKey("ButtonPress");
		SingletonMonoBehaviour<RateMeManager>.Instance.RateItunes();
	}

	/// <summary>
	/// Items with a subscribe-or-invite type run a country check first. The handler is detached
	/// during that asynchronous check to ignore repeated taps and reattached in its callback.
	/// </summary>
	private void ButtonFree_OnClick()
	{
		if (currentStoreCharacter.SubscribeOrInviteType != 0)
		{
			buttonFree.OnClick = (Action)Delegate.Remove(buttonFree.OnClick, new Action(ButtonFree_OnClick));
			CountryIdentify.CheckCountry(delegate(bool result)
			{
				buttonFree.OnClick = (Action)Delegate.Combine(buttonFree.OnClick, new Action(ButtonFree_OnClick));
				if (currentStoreCharacter != null && currentStoreCharacter.SubscribeOrInviteType != 0)
				{
					// Whatever the check reports, the callback turns the item into a subscribe
					// item and opens the subscribe flow.
					currentStoreCharacter.IsSpecialInvite = false;
					currentStoreCharacter.IsSpecialSubscribe = true;
					ButtonSubscribe_OnClick();
				}
			});
		}
		else if (currentStoreCharacter.SpecialInviteType != 0)
		{
			ButtonSpecialInvite_OnClick();
		}
		else if (currentStoreCharacter.SubscribeType != 0)
		{
			ButtonSubscribe_OnClick();
		}
	}

	private void ButtonSpecialInvite_OnClick()
	{
		// A non-zero reachability means the network is not NotReachable; without a connection only
		// the NoInternet popup opens.
		if (Application.internetReachability != 0)
		{
			SingletonMonoBehaviour<AudioManager>.Instance.PlaySingleAudioWithKey("ButtonPress");
			if (currentGUICharacter != null)
			{
				currentGUICharacter.Stop();
			}
			// InviteManager must hold the item's invite type before the invite popup opens.
			SingletonMonoBehaviour<InviteManager>.Instance.CurrentInviteType = currentStoreCharacter.SpecialInviteType;
			GUIManager.ShowPopup(PopupType.InviteCharacter);
		}
		else
		{
			GUIManager.ShowPopup(PopupType.NoInternet);
		}
	}

	private void ButtonSubscribe_OnClick()
	{
		if (Application.internetReachability != 0)
		{
			SingletonMonoBehaviour<AudioManager>.Instance.PlaySingleAudioWithKey("ButtonPress");
			if (currentGUICharacter != null)
			{
				currentGUICharacter.Stop();
			}
			if (currentStoreCharacter != null)
			{
				// The setup callback passes this item's subscribe type to the popup once it
				// exists.
				GUIManager.ShowPopup(PopupType.Subscribe, null, delegate(GUIPopup obj)
				{
					SubscribeCharacterPopup subscribeCharacterPopup = obj as SubscribeCharacterPopup;
					if (subscribeCharacterPopup != null)
					{
						subscribeCharacterPopup.SetSubscribeType(currentStoreCharacter.SubscribeType);
					}
				});
			}
		}
		else
		{
			GUIManager.ShowPopup(PopupType.NoInternet);
		}
	}

	private void AdditionalButtonRate_OnClick()
	{
		SingletonMonoBehaviour<AudioManager>.Instance.PlaySingleAudioWithKey("ButtonPress");
		SingletonMonoBehaviour<RateMeManager>.Instance.RateItunes();
	}

	/// <summary>
	/// Every card receives this static event, so only the card whose character matches the id
	/// refreshes its buttons and bounces.
	/// </summary>
	private void SubscribeCharacterPopup_OnSubscribe(GUICharacter character)
	{
		if (currentGUICharacter != null && currentGUICharacter.CharacterID == character.CharacterID)
		{
			CheckStatus();
			BounceCard(delegate
			{
				if (OnCharacterBuy != null)
				{
					OnCharacterBuy(this);
				}
			});
			GUIManager.InputEnable(this);
		}
	}

	private void InviteCharacterPopup_OnAllfriendsInvited(GUICharacter character)
	{
		if (currentGUICharacter != null && currentGUICharacter.CharacterID == character.CharacterID)
		{
			CheckStatus();
			BounceCard(delegate
			{
				if (OnCharacterBuy != null)
				{
					OnCharacterBuy(this);
				}
			});
			GUIManager.InputEnable(this);
		}
	}

	/// <summary>
	/// Invite and subscribe clicks stop the character; closing either popup resumes its idle, but
	/// only on the active card.
	/// </summary>
	private void GUIPopup_OnHide(GUIPopup popup)
	{
		if ((popup.TypePopup == PopupType.InviteCharacter || popup.TypePopup == PopupType.Subscribe) && currentGUICharacter != null && isActiveCard)
		{
			currentGUICharacter.PlayIdleSequence();
		}
	}
}
