using System;

public class FlatoutLevelsPack : LevelsPack
{
	private GameMode packGameMode;

	public FlatoutLevelsPack(string packsDescription) : base(packsDescription, 0)
	{
		packGameMode = (GameMode)Enum.Parse(typeof(GameMode), packId, true);
	}

	public GameMode PackGameMode
	{
		get { return packGameMode; }
	}
}
