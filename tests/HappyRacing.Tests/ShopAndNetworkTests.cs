using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using HappyRacingStart;
using UnityEngine;
using UnityEngine.Networking;
using Xunit;

public class ShopAndNetworkTests
{
	// CustomPlayerPrefs keeps saved-in-memory values past a change of data folder: flush them into the old one first.
	private static void Fresh()
	{
		EngineHost.Reset();
		CustomPlayerPrefs.Save();
		Environment.SetEnvironmentVariable("HAPPYRACING_DATA", Path.Combine(Path.GetTempPath(), "hr-" + Guid.NewGuid()));
	}

	private static void Boot()
	{
		Fresh();
		Scene.Build();
		EngineHost.Frames(2);
	}

	private static StoreItemCharacter Shop(string id)
	{
		return ShopManager.Instance.StoreItemsCharacters.Find(c => c.CharacterID == id);
	}

	// Runs frames with a short real sleep until done (the server answers in real time), for at most five seconds or as given.
	internal static bool Pump(Func<bool> done, int milliseconds = 5000)
	{
		Stopwatch watch = Stopwatch.StartNew();
		while (!done() && watch.ElapsedMilliseconds < milliseconds)
		{
			EngineHost.Frame();
			Thread.Sleep(1);
		}
		return done();
	}

	[Fact]
	public void CharacterIsBoughtForCoinsOnlyWithEnoughCoinsAndWhenSoldForCoins()
	{
		Boot();
		StatisticsManager stats = StatisticsManager.Instance;
		StoreItemCharacter hipster = Shop(CharacterID.Hipster);
		bool? result = null;
		stats.Coins = 499;
		hipster.BuyForCoins(r => result = r);
		Assert.False(result);
		Assert.False(hipster.CanChoose);
		Assert.Equal(499, stats.Coins);
		stats.Coins = 600;
		hipster.BuyForCoins(r => result = r);
		Assert.True(result);
		Assert.True(hipster.CanChoose);
		Assert.Equal(100, stats.Coins);
		StoreItemCharacter robot = Shop(CharacterID.RaceRobot);
		stats.Coins = 5000;
		robot.BuyForCoins(r => result = r);
		Assert.False(result);
		Assert.False(robot.Bought);
		Assert.Equal(5000, stats.Coins);
	}

	[Fact]
	public void PurchaseForMoneyFailsUnpaidAndOpensOnlyWhenPaid()
	{
		Boot();
		StoreItemCharacter robot = Shop(CharacterID.RaceRobot);
		bool? result = null;
		robot.Buy(r => result = r);
		Assert.True(Pump(() => result != null));
		Assert.False(result);
		Assert.False(robot.Bought);
		Assert.Equal(0m, StatisticsManager.Instance.SpentBucks);
		result = null;
		LLStoreManager.TestPaid = true;
		try
		{
			robot.Buy(r => result = r);
			Assert.True(Pump(() => result != null));
		}
		finally
		{
			LLStoreManager.TestPaid = false;
		}
		Assert.True(result);
		Assert.True(robot.CanChoose);
		Assert.Equal(robot.PriceTier, StatisticsManager.Instance.SpentBucks);
	}

	[Fact]
	public void OfferGrantsItsTypeOnce()
	{
		Boot();
		StatisticsManager stats = StatisticsManager.Instance;
		List<StoreItemOffer> offers = ShopManager.Instance.StoreItemsOffers;
		StoreItemOffer vip = offers.Find(o => o.TypeOffer == OfferType.VIP);
		vip.PurchaseComplete(false);
		vip.PurchaseComplete(false);
		Assert.True(stats.IsVIP && stats.IsNoADSEnable);
		Assert.True(Shop(CharacterID.RaceRobot).Bought && Shop(CharacterID.Dracula).Bought);
		Assert.False(Shop(CharacterID.Hipster).Bought);
		Assert.Equal(vip.PriceTier, stats.SpentBucks);
		Assert.False(stats.IsDoubleCoins);
		offers.Find(o => o.TypeOffer == OfferType.X2).OpenShopItem();
		Assert.True(stats.IsDoubleCoins);
		StoreItemOfferNoAds noAds = offers.OfType<StoreItemOfferNoAds>().Single();
		int coins = stats.Coins;
		noAds.OpenShopItem();
		noAds.OpenShopItem();
		Assert.Equal(coins + noAds.CoinsAdd, stats.Coins);
		Assert.False(noAds.CanBuyOffer);
	}

