public enum ChainedAchievmentType
{
	HumanTorch,
	Headless,
	Multiplayer,
	Friendship
}
