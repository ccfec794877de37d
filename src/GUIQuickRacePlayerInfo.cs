using UnityEngine;

// A racer's slot in the quick race lobby: you, another racer (name and flag), or a waiting slot.
public class GUIQuickRacePlayerInfo : MonoBehaviour
{
	#region Variables
	[SerializeField] private GameObject currentPlayerObject;
	[SerializeField] private GameObject otherPlayerObject;
	[SerializeField] private GameObject waitingPlayerObject;
	[SerializeField] private tk2dTextMesh userNameLabel;
	[SerializeField] private tk2dBaseSprite flag;
	#endregion

	#region Methods
	public void SetStatus(MultiplayerInfoStatus status)
	{
		currentPlayerObject.SetActive(status == MultiplayerInfoStatus.CurrentPlayer);
		otherPlayerObject.SetActive(status == MultiplayerInfoStatus.OtherPlayer);
		waitingPlayerObject.SetActive(status == MultiplayerInfoStatus.WaitingPlayer);
	}

	public void SetUser(string userName, string country)
	{
		userNameLabel.text = userName;
		flag.gameObject.SetActive(!string.IsNullOrEmpty(country));
		if (!string.IsNullOrEmpty(country))
		{
			flag.SetSprite(country);
		}
	}
	#endregion
}
