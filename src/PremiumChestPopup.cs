using System;
using UnityEngine;

// The premium chests offer (PopupType.PremiumChest): buys 1, 5 or 10 chests through the store; once paid, the first
// chest opens in the roulette as the proposal corner's premium chest does.
public class PremiumChestPopup : GUIPopup
{
	#region ================= SERIALIZED FIELDS

	[SerializeField] private tk2dUIItem buyX1Button;
	[SerializeField] private tk2dUIItem buyX5Button;
	[SerializeField] private tk2dUIItem buyX10Button;
	[SerializeField] private GUILabelPrice priceX1Label;
	[SerializeField] private GUILabelPrice priceX5Label;
	[SerializeField] private GUILabelPrice priceX10Label;

	#endregion
	#region ================= PROPERTIES

	private StoreItemPremiumChest PremiumChest
	{
		get { return SingletonMonoBehaviour<ShopManager>.Instance.PremiumChest; }
	}

	#endregion
	#region ================= METHODS

	protected override void OnEnable()
	{
		base.OnEnable();

		buyX1Button.OnClick += BuyX1Button_OnClick;
		buyX5Button.OnClick += BuyX5Button_OnClick;
		buyX10Button.OnClick += BuyX10Button_OnClick;
	}

	protected override void OnDisable()
	{
		buyX1Button.OnClick -= BuyX1Button_OnClick;
		buyX5Button.OnClick -= BuyX5Button_OnClick;
		buyX10Button.OnClick -= BuyX10Button_OnClick;

		base.OnDisable();
	}

	public override void Show(Action<GUIControl> onFinished, bool immediately, float delay, bool callInvokes)
	{
		buyX1Button.gameObject.SetActive(PremiumChest.IsPremiumChestOfferX1Available);
		buyX5Button.gameObject.SetActive(PremiumChest.IsPremiumChestOfferX5Available);
		buyX10Button.gameObject.SetActive(PremiumChest.IsPremiumChestOfferX10Available);
		priceX1Label.SetPrice(PremiumChest.CahedPremiumChest_x1.PriceString);
		priceX5Label.SetPrice(PremiumChest.CachedPremiumChest_x5.PriceString);
		priceX10Label.SetPrice(PremiumChest.CachedPremiumChest_x10.PriceString);

		base.Show(onFinished, immediately, delay, callInvokes);
	}

	private void Buy(StoreItemPremiumChestItem chest)
	{
		SingletonMonoBehaviour<AudioManager>.Instance.PlaySingleAudioWithKey("ButtonPress2");

		GUIManager.InputDisable(this);
		chest.Buy((bool result) =>
		{
			GUIManager.InputEnable(this);
			if (result)
			{
				SingletonMonoBehaviour<ShopManager>.Instance.RefreshOfferAnalytics();
				Hide();
				SingletonMonoBehaviour<RouletteManager>.Instance.OpenChest(RouletteChestType.Premium);
				StatisticsManager.PremiumChestCount--;
			}
		});
	}

	#endregion
	#region ================= EVENT MANAGEMENT

	private void BuyX1Button_OnClick()
	{
		Buy(PremiumChest.CahedPremiumChest_x1);
	}

	private void BuyX5Button_OnClick()
	{
		Buy(PremiumChest.CachedPremiumChest_x5);
	}

	private void BuyX10Button_OnClick()
	{
		Buy(PremiumChest.CachedPremiumChest_x10);
	}

	#endregion
}
