/*
 * Popup that lets the player switch between button and gyroscope controls. Show reads the stored
 * choice under "Control_Type", hides both control previews at once, and applies that choice. A
 * click on either choice, small or big button, plays a sound and blocks this popup's input. It
 * raises OnControlChange only when the type really changes, applies the new type, and hides the
 * popup after HIDE_DELAY seconds of real time, re-enabling input just before. SetCurrentType
 * writes the type to GameManager, swaps the highlighted sprite, labels and selection markers, and
 * switches the visible preview.
 */
using System;
using System.Collections;
using UnityEngine;

public class GameControlTypePopup : GUIPopup
{
	private const String ACTIVE_BUTTON_SPRITE = "btn_violet_2_clear";
	private const String UNACTIVE_BUTTON_SPRITE = "btn_blue_clear";
	private const float HIDE_DELAY = 0.4f;

    /// <summary>
    /// This is a plain static delegate field rather than an event. An assignment with = anywhere
    /// replaces every subscriber, and it is shared across all popups.
    /// </summary>
    public static Action<ControlType> OnControlChange;

	[SerializeField]
	private tk2dUIItem buttonChooseButtonsControl;
	[SerializeField]
	private tk2dUIItem buttobChooseGyroscopeControl;
	[SerializeField]
	private tk2dUIItem buttonChooseButtonsControlBig;
	[SerializeField]
	private tk2dUIItem buttobChooseGyroscopeControlBig;
	[SerializeField]
	private GUILayouter layouterSelectedButtonsType;
	[SerializeField]
	private GUILayouter layouterSelectedGyroscopeType;
	[SerializeField]
	private tk2dTextMesh labelGyroscope;
	[SerializeField]
	private tk2dTextMesh labelButtons;
	[SerializeField]
	private GUIControl gyroscopeControl;
	[SerializeField]
	private GUIControl buttonsControl;

	[SerializeField]
	private tk2dBaseSprite spriteButtonGyroscope;
	[SerializeField]
	private tk2dBaseSprite spriteButtonButton;

	protected override void OnEnable ()
	{
		base.OnEnable ();

		// Subscribing on enable and removing the same handlers on disable keeps each button at one
		// handler, no matter how often the popup opens. The small and big button of each pair
		// share a handler.
		buttonChooseButtonsControl.OnClick += ButtonChooseButtonsControl_OnClick;
		buttobChooseGyroscopeControl.OnClick += ButtonChooseGyroscopeControl_OnClick;
		buttonChooseButtonsControlBig.OnClick += ButtonChooseButtonsControl_OnClick;
		buttobChooseGyroscopeControlBig.OnClick += ButtonChooseGyroscopeControl_OnClick;
	}

	protected override void OnDisable ()
	{
		base.OnDisable ();
		buttonChooseButtonsControl.OnClick -= ButtonChooseButtonsControl_OnClick;
		buttobChooseGyroscopeControl.OnClick -= ButtonChooseGyroscopeControl_OnClick;
		buttonChooseButtonsControlBig.OnClick -= ButtonChooseButtonsControl_OnClick;
		buttobChooseGyroscopeControlBig.OnClick -= ButtonChooseGyroscopeControl_OnClick;
	}

	public override void Show(Action<GUIControl> onFinished, bool immediately, float delay, bool callInvokes)
	{
		// The stored int is cast straight to ControlType. A value matching neither case still
		// reaches GameManager but leaves the popup's visuals unchanged.
		ControlType controlType = (ControlType)CustomPlayerPrefs.GetInt ("Control_Type");
		// Hiding both previews first means SetCurrentType finds both hidden. It then just shows
		// the chosen one, with no hide-then-show sequence.
		gyroscopeControl.HideImmediately ();
		buttonsControl.HideImmediately ();
		SetCurrentType (controlType, null);
		base.Show (onFinished, immediately, delay, callInvokes);
	}

