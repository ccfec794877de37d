public enum MultiplayerInfoStatus
{
	CurrentPlayer,
	OtherPlayer,
	WaitingPlayer
}
