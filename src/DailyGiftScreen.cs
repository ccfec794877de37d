using System;
using UnityEngine;

// Today's gift (ScreenType.DailyGift, opened from the proposal corner): shows the day (DAY N, as the daily characters'
// shop cards) and its reward; take gives it through GiftManager once a day and goes back.
public class DailyGiftScreen : GUIScreen
{
	#region Variables
	[SerializeField] private tk2dUIItem buttonTake;
	[SerializeField] private tk2dTextMesh labelDay;
	[SerializeField] private tk2dTextMesh labelReward;
	#endregion

	#region Mono
	private void OnEnable()
	{
		buttonTake.OnClick += ButtonTake_OnClick;
	}

	private void OnDisable()
	{
		buttonTake.OnClick -= ButtonTake_OnClick;
	}
	#endregion

	#region Show & Hide
	public override void Show(Action<GUIControl> onFinished, bool immediately, float delay, bool callInvokes)
	{
		GiftManager giftManager = SingletonMonoBehaviour<GiftManager>.Instance;
		int number = giftManager.GiftNumber;
		labelDay.text = LocalisationManager.LocalizedStringOrSource("ui.shop.character.special.daily" + (number > 1 ? number.ToString() : string.Empty));
		StoreItemCharacter character = giftManager.GiftCharacter;
		labelReward.text = character != null ? LocalisationManager.LocalizedStringOrSource("ui.character.name." + character.CharacterID) : "+" + giftManager.GiftCoins;
		buttonTake.gameObject.SetActive(giftManager.IsGiftAvailable);
		base.Show(onFinished, immediately, delay, callInvokes);
	}
	#endregion

	#region Events
	private void ButtonTake_OnClick()
	{
		SingletonMonoBehaviour<AudioManager>.Instance.PlaySingleAudioWithKey(AudioKeys.UI.DAILY_GIFT);
		SingletonMonoBehaviour<GiftManager>.Instance.OpenGift();
		GUIManager.ShowPreviousScreen();
	}
	#endregion
}
