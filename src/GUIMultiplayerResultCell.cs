using UnityEngine;

// A row of the multiplayer result list: medal and place, flag, name, state, and the rating reward (quick race) or the
// win mark (friend race).
public class GUIMultiplayerResultCell : GUIControl
{
	#region Variables
	[SerializeField] private tk2dBaseSprite placeIcon;
	[SerializeField] private string[] placeSpriteNames = new string[4];
	[SerializeField] private tk2dTextMesh placeLabel;
	[SerializeField] private tk2dBaseSprite flag;
	[SerializeField] private tk2dTextMesh userNameLabel;
	[SerializeField] private tk2dTextMesh rewardLabel;
	[SerializeField] private GameObject winObject;
	[SerializeField] private GameObject deadObject;

	private GUILayoutCell cachedCell;
	#endregion

	#region Properties
	public GUILayoutCell CachedCell { get { return cachedCell != null ? cachedCell : cachedCell = GetComponent<GUILayoutCell>(); } }
	#endregion

	#region Methods
	public void SetUserResultQuickRace(ResultPlace place, string country, string userName, PlayerInfo info, int reward)
	{
		SetUserResult(place, country, userName, info);
		rewardLabel.text = "+" + reward;
		winObject.SetActive(false);
	}

	public void SetUserResultFrandRace(ResultPlace place, string country, string userName, PlayerInfo info, bool isWin)
	{
		SetUserResult(place, country, userName, info);
		rewardLabel.text = string.Empty;
		winObject.SetActive(isWin);
	}

	private void SetUserResult(ResultPlace place, string country, string userName, PlayerInfo info)
	{
		placeIcon.SetSprite(placeSpriteNames[(int)place]);
		placeLabel.text = ((int)place + 1).ToString();
		if (!string.IsNullOrEmpty(country))
		{
			flag.SetSprite(country);
		}
		userNameLabel.text = userName ?? string.Empty;
		deadObject.SetActive(info == PlayerInfo.Dead);
	}
	#endregion
}
