using UnityEngine;

// The corner button that offers the no-ads purchase.
public class NoAdsButton : GUIControl
{
	#region Variables
	[SerializeField] private tk2dUIItem button;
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
	public void Show(bool immediately)
	{
		Show(null, immediately);
	}

	public void Hide(bool immediately)
	{
		Hide(null, immediately);
	}

	private void Button_OnClick()
	{
		SingletonMonoBehaviour<AudioManager>.Instance.PlaySingleAudioWithKey("ButtonPress2");
		GUIManager.ShowPopup(PopupType.NoAds);
	}
	#endregion
}
