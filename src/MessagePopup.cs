using UnityEngine;

// A popup with one message text ("ui.popup.message.<type in lower case>"); its close button hides it.
public class MessagePopup : GUIPopup
{
	public enum MessageType
	{
		SomethingWentWrong,
		LoginGamecenterError,
		ConnectionLost,
		AccountAlreadyExists,
		ParallelEnter
	}

	#region Variables
	[SerializeField] private MessageType message;
	[SerializeField] private tk2dTextMesh labelMessage;
	#endregion

	#region Properties
	public MessageType Message { get { return message; } }
	#endregion

	#region Methods
	public void SetMessage(MessageType type)
	{
		message = type;
		labelMessage.text = LocalisationManager.LocalizedStringOrSource("ui.popup.message." + type.ToString().ToLowerInvariant());
	}
	#endregion
}
