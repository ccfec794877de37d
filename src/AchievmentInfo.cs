using System;

[Serializable]
public class AchievmentInfo
{
	public AchievmentType achievmentType;
	public string achievementGameceterName;
	public string achievmentDescription;
	public string achievementName;
	public string achievementIconName;
}
