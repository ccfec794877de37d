public enum RagdollType
{
	None,
	Secondary,
	MainCharacter
}
