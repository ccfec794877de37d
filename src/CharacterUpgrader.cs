// Applies a character's upgrade level (0..2) to its vehicle speed and trail.
public static class CharacterUpgrader
{
	#region Public methods
	public static void Upgrade(Character character)
	{
		if (character == null || character.Vehicle == null)
		{
			return;
		}
		int level = character.CachedMultiplayerPlayerBase != null ? character.CachedMultiplayerPlayerBase.CharacterUpgradeLevel
			: SingletonMonoBehaviour<StatisticsManager>.Instance.GetCharacterUpgradeLevel(character.CharacterID);
		CharacterManager manager = SingletonMonoBehaviour<CharacterManager>.Instance;
		if (level > 0 && manager != null)
		{
			bool first = level == 1;
			character.Vehicle.MaxSpeed *= first ? manager.FirstUpgradeMaxSpeedKoeff : manager.SecondUpgradeMaxSpeedKoeff;
			character.Vehicle.SpeedAcceleration *= first ? manager.FirstUpgradeAccelerationKoeff : manager.SecondUpgradeAccelerationKoeff;
		}
		if (character.MainRagdoll != null)
		{
			character.MainRagdoll.SetCharacterUpgrade(level);
		}
	}
	#endregion
}
