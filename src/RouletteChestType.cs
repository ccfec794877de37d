public enum RouletteChestType
{
	Free,
	Premium,
	Tutorial,
	Video,
	Season,
	Multiplayer,
	MultiplayerYellow
}
