public enum OfferType
{
	Starter,
	VIP,
	X2,
	Levels,
	NoAds,
	PremiumChest_x1,
	PremiumChest_x5,
	PremiumChest_x10
}
