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
			}
		}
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
