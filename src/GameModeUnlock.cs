namespace MenuController
{
	public static class GameModeUnlock
	{
		public const int LEVELS_TO_UNLOCK_CHALLENGE = 3;
		public const int LEVELS_TO_UNLOCK_FRIEND_RACE = 5;
	}
}
