/*
 * Shows the end-of-race multiplayer results: one result cell per occupied place, filled in as
 * players finish, then the local player's rating change. OnEnable subscribes to the room's finish
 * events and builds the cells through Initialize. Show hides the next button and the cup, reports
 * achievement progress and calls ShowRating. In Record mode a coroutine animates the counter and
 * progress bar from the old rating to the new one before revealing the next button, while WiFi
 * mode shows the button at once. Room events fill cells looked up by place, and the next button
 * stops the game once.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;
using System;

public class ResultScreenMultiplayer : GUIScreen
{
	[SerializeField]
	private Transform effectTransform;
	[SerializeField]
	private tk2dUIItem buttonNext;
	[SerializeField]
	private GUIControl buttonNextControl;
	[SerializeField]
	private tk2dTextMesh leagueNameLabel;
	[SerializeField]
	private GUIMultiplayerResultCell recultCellPrefab;
	[SerializeField]
	private GUILayouter multiplayerResultCellsLayouter;
	[SerializeField]
	private GUILayoutCell multiplayerResultCell;
	[SerializeField]
	private GUILayouter resultLayouter;
	[SerializeField]
	private GUIControl cupControl;
	[SerializeField]
	private tk2dTextMesh cupScore;
	[SerializeField]
	private tk2dSprite leaderboardCupSprite;
	[SerializeField, SpriteName("leaderboardCupSprite")]
	private string spriteCupBronzeLeagueName;
	[SerializeField, SpriteName("leaderboardCupSprite")]
	private string spriteCupSilverLeagueName;
	[SerializeField, SpriteName("leaderboardCupSprite")]
	private string spriteCupGoldLeagueName;
	[SerializeField, SpriteName("leaderboardCupSprite")]
	private string spriteCupPlatinaLeagueName;
	[SerializeField]
	private GUIDynamicCounter scoreCounter;
	[SerializeField]
	private GUILeagueProgressBar progressBar;

	/// <summary>
	/// Guards ButtonNext_OnClick so the game is stopped only once; Show resets it for each
	/// appearance.
	/// </summary>
	private bool isClicked;
	/// <summary>
	/// Set by ShowRating in Record mode and read later by ShowResultCoroutine.
	/// </summary>
	int newRating;
	int oldRating;

	/// <summary>
	/// Keyed by 1-based place. The room event handlers index it directly, so a place must have had
	/// a player when Initialize ran.
	/// </summary>
	private Dictionary<int, GUIMultiplayerResultCell> multiplayerResultCells = new Dictionary<int, GUIMultiplayerResultCell>();
	private List<GUILayoutCell> fixedCells = new List<GUILayoutCell>();
	private List<Vector3> iconsPositions = new List<Vector3>();

	/// <summary>
	/// Handlers are attached before Initialize builds the cells they update; OnDisable detaches
	/// them so they do not pile up across enable cycles.
	/// </summary>
	private void OnEnable()
	{
		buttonNext.OnClick += ButtonNext_OnClick;
		var room = MultiplayerGameManager.Instance.Room;
		room.OnUserFinished += Room_OnUserFinished;
		room.OnAllUsersFinished += Room_OnAllUsersFinished;

		Initialize();
	}

	private void OnDisable()
	{
		buttonNext.OnClick -= ButtonNext_OnClick;
		var room = MultiplayerGameManager.Instance.Room;
		room.OnUserFinished -= Room_OnUserFinished;
		room.OnAllUsersFinished -= Room_OnAllUsersFinished;
	}

	public override void Show(Action<GUIControl> onFinished, bool immediately, float delay, bool callInvokes)
	{
		base.Show(onFinished, immediately, delay, callInvokes);

		buttonNextControl.HideImmediately();

		AudioManager.Instance.PlayGameplayRadioTheme();

		isClicked = false;

		// Only Record and WiFi races report achievement progress; other types report nothing.
		switch (MultiplayerGameManager.Instance.CurrentMultiplayerType)
		{
			case MultiplayerType.Record:
				AchievmentsManager.Instance.ReportProgressOnChainedAchievment(ChainedAchievmentType.Multiplayer);
				break;
			case MultiplayerType.WiFi:
				AchievmentsManager.Instance.ReportProgressOnChainedAchievment(ChainedAchievmentType.Friendship);
				break;
		}

		cupControl.HideImmediately();
		buttonNextControl.HideImmediately();
		ShowRating();
	}

	public override void Hide(Action<GUIControl> onFinished, bool immediately, float delay, bool callInvokes)
	{
		// Destroys the cells and spacers that Initialize parented here; the dictionary and lists
		// keep stale references until the next Initialize clears them.
		StuffUtility.DestroyAllChildren(multiplayerResultCellsLayouter.CachedTransform);
		base.Hide(onFinished, immediately, delay, callInvokes);
	}

	/// <summary>
	/// The collections are cleared first because adding an existing place key to the dictionary
	/// would throw on re-enable.
	/// </summary>
	private void Initialize()
	{
		iconsPositions.Clear();
		fixedCells.Clear();
		multiplayerResultCells.Clear();
		float height = 0;
		MultiplayerRoom room = MultiplayerGameManager.Instance.Room;
		// Walks places from the highest number down to 1, so cells are parented in that order.
		for (int i = room.MaxPlayersCount - 1; i >= 0; i--)
		{
			int place = i + 1;
			// Places with no player give null and get neither a cell nor a spacer.
			MultiplayerUserInformation info = room.PlayersInformations.Find((MultiplayerUserInformation inf) => inf.place == place);
			if (info != null)
			{
				GUIMultiplayerResultCell recultCell = Instantiate(recultCellPrefab);
				// Players already finished are shown now; the rest stay hidden until a room event
				// fills them in.
				if (info.isFinished)
				{
					SetResult(recultCell, info);
					recultCell.Show();
				}
				else
				{
					recultCell.Hide();
				}

				recultCell.CachedTransform.SetParent(multiplayerResultCellsLayouter.CachedTransform);
				recultCell.CachedTransform.localPosition = Vector3.zero;

				multiplayerResultCells.Add(place, recultCell);

				GameObject placeCell = new GameObject("__fixedSize");
				GUILayoutCell fixedCell = placeCell.AddComponent<GUILayoutCell>();
				fixedCell.Type = GUILayoutCellType.FixedSize;
				fixedCell.SizeValue = 7;

				fixedCell.CachedTransform.SetParent(multiplayerResultCellsLayouter.CachedTransform);

				fixedCells.Add(fixedCell);

				// Example: two players with cell size 30 and spacer 7 give height 2 × (30 + 7) =
				// 74, which is halved to 37 on retina.
				height += recultCell.CachedCell.SizeValue;
				height += fixedCell.SizeValue;
			}
		}

		multiplayerResultCell.SizeValue = height * (tk2dSystem.IsRetina ? 0.5f : 1);
	}

	private void SetResult(GUIMultiplayerResultCell recultCell, MultiplayerUserInformation info)
	{
		// Place becomes a medal; Record cells also get the rating reward, while WiFi cells get
		// only whether this is first place.
		ResultPlace result = GetCurrentUserPrice(info.place);
		switch (MultiplayerGameManager.Instance.CurrentMultiplayerType)
		{
			case MultiplayerType.Record:
				recultCell.SetUserResultQuickRace(result, info.country, info.userName, GetCurrentUserInfo(info), GetReward(info.place));
				break;
			case MultiplayerType.WiFi:
				recultCell.SetUserResultFrandRace(result, info.country, info.userName, GetCurrentUserInfo(info), result == ResultPlace.Gold);
				break;
		}
	}

	private IEnumerator ShowResultCoroutine()
    {
        // Realtime waits keep the sequence running even if time scale is zero.
        yield return new WaitForSecondsRealtime( 1.0f );
        ParticleSystemManager.Instance.PlaySystemOnce("FX_Game_HUD_coin_result", Vector3.zero, Quaternion.identity, effectTransform);
		// Example: old rating 120 and reward 30 set the counter to 150 and add 30 to the bar. The
		// counter is clamped at zero, but the bar gets the raw difference.
		scoreCounter.SetValue(Mathf.Clamp(newRating,0, int.MaxValue), false);
		progressBar.AddRating(newRating - oldRating);
		yield return new WaitForSecondsRealtime(1.0f);
		buttonNextControl.Show();
	}

	void SetCupSprite(LeagueType league)
	{
		// A league with no case leaves the current sprite unchanged.
		switch (league)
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
		}
	}

    public void ShowRating()
	{
		MultiplayerRoom room = MultiplayerGameManager.Instance.Room;
		// Looks up the local player by connection id. If none matches, nothing is shown, and the
		// next button stays hidden.
		MultiplayerUserInformation info = room.PlayersInformations.Find((MultiplayerUserInformation inf) => inf.connectionID == room.CurrentID);

		if (info != null)
		{
			switch (MultiplayerGameManager.Instance.CurrentMultiplayerType)
			{
				case MultiplayerType.Record:
					NetworkUser user = NetworkUserManager.Instance.CurrentNetworkUser;
					if (user != null)
					{
						oldRating = user.Rating;
						newRating = user.Rating + GetReward(info.place);
						// Starts the counter at the old rating so the coroutine can move it to the
						// new one.
						scoreCounter.SetValue(Mathf.Clamp(user.Rating, 0, int.MaxValue), true);
						StartCoroutine(ShowResultCoroutine());
					}
					break;
				case MultiplayerType.WiFi:
					buttonNextControl.Show();
					break;
			}
		}
	}

	#region Extras
	PlayerInfo GetCurrentUserInfo(MultiplayerUserInformation info)
	{
		// Dead is checked before finished, so a dead player who also finished reports Dead.
		if (info.isDead)
			return PlayerInfo.Dead;
		if (info.isFinished)
			return PlayerInfo.Win;

		return PlayerInfo.None;
	}


	ResultPlace GetCurrentUserPrice(int place)
	{
		switch (place)
		{
			case 1:
				return ResultPlace.Gold;
			case 2:
				return ResultPlace.Silver;
			case 3:
				return ResultPlace.Brounze;
			// Places 4 and above all map to Violet.
			case 4:
				return ResultPlace.Violet;
			default:
				return ResultPlace.Violet;
		}
	}

	int GetReward(int place)
	{
		MultiplayerGameManager inst = MultiplayerGameManager.Instance;
		switch (place)
		{
			case 1:
				return inst.RewardFirstPlace;
			case 2:
				return inst.RewardSecondPlace;
			case 3:
				return inst.RewardThirdPlace;
			case 4:
				return inst.RewardFourthPlace;
			// Places beyond 4, or 0, earn no reward.
			default:
				return 0;
		}
	}

	void ResetLayouter()
	{
		multiplayerResultCellsLayouter.ResetLayouter();
		multiplayerResultCellsLayouter.Initialize();
		resultLayouter.ResetLayouter();
		resultLayouter.Initialize();
	}
	#endregion

	#region Events
	#region Buttons Events
	private void ButtonNext_OnClick()
	{
		// The press sound plays on every press until one is accepted; while the level manager is
		// busy the click is not consumed and can be repeated.
		if (!isClicked)
		{
			AudioManager.Instance.PlaySingleAudioWithKey("ButtonPress2");
			if (!LevelManager.Instance.IsManagerBusy)
			{
				isClicked = true;
				// Requests fresh user info before leaving, so a changed rating can be picked up.
				NetworkUserManager.Instance.GetCurrentUserInfo();
				GameManager.Instance.StopGame(ScreenType.Multiplayer);
			}
		}
	}
	#endregion

	private void Room_OnUserFinished(int connectedID, bool result)
	{
		MultiplayerRoom room = MultiplayerGameManager.Instance.Room;
		MultiplayerUserInformation info = room.GetUserInformation(connectedID);
		// The cell is shown before its contents are set.
		GUIMultiplayerResultCell recultCell = multiplayerResultCells[info.place];
		recultCell.Show();
		SetResult(recultCell, info);
	}

	private void Room_OnAllUsersFinished()
	{
		MultiplayerRoom room = MultiplayerGameManager.Instance.Room;
		// Fills in only the first player still marked unfinished when the room reports that
		// everyone is done.
		MultiplayerUserInformation info = room.PlayersInformations.Find((MultiplayerUserInformation user) => user.isFinished == false);
		if (info != null)
		{
			GUIMultiplayerResultCell recultCell = multiplayerResultCells[info.place];
			recultCell.Show();
			SetResult(recultCell, info);
		}
	}
	#endregion
}
