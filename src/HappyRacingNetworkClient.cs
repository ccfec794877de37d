/*
 * Client side of the multiplayer race connection. It handles server messages, keeps a local copy
 * of the server's room, starts loading the level when told to, and sends local fire and
 * joint-break events to the server. The usual flow is: connect or authorization, then
 * SendPlayerInfo, then the server's SyncConnections rebuilds the local room, then
 * StartCreatingLevel loads the level. After a delay the client marks its own level created and
 * reports back, and StartRace finally starts the race. Room state is shared through the
 * MultiplayerGameManager singleton. The static event subscriptions added in StartInternal are
 * removed in StopInternal.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;
using System.Collections;

public class HappyRacingNetworkClient : ClientConnection
{
    /// <summary>
    /// Raised with an array copy of the discovered rooms, and only while the client is started.
    /// </summary>
    public static event System.Action<MultiplayerRoomData[]> OnUpdateRoomsFound;
    public static event System.Action<SyncConnectionsMessage> OnSynchronizeConnections;

    private MultiplayerLevel currentLevel;

    private List<MultiplayerRoomData> foundRooms = new List<MultiplayerRoomData>();
    /// <summary>
    /// Every message from this client uses UNET's ReliableFragmented channel type, so delivery is
    /// guaranteed and large payloads such as the player roster can be split.
    /// </summary>
    private QosType currentQosType = QosType.ReliableFragmented;

    /// <summary>
    /// The wait uses real time, so it is not affected by Time.timeScale. If the loaded level is not
    /// a MultiplayerLevel, nothing is marked or reported.
    /// </summary>
    private IEnumerator StartLevelAfterDelay(float delay)
    {
        yield return new WaitForSecondsRealtime(delay);
        currentLevel = LevelManager.Instance.CurrentLevel as MultiplayerLevel;
        if (currentLevel != null)
        {
            MultiplayerRoom room = MultiplayerGameManager.Instance.Room;
            room.SetLevelCreated(room.CurrentID, true);
            // The as cast gives null when the local player is not a MultiplayerPlayer, and the
            // null check below then skips the joint-break hook.
            MultiplayerPlayer player = currentLevel.Players.Find(p => p.ConnectionID == room.CurrentID) as MultiplayerPlayer;
            if (player != null)
                player.OnJointBreak += Player_OnJointBreak;
            MessageManager.Instance.SendLevelCreatedSuccess(this);
        }
    }
    /// <summary>
    /// The room's level ID is copied into LevelManager before StartGame, so the level that loads is
    /// the one the server chose. The delayed report runs from the callback passed to StartGame.
    /// </summary>
    public void StartGame()
    {
        LevelManager.Instance.CurrentLevelID = MultiplayerGameManager.Instance.Room.LevelID;
        MultiplayerGameManager.Instance.Room.ResetRoomStart();
        GameManager.Instance.StartGame(() =>
        {
            StartCoroutine(StartLevelAfterDelay(2f));
        });
    }
    /// <summary>
    /// A null joint sends nothing. The message carries this client's connection ID and the joint's
    /// identifier.
    /// </summary>
    private void SendBreakJointMessage(JointHandler joint)
    {
        if (joint != null)
        {
            BreakJointMessage breakJointMessage = new BreakJointMessage();
            breakJointMessage.connectionId = connectionId;
            breakJointMessage.jointIdentifier = joint.Identifier;
            SendToServer(currentQosType, (short)Mode.BreakJoint, breakJointMessage);
        }
    }
    /// <summary>
    /// Every error type ends in the same break, so a received custom error is read and goes no
    /// further here.
    /// </summary>
    private void ProccessCustomError(CusromErrorType errorType)
    {
        switch (errorType)
        {
            case CusromErrorType.AnotherProjectVersion:
            case CusromErrorType.AuthorizationFail:
            default:
                break;
        }
    }
    /// <summary>
    /// Event hooks and message handlers are set up before discovery starts listening, so rooms
    /// found right away reach NetworkDiscovery_OnDiscoveryRooms.
    /// </summary>
    protected override void StartInternal()
    {
        base.StartInternal();

        NetworkDiscovery.OnDiscoveryRooms += NetworkDiscovery_OnDiscoveryRooms;
        FireParticles.OnSetFire += FireParticles_OnSetFire;
        FireParticles.OnStopFire += FireParticles_OnStopFire;

        // Handlers are keyed by the Mode enum cast to short, and the server sends with the same
        // keys.
        RegisterHandler((short)Mode.AuthorizationSuccess, OnAuthorizationSuccess);
        RegisterHandler((short)Mode.SyncConnections, OnSyncConnections);
        RegisterHandler((short)Mode.StartCreatingLevel, OnStartCreatingLevel);
        RegisterHandler((short)Mode.StartRace, OnStartRace);
        RegisterHandler((short)Mode.LevelCreatedSuccess, OnLevelCreatedSuccess);
        RegisterHandler((short)Mode.CusromError, MessageManager.Instance.OnCustomError);
        RegisterHandler((short)Mode.BreakJoint, MessageManager.Instance.OnBreakJoint);
        RegisterHandler((short)Mode.CharacterEvent, MessageManager.Instance.OnCharacterEvent);
        RegisterHandler((short)Mode.Respawn, MessageManager.Instance.OnRespawn);
        RegisterHandler((short)Mode.Ready, MessageManager.Instance.OnReady);
        RegisterHandler((short)Mode.MovementMessage, MessageManager.Instance.OnMovementMessage);
        RegisterHandler((short)Mode.SetFireMessage, MessageManager.Instance.OnSetFireMessage);
        RegisterHandler((short)Mode.StopFireMessage, MessageManager.Instance.OnStopFireMessage);
        RegisterHandler((short)Mode.ChangeCharacter, MessageManager.Instance.OnChangeCharacter);
        RegisterHandler((short)Mode.ChangeLevel, OnChangeLevel);
        discovery.StartListen();
    }

    /// <summary>
    /// Reverses the static event subscriptions made in StartInternal, so repeated start/stop cycles
    /// do not stack handlers.
    /// </summary>
    protected override void StopInternal()
    {
        base.StopInternal();
        discovery.StopBroadcast();
        foundRooms.Clear();

        NetworkDiscovery.OnDiscoveryRooms -= NetworkDiscovery_OnDiscoveryRooms;
        FireParticles.OnSetFire -= FireParticles_OnSetFire;
        FireParticles.OnStopFire -= FireParticles_OnStopFire;
    }

    public void SendPlayerInfo()
    {
        PlayerInformationMessage infoMsg = new PlayerInformationMessage();
        infoMsg.playerData = MultiplayerPlayerData.Create(connectionId, CharacterManager.Instance.CurrentCharacterID, "id", NetworkUserManager.Instance.CurrentUserNickname);
        SendToServer(currentQosType, (short)Mode.PlayerInformation, infoMsg);
        CustomDebug.Log(System.DateTime.Now.ToString("HH:mm:ss") + " :: SendPlayerInfo");
    }
    /// <summary>
    /// Rebuilds the local room from scratch: it is cleared, then set up with the server's level and
    /// player count and this client's own ConnectionID. Each listed player is then added with their
    /// character and ready flag. The player array must hold at least playersCount entries, or the
    /// indexing throws.
    /// </summary>
    protected virtual void SynchronizeConnections(SyncConnectionsMessage syncMessage)
    {
        if (syncMessage != null)
        {
            MultiplayerRoom room = MultiplayerGameManager.Instance.Room;
            room.ClearRoom(); ;
            room.Initialize(syncMessage.levelID, (int)syncMessage.playersCount, ConnectionID);

            for (int i = 0; i < syncMessage.playersCount; i++)
            {
                MultiplayerPlayerData playerInfo = syncMessage.multiplayerPlayerDatas[i];

                room.AddNewPlayer(playerInfo.userID, playerInfo.playerName);
                room.SetCharacter(playerInfo.userID, playerInfo.characterID);
                room.SetReady(playerInfo.userID, playerInfo.isReady);
            }

            // Raised only after the room is rebuilt, so subscribers see the updated roster.
            if (OnSynchronizeConnections != null)
                OnSynchronizeConnections(syncMessage);
            CustomDebug.Log(System.DateTime.Now.ToString("HH:mm:ss") + " :: SynchronizeConnections");
        }
    }

    /// <summary>
    /// The room's level ID is copied from LevelManager right after being set, so both hold the ID
    /// the server sent.
    /// </summary>
    private void OnChangeLevel(NetworkMessageBase netMsg)
    {
        if (netMsg != null)
        {
            ChangeLevelMessage levelMessage = netMsg.Read<ChangeLevelMessage>();
            if (levelMessage != null)
            {
                LevelManager.Instance.CurrentLevelID = levelMessage.levelID;
                MultiplayerGameManager.Instance.Room.LevelID = LevelManager.Instance.CurrentLevelID;
            }
        }
    }
    /// <summary>
    /// Pausing the application throws away the cached room list.
    /// </summary>
    private void OnApplicationPause(bool pauseStatus)
    {
        foundRooms.Clear();
    }
    private void NetworkDiscovery_OnDiscoveryRooms(List<MultiplayerRoomData> rooms)
    {
        if (IsStarted && (OnUpdateRoomsFound != null))
        {
            OnUpdateRoomsFound(rooms.ToArray());
        }
    }
    /// <summary>
    /// As soon as the base class has handled the connection, this player's info is sent.
    /// OnAuthorizationSuccess sends it again.
    /// </summary>
    protected override void OnConnect(int hostId, int connectionId, NetworkError error)
    {
        base.OnConnect(hostId, connectionId, error);
        SendPlayerInfo();
    }
    private void Player_OnJointBreak(JointHandler handler)
    {
        MessageManager.Instance.SendBreakJointMessage(handler, this);
    }
    /// <summary>
    /// Like the other message handlers, it does nothing when the message or its decoded payload is
    /// null.
    /// </summary>
    private void OnCustomError(NetworkMessageBase mess)
    {
        if (mess != null)
        {
            CusromErrorMessage errorMsg = mess.Read<CusromErrorMessage>();
            if (errorMsg != null)
            {
                ProccessCustomError((CusromErrorType)errorMsg.errorType);
            }
        }
    }

    private void OnAuthorizationSuccess(NetworkMessageBase mess)
    {
        if (mess != null)
        {
            CustomDebug.Log(System.DateTime.Now.ToString("HH:mm:ss") + " :: On AuthorizationSuccess");
            SendPlayerInfo();
        }
    }
    private void OnSyncConnections(NetworkMessageBase mess)
    {
        if (mess != null)
        {
            SyncConnectionsMessage syncMsg = mess.Read<SyncConnectionsMessage>();
            if (syncMsg != null)
            {
                SynchronizeConnections(syncMsg);
            }
        }
    }
    /// <summary>
    /// The message content is only checked for null. The level ID comes from the room set up by the
    /// earlier sync.
    /// </summary>
    private void OnStartCreatingLevel(NetworkMessageBase netMsg)
    {
        if (netMsg != null)
        {
            StartCreatingLevelMessage creatingLevelMessage = netMsg.Read<StartCreatingLevelMessage>();
            if (creatingLevelMessage != null)
            {
                StartGame();
            }
        }
    }
    /// <summary>
    /// Resets the room's start state and then starts the race, the same two calls the server makes
    /// before it sends StartRace.
    /// </summary>
    private void OnStartRace(NetworkMessageBase netMsg)
    {
        if (netMsg != null)
        {
            StartRaceMessage startRaceMessage = netMsg.Read<StartRaceMessage>();
            if (startRaceMessage != null)
            {
                MultiplayerGameManager.Instance.Room.ResetRoomStart();
                MultiplayerGameManager.Instance.Room.StartRace();
            }
        }
    }
    /// <summary>
    /// Marks slot 0 as created. The server registers itself as player 0 in CreateRoom, so this
    /// records the host's level as loaded.
    /// </summary>
    private void OnLevelCreatedSuccess(NetworkMessageBase netMsg)
    {
        if (netMsg != null)
        {
            LevelCreatedSuccessMessage levelCreatedMessage = netMsg.Read<LevelCreatedSuccessMessage>();
            if (levelCreatedMessage != null)
            {
                MultiplayerRoom room = MultiplayerGameManager.Instance.Room;
                room.SetLevelCreated(0, true);
            }
        }
    }
    /// <summary>
    /// The connection-lost popup appears only if this client's own room entry, found by its
    /// ConnectionID, has not finished. In a multiplayer level the given connection is marked dead,
    /// and the player at connection 0 is switched to dynamic physics and its ragdoll exploded.
    /// </summary>
    protected override void OnDisconnect(int hostId, int connectionId, NetworkError error)
    {
        base.OnDisconnect(hostId, connectionId, error);
        MultiplayerRoom room = MultiplayerGameManager.Instance.Room;

        var info = room.PlayersInformations.Find(obj => obj.connectionID == ConnectionID);
        if (info != null && !info.isFinished)
        {
            GUIManager.ShowMessagePopup(MessagePopup.MessageType.ConnectionLost);
        }
        MultiplayerLevel level = LevelManager.Instance.CurrentLevel as MultiplayerLevel;
        if (level != null)
        {
            room.SetDead(connectionId, true);
            MultiplayerPlayerBase player = level.Players.Find(p => p.ConnectionID == 0);
            if (player != null)
            {
                player.SetUsePhysics(true);
                player.SetBodyType(RigidbodyType2D.Dynamic);
                player.CurrentCharacter.MainRagdoll.Explode(0,null);
            }
        }
    }
    /// <summary>
    /// Reacts only to parts of the local player's character that carry a TransformRecordObject,
    /// whose identifier names the part to the server. This client's ConnectionID is sent as the
    /// sender.
    /// </summary>
    private void FireParticles_OnStopFire(Character character, CharacterPart part)
    {
        if (MultiplayerGameManager.Instance.Room.CurrentID == character.CachedMultiplayerPlayerBase.ConnectionID)
        {
            TransformRecordObject trackedPart = part.GetComponent<TransformRecordObject>();
            if (trackedPart != null)
                MessageManager.Instance.SendStopFireMessage(trackedPart.ObjectIdentifier, ConnectionID, this);
        }
    }

    /// <summary>
    /// Same filter as the stop-fire handler, but it sends a set-fire message.
    /// </summary>
    private void FireParticles_OnSetFire(Character character, CharacterPart part)
    {
        if (MultiplayerGameManager.Instance.Room.CurrentID == character.CachedMultiplayerPlayerBase.ConnectionID)
        {
            TransformRecordObject trackedPart = part.GetComponent<TransformRecordObject>();
            if (trackedPart != null)
                MessageManager.Instance.SendSetFireMessage(trackedPart.ObjectIdentifier, ConnectionID, this);
        }
    }
}
