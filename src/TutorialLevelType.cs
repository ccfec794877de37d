public enum TutorialLevelType
{
	Single,
	Multiplayer
}
