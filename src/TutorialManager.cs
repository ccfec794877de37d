using System;
using System.Collections.Generic;
using UnityEngine;

public class TutorialManager : SingletonMonoBehaviour<TutorialManager>
{
	#region Events
	public static event Action OnMoveForwardTutorial;
	public static event Action OnMoveBackwardTutorial;
	public static event Action OnRotateLeftTutorial;
	public static event Action OnRotateRightTutorial;
	public static event Action OnDisableTutorial;
	public static event Action OnGyroscopeChoosedInTutorial;
	public static event Action OnCheckAngleTutorial;
	#endregion

	#region Variables
	[SerializeField]
	private List<TutorialInfo> tutorials = new List<TutorialInfo>();

	[SerializeField]
	private TextAsset botRecord;
	#endregion

	#region Properties
	public List<TutorialInfo> Tutorials
	{
		get { return tutorials; }
	}

	public byte[] BotRecord
	{
		get { return botRecord != null ? botRecord.bytes : null; }
	}

	private bool IsTutorialLevel
	{
		get { return SingletonMonoBehaviour<LevelManager>.Instance.CurrentGameMode == GameMode.Tutorial; }
	}
	#endregion

	#region Unity lifecycle
	protected override void Awake()
	{
		base.Awake();
		TutorialTrigger.OnCharacterEntered += TutorialTrigger_OnCharacterEntered;
		GUIPopup.OnHide += GUIPopup_OnHide;
		GameManager.OnGameStop += GameManager_OnGameStop;
	}

	protected override void OnDestroy()
	{
		TutorialTrigger.OnCharacterEntered -= TutorialTrigger_OnCharacterEntered;
		GUIPopup.OnHide -= GUIPopup_OnHide;
		GameManager.OnGameStop -= GameManager_OnGameStop;
		base.OnDestroy();
	}
	#endregion

	#region Public functions
	public void StartTutorial()
	{
		if (tutorials.Count > 0)
		{
			SingletonMonoBehaviour<LevelManager>.Instance.CurrentLevelID = tutorials[0].tutorialLevelId;
		}
		SingletonMonoBehaviour<MultiplayerGameManager>.Instance.CurrentMultiplayerType = MultiplayerType.Tutorial;
		SingletonMonoBehaviour<GameManager>.Instance.StartGame();
	}
	#endregion

	#region Events handlers
	private void TutorialTrigger_OnCharacterEntered(TutorialType[] types)
	{
		foreach (TutorialType type in types)
		{
			switch (type)
			{
				case TutorialType.Move:
					Raise(OnMoveForwardTutorial);
					break;
				case TutorialType.MoveBack:
					Raise(OnMoveBackwardTutorial);
					break;
				case TutorialType.Rotate:
					Raise(OnRotateRightTutorial);
					break;
				case TutorialType.CheckAngle:
					Raise(OnCheckAngleTutorial);
					break;
				case TutorialType.None:
					Raise(OnDisableTutorial);
					break;
			}
		}
	}

	private void GUIPopup_OnHide(GUIPopup popup)
	{
		if (popup.TypePopup == PopupType.ChooseControl && IsTutorialLevel && SingletonMonoBehaviour<GameManager>.Instance.TypeControl == ControlType.Gyroscope)
		{
			Raise(OnGyroscopeChoosedInTutorial);
		}
	}

	private void GameManager_OnGameStop()
	{
		Raise(OnDisableTutorial);
	}
	#endregion

	#region Private functions
	private static void Raise(Action tutorialEvent)
	{
		if (tutorialEvent != null)
		{
			tutorialEvent();
		}
	}
	#endregion
}