	[Fact]
	public void RouletteChestGrantsItsCoinsOrCharacterOnce()
	{
		Boot();
		StatisticsManager stats = StatisticsManager.Instance;
		RouletteManager roulette = RouletteManager.Instance;
		roulette.OpenChest(RouletteChestType.Free);
		RouletteReward coinsReward = roulette.CurrentRewards[RouletteManager.SLOTS_COUNT - 1];
		Assert.True(coinsReward.rewardType <= RouletteRewardType.Coins4 && coinsReward.coins > 0);
		int coins = stats.Coins;
		RouletteRewardType? granted = null;
		roulette.OpenReward(t => granted = t);
		roulette.OpenReward(t => granted = null);
		Assert.Equal(coinsReward.rewardType, granted);
		Assert.Equal(coins + coinsReward.coins, stats.Coins);
		// the default character fully upgraded: a premium chest can only win a character not owned
		stats.SetCharacterUpgradeLevel(CharacterID.Homeless, Shop(CharacterID.Homeless).MaxCharacterUpgradeLevel);
		roulette.OpenChest(RouletteChestType.Premium);
		RouletteReward characterReward = roulette.CurrentRewards[RouletteManager.SLOTS_COUNT - 1];
		Assert.Equal(RouletteRewardType.PremiumCharacter, characterReward.rewardType);
		Assert.False(Shop(characterReward.characterID).CanChoose);
		roulette.OpenReward(null);
		Assert.True(Shop(characterReward.characterID).CanChoose);
	}

	[Fact]
	public void NetworkMessagesAreWrittenAndReadBack()
	{
		MovementMessage sent = new MovementMessage { currentNumber = 7 };
		sent.multiplayerFrameDesc = new MovementMessage.MultiplayerFrameDesc { timeStamp = 123, connectionId = 2, playersCount = 1, frameTime = 1.5f };
		sent.multiplayerPlayerFrameDescs = new[] { new MovementMessage.MultiplayerPlayerFrameDesc { userID = 2, translateFrameCount = 2 } };
		sent.transformFramesDatas = new[]
		{
			new TransformFrameData { frameTime = 1.5f, transformData = new Transform2DData { x = 1f, y = -2f, rotation = 30f } },
			new TransformFrameData { frameTime = 1.5f, transformData = new Transform2DData { x = 4f, y = 5f, rotation = -90f } }
		};
		byte[] wire = sent.Pack((short)Mode.MovementMessage, 2);
		short type;
		int id;
		MovementMessage read = NetworkMessageBase.Unpack(wire, wire.Length, 5, out type, out id).Read<MovementMessage>();
		Assert.Equal((short)Mode.MovementMessage, type);
		Assert.Equal(2, id);
		Assert.Equal(5, read.channelID);
		Assert.Equal(7, read.currentNumber);
		Assert.Equal(123, read.multiplayerFrameDesc.timeStamp);
		Assert.Equal(1.5f, read.multiplayerFrameDesc.frameTime);
		Assert.Equal(2, read.multiplayerPlayerFrameDescs.Single().translateFrameCount);
		Assert.Equal(2, read.transformFramesDatas.Length);
		Assert.Equal(new[] { 4f, 5f, -90f }, new[] { read.transformFramesDatas[1].transformData.x, read.transformFramesDatas[1].transformData.y, read.transformFramesDatas[1].transformData.rotation });
		byte[] change = new ChangeCharacterMessage { newCharacterID = CharacterID.Daddy, upgradeLevel = 2 }.Pack((short)Mode.ChangeCharacter, 1);
		ChangeCharacterMessage changed = NetworkMessageBase.Unpack(change, change.Length, 1, out type, out id).Read<ChangeCharacterMessage>();
		Assert.Equal(CharacterID.Daddy, changed.newCharacterID);
		Assert.Equal(2, changed.upgradeLevel);
	}

