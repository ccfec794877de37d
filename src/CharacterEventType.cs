public enum CharacterEventType
{
	None,
	Dead,
	Finished
}
