/*
 * Adds tutorial behaviour to a multiplayer level. Move and rotate presses raise
 * OnControlButtonPressed before the normal input handling. After TutorialManager asks for the
 * angle check, the vehicle rotator's current rotation is recorded. Each later update then turns
 * the character around the rotator body from tilt or button input until the rotation leaves a ±10
 * window. After that, OnRotateTutorialCompleted is raised. The angle-check subscription is made in
 * InitLevel and removed in DeinitLevel.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class TutorialLevel : MultiplayerLevel
{
	#region Constants
	/// <summary>
	/// Degrees added per update while a rotate button is held.
	/// </summary>
	private const float ROTATION_TUTORIAL_ANGULAR_SPEED = 1f;
	private const float ROTATION_TUTORIAL_ANGLE = 10f;
	/// <summary>
	/// Limit on the accelerometer's x reading.
	/// </summary>
	private const float MAX_ANGLE = 0.3f;
	#endregion

	#region Events
	/// <summary>
	/// These are plain static delegate fields rather than events, so assigning to one replaces any
	/// handler already set.
	/// </summary>
	public static System.Action OnRotateTutorialCompleted;
	public static System.Action OnControlButtonPressed;
	#endregion

	private bool checkingAngle;
	private float tutorialStartAngle;

	#region MonoBehaviour
	public override void InitLevel(Background newBack, Character character, Action callback, List<MultiplayerPlayerBase> players)
	{
		base.InitLevel(newBack, character, callback, players);
		TutorialManager.OnCheckAngleTutorial += TutorialManager_OnCheckAngleTutorial;
	}

	public override void DeinitLevel()
	{
		TutorialManager.OnCheckAngleTutorial -= TutorialManager_OnCheckAngleTutorial;
		base.DeinitLevel();
	}

	public override void StartLevel()
	{
		base.StartLevel();
	}

	public override void UpdateLevel(float deltaTime)
	{
		base.UpdateLevel(deltaTime);
		TutorialUpdate();
	}
	#endregion

	#region Methods
	private void TutorialUpdate()
	{
		if(checkingAngle && SingletonMonoBehaviour<LevelManager>.Instance.CurrentLevel != null)
		{
			float angle = SingletonMonoBehaviour<LevelManager>.Instance.CurrentLevel.LevelCharacter.Vehicle.AirRotator.rotateBody.rotation;
			// Completes once the rotation is outside [start - 10, start + 10]; a start of 5
			// completes below -5 or above 15. checkingAngle is not cleared, so the event is raised
			// on every later update while the rotation stays outside the window.
			if (angle < tutorialStartAngle - ROTATION_TUTORIAL_ANGLE || angle > tutorialStartAngle + ROTATION_TUTORIAL_ANGLE)
			{
				if (OnRotateTutorialCompleted != null)
				{
					OnRotateTutorialCompleted();
				}
			}
			else
			{
                float angleFromLeftRight = 0;
                float angleFromGyroscope = 0;
                if (SingletonMonoBehaviour<GameManager>.Instance.TypeControl == ControlType.Gyroscope)
                {
                    // Tilt is clamped to ±0.3 and divided by -0.3, giving -1 to 1 with the sign
                    // flipped. A reading of 0.15 gives -0.5 degrees per update.
                    angleFromGyroscope = Mathf.Clamp(Input.acceleration.x, -MAX_ANGLE, MAX_ANGLE);
                    angleFromGyroscope /= -MAX_ANGLE;
                }
                else
                {
                    if (rotateType == Move.Right)
                        angleFromLeftRight = -ROTATION_TUTORIAL_ANGULAR_SPEED;
                    else if (rotateType == Move.Left)
                        angleFromLeftRight = ROTATION_TUTORIAL_ANGULAR_SPEED;
                }

                // Only one branch ran, so the other value is 0, and the larger magnitude picks the
                // non-zero input.
                var angleRotation = Mathf.Abs(angleFromGyroscope) > Mathf.Abs(angleFromLeftRight) ? angleFromGyroscope : angleFromLeftRight;
                var character = SingletonMonoBehaviour<LevelManager>.Instance.CurrentLevel.LevelCharacter;
				var characterPosition = (Vector2)character.transform.position;
				var centerPosition = character.Vehicle.AirRotator.rotateBody.position;

				var distance = Vector2.Distance(characterPosition, centerPosition);
				// Rotates the character's position around the rotator body by angleRotation
				// degrees and keeps its distance from it. A point 2 units right of the centre
				// turned by 1° moves to (2cos1°, 2sin1°). The z rotation is then turned by the
				// same amount.
				var ang = Mathf.Atan2(characterPosition.y - centerPosition.y, characterPosition.x - centerPosition.x) + angleRotation * Mathf.Deg2Rad;
				var angle2D = new Vector3(Mathf.Cos(ang), Mathf.Sin(ang));

                character.transform.position = angle2D * distance + centerPosition.ToVector3();
                character.transform.localEulerAngles += new Vector3(0, 0, angleRotation);
			}
		}
	}
	#endregion

	#region Events handlers
	private void TutorialManager_OnCheckAngleTutorial()
	{
		// Records the reference rotation that TutorialUpdate measures the ±10 window from.
		tutorialStartAngle = SingletonMonoBehaviour<LevelManager>.Instance.CurrentLevel.LevelCharacter.Vehicle.AirRotator.rotateBody.rotation;
		var angle = SingletonMonoBehaviour<LevelManager>.Instance.CurrentLevel.LevelCharacter.Vehicle.AirRotator.rotateBody.rotation;
		checkingAngle = true;
	}
	#endregion

	#region Game screen events
	/// <summary>
	/// Move and rotate presses notify listeners before the base forwards them to the character;
	/// releases do not notify.
	/// </summary>
	protected override void GameScreen_MoveLeftEvent()
	{
		if (OnControlButtonPressed != null)
		{
			OnControlButtonPressed();

		}
		base.GameScreen_MoveLeftEvent();
	}

	protected override void GameScreen_MoveReleaseEvent()
	{
		base.GameScreen_MoveReleaseEvent();
	}

	protected override void GameScreen_MoveRightEvent()
	{
		if (OnControlButtonPressed != null)
		{
			OnControlButtonPressed();
		}
		base.GameScreen_MoveRightEvent();
	}

	protected override void GameScreen_RotateLeftEvent()
	{
		if (OnControlButtonPressed != null)
		{
			OnControlButtonPressed();
		}
		base.GameScreen_RotateLeftEvent();
	}

	protected override void GameScreen_RotateReleaseEvent()
	{
		base.GameScreen_RotateReleaseEvent();
	}

	protected override void GameScreen_RotateRightEvent()
	{
		if (OnControlButtonPressed != null)
		{
			OnControlButtonPressed();
		}
		base.GameScreen_RotateRightEvent();
	}

	protected override void FinishPlatform_OnFinishLevel()
	{
		base.FinishPlatform_OnFinishLevel();
	}
	#endregion
}
