public enum MultiplayerLevelPackID
{
	multiplayer_city
}
