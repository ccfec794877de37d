using System;
using UnityEngine;

public class AchievmentsManager : SingletonMonoBehaviour<AchievmentsManager>
{
	#region Constants
	private const string PROGRESS_KEY = "Achievment_Progress_";
	private const double COMPLETE_PERCENT = 100.0;
	#endregion

	#region Events
	public static event Action OnAchievmentProgressChanged;
	#endregion

	#region Variables
	[SerializeField]
	private int[] chainedAchievmentsCounts = { 5, 5, 10, 10 };
	#endregion

	#region Public functions
	public bool IsAchievmentReached(AchievmentType type)
	{
		ChainedAchievmentType chainedType;
		return GetAchievmentProgress(type) >= (Enum.TryParse(type.ToString(), out chainedType) ? chainedAchievmentsCounts[(int)chainedType] : 1);
	}

	public void ReportProgressOnAchievment(AchievmentType type)
	{
		SetProgress(type, 1, 1);
	}

	public void ReportProgressOnChainedAchievment(ChainedAchievmentType chainedType)
	{
		AchievmentType type = (AchievmentType)Enum.Parse(typeof(AchievmentType), chainedType.ToString());
		SetProgress(type, GetAchievmentProgress(type) + 1, chainedAchievmentsCounts[(int)chainedType]);
	}
	#endregion

	#region Private functions
	private int GetAchievmentProgress(AchievmentType type)
	{
		return CustomPlayerPrefs.GetInt(PROGRESS_KEY + type);
	}

	private void SetProgress(AchievmentType type, int progress, int needProgress)
	{
		if (GetAchievmentProgress(type) >= needProgress)
		{
			return;
		}
		CustomPlayerPrefs.SetInt(PROGRESS_KEY + type, progress);
		double percent = Math.Min(COMPLETE_PERCENT, COMPLETE_PERCENT * progress / needProgress);
		CustomDebug.Log(string.Format("AchievmentsManager: {0} {1}%", type, percent));
		SingletonMonoBehaviour<GameCenterManager>.Instance.ReportAchievmentProgress(type, percent, null);
		if (OnAchievmentProgressChanged != null)
		{
			OnAchievmentProgressChanged();
		}
	}
	#endregion
}
