using System;
using UnityEngine;

// A room found on the local network, shown with its host's name and character; a tap enters the room.
public class GUIPlayerRoomCell : MultiplayerScreenUserPreview
{
	#region Variables
	public static event Action<GUIPlayerRoomCell> OnRoomEnter;

	[SerializeField] private tk2dUIItem enterButton;
	#endregion

	#region Properties
	public MultiplayerRoomData RoomData { get; private set; }
	#endregion

	#region Mono
	private void OnEnable()
	{
		enterButton.OnClick += EnterButton_OnClick;
	}

	private void OnDisable()
	{
		enterButton.OnClick -= EnterButton_OnClick;
	}
	#endregion

	#region Methods
	public void SetRoomData(MultiplayerRoomData roomData)
	{
		RoomData = roomData;
	}

	private void EnterButton_OnClick()
	{
		SingletonMonoBehaviour<AudioManager>.Instance.PlaySingleAudioWithKey("ButtonPress2");
		if (OnRoomEnter != null)
		{
			OnRoomEnter(this);
		}
	}
	#endregion
}
