/*
 * Runs a timed single-character level. It keeps the finish platform and the multiplayer obstacles
 * added to the level, advances the elapsed time and the level result each update, and forwards
 * game-screen move and rotate input to the character. Ragdoll breakage, ragdoll death and falling
 * all go through one death handler, which acts only once per character. SetMainCharacter clears
 * that once-only flag. Reaching the finish platform sets levelFinished, which stops LevelResult
 * from growing. InitLevel hooks the finish event only if a finish platform was registered through
 * AddLevelObject by the time the base InitLevel returns.
 */
using UnityEngine;
using UnityEngine.Analytics;
using System;
using System.Linq;
using System.Collections.Generic;

public class CompanyLevel : Level
{
#region Constants
	/// <summary>
	/// Seconds counted down after the character dies before UpdateLevel reports achievement
	/// progress.
	/// </summary>
	private const float DEAD_TIME = 10f;
#endregion

#region Events
	public static event System.Action<CompanyLevel> OnCharacterDead;
	public static event System.Action OnEnterFinishPlatform;
#endregion

#region Variables
	protected FinishPlatform levelFinishPlatform;
	protected AccelerationInput characterAccelerationInput;
	/// <summary>
	/// Set by the first death signal so that later signals are ignored; only SetMainCharacter
	/// clears it.
	/// </summary>
	protected bool isRagdollDead;
	private float deadTimer;
	/// <summary>
	/// Grows on every update even after the finish, unlike LevelResult, and is the time passed to
	/// multiplayer obstacles.
	/// </summary>
	protected float levelTime;
	protected List<IMultiplayerObstacle> multiplayerObstacles = new List<IMultiplayerObstacle>();
#endregion

#region Properties
	public float LevelTime
	{
		get
		{
			return this.levelTime;
		}
	}

	/// <summary>
	/// Medal thresholds come from the finish platform; with no platform registered, all three
	/// results are 0.
	/// </summary>
	public override float GoldResult
	{
		get
		{
			return LevelFinishPlatform != null ? LevelFinishPlatform.GoldTime : 0f;
		}
	}

	public override float SilverResult
	{
		get
		{
			return LevelFinishPlatform != null ? LevelFinishPlatform.SilverTime : 0f;
		}
	}

	public override float BronzeResult
	{
		get
		{
			return LevelFinishPlatform != null ? LevelFinishPlatform.BronzeTime : 0f;
		}
	}

	public FinishPlatform LevelFinishPlatform
	{
		get
		{
			return this.levelFinishPlatform;
		}
	}
#endregion

#region Level implementation
	/// <summary>
	/// The old character's three events are removed before the base call replaces it, so a replaced
	/// character can no longer trigger this level's death handling. All three events go to the same
	/// handler.
	/// </summary>
	public override void SetMainCharacter(Character character)
	{
		isRagdollDead = false;

		if (levelCharater != null)
		{
			this.levelCharater.OnMainRagdollBreakAllNecessaryBindingJoints -= Character_OnMainRagdollDead;
			this.levelCharater.OnMainRagdollBreakAllBindingJoints -= Character_OnMainRagdollDead;
			this.levelCharater.OnMainRagdollDead -= Character_OnMainRagdollDead;
		}

		base.SetMainCharacter(character);

		if (character != null)
		{
			character.OnMainRagdollBreakAllNecessaryBindingJoints += Character_OnMainRagdollDead;
			character.OnMainRagdollBreakAllBindingJoints += Character_OnMainRagdollDead;
			character.OnMainRagdollDead += Character_OnMainRagdollDead;
			characterAccelerationInput = character.AccelerationInput;
		}
	}

	public override void InitLevel(Background newBack, Character character, Action callback, List<MultiplayerPlayerBase> players = null)
	{
		base.InitLevel(newBack, character, callback, players);

		if (levelFinishPlatform != null)
		{
			levelFinishPlatform.OnFinishLevel += FinishPlatform_OnFinishLevel;
		}

		GameScreen.MoveLeftEvent += GameScreen_MoveLeftEvent;
		GameScreen.MoveRightEvent += GameScreen_MoveRightEvent;
		GameScreen.MoveReleaseEvent += GameScreen_MoveReleaseEvent;
		GameScreen.RotateLeftEvent += GameScreen_RotateLeftEvent;
		GameScreen.RotateRightEvent += GameScreen_RotateRightEvent;
		GameScreen.RotateReleaseEvent += GameScreen_RotateReleaseEvent;
	}

	public override void StartLevel()
	{
		if (SingletonMonoBehaviour<MultiplayerGameManager>.Instance.CurrentMultiplayerType == MultiplayerType.Single)
		{
			Analytics.CustomEvent("Player_play_challenge_level_any");
		}

		base.StartLevel();
	}

	public override void StopLevel()
	{
		base.StopLevel();
	}

	public override void FixedUpdateLevel(float deltaTime)
	{
		base.FixedUpdateLevel(deltaTime);
		// The acceleration input is stepped after the base fixed-update logic on each physics
		// tick.
		this.UpdateAcceleration(deltaTime);
	}

