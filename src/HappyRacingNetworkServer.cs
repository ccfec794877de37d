/*
 * Host side of the race. It creates and advertises a room, collects joining players, and sends the
 * room roster to all clients. It then tells the clients to build the level, and starts the race
 * once the room reports that every user's level is created. The host always takes connection 0 in
 * the room. The flow is: CreateRoom, then client PlayerInformation messages, each answered by a
 * SyncConnections broadcast, then SendStartCreatingLevel, then LevelCreatedSuccess reports, then
 * the room's OnAllUsersLevelCreated, and finally StartRace to everyone. Event subscriptions made
 * in StartInternal are removed in StopInternal.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;
using System.Collections;

public class HappyRacingNetworkServer : ServerConnection
{
    private MultiplayerLevel currentLevel;

    private QosType currentQosType = QosType.ReliableFragmented;

    /// <summary>
    /// Does nothing unless the server is started. The host is added as player 0 with its current
    /// character and upgrade level. An empty nickname is advertised as "NoName", and the broadcast
    /// carries this server's socket port.
    /// </summary>
    public void CreateRoom(string levelID, int maxPlayersCount)
    {
        if (IsStarted)
        {
            MultiplayerRoom room = MultiplayerGameManager.Instance.Room;
            room.Initialize(levelID, maxPlayersCount, 0);
            string nickName = NetworkUserManager.Instance.CurrentUserNickname;
            room.AddNewPlayer(0, nickName);
            room.SetCharacter(0, CharacterManager.Instance.CurrentCharacterID);
            room.SetCharacterUpgradeLevel(0, StatisticsManager.Instance.GetCharacterUpgradeLevel(CharacterManager.Instance.CurrentCharacterID));

            MultiplayerRoomData roomData = MultiplayerRoomData.Create(socketPort, "address", string.IsNullOrEmpty(nickName) ? "NoName" : nickName, levelID,
                 MultiplayerPlayerData.Create(0, CharacterManager.Instance.CurrentCharacterID, "id", string.IsNullOrEmpty(nickName) ? "NoName" : nickName));
            discovery.StartBroadcast(roomData);
        }
    }
    /// <summary>
    /// Clients handle this in OnChangeLevel by updating their LevelManager and room level ID.
    /// </summary>
    public void SendChangeLevelMessage(string levelID)
    {
        ChangeLevelMessage levelMessage = new ChangeLevelMessage();
        levelMessage.levelID = levelID;
        SendToAll(currentQosType, (short)Mode.ChangeLevel, levelMessage);
    }
    /// <summary>
    /// Waits one real-time second, while clients wait two. It then marks the host's own slot as
    /// created and tells clients through MessageManager.
    /// </summary>
    private IEnumerator StartLevelAfterDelay(float delay)
    {
        yield return new WaitForSecondsRealtime(delay);
        currentLevel = LevelManager.Instance.CurrentLevel as MultiplayerLevel;
        MultiplayerRoom room = MultiplayerGameManager.Instance.Room;
        if (currentLevel != null)
        {
			MultiplayerRoom multiplayerRoom = MultiplayerGameManager.Instance.Room;
			multiplayerRoom.SetLevelCreated(room.CurrentID, true);
            MultiplayerPlayer player = currentLevel.Players.Find(p => p.ConnectionID == multiplayerRoom.CurrentID) as MultiplayerPlayer;
            if (player != null)
                player.OnJointBreak += Player_OnJointBreak;
            MessageManager.Instance.SendLevelCreatedSuccess(this);
        }
    }
    /// <summary>
    /// Clients are told to start building before the host sets its own level ID and starts loading,
    /// so all sides use the room's level.
    /// </summary>
    public void SendStartCreatingLevel()
    {
        StartCreatingLevelMessage creatingLevelMessage = new StartCreatingLevelMessage();
        MultiplayerRoom room = MultiplayerGameManager.Instance.Room;
        creatingLevelMessage.levelID = room.LevelID;
        SendToAll(currentQosType, (short)Mode.StartCreatingLevel, creatingLevelMessage);
        LevelManager.Instance.CurrentLevelID = room.LevelID;
        GameManager.Instance.StartGame(() =>
        {
            StartCoroutine(StartLevelAfterDelay(1f));
        });
    }
    /// <summary>
    /// The room's OnAllUsersLevelCreated event triggers the race start once every user has
    /// reported.
    /// </summary>
    protected override void StartInternal()
    {
        base.StartInternal();
        FireParticles.OnSetFire += FireParticles_OnSetFire;
        FireParticles.OnStopFire += FireParticles_OnStopFire;
        MultiplayerGameManager.Instance.Room.OnAllUsersLevelCreated += Room_OnAllUsersLevelCreated;

        RegisterHandler((short)Mode.PlayerInformation, OnPlayerInformation);
        RegisterHandler((short)Mode.CusromError, MessageManager.Instance.OnCustomError);
        RegisterHandler((short)Mode.BreakJoint, MessageManager.Instance.OnBreakJoint);
        RegisterHandler((short)Mode.CharacterEvent, MessageManager.Instance.OnCharacterEvent);
        RegisterHandler((short)Mode.Respawn, MessageManager.Instance.OnRespawn);
        RegisterHandler((short)Mode.Ready, MessageManager.Instance.OnReady);
        RegisterHandler((short)Mode.MovementMessage, MessageManager.Instance.OnMovementMessage);
        RegisterHandler((short)Mode.LevelCreatedSuccess, MessageManager.Instance.OnLevelCreatedSuccess);
        RegisterHandler((short)Mode.SetFireMessage, MessageManager.Instance.OnSetFireMessage);
        RegisterHandler((short)Mode.StopFireMessage, MessageManager.Instance.OnStopFireMessage);
        RegisterHandler((short)Mode.ChangeCharacter, MessageManager.Instance.OnChangeCharacter);

        MultiplayerPitGirls.OnStartRace += MultiplayerPitGirls_OnStartRace;
    }

    protected override void StopInternal()
    {
        base.StopInternal();
        MultiplayerGameManager.Instance.Room.OnAllUsersLevelCreated -= Room_OnAllUsersLevelCreated;
        discovery.StopBroadcast();
		FireParticles.OnSetFire -= FireParticles_OnSetFire;
		FireParticles.OnStopFire -= FireParticles_OnStopFire;

		MultiplayerPitGirls.OnStartRace -= MultiplayerPitGirls_OnStartRace;
	}

	/// <summary>
	/// Copies every entry of the room's player list into the message in order. Clients clear their
	/// room and replay it in SynchronizeConnections.
	/// </summary>
	private void SendSynchronizeConnectionsMessage()
    {
        SyncConnectionsMessage syncConnectionsMessage = new SyncConnectionsMessage();
        MultiplayerRoom room = MultiplayerGameManager.Instance.Room;
        syncConnectionsMessage.levelID = room.LevelID;
        syncConnectionsMessage.playersCount = (uint)room.ConnectedPlayersCount;
        syncConnectionsMessage.multiplayerPlayerDatas = new MultiplayerPlayerData[syncConnectionsMessage.playersCount];
        List<MultiplayerUserInformation> infos = room.PlayersInformations;

        for (int i = 0, cachedCount = infos.Count; i < cachedCount; i++)
        {
            MultiplayerUserInformation info = infos[i];
            MultiplayerPlayerData playerInfo = new MultiplayerPlayerData();
            playerInfo.userID = info.connectionID;
            playerInfo.characterID = info.characterID;
            playerInfo.playerName = info.userName;
            playerInfo.isReady = info.isReady;
            syncConnectionsMessage.multiplayerPlayerDatas[i] = playerInfo;
        }
        SendToAll(currentQosType, (short)Mode.SyncConnections, syncConnectionsMessage);
        CustomDebug.Log(System.DateTime.Now.ToString("HH:mm:ss") + " :: SendSynchronizeConnectionsMessage");
    }
    private void Player_OnJointBreak(JointHandler handler)
    {
        MessageManager.Instance.SendBreakJointMessage(handler, this);
    }
    /// <summary>
    /// Adds the joining player with their character, then sends the full roster to every client so
    /// each rebuilds its room. The log line runs even when the payload is null.
    /// </summary>
    private void OnPlayerInformation(NetworkMessageBase netMsg)
    {
        if (netMsg != null)
        {
            PlayerInformationMessage playerData = netMsg.Read<PlayerInformationMessage>();
            if (playerData != null)
            {
                MultiplayerRoom room = MultiplayerGameManager.Instance.Room;
                room.AddNewPlayer(playerData.playerData.userID, playerData.playerData.playerName);
                room.SetCharacter(playerData.playerData.userID, playerData.playerData.characterID);

                SendSynchronizeConnectionsMessage();
            }
            CustomDebug.Log(System.DateTime.Now.ToString("HH:mm:ss") + " :: OnPlayerInformation");
        }
    }
    /// <summary>
    /// The popup appears only if the disconnected player had not finished. In a multiplayer level
    /// that player is marked dead, and their body is switched to dynamic physics and exploded.
    /// </summary>
    protected override void OnDisconnect(int hostId, int connectionId, NetworkError error)
    {
        base.OnDisconnect(hostId, connectionId, error);
        MultiplayerRoom room = MultiplayerGameManager.Instance.Room;

        var info = room.PlayersInformations.Find(obj => obj.connectionID == connectionId);
        if (info != null && !info.isFinished)
        {
            GUIManager.ShowMessagePopup(MessagePopup.MessageType.ConnectionLost);
        }
        MultiplayerLevel level = LevelManager.Instance.CurrentLevel as MultiplayerLevel;
        if (level != null)
        {
            room.SetDead(connectionId, true);
            MultiplayerPlayerBase player = level.Players.Find(p => p.ConnectionID == connectionId);
            if (player != null)
            {
                player.SetUsePhysics(true);
                player.SetBodyType(RigidbodyType2D.Dynamic);
                player.CurrentCharacter.MainRagdoll.Explode(0,null);
            }
        }
    }
    /// <summary>
    /// Clients are told to start before the host runs the same reset-and-start on its own room.
    /// </summary>
    private void Room_OnAllUsersLevelCreated()
    {
        StartRaceMessage startRaceMessage = new StartRaceMessage();
        SendToAll(currentQosType, (short)Mode.StartRace, startRaceMessage);
        MultiplayerGameManager.Instance.Room.ResetRoomStart();
        MultiplayerGameManager.Instance.Room.StartRace();
    }
    /// <summary>
    /// Only parts of the host's own character with a TransformRecordObject are reported. The sender
    /// ID is 0, the host's slot.
    /// </summary>
    private void FireParticles_OnStopFire(Character character, CharacterPart part)
    {
        if (MultiplayerGameManager.Instance.Room.CurrentID == character.CachedMultiplayerPlayerBase.ConnectionID)
        {
            TransformRecordObject trackedPart = part.GetComponent<TransformRecordObject>();
            if (trackedPart != null)
                MessageManager.Instance.SendStopFireMessage(trackedPart.ObjectIdentifier, 0, this);
        }
    }

    /// <summary>
    /// Same filter as the stop-fire handler, but it sends a set-fire message with sender 0.
    /// </summary>
    private void FireParticles_OnSetFire(Character character, CharacterPart part)
    {
        if (MultiplayerGameManager.Instance.Room.CurrentID == character.CachedMultiplayerPlayerBase.ConnectionID)
        {
            TransformRecordObject trackedPart = part.GetComponent<TransformRecordObject>();
            if (trackedPart != null)
                MessageManager.Instance.SendSetFireMessage(trackedPart.ObjectIdentifier, 0, this);
        }
    }

	private void MultiplayerPitGirls_OnStartRace()
	{
	}
}
