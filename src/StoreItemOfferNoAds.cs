using UnityEngine;

public class StoreItemOfferNoAds : StoreItemOffer
{
	[SerializeField]
	private int coinsAdd;

	public override OfferType TypeOffer
	{
		get { return OfferType.NoAds; }
	}

	public int CoinsAdd
	{
		get { return coinsAdd; }
	}

	public override void OpenShopItem()
	{
		bool bought = Bought;
		base.OpenShopItem();
		if (!bought)
		{
			SingletonMonoBehaviour<StatisticsManager>.Instance.Coins += coinsAdd;
		}
	}
}