	[Fact]
	public void ServerAndClientOnLoopbackExchangeTheLobbySync()
	{
		Boot();
		System.Net.Sockets.TcpListener probe = new System.Net.Sockets.TcpListener(System.Net.IPAddress.Loopback, 0);
		probe.Start();
		int port = ((System.Net.IPEndPoint)probe.LocalEndpoint).Port;
		probe.Stop();
		HappyRacingNetworkServer server = UnityEngine.Object.Instantiate(Scene.Prefab<HappyRacingNetworkServer>("Server", s => Scene.Set(s, "socketPort", port)));
		HappyRacingNetworkClient client = UnityEngine.Object.Instantiate(Scene.Prefab<HappyRacingNetworkClient>("Client"));
		SyncConnectionsMessage sync = null;
		Action<SyncConnectionsMessage> onSync = m => sync = m;
		HappyRacingNetworkClient.OnSynchronizeConnections += onSync;
		try
		{
			CharacterManager.Instance.CurrentCharacterID = CharacterID.Homeless;
			server.StartConnection();
			server.CreateRoom("multiplayer_1", 4);
			CharacterManager.Instance.CurrentCharacterID = CharacterID.Daddy;
			client.StartConnection();
			client.Connect("127.0.0.1", port);
			Assert.True(Pump(() => sync != null));
			Assert.True(client.ConnectionID > 0);
			Assert.True(server.IsConnected && client.IsConnected);
			Assert.Equal("multiplayer_1", sync.levelID);
			Assert.Equal(2u, sync.playersCount);
			Assert.Equal(CharacterID.Homeless, sync.multiplayerPlayerDatas.Single(p => p.userID == 0).characterID);
			Assert.Equal(CharacterID.Daddy, sync.multiplayerPlayerDatas.Single(p => p.userID == client.ConnectionID).characterID);
			MultiplayerRoom room = MultiplayerGameManager.Instance.Room;
			Assert.Equal(client.ConnectionID, room.CurrentID);
			Assert.Equal(2, room.ConnectedPlayersCount);
		}
		finally
		{
			HappyRacingNetworkClient.OnSynchronizeConnections -= onSync;
			client.StopConnection();
			server.StopConnection();
			NetworkTransport.Shutdown();
		}
	}

	// In a WiFi race the host's level tells the other start its rider's movement and finish, and the room places it.
	[Fact]
	public void WifiRaceLevelSendsOwnMovementAndFinishToTheOtherStart()
	{
		Fresh();
		foreach (string phase in new[] { "1", "2", "3" })
		{
			CustomPlayerPrefs.SetBool("Tutorial_Pass_Phase" + phase, true);
		}
		Scene.Build();
		Commands commands = new Commands(TextWriter.Null);
		commands.Run("frames 120");
		MultiplayerGameManager manager = MultiplayerGameManager.Instance;
		System.Net.Sockets.TcpListener probe = new System.Net.Sockets.TcpListener(System.Net.IPAddress.Loopback, 0);
		probe.Start();
		int port = ((System.Net.IPEndPoint)probe.LocalEndpoint).Port;
		probe.Stop();
		Scene.Set(manager.NetworkServer, "socketPort", port);
		manager.StartServer();
		// the other start's end of the wire: a bare transport host connected to the room's host
		ConnectionConfig config = new ConnectionConfig();
		foreach (QosType qosType in Enum.GetValues(typeof(QosType)))
		{
			config.AddChannel(qosType);
		}
		int peer = NetworkTransport.AddHost(new HostTopology(config, 1), 0);
		byte error;
		NetworkTransport.Connect(peer, "127.0.0.1", port, 0, out error);
		try
		{
			Assert.True(Pump(() => manager.NetworkServer.IsConnected));
			manager.CurrentMultiplayerType = MultiplayerType.WiFi;
			MultiplayerRoom room = manager.Room;
			room.Initialize("multiplayer_1", 2, 0);
			room.AddNewPlayer(0, "A");
			room.AddNewPlayer(1, "B");
			room.SetCharacter(0, CharacterID.Homeless);
			room.SetCharacter(1, CharacterID.Homeless);
			manager.NetworkServer.SendStartCreatingLevel();
			commands.Run("frames 300");
			room.SetLevelCreated(1, true);
			commands.Run("frames 400");
			commands.Run("down buttonMoveRight");
			commands.Run("frames 60");
			commands.Run("touch FinishPlatform Body");
			commands.Run("frames 10");
			Assert.True(room.GetUserInformation(0).isFinished);
			Assert.Equal(1, room.GetUserInformation(0).place);
			Assert.Equal(2, room.GetUserInformation(1).place);
			List<short> received = new List<short>();
			CharacterEventMessage finished = null;
			byte[] buffer = new byte[65536];
			int connection, channel, size;
			Assert.True(Pump(() =>
			{
				while (NetworkTransport.ReceiveFromHost(peer, out connection, out channel, buffer, buffer.Length, out size, out error) == NetworkEventType.DataEvent)
				{
					short type;
					int id;
					NetworkMessageBase message = NetworkMessageBase.Unpack(buffer, size, 0, out type, out id);
					received.Add(type);
					finished = type == (short)Mode.CharacterEvent ? message.Read<CharacterEventMessage>() : finished;
				}
				return finished != null;
			}));
			Assert.Contains((short)Mode.MovementMessage, received);
			Assert.Equal(0, finished.connectionId);
			Assert.Equal((int)CharacterEventType.Finished, finished.eventType);
		}
		finally
		{
			manager.StopServer();
			NetworkTransport.Shutdown();
		}
	}

