using System;
using System.IO;
using HappyRacingStart;
using UnityEngine;
using Xunit;

public class BootTests
{
	private static void Boot(bool tutorialPassed)
	{
		EngineHost.Reset();
		CustomPlayerPrefs.Save();
		string data = Path.Combine(Path.GetTempPath(), "hr-boot-" + Guid.NewGuid());
		Directory.CreateDirectory(data);
		if (tutorialPassed)
		{
			File.WriteAllText(Path.Combine(data, "PlayerPrefs.json"), "{\"Tutorial_Pass_Phase1\":\"1\",\"Tutorial_Pass_Phase2\":\"1\",\"Tutorial_Pass_Phase3\":\"1\"}");
		}
		Environment.SetEnvironmentVariable("HAPPYRACING_DATA", data);
		Scene.Build();
		Commands.Frames(120);
	}

	[Fact]
	public void BootShowsTheTutorialFirstAndTheMainMenuOnceItIsPassed()
	{
		Boot(false);
		Assert.Equal(ScreenType.Game, GUIManager.ActiveScreen.Type);
		Assert.Equal(GameMode.Tutorial, LevelManager.Instance.CurrentGameMode);
		Boot(true);
		Assert.Equal(ScreenType.Menu, GUIManager.ActiveScreen.Type);
		StringWriter output = new StringWriter();
		new Commands(output).Run("screen");
		Assert.Contains("button buttonOnlineRace", output.ToString());
	}

	[Fact]
	public void ScreensKeepTheirHistoryAndInputLocksByOwner()
	{
		Boot(true);
		GUIManager.ShowNextScreen(ScreenType.Settings);
		Commands.Frames(120);
		Assert.Equal(ScreenType.Settings, GUIManager.ActiveScreen.Type);
		GUIManager.ShowPreviousScreen();
		Commands.Frames(120);
		Assert.Equal(ScreenType.Menu, GUIManager.ActiveScreen.Type);
		object first = new object(), second = new object();
		GUIManager.InputDisable(first);
		GUIManager.InputDisable(second);
		GUIManager.InputEnable(first);
		Assert.False(tk2dUIManager.Instance.InputEnabled);
		GUIManager.InputEnable(second);
		Assert.True(tk2dUIManager.Instance.InputEnabled);
	}

	[Fact]
	public void PopupsQueueAndShowOneAtATime()
	{
		Boot(true);
		bool firstClosed = false;
		GUIManager.ShowPopup(PopupType.NoInternet, popup => firstClosed = true);
		GUIManager.ShowPopup(PopupType.Rate);
		Commands.Frames(60);
		Assert.Equal(PopupType.NoInternet, GUIManager.ActivePopup.TypePopup);
		Assert.Single(UnityEngine.Object.FindObjectsOfType<GUIPopup>());
		new Commands(TextWriter.Null).Run("click buttonClose");
		Commands.Frames(60);
		Assert.True(firstClosed);
		Assert.Equal(PopupType.Rate, GUIManager.ActivePopup.TypePopup);
		Assert.Single(UnityEngine.Object.FindObjectsOfType<GUIPopup>());
	}
}
