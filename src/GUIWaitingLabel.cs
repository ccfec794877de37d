using System.Collections;
using UnityEngine;

// A "waiting..." label whose dots count up while waiting.
public class GUIWaitingLabel : MonoBehaviour
{
	#region Variables
	[SerializeField] private tk2dTextMesh label;
	[SerializeField] private float dotTime = 0.4f;

	private string waitingText = string.Empty;
	#endregion

	#region Methods
	public void SetWaitingText(string text)
	{
		waitingText = text;
		label.text = text;
	}

	public void StartWaiting()
	{
		StopAllCoroutines();
		if (isActiveAndEnabled)
		{
			StartCoroutine(Waiting());
		}
	}

	public void StopWaiting()
	{
		StopAllCoroutines();
		label.text = waitingText;
	}

	private IEnumerator Waiting()
	{
		for (int dots = 0; ; dots = (dots + 1) % 4)
		{
			label.text = waitingText + new string('.', dots);
			yield return new WaitForSecondsRealtime(dotTime);
		}
	}
	#endregion
}
