using System;
using System.Collections;
using UnityEngine;

// The announcer of the game screen: the 3-2-1-GO countdown that starts a multiplayer race (OnStartGame at GO),
// and short announcements such as a checkpoint passed.
public class GUIAnnonser : MonoBehaviour
{
	#region Variables
	public static event Action OnStartGame;

	[SerializeField] private GUIControl control;
	[SerializeField] private tk2dTextMesh label;
	[SerializeField] private float stepTime = 1f;
	#endregion

	#region Methods
	public void ShowStartGameAnonser()
	{
		StopAllCoroutines();
		StartCoroutine(StartGameAnonser());
	}

	public void ShowAnonser(AnonserType type)
	{
		StopAllCoroutines();
		StartCoroutine(Announce("ui.game.anonser." + type.ToString().ToLower()));
	}

	public void Hide()
	{
		StopAllCoroutines();
		control.HideImmediately();
	}

	private IEnumerator StartGameAnonser()
	{
		for (int count = 3; count > 0; count--)
		{
			label.text = count.ToString();
			control.ShowImmediately();
			SingletonMonoBehaviour<AudioManager>.Instance.PlaySingleAudioWithKey("Countdown");
			yield return new WaitForSecondsRealtime(stepTime);
		}
		if (OnStartGame != null)
		{
			OnStartGame();
		}
		yield return Announce("ui.game.anonser.go");
	}

	private IEnumerator Announce(string key)
	{
		label.text = LocalisationManager.LocalizedStringOrSource(key);
		control.ShowImmediately();
		yield return new WaitForSecondsRealtime(stepTime);
		control.Hide();
	}
	#endregion
}
