using UnityEngine;

// A screen of GUIScreenManager; the manager calls the Open/Close animation hooks around the switch transition, and the
// screen is open from the end of its opening to the start of its closing.
public class GUIScreen : GUIControl
{
	#region Variables
	[SerializeField] private ScreenType type;
	#endregion

	#region Properties
	public ScreenType Type { get { return type; } }

	public bool IsOpen { get; private set; }
	#endregion

	#region Animation hooks
	public virtual void OpenAnimationStart()
	{
	}

	public virtual void OpenAnimationEnd()
	{
		IsOpen = true;
	}

	public virtual void CloseAnimationStart()
	{
		IsOpen = false;
	}

	public virtual void CloseAnimationEnd()
	{
	}
	#endregion
}
