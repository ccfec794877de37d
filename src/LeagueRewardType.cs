public enum LeagueRewardType
{
	ChallengePack,
	Chest,
	Gold,
	MultiplayerPack
}
