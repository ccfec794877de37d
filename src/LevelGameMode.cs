public static class LevelGameMode
{
	public const GameMode Tutorial = GameMode.Tutorial;
}