	[Fact]
	public void GhostFileIsWrittenByTheRecorderAndReadBackAsAGhost()
	{
		Boot();
		Character racer = CharacterManager.Instance.CreateCharacter(CharacterID.Hipster);
		Transform body = racer.GetComponentsInChildren<TransformRecordObject>().First().transform;
		body.position = new Vector3(12f, 3f, 0f);
		Recorder.Instance.StartRecord(racer, "level_1_1");
		Recorder.Instance.StopRecord(true);
		byte[] file = Recorder.Instance.RecordData;
		FileHeader_V1 header = BinaryDataHelper.ReadBinary<FileHeader_V1>(file);
		Assert.Equal(Recorder.RECORD_VERSION, header.version);
		Assert.Equal("level_1_1", header.levelID);
		Assert.True(header.isFinished);
		MultiplayerRoom room = MultiplayerGameManager.Instance.Room;
		room.Initialize("level_1_1", 2, 0);
		RecorderManager.Instance.CreateRecordUser(1, new RecordUserData { userName = "Ghost", countryCode = "US", data = file });
		Assert.Equal(CharacterID.Hipster, room.GetUserInformation(1).characterID);
		Assert.True(room.GetUserInformation(1).isReady);
		Character ghostCharacter = CharacterManager.Instance.CreateCharacter(CharacterID.Hipster);
		RecordPlayer ghost = new GameObject("Ghost").AddComponent<RecordPlayer>();
		bool finished = false;
		ghost.OnFinished += p => finished = true;
		ghost.SetCharacter(1, ghostCharacter, 0);
		ghost.PlayRecord(0f);
		Transform ghostBody = ghostCharacter.GetComponentsInChildren<TransformRecordObject>().First(t => t.ObjectIdentifier == body.name).transform;
		Assert.Equal(12f, ghostBody.position.x, 3);
		Assert.Equal(3f, ghostBody.position.y, 3);
		Assert.True(finished);
		Assert.False(ghost.Load(file.Take(file.Length - 1).ToArray()));
	}

	[Fact]
	public void WorldRatingIsFetchedFromTheServer()
	{
		GameServer.ServerData data = new GameServer.ServerData();
		data.Users.Add(new GameServer.ServerData.User { Id = "a", Nickname = "Ann", Rating = 500, CountryCode = "US" });
		data.Users.Add(new GameServer.ServerData.User { Id = "b", Nickname = "Bob", Rating = 900, CountryCode = "DE" });
		GameServer.Server server = GameServer.Server.Start(0, data);
		Environment.SetEnvironmentVariable("HAPPYRACING_SERVER", server.Url);
		List<NetworkUser> top = null;
		Action<List<NetworkUser>> onTop = users => top = users;
		MultiplayerGameManager.OnGetTopWorldRatingPlayers += onTop;
		try
		{
			Boot();
			MultiplayerGameManager.Instance.GetTopWorldPlayers(10);
			Assert.True(Pump(() => top != null));
		}
		finally
		{
			MultiplayerGameManager.OnGetTopWorldRatingPlayers -= onTop;
			Environment.SetEnvironmentVariable("HAPPYRACING_SERVER", null);
			server.Stop();
		}
		Assert.Equal(new[] { "Bob", "Ann" }, top.Take(2).Select(u => u.Nickname));
		Assert.Equal(900, top[0].Rating);
		Assert.Equal("DE", top[0].CountryCode);
		Assert.True(MultiplayerGameManager.Instance.IsTopWorldPlayersRecieved);
	}
}
