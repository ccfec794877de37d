public enum Mode : short
{
	AuthorizationSuccess = 48,
	SyncConnections = 49,
	StartCreatingLevel = 50,
	LevelCreatedSuccess = 51,
	StartRace = 52,
	PlayerInformation = 53,
	MovementMessage = 54,
	ChangeLevel = 55,
	CusromError = 60,
	Ready = 62,
	BreakJoint = 69,
	CharacterEvent = 70,
	Respawn = 71,
	SetFireMessage = 74,
	StopFireMessage = 75,
	ChangeCharacter = 76
}
