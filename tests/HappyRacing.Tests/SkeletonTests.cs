using System;
using System.IO;
using HappyRacingStart;
using UnityEngine;
using Xunit;

// The GUI's skeletons go on while the game is paused, and raise each event in its own animation;
// the roulette's spin raises its events too.
public class SkeletonTests
{
	private readonly Commands commands = new Commands(TextWriter.Null);

	private void Boot(bool tutorialPassed)
	{
		EngineHost.Reset();
		CustomPlayerPrefs.Save();
		Environment.SetEnvironmentVariable("HAPPYRACING_DATA", Path.Combine(Path.GetTempPath(), "hr-" + Guid.NewGuid()));
		foreach (string phase in new[] { "1", "2", "3" })
		{
			CustomPlayerPrefs.SetBool("Tutorial_Pass_Phase" + phase, tutorialPassed);
		}
		Scene.Build();
		commands.Run("frames 120");
	}

	private void Run(params string[] lines)
	{
		foreach (string line in lines)
		{
			commands.Run(line);
		}
	}

	[Fact]
	public void ShopOpenedFromAPausedLevelFinishesTheChoiceAndGoesBackToTheLevel()
	{
		Boot(true);
		LevelManager.Instance.CurrentLevelID = "level_1_1";
		GameManager.Instance.StartGame();
		Run("frames 300", "click buttonClose", "frames 60", "click buttonShop", "frames 120");
		Assert.Equal(ScreenType.Shop, GUIManager.ActiveScreen.Type);
		Assert.Equal(0f, Time.timeScale);
		Run("click buttonChoose", "frames 300");
		Assert.Equal(ScreenType.Game, GUIManager.ActiveScreen.Type);
	}

	[Fact]
	public void TutorialFreeChestSpinsTheRouletteWhichPaysTheWonCoinsAndClosesToTheMenu()
	{
		Boot(false);
		Run("down buttonRight", "frames 60", "touch FinishPlatform Body", "frames 600", "click buttonOpenFreeChest", "frames 200");
		Assert.Equal(PopupType.Roulette, GUIManager.ActivePopup.TypePopup);
		int coins = StatisticsManager.Instance.Coins;
		int won = RouletteManager.Instance.CurrentRewards[RouletteManager.SLOTS_COUNT - 1].coins;
		Assert.True(won > 0);
		Run("frames 600");
		Assert.Equal(coins + won, StatisticsManager.Instance.Coins);
		Assert.Equal(ScreenType.Main, GUIManager.ActiveScreen.Type);
	}

	[Fact]
	public void SettingsTumblersGiveInputBack()
	{
		Boot(true);
		Run("click buttonSettings", "frames 120", "click buttonSound", "frames 120", "click buttonMusic", "frames 120");
		Assert.False(AudioManager.Instance.IsSoundsEnabled);
		Assert.False(AudioManager.Instance.IsMusicEnabled);
	}

	[Fact]
	public void ResultNextSwapsToTheChestWhoseCloseLeadsToTheNextLevel()
	{
		Boot(true);
		LevelManager.Instance.CurrentLevelID = "level_1_1";
		GameManager.Instance.StartGame();
		Run("frames 300", "click buttonClose", "frames 30", "down buttonMoveRight", "frames 600", "touch FinishPlatform Body", "frames 900", "click buttonLater", "frames 60", "click buttonNext", "frames 600");
		StringWriter output = new StringWriter();
		new Commands(output).Run("screen");
		Assert.DoesNotContain("button buttonNext", output.ToString());
		Run("click buttonCloseProposal", "frames 600");
		Assert.Equal("level_1_2", LevelManager.Instance.CurrentLevelID);
		Assert.Equal(ScreenType.Game, GUIManager.ActiveScreen.Type);
	}
}
