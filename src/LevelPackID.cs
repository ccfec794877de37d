public enum LevelPackID
{
	easy_city,
	killing_floors
}
