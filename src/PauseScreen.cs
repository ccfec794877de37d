/*
 * Runs the in-game pause menu. Resume returns to the game screen, the sound and music buttons flip
 * AudioManager settings and rebuild their labels, and the control button opens the control-choice
 * popup. The menu button ends the game: without multiplayer it goes to the level packs, otherwise
 * to the main screen with the multiplayer server and client stopped. While enabled, the menu also
 * ends a running level when a message popup closes. Show refreshes the labels and starts the radio
 * theme before the base screen appears.
 */
using UnityEngine;
using Analytics = UnityEngine.Analytics.Analytics;

public class PauseScreen : GUIScreen
{
	[SerializeField]
	private tk2dUIItem buttonResume;
	[SerializeField]
	private tk2dUIItem buttonMusic;
	[SerializeField]
	private tk2dUIItem buttonSound;
	[SerializeField]
	private tk2dUIItem buttonMenu;
	[SerializeField]
	private tk2dUIItem buttonControl;
	[SerializeField]
	private tk2dUIItem buttonControlClose;
	[SerializeField]
	private tk2dTextMesh labelSound;
	[SerializeField]
	private tk2dTextMesh labelMusic;
	[SerializeField]
	private tk2dTextMesh labelToLevels;

	void OnEnable()
	{
		buttonResume.OnClick += ButtonResume_OnClick;
		buttonMusic.OnClick += ButtonMusic_OnClick;
		buttonSound.OnClick += ButtonSound_OnClick;
		buttonMenu.OnClick += ButtonMenu_OnClick;
		buttonControl.OnClick += ButtonControl_OnClick;
		buttonControlClose.OnClick += ButtonControlClose_OnClick;
		GUIPopup.OnHide += GUIPopup_OnHide;
	}

	void OnDisable()
	{
		buttonResume.OnClick -= ButtonResume_OnClick;
		buttonMusic.OnClick -= ButtonMusic_OnClick;
		buttonSound.OnClick -= ButtonSound_OnClick;
		buttonMenu.OnClick -= ButtonMenu_OnClick;
		buttonControl.OnClick -= ButtonControl_OnClick;
		buttonControlClose.OnClick -= ButtonControlClose_OnClick;
		GUIPopup.OnHide -= GUIPopup_OnHide;
	}

	/// <summary>
	/// Labels and texts are rebuilt on every show so they match the current audio settings and
	/// language.
	/// </summary>
	public override void Show(System.Action<GUIControl> onFinished, bool immediately, float delay, bool callInvokes)
	{
		CheckSound();
		CheckMusic();

		labelToLevels.text = LocalisationManager.LocalizedStringOrSource("ui.pause.tocompany");
		AudioManager.Instance.PlayGameplayRadioTheme();
		AudioManager.Instance.PlaySingleAudioWithKey("UIWindowsAppear");

		// Each show resets this pair so that the open button is visible and the close button is
		// hidden.
		buttonControl.gameObject.SetActive(true);
		buttonControlClose.gameObject.SetActive(false);

		base.Show(onFinished, immediately, delay, callInvokes);
	}

	private void CheckSound()
	{
		// The label is the button text followed directly by the on or off text, with no separator
		// added here.
		labelSound.text = LocalisationManager.Instance.GetTextByKey("ui.sound.button") + LocalisationManager.Instance.GetTextByKey(AudioManager.Instance.IsSoundsEnabled ? "ui.label.on" : "ui.label.off");
	}

	private void CheckMusic()
	{
		labelMusic.text = LocalisationManager.Instance.GetTextByKey("ui.music.button") + LocalisationManager.Instance.GetTextByKey(AudioManager.Instance.IsMusicEnabled ? "ui.label.on" : "ui.label.off");
	}

	private void GUIPopup_OnHide(GUIPopup popup)
	{
		Level level = LevelManager.Instance.CurrentLevel;
		// Acts only for a running, unfinished, non-tutorial level, a message popup and an idle
		// LevelManager. With MultiplayerType.None nothing happens; every other listed type returns
		// to the main screen.
		if (level != null && !level.IsLevelFinished && level.GameMode != LevelGameMode.Tutorial && popup != null && popup.TypePopup == PopupType.MessagePopup && !LevelManager.Instance.IsManagerBusy)
		{
			switch (MultiplayerGameManager.Instance.CurrentMultiplayerType)
			{
				case MultiplayerType.None:
					break;
				case MultiplayerType.Record:
				case MultiplayerType.Tutorial:
					GameManager.Instance.StopGame(ScreenType.Main);
					break;
				case MultiplayerType.WiFi:
					GameManager.Instance.StopGame(ScreenType.Main);
					break;
			}
		}
	}

	#region Buttons Click
	private void ButtonSound_OnClick()
	{
		AudioManager.Instance.PlaySingleAudioWithKey("ButtonPress2");
		// Flips whichever state is current, then rewrites the label from the new state.
		if (AudioManager.Instance.IsSoundsEnabled)
		{
			AudioManager.Instance.DisableSounds();
		}
		else
		{
			AudioManager.Instance.EnableSounds();
		}
		CheckSound();
	}

	private void ButtonMusic_OnClick()
	{
		AudioManager.Instance.PlaySingleAudioWithKey("ButtonPress2");
		if (AudioManager.Instance.IsMusicEnabled)
		{
			AudioManager.Instance.DisableMusic();
		}
		else
		{
			AudioManager.Instance.EnableMusic();
		}
		CheckMusic();
	}

	private void ButtonResume_OnClick()
	{
		AudioManager.Instance.PlaySingleAudioWithKey("ButtonPress2");
		GUIManager.ShowNextScreen(ScreenType.Game);
	}

	/// <summary>
	/// Nothing happens while LevelManager is busy. Quick races (Record) log an exit event, plus a
	/// quit event carrying the current level ID, before stopping.
	/// </summary>
	private void ButtonMenu_OnClick()
	{
		AudioManager.Instance.PlaySingleAudioWithKey("ButtonPress2");
		if (MultiplayerGameManager.Instance.CurrentMultiplayerType == MultiplayerType.None)
		{
			if (!LevelManager.Instance.IsManagerBusy)
			{
				GameManager.Instance.StopGame(ScreenType.Packs);
			}
		}
		else
		{
			if (!LevelManager.Instance.IsManagerBusy)
			{
				if (MultiplayerGameManager.Instance.CurrentMultiplayerType == MultiplayerType.Record)
				{
					Analytics.CustomEvent("Quick_race_exit");

					string eventName = "Quick_race_quit_leveliD";
					var data = new System.Collections.Generic.Dictionary<string, object> { { "name_of_level", LevelManager.Instance.CurrentLevelID } };
					Analytics.CustomEvent(eventName, data);
				}
				// The game is stopped first, then both the server and client sides of the session.
				GameManager.Instance.StopGame(ScreenType.Main);
				MultiplayerGameManager.Instance.StopServer();
				MultiplayerGameManager.Instance.StopClient();
			}
		}
	}
	private void ButtonControl_OnClick()
	{
		AudioManager.Instance.PlaySingleAudioWithKey("ButtonPress2");
		GUIManager.ShowPopup(PopupType.ChooseControl);
	}

	private void ButtonControlClose_OnClick()
	{
		// Only plays a sound; the visibility of the control buttons is set in Show.
		AudioManager.Instance.PlaySingleAudioWithKey("ButtonPress3");
	}
	#endregion
}
