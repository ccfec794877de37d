public enum RewardType
{
	Upgrade,
	Character
}
