using System.Collections.Generic;
using UnityEngine;

// The achievements tab of the leaderboard: one GUIAchievement per Game Center achievement and the count reached.
public class GUIAchievmentsLeaderboard : MonoBehaviour
{
	#region Variables
	[SerializeField] private GUIAchievement prefabAchievement;
	[SerializeField] private Transform contentTransform;
	[SerializeField] private GUILayoutCell parentCellAchievement;
	[SerializeField] private tk2dTextMesh labelCount;

	private readonly List<GUIAchievement> achievements = new List<GUIAchievement>();
	#endregion

	#region Methods
	public void ShowAchievments()
	{
		if (achievements.Count == 0)
		{
			foreach (AchievmentInfo info in SingletonMonoBehaviour<GameCenterManager>.Instance.CachedAchievmentsInfo.Values)
			{
				GUIAchievement item = Instantiate(prefabAchievement, contentTransform);
				item.transform.localPosition = Vector3.zero;
				parentCellAchievement.LayoutHandlerObjects.Add(item.InternalLayouter.gameObject);
				item.Init(info.achievmentType, info.achievementName, info.achievmentDescription, info.achievementIconName, 1);
				achievements.Add(item);
			}
		}
		int reached = 0;
		foreach (GUIAchievement item in achievements)
		{
			item.Check();
			reached += item.IsReached ? 1 : 0;
		}
		labelCount.text = reached + "/" + achievements.Count;
	}
	#endregion
}
