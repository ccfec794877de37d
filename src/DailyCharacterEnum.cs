public static class DailyCharacterEnum
{
	public const SpecialDailyType First = SpecialDailyType.First;
	public const SpecialDailyType Second = SpecialDailyType.Second;
	public const SpecialDailyType Third = SpecialDailyType.Third;
}
