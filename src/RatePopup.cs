using UnityEngine;

// Asks for a rating (PopupType.Rate, chosen by ProposalManager.GetProposalPopup): rate now opens the store page, later closes.
public class RatePopup : GUIPopup
{
	#region ================= SERIALIZED FIELDS

	[SerializeField] private tk2dUIItem buttonRate;
	[SerializeField] private tk2dUIItem buttonLater;

	#endregion
	#region ================= METHODS

	protected override void OnEnable()
	{
		base.OnEnable();

		buttonRate.OnClick += ButtonRate_OnClick;
		buttonLater.OnClick += ButtonLater_OnClick;
	}

	protected override void OnDisable()
	{
		buttonRate.OnClick -= ButtonRate_OnClick;
		buttonLater.OnClick -= ButtonLater_OnClick;

		base.OnDisable();
	}

	#endregion
	#region ================= EVENT MANAGEMENT

	private void ButtonRate_OnClick()
	{
		SingletonMonoBehaviour<AudioManager>.Instance.PlaySingleAudioWithKey("ButtonPress2");
		SingletonMonoBehaviour<RateMeManager>.Instance.RateItunes();
		Hide();
	}

	private void ButtonLater_OnClick()
	{
		SingletonMonoBehaviour<AudioManager>.Instance.PlaySingleAudioWithKey("ButtonPress2");
		Hide();
	}

	#endregion
}
