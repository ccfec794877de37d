using UnityEngine;

public class StoreItemOffer : StoreItem
{
	#region Inspector
	[SerializeField]
	private OfferType typeOffer;
	#endregion

	#region Properties
	public virtual OfferType TypeOffer
	{
		get { return typeOffer; }
	}

	public virtual bool CanBuyOffer
	{
		get { return !Bought; }
	}
	#endregion

	#region Methods
	// Grants what the offer's type gives; calling it again grants nothing more.
	public override void OpenShopItem()
	{
		base.OpenShopItem();
		StatisticsManager statistics = SingletonMonoBehaviour<StatisticsManager>.Instance;
		switch (TypeOffer)
		{
			case OfferType.VIP:
				foreach (StoreItemCharacter character in SingletonMonoBehaviour<ShopManager>.Instance.StoreItemsCharacters)
				{
					if (character != null && character.IsPremium)
					{
						character.OpenShopItem();
					}
				}
				statistics.IsVIP = true;
				statistics.IsNoADSEnable = true;
				break;
			case OfferType.X2:
				statistics.IsDoubleCoins = true;
				break;
			case OfferType.Levels:
				foreach (LevelsPack pack in SingletonMonoBehaviour<LevelManager>.Instance.Packs)
				{
					pack.IsAllOpenPack = true;
				}
				break;
			case OfferType.NoAds:
				statistics.IsNoADSEnable = true;
				break;
		}
	}
	#endregion
}
