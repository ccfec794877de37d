/*
 * Shows the VIP purchase popup. Show spawns copies of six configured characters under their
 * anchors and fills price labels from the regular, sale and full-price VIP offers. It also picks
 * the sale or the normal buy button, depending on whether ProposalManager's current sale type is
 * VIP. Offers are fetched lazily and kept in fields, so OnEnable and OnDisable add and remove
 * price-change handlers on the same objects; those handlers re-run SetPrice. Hide destroys the
 * spawned characters and the idle particle effect that Show creates once its animation ends. A
 * successful purchase sends an analytics event and hides the popup.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class BecomeVipPlayerPopup : GUIPopup
{
	#region ================= PUBLIC PROPERTIES

	#endregion
	#region ================= SERIALIZED FIELDS

	/// <summary>
	/// Only one of the two buy buttons is active at a time, and Show decides which.
	/// </summary>
	[SerializeField] private tk2dUIItem buyDiscountButton;
	[SerializeField] private tk2dUIItem buyButton;
	/// <summary>
	/// priceLabel and priceLabelFull belong to normal mode and discountLabel and
	/// discountOldPriceLabel to sale mode. SetPrice writes only the pair for the current mode.
	/// </summary>
	[SerializeField] private GUILabelPrice priceLabel;
	[SerializeField] private GUILabelPrice priceLabelFull;
	[SerializeField] private GUILabelPrice discountLabel;
	[SerializeField] private GUILabelPrice discountOldPriceLabel;

	/// <summary>
	/// Each anchor transform pairs with the CharacterID string after it. SetCharacterAnimation
	/// instantiates the matching GUICharacter as a child of that anchor.
	/// </summary>
	[SerializeField] private Transform firstAllCharacterTransform;
	[SerializeField, Enum(typeof(CharacterID))] private string firstCharacterID;
	[SerializeField] private Transform secondAllCharacterTransform;
	[SerializeField, Enum(typeof(CharacterID))] private string secondCharacterID;
	[SerializeField] private Transform thirdAllCharacterTransform;
	[SerializeField, Enum(typeof(CharacterID))] private string thirdCharacterID;
	[SerializeField] private Transform fourthAllCharacterTransform;
	[SerializeField, Enum(typeof(CharacterID))] private string fourthCharacterID;
	[SerializeField] private Transform fifthAllCharacterTransform;
	[SerializeField, Enum(typeof(CharacterID))] private string fifthCharacterID;
	[SerializeField] private Transform sixthAllCharacterTransform;
	[SerializeField, Enum(typeof(CharacterID))] private string sixthCharacterID;
	[SerializeField] private GameObject particleSystemParent;

	#endregion
	#region ================= NON-SERIALIZED FIELDS

	/// <summary>
	/// Characters spawned by Show. Hide destroys and clears them, so showing the popup again does
	/// not stack extra copies.
	/// </summary>
	private List<GUICharacter> animationCharacters = new List<GUICharacter>();

	private StoreItemOffer cachedOfferVIP;
	private StoreItemOffer cachedOfferVIPSale;
	private StoreItemOffer cachedOfferVIPFull;
	private Spine.Animation cachedAnimationAppear;
	private Spine.Animation cachedAnimationIdle;

	/// <summary>
	/// Non-null from the end of the first completed show until Hide. Update steps it every frame.
	/// </summary>
	private ParticleSystemHandler activeParticleSystem;

	private static Predicate<StoreItemOffer> ban;

	#endregion
	#region ================= PROPERTIES

	/// <summary>
	/// Lazy getter: a non-null offer is stored and reused, while a null result is looked up again
	/// on the next access, so an offer that appears later is still picked up.
	/// </summary>
	private StoreItemOffer CachedOfferVIP
	{
		get
		{
			if (cachedOfferVIP == null)
			{
				cachedOfferVIP = SingletonMonoBehaviour<ProposalManager>.Instance.CachedOfferVIP;
			}

			return cachedOfferVIP;
		}
	}

	private StoreItemOffer CachedOfferVIPSale
	{
		get
		{
			if (cachedOfferVIPSale == null)
			{
				cachedOfferVIPSale = SingletonMonoBehaviour<ProposalManager>.Instance.CachedOfferSaleVIP;
			}

			return cachedOfferVIPSale;
		}
	}

	/// <summary>
	/// Takes the first of ShopManager's full-price offers whose TypeOffer is VIP. If none matches
	/// it stays null, and the search repeats on later access.
	/// </summary>
	private StoreItemOffer CachedOfferVIPFull
	{
		get
		{
			if (cachedOfferVIPFull == null)
			{
				cachedOfferVIPFull = SingletonMonoBehaviour<ShopManager>.Instance.StoreItemsOffersFullPrice.Find((StoreItemOffer obj) => { return obj.TypeOffer == OfferType.VIP; });
			}

			return cachedOfferVIPFull;
		}
	}

	#endregion
	#region ================= METHODS

	/// <summary>
	/// Doubles each anchor's local position on retina displays; for example, an anchor at (50, -20)
	/// moves to (100, -40). Awake runs once per instance, so the doubling is not repeated on each
	/// Show.
	/// </summary>
	private void Awake()
	{
		if (tk2dSystem.IsRetina)
		{
			firstAllCharacterTransform.localPosition *= 2f;
			secondAllCharacterTransform.localPosition *= 2f;
			thirdAllCharacterTransform.localPosition *= 2f;
			fourthAllCharacterTransform.localPosition *= 2f;
			fifthAllCharacterTransform.localPosition *= 2f;
			sixthAllCharacterTransform.localPosition *= 2f;
		}
	}

	// Called by Unity when the component is being enabled
	protected override void OnEnable()
	{
        base.OnEnable();

        // Price handlers are attached only to offers that already exist when the component is
        // enabled.
        buyButton.OnClick += BuyButton_OnClick;
        buyDiscountButton.OnClick += BuyDiscountButton_OnClick;

		if (CachedOfferVIP != null)
		{
			CachedOfferVIP.OnPriceChanged += CachedOfferVIP_OnPriceChanged;
		}

		if (CachedOfferVIPSale != null)
		{
			CachedOfferVIPSale.OnPriceChanged += CachedOfferVIPSale_OnPriceChanged;
		}
	}



	// Called by Unity when the behaviour becomes disabled
	protected override void OnDisable()
	{
        base.OnDisable();

        buyButton.OnClick -= BuyButton_OnClick;
        buyDiscountButton.OnClick -= BuyDiscountButton_OnClick;

		// Removing a handler that was never added has no effect on a C# event, so an offer first
		// found after OnEnable causes no error here.
		if (CachedOfferVIP != null)
		{
			CachedOfferVIP.OnPriceChanged -= CachedOfferVIP_OnPriceChanged;
		}

		if (CachedOfferVIPSale != null)
		{
			CachedOfferVIPSale.OnPriceChanged -= CachedOfferVIPSale_OnPriceChanged;
		}
	}

	public override void Show(Action<GUIControl> onFinished, bool immediately, float delay, bool callInvokes)
	{
		// Characters and prices are set before base.Show, so they are in place when the popup
		// starts to appear.
		SetCharacterAnimation(firstAllCharacterTransform, firstCharacterID);
		SetCharacterAnimation(secondAllCharacterTransform, secondCharacterID);
		SetCharacterAnimation(thirdAllCharacterTransform, thirdCharacterID);
		SetCharacterAnimation(fourthAllCharacterTransform, fourthCharacterID);
		SetCharacterAnimation(fifthAllCharacterTransform, fifthCharacterID);
		SetCharacterAnimation(sixthAllCharacterTransform, sixthCharacterID);

		SetPrice();

		// Sale mode applies only when the current sale type is VIP. Any other value, including
		// none, shows the regular buy button.
		if (SingletonMonoBehaviour<ProposalManager>.Instance.TypeStoreSale != null && 
		    SingletonMonoBehaviour<ProposalManager>.Instance.TypeStoreSale == OfferType.VIP)
		{
			buyDiscountButton.gameObject.SetActive(true);
			buyButton.gameObject.SetActive(false);
		}
		else
		{
			buyDiscountButton.gameObject.SetActive(false);
			buyButton.gameObject.SetActive(true);
		}

		// Wraps the caller's callback so the idle particle effect is created after the show
		// completes, and only if none exists yet, before the caller is notified.
		Action<GUIControl> onShowAction = delegate(GUIControl obj)
		{
			if (activeParticleSystem == null)
			{
				activeParticleSystem = SingletonMonoBehaviour<ParticleSystemManager>.Instance.CreateSystem("FX_Popup_BecomeVipPlayer_idle", true, Vector3.zero, Quaternion.identity, particleSystemParent.transform);

				if (activeParticleSystem != null)
				{
					activeParticleSystem.Play(true);
				}
			}

			if(onFinished != null)
            {
				onFinished(obj);
            }
		};

		base.Show(onShowAction, immediately, delay, callInvokes);
	}

	public override void Hide(Action<GUIControl> onFinished, bool immediately, float delay, bool callInvokes)
	{
		// Removes every character copy spawned by Show before the base hide runs.
		for(int i = 0; i < animationCharacters.Count; i++)
        {
			Destroy(animationCharacters[i].gameObject);
        }

		animationCharacters.Clear();

		if(activeParticleSystem != null)
        {
			Destroy(activeParticleSystem.gameObject);
			activeParticleSystem = null;
        }

		base.Hide(onFinished, immediately, delay, callInvokes);
	}

	private void Update()
	{
		if (activeParticleSystem != null)
		{
			// Steps the effect with Time.unscaledDeltaTime, which ignores Time.timeScale.
			activeParticleSystem.Simulate(Time.unscaledDeltaTime, true, false);
		}
	}

	/// <summary>
	/// Uses the first template in GUIManager.GUICharacters whose CharacterID equals itemID; if none
	/// matches, nothing is spawned for that anchor. The copy is reset to the anchor's origin with
	/// unit scale and no rotation, drawn on the GUI_Popup_Elements layer, and recorded for Hide.
	/// </summary>
	private void SetCharacterAnimation(Transform animationParent, string itemID)
	{
		GUICharacter selectedCharacter = GUIManager.GUICharacters.Find((GUICharacter obj) => { return obj.CharacterID == itemID; });

		if (selectedCharacter != null)
		{
			GUICharacter character = Instantiate(selectedCharacter);
			character.CachedTransform.parent = animationParent;
			character.CachedTransform.localPosition = Vector3.zero;
			character.CachedTransform.localScale = Vector3.one;
			character.CachedTransform.localEulerAngles = Vector3.zero;
			character.Sortinglayer = "GUI_Popup_Elements";
			character.PlayWave(false);
			animationCharacters.Add(character);
		}
	}

	/// <summary>
	/// In sale mode, discountLabel gets the sale price and discountOldPriceLabel the regular VIP
	/// price. Otherwise priceLabelFull gets the full-price offer and priceLabel the regular one. A
	/// missing offer blanks its label with an empty string.
	/// </summary>
	private void SetPrice()
	{
		if (SingletonMonoBehaviour<ProposalManager>.Instance.TypeStoreSale != null &&
		    SingletonMonoBehaviour<ProposalManager>.Instance.TypeStoreSale == OfferType.VIP)
		{
			if (CachedOfferVIPSale != null)
			{
				discountLabel.SetPrice(CachedOfferVIPSale.PriceString);
			}
			else
			{
				discountLabel.SetPrice(string.Empty);
			}

			if (CachedOfferVIP != null)
			{
				discountOldPriceLabel.SetPrice(CachedOfferVIP.PriceString);
			}
			else
			{
				discountOldPriceLabel.SetPrice(string.Empty);
			}
		}
		else
		{
			if (CachedOfferVIPFull != null)
			{
				priceLabelFull.SetPrice(CachedOfferVIPFull.PriceString);
			}
			else
			{
				priceLabelFull.SetPrice(string.Empty);
			}

			if (CachedOfferVIP != null)
			{
				priceLabel.SetPrice(CachedOfferVIP.PriceString);
			}
			else
			{
				priceLabel.SetPrice(string.Empty);
			}
		}
	}

	/// <summary>
	/// Either offer's price change rewrites the labels for the current mode.
	/// </summary>
	private void CachedOfferVIP_OnPriceChanged(StoreItem obj)
	{
		SetPrice();
	}

	private void CachedOfferVIPSale_OnPriceChanged(StoreItem obj)
	{
		SetPrice();
	}

	#endregion
	#region ================= EVENT MANAGEMENT

	private void BuyButton_OnClick()
	{
		SingletonMonoBehaviour<AudioManager>.Instance.PlaySingleAudioWithKey("ButtonPress2");

		if(CachedOfferVIP != null)
		{
			// Input stays blocked until Buy reports back. It is re-enabled whatever the result,
			// and only a success hides the popup.
			GUIManager.InputDisable(this);
			CachedOfferVIP.Buy((bool result) => 
			{ 
				GUIManager.InputEnable(this);

				if(result)
				{
					SingletonMonoBehaviour<ShopManager>.Instance.RefreshOfferAnalytics();

					string analyticsEventKey = "Buy_VIP_pack";
					Dictionary<string, object> analyticsEventParams = new Dictionary<string, object>();
					// The event carries total minutes played and completed packs, read from
					// StatisticsManager at purchase time.
					analyticsEventParams.Add("minutes_in_game", SingletonMonoBehaviour<StatisticsManager>.Instance.TotalGameMinutes);
					analyticsEventParams.Add("packs_complete", SingletonMonoBehaviour<StatisticsManager>.Instance.PacksComplete);
					UnityEngine.Analytics.Analytics.CustomEvent(analyticsEventKey, analyticsEventParams);

					Hide();
				}
			});
		}
	}

	/// <summary>
	/// Same flow as BuyButton_OnClick, but for the sale offer, logged under its own event key.
	/// </summary>
	private void BuyDiscountButton_OnClick()
	{
		SingletonMonoBehaviour<AudioManager>.Instance.PlaySingleAudioWithKey("ButtonPress2");

		if (CachedOfferVIPSale != null)
		{
			GUIManager.InputDisable(this);
			CachedOfferVIPSale.Buy((bool result) => 
			{
				GUIManager.InputEnable(this);
				if (result)
				{
					SingletonMonoBehaviour<ShopManager>.Instance.RefreshOfferAnalytics();

					string analyticsEventKey = "Buy_SALE_VIP_pack";
					Dictionary<string, object> analyticsEventParams = new Dictionary<string, object>();
					analyticsEventParams.Add("minutes_in_game", SingletonMonoBehaviour<StatisticsManager>.Instance.TotalGameMinutes);
					analyticsEventParams.Add("packs_complete", SingletonMonoBehaviour<StatisticsManager>.Instance.PacksComplete);
					UnityEngine.Analytics.Analytics.CustomEvent(analyticsEventKey, analyticsEventParams);

					Hide();
				}
			});
		}
	}

	#endregion
}
