public enum PlayerInfo
{
	None,
	Dead,
	Win
}
