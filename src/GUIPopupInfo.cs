using System;

// One queued request of GUIPopupManager; a message popup keeps the message it was asked for.
public class GUIPopupInfo
{
	public GUIPopup prefab;
	public Action<GUIControl> onFinishCallback;
	public Action<GUIPopup> onCreatePopupCallback;
	public MessagePopup.MessageType message;

	public GUIPopupInfo(GUIPopup prefab, Action<GUIControl> onFinishCallback, Action<GUIPopup> onCreatePopupCallback)
	{
		this.prefab = prefab;
		this.onFinishCallback = onFinishCallback;
		this.onCreatePopupCallback = onCreatePopupCallback;
		MessagePopup messagePopup = prefab as MessagePopup;
		if (messagePopup != null)
			message = messagePopup.Message;
	}
}