	public override void AddLevelObject(ObstacleBase obstacle, Vector3 position)
	{
		base.AddLevelObject(obstacle, position);
		
		// If more than one FinishPlatform is added, the last one added is kept.
		if (obstacle is FinishPlatform)
		{
			levelFinishPlatform = obstacle as FinishPlatform;
		}

		var multiplayerObstacle = obstacle as IMultiplayerObstacle;
		if (multiplayerObstacle != null)
		{
			multiplayerObstacles.Add(multiplayerObstacle);
		}
	}

	public override void UpdateObstacles(float deltaTime)
	{
		base.UpdateObstacles(deltaTime);

		// The count is read once before the loop, and null entries are skipped.
		for (int i = 0, count = multiplayerObstacles.Count; i < count; i++)
		{
			var mObject = multiplayerObstacles[i];
			if (mObject != null)
			{
				// Obstacles receive the accumulated level time, not the delta. After three updates
				// of 0.02 s they are given 0.06.
				mObject.UpdateMultiplayerObject(levelTime);
			}
		}
	}
#endregion
	public override void UpdateLevel(float deltaTime)
	{
		base.UpdateLevel(deltaTime);

		levelTime += deltaTime;
		if (!levelFinished && isActiveLevel)
		{
			LevelResult += deltaTime;
		}

		// After death the timer runs down from 10 s, which takes 500 updates of 0.02 s. Once it
		// reaches zero, the report is made on every later update while isRagdollDead stays true,
		// because the timer is not reset.
		if (isRagdollDead)
		{
			deadTimer -= deltaTime;
			if (deadTimer <= 0f)
			{
				SingletonMonoBehaviour<AchievmentsManager>.Instance.ReportProgressOnAchievment(AchievmentType.YouAreWelcome);
			}
		}
	}

	protected virtual void UpdateAcceleration(float deltaTime)
	{
		if (characterAccelerationInput != null)
		{
			characterAccelerationInput.UpdateInput(deltaTime);
		}
	}

	/// <summary>
	/// Falling is handled as a death.
	/// </summary>
	protected override void CharacterFell()
	{
		this.Character_OnMainRagdollDead();
	}

	protected void FireOnCharacterDead()
	{
		if (OnCharacterDead != null)
		{
			OnCharacterDead.Invoke(this);
		}
	}

	protected virtual void Character_OnMainRagdollDead()
	{
		if (!isRagdollDead)
		{
			FireOnCharacterDead();
			isRagdollDead = true;
			deadTimer = DEAD_TIME;

			// The post-death zoom is skipped when the character is off screen or has exploded.
			if (!IsCharacterOutOfScreen && !SingletonMonoBehaviour<LevelManager>.Instance.IsCharacterExploded)
			{
				CameraController camera = SingletonMonoBehaviour<GameManager>.Instance.GameCamera;
				if (camera != null)
				{
					camera.Zoom(camera.ZoomValueAfterCharacterDeath, camera.ZoomTimeAfterCharacterDeath);
				}
			}
		}
	}

	/// <summary>
	/// On finish, the ragdoll is marked as riding, listeners are told, and the camera uses the same
	/// zoom settings as after a death. Setting levelFinished freezes LevelResult in UpdateLevel.
	/// </summary>
	protected virtual void FinishPlatform_OnFinishLevel()
	{
		if (levelCharater != null)
		{
			levelCharater.MainRagdoll.IsRiding = true;
		}

		if (OnEnterFinishPlatform != null)
		{
			OnEnterFinishPlatform();
		}

		CameraController camera = SingletonMonoBehaviour<GameManager>.Instance.GameCamera;
		if (camera != null)
		{
			camera.Zoom(camera.ZoomValueAfterCharacterDeath, camera.ZoomTimeAfterCharacterDeath);
		}

		levelFinished = true;
		if (SingletonMonoBehaviour<MultiplayerGameManager>.Instance.CurrentMultiplayerType == MultiplayerType.Single)
		{
			Analytics.CustomEvent("Player_finish_challenge_level_any");
			Analytics.CustomEvent(
									"single_levels_passed",
								new Dictionary<string, object>
								{
									{"challenge_passed_count", SingletonMonoBehaviour<StatisticsManager>.Instance.ChallengeLevelsPass},
								}
			);
		}
	}

#region Game screen events
	/// <summary>
	/// Each input handler does nothing when there is no character. They are virtual so that
	/// subclasses can act on a press before forwarding it.
	/// </summary>
	protected virtual void GameScreen_MoveRightEvent()
	{
		if (levelCharater != null)
		{
			levelCharater.MoveRight();
		}
	}

	protected virtual void GameScreen_MoveLeftEvent()
	{
		if (levelCharater != null)
		{
			levelCharater.MoveLeft();
		}
	}

	protected virtual void GameScreen_MoveReleaseEvent()
	{
		if (levelCharater != null)
		{
			levelCharater.MoveRelease();
		}
	}

	protected virtual void GameScreen_RotateLeftEvent()
	{
		if (levelCharater != null)
		{
			levelCharater.RotateLeft();
		}
	}

	protected virtual void GameScreen_RotateRightEvent()
	{
		if (levelCharater != null)
		{
			levelCharater.RotateRight();
		}
	}

	protected virtual void GameScreen_RotateReleaseEvent()
	{
		if (levelCharater != null)
		{
			levelCharater.RotateRelease();
		}
	}
#endregion

}
