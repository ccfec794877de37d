public enum RouletteRewardType
{
	Coins1,
	Coins2,
	Coins3,
	Coins4,
	PremiumCharacter,
	UpgradeCharacter
}
