using System;
using System.Collections.Generic;
using UnityEngine;

// The multiplayer result (ScreenType.ResultMultiplayer): one row per place (the own one with its rating and league bar in
// a quick race), rows of racers still on the track appear as they finish; the right part gives the coins and the chest.
public class ResultScreenMultiplayerNew : GUIScreen
{
	#region Variables
	public static Action OnResultShow;
	public static Action OnResultHide;

	[SerializeField] private GUIMultiplayerResultCellBase cellPrefab;
	[SerializeField] private GUIMultiplayerResultCellUser userCellPrefab;
	[SerializeField] private GUILayouter cellsLayouter;
	[SerializeField] private ResultScreenMultiplayerNewRightPart rightPart;
	[SerializeField] private float cellDelay = 0.2f;

	private readonly Dictionary<int, GUIMultiplayerResultCellBase> cells = new Dictionary<int, GUIMultiplayerResultCellBase>();
	#endregion

	#region Mono
	private void OnEnable()
	{
		SingletonMonoBehaviour<MultiplayerGameManager>.Instance.Room.OnUserFinished += Room_OnUserFinished;
	}

	private void OnDisable()
	{
		SingletonMonoBehaviour<MultiplayerGameManager>.Instance.Room.OnUserFinished -= Room_OnUserFinished;
	}
	#endregion

	#region Show & Hide
	public override void Show(Action<GUIControl> onFinished, bool immediately, float delay, bool callInvokes)
	{
		base.Show(onFinished, immediately, delay, callInvokes);
		if (OnResultShow != null)
		{
			OnResultShow();
		}
		MultiplayerGameManager manager = SingletonMonoBehaviour<MultiplayerGameManager>.Instance;
		switch (manager.CurrentMultiplayerType)
		{
			case MultiplayerType.Record:
				SingletonMonoBehaviour<AchievmentsManager>.Instance.ReportProgressOnChainedAchievment(ChainedAchievmentType.Multiplayer);
				break;
			case MultiplayerType.WiFi:
				SingletonMonoBehaviour<AchievmentsManager>.Instance.ReportProgressOnChainedAchievment(ChainedAchievmentType.Friendship);
				break;
		}
		MultiplayerRoom room = manager.Room;
		StuffUtility.DestroyAllChildren(cellsLayouter.CachedTransform);
		cells.Clear();
		float cellsDelay = 0f;
		for (int place = 1; place <= room.MaxPlayersCount; place++)
		{
			MultiplayerUserInformation info = room.PlayersInformations.Find(inf => inf.place == place);
			if (info == null)
			{
				continue;
			}
			GUIMultiplayerResultCellUser userCell = info.connectionID == room.CurrentID ? Instantiate(userCellPrefab, cellsLayouter.CachedTransform) : null;
			GUIMultiplayerResultCellBase cell = userCell != null ? userCell : Instantiate(cellPrefab, cellsLayouter.CachedTransform);
			cell.CachedTransform.localPosition = Vector3.zero;
			cells.Add(place, cell);
			cell.Hide();
			if (userCell != null && manager.CurrentMultiplayerType == MultiplayerType.Record)
			{
				userCell.SetRating();
			}
			if (info.isFinished || userCell != null)
			{
				SetResult(cell, info);
				cell.Show(cellsDelay, control =>
				{
					if (userCell != null && manager.CurrentMultiplayerType == MultiplayerType.Record)
					{
						userCell.AddRating();
					}
				});
				cellsDelay += cellDelay;
			}
		}
		cellsLayouter.ResetLayouter();
		cellsLayouter.Initialize();
		rightPart.Show();
	}

	public override void Hide(Action<GUIControl> onFinished, bool immediately, float delay, bool callInvokes)
	{
		if (OnResultHide != null)
		{
			OnResultHide();
		}
		rightPart.Hide();
		base.Hide(onFinished, immediately, delay, callInvokes);
	}
	#endregion

	#region Methods
	private void SetResult(GUIMultiplayerResultCellBase cell, MultiplayerUserInformation info)
	{
		MultiplayerGameManager manager = SingletonMonoBehaviour<MultiplayerGameManager>.Instance;
		ResultPlace place = (ResultPlace)Mathf.Clamp(info.place - 1, 0, 3);
		if (manager.CurrentMultiplayerType == MultiplayerType.WiFi)
		{
			cell.SetUserResultFrandRace(place, info.country, info.userName, place == ResultPlace.Gold);
		}
		else
		{
			int[] rewards = { manager.RewardFirstPlace, manager.RewardSecondPlace, manager.RewardThirdPlace, manager.RewardFourthPlace };
			cell.SetUserResultQuickRace(place, info.country, info.userName, rewards[(int)place]);
		}
	}

	private void Room_OnUserFinished(int connectionID, bool result)
	{
		MultiplayerUserInformation info = SingletonMonoBehaviour<MultiplayerGameManager>.Instance.Room.GetUserInformation(connectionID);
		GUIMultiplayerResultCellBase cell;
		if (info != null && cells.TryGetValue(info.place, out cell) && cell != null)
		{
			SetResult(cell, info);
			cell.Show(0f);
		}
	}
	#endregion
}
