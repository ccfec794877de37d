/*
 * Popup for editing the player's network nickname. Show fills the text input with the current
 * nickname and focuses it. The OK button sends the typed text to
 * NetworkUserManager.ChangeNickName. When that call reports back, the popup re-enables input,
 * hides, records success or failure on NetworkUserManager and, on success, in a saved preference.
 * It then raises the static OnNickNameChanged event with the result.
 */
using System;
using UnityEngine;


public class GUIEnterNicknamePopup : GUIPopup
{
    /// <summary>
    /// Raised after every change attempt with the result and this popup. It is static, so its
    /// listeners stay attached independently of any popup instance.
    /// </summary>
    public static Action<bool, GUIPopup> OnNickNameChanged;
	#region ================= PUBLIC PROPERTIES


	#endregion
	#region ================= SERIALIZED FIELDS

    [SerializeField] private tk2dUIItem buttonOk;
    [SerializeField] private UITextInput textInput;
    [SerializeField] private GameObject enterNickNameBlockObject;
    [SerializeField] private GUIControl enterNickNamePopupControl;
    [SerializeField] private GUIControl enterNickNamePopupControlPosition;
    [SerializeField] private tk2dUIItem buttonInput;

    #endregion
    #region ================= NON-SERIALIZED FIELDS


    #endregion
    #region ================= PROPERTIES


    #endregion
    #region ================= METHODS

    protected override void OnEnable()
	{
        // Handlers are attached before base.OnEnable and removed before base.OnDisable.
        buttonOk.OnClick += ButtonOk_OnClick;
        buttonInput.OnClick += ButtonInput_OnClick;
        textInput.OnTextInputEnded += TextInput_OnTextInputEnded;

        base.OnEnable();
	}

	protected override void OnDisable()
	{
        buttonOk.OnClick -= ButtonOk_OnClick;
        buttonInput.OnClick -= ButtonInput_OnClick;
        textInput.OnTextInputEnded -= TextInput_OnTextInputEnded;

        base.OnDisable();
	}

	public override void Show(Action<GUIControl> onFinished, bool immediately, float delay, bool callInvokes)
    {
        NetworkUserManager networkUserManager = NetworkUserManager.Instance;
        // The input is prefilled only when a NetworkUserManager instance exists and has a
        // non-empty current nickname.
        if (networkUserManager != null && !string.IsNullOrEmpty(networkUserManager.CurrentUserNickname))
        {
            textInput.Text = !string.IsNullOrEmpty(networkUserManager.CurrentUserNickname) ? networkUserManager.CurrentUserNickname : string.Empty;
            textInput.SetFocus(true);
        }
        else
        {
            Hide();
        }

        base.Show(onFinished, immediately, delay, callInvokes);
	}

	public override void Hide(Action<GUIControl> onFinished, bool immediately, float delay, bool callInvokes)
    {
		base.Hide(onFinished, immediately, delay, callInvokes);
	}
    #endregion


    private void TextInput_OnTextInputEnded(string newNickName)
    {
    }

    #region ================= EVENT MANAGEMENT
    
    private void ButtonInput_OnClick()
    {
    }

    private void ButtonOk_OnClick()
    {
        // Input stays blocked until ChangeNickName reports back, and the popup hides on both
        // outcomes.
        GUIManager.InputDisable(this);

        NetworkUserManager.Instance.ChangeNickName(textInput.Text, (bool result) =>
        {
            GUIManager.InputEnable(this);
            Hide();
            if (result)
            {
                // Success stores Is_Nickname_Selected as true and clears IsChangeLoginFailed;
                // failure sets that flag instead.
                CustomPlayerPrefs.SetBool("Is_Nickname_Selected", true, true);
                NetworkUserManager.Instance.IsChangeLoginFailed = false;
            }
            else
            {
                NetworkUserManager.Instance.IsChangeLoginFailed = true;
            }

            // Listeners are notified after the flags are updated, so they see the new
            // IsChangeLoginFailed value.
            if (OnNickNameChanged != null)
            {
                OnNickNameChanged(result, this);
            }
        });
    }

    #endregion

}
