/*
 * Shows a searching state until the network client reports rooms, then fills a fixed set of room
 * cells with each host's player name and character. Tapping a room cell connects the network
 * client to that room's address and port, raises OnClientEnterRoom and hides the panel. The create
 * button raises OnCreateButtonClick and also hides the panel. Handlers are attached in OnEnable
 * and detached in OnDisable, and Show and Hide block GUI input until the position animation
 * finishes.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Spine.Unity;


public class MultiplayerWifiScreenRightPart : MonoBehaviour
{
	public event Action OnCreateButtonClick;
	public event Action OnClientEnterRoom;

	#region private
	[SerializeField]
	private UnityEngine.BoxCollider touchBlocker;
	[SerializeField]
	private GUIWaitingLabel waitingLabel;
	[SerializeField]
	private SkeletonAnimation searchAnimation;
	[SerializeField]
	private List<GUIPlayerRoomCell> playerRoomCells = new List<GUIPlayerRoomCell>();
	[SerializeField]
	private GUIControl positionControl;
	[SerializeField]
    private tk2dUIItem createButton;

	/// <summary>
	/// Filled once, on first access, from playerRoomCells with null entries dropped; later edits to
	/// the serialized list are not picked up.
	/// </summary>
	private List<GUIPlayerRoomCell> cachedPlayerRoomCells;
	private bool isSearching;
	#endregion

	#region properies
	public bool IsSearching
	{
		get { return isSearching; }
		// Starting a search hides every cell so stale rooms vanish. Stopping does not re-show
		// cells, because the rooms-found handler activates the ones it fills.
		set
		{
			isSearching = value;
			if (isSearching)
			{
				waitingLabel.gameObject.SetActive(true);
				waitingLabel.StartWaiting();
				searchAnimation.gameObject.SetActive(true);
				for (int i = 0; i < CachedPlayerRoomCells.Count; i++)
				{
					GUIPlayerRoomCell playerRoomCell = CachedPlayerRoomCells[i];
					playerRoomCell.gameObject.SetActive(false);
				}
			}
			else // stop searching
			{
				waitingLabel.StopWaiting();
				waitingLabel.gameObject.SetActive(false);
				searchAnimation.gameObject.SetActive(false);
			}
		}
	}

	public List<GUIPlayerRoomCell> CachedPlayerRoomCells
	{
		get
		{
			if (cachedPlayerRoomCells == null)
			{
				cachedPlayerRoomCells = new List<GUIPlayerRoomCell>();
				for (int i = 0, count = playerRoomCells.Count; i < count; i++)
				{
					GUIPlayerRoomCell playerRoomCell = playerRoomCells[i];
					if (playerRoomCell != null)
					{
						cachedPlayerRoomCells.Add(playerRoomCell);
					}
				}
			}
			return cachedPlayerRoomCells;
		}
	}
	#endregion

	void OnEnable()
	{
		waitingLabel.SetWaitingText(LocalisationManager.LocalizedStringOrSource("multiplayer.wifi.screen.search.for.matches"));
		createButton.OnClick += CreateButton_OnClick;

		// The room-cell event is static, so it must be detached in OnDisable to stop a disabled
		// panel from reacting to room taps.
		GUIPlayerRoomCell.OnRoomEnter += GUIPlayerRoomCell_OnRoomEnter;
		HappyRacingNetworkClient.OnUpdateRoomsFound += NetworkClientConnection_OnUpdateRoomsFound;
	}

	void OnDisable()
	{
		createButton.OnClick -= CreateButton_OnClick;
		GUIPlayerRoomCell.OnRoomEnter -= GUIPlayerRoomCell_OnRoomEnter;
		HappyRacingNetworkClient.OnUpdateRoomsFound -= NetworkClientConnection_OnUpdateRoomsFound;
	}



	/// <summary>
	/// Input stays disabled from here until positionControl reports its animation finished, so taps
	/// during the slide are ignored.
	/// </summary>
	public void Show(bool immediately)
	{
		if (touchBlocker != null)
		{
			touchBlocker.enabled = true;
		}

		IsSearching = true;
		GUIManager.InputDisable(this);
		positionControl.Show((obj) =>
		{
			GUIManager.InputEnable(this);
		}, immediately);
	}

	public void Hide(bool immediately)
	{
		if (touchBlocker != null)
		{
			touchBlocker.enabled = false;
		}

		GUIManager.InputDisable(this);
		positionControl.Hide((obj) =>
		{
			GUIManager.InputEnable(this);
		}, immediately);
	}

	void GUIPlayerRoomCell_OnRoomEnter(GUIPlayerRoomCell room)
	{
		// Taps on cells without room data are ignored. The connect call is made before listeners
		// are told and before the panel hides.
		if (room != null && room.RoomData != null)
		{
			MultiplayerRoomData roomData = room.RoomData;
			MultiplayerGameManager.Instance.NetworkClient.Connect(roomData.address, roomData.port);

			if (OnClientEnterRoom != null)
			{
				OnClientEnterRoom();
			}
			Hide(false);
		}
	}

	private void CreateButton_OnClick()
	{
		if (OnCreateButtonClick != null)
		{
			OnCreateButtonClick();
		}
		Hide(false);
	}

	void NetworkClientConnection_OnUpdateRoomsFound(MultiplayerRoomData[] multiplayerRoomDatas)
	{
		if (multiplayerRoomDatas != null)
		{
			// All cells are hidden first so that cells beyond the new room count do not keep
			// showing old rooms.
			for (int i = 0; i < CachedPlayerRoomCells.Count; i++)
			{
				GUIPlayerRoomCell playerRoomCell = CachedPlayerRoomCells[i];
				playerRoomCell.gameObject.SetActive(false);
			}

			// Ordering by the address hash keeps the same set of rooms in the same cells across
			// updates, rather than in arrival order.
			Array.Sort(multiplayerRoomDatas, (a, b) => a.address.GetHashCode().CompareTo(b.address.GetHashCode()));

			// Fills as many cells as the smaller of the two counts; with 3 cells and 5 rooms, only
			// the first 3 sorted rooms appear.
			for (int i = 0; i < CachedPlayerRoomCells.Count && i < multiplayerRoomDatas.Length; i++)
			{
				GUIPlayerRoomCell playerRoomCell = CachedPlayerRoomCells[i];
				MultiplayerRoomData roomData = multiplayerRoomDatas[i];
				playerRoomCell.SetRoomData(roomData);
				playerRoomCell.gameObject.SetActive(true);
				playerRoomCell.SetUserName(roomData.player.playerName);
				playerRoomCell.SetUserCharacter(roomData.player.characterID);
			}
			// An empty result keeps the search running; any room ends it.
			IsSearching = multiplayerRoomDatas.Length <= 0;
		}
	}
}
