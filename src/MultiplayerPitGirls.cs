using System;
using UnityEngine;

public class MultiplayerPitGirls : ObstacleBase
{
	[Serializable]
	public class PitGirlsDesc
	{
		public float startDelay = 3.0f;
	}

	#region Variables
	[SerializeField]
	private PitGirlsDesc pitGirlsDesc = new PitGirlsDesc();

	private float timer;
	private bool isRaceStarted;
	#endregion

	#region Events
	public static event Action OnStartRace;
	#endregion

	#region Life cycle
	public override void Init(Level initLevel)
	{
		base.Init(initLevel);
		timer = 0.0f;
		isRaceStarted = false;
	}

	public override void UpdateObject(float deltaTime)
	{
		timer += deltaTime;
		if (!isRaceStarted && timer >= pitGirlsDesc.startDelay)
		{
			isRaceStarted = true;
			if (OnStartRace != null)
			{
				OnStartRace();
			}
		}
	}
	#endregion

	#region Serialization
	protected override void Deserialize(string jsonString)
	{
		pitGirlsDesc = JsonUtility.FromJson<PitGirlsDesc>(jsonString);
	}

	protected override string Serialize()
	{
		return JsonUtility.ToJson(pitGirlsDesc);
	}
	#endregion
}
