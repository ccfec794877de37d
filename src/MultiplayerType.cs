public enum MultiplayerType
{
	None,
	Single,
	Record,
	WiFi,
	Tutorial
}
