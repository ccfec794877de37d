using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

// The quick race's lobby (ScreenType.VersusScreen, after the rider is chosen): sets up the race against recorded ghosts,
// shows the player against the opponents found, and starts the race when all are ready, or with those found once the
// search time is over.
public class VersusScreen : GUIScreen
{
	#region Fields

	[SerializeField] private List<GUIQuickRacePlayerInfo> quickRacePlayersList;
	[SerializeField] private float searchTime = 10f;

	private bool isRaceStarted;

	#endregion

	#region Unity

	private void OnEnable()
	{
		MultiplayerRoom room = MultiplayerGameManager.Instance.Room;
		room.OnUserReady += MultiplayerRoom_OnUserReady;
		room.OnAllUsersReady += MultiplayerRoom_OnAllUsersReady;
	}

	private void OnDisable()
	{
		MultiplayerRoom room = MultiplayerGameManager.Instance.Room;
		room.OnUserReady -= MultiplayerRoom_OnUserReady;
		room.OnAllUsersReady -= MultiplayerRoom_OnAllUsersReady;
	}

	public override void Show(Action<GUIControl> onFinished, bool immediately = false, float delay = 0, bool callInvokes = true)
	{
		isRaceStarted = false;
		ResetQuickPlayersStatus();
		MultiplayerGameManager.Instance.CurrentMultiplayerType = MultiplayerType.Record;
		StartCoroutine(WaitOpponents());

		base.Show(onFinished, immediately, delay, callInvokes);
	}

	#endregion

	#region Gameplay

	private void ResetQuickPlayersStatus()
	{
		for (int i = 0; i < quickRacePlayersList.Count; i++)
		{
			quickRacePlayersList[i].SetStatus(MultiplayerInfoStatus.WaitingPlayer);
			quickRacePlayersList[i].SetUser(string.Empty, string.Empty);
		}
	}

	// the ghosts not found in time are left out: the room keeps the players it has
	private IEnumerator WaitOpponents()
	{
		yield return new WaitForSecondsRealtime(searchTime);

		RecorderManager.Instance.StopRequest();
		MultiplayerRoom room = MultiplayerGameManager.Instance.Room;
		room.Initialize(room.LevelID, room.ConnectedPlayersCount, room.CurrentID);
		StartRace();
	}

	private void StartRace()
	{
		if (!isRaceStarted)
		{
			isRaceStarted = true;
			StopAllCoroutines();
			MultiplayerGameManager.Instance.StartGame();
		}
	}

	#endregion

	#region Events

	private void MultiplayerRoom_OnUserReady(int connectedID, bool result)
	{
		MultiplayerRoom room = MultiplayerGameManager.Instance.Room;
		MultiplayerUserInformation userInformation = room.GetUserInformation(connectedID);

		if (userInformation != null && connectedID >= 0 && connectedID < quickRacePlayersList.Count)
		{
			quickRacePlayersList[connectedID].SetStatus(connectedID == room.CurrentID ? MultiplayerInfoStatus.CurrentPlayer : MultiplayerInfoStatus.OtherPlayer);
			quickRacePlayersList[connectedID].SetUser(userInformation.userName, userInformation.country);
		}
	}

	private void MultiplayerRoom_OnAllUsersReady()
	{
		StartRace();
	}

	#endregion
}
