// A consumable: every purchase adds premium chests, and it never counts as bought.
public class StoreItemPremiumChestItem : StoreItemOffer
{
	public override bool Bought
	{
		get { return false; }
	}

	public override bool CanBuyOffer
	{
		get { return SingletonMonoBehaviour<ShopManager>.Instance.PremiumChest.GetRewardsCount() > 0; }
	}

	public int ChestsCount
	{
		get { return TypeOffer == OfferType.PremiumChest_x10 ? 10 : TypeOffer == OfferType.PremiumChest_x5 ? 5 : 1; }
	}

	public override void OpenShopItem()
	{
		StatisticsManager.PremiumChestCount += ChestsCount;
		SingletonMonoBehaviour<ProposalManager>.Instance.SetPremiumChestCornerProposal();
	}
}
