/*
 * Runs a multiplayer lobby screen as a state machine over MultiplayerScreenType. Setting the
 * MultiplayerScreenType property calls CheckLayouters, which switches card layouters, headers and
 * side controls for the new state. Most button handlers only store nextScreenType and call
 * SwapCards, which plays the card flip and blocks input. The edge event of that flip applies
 * nextScreenType, and the end of the animation unblocks input. Network and room events also move
 * the state and are subscribed only while the screen is enabled. Show picks a state to resume from
 * the current one and the live connection, rebuilds the player's avatar, and only then hands over
 * to base.Show.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Spine.Unity;
using Spine;

/// <summary>
/// Lobby states. CheckLayouters has one branch for each of these values, and that branch decides
/// which card layouters, labels and buttons are visible.
/// </summary>
public enum MultiplayerScreenType
{
	Main,
	QuickRace,
	QuickRaceReady,
	FriendRaceType,
	FriendRaceSearch,
	FriendRaceFound,
	FriendRaceGetReadyCreateWaiting,
	FriendRaceGetReadyCreateConnected,
	FriendRaceGetReadyJoin,
	FriendRaceReady
}

/// <summary>
/// Show and Hide run this screen's own setup first and call the GUIScreen base last, so state and
/// avatars are ready before the base show or hide starts.
/// </summary>
public class MultiplayerScreen : GUIScreen
{
	#region Fields

	[SerializeField] private GUILeagueProgressBar progressBar = null;

	[SerializeField]
	[Header("Sprites")]
	private tk2dSprite leaderboardCupSprite;
	/// <summary>
	/// Sprite names for the leaderboard cup; SetLeaderboardCup picks one of the four from
	/// MultiplayerGameManager.CurrentLeague.
	/// </summary>
	[SerializeField] [SpriteName("leaderboardCupSprite")] private string spriteCupBronzeLeagueName;
	[SerializeField] [SpriteName("leaderboardCupSprite")] private string spriteCupSilverLeagueName;
	[SerializeField] [SpriteName("leaderboardCupSprite")] private string spriteCupGoldLeagueName;
	[SerializeField] [SpriteName("leaderboardCupSprite")] private string spriteCupPlatinaLeagueName;

	[SerializeField]
	[Header("Labels")]
	private tk2dTextMesh firstMatchLabel;
	[SerializeField] private tk2dTextMesh leftCardHeader;
	[SerializeField] private tk2dTextMesh rightCardHeader;
	/// <summary>
	/// Switched by the ready handlers and by Show between the "approval" and "wait.approval"
	/// localisation keys, depending on whether the opponent has confirmed.
	/// </summary>
	[SerializeField] private tk2dTextMesh waitingApprovalLabel;
	[SerializeField] private tk2dTextMesh ratingLeagueLabel;
	/// <summary>
	/// Filled asynchronously by the GetOnlinePlayersNumber callback each time the QuickRace state
	/// is entered.
	/// </summary>
	[SerializeField] private tk2dTextMesh onlinePlayersLabel;

	[SerializeField]
	[Header("Buttons")]
	private tk2dUIItem shopButton;
	[SerializeField] private tk2dUIItem backButton;
	[SerializeField] private tk2dUIItem addFriendButton;
	[SerializeField] private tk2dUIItem quickRaceButton;
	[SerializeField] private tk2dUIItem friendRaceButton;
	[SerializeField] private tk2dUIItem settingsButton;
	[SerializeField] private tk2dUIItem goQuickRaceButton;
	[SerializeField] private tk2dUIItem cancelQuickRaceButton;
	[SerializeField] private tk2dUIItem playWiFiButton;
	[SerializeField] private tk2dUIItem createMatchButton;
	[SerializeField] private tk2dUIItem firstMatchButton;
	[SerializeField] private tk2dUIItem confirmButton;
	[SerializeField] private tk2dUIItem leaderboardButton;
	/// <summary>
	/// Fixed pool of room buttons for found WiFi games; rooms beyond the pool size are not shown,
	/// and each button's OnRoomEntered is hooked in OnEnable.
	/// </summary>
	[SerializeField] private List<MultiplayerRoomButton> roomsButtonsList;

	[SerializeField]
	[Header("Layouters")]
	private GUILayouter bodyRightCardLayouter;
	[SerializeField] private GUILayouter bodyLeftCardLayouter;
	[SerializeField] private GUILayouter mainRightCardLayouter;
	[SerializeField] private GUILayouter mainLeftCardLayouter;
	[SerializeField] private GUILayouter quickRaceLeftCardLayouter;
	[SerializeField] private GUILayouter quickRaceRightCardLayouter;
	[SerializeField] private GUILayouter quickRaceReadyRightCardLayouter;
	[SerializeField] private GUILayouter friendRaceRightCardLayouter;
	[SerializeField] private GUILayouter friendRaceRightCardWaitingLayouter;
	[SerializeField] private GUILayouter friendRaceRightCardSearchLayouter;
	[SerializeField] private GUILayouter friendRaceRightCardFoundLayouter;
	[SerializeField] private GUILayouter friendRaceRightCardOpponentLayouter;
	[SerializeField] private GUILayouter friendRaceRightCardOpponentWaitingLayouter;
	[SerializeField] private GUILayouter friendRaceRightCardOpponentConnectedLayouter;

	/// <summary>
	/// Parents of the card contents that SwapCards mirrors on the x axis while a card flips.
	/// </summary>
	[SerializeField] private GameObject rightCardLayouters;
	[SerializeField] private GameObject leftCardLayouters;

	[SerializeField]
	[Header("Controls")]
	private GUIControl scorePositionControl;
	[SerializeField] private GUIControl headerPositionControl;
	[SerializeField] private GUIControl noADSScaleControl;
	[SerializeField] private GUIControl settingsPositionControl;
	[SerializeField] private GUIControl addFriendsButtonScaleControl;
	[SerializeField] private GUIControl shopButtonScaleControl;
	[SerializeField] private NoAdsButton noAdsButton;

	[SerializeField]
	GameObject versusIcon = null;

	[SerializeField]
	[Header("Animation")]
	private SkeletonAnimation animationCardLeft;
	[SerializeField] private SkeletonAnimation animationCardRight;
	/// <summary>
	/// Flip animation played on both card skeletons by SwapCards; nameEventEdge names the event
	/// inside it at which the new state is applied.
	/// </summary>
	[SerializeField] [SpineAnimation("", "animationCard")] private string nameAnimtionToBack;
	[SerializeField] [SpineAnimation("", "animationCard")] private string nameAnimtionToFront;
	[SerializeField] [SpineEvent("", "animationCard")] private string nameEventEdge;
	[SerializeField] private Transform avatarTransform;
	[SerializeField] private GUILayoutCell avatarCell;
	[SerializeField] private Transform avatarTransformOpponent;
	[SerializeField] private GUICharacterAbilities characterAbilities;
	[SerializeField] private GUICharacterAbilities characterOpponentAbilities;
	[SerializeField]
	private SkeletonAnimation pressMeAnimation = null;
	[SpineAnimation("", "pressMeAnimation")]
	[SerializeField] private string pressMeAnimationIdle = null;
	/// <summary>
	/// Quick race player slots. OnUserReady uses a room connection ID directly as the index into
	/// this list, and CreateQuickRaceMatch treats slot 0 as the local player.
	/// </summary>
	[SerializeField] private List<GUIQuickRacePlayerInfo> quickRacePlayersList;

	private Transform cachedTransformRightCard ;
	private Transform cachedTransformLeftCard;
	/// <summary>
	/// Backing field of the MultiplayerScreenType property; CheckLayouters reads this field rather
	/// than the property.
	/// </summary>
	private MultiplayerScreenType multiplayerScreenType;
	/// <summary>
	/// State waiting to be applied; handlers set it before a flip and AnimationCard_State_Event
	/// copies it into MultiplayerScreenType when the edge event fires.
	/// </summary>
	private MultiplayerScreenType nextScreenType;
	/// <summary>
	/// Avatar instances created by this screen; each setter destroys the previous instance before
	/// building a new one, so at most one of each is alive.
	/// </summary>
	private GUICharacter currentCharacter;
	private GUICharacter opponentCharacter;
	/// <summary>
	/// Filled lazily by CachedEventEdge from the left card's skeleton data.
	/// </summary>
	private EventData cachedEventEdge;

	#endregion

	#region Properties

	/// <summary>
	/// Caches the transform on first read; a null cache is looked up again, so a destroyed cached
	/// object is replaced on the next read.
	/// </summary>
	public Transform CachedTransformRightCard
	{
		get
		{
			if (cachedTransformRightCard == null)
				cachedTransformRightCard = rightCardLayouters.transform;

			return cachedTransformRightCard;
		}
	}

	public Transform CachedTransformLeftCard
	{
		get
		{
			if (cachedTransformLeftCard == null)
				cachedTransformLeftCard = leftCardLayouters.transform;

			return cachedTransformLeftCard;
		}
	}

	/// <summary>
	/// The setter runs CheckLayouters only when the value really changes, so assigning the current
	/// state again redraws nothing; Show relies on this and calls CheckLayouters itself afterwards.
	/// </summary>
	public MultiplayerScreenType MultiplayerScreenType
	{
		get
		{
			return multiplayerScreenType;
		}
		private set
		{
			if (multiplayerScreenType != value)
			{
				multiplayerScreenType = value;
				CheckLayouters();
			}
		}
	}

	/// <summary>
	/// Looked up once by name in the left card's skeleton data. Events are compared with this
	/// object by reference, so an event from the right card matches only when both cards share the
	/// same skeleton data.
	/// </summary>
	private EventData CachedEventEdge
	{
		get
		{
			if (cachedEventEdge == null)
				cachedEventEdge = animationCardLeft.Skeleton.Data.FindEvent(nameEventEdge);

			return cachedEventEdge;
		}
	}

	#endregion

	#region Main

	private void ShowThirdPart(System.Action<GUIControl> onFinished, bool immediately, float delay, bool callInvokes)
	{

	}

	private void HideThirdPart(System.Action<GUIControl> onFinished, bool immediately, float delay, bool callInvokes)
	{

	}

	private void OnEnableThirdPart()
	{

	}

	private void OnDisabeThirdPart()
	{

	}

	private void ShowSecondPart(System.Action<GUIControl> onFinished, bool immediately, float delay, bool callInvokes)
	{

	}

	private void HideSecondPart(System.Action<GUIControl> onFinished, bool immediately, float delay, bool callInvokes)
	{

	}

	/// <summary>
	/// Subscribes to the static rooms-found and disconnect events and to the events of the current
	/// room object. OnDisableSecondPart reads Room again when it unsubscribes, so the same Room
	/// instance has to be in place at both calls for the handlers to be removed.
	/// </summary>
	private void OnEnableSecondPart()
	{
		HappyRacingNetworkClient.OnUpdateRoomsFound += NetworkClientConnection_OnUpdateRoomsFound;
		BaseNetworkConnection.OnPlayerDisconnect += BaseNetworkConnection_OnPlayerDisconnect;

		MultiplayerRoom room = MultiplayerGameManager.Instance.Room;
		room.OnUserCharacterChange += MultiplayerRoom_OnUserCharacterChange;
		room.OnUserReady += MultiplayerRoom_OnUserReady;
		room.OnAllUsersReady += MultiplayerRoom_OnAllUsersReady;
		room.OnNewUserConnected += MultiplayerRoom_OnNewUserConnected;
	}

	private void OnDisableSecondPart()
	{
		HappyRacingNetworkClient.OnUpdateRoomsFound -= NetworkClientConnection_OnUpdateRoomsFound;
		BaseNetworkConnection.OnPlayerDisconnect -= BaseNetworkConnection_OnPlayerDisconnect;

		MultiplayerRoom room = MultiplayerGameManager.Instance.Room;
		room.OnUserCharacterChange -= MultiplayerRoom_OnUserCharacterChange;
		room.OnUserReady -= MultiplayerRoom_OnUserReady;
		room.OnAllUsersReady -= MultiplayerRoom_OnAllUsersReady;
		room.OnNewUserConnected -= MultiplayerRoom_OnNewUserConnected;
	}

	/// <summary>
	/// Uses WaitForSecondsRealtime, so the delay runs in real time and does not depend on
	/// Time.timeScale. Once it ends, the server is told to start creating the level.
	/// </summary>
	private IEnumerator StartGame(float delay)
	{
		yield return new WaitForSecondsRealtime(delay);

		MultiplayerGameManager.Instance.NetworkServer.SendStartCreatingLevel();
	}

	/// <summary>
	/// For Record games the match starts at once. For WiFi games every peer shows the versus state,
	/// but only the side whose server is started launches the level after 2 seconds, so a joined
	/// client waits for the host's message.
	/// </summary>
	private void MultiplayerRoom_OnAllUsersReady()
	{
		switch (MultiplayerGameManager.Instance.CurrentMultiplayerType)
		{
			case MultiplayerType.Record:
				MultiplayerGameManager.Instance.StartGame();
				break;
			case MultiplayerType.WiFi:
				MultiplayerScreenType = MultiplayerScreenType.FriendRaceReady;
				if (MultiplayerGameManager.Instance.NetworkServer.IsStarted)
				{
					StartCoroutine(StartGame(2f));				
				}
				break;
			default:
				break;
		}
	}

	/// <summary>
	/// In Record mode connectedID is used as the slot index, and the slot is marked as the current
	/// player when it matches room.CurrentID. For example, ID 1 with CurrentID 0 sets slot 1 to
	/// OtherPlayer with that user's name and country. IDs outside the list are ignored by the
	/// setters. In WiFi mode only the opponent's readiness changes the approval label.
	/// </summary>
	private void MultiplayerRoom_OnUserReady(int connectedID, bool result)
	{
		MultiplayerRoom room = MultiplayerGameManager.Instance.Room;
		MultiplayerUserInformation userInformation = room.GetUserInformation(connectedID);

		switch (MultiplayerGameManager.Instance.CurrentMultiplayerType)
		{
			case MultiplayerType.Record:
				{
					if (userInformation != null)
					{
						MultiplayerInfoStatus status = (userInformation.connectionID == room.CurrentID ? MultiplayerInfoStatus.CurrentPlayer : MultiplayerInfoStatus.OtherPlayer);
						SetQuickPlayerStatus(connectedID, status);
						SetQuickPlayerUser(connectedID, userInformation.userName, userInformation.country);
					}
				}
				break;
			case MultiplayerType.WiFi:
				{
					if (userInformation != null
						&& userInformation.connectionID != room.CurrentID)
					{
						waitingApprovalLabel.text = LocalisationManager.LocalizedStringOrSource("ui.multiplayer.friend.race.approval");
					}
				}
				break;
			default:
				break;
		}
	}

	/// <summary>
	/// Only WiFi rooms show names: the local connection ID writes the left card header and any
	/// other ID writes the right one.
	/// </summary>
	private void MultiplayerRoom_OnNewUserConnected(int connectedID, string userName)
	{
		switch (MultiplayerGameManager.Instance.CurrentMultiplayerType)
		{
			case MultiplayerType.Record:
				break;
			case MultiplayerType.WiFi:
				{
					MultiplayerRoom room = MultiplayerGameManager.Instance.Room;
					if (connectedID == room.CurrentID)
					{
						SetUserName(userName);
					}
					else
					{
						SetOpponentName(userName);
					}
				}
				break;
			default:
				break;
		}
	}

	/// <summary>
	/// A character change from the opponent rebuilds the flipped opponent avatar and moves the host
	/// to the connected state, which shows the confirm button. A change from the local user only
	/// rebuilds the left avatar.
	/// </summary>
	private void MultiplayerRoom_OnUserCharacterChange(int connectedID, string characterID)
	{
		switch (MultiplayerGameManager.Instance.CurrentMultiplayerType)
		{
			case MultiplayerType.Record:
				break;
			case MultiplayerType.WiFi:
				{
					MultiplayerRoom room = MultiplayerGameManager.Instance.Room;

					if (connectedID == room.CurrentID)
					{
						SetUserCharacterAnimation(characterID);
					}
					else
					{
						SetOpponentCharacterAnimation(characterID);
						MultiplayerScreenType = MultiplayerScreenType.FriendRaceGetReadyCreateConnected;
					}
				}
				break;
			default:
				break;
		}
	}

	/// <summary>
	/// A null array leaves the room buttons as they are and falls back to the search state.
	/// Otherwise every button is hidden first, the array is sorted in place by the hash of each
	/// address so the order stays the same between updates, and min(buttons, rooms) buttons are
	/// filled. For example, 5 buttons and 3 rooms show buttons 0 to 2, while 7 rooms show only the
	/// first 5 after sorting. The local variable shadows the field, and only the final assignment
	/// through the property triggers CheckLayouters.
	/// </summary>
	private void NetworkClientConnection_OnUpdateRoomsFound(MultiplayerRoomData[] multiplayerRoomDatas)
	{
		MultiplayerScreenType multiplayerScreenType = MultiplayerScreenType.FriendRaceSearch;

		if (multiplayerRoomDatas != null)
		{

			for (int i = 0; i < roomsButtonsList.Count; i++)
			{
				MultiplayerRoomButton roomButton = roomsButtonsList[i];
				roomButton.gameObject.SetActive(false);
			}

			System.Array.Sort(multiplayerRoomDatas, (a, b) =>
			{
				int aHash = a.address.GetHashCode();
				int bHash = b.address.GetHashCode(); 

				if (aHash > bHash)
					return 1;
				else if (aHash < bHash)
					return -1;

				return 0;
			});

			for (int i = 0; i < roomsButtonsList.Count && i < multiplayerRoomDatas.Length; i++)
			{
				MultiplayerRoomButton roomButton = roomsButtonsList[i];
				MultiplayerRoomData multiplayerRoomData = multiplayerRoomDatas[i];
				roomButton.Init(multiplayerRoomData.address, multiplayerRoomData);
				roomButton.gameObject.SetActive(true);
			}

			if (multiplayerRoomDatas.Length > 0)
				multiplayerScreenType = MultiplayerScreenType.FriendRaceFound;
			else
				multiplayerScreenType = MultiplayerScreenType.FriendRaceSearch;
		}

		MultiplayerScreenType = multiplayerScreenType;
	}

	/// <summary>
	/// Any disconnect flips both cards back to the friend race type choice, and entering that state
	/// stops both client and server.
	/// </summary>
	private void BaseNetworkConnection_OnPlayerDisconnect(int connectionID)
	{
		nextScreenType = MultiplayerScreenType.FriendRaceType;
		SwapCards(CardsToSwapType.Both);
	}

	#endregion

	#region Unity

	/// <summary>
	/// Every subscription made here is removed in the same order in OnDisable, so the buttons and
	/// skeletons must exist and keep their AnimationState while the screen is enabled.
	/// </summary>
	private void OnEnable()
	{
		shopButton.OnClick += ButtonShop_OnClick;
		backButton.OnClick += BackButton_OnClick;
		quickRaceButton.OnClick += QuickRaceButton_OnClick;
		goQuickRaceButton.OnClick += GoQuickRaceButton_OnClick;
		cancelQuickRaceButton.OnClick += CancelQuickRaceButton_OnClick;
		friendRaceButton.OnClick += FriendRaceButton_OnClick;
		playWiFiButton.OnClick += PlayWiFiButton_OnClick;
		firstMatchButton.OnClick += FirstMatchButton_OnClick;
		createMatchButton.OnClick += CreateMatchButton_OnClick;
		confirmButton.OnClick += ConfirmButton_OnClick;
		leaderboardButton.OnClick += LeaderboardButton_OnClick;
		addFriendButton.OnClick += AddFriendButton_OnClick;

		// Both cards report to the same handlers. During a two-card flip the edge event fires
		// twice, and the property setter ignores the second, equal assignment.
		animationCardLeft.State.Event += AnimationCard_State_Event;
		animationCardLeft.State.Complete += AnimationCard_State_Complete;
		animationCardRight.State.Event += AnimationCard_State_Event;
		animationCardRight.State.Complete += AnimationCard_State_Complete;

		OnEnableSecondPart();

		for (int i = 0; i < roomsButtonsList.Count; i++)
		{
			MultiplayerRoomButton roomButton = roomsButtonsList[i];
			roomButton.OnRoomEntered += MultiplayerRoomButton_OnRoomEntered;
		}

		CustomGUI.OnDebugGUI += CustomGUI_OnGUI;
	}

	private void OnDisable()
	{
		shopButton.OnClick -= ButtonShop_OnClick;
		backButton.OnClick -= BackButton_OnClick;
		quickRaceButton.OnClick -= QuickRaceButton_OnClick;
		goQuickRaceButton.OnClick -= GoQuickRaceButton_OnClick;
		cancelQuickRaceButton.OnClick -= CancelQuickRaceButton_OnClick;
		friendRaceButton.OnClick -= FriendRaceButton_OnClick;
		playWiFiButton.OnClick -= PlayWiFiButton_OnClick;
		firstMatchButton.OnClick -= FirstMatchButton_OnClick;
		createMatchButton.OnClick -= CreateMatchButton_OnClick;
		confirmButton.OnClick -= ConfirmButton_OnClick;
		leaderboardButton.OnClick -= LeaderboardButton_OnClick;
		addFriendButton.OnClick -= AddFriendButton_OnClick;

		animationCardLeft.State.Event -= AnimationCard_State_Event;
		animationCardLeft.State.Complete -= AnimationCard_State_Complete;
		animationCardRight.State.Event -= AnimationCard_State_Event;
		animationCardRight.State.Complete -= AnimationCard_State_Complete;

		OnDisableSecondPart();

		for (int i = 0; i < roomsButtonsList.Count; i++)
		{
			MultiplayerRoomButton roomButton = roomsButtonsList[i];
			roomButton.OnRoomEntered -= MultiplayerRoomButton_OnRoomEntered;
		}

		CustomGUI.OnDebugGUI -= CustomGUI_OnGUI;
	}

	/// <summary>
	/// If both client and server are running, the client is taken as the connection. QuickRaceReady
	/// resumes as QuickRace. The three late friend race states resume as the join state only while
	/// the connection is still connected; otherwise they drop back to the type choice. The other
	/// states keep their value, which the setter ignores, so the explicit CheckLayouters(true)
	/// further down is what redraws them.
	/// </summary>
	public override void Show(System.Action<GUIControl> onFinished, bool immediately = false, float delay = 0, bool callInvokes = true)
	{
		NetworkUserManager.Instance.GetCurrentUserInfo();
		pressMeAnimation.gameObject.SetActive(false);

		BaseNetworkConnection connection = null;
		if (MultiplayerGameManager.Instance.NetworkClient.IsStarted)
		{
			connection = MultiplayerGameManager.Instance.NetworkClient;
		}
		else if (MultiplayerGameManager.Instance.NetworkServer.IsStarted)
		{
			connection = MultiplayerGameManager.Instance.NetworkServer;
		}

		switch (MultiplayerScreenType)
		{
			case MultiplayerScreenType.Main:
				{
					MultiplayerScreenType = MultiplayerScreenType.Main;
				}
				break;
			case MultiplayerScreenType.QuickRace:
			case MultiplayerScreenType.QuickRaceReady:
				{
					MultiplayerScreenType = MultiplayerScreenType.QuickRace;
				}
				break;
			case MultiplayerScreenType.FriendRaceType:
				{
					MultiplayerScreenType = MultiplayerScreenType.FriendRaceType;
				}
				break;
			case MultiplayerScreenType.FriendRaceSearch:
				{
					MultiplayerScreenType = MultiplayerScreenType.FriendRaceSearch;
				}
				break;
			case MultiplayerScreenType.FriendRaceFound:
				{
					MultiplayerScreenType = MultiplayerScreenType.FriendRaceFound;
				}
				break;
			case MultiplayerScreenType.FriendRaceGetReadyCreateWaiting:
				{
					MultiplayerScreenType = MultiplayerScreenType.FriendRaceGetReadyCreateWaiting;
				}
				break;
			case MultiplayerScreenType.FriendRaceGetReadyCreateConnected:
			case MultiplayerScreenType.FriendRaceGetReadyJoin:
			case MultiplayerScreenType.FriendRaceReady:
				{
					if (connection != null
						&& connection.IsConnected)
					{
						MultiplayerScreenType = MultiplayerScreenType.FriendRaceGetReadyJoin;

						MultiplayerGameManager.Instance.Room.ResetRoomFinish();

						// Only the host side has a HappyRacingNetworkServer connection. It picks a
						// new random level, stores it in both LevelManager and the room, and sends
						// it to the peer, so both sides race the same level.
						HappyRacingNetworkServer networkServer = connection as HappyRacingNetworkServer;

						if (networkServer != null)
						{
							LevelManager.Instance.CurrentLevelID = MultiplayerGameManager.Instance.GetRandomLevel();
							MultiplayerGameManager.Instance.Room.LevelID = LevelManager.Instance.CurrentLevelID;
							networkServer.SendChangeLevelMessage(LevelManager.Instance.CurrentLevelID);							
						}

						// The opponent is the first room entry whose connection ID differs from
						// the local connection's. Its ready flag chooses the approval text, and
						// its character rebuilds the right avatar.
						MultiplayerUserInformation playerinformation = MultiplayerGameManager.Instance.Room.PlayersInformations.Find(obj => obj.connectionID != connection.ConnectionID);

						if (playerinformation != null)
						{
							if (playerinformation.isReady)
							{
								waitingApprovalLabel.text = LocalisationManager.LocalizedStringOrSource("ui.multiplayer.friend.race.approval");
							}
							else
							{
								waitingApprovalLabel.text = LocalisationManager.LocalizedStringOrSource("ui.multiplayer.friend.race.wait.approval");
							}

							SetOpponentCharacterAnimation(playerinformation.characterID);
						}
					}
					else
					{
						MultiplayerScreenType = MultiplayerScreenType.FriendRaceType;
					}
				}
				break;
			default:
				break;
		}

		SetLeaderboardCup();

		// An existing avatar gets its skeleton assets reloaded and its idle replayed. If the
		// selected character changed while the screen was hidden, the avatar is destroyed and
		// rebuilt from CharacterManager's current ID; with no avatar yet, one is built directly.
		if (currentCharacter != null)
		{
			RefreshSkeletonAnimation(currentCharacter.SkeletonAnimation);

			currentCharacter.PlayIdleLong();

			string currentCharacterID = currentCharacter.CharacterID;
			string characterID = SingletonMonoBehaviour<CharacterManager>.Instance.CurrentCharacterID;

			if (characterID != currentCharacterID)
			{
				Destroy(currentCharacter.gameObject);

				currentCharacter = SetUserCharacterAnimation(SingletonMonoBehaviour<CharacterManager>.Instance.CurrentCharacterID);
			}
		}
		else
		{
			currentCharacter = SetUserCharacterAnimation(SingletonMonoBehaviour<CharacterManager>.Instance.CurrentCharacterID);
		}

		versusIcon.SetActive(false);

		// Passes true so that the Main branch shows and hides its side controls instantly instead
		// of animating them while the screen itself appears.
		CheckLayouters(true);

		ShowProposals();

		ShowSecondPart(onFinished, immediately: immediately, delay: delay, callInvokes: callInvokes);

		base.Show(onFinished, immediately: immediately, delay: delay, callInvokes: callInvokes);
	}

	public override void Hide(System.Action<GUIControl> onFinished, bool immediately = false, float delay = 0, bool callInvokes = true)
	{
		HideSecondPart(onFinished, immediately: immediately, delay: delay, callInvokes: callInvokes);

		// Undoes the ProposalCornerEnable call made by ShowProposals during Show.
		GUIManager.ProposalCornerDisable();

		base.Hide(onFinished, immediately: immediately, delay: delay, callInvokes: callInvokes);
	}

	#endregion

	#region Gameplay

	/// <summary>
	/// Replaces the opponent avatar with a new one rotated 180 degrees around Y so that it faces
	/// the player. The field becomes null when no GUICharacter matches the ID.
	/// </summary>
	private GUICharacter SetOpponentCharacterAnimation(string characterID)
	{
		if (opponentCharacter != null)
		{
			Destroy(opponentCharacter.gameObject);
			opponentCharacter = null;
		}

		opponentCharacter = CreateCharacterAnimation(characterOpponentAbilities, avatarTransformOpponent, characterID, isFlip: true);

		return opponentCharacter;
	}

	private void SetOpponentName(string name)
	{
		rightCardHeader.text = name;
	}

	private void SetUserName(string name)
	{
		leftCardHeader.text = name;
	}

	/// <summary>
	/// Same replacement for the local avatar, without the flip. An empty ID falls back to
	/// CharacterManager's current character inside CreateCharacterAnimation.
	/// </summary>
	private GUICharacter SetUserCharacterAnimation(string characterID)
	{
		if (currentCharacter != null)
		{
			Destroy(currentCharacter.gameObject);
			currentCharacter = null;
		}

		currentCharacter = CreateCharacterAnimation(characterAbilities, avatarTransform, characterID);

		return currentCharacter;
	}

	/// <summary>
	/// Puts every non-null quick race slot back to waiting, with empty name and country, before a
	/// new Record search; null entries are skipped.
	/// </summary>
	private void ResetQuickPlayersStatus()
	{
		for (int i = 0; i < quickRacePlayersList.Count; i++)
		{
			GUIQuickRacePlayerInfo quickPlayerInfo = quickRacePlayersList[i];

			if (quickPlayerInfo != null)
			{
				quickPlayerInfo.SetStatus(MultiplayerInfoStatus.WaitingPlayer);
				quickPlayerInfo.SetUser(string.Empty, string.Empty);
			}
		}
	}

	/// <summary>
	/// Indices outside 0 to Count-1 are ignored without error, so room IDs larger than the slot
	/// list simply show nothing.
	/// </summary>
	private void SetQuickPlayerStatus(int playerIndex, MultiplayerInfoStatus status)
	{
		if (playerIndex >= 0 && playerIndex < quickRacePlayersList.Count)
		{
			quickRacePlayersList[playerIndex].SetStatus(status);
		}
	}

	/// <summary>
	/// Uses the same bounds rule as SetQuickPlayerStatus.
	/// </summary>
	private void SetQuickPlayerUser(int playerIndex, string userName, string country)
	{
		if (playerIndex >= 0 && playerIndex < quickRacePlayersList.Count)
		{
			quickRacePlayersList[playerIndex].SetUser(userName, country);
		}
	}

	/// <summary>
	/// Expects at least one slot in quickRacePlayersList and marks slot 0 as the local player.
	/// </summary>
	private void CreateQuickRaceMatch()
	{
		GUIQuickRacePlayerInfo currentPlayer = quickRacePlayersList[0];

		currentPlayer.SetStatus(MultiplayerInfoStatus.CurrentPlayer);
	}

	/// <summary>
	/// Destroys every child under both avatar parents, including any avatar this screen created.
	/// </summary>
	private void CleanAnimations()
	{
		avatarTransform.DestroyAllChildren();
		avatarTransformOpponent.DestroyAllChildren();
	}
	
	/// <summary>
	/// Starts the flip that changes state: each chosen card plays the to-back animation once on
	/// track 0, and its layouter parent is mirrored on x to -1. Input for this screen is blocked
	/// here and unblocked only in AnimationCard_State_Complete. The state itself changes later, at
	/// the edge event.
	/// </summary>
	private void SwapCards(CardsToSwapType type)
	{
		switch (type)
		{
			case CardsToSwapType.None:
				break;
			case CardsToSwapType.Left:
				animationCardLeft.State.SetAnimation(0, nameAnimtionToBack, false);
				leftCardLayouters.transform.localScale = new Vector3(-1, 1, 1);
				break;
			case CardsToSwapType.Right:
				animationCardRight.State.SetAnimation(0, nameAnimtionToBack, false);
				rightCardLayouters.transform.localScale = new Vector3(-1, 1, 1);
				break;
			case CardsToSwapType.Both:
				animationCardLeft.State.SetAnimation(0, nameAnimtionToBack, false);
				animationCardRight.State.SetAnimation(0, nameAnimtionToBack, false);
				leftCardLayouters.transform.localScale = new Vector3(-1, 1, 1);
				rightCardLayouters.transform.localScale = new Vector3(-1, 1, 1);
				break;
			default:
				break;
		}
		GUIManager.InputDisable(this);
	}

	/// <summary>
	/// Finds the prefab in GUIManager.GUICharacters whose CharacterID matches, instantiates it
	/// under the parent at local origin with no rotation and 0.9 scale, starts its long idle and
	/// fills the abilities panel. It returns null, and leaves the abilities panel unchanged, when
	/// the parent is null or no prefab matches.
	/// </summary>
	private GUICharacter CreateCharacterAnimation(GUICharacterAbilities characterAbilities, Transform parentTransform, string characterID = "", bool isFlip = false)
	{
		if (parentTransform != null)
		{
			string currentCharacterID = (!string.IsNullOrEmpty(characterID) ? characterID : SingletonMonoBehaviour<CharacterManager>.Instance.CurrentCharacterID);
			GUICharacter character = GUIManager.GUICharacters.Find(obj => obj.CharacterID == currentCharacterID);

			if (character != null)
			{
				GUICharacter instance = Instantiate(character);

				instance.CachedTransform.parent = parentTransform;
				instance.CachedTransform.localPosition = Vector3.zero;
				instance.CachedTransform.localScale = Vector3.one * 0.9f;
				instance.CachedTransform.localEulerAngles = Vector3.zero;
				instance.PlayIdleLong();
				characterAbilities.SetAbilities(instance);

				// The flip is applied after the rotation reset above; otherwise that reset would
				// overwrite it.
				if (isFlip)
					instance.CachedTransform.localEulerAngles = new Vector3(0, 180f, 0);

				return instance;
			}
		}

		return null;
	}

	/// <summary>
	/// Switches on the backing field and sets every visible piece for the current state.
	/// isImmediately is only used by the Main branch. Layouters that a branch does not mention keep
	/// their previous active state, which is why the inner search, found, waiting and connected
	/// layouters are set explicitly in the branches that show their parent.
	/// </summary>
	private void CheckLayouters(bool isImmediately = false)
	{		
		switch (multiplayerScreenType)
		{
			case MultiplayerScreenType.Main:
				{
					// Entering Main always stops client and server, so leaving the lobby
					// sub-states tears down any WiFi session.
					MultiplayerGameManager.Instance.StopClient();
					MultiplayerGameManager.Instance.StopServer();

					quickRaceButton.enabled = true;
					friendRaceButton.enabled = true;
					leftCardHeader.text = LocalisationManager.Instance.GetTextByKey("ui.multiplayer.friend.race.header.main");
					rightCardHeader.text = LocalisationManager.Instance.GetTextByKey("ui.multiplayer.quick.race.header.main"); ;
					mainRightCardLayouter.gameObject.SetActive(true);
					mainLeftCardLayouter.gameObject.SetActive(true);
					quickRaceLeftCardLayouter.gameObject.SetActive(false);
					quickRaceRightCardLayouter.gameObject.SetActive(false);
					quickRaceReadyRightCardLayouter.gameObject.SetActive(false);
					friendRaceRightCardLayouter.gameObject.SetActive(false);
					friendRaceRightCardWaitingLayouter.gameObject.SetActive(false);
					friendRaceRightCardOpponentLayouter.gameObject.SetActive(false);
					confirmButton.gameObject.SetActive(false);
					versusIcon.SetActive(false);

					// Immediate mode passes true for both flags to the controls; the animated path
					// shows the shop control only when it is hidden.
					if (isImmediately)
					{
						scorePositionControl.Hide(null, true, true);
						headerPositionControl.Show(null, true, true);
						noADSScaleControl.Show(null, true, true);
						settingsPositionControl.Show(null, true, true);
						addFriendsButtonScaleControl.Show(null, true, true);
						shopButtonScaleControl.Show(null, true, true);
					}
					else
					{
						scorePositionControl.Hide();
						headerPositionControl.Show();
						noADSScaleControl.Show();
						settingsPositionControl.Show();
						addFriendsButtonScaleControl.Show();

						if (shopButtonScaleControl.IsHidden)
						{
							shopButtonScaleControl.Show();
						}
					}

					ShowNoAdsProposal(true);
					GUIManager.ProposalScreen.ShowCornerButton(false);
				}
				break;
			case MultiplayerScreenType.QuickRace:
				{
					// The label is written whenever the callback returns, which can be after the
					// state has already moved on.
					MultiplayerGameManager.Instance.GetOnlinePlayersNumber(number => 
					{
						onlinePlayersLabel.text = number.ToString();
					});

					// The press-me hint on the leaderboard button loops until
					// LeaderboardButton_OnClick stores the tutorial key as true.
					if (!CustomPlayerPrefs.GetBool("Is_leaderboard_button_tutorial_complited"))
					{
						pressMeAnimation.gameObject.SetActive(true);
						pressMeAnimation.State.SetAnimation(0, pressMeAnimationIdle, true);
					}
						
					quickRaceButton.enabled = false;
					friendRaceButton.enabled = false;
					leftCardHeader.text = NetworkUserManager.Instance.CurrentUserNickname;
					rightCardHeader.text = LocalisationManager.Instance.GetTextByKey("ui.multiplayer.quick.race.header");
					mainRightCardLayouter.gameObject.SetActive(false);
					mainLeftCardLayouter.gameObject.SetActive(false);
					quickRaceLeftCardLayouter.gameObject.SetActive(true);
					quickRaceRightCardLayouter.gameObject.SetActive(true);
					quickRaceReadyRightCardLayouter.gameObject.SetActive(false);
					friendRaceRightCardLayouter.gameObject.SetActive(false);
					friendRaceRightCardWaitingLayouter.gameObject.SetActive(false);
					friendRaceRightCardOpponentLayouter.gameObject.SetActive(false);
					confirmButton.gameObject.SetActive(false);
					versusIcon.SetActive(false);

					scorePositionControl.Show();
					headerPositionControl.Hide();
					// The no-ads button is switched off only once the control has finished hiding,
					// through the Hide callback.
					noADSScaleControl.Hide(noADSScaleControl => ShowNoAdsProposal(false));
					settingsPositionControl.Hide();
					addFriendsButtonScaleControl.Hide();
					GUIManager.ProposalScreen.HideCornerButton(false);

					if (shopButtonScaleControl.IsHidden)
					{
						shopButtonScaleControl.Show();
					}
				}
				break;
			case MultiplayerScreenType.QuickRaceReady:
				{
					quickRaceButton.enabled = false;
					friendRaceButton.enabled = false;
					leftCardHeader.text = NetworkUserManager.Instance.CurrentUserNickname;
					rightCardHeader.text = LocalisationManager.Instance.GetTextByKey("ui.multiplayer.quick.race.header.ready");
					mainRightCardLayouter.gameObject.SetActive(false);
					mainLeftCardLayouter.gameObject.SetActive(false);
					quickRaceLeftCardLayouter.gameObject.SetActive(true);
					quickRaceRightCardLayouter.gameObject.SetActive(false);
					quickRaceReadyRightCardLayouter.gameObject.SetActive(true);
					friendRaceRightCardLayouter.gameObject.SetActive(false);
					friendRaceRightCardWaitingLayouter.gameObject.SetActive(false);
					friendRaceRightCardOpponentLayouter.gameObject.SetActive(false);
					confirmButton.gameObject.SetActive(false);
					versusIcon.SetActive(false);

					scorePositionControl.Hide();
					shopButtonScaleControl.Hide();
				}
				break;
			case MultiplayerScreenType.FriendRaceType:
				{
					quickRaceButton.enabled = false;
					friendRaceButton.enabled = false;
					leftCardHeader.text = NetworkUserManager.Instance.CurrentUserNickname;
					rightCardHeader.text = LocalisationManager.Instance.GetTextByKey("ui.multiplayer.friend.race.type.header");
					mainRightCardLayouter.gameObject.SetActive(false);
					mainLeftCardLayouter.gameObject.SetActive(false);
					quickRaceLeftCardLayouter.gameObject.SetActive(true);
					quickRaceRightCardLayouter.gameObject.SetActive(false);
					quickRaceReadyRightCardLayouter.gameObject.SetActive(false);
					friendRaceRightCardLayouter.gameObject.SetActive(true);
					friendRaceRightCardWaitingLayouter.gameObject.SetActive(false);
					friendRaceRightCardOpponentLayouter.gameObject.SetActive(false);
					confirmButton.gameObject.SetActive(false);
					versusIcon.SetActive(false);

					scorePositionControl.Hide();
					headerPositionControl.Hide();
					noADSScaleControl.Hide(noADSScaleControl => ShowNoAdsProposal(false));
					settingsPositionControl.Hide();
					addFriendsButtonScaleControl.Hide();
					GUIManager.ProposalScreen.HideCornerButton(false);

					// The type choice is a fresh start for a friend race, so any client or server
					// left over from searching or creating is stopped.
					MultiplayerGameManager.Instance.StopClient();
					MultiplayerGameManager.Instance.StopServer();
				}
				break;
			case MultiplayerScreenType.FriendRaceSearch:
				{
					leftCardHeader.text = NetworkUserManager.Instance.CurrentUserNickname;
					rightCardHeader.text = LocalisationManager.Instance.GetTextByKey("ui.multiplayer.friend.race.wait.header");
					mainRightCardLayouter.gameObject.SetActive(false);
					mainLeftCardLayouter.gameObject.SetActive(false);
					quickRaceLeftCardLayouter.gameObject.SetActive(true);
					quickRaceRightCardLayouter.gameObject.SetActive(false);
					quickRaceReadyRightCardLayouter.gameObject.SetActive(false);
					friendRaceRightCardLayouter.gameObject.SetActive(false);
					friendRaceRightCardWaitingLayouter.gameObject.SetActive(true);
					friendRaceRightCardOpponentLayouter.gameObject.SetActive(false);
					confirmButton.gameObject.SetActive(false);
					versusIcon.SetActive(false);

					// Inside the waiting card, the search layouter is shown and the found layouter
					// hidden; FriendRaceFound swaps them.
					friendRaceRightCardSearchLayouter.gameObject.SetActive(true);
					friendRaceRightCardFoundLayouter.gameObject.SetActive(false);

					// Searching is always a WiFi game, so later room events are handled by the
					// WiFi branches.
					MultiplayerGameManager.Instance.CurrentMultiplayerType = MultiplayerType.WiFi;
				}
				break;
			case MultiplayerScreenType.FriendRaceFound:
				{
					leftCardHeader.text = NetworkUserManager.Instance.CurrentUserNickname;
					rightCardHeader.text = LocalisationManager.Instance.GetTextByKey("ui.multiplayer.friend.race.wait.header");
					mainRightCardLayouter.gameObject.SetActive(false);
					mainLeftCardLayouter.gameObject.SetActive(false);
					quickRaceLeftCardLayouter.gameObject.SetActive(true);
					quickRaceRightCardLayouter.gameObject.SetActive(false);
					quickRaceReadyRightCardLayouter.gameObject.SetActive(false);
					friendRaceRightCardLayouter.gameObject.SetActive(false);
					friendRaceRightCardWaitingLayouter.gameObject.SetActive(true);
					friendRaceRightCardOpponentLayouter.gameObject.SetActive(false);
					versusIcon.SetActive(false);
					confirmButton.gameObject.SetActive(false);

					friendRaceRightCardSearchLayouter.gameObject.SetActive(false);
					friendRaceRightCardFoundLayouter.gameObject.SetActive(true);
				}
				break;
			// Joined peer's view: opponent card with the connected sub-layouter, confirm button
			// visible, and the approval label reset to waiting. Show may then overwrite that label
			// from the opponent's ready flag.
			case MultiplayerScreenType.FriendRaceGetReadyJoin:
				{
					leftCardHeader.text = NetworkUserManager.Instance.CurrentUserNickname;
					rightCardHeader.text = string.Empty;
					mainRightCardLayouter.gameObject.SetActive(false);
					mainLeftCardLayouter.gameObject.SetActive(false);
					quickRaceLeftCardLayouter.gameObject.SetActive(true);
					quickRaceRightCardLayouter.gameObject.SetActive(false);
					quickRaceReadyRightCardLayouter.gameObject.SetActive(false);
					friendRaceRightCardLayouter.gameObject.SetActive(false);
					friendRaceRightCardWaitingLayouter.gameObject.SetActive(false);
					friendRaceRightCardOpponentLayouter.gameObject.SetActive(true);
					friendRaceRightCardOpponentWaitingLayouter.gameObject.SetActive(false);
					friendRaceRightCardOpponentConnectedLayouter.gameObject.SetActive(true);

					waitingApprovalLabel.gameObject.SetActive(true);
					confirmButton.gameObject.SetActive(true);
					versusIcon.SetActive(false);

					if (shopButtonScaleControl.IsHidden)
					{
						shopButtonScaleControl.Show();
					}

					waitingApprovalLabel.text = LocalisationManager.LocalizedStringOrSource("ui.multiplayer.friend.race.wait.approval");
				}
				break;
			// Host waiting for an opponent: the opponent card shows the waiting sub-layouter.
			// MultiplayerRoom_OnUserCharacterChange or OnPlayerConnectedTest moves this state to
			// CreateConnected.
			case MultiplayerScreenType.FriendRaceGetReadyCreateWaiting:
				{
					leftCardHeader.text = NetworkUserManager.Instance.CurrentUserNickname;
					rightCardHeader.text = LocalisationManager.Instance.GetTextByKey("ui.multiplayer.friend.race.create.wait");
					mainRightCardLayouter.gameObject.SetActive(false);
					mainLeftCardLayouter.gameObject.SetActive(false);
					quickRaceLeftCardLayouter.gameObject.SetActive(true);
					quickRaceRightCardLayouter.gameObject.SetActive(false);
					quickRaceReadyRightCardLayouter.gameObject.SetActive(false);
					friendRaceRightCardLayouter.gameObject.SetActive(false);
					friendRaceRightCardWaitingLayouter.gameObject.SetActive(false);
					friendRaceRightCardOpponentLayouter.gameObject.SetActive(true);
					versusIcon.SetActive(false);
					

					friendRaceRightCardOpponentWaitingLayouter.gameObject.SetActive(true);
					friendRaceRightCardOpponentConnectedLayouter.gameObject.SetActive(false);
				}
				break;
			// Headers are not written in this branch, so the names set by
			// MultiplayerRoom_OnNewUserConnected stay on the cards.
			case MultiplayerScreenType.FriendRaceGetReadyCreateConnected:
				{
					mainRightCardLayouter.gameObject.SetActive(false);
					mainLeftCardLayouter.gameObject.SetActive(false);
					quickRaceLeftCardLayouter.gameObject.SetActive(true);
					quickRaceRightCardLayouter.gameObject.SetActive(false);
					quickRaceReadyRightCardLayouter.gameObject.SetActive(false);
					friendRaceRightCardLayouter.gameObject.SetActive(false);
					friendRaceRightCardWaitingLayouter.gameObject.SetActive(false);
					friendRaceRightCardOpponentLayouter.gameObject.SetActive(true);
					versusIcon.SetActive(false);
					confirmButton.gameObject.SetActive(true);
					waitingApprovalLabel.gameObject.SetActive(true);
					

					friendRaceRightCardOpponentWaitingLayouter.gameObject.SetActive(false);
					friendRaceRightCardOpponentConnectedLayouter.gameObject.SetActive(true);

					if (shopButtonScaleControl.IsHidden)
					{
						shopButtonScaleControl.Show();
					}
				}
				break;
			// Both players confirmed: the versus icon shows, confirm and the approval label are
			// hidden, and the shop control is hidden only if it is currently shown.
			case MultiplayerScreenType.FriendRaceReady:
				{
					mainRightCardLayouter.gameObject.SetActive(false);
					mainLeftCardLayouter.gameObject.SetActive(false);
					quickRaceLeftCardLayouter.gameObject.SetActive(true);
					quickRaceRightCardLayouter.gameObject.SetActive(false);
					quickRaceReadyRightCardLayouter.gameObject.SetActive(false);
					friendRaceRightCardLayouter.gameObject.SetActive(false);
					friendRaceRightCardWaitingLayouter.gameObject.SetActive(false);
					friendRaceRightCardOpponentLayouter.gameObject.SetActive(true);
					versusIcon.SetActive(true);
					confirmButton.gameObject.SetActive(false);
					waitingApprovalLabel.gameObject.SetActive(false);
					

					if (shopButtonScaleControl.IsShown)
					{
						shopButtonScaleControl.Hide();
					}

					friendRaceRightCardOpponentWaitingLayouter.gameObject.SetActive(false);
					friendRaceRightCardOpponentConnectedLayouter.gameObject.SetActive(true);

					waitingApprovalLabel.gameObject.SetActive(false);
				}
				break;
			default:
				break;
		}
	}

	/// <summary>
	/// The rating label is updated only when a current network user exists. A league outside the
	/// four cases keeps whatever cup sprite was set before.
	/// </summary>
	private void SetLeaderboardCup()
	{
		NetworkUser user = NetworkUserManager.Instance.CurrentNetworkUser;

		if (user != null)
		{
			ratingLeagueLabel.text = user.Rating.ToString();
		}

		switch (MultiplayerGameManager.Instance.CurrentLeague)
		{
			case LeagueType.Bronze:
				leaderboardCupSprite.SetSprite(spriteCupBronzeLeagueName);
				break;
			case LeagueType.Silver:
				leaderboardCupSprite.SetSprite(spriteCupSilverLeagueName);
				break;
			case LeagueType.Gold:
				leaderboardCupSprite.SetSprite(spriteCupGoldLeagueName);
				break;
			case LeagueType.Platina:
				leaderboardCupSprite.SetSprite(spriteCupPlatinaLeagueName);
				break;
			default:
				break;
		}
	}

	/// <summary>
	/// The no-ads button is visible only when the caller allows it and no-ads has not already been
	/// enabled in StatisticsManager.
	/// </summary>
	private void ShowNoAdsProposal(bool isAvailable)
	{
		noAdsButton.gameObject.SetActive(!SingletonMonoBehaviour<StatisticsManager>.Instance.IsNoADSEnable && isAvailable);
	}

	/// <summary>
	/// Asks ProposalManager for a popup only when no GUI popup is active, then turns on the
	/// proposal corner, which Hide turns off again.
	/// </summary>
	private void ShowProposals()
	{
		if (SingletonMonoBehaviour<ProposalManager>.Instance.CurrentProposalPopup != ProposalPopupType.Rate || SingletonMonoBehaviour<ProposalManager>.Instance.CurrentProposalPopup != ProposalPopupType.ChosenCharacter)
		{
			if (GUIManager.ActivePopup == null)
				SingletonMonoBehaviour<ProposalManager>.Instance.GetProposalPopup();
		}

		GUIManager.ProposalCornerEnable();
	}

	/// <summary>
	/// Resets every non-null atlas asset first and then the skeleton data asset, then reinitialises
	/// the skeleton with overwrite, so the avatar is rebuilt from freshly loaded data. A null
	/// skeleton does nothing.
	/// </summary>
	private void RefreshSkeletonAnimation(SkeletonAnimation skeletonAnimation)
	{
		if (skeletonAnimation != null)
		{
			foreach (Spine.Unity.AtlasAsset asset in skeletonAnimation.skeletonDataAsset.atlasAssets)
			{
				if (asset != null)
				{
					asset.Reset();
				}
			}

			skeletonAnimation.skeletonDataAsset.Reset();
			skeletonAnimation.Initialize(true);
		}
	}

	#endregion

	#region Events

	/// <summary>
	/// Sends the ready message through the client if it is started, otherwise through the server.
	/// The screen then waits for the room's OnUserReady and OnAllUsersReady events, and does not
	/// change state here.
	/// </summary>
	private void ConfirmButton_OnClick()
	{
		SingletonMonoBehaviour<AudioManager>.Instance.PlaySingleAudioWithKey("ButtonPress2");

		if (MultiplayerGameManager.Instance.NetworkClient.IsStarted)
		{
			SingletonMonoBehaviour<MessageManager>.Instance.SendReadyMessage(true, MultiplayerGameManager.Instance.NetworkClient);
		}
		else if (MultiplayerGameManager.Instance.NetworkServer.IsStarted)
		{
			SingletonMonoBehaviour<MessageManager>.Instance.SendReadyMessage(true, MultiplayerGameManager.Instance.NetworkServer);
		}

		shopButtonScaleControl.Hide();
	}

	/// <summary>
	/// Host path: the client is stopped before the server starts, so this device never runs both.
	/// The room is created with the level and player limit currently stored on the room.
	/// </summary>
	private void CreateMatchButton_OnClick()
	{
		nextScreenType = MultiplayerScreenType.FriendRaceGetReadyCreateWaiting;
		SwapCards(CardsToSwapType.Right);
		SingletonMonoBehaviour<AudioManager>.Instance.PlaySingleAudioWithKey("ButtonPress2");
		MultiplayerGameManager.Instance.StopClient();
		MultiplayerGameManager.Instance.StartServer();
		MultiplayerGameManager.Instance.CurrentMultiplayerType = MultiplayerType.WiFi;

		MultiplayerRoom room = MultiplayerGameManager.Instance.Room;

		MultiplayerGameManager.Instance.NetworkServer.CreateRoom(room.LevelID, room.MaxPlayersCount);
	}

	/// <summary>
	/// Only flips the right card to the join state; no connection is opened here.
	/// </summary>
	private void FirstMatchButton_OnClick()
	{
		nextScreenType = MultiplayerScreenType.FriendRaceGetReadyJoin;
		SwapCards(CardsToSwapType.Right);
		SingletonMonoBehaviour<AudioManager>.Instance.PlaySingleAudioWithKey("ButtonPress2");
	}

	/// <summary>
	/// Join path: the server is stopped and the client started, and rooms then arrive through
	/// NetworkClientConnection_OnUpdateRoomsFound.
	/// </summary>
	private void PlayWiFiButton_OnClick()
	{
		nextScreenType = MultiplayerScreenType.FriendRaceSearch;
		SwapCards(CardsToSwapType.Right);
		SingletonMonoBehaviour<AudioManager>.Instance.PlaySingleAudioWithKey("ButtonPress2");

		MultiplayerGameManager.Instance.StopServer();
		MultiplayerGameManager.Instance.StartClient();
	}

	private void FriendRaceButton_OnClick()
	{
		nextScreenType = MultiplayerScreenType.FriendRaceType;
		SwapCards(CardsToSwapType.Both);
		SingletonMonoBehaviour<AudioManager>.Instance.PlaySingleAudioWithKey("ButtonPress2");

	}

	/// <summary>
	/// From Main this leaves the lobby for the main screen. From any other state both cards flip
	/// back to Main. In every case the recorder request and both network roles are stopped, so no
	/// session outlives a back press.
	/// </summary>
	private void BackButton_OnClick()
	{
		SingletonMonoBehaviour<AudioManager>.Instance.PlaySingleAudioWithKey("ButtonPress2");
		RecorderManager.Instance.StopRequest();
		switch (MultiplayerScreenType)
		{
			case MultiplayerScreenType.Main:
				{
					MultiplayerGameManager.Instance.CurrentMultiplayerType = MultiplayerType.None;
					GUIManager.ShowNextScreen(ScreenType.Main);
				}
				break;
			case MultiplayerScreenType.QuickRace:
			case MultiplayerScreenType.QuickRaceReady:
			case MultiplayerScreenType.FriendRaceType:
			case MultiplayerScreenType.FriendRaceSearch:
			case MultiplayerScreenType.FriendRaceFound:
			case MultiplayerScreenType.FriendRaceGetReadyCreateWaiting:
			case MultiplayerScreenType.FriendRaceGetReadyCreateConnected:
			case MultiplayerScreenType.FriendRaceGetReadyJoin:
			case MultiplayerScreenType.FriendRaceReady:
				{
					nextScreenType = MultiplayerScreenType.Main;
					SwapCards(CardsToSwapType.Both);
				}
				break;
			default:
				break;
		}

		if (nextScreenType == MultiplayerScreenType.QuickRaceReady)
		{
			MultiplayerGameManager.Instance.CurrentMultiplayerType = MultiplayerType.None;
		}

		MultiplayerGameManager.Instance.StopClient();
		MultiplayerGameManager.Instance.StopServer();
	}

	/// <summary>
	/// Opens the multiplayer invite through InviteManager; it changes no state on this screen.
	/// </summary>
	private void AddFriendButton_OnClick()
	{
		SingletonMonoBehaviour<InviteManager>.Instance.InviteMultiplayer();
	}

	/// <summary>
	/// Stops the pending recorder request and flips only the right card back to the quick race
	/// start.
	/// </summary>
	private void CancelQuickRaceButton_OnClick()
	{
		nextScreenType = MultiplayerScreenType.QuickRace;
		SingletonMonoBehaviour<AudioManager>.Instance.PlaySingleAudioWithKey("ButtonPress2");
		RecorderManager.Instance.StopRequest();
		SwapCards(CardsToSwapType.Right);
	}

	private void QuickRaceButton_OnClick()
	{
		nextScreenType = MultiplayerScreenType.QuickRace;
		SwapCards(CardsToSwapType.Both);
		SingletonMonoBehaviour<AudioManager>.Instance.PlaySingleAudioWithKey("ButtonPress2");
	}

	/// <summary>
	/// The type is set to Record before the flip, so ready events that arrive afterwards go to the
	/// quick race slot branch in MultiplayerRoom_OnUserReady.
	/// </summary>
	private void GoQuickRaceButton_OnClick()
	{
		nextScreenType = MultiplayerScreenType.QuickRaceReady;
		ResetQuickPlayersStatus();
		MultiplayerGameManager.Instance.CurrentMultiplayerType = MultiplayerType.Record;
		SingletonMonoBehaviour<AudioManager>.Instance.PlaySingleAudioWithKey("ButtonPress2");
		SwapCards(CardsToSwapType.Right);
	}

	private void ButtonShop_OnClick()
	{
		SingletonMonoBehaviour<AudioManager>.Instance.PlaySingleAudioWithKey("ButtonPress2");
		GUIManager.ShowNextScreen(ScreenType.Shop);
	}

	/// <summary>
	/// Requests a proposal popup only while the current proposal is Sale or Starter and no GUI
	/// popup is already open.
	/// </summary>
	private void ProposalManager_OnCornerTypeChange(ProposalCornerType type)
	{
		if (SingletonMonoBehaviour<ProposalManager>.Instance.CurrentProposalPopup == ProposalPopupType.Sale 
			|| SingletonMonoBehaviour<ProposalManager>.Instance.CurrentProposalPopup == ProposalPopupType.Starter)
		{
			if (GUIManager.ActivePopup == null)
				SingletonMonoBehaviour<ProposalManager>.Instance.GetProposalPopup();
		}
	}

	private void GUIPopup_OnHide(GUIPopup popup)
	{
	}

	/// <summary>
	/// Applied at the edge of the flip, while the card is edge-on, so the new layout appears as the
	/// card turns. Events with any other data are ignored.
	/// </summary>
	private void AnimationCard_State_Event(Spine.AnimationState state, int trackIndex, Spine.Event e)
	{
		if (e.Data == CachedEventEdge)
		{
			MultiplayerScreenType = nextScreenType;
		}
	}

	/// <summary>
	/// Any completed track on either card unblocks input, so after a two-card flip InputEnable runs
	/// once per card.
	/// </summary>
	private void AnimationCard_State_Complete(Spine.AnimationState state, int trackIndex, int loopCount)
	{
		GUIManager.InputEnable(this);
	}

	/// <summary>
	/// Acts only while the host is waiting. It clears the opponent avatar parent, builds the
	/// opponent's character and moves to the connected state.
	/// </summary>
	private void OnPlayerConnectedTest(string characterID, string playerID)
	{
		if (MultiplayerScreenType == MultiplayerScreenType.FriendRaceGetReadyCreateWaiting)
		{
			if (opponentCharacter != null)
				avatarTransformOpponent.DestroyAllChildren();

			opponentCharacter = SetOpponentCharacterAnimation(characterID);

			MultiplayerScreenType = MultiplayerScreenType.FriendRaceGetReadyCreateConnected;
		}
	}

	/// <summary>
	/// Moves to the found state only from the search state; any other state is left unchanged.
	/// </summary>
	private void OnGameRoomFoundTest()
	{
		if (MultiplayerScreenType == MultiplayerScreenType.FriendRaceSearch)
		{
			MultiplayerScreenType = MultiplayerScreenType.FriendRaceFound;
		}
	}

	/// <summary>
	/// Moves to the versus state only from the host's connected state.
	/// </summary>
	private void OnConfirmPressedTest()
	{
		if (MultiplayerScreenType == MultiplayerScreenType.FriendRaceGetReadyCreateConnected)
		{
			MultiplayerScreenType = MultiplayerScreenType.FriendRaceReady;
		}
	}

	/// <summary>
	/// Clears any previous opponent avatar before the client connects to the chosen room's address
	/// and port.
	/// </summary>
	private void MultiplayerRoomButton_OnRoomEntered(MultiplayerRoomData multiplayerRoomData)
	{
		if (opponentCharacter != null)
			avatarTransformOpponent.DestroyAllChildren();

		MultiplayerGameManager.Instance.NetworkClient.Connect(multiplayerRoomData.address, multiplayerRoomData.port);
	}

	/// <summary>
	/// The tutorial flag is written only if the key is absent. The QuickRace branch reads it to
	/// decide whether to show the press-me hint.
	/// </summary>
	private void LeaderboardButton_OnClick()
	{
		if (!CustomPlayerPrefs.HasKey("Is_leaderboard_button_tutorial_complited"))
		{
			CustomPlayerPrefs.SetBool("Is_leaderboard_button_tutorial_complited", true, true);
		}

		GUIManager.ShowNextScreen(ScreenType.Leaderboard);
	}

	/// <summary>
	/// A successful client connection moves this peer to the join view with the confirm button.
	/// </summary>
	private void NetworkClientConnection_OnClientConnected()
	{
		MultiplayerScreenType = MultiplayerScreenType.FriendRaceGetReadyJoin;
	}

	#endregion

	/// <summary>
	/// Debug panel drawn while subscribed to CustomGUI.OnDebugGUI: one button for each level ID
	/// across all multiplayer packs, plus a Start button that calls
	/// MultiplayerGameManager.StartGame.
	/// </summary>
	private void CustomGUI_OnGUI()
	{
		List<MultiplayerPack> multiplayerPackList = LevelManager.Instance.MultiplayerPacksList;

		float yPos = 0f;
		float xPos = 0f;

		for (int packIndex = 0; packIndex < multiplayerPackList.Count; packIndex++)
		{
			List<string> levelPack = multiplayerPackList[packIndex].LevelsIDsPack;

			for (int i = 0; i < levelPack.Count; i++)
			{
				// Buttons are stacked 55 units apart, and a new column 120 units to the right
				// starts once y passes 400. So each column holds 8 buttons, at y = 0, 55, up to
				// 385, and the ninth goes to y = 0 of the next column. y is not reset between
				// packs, so a new pack continues in the same column.
				if (yPos > 400f)
				{
					yPos = 0f;
					xPos += 120f;
				}

				// Clicking a level button only sets LevelManager.CurrentLevelID; the race starts
				// from the separate Start button.
				if (GUI.Button(new Rect(new Vector2(300f + xPos, yPos), new Vector2(100f, 50f)), levelPack[i]))
				{
					LevelManager.Instance.CurrentLevelID = levelPack[i];
				}

				yPos += 55f;
			}
		}

		if (GUI.Button(new Rect(new Vector2(100f, 0f), new Vector2(100f, 50f)), "Start"))
			MultiplayerGameManager.Instance.StartGame();
	}
}
