using System.IO;
using HappyRacingStart;
using Xunit;

public class StartTests
{
	[Fact]
	public void FramesThenPrefsPrintsSavedPrefs()
	{
		StringWriter output = new StringWriter();
		Commands commands = new Commands(output);
		CustomPlayerPrefs.SetInt("Control_Type", 1);
		CustomPlayerPrefs.Save();
		commands.Run("frames 10");
		commands.Run("prefs");
		Assert.Contains("Control_Type = 1", output.ToString());
	}
}
