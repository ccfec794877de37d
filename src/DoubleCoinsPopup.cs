/*
 * Shows the double-coins offer popup. Show starts a coin particle effect on the coins sprite,
 * writes the regular and sale X2 prices into labels, and shows either the sale or the regular buy
 * button depending on whether the current store sale type is X2. Both offers are fetched lazily
 * from ProposalManager and kept, so price-change handlers added in OnEnable are removed from the
 * same objects in OnDisable. Hide destroys the effect. A successful purchase sends an analytics
 * event and hides the popup.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class DoubleCoinsPopup : GUIPopup
{
	#region ================= PUBLIC PROPERTIES

	#endregion
	#region ================= SERIALIZED FIELDS

	[SerializeField] private tk2dSprite coinsSprite;
	[SerializeField] private tk2dUIItem buyDiscountButton;
	[SerializeField] private tk2dUIItem buyButton;
	[SerializeField] private GUILabelPrice priceLabel;
	[SerializeField] private GUILabelPrice discountLabel;
	[SerializeField] private GUILabelPrice discountOldPriceLabel;
     
	#endregion
	#region ================= NON-SERIALIZED FIELDS

	/// <summary>
	/// Each is cached on the first non-null lookup. A null result is looked up again on every
	/// access.
	/// </summary>
	private StoreItemOffer cachedStoreOfferX2;
	private StoreItemOffer cachedStoreOfferX2Sale;

	private ParticleSystemHandler activeSystem;

	#endregion
	#region ================= PROPERTIES

	private StoreItemOffer CachedStoreOfferX2
	{
		get
		{
			if (cachedStoreOfferX2 == null)
			{
				cachedStoreOfferX2 = SingletonMonoBehaviour<ProposalManager>.Instance.CachedOfferX2;
			}

			return cachedStoreOfferX2;
		}
	}

	private StoreItemOffer CachedStoreOfferX2Sale
	{
		get
		{
			if (cachedStoreOfferX2Sale == null)
			{
				cachedStoreOfferX2Sale = SingletonMonoBehaviour<ProposalManager>.Instance.CachedOfferSaleX2;
			}

			return cachedStoreOfferX2Sale;
		}
	}

	#endregion
	#region ================= METHODS

	protected override void OnEnable()
	{
		base.OnEnable();

		buyDiscountButton.OnClick += BuyDiscountButton_OnClick;
		buyButton.OnClick += BuyButton_OnClick;

		if (CachedStoreOfferX2 != null)
		{
			CachedStoreOfferX2.OnPriceChanged += CachedStoreOfferX2_OnPriceChanged;
		}

		if (CachedStoreOfferX2Sale != null)
		{
			CachedStoreOfferX2Sale.OnPriceChanged += CachedStoreOfferX2Sale_OnPriceChanged;
		}
	}

	/// <summary>
	/// Handlers are removed before base.OnDisable, the reverse of OnEnable's order.
	/// </summary>
	protected override void OnDisable()
	{
		buyDiscountButton.OnClick -= BuyDiscountButton_OnClick;
		buyButton.OnClick -= BuyButton_OnClick;

		if (CachedStoreOfferX2 != null)
		{
			CachedStoreOfferX2.OnPriceChanged -= CachedStoreOfferX2_OnPriceChanged;
		}

		if (CachedStoreOfferX2Sale != null)
		{
			CachedStoreOfferX2Sale.OnPriceChanged -= CachedStoreOfferX2Sale_OnPriceChanged;
		}

		base.OnDisable();
	}

	private void Update()
	{
		if (activeSystem != null)
		{
			// Steps the effect with Time.unscaledDeltaTime, so it does not follow Time.timeScale.
			activeSystem.Simulate(Time.unscaledDeltaTime, true, false);
		}
	}

	public override void Show(Action<GUIControl> onFinished, bool immediately, float delay, bool callInvokes)
	{
		// The effect is created and started before base.Show is called, parented to the coins
		// sprite.
		activeSystem = SingletonMonoBehaviour<ParticleSystemManager>.Instance.CreateSystem("FX_Shop_CardCoins", true, Vector3.zero, Quaternion.identity, coinsSprite.transform);

		if (activeSystem != null)
		{
			activeSystem.Play(true);
		}

		SetPrice();

		// Sale mode applies only when the current sale type is X2. Any other value, including
		// none, shows the regular button.
		if (SingletonMonoBehaviour<ProposalManager>.Instance.TypeStoreSale != null &&
			SingletonMonoBehaviour<ProposalManager>.Instance.TypeStoreSale == OfferType.X2)
		{
			buyDiscountButton.gameObject.SetActive(true);
			buyButton.gameObject.SetActive(false);
		}
		else
		{
			buyDiscountButton.gameObject.SetActive(false);
			buyButton.gameObject.SetActive(true);
		}

		base.Show(onFinished, immediately, delay, callInvokes);
	}

	public override void Hide(Action<GUIControl> onFinished, bool immediately, float delay, bool callInvokes)
	{
		// Clears the reference after destroying it, so Update stops stepping the effect.
		if (activeSystem != null)
		{
			Destroy(activeSystem.gameObject);
			activeSystem = null;
		}

		base.Hide(onFinished, immediately, delay, callInvokes);
	}

	/// <summary>
	/// All three labels are written whatever the mode. For example, a regular offer priced at
	/// "2.99" fills both priceLabel and discountOldPriceLabel with that string, next to the sale
	/// price in discountLabel. Missing offers blank their labels.
	/// </summary>
	private void SetPrice()
	{
		if (CachedStoreOfferX2Sale != null)
		{
			discountLabel.SetPrice(CachedStoreOfferX2Sale.PriceString);
		}
		else
		{
			discountLabel.SetPrice(string.Empty);
		}

		if (CachedStoreOfferX2 != null)
		{
			priceLabel.SetPrice(CachedStoreOfferX2.PriceString);
			discountOldPriceLabel.SetPrice(CachedStoreOfferX2.PriceString);
		}
		else
		{
			priceLabel.SetPrice(string.Empty);
			discountOldPriceLabel.SetPrice(string.Empty);
		}
	}

	#endregion
	#region ================= EVENT MANAGEMENT

	private void BuyButton_OnClick()
	{
		SingletonMonoBehaviour<AudioManager>.Instance.PlaySingleAudioWithKey("ButtonPress2");

		if (CachedStoreOfferX2 != null)
		{
			// Input stays blocked until Buy reports back. It is re-enabled on both outcomes, and
			// only a success refreshes offer analytics, logs the event with minutes played and
			// packs completed, and hides.
			GUIManager.InputDisable(this);
			CachedStoreOfferX2.Buy((bool result) =>
			{
				GUIManager.InputEnable(this);
				if (result)
				{
					SingletonMonoBehaviour<ShopManager>.Instance.RefreshOfferAnalytics();

					string analyticsEventKey = "Buy_double_coins_pack";
					Dictionary<string, object> analyticsEventParams = new Dictionary<string, object>();
					analyticsEventParams.Add("minutes_in_game", SingletonMonoBehaviour<StatisticsManager>.Instance.TotalGameMinutes);
					analyticsEventParams.Add("packs_complete", SingletonMonoBehaviour<StatisticsManager>.Instance.PacksComplete);
					UnityEngine.Analytics.Analytics.CustomEvent(analyticsEventKey, analyticsEventParams);

					Hide();
				}
			});
		}
	}

	/// <summary>
	/// Same flow as BuyButton_OnClick for the sale offer, under its own analytics key.
	/// </summary>
	private void BuyDiscountButton_OnClick()
	{
		SingletonMonoBehaviour<AudioManager>.Instance.PlaySingleAudioWithKey("ButtonPress2");

		if (CachedStoreOfferX2Sale != null)
		{
			GUIManager.InputDisable(this);
			CachedStoreOfferX2Sale.Buy((bool result) =>
			{
				GUIManager.InputEnable(this);
				if (result)
				{
					SingletonMonoBehaviour<ShopManager>.Instance.RefreshOfferAnalytics();

					string analyticsEventKey = "Buy_SALE_double_coins_pack";
					Dictionary<string, object> analyticsEventParams = new Dictionary<string, object>();
					analyticsEventParams.Add("minutes_in_game", SingletonMonoBehaviour<StatisticsManager>.Instance.TotalGameMinutes);
					analyticsEventParams.Add("packs_complete", SingletonMonoBehaviour<StatisticsManager>.Instance.PacksComplete);
					UnityEngine.Analytics.Analytics.CustomEvent(analyticsEventKey, analyticsEventParams);

					Hide();
				}
			});
		}
	}

	/// <summary>
	/// A price change on either offer rewrites all three labels.
	/// </summary>
	private void CachedStoreOfferX2Sale_OnPriceChanged(StoreItem obj)
	{
		SetPrice();
	}

	private void CachedStoreOfferX2_OnPriceChanged(StoreItem obj)
	{
		SetPrice();
	}

	#endregion
}
