using System;
using UnityEngine;

public class FinishPlatform : ObstacleBase
{
	[Serializable]
	public class FinishPlatformDesc
	{
		public float goldTime;
		public float silverTime;
		public float bronzeTime;
	}

	#region Variables
	[SerializeField]
	private FinishPlatformDesc finishDesc = new FinishPlatformDesc();

	private bool isFinished;
	#endregion

	#region Events
	public event Action OnFinishLevel;
	#endregion

	#region Properties
	public float GoldTime
	{
		get { return finishDesc.goldTime; }
	}

	public float SilverTime
	{
		get { return finishDesc.silverTime; }
	}

	public float BronzeTime
	{
		get { return finishDesc.bronzeTime; }
	}
	#endregion

	#region Life cycle
	public override void Init(Level initLevel)
	{
		base.Init(initLevel);
		isFinished = false;
	}

	public override void OnTriggerEnter2D(Collider2D collider)
	{
		Character character = collider.GetComponentInParent<Character>();
		if (!isFinished && character != null && character == CachedLevel.LevelCharacter && !character.MainRagdoll.IsDead)
		{
			isFinished = true;
			PlaySingleAudioWithKey(AudioKeys.UI.FINISH);
			if (OnFinishLevel != null)
			{
				OnFinishLevel();
			}
		}
	}
	#endregion

	#region Serialization
	protected override void Deserialize(string jsonString)
	{
		finishDesc = JsonUtility.FromJson<FinishPlatformDesc>(jsonString);
	}

	protected override string Serialize()
	{
		return JsonUtility.ToJson(finishDesc);
	}
	#endregion
}
