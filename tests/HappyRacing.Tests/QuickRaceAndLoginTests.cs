using System;
using System.IO;
using System.Linq;
using HappyRacingStart;
using UnityEngine;
using Xunit;

// The quick race against a recorded ghost from the server, and signing in again from the Login popup.
public class QuickRaceAndLoginTests
{
	private readonly Commands commands = new Commands(TextWriter.Null);

	private static GameServer.Server Boot(string prefs)
	{
		EngineHost.Reset();
		CustomPlayerPrefs.Save();
		string data = Path.Combine(Path.GetTempPath(), "hr-quick-" + Guid.NewGuid());
		Directory.CreateDirectory(data);
		File.WriteAllText(Path.Combine(data, "PlayerPrefs.json"), "{\"Tutorial_Pass_Phase1\":\"1\",\"Tutorial_Pass_Phase2\":\"1\",\"Tutorial_Pass_Phase3\":\"1\"" + prefs + "}");
		Environment.SetEnvironmentVariable("HAPPYRACING_DATA", data);
		GameServer.Server server = GameServer.Server.Start();
		Environment.SetEnvironmentVariable("HAPPYRACING_SERVER", server.Url);
		Scene.Build();
		Commands.Frames(120);
		return server;
	}

	[Fact]
	public void QuickRaceAgainstAGhostRunsToItsResultAndUploadsTheOwnGhost()
	{
		GameServer.Server server = Boot(string.Empty);
		try
		{
			// another player's finished ghost of each level, on the server
			Character racer = CharacterManager.Instance.CreateCharacter(CharacterID.Hipster);
			Recorder.Instance.StartRecord(racer, "multiplayer_1");
			Recorder.Instance.StopRecord(true);
			UnityEngine.Object.Destroy(racer.gameObject);
			lock (server.Data)
			{
				server.Data.Users.Add(new GameServer.ServerData.User { Id = "ghost", Nickname = "Ghost", CountryCode = "DE" });
				foreach (string level in new[] { "multiplayer_1", "multiplayer_2" })
				{
					server.Data.Tracks.Add(new GameServer.ServerData.Track { Id = level, Owner = "ghost", Level = level, Character = CharacterID.Hipster, Time = 1000, File = Recorder.Instance.RecordData });
				}
			}
			bool? signedIn = null;
			NetworkUserManager.Instance.TryAutologinUserWithGamecenter(result => signedIn = result);
			Assert.True(ShopAndNetworkTests.Pump(() => signedIn == true, 10000));

			GUIManager.ShowNextScreen(ScreenType.VersusScreen);
			MultiplayerRoom room = MultiplayerGameManager.Instance.Room;
			Assert.True(ShopAndNetworkTests.Pump(() => LevelManager.Instance.CurrentLevel is MultiplayerLevel level && level.IsActiveLevel, 10000));
			Assert.Equal(2, room.MaxPlayersCount);
			Assert.Equal("Ghost", room.GetUserInformation(1).userName);
			Commands.Frames(60);
			commands.Run("touch FinishPlatform Body");
			GameServer.ServerData.User user = server.Data.Users.Single(u => u.Id != "ghost");
			Assert.True(ShopAndNetworkTests.Pump(() => GUIManager.ActiveScreen.Type == ScreenType.ResultMultiplayer && server.Data.Tracks.Count == 3 && user.Rating != 0, 10000));
			Assert.Equal(2, room.GetUserInformation(room.CurrentID).place);
			Assert.Equal(server.Data.RewardPoints[1], user.Rating);
			Assert.Equal(LevelManager.Instance.CurrentLevelID, server.Data.Tracks[2].Level);
			Assert.Equal(user.Id, server.Data.Tracks[2].Owner);
		}
		finally
		{
			Environment.SetEnvironmentVariable("HAPPYRACING_SERVER", null);
			server.Stop();
		}
	}

	// Races in a row alternate between the multiplayer pack's two levels.
	[Fact]
	public void SecondQuickRaceInASessionRacesTheOtherLevel()
	{
		GameServer.Server server = Boot(",\"Levels_Pass\":\"5\"");
		try
		{
			Run("click buttonBackground", "frames 30", "click buttonOnlineRace");
			Assert.True(Ready(() => GUIManager.ActivePopup != null && GUIManager.ActivePopup.TypePopup == PopupType.EnterNickname));
			Run("click buttonOk");
			Assert.True(Ready(() => GUIManager.ActivePopup == null && NetworkUserManager.Instance.CurrentNetworkUser != null));
			string first = null;
			for (int race = 0; race < 2; race++)
			{
				Run("click buttonOnlineRace");
				Assert.True(Ready(() => GUIManager.ActiveScreen.Type == ScreenType.Shop));
				Run("click buttonChoose");
				Assert.True(ShopAndNetworkTests.Pump(() => LevelManager.Instance.CurrentLevel is MultiplayerLevel level && level.IsActiveLevel, 20000));
				Assert.NotEqual(first, first = LevelManager.Instance.CurrentLevelID);
				Run("touch FinishPlatform Body");
				Assert.True(Ready(() => GUIManager.ActiveScreen.Type == ScreenType.ResultMultiplayer));
				Run("click buttonSkip");
				Assert.True(Ready(() => GUIManager.ActiveScreen.Type == ScreenType.Main));
				Run("click buttonLater");
			}
		}
		finally
		{
			Environment.SetEnvironmentVariable("HAPPYRACING_SERVER", null);
			server.Stop();
		}
	}

	private void Run(params string[] lines)
	{
		foreach (string line in lines)
		{
			commands.Run(line);
		}
	}

	// Frames until the state is reached and the GUI takes input again.
	private static bool Ready(Func<bool> state)
	{
		return ShopAndNetworkTests.Pump(() => state() && GUIManager.IsInputEnabled, 10000);
	}

	[Fact]
	public void RefusedTokenSignsInAgainFromTheLoginPopup()
	{
		GameServer.Server server = Boot(",\"Is_Nickname_Selected\":\"1\",\"network_user_token_access\":\"refused\",\"network_user_token_refresh\":\"refused\"");
		try
		{
			commands.Run("click buttonBackground");
			Commands.Frames(30);
			commands.Run("click buttonOnlineRace");
			Assert.True(ShopAndNetworkTests.Pump(() => GUIManager.ActivePopup != null && GUIManager.ActivePopup.TypePopup == PopupType.Login && GUIManager.IsInputEnabled, 10000));
			commands.Run("click buttonDeviceLogin");
			Assert.True(ShopAndNetworkTests.Pump(() => GUIManager.ActiveScreen.Type == ScreenType.Shop, 10000));
			Assert.NotNull(NetworkUserManager.Instance.CurrentNetworkUser);
			Assert.NotEqual("refused", CustomPlayerPrefs.GetString("network_user_token_access"));
		}
		finally
		{
			Environment.SetEnvironmentVariable("HAPPYRACING_SERVER", null);
			server.Stop();
		}
	}
}
