using System.Linq;

public static class StringExtension
{
	public static string RemoveCharsControl(string value)
	{
		return value == null ? null : new string(value.Where(c => !char.IsControl(c)).ToArray());
	}
}
