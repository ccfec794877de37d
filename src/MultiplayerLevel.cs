using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class MultiplayerLevel : CompanyLevel
{
	#region Constants
	private const float RESPAWN_DELAY = 1.2f;
	#endregion

	#region Variables
	protected Move rotateType = Move.None;
	#endregion

	#region Properties
	// the started connection of a WiFi race, while it is connected
	private BaseNetworkConnection Connection
	{
		get
		{
			MultiplayerGameManager manager = SingletonMonoBehaviour<MultiplayerGameManager>.Instance;
			BaseNetworkConnection connection = null;
			if (manager.NetworkClient.IsStarted)
			{
				connection = manager.NetworkClient;
			}
			else if (manager.NetworkServer.IsStarted)
			{
				connection = manager.NetworkServer;
			}
			return connection != null && connection.IsConnected ? connection : null;
		}
	}

	private MultiplayerRoom Room
	{
		get { return SingletonMonoBehaviour<MultiplayerGameManager>.Instance.Room; }
	}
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
		SingletonMonoBehaviour<MessageManager>.Instance.ResetFrames();

		for (int i = 0; i < playersList.Count; i++)
		{
			MultiplayerPlayerBase player = playersList[i];
			player.CachedTransform.parent = CachedTransform;
			player.CheckPointPosition = levelStartPlatform.CachedTransform.position;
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

	public override void UpdateLevel(float deltaTime)
	{
		base.UpdateLevel(deltaTime);
		BaseNetworkConnection connection = Connection;
		if (isActiveLevel && connection != null)
		{
			SingletonMonoBehaviour<MessageManager>.Instance.SendMovementMessage(Room.CurrentID, this, LevelTime, connection);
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
	#endregion

	#region Players events
	private void Player_OnFinished(MultiplayerPlayerBase player)
	{
		Room.SetFinished(player.ConnectionID, true);
	}

	private void Player_OnDead(MultiplayerPlayerBase player)
	{
		Room.SetDead(player.ConnectionID, true);
	}
	#endregion

	#region Own rider
	// what MessageManager's handlers do for the other riders, done here for the own one and told to them
	protected override void Character_OnMainRagdollDead()
	{
		MultiplayerPlayerBase player = playersList.Find(p => p.ConnectionID == Room.CurrentID);
		if (!isRagdollDead && !levelFinished && player != null)
		{
			player.VanishPlayer(RESPAWN_DELAY);
			Room.SetDead(Room.CurrentID, true);
			SendCharacterEvent(CharacterEventType.Dead);
			StartCoroutine(RespawnAfterDelay(player));
		}
		base.Character_OnMainRagdollDead();
	}

	// the room keeps the places: each racer's is taken as it finishes
	protected override void FinishPlatform_OnFinishLevel()
	{
		base.FinishPlatform_OnFinishLevel();
		Room.SetFinished(Room.CurrentID, true);
		SendCharacterEvent(CharacterEventType.Finished);
	}

	// a new rider of the same character at the last checkpoint passed
	private IEnumerator RespawnAfterDelay(MultiplayerPlayerBase player)
	{
		yield return new WaitForSeconds(RESPAWN_DELAY);
		if (isActiveLevel && !levelFinished)
		{
			Character deadCharacter = player.CurrentCharacter;
			Character character = SingletonMonoBehaviour<CharacterManager>.Instance.CreateCharacter(deadCharacter.CharacterID);
			deadCharacter.DeinitCharacter();
			Destroy(deadCharacter.gameObject);
			player.SetCharacter(player.ConnectionID, character, player.CharacterUpgradeLevel);
			player.SetUsePhysics(true);
			character.CachedTransform.parent = CachedTransform;
			character.InitCharacter();
			SetMainCharacter(character);
			isCharacterFallen = false;
			IsCharacterOutOfScreen = false;
			CheckPoint.ResetUserCharacter(player, this, player.CheckPointPosition);
			Room.SetDead(Room.CurrentID, false);
			SendCharacterEvent(CharacterEventType.None);
			BaseNetworkConnection connection = Connection;
			if (connection != null)
			{
				SingletonMonoBehaviour<MessageManager>.Instance.SendRespawnMessage(player.CheckPointPosition, connection);
			}
		}
	}

	private void SendCharacterEvent(CharacterEventType eventType)
	{
		BaseNetworkConnection connection = Connection;
		if (connection != null)
		{
			SingletonMonoBehaviour<MessageManager>.Instance.SendCharacterEventMessage((int)eventType, connection);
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
