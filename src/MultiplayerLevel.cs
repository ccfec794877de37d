using System;
using System.Collections.Generic;

public class MultiplayerLevel : CompanyLevel
{
	#region Variables
	protected Move rotateType = Move.None;
	#endregion

	#region Level implementation
	public override void InitLevel(Background newBack, Character character, Action callback, List<MultiplayerPlayerBase> players = null)
	{
		playersList.Clear();
		if (players != null)
		{
			playersList.AddRange(players);
		}
		base.InitLevel(newBack, character, callback, players);

		for (int i = 0; i < playersList.Count; i++)
		{
			MultiplayerPlayerBase player = playersList[i];
			player.CachedTransform.parent = CachedTransform;
			if (player.CurrentCharacter != character)
			{
				player.CurrentCharacter.CachedTransform.parent = CachedTransform;
				player.CurrentCharacter.CachedTransform.position = levelStartPlatform.CachedTransform.position;
				player.CurrentCharacter.InitCharacter();
				player.OnFinished += Player_OnFinished;
				player.OnDead += Player_OnDead;
			}
		}
	}

	protected override void UpdateCharacter(float deltaTime)
	{
		base.UpdateCharacter(deltaTime);
		for (int i = 0; i < playersList.Count; i++)
		{
			MultiplayerPlayerBase player = playersList[i];
			player.UpdatePlayer(deltaTime);
			if (player.CurrentCharacter != levelCharater)
			{
				player.CurrentCharacter.UpdateCharacter(deltaTime);
			}
		}
	}

	protected override void DeinitCharacter()
	{
		base.DeinitCharacter();
		for (int i = 0; i < playersList.Count; i++)
		{
			if (playersList[i].CurrentCharacter != levelCharater)
			{
				playersList[i].CurrentCharacter.DeinitCharacter();
				playersList[i].OnFinished -= Player_OnFinished;
				playersList[i].OnDead -= Player_OnDead;
			}
		}
	}

	// the room keeps the places: each racer's is taken as it finishes
	protected override void FinishPlatform_OnFinishLevel()
	{
		base.FinishPlatform_OnFinishLevel();
		MultiplayerRoom room = SingletonMonoBehaviour<MultiplayerGameManager>.Instance.Room;
		room.SetFinished(room.CurrentID, true);
	}
	#endregion

	#region Players events
	private void Player_OnFinished(MultiplayerPlayerBase player)
	{
		SingletonMonoBehaviour<MultiplayerGameManager>.Instance.Room.SetFinished(player.ConnectionID, true);
	}

	private void Player_OnDead(MultiplayerPlayerBase player)
	{
		SingletonMonoBehaviour<MultiplayerGameManager>.Instance.Room.SetDead(player.ConnectionID, true);
	}
	#endregion

	#region Game screen events
	protected override void GameScreen_RotateLeftEvent()
	{
		rotateType = Move.Left;
		base.GameScreen_RotateLeftEvent();
	}

	protected override void GameScreen_RotateRightEvent()
	{
		rotateType = Move.Right;
		base.GameScreen_RotateRightEvent();
	}

	protected override void GameScreen_RotateReleaseEvent()
	{
		rotateType = Move.None;
		base.GameScreen_RotateReleaseEvent();
	}
	#endregion
}
