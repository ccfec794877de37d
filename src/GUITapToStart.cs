using UnityEngine;

// The "tap to start" hint of the game screen, with a tapping hand when asked.
public class GUITapToStart : GUIControl
{
	#region Variables
	[SerializeField] private tk2dTextMesh label;
	[SerializeField] private GameObject hand;
	#endregion

	#region Methods
	public void Show(string key, bool showHand)
	{
		label.text = LocalisationManager.LocalizedStringOrSource(key);
		hand.SetActive(showHand);
		Show();
	}
	#endregion
}
