public enum GameMode
{
	None,
	Company,
	Tutorial,
	Multiplayer,
	SinglePlayer
}
