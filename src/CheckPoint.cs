using System;
using UnityEngine;

public class CheckPoint : ObstacleBase
{
	#region Constants
	private const float RESPAWN_DELAY = 1.0f;
	#endregion

	#region Variables
	private bool isPassed;
	#endregion

	#region Events
	public static event Action<CheckPoint> OnCheckPoint;
	#endregion

	#region Public methods
	public static void ResetUserCharacter(MultiplayerPlayerBase user, MultiplayerLevel level, Vector2 position)
	{
		if (user != null && level != null && level.IsActiveLevel)
		{
			user.CheckPointPosition = position;
			user.CurrentCharacter.CachedTransform.position = position;
			user.RespawnPlayerEffect(RESPAWN_DELAY);
		}
	}

	public override void Init(Level initLevel)
	{
		base.Init(initLevel);
		isPassed = false;
	}

	public override void OnTriggerEnter2D(Collider2D collider)
	{
		Character character = collider.GetComponentInParent<Character>();
		if (!isPassed && character != null && character == CachedLevel.LevelCharacter)
		{
			isPassed = true;
			if (character.CachedMultiplayerPlayerBase != null)
			{
				character.CachedMultiplayerPlayerBase.CheckPointPosition = CachedTransform.position;
			}
			PlaySingleAudioWithKey(AudioKeys.Voice.CHECK_POINT);
			if (OnCheckPoint != null)
			{
				OnCheckPoint(this);
			}
		}
	}
	#endregion

	#region Serialization
	protected override void Deserialize(string jsonString)
	{
	}

	protected override string Serialize()
	{
		return "{}";
	}
	#endregion
}
