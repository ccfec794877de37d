using System;
using UnityEngine;

// A found room in the old friend race lobby; a tap enters it.
public class MultiplayerRoomButton : MonoBehaviour
{
	#region Variables
	public event Action<MultiplayerRoomData> OnRoomEntered;

	[SerializeField] private tk2dUIItem button;
	[SerializeField] private tk2dTextMesh label;

	private MultiplayerRoomData roomData;
	#endregion

	#region Mono
	private void OnEnable()
	{
		button.OnClick += Button_OnClick;
	}

	private void OnDisable()
	{
		button.OnClick -= Button_OnClick;
	}
	#endregion

	#region Methods
	public void Init(string roomName, MultiplayerRoomData data)
	{
		label.text = roomName;
		roomData = data;
	}

	private void Button_OnClick()
	{
		if (OnRoomEntered != null)
		{
			OnRoomEntered(roomData);
		}
	}
	#endregion
}
