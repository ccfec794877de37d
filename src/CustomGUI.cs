using System;
using UnityEngine;

// The debug panel's hook: screens and managers draw their debug controls in OnDebugGUI (IMGUI; the stand-in draws none).
public class CustomGUI : MonoBehaviour
{
	public static event Action OnDebugGUI;

	private void OnGUI()
	{
		if (OnDebugGUI != null)
		{
			OnDebugGUI();
		}
	}
}
