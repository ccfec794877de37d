public enum SpecialDailyType
{
	NoSpecial,
	First,
	Second,
	Third
}
