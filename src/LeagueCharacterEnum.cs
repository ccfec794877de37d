public enum LeagueCharacterEnum
{
	None,
	Silver,
	Gold,
	Platina
}
