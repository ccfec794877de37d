using UnityEngine;

// An achievement row: icon, name, description, and whether it is reached (Check refreshes it).
public class GUIAchievement : MonoBehaviour
{
	#region Variables
	[SerializeField] private GUILayouter internalLayouter;
	[SerializeField] private tk2dBaseSprite icon;
	[SerializeField] private tk2dTextMesh nameLabel;
	[SerializeField] private tk2dTextMesh descriptionLabel;
	[SerializeField] private GameObject reachedObject;
	[SerializeField] private Color lockedColor = new Color(0.5f, 0.5f, 0.5f);

	private AchievmentType type;
	#endregion

	#region Properties
	public GUILayouter InternalLayouter { get { return internalLayouter; } }

	public bool IsReached { get; private set; }
	#endregion

	#region Methods
	public void Init(AchievmentType achievmentType, string achievmentName, string description, string iconName, int count)
	{
		type = achievmentType;
		nameLabel.text = LocalisationManager.LocalizedStringOrSource(achievmentName);
		descriptionLabel.text = LocalisationManager.LocalizedStringOrSource(description);
		if (!string.IsNullOrEmpty(iconName))
		{
			icon.SetSprite(iconName);
		}
		Check();
	}

	public void Check()
	{
		IsReached = SingletonMonoBehaviour<AchievmentsManager>.Instance.IsAchievmentReached(type);
		reachedObject.SetActive(IsReached);
		icon.color = IsReached ? Color.white : lockedColor;
	}
	#endregion
}
