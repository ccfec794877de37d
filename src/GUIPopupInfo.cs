using System;

// One queued request of GUIPopupManager.
public class GUIPopupInfo
{
	public GUIPopup prefab;
	public Action<GUIControl> onFinishCallback;
	public Action<GUIPopup> onCreatePopupCallback;

	public GUIPopupInfo(GUIPopup prefab, Action<GUIControl> onFinishCallback, Action<GUIPopup> onCreatePopupCallback)
	{
		this.prefab = prefab;
		this.onFinishCallback = onFinishCallback;
		this.onCreatePopupCallback = onCreatePopupCallback;
	}
}