	public override void Hide (Action<GUIControl> onFinished, bool immediately, float delay, bool callInvokes)
	{
		base.Hide (onFinished, immediately, delay, callInvokes);
	}

	private void SetCurrentType(ControlType type, Action<GUIControl> callback = null)
	{
		SingletonMonoBehaviour<GameManager>.Instance.TypeControl = type;
		switch (type)
		{
		case ControlType.Buttons:
			
			layouterSelectedButtonsType.gameObject.SetActive (true);
			layouterSelectedGyroscopeType.gameObject.SetActive (false);
			// The label of the option not in use reads as the "choose" text, and the active option
			// reads as the "current" text.
			labelGyroscope.text = LocalisationManager.LocalizedStringOrSource ("ui.popup.game.control.type.choose.button");
			labelButtons.text = LocalisationManager.LocalizedStringOrSource ("ui.popup.game.control.type.current.button");
			spriteButtonGyroscope.SetSprite (UNACTIVE_BUTTON_SPRITE);
			spriteButtonButton.SetSprite (ACTIVE_BUTTON_SPRITE);
			// If the other preview is visible, it is hidden first and this one shown in the
			// completion callback, so both are never up together. If this preview is already
			// visible, nothing is shown and the callback is not called.
			if (!gyroscopeControl.IsHidden) {
				gyroscopeControl.Hide ((control) => { buttonsControl.Show (callback); });
			}
			else if (buttonsControl.IsHidden) {
				buttonsControl.Show (callback);
			}
			break;
		case ControlType.Gyroscope:
			layouterSelectedButtonsType.gameObject.SetActive (false);
			layouterSelectedGyroscopeType.gameObject.SetActive (true);
			spriteButtonGyroscope.SetSprite (ACTIVE_BUTTON_SPRITE);
			spriteButtonButton.SetSprite (UNACTIVE_BUTTON_SPRITE);
			labelGyroscope.text = LocalisationManager.LocalizedStringOrSource ("ui.popup.game.control.type.current.button");
			labelButtons.text = LocalisationManager.LocalizedStringOrSource ("ui.popup.game.control.type.choose.button");
			if (!buttonsControl.IsHidden) {
				buttonsControl.Hide ((control) => { gyroscopeControl.Show (callback); });
			}
			else if (gyroscopeControl.IsHidden) {
				gyroscopeControl.Show (callback);
			}
			break;
		}
	}

	private IEnumerator HideAfterDelay(float delay) {

		// Real time is used so the delay still ends when Time.timeScale is 0.
		yield return new WaitForSecondsRealtime (delay);
		GUIManager.InputEnable (this);
		Hide ();
	}

	private void ButtonChooseGyroscopeControl_OnClick()
	{
		SingletonMonoBehaviour<AudioManager>.Instance.PlaySingleAudioWithKey("ButtonPress2");
		// Input stays blocked until HideAfterDelay re-enables it, which ignores further clicks
		// during the transition.
		GUIManager.InputDisable (this);

        // The comparison has to come before SetCurrentType, because that call overwrites
        // TypeControl. Placed after it, the change would never be detected.
        if (OnControlChange != null && SingletonMonoBehaviour<GameManager>.Instance.TypeControl != ControlType.Gyroscope)
        {
            OnControlChange(ControlType.Gyroscope);
        }
		SetCurrentType (ControlType.Gyroscope);
		StartCoroutine (HideAfterDelay (HIDE_DELAY));
	}

	private void ButtonChooseButtonsControl_OnClick()
	{
		SingletonMonoBehaviour<AudioManager>.Instance.PlaySingleAudioWithKey("ButtonPress2");
		GUIManager.InputDisable (this);

        if (OnControlChange != null && SingletonMonoBehaviour<GameManager>.Instance.TypeControl != ControlType.Buttons)
        {
            OnControlChange(ControlType.Buttons);
        }
		SetCurrentType (ControlType.Buttons);
		StartCoroutine (HideAfterDelay (HIDE_DELAY));
	}
}
