public class RouletteReward
{
	public RouletteRewardType rewardType;
	public int coins;
	public string characterID;

	public RouletteReward(RouletteRewardType rewardType, int coins, string characterID)
	{
		this.rewardType = rewardType;
		this.coins = coins;
		this.characterID = characterID;
	}

	public string WinDescription()
	{
		switch (rewardType)
		{
			case RouletteRewardType.PremiumCharacter:
				return LocalisationManager.LocalizedStringOrSource("ui.roulette.win.character");
			case RouletteRewardType.UpgradeCharacter:
				return LocalisationManager.LocalizedStringOrSource("ui.roulette.win.upgrade");
			default:
				return string.Format("+{0} {1}", coins, LocalisationManager.LocalizedStringOrSource("ui.roulette.win.coins"));
		}
	}
}
