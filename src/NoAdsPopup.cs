using System;
using UnityEngine;

// The no-ads offer (PopupType.NoAds): its buy button buys OfferType.NoAds through the store.
public class NoAdsPopup : GUIPopup
{
	#region ================= SERIALIZED FIELDS

	[SerializeField] private tk2dUIItem buyButton;
	[SerializeField] private GUILabelPrice priceLabel;
	[SerializeField] private tk2dTextMesh coinsLabel;

	#endregion
	#region ================= NON-SERIALIZED FIELDS

	private StoreItemOfferNoAds cachedStoreOfferNoAds;

	#endregion
	#region ================= PROPERTIES

	private StoreItemOfferNoAds CachedStoreOfferNoAds
	{
		get
		{
			if (cachedStoreOfferNoAds == null)
			{
				cachedStoreOfferNoAds = SingletonMonoBehaviour<ShopManager>.Instance.StoreItemsOffers.Find(obj => obj.TypeOffer == OfferType.NoAds) as StoreItemOfferNoAds;
			}

			return cachedStoreOfferNoAds;
		}
	}

	#endregion
	#region ================= METHODS

	protected override void OnEnable()
	{
		base.OnEnable();

		buyButton.OnClick += BuyButton_OnClick;

		if (CachedStoreOfferNoAds != null)
		{
			CachedStoreOfferNoAds.OnPriceChanged += CachedStoreOfferNoAds_OnPriceChanged;
		}
	}

	protected override void OnDisable()
	{
		buyButton.OnClick -= BuyButton_OnClick;

		if (CachedStoreOfferNoAds != null)
		{
			CachedStoreOfferNoAds.OnPriceChanged -= CachedStoreOfferNoAds_OnPriceChanged;
		}

		base.OnDisable();
	}

	public override void Show(Action<GUIControl> onFinished, bool immediately, float delay, bool callInvokes)
	{
		SetPrice();

		if (CachedStoreOfferNoAds != null)
		{
			coinsLabel.text = "+" + CachedStoreOfferNoAds.CoinsAdd;
		}

		base.Show(onFinished, immediately, delay, callInvokes);
	}

	private void SetPrice()
	{
		priceLabel.SetPrice(CachedStoreOfferNoAds != null ? CachedStoreOfferNoAds.PriceString : string.Empty);
	}

	#endregion
	#region ================= EVENT MANAGEMENT

	private void BuyButton_OnClick()
	{
		SingletonMonoBehaviour<AudioManager>.Instance.PlaySingleAudioWithKey("ButtonPress2");

		if (CachedStoreOfferNoAds != null)
		{
			GUIManager.InputDisable(this);
			CachedStoreOfferNoAds.Buy((bool result) =>
			{
				GUIManager.InputEnable(this);
				if (result)
				{
					SingletonMonoBehaviour<ShopManager>.Instance.RefreshOfferAnalytics();
					Hide();
				}
			});
		}
	}

	private void CachedStoreOfferNoAds_OnPriceChanged(StoreItem obj)
	{
		SetPrice();
	}

	#endregion
}
