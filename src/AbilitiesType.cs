public enum AbilitiesType
{
	Armor,
	Jump,
	Balance
}
