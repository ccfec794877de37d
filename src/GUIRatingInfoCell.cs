using UnityEngine;

// A row of a rating leaderboard: place, country flag, nickname and score.
public class GUIRatingInfoCell : MonoBehaviour
{
	#region Variables
	[SerializeField] private GUILayouter rootLayouter;
	[SerializeField] private tk2dTextMesh scoreLabel;
	[SerializeField] private tk2dTextMesh nicknameLabel;
	[SerializeField] private tk2dTextMesh placeLabel;
	[SerializeField] private tk2dBaseSprite flag;
	#endregion

	#region Properties
	public GUILayouter RootLayouter { get { return rootLayouter; } }
	#endregion

	#region Methods
	public void Init(string score, string nickname, string place, string countryCode)
	{
		scoreLabel.text = score;
		nicknameLabel.text = nickname;
		placeLabel.text = place;
		if (!string.IsNullOrEmpty(countryCode))
		{
			flag.SetSprite(countryCode);
		}
	}
	#endregion
}
