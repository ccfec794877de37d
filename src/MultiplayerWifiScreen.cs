/*
 * Runs the Wi-Fi multiplayer lobby, where the player starts as a client, can enter a found room,
 * or can host one as server. The CurrentMultiplayerType setter starts and stops the
 * MultiplayerGameManager client and server to match the chosen mode. Show rebuilds buttons and
 * previews from that mode and from the previous screen: returning from the Shop keeps the session,
 * while any other entry resets to client mode. Room events, subscribed only while enabled, update
 * both previews and send ready and character messages to the peer. Each handler swaps the confirm
 * button, its frozen placeholder object and the cancel button to reflect the stage.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;

public class MultiplayerWifiScreen : GUIScreen
{
    /// <summary>
    /// None: neither endpoint runs. WifiClient: the client is started but no room is entered.
    /// WifiClientEnterRoom: the client has entered a room. WifiServer: this device hosts the room.
    /// </summary>
    public enum MultiplayerWifiScreenType
    {
        None,
        WifiClient,
        WifiClientEnterRoom,
        WifiServer,
    }

    [SerializeField] MultiplayerWifiScreenRightPart multiplayerWifiScreenRightPart;

    [SerializeField] MultiplayerScreenUserPreview userMultiplayerScreenUserPreview;
    [SerializeField] MultiplayerScreenOponentPreview oponentMultiplayerScreenUserPreview;

    [SerializeField] GameObject changeCharacterFreezeButton;
    [SerializeField] tk2dUIItem changeCharacterButton;

    [SerializeField] tk2dUIItem confirmButton;
    [SerializeField] GameObject confirmButtonFreeze;
    [SerializeField] GUIControl confirmButtonControl;
    [SerializeField] tk2dUIItem cancelButton;
    [SerializeField] GUIControl cancelButtonControl;
    [SerializeField] tk2dUIItem backButton;

    [SerializeField] GUIControl vsControl;
    
    /// <summary>
    /// Static, so the mode survives this screen being disabled and shown again, for example across
    /// a visit to the Shop. Show relies on this to restore the session.
    /// </summary>
    static MultiplayerWifiScreenType currentType = MultiplayerWifiScreenType.WifiClient;

    /// <summary>
    /// The setter acts on every assignment, even when the value is unchanged. Each assignment
    /// reconfigures networking or, for WifiClientEnterRoom, only the buttons. Writing it is
    /// therefore never a plain field update.
    /// </summary>
    public MultiplayerWifiScreenType CurrentMultiplayerType 
    {
        get { return currentType; }
        set
        {
            currentType = value;
            switch (currentType)
            {
                case MultiplayerWifiScreenType.None:
                    {
                        MultiplayerGameManager.Instance.StopServer();
                        MultiplayerGameManager.Instance.StopClient();
                        break;
                    }
                case MultiplayerWifiScreenType.WifiClient:
                    {
                        MultiplayerGameManager.Instance.StopServer();
                        MultiplayerGameManager.Instance.StartClient();
                        break;
                    }
                case MultiplayerWifiScreenType.WifiClientEnterRoom:
                    {
                        // Entering a room only makes confirm usable. The client connection started
                        // in WifiClient mode is kept.
                        confirmButtonFreeze.gameObject.SetActive(false);
                        confirmButton.gameObject.SetActive(true);
                        cancelButton.gameObject.SetActive(false);
                        break;
                    }
                case MultiplayerWifiScreenType.WifiServer:
                    {
                        // The order matters here: the client is stopped and the server started
                        // before the room is built. The room is cleared, then initialised with a
                        // random level and a maximum of 2 players. CreateRoom then reads LevelID
                        // and MaxPlayersCount back from the room, so it must run after Initialize.
                        MultiplayerGameManager.Instance.StopClient();
                        MultiplayerGameManager.Instance.StartServer();
                        MultiplayerRoom multiplayerRoom = MultiplayerGameManager.Instance.Room;
                        multiplayerRoom.ClearRoom();
                        multiplayerRoom.Initialize(MultiplayerGameManager.Instance.GetRandomLevel(), 2, 0);
                        MultiplayerGameManager.Instance.NetworkServer.CreateRoom(multiplayerRoom.LevelID, multiplayerRoom.MaxPlayersCount);
                        break;
                    }
            }
        } 
    }

    
    private void Awake()
    {
        // Subscribed in Awake rather than OnEnable, so a disconnect removes the user from the room
        // even while this screen is hidden. OnDestroy removes the handler so the static event no
        // longer refers to this screen.
        BaseNetworkConnection.OnPlayerDisconnect += BaseNetworkConnection_OnPlayerDisconnect;
    }

    private void OnDestroy()
    {
        BaseNetworkConnection.OnPlayerDisconnect -= BaseNetworkConnection_OnPlayerDisconnect;
    }

    private void OnEnable()
    {
        // Room and button subscriptions exist only while the screen is enabled, and OnDisable
        // removes each one. Room events raised while another screen is active therefore leave
        // these controls alone.
        MultiplayerRoom room = MultiplayerGameManager.Instance.Room;
        room.OnUserReady += Room_OnUserReady;
        room.OnNewUserConnected += Room_OnNewUserConnected;
        room.OnUserCharacterChange += Room_OnUserCharacterChange;
        room.OnUserDisconnect += Room_OnUserDisconnect;
        room.OnAllUsersReady += Room_OnAllUsersReady;

        multiplayerWifiScreenRightPart.OnClientEnterRoom += MultiplayerWifiScreenRightPart_OnClientEnterRoom;
        multiplayerWifiScreenRightPart.OnCreateButtonClick += MultiplayerWifiScreenRightPart_OnCreateButtonClick;

        changeCharacterButton.OnClick += ChangeCharacterButton_OnClick;
        confirmButton.OnClick += ConfirmButton_OnClick;
        cancelButton.OnClick += CancelButton_OnClick;
        backButton.OnClick += BackButton_OnClick;
    }

    private void OnDisable()
    {
        MultiplayerRoom room = MultiplayerGameManager.Instance.Room;
        room.OnUserReady -= Room_OnUserReady;
        room.OnNewUserConnected -= Room_OnNewUserConnected;
        room.OnUserCharacterChange -= Room_OnUserCharacterChange;
        room.OnUserDisconnect -= Room_OnUserDisconnect;
        room.OnAllUsersReady -= Room_OnAllUsersReady;

        multiplayerWifiScreenRightPart.OnClientEnterRoom -= MultiplayerWifiScreenRightPart_OnClientEnterRoom;
        multiplayerWifiScreenRightPart.OnCreateButtonClick -= MultiplayerWifiScreenRightPart_OnCreateButtonClick;

        changeCharacterButton.OnClick -= ChangeCharacterButton_OnClick;
        confirmButton.OnClick -= ConfirmButton_OnClick;
        cancelButton.OnClick -= CancelButton_OnClick;
        backButton.OnClick -= BackButton_OnClick;
    }

    private void OnApplicationPause(bool paused)
    {
        if (paused)
        {
            // Pausing the app only reacts while this lobby is the active screen. It moves to the
            // main screen and shows a connection-lost popup.
            if(GUIManager.ActiveScreen != null && GUIManager.ActiveScreen.Type == ScreenType.MultiplayerWifi)
            {
                GUIManager.ShowNextScreen(ScreenType.Main, null);
                GUIManager.ShowMessagePopup(MessagePopup.MessageType.ConnectionLost);
            }
        }
    }

    public override void Show(Action<GUIControl> onFinished, bool immediately, bool callInvokes = true)
    {
        base.Show(onFinished, immediately, callInvokes);

        // A previous screen of None counts as a fresh start, so both endpoints are stopped.
        // Because None is not Shop, the else branch below then runs and starts a client.
        if (GUIManager.LastScreenType == ScreenType.None)
        {
            CurrentMultiplayerType = MultiplayerWifiScreenType.None;
        }

        // Coming back from the Shop keeps the current mode and session. Every other previous
        // screen takes the else branch, which resets to client mode.
        if (GUIManager.LastScreenType == ScreenType.Shop)
        {
            switch (CurrentMultiplayerType)
            {
                // No room exists yet in plain client mode, so confirm stays frozen and the room
                // list is shown again.
                case MultiplayerWifiScreenType.WifiClient:
                    {
                        multiplayerWifiScreenRightPart.Show(true);
                        userMultiplayerScreenUserPreview.SetReady(false);
                        oponentMultiplayerScreenUserPreview.SetReady(false);
                        oponentMultiplayerScreenUserPreview.StopWaiting();
                        confirmButtonFreeze.gameObject.SetActive(true);
                        confirmButton.gameObject.SetActive(false);
                        cancelButton.gameObject.SetActive(false);
                        break;
                    }
                case MultiplayerWifiScreenType.WifiClientEnterRoom:
                case MultiplayerWifiScreenType.WifiServer:
                    {
                        multiplayerWifiScreenRightPart.Hide(true);
                        MultiplayerRoom room = MultiplayerGameManager.Instance.Room;
                        // The opponent is the first player whose connectionID differs from the
                        // local CurrentID. Null means nobody else has joined, so the slot waits
                        // and confirm stays frozen.
                        MultiplayerUserInformation userInformation = room.PlayersInformations.Find(obj => obj.connectionID != room.CurrentID);
                        if (userInformation != null)
                        {
                            oponentMultiplayerScreenUserPreview.StopWaiting();
                            oponentMultiplayerScreenUserPreview.SetUserName(userInformation.userName);
                            oponentMultiplayerScreenUserPreview.SetUserCharacter(userInformation.characterID);
                            oponentMultiplayerScreenUserPreview.SetReady(userInformation.isReady);

                            confirmButtonFreeze.gameObject.SetActive(false);
                            confirmButton.gameObject.SetActive(true);
                            cancelButton.gameObject.SetActive(false);
                        }
                        else
                        {
                            oponentMultiplayerScreenUserPreview.SetReady(false);
                            oponentMultiplayerScreenUserPreview.WaitOponent();

                            confirmButtonFreeze.gameObject.SetActive(true);
                            confirmButton.gameObject.SetActive(false);
                            cancelButton.gameObject.SetActive(false);
                        }
                        break;
                    }
            }
        }
        else
        {
            oponentMultiplayerScreenUserPreview.SetReady(false);
            multiplayerWifiScreenRightPart.Show(true);
            oponentMultiplayerScreenUserPreview.StopWaiting();
            confirmButtonFreeze.gameObject.SetActive(true);
            confirmButton.gameObject.SetActive(false);
            cancelButton.gameObject.SetActive(false);
            // Assigning WifiClient runs the setter, which stops any server and starts the client.
            CurrentMultiplayerType = MultiplayerWifiScreenType.WifiClient;
            MultiplayerGameManager.Instance.CurrentMultiplayerType = MultiplayerType.WiFi;
        }

        // Every entry path ends here: changing character is allowed, the VS banner is hidden, and
        // the local preview is reloaded with the current character and nickname and set to not
        // ready.
        changeCharacterFreezeButton.gameObject.SetActive(false);
        changeCharacterButton.gameObject.SetActive(true);

        vsControl.HideImmediately();

        userMultiplayerScreenUserPreview.SetUserCharacter(CharacterManager.Instance.CurrentCharacterID);
        userMultiplayerScreenUserPreview.SetUserName(NetworkUserManager.Instance.CurrentUserNickname);
        userMultiplayerScreenUserPreview.SetReady(false);

        // A pending roulette upgrade is consumed once: the popup is shown and the flag cleared so
        // it does not appear again on the next Show.
        RouletteManager rouletteManager = RouletteManager.Instance;
        if (rouletteManager.IsCharacterUpgraded)
        {
            UpgradeCharacterPopup.ShowPopup(rouletteManager.UpgradedCharacterId, RewardType.Upgrade);
            rouletteManager.IsCharacterUpgraded = false;
        }
    }

    IEnumerator EnableInputAfterDelay(float delay)
    {
        // WaitForSecondsRealtime ignores Time.timeScale, so the delay holds even if game time is
        // scaled or paused.
        yield return new WaitForSecondsRealtime(delay);
        GUIManager.InputEnable(this);
    }

    private void ConfirmButton_OnClick()
	{
        // Input is blocked for 1 second of real time after readying, so taps such as an immediate
        // cancel are ignored during that time.
        GUIManager.InputDisable(this);
        StartCoroutine(EnableInputAfterDelay(1.0f));
        confirmButton.gameObject.SetActive(false);
        cancelButton.gameObject.SetActive(true);
        // While ready, character change is frozen and cancel replaces confirm.
        // CancelButton_OnClick reverses each of these swaps.
        changeCharacterFreezeButton.gameObject.SetActive(true);
        changeCharacterButton.gameObject.SetActive(false);
        userMultiplayerScreenUserPreview.SetReady(true);
        MultiplayerRoom room = MultiplayerGameManager.Instance.Room;
        // The ready flag is stored in the room under the local connection ID. Sending it to the
        // peer is handled in Room_OnUserReady.
        room.SetReady(room.CurrentID, true);
    }

    private void CancelButton_OnClick()
    {
        confirmButton.gameObject.SetActive(true);
        cancelButton.gameObject.SetActive(false);
        changeCharacterFreezeButton.gameObject.SetActive(false);
        changeCharacterButton.gameObject.SetActive(true);
        userMultiplayerScreenUserPreview.SetReady(false);
        MultiplayerRoom room = MultiplayerGameManager.Instance.Room;
        room.SetReady(room.CurrentID, false);
    }

    private void ChangeCharacterButton_OnClick()
    {
        AudioManager.Instance.PlaySingleAudioWithKey("ButtonPress2");
        // Leaving for the Shop keeps the session running. When the Shop returns here, Show
        // restores state from the static mode.
        GUIManager.ShowNextScreen(ScreenType.Shop, null);
    }

    private void BackButton_OnClick()
    {
        AudioManager.Instance.PlaySingleAudioWithKey("ButtonPress2");
        // In client mode, Back stops networking and leaves the screen. After entering a room, it
        // restarts the client to leave that room. As server, it resets the buttons and assigns
        // WifiClient, which stops the server and starts a client.
        switch (CurrentMultiplayerType)
        {
            case MultiplayerWifiScreenType.WifiClient:
                {
                    MultiplayerGameManager.Instance.StopServer();
                    MultiplayerGameManager.Instance.StopClient();
                    GUIManager.ShowPreviousScreen();
                    break;
                }
            case MultiplayerWifiScreenType.WifiClientEnterRoom:
                {
                    MultiplayerGameManager.Instance.StopClient();
                    // Stopping and starting the client drops the entered room while keeping client
                    // mode ready to find rooms again.
                    MultiplayerGameManager.Instance.StartClient();
                    multiplayerWifiScreenRightPart.Show(false);
                    oponentMultiplayerScreenUserPreview.WaitOponent();
                    CurrentMultiplayerType = MultiplayerWifiScreenType.WifiClient;
                    break;
                }
            case MultiplayerWifiScreenType.WifiServer:
                {
                    changeCharacterFreezeButton.gameObject.SetActive(false);
                    changeCharacterButton.gameObject.SetActive(true);
                    confirmButtonFreeze.gameObject.SetActive(true);
                    confirmButton.gameObject.SetActive(false);
                    cancelButton.gameObject.SetActive(false);

                    multiplayerWifiScreenRightPart.Show(false);
                    userMultiplayerScreenUserPreview.SetReady(false);
                    CurrentMultiplayerType = MultiplayerWifiScreenType.WifiClient;
                    oponentMultiplayerScreenUserPreview.WaitOponent();
                    break;
                }
        }
    }

    /// <summary>
    /// Assigning WifiServer starts the server and creates the room. The opponent slot then waits
    /// for someone to join.
    /// </summary>
    private void MultiplayerWifiScreenRightPart_OnCreateButtonClick()
    {
        CurrentMultiplayerType = MultiplayerWifiScreenType.WifiServer;
        oponentMultiplayerScreenUserPreview.WaitOponent();
        oponentMultiplayerScreenUserPreview.SetReady(false);
    }

    private void MultiplayerWifiScreenRightPart_OnClientEnterRoom()
    {
        CurrentMultiplayerType = MultiplayerWifiScreenType.WifiClientEnterRoom;
    }

    /// <summary>
    /// After a disconnect both players are set to not ready, confirm is frozen and character change
    /// is allowed again. Each mode then chooses what to show next.
    /// </summary>
    private void Room_OnUserDisconnect(int connectionID)
    {
        MultiplayerRoom room = MultiplayerGameManager.Instance.Room;
        oponentMultiplayerScreenUserPreview.WaitOponent();
        room.SetReady(connectionID, false);
        room.SetReady(room.CurrentID, false);

        confirmButtonFreeze.gameObject.SetActive(true);
        confirmButton.gameObject.SetActive(false);
        cancelButton.gameObject.SetActive(false);

        changeCharacterButton.gameObject.SetActive(true);
        changeCharacterFreezeButton.gameObject.SetActive(false);

        switch (CurrentMultiplayerType)
        {
            case MultiplayerWifiScreenType.WifiClient:
            case MultiplayerWifiScreenType.WifiClientEnterRoom:
                {

                    // Client modes return to the room list, because the room they were in is no
                    // longer usable.
                    multiplayerWifiScreenRightPart.Show(false);
                    break;
                }
            case MultiplayerWifiScreenType.WifiServer:
                {
                    // Assigning the same value runs the setter again. This restarts the server,
                    // clears the room, reinitialises it with a new random level and creates it
                    // anew.
                    CurrentMultiplayerType = MultiplayerWifiScreenType.WifiServer;
                    break;
                }
        }
    }

    /// <summary>
    /// For the local player, the model is updated and the new ID is sent through the client if it
    /// is started, otherwise through the server. For the other player only the opponent preview
    /// changes, so remote changes are not sent back.
    /// </summary>
    private void Room_OnUserCharacterChange(int connectionID, string charatcerID)
    {
        MultiplayerRoom room = MultiplayerGameManager.Instance.Room;
        MultiplayerUserInformation userInformation = room.GetUserInformation(connectionID);
        if (userInformation != null)
        {
            if (userInformation.connectionID == room.CurrentID)
            {
                userMultiplayerScreenUserPreview.SetUserCharacter(charatcerID);
                if (MultiplayerGameManager.Instance.NetworkClient.IsStarted)
                {
                    MessageManager.Instance.SendChangeCharacterMessage(charatcerID, MultiplayerGameManager.Instance.NetworkClient);
                }
                else if (MultiplayerGameManager.Instance.NetworkServer.IsStarted)
                {
                    MessageManager.Instance.SendChangeCharacterMessage(charatcerID, MultiplayerGameManager.Instance.NetworkServer);
                }
            }
            else
            {
                oponentMultiplayerScreenUserPreview.SetUserCharacter(charatcerID);
            }
        }
    }

    private void Room_OnNewUserConnected(int connectionID, string userName)
    {
        MultiplayerRoom room = MultiplayerGameManager.Instance.Room;
        MultiplayerUserInformation userInformation = room.GetUserInformation(connectionID);
        // An unknown connectionID is ignored.
        if (userInformation != null)
        {
            if (userInformation.connectionID == room.CurrentID)
            {
                userMultiplayerScreenUserPreview.SetUserName(userName);
            }
            else
            {
                // The opponent's arrival ends the waiting state and makes confirm usable. Its
                // character is set separately, through Room_OnUserCharacterChange.
                AudioManager.Instance.PlaySingleAudioWithKey("ANewChallengerApproaches");
                oponentMultiplayerScreenUserPreview.StopWaiting();
                oponentMultiplayerScreenUserPreview.SetUserName(userName);

                confirmButtonFreeze.gameObject.SetActive(false);
                confirmButton.gameObject.SetActive(true);
                cancelButton.gameObject.SetActive(false);
            }
        }
    }
    
    private void Room_OnUserReady(int connectionID, bool result)
    {
        MultiplayerRoom room = MultiplayerGameManager.Instance.Room;
        MultiplayerUserInformation userInformation = room.GetUserInformation(connectionID);
        if (userInformation != null)
        {
            // For the local player, the ready sound plays only when becoming ready. The state is
            // then sent through the client if started, otherwise the server, matching the
            // character-change path.
            if (userInformation.connectionID == room.CurrentID)
            {
                if(result)
                {
                    AudioManager.Instance.PlaySingleAudioWithKey("PlayerOneReady");

                }
                userMultiplayerScreenUserPreview.SetReady(result);
                if (MultiplayerGameManager.Instance.NetworkClient.IsStarted)
                {
                    MessageManager.Instance.SendReadyMessage(result, MultiplayerGameManager.Instance.NetworkClient);
                }
                else if (MultiplayerGameManager.Instance.NetworkServer.IsStarted)
                {
                    MessageManager.Instance.SendReadyMessage(result, MultiplayerGameManager.Instance.NetworkServer);
                }
            }
            else
            {
                // The opponent's state only updates the preview and is not sent back.
                if(result)
				{
                    AudioManager.Instance.PlaySingleAudioWithKey("PlayerTwoReady");

                }
                oponentMultiplayerScreenUserPreview.SetReady(result);
            }
        }
    }

    private void Room_OnAllUsersReady()
    {
        // The VS banner is shown on every device. Only the host, once the banner's Show has
        // finished, tells the peers to start creating the level.
        vsControl.Show((obj) =>
        {
            if (MultiplayerGameManager.Instance.NetworkServer.IsStarted)
            {
                MultiplayerGameManager.Instance.NetworkServer.SendStartCreatingLevel();
            }
        });
    }

    /// <summary>
    /// Runs even while this screen is disabled, because it is subscribed in Awake. It changes only
    /// the room's user list.
    /// </summary>
    private void BaseNetworkConnection_OnPlayerDisconnect(int connectionId)
    {
        MultiplayerRoom room = MultiplayerGameManager.Instance.Room;
        room.RemoveUser(connectionId);
    }
}
