using UnityEngine;

// A label whose cell is laid out again when its text changes.
public class GUIDynamicLabel : MonoBehaviour
{
	#region Variables
	[SerializeField] private tk2dTextMesh label;
	[SerializeField] private GUILayouter layouter;
	#endregion

	#region Methods
	public void SetText(string text)
	{
		label.text = text;
		if (layouter != null)
		{
			layouter.UpdateLayout();
		}
	}
	#endregion
}
