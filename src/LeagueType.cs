public enum LeagueType
{
	Bronze,
	Silver,
	Gold,
	Platina
}
