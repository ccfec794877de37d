using System;
using UnityEngine;

// A text field. A tap on it (while enabled) starts input, as the phone's keyboard would; the next tap or SetFocus(false)
// ends it and raises OnTextInputEnded with the text.
public class UITextInput : MonoBehaviour
{
	#region Variables
	public event Action<string> OnTextInputEnded;

	[SerializeField] private tk2dTextMesh label;
	[SerializeField] private tk2dUIItem button;

	private string text = string.Empty;
	private bool isFocused;
	#endregion

	#region Properties
	public string Text
	{
		get { return text; }
		set
		{
			text = value ?? string.Empty;
			label.text = text;
		}
	}
	#endregion

	#region Mono
	private void Awake()
	{
		button.OnClick += Button_OnClick;
	}

	private void OnDestroy()
	{
		button.OnClick -= Button_OnClick;
	}
	#endregion

	#region Methods
	public void SetFocus(bool focus)
	{
		bool ended = isFocused && !focus;
		isFocused = focus;
		if (ended && OnTextInputEnded != null)
		{
			OnTextInputEnded(text);
		}
	}

	private void Button_OnClick()
	{
		if (enabled)
		{
			SetFocus(!isFocused);
		}
	}
	#endregion
}
