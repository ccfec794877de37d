using System;
using UnityEngine;

// A popup of GUIPopupManager: Show raises OnShow, the end of Hide raises OnHide (the manager's queue waits for it).
public class GUIPopup : GUIControl
{
	#region Variables
	public static Action<GUIPopup> OnShow;
	public static Action<GUIPopup> OnHide;

	[SerializeField] private PopupType typePopup;
	[SerializeField] private tk2dUIItem buttonClose;
	#endregion

	#region Properties
	public PopupType TypePopup { get { return typePopup; } }
	#endregion

	#region Mono
	protected virtual void OnEnable()
	{
		if (buttonClose != null)
		{
			buttonClose.OnClick += ButtonClose_OnClick;
		}
	}

	protected virtual void OnDisable()
	{
		if (buttonClose != null)
		{
			buttonClose.OnClick -= ButtonClose_OnClick;
		}
	}
	#endregion

	#region Methods
	public override void Show(Action<GUIControl> onFinished, bool immediately, bool callInvokes = true)
	{
		if (OnShow != null)
		{
			OnShow(this);
		}
		base.Show(onFinished, immediately, callInvokes);
	}

	protected override void AnimationFinished(bool shown, Action<GUIControl> onFinished, bool callInvokes)
	{
		base.AnimationFinished(shown, onFinished, callInvokes);
		if (!shown && OnHide != null)
		{
			OnHide(this);
		}
	}

	private void ButtonClose_OnClick()
	{
		Hide();
	}
	#endregion
}
