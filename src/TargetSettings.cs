using UnityEngine;

public static class TargetSettings
{
	#region Properties
	public static bool IsAdFree
	{
		get { return false; }
	}
	#endregion

	#region Public functions
	public static string TargetApplicationName()
	{
		return Application.productName;
	}
	#endregion
}
