using System;
using System.IO;
using System.Linq;
using HappyRacingStart;
using UnityEngine;
using Xunit;

public class StartTests
{
	private readonly StringWriter output = new StringWriter();
	private readonly Commands commands;

	public StartTests()
	{
		commands = new Commands(output);
	}

	// The saw's blade cuts, the spiked stone's spikes pierce.
	[Fact]
	public void SawBladeAndSpikedStoneHaveTheCollidersTheirCodeExpects()
	{
		Boot();
		Ragdoll rider = Play("level_1_1").MainRagdoll;
		Run("touch CircularSaw Head", "touch SpikedStone ArmLeft");
		Assert.True(Part(rider, "Head").IsDestroyed);
		Assert.True(Part(rider, "ArmLeft").IsDestroyed);
	}

	// Every part, each joined to the part above it; a torn-off arm takes its forearm along.
	[Fact]
	public void RiderHasEveryPartJoinedToItsParentAndLosesALimbWithWhatHangsOnIt()
	{
		Boot();
		Ragdoll rider = Play("level_1_1").MainRagdoll;
		Assert.Equal(7, rider.CachedPartsList.Select(p => p.PartType).Distinct().Count());
		Assert.All(rider.CachedPartsList.Where(p => p != rider.Body), p => Assert.Equal(p.transform.parent.GetComponent<CharacterPart>().Body, Assert.Single(p.CachedNecessaryJoints).connectedBody));
		CharacterPart arm = Part(rider, "ArmLeft"), forearm = Part(rider, "ForearmLeft");
		arm.ApplyDamage(Damage.Create(100f, Damage.DamageType.Cut, Vector2.zero, Vector2.up));
		Run("frames 5");
		Assert.DoesNotContain(arm, rider.CachedPartsList);
		Assert.DoesNotContain(forearm, rider.CachedPartsList);
		Assert.Contains(Part(rider, "ArmRight"), rider.CachedPartsList);
	}

	// The Game screen stays loaded while paused, so the race goes on after Resume.
	[Fact]
	public void ResumeAfterPauseGoesOnWithTheRace()
	{
		Boot();
		Play("level_1_1");
		Run("frames 60", "click buttonPause", "frames 60", "click buttonResume", "frames 120");
		Level level = LevelManager.Instance.CurrentLevel;
		float result = level.LevelResult;
		Run("frames 60");
		Assert.Equal(ScreenType.Game, GUIManager.ActiveScreen.Type);
		Assert.False(GameManager.Instance.IsGamePaused);
		Assert.Equal(result + 1f, level.LevelResult, 1);
	}

	// A locked secret card shows no buttons; a click buys on the card in view (Daddy, left of the tutorial's Mim).
	[Fact]
	public void ShopCardButtonsSitUnderTheirLayoutersAndAClickReachesTheCardInView()
	{
		Boot(",\"Coins\":\"5000\"");
		Run("click buttonBackground", "frames 30", "click buttonChallenge", "frames 120");
		GUIShopCard secret = UnityEngine.Object.FindObjectsOfType<GUIShopCard>().Single(c => ((GUILayouter)Scene.Get(c, "secretCharacterLayouter")).gameObject.activeSelf);
		Assert.Empty(secret.GetComponentsInChildren<tk2dUIItem>());
		Run("click buttonPrevious", "frames 30", "click buttonBuyCoins", "frames 120");
		Assert.True(ShopManager.Instance.StoreItemsCharacters.Find(c => c.CharacterID == CharacterID.Daddy).CanChoose);
		Assert.Equal(4000, StatisticsManager.Instance.Coins);
	}

	// The proposal corner's button is reached; a click refused by the input lock is reported.
	[Fact]
	public void ClickReachesTheProposalCornerAndSaysWhenInputIsLocked()
	{
		Boot();
		Run("click buttonBackground", "frames 30");
		GUIManager.InputDisable(this);
		Run("click buttonProposal");
		Assert.Contains("click buttonProposal refused: GUI input is locked", output.ToString());
		GUIManager.InputEnable(this);
		Run("click buttonProposal", "frames 120");
		Assert.Equal(ScreenType.DailyGift, GUIManager.ActiveScreen.Type);
	}

	// NAME#N names the second trigger; the finish takes the player's rider, not the CharacterObstacle's ragdoll.
	[Fact]
	public void TouchNamesWhichObjectAndPrefersThePlayersRider()
	{
		Boot(",\"Level_Open_Status_level_1_2\":\"1\"");
		Play("level_1_2");
		TutorialTrigger[] triggers = LevelManager.Instance.CurrentLevel.LevelObjects.OfType<TutorialTrigger>().ToArray();
		Run("touch TutorialTrigger#2 VehicleBody");
		Assert.False((bool)Scene.Get(triggers[0], "triggered"));
		Assert.True((bool)Scene.Get(triggers[1], "triggered"));
		Run("touch FinishPlatform Body", "frames 600");
		Assert.True(LevelManager.Instance.IsLevelFinished);
	}

