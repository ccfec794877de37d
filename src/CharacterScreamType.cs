public enum CharacterScreamType
{
	None,
	Male,
	Female
}
