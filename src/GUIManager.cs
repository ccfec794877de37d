using System;
using System.Collections.Generic;
using UnityEngine;

// The GUI root: the static face over the screen and popup managers, backdrop, loading screen and proposal corner,
// the switch transition (a control shown = closed), splash, overlay, and the input lock keyed by owner.
public class GUIManager : SingletonMonoBehaviour<GUIManager>
{
	#region Variables
	private static readonly HashSet<object> inputLocks = new HashSet<object>();
	private static readonly Dictionary<object, float> inputUnlockTimes = new Dictionary<object, float>();

	[SerializeField] private GUIScreenManager screenManager;
	[SerializeField] private GUIPopupManager popupManager;
	[SerializeField] private GUIBackgroundScreen backgroundScreen;
	[SerializeField] private GUILoadingScreen loadingScreen;
	[SerializeField] private GUIProposalScreen proposalScreen;
	[SerializeField] private GUIControl transitionControl;
	[SerializeField] private GUIControl splashControl;
	[SerializeField] private GUIControl overlayControl;
	[SerializeField] private tk2dCamera guiCamera;
	[SerializeField] private GUIComboCounterScreen comboCounter;
	[SerializeField] private List<GUICharacter> guiCharacters = new List<GUICharacter>();
	#endregion

	#region Properties
	private static GUIScreenManager Screens { get { return Part(ref Instance.screenManager); } }

	private static GUIPopupManager Popups { get { return Part(ref Instance.popupManager); } }

	private static GUIBackgroundScreen BackgroundScreen { get { return Part(ref Instance.backgroundScreen); } }

	private static GUILoadingScreen Loading { get { return Part(ref Instance.loadingScreen); } }

	public static GUIProposalScreen ProposalScreen { get { return Part(ref Instance.proposalScreen); } }

	public static GUIScreen ActiveScreen { get { return Screens.ActiveScreen; } }

	public static ScreenType LastScreenType { get { return Screens.LastScreenType; } }

	public static GUIPopup ActivePopup { get { return Popups.ActivePopup; } }

	public static tk2dCamera GUICamera { get { return Part(ref Instance.guiCamera); } }

	public static float GuiScale { get { return Instance != null && GUICamera != null ? GUICamera.ZoomFactor : 1f; } }

	public static GUIComboCounterScreen GUIComboCounter { get { return Part(ref Instance.comboCounter); } }

	public static List<GUICharacter> GUICharacters { get { return Instance.guiCharacters; } }

	public static bool IsInputEnabled { get { return inputLocks.Count == 0; } }
	#endregion

	#region Mono
	// a new GUI root starts with input on
	protected override void Awake()
	{
		base.Awake();
		inputLocks.Clear();
		inputUnlockTimes.Clear();
		ApplyInput();
	}

	private void Update()
	{
		if (inputUnlockTimes.Count > 0)
		{
			foreach (KeyValuePair<object, float> pair in new List<KeyValuePair<object, float>>(inputUnlockTimes))
			{
				if (pair.Value <= Time.unscaledTime)
				{
					InputEnable(pair.Key);
				}
			}
		}
	}
	#endregion

	#region Screens & popups
	public static void ShowNextScreen(ScreenType type, Action callback = null, bool disableSwitchAnimation = false)
	{
		Screens.ShowNextScreen(type, callback, disableSwitchAnimation);
	}

	public static void ShowPreviousScreen(Action callback = null, bool disableSwitchAnimation = false)
	{
		Screens.ShowPreviousScreen(callback, disableSwitchAnimation);
	}

	public static GUIPopup ShowPopup(PopupType type, Action<GUIControl> onFinished = null, Action<GUIPopup> onCreatePopupCallback = null)
	{
		return Popups.ShowPopup(type, onFinished, onCreatePopupCallback);
	}

	public static void ShowMessagePopup(MessagePopup.MessageType messageType)
	{
		Popups.ShowMessagePopup(messageType);
	}

	public static void ClearPopups()
	{
		Popups.ClearPopups();
	}
	#endregion

	#region Transitions
	public static void CloseAnimation(Action callback, bool immediately = false)
	{
		Play(Instance.transitionControl, true, callback, immediately);
	}

	public static void OpenAnimation(Action callback = null, bool immediately = false)
	{
		Play(Instance.transitionControl, false, callback, immediately);
	}

	public static void RemoveSplash(Action callback)
	{
		GUIControl splash = Instance.splashControl;
		Play(splash != null && splash.IsShown ? splash : null, false, callback, false);
	}

	public static void ShowOverlay(Action callback, bool immediately = false)
	{
		Play(Instance.overlayControl, true, callback, immediately);
	}

	public static void HideOverlay(Action callback, bool immediately = false)
	{
		Play(Instance.overlayControl, false, callback, immediately);
	}

	// the boot's first screen is shown at once; the game's start plays its opening
	public static void StartGame()
	{
		if (ActiveScreen != null)
		{
			ActiveScreen.OpenAnimationStart();
		}
		OpenAnimation(() =>
		{
			if (ActiveScreen != null)
			{
				ActiveScreen.OpenAnimationEnd();
			}
		});
	}

	private static void Play(GUIControl control, bool show, Action callback, bool immediately)
	{
		Action<GUIControl> onFinished = (GUIControl c) =>
		{
			if (callback != null)
			{
				callback();
			}
		};
		if (control == null)
		{
			onFinished(null);
		}
		else if (show)
		{
			control.Show(onFinished, immediately, 0f, true);
		}
		else
		{
			control.Hide(onFinished, immediately, 0f, true);
		}
	}
	#endregion

	#region Background, loading, proposal corner
	public static void ShowBackground(ScreenType type)
	{
		BackgroundScreen.Show(type);
	}

	public static void HideBackground()
	{
		BackgroundScreen.Hide();
	}

	public static void ShowBackgroundCharacters()
	{
		BackgroundScreen.CreateCharacters();
	}

	public static void HideBackgroundCharacters()
	{
		BackgroundScreen.RemoveCharacters();
	}

	public static void ShowLoadingScreen(Action callback = null)
	{
		Loading.Show(callback);
	}

	public static void HideLoadingScreen(Action callback = null)
	{
		Loading.Hide(callback);
	}

	public static void ProposalCornerEnable()
	{
		ProposalScreen.EnableCorner();
	}

	public static void ProposalCornerDisable()
	{
		ProposalScreen.DisableCorner();
	}
	#endregion

	#region Input lock
	public static void InputDisable(object owner)
	{
		inputUnlockTimes.Remove(owner);
		inputLocks.Add(owner);
		ApplyInput();
	}

	public static void InputEnable(object owner)
	{
		inputUnlockTimes.Remove(owner);
		inputLocks.Remove(owner);
		ApplyInput();
	}

	public static void InputEnableAfterDelay(float delay, object owner)
	{
		inputUnlockTimes[owner] = Time.unscaledTime + delay;
	}

	private static void ApplyInput()
	{
		tk2dUIManager.Instance.InputEnabled = IsInputEnabled;
	}
	#endregion

	// a part left unset is looked up under the GUI root
	private static T Part<T>(ref T part) where T : Component
	{
		if (part == null)
		{
			part = Instance.GetComponentInChildren<T>(true);
		}
		return part;
	}
}