	// The rider carried onto a mine is blown apart; the app going to the background pauses the race
	// (its timer stands still until Resume).
	[Fact]
	public void MoveCarriesTheRiderIntoAMinesBlastAndBackgroundPausesTheRace()
	{
		Boot();
		Ragdoll rider = Play("level_1_1").MainRagdoll;
		Level level = LevelManager.Instance.CurrentLevel;
		Run("frames 60", "background", "foreground");
		float result = level.LevelResult;
		Run("frames 180");
		Assert.Equal(ScreenType.Pause, GUIManager.ActiveScreen.Type);
		Assert.Equal(result, level.LevelResult);
		Run("click buttonResume", "frames 120", "move Body LandMine", "touch LandMine Body", "frames 60");
		Assert.True(Part(rider, "Head").IsDestroyed);
	}

	// A new nickname typed into the nickname popup reaches the server; a refused one shows the
	// something-went-wrong message, whose close reopens the popup.
	[Fact]
	public void RefusedNicknameReopensThePopupAndATypedOneIsSentToTheServer()
	{
		GameServer.Server server = GameServer.Server.Start(0);
		Environment.SetEnvironmentVariable("HAPPYRACING_SERVER", server.Url);
		try
		{
			Boot();
			Run("click buttonBackground", "frames 30", "click buttonOnlineRace");
			Assert.True(ShopAndNetworkTests.Pump(() => Shown(PopupType.EnterNickname)));
			Run("type", "click buttonOk");
			Assert.True(ShopAndNetworkTests.Pump(() => Shown(PopupType.MessagePopup)));
			Run("click buttonClose");
			Assert.True(ShopAndNetworkTests.Pump(() => Shown(PopupType.EnterNickname)));
			Run("type Racer_42", "click buttonOk");
			Assert.True(ShopAndNetworkTests.Pump(() => NetworkUserManager.Instance.CurrentUserNickname == "Racer_42"));
		}
		finally
		{
			Environment.SetEnvironmentVariable("HAPPYRACING_SERVER", null);
			server.Stop();
		}
	}

	// Message popups asked for while one is shown follow it in turn, each with its own message; a repeat of the
	// message that waits is dropped.
	[Fact]
	public void MessagesAskedForWhileOneIsShownFollowItEachWithItsOwnMessage()
	{
		Boot();
		Run("click buttonBackground", "frames 30");
		GUIManager.ShowMessagePopup(MessagePopup.MessageType.ConnectionLost);
		GUIManager.ShowMessagePopup(MessagePopup.MessageType.SomethingWentWrong);
		GUIManager.ShowMessagePopup(MessagePopup.MessageType.SomethingWentWrong);
		GUIManager.ShowMessagePopup(MessagePopup.MessageType.ParallelEnter);
		foreach (MessagePopup.MessageType message in new[] { MessagePopup.MessageType.ConnectionLost, MessagePopup.MessageType.SomethingWentWrong, MessagePopup.MessageType.ParallelEnter })
		{
			Assert.True(ShopAndNetworkTests.Pump(() => Shown(PopupType.MessagePopup) && ((MessagePopup)GUIManager.ActivePopup).Message == message), message.ToString());
			Run("click buttonClose");
		}
		Assert.True(ShopAndNetworkTests.Pump(() => GUIManager.ActivePopup == null));
	}

	private static bool Shown(PopupType popup)
	{
		return GUIManager.ActivePopup != null && GUIManager.ActivePopup.TypePopup == popup && tk2dUIManager.Instance.InputEnabled;
	}

	private void Run(params string[] lines)
	{
		foreach (string line in lines)
		{
			commands.Run(line);
		}
	}

	// A fresh data folder with the tutorial passed, three levels won and the given extra prefs.
	private void Boot(string prefs = "")
	{
		EngineHost.Reset();
		CustomPlayerPrefs.Save();
		string data = Path.Combine(Path.GetTempPath(), "hr-start-" + Guid.NewGuid());
		Directory.CreateDirectory(data);
		File.WriteAllText(Path.Combine(data, "PlayerPrefs.json"), "{\"Tutorial_Pass_Phase1\":\"1\",\"Tutorial_Pass_Phase2\":\"1\",\"Tutorial_Pass_Phase3\":\"1\",\"Levels_Pass\":\"3\"" + prefs + "}");
		Environment.SetEnvironmentVariable("HAPPYRACING_DATA", data);
		Scene.Build();
		Run("frames 120");
	}

	// Starts the level as its button does, closes the offer popup and gives gas.
	private Character Play(string levelID)
	{
		LevelManager.Instance.CurrentLevelID = levelID;
		GameManager.Instance.StartGame();
		Run("frames 300", "click buttonClose", "frames 30", "down buttonMoveRight", "frames 1");
		return LevelManager.Instance.CurrentLevel.LevelCharacter;
	}

	private static CharacterPart Part(Ragdoll rider, string name)
	{
		return rider.GetComponentsInChildren<CharacterPart>().Single(p => p.name == name);
	}
}
