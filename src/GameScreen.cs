/*
 * Runs the in-game HUD by turning gameplay, tutorial, level and multiplayer events into layout
 * changes, tutorial hints, trick pop-ups and level restarts. Static events of other systems are
 * subscribed in Awake, and the screen's own buttons in OnEnable. A stored phase, Idle or Active,
 * decides which of four layouter groups is visible for the current game mode. Show reapplies the
 * stored phase, and StartCampaignGame or StartMultiplayerGame switches to Active on a control
 * press or a race start. Button presses are forwarded through static Move/Rotate events, and
 * completed tricks pass through a queue so trickControl shows one at a time. In multiplayer
 * levels, Show builds a board and pointer per player keyed by connection ID, LateUpdate positions
 * them each frame, and deaths or the replay button lead into Replay, which restarts or finishes
 * the level.
 */
#region Using Directives

using System;
using System.Collections.Generic;
using System.Collections;
using System.Linq;

using UnityEngine;

#endregion // Using Directives

public class GameScreen: GUIScreen
{
	#region Constants

	/// <summary>
	/// Static input events raised by the on-screen control buttons; being static, any subscriber
	/// hears presses from whichever GameScreen raises them, and this screen itself hooks
	/// MoveLeftEvent and MoveRightEvent in OnEnable to dismiss the tap-to-launch hint.
	/// </summary>
	public static Action MoveLeftEvent;
	public static Action MoveRightEvent;
	public static Action MoveReleaseEvent;
	public static Action RotateLeftEvent;
	public static Action RotateRightEvent;
	public static Action RotateReleaseEvent;

	private const float TRICK_REMOVAL_DELAY = 2.0f;
	private const float TRICK_IDLE_TIME = 2.0f;
	/// <summary>
	/// Degrees added to the character's angle on each Update call while a rotate button is held
	/// during the rotate tutorial; it is not scaled by frame time, so the turn rate follows the
	/// frame rate.
	/// </summary>
	private const float ROTATION_TUTORIAL_ANGULAR_SPEED = 1.0f;
	/// <summary>
	/// Half-width of the band around tutorialStartAngle in which TutorialUpdate keeps steering the
	/// character; once the vehicle's rotate body leaves the band the rotate tutorial ends.
	/// </summary>
	private const float ROTATION_TUTORIAL_ANGLE = 10.0f; //градусов
	/// <summary>
	/// Clamp applied to Input.acceleration.x in the gyroscope branch of the rotate tutorial;
	/// dividing by -MAX_ANGLE afterwards maps the clamped tilt onto the range -1..1.
	/// </summary>
	private const float MAX_ANGLE = 0.3f;
	/// <summary>
	/// Default number of seconds that the parameterless RestartLevel waits before replaying.
	/// </summary>
	private const float LEVEL_RESTART_DELAY = 1.5f;
	/// <summary>
	/// Delay StartFatalityOrLevelRestart uses when the character dies in a campaign level.
	/// </summary>
	private const float LEVEL_RESTART_DELAY_WHEN_FALLEN = 2.0f;

	#endregion // Constants

	#region Members
	public enum GameScreenType 
	{
		Company,
		FlatOut
	}

	/// <summary>
	/// Idle shows the tap-to-start layout and pauses the game once the open animation ends; Active
	/// shows the in-play controls and unpauses. SetPhase applies these states.
	/// </summary>
	private enum PhaseGameScreen { Idle, Active, ActiveMultiplayer }

	public enum TutorialAnimationType
	{
		None,
		HightJump,
		LongJump,
		Pinball
	}
	
	[SerializeField] private tk2dUIItem buttonStart;
	[SerializeField] private tk2dUIItem buttonPause;
	[SerializeField] private tk2dUIItem buttonReplay;
	[SerializeField] private tk2dUIItem buttonLeft;
	[SerializeField] private tk2dUIItem buttonRight;
	[SerializeField] private tk2dUIItem buttonShop;
	[SerializeField] private tk2dUIItem buttonMoveLeft;
	[SerializeField] private tk2dUIItem buttonMoveRight;
	[SerializeField] private tk2dUIItem buttonRotateLeft;
	[SerializeField] private tk2dUIItem buttonRotateRight;
	[SerializeField] private GUILayouter buttonsControl;
	[SerializeField] private GUILayouter defaultControl;

	/// <summary>
	/// The four groups SetPhase toggles: in each handled case exactly one group is switched on and
	/// the other three off, with Company mode using layoutersIdle/layoutersAcive and Multiplayer
	/// and Tutorial modes using the multiplayer pair.
	/// </summary>
	[SerializeField] private GUILayouter[] layoutersIdle;
	[SerializeField] private GUILayouter[] layoutersAcive;
	[SerializeField] private GUILayouter[] layoutersMultiplayerIdle;
	[SerializeField] private GUILayouter[] layoutersMultiplayerAcive;

	[SerializeField] private GUIProgressBar levelProgressBar;
	[SerializeField] private GUITrick trickLabel;

	[SerializeField] private GUIControl trickControl;

	/// <summary>
	/// Shows the gyroscope hint animations (move, move back, rotate); TutorialUpdate advances it
	/// with unscaled time, so it keeps moving while the game's time scale is slowed or zero.
	/// </summary>
	[SerializeField] private Spine.Unity.SkeletonAnimation skeletonAnimation;
	[SerializeField, Spine.Unity.SpineAnimation("", "skeletonAnimation")]
	private string animationMove;
	[SerializeField, Spine.Unity.SpineAnimation("", "skeletonAnimation")]
	private string animationMoveBack;
	[SerializeField, Spine.Unity.SpineAnimation("", "skeletonAnimation")]
	private string animationRotate;

	/// <summary>
	/// Skeleton for the one-time per-character hints that ShowCharacterTutorial plays inside
	/// characterTytorialLayout; it is also advanced with unscaled time in TutorialUpdate.
	/// </summary>
	[SerializeField] private Spine.Unity.SkeletonAnimation skeletonAnimationCharacterTutorial;
	[SerializeField, Spine.Unity.SpineAnimation("", "skeletonAnimationCharacterTutorial")]
	private string animationGhost;
	[SerializeField, Spine.Unity.SpineAnimation("", "skeletonAnimationCharacterTutorial")]
	private string animationHeavy;
	[SerializeField, Spine.Unity.SpineAnimation("", "skeletonAnimationCharacterTutorial")]
	private string animationVarg;
	[SerializeField, Spine.Unity.SpineAnimation("", "skeletonAnimationCharacterTutorial")]
	private string animationWalter;
	[SerializeField] private GUILayouter characterTytorialLayout;

	[SerializeField] private GUIControl restartButtonControl;
	[SerializeField] private GUITapToStart tapToStartControl;
	[SerializeField] private GUIControl madnessScoreControl;
	[SerializeField] private GUIDynamicLabel gameModeCell;
	[SerializeField] private GUIButtonGlow moveForward;
	[SerializeField] private GUIButtonGlow moveBackward;
	[SerializeField] private GUIButtonGlow rotateLeft;
	[SerializeField] private GUIButtonGlow rotateRight;
	[SerializeField] private GUIMultiplayerPlayersIconsLabelCell multiplayerPlayersIconsLabelCell;
	[SerializeField] private GUIDynamicLabel levelName;

	[SerializeField] private GUIAnnonser annonser;


	/// <summary>
	/// Set by SetPhase, but the game stop and restart handlers assign Idle directly without
	/// SetPhase's layout work, so the layout only catches up on the next Show.
	/// </summary>
	private PhaseGameScreen phase;
	/// <summary>
	/// Tricks waiting for trickControl to become free; the hide callback in TryShowTrickMenu takes
	/// them out one at a time, and the queue is cleared when the phase goes Idle, the close
	/// animation starts or the character dies.
	/// </summary>
	private Queue<Trick> queuedTricks = new Queue<Trick>();

	/// <summary>
	/// Backing fields for the lazily resolved Spine animations; the properties below fill them on
	/// first use.
	/// </summary>
	private Spine.Animation cachedAnimationMove;
	private Spine.Animation cachedAnimationMoveBack;
	private Spine.Animation cachedAnimationRotateStart;

	private Spine.Animation cachedAnimationGhost;
	private Spine.Animation cachedAnimationHeavy;
	private Spine.Animation cachedAnimationVarg;
	private Spine.Animation cachedAnimationWalter;

	/// <summary>
	/// True while the rotate tutorial steers the character in TutorialUpdate; set by the CheckAngle
	/// tutorial event and cleared by DisableRotateTutorial or a game stop.
	/// </summary>
	private bool checkingAngle;
	/// <summary>
	/// Armed by ShowTapToLaunch; the next move press clears it through HandleTouch and hides the
	/// hint.
	/// </summary>
	private bool jumpTutorialActive;

	/// <summary>
	/// Rotation of the vehicle's rotate body captured when the CheckAngle event fires; e.g. a start
	/// of 30 keeps the tutorial running while the rotation stays within 20..40.
	/// </summary>
	private float tutorialStartAngle;

	/// <summary>
	/// Last rounded level result in non-campaign modes; madnessScoreControl is shown only when the
	/// rounded value changes, so 12.4 followed by 12.6 rounds to 12 then 13 and shows it again.
	/// </summary>
	private int prevMadnessLevelResult;

	/// <summary>
	/// Per-ragdoll flag recording whether that character's hint was already shown; it is created
	/// lazily with five entries set to false, and ragdoll types missing from it never get a hint.
	/// </summary>
	private Dictionary<CharacterRagdollType, bool> characterTutorialShowResults;

	/// <summary>
	/// Board of the local player, identified by matching room.CurrentID; LateUpdate makes every
	/// other board call Fade against it.
	/// </summary>
	private GUIMultiplayerPlayerInfoBoard userBoard;
	private MultiplayerGameManager multiplayerGameManagerInstance;
	/// <summary>
	/// Pointers and boards keyed by ConnectionID; Show destroys their GameObjects and rebuilds both
	/// dictionaries from the current level's players each time.
	/// </summary>
	private Dictionary<int,GUIMultiplayerPlayerPointer> pointersList = new Dictionary<int, GUIMultiplayerPlayerPointer>();
	private Dictionary<int, GUIMultiplayerPlayerInfoBoard> boardsList = new Dictionary<int, GUIMultiplayerPlayerInfoBoard>();

	/// <summary>
	/// Keeps Show from starting the start-game announcement twice; reset at the top of Show.
	/// </summary>
	bool isAnonserStarted;
	#endregion // Members

	#region Animations Properties

	/// <summary>
	/// Resolves the animation by name on first access and caches it; a null lookup result is
	/// retried on the next access because the null check runs again. The other cached properties
	/// follow the same pattern.
	/// </summary>
	private Spine.Animation CachedAnimationMoveBack
	{
		get
		{
			if(cachedAnimationMoveBack == null)
			{
				cachedAnimationMoveBack = skeletonAnimation.Skeleton.Data.FindAnimation(animationMoveBack);
			}

			return cachedAnimationMoveBack;
		}
	}

	private Spine.Animation CachedAnimationMove
	{
		get
		{
			if(cachedAnimationMove == null)
			{
				cachedAnimationMove = skeletonAnimation.Skeleton.Data.FindAnimation(animationMove);
			}
			
			return cachedAnimationMove;
		}
	}

	private Spine.Animation CachedAnimationRotate
	{
		get
		{
			if(cachedAnimationRotateStart == null)
			{
				cachedAnimationRotateStart = skeletonAnimation.Skeleton.Data.FindAnimation(animationRotate);
			}

			return cachedAnimationRotateStart;
		}
	}

	/// <summary>
	/// Same lazy lookup, but against the character-hint skeleton rather than the gyroscope hint
	/// skeleton.
	/// </summary>
	private Spine.Animation CachedAnimationGhost
	{
		get
		{
			if(cachedAnimationGhost == null)
			{
				cachedAnimationGhost = skeletonAnimationCharacterTutorial.Skeleton.Data.FindAnimation(animationGhost);
			}

			return cachedAnimationGhost;
		}
	}

	private Spine.Animation CachedAnimationHeavy
	{
		get
		{
			if(cachedAnimationHeavy == null)
			{
				cachedAnimationHeavy = skeletonAnimationCharacterTutorial.Skeleton.Data.FindAnimation(animationHeavy);
			}
			
			return cachedAnimationHeavy;
		}
	}

	private Spine.Animation CachedAnimationVarg
	{
		get
		{
			if(cachedAnimationVarg == null)
			{
				cachedAnimationVarg = skeletonAnimationCharacterTutorial.Skeleton.Data.FindAnimation(animationVarg);
			}
			
			return cachedAnimationVarg;
		}
	}

	private Spine.Animation CachedAnimationWalter
	{
		get
		{
			if(cachedAnimationWalter == null)
			{
				cachedAnimationWalter = skeletonAnimationCharacterTutorial.Skeleton.Data.FindAnimation(animationWalter);
			}
			
			return cachedAnimationWalter;
		}
	}


	#endregion


	#region Screen methods

	/// <summary>
	/// These subscriptions last for the object's lifetime and are undone in OnDestroy, so the
	/// handlers run even while the screen is disabled; the MultiplayerGameManager singleton has to
	/// exist at this point for the room subscription.
	/// </summary>
	private void Awake()
	{

		GUIAnnonser.OnStartGame += GUIAnnonser_OnStartGame;

		GameControlTypePopup.OnControlChange += GameControlTypePopup_OnControlChange;
		GameManager.OnGameStop += GameManager_OnGameStop;
		GameManager.OnGameRestart += GameManager_OnGameRestart;
		TutorialTrigger.OnCharacterEntered += TutorialTrigger_OnCharacterEntered;
		TrickManager.OnTrickIntervalStarted += TrickManager_OnTrickIntervalStarted;
		TrickManager.OnTrickCompleted += TrickManager_OnTrickCompleted;
		
		TutorialManager.OnMoveForwardTutorial += TutorialManager_OnMoveForwardTutorial;
		TutorialManager.OnMoveBackwardTutorial += TutorialManager_OnMoveBackwardTutorial;
		TutorialManager.OnRotateLeftTutorial += TutorialManager_OnRotateLeftTutorial;
		TutorialManager.OnRotateRightTutorial += TutorialManager_OnRotateRightTutorial;
		TutorialManager.OnDisableTutorial += TutorialManager_OnDisableTutorial;
		TutorialLevel.OnRotateTutorialCompleted += TutorialLevel_OnRotateTutorialCompleted;
		TutorialLevel.OnControlButtonPressed += TutorialLevel_OnControlButtonPressed;
		TutorialManager.OnGyroscopeChoosedInTutorial += TutorialManager_OnGyroscopeChoosedInTutorial;

		LevelManager.OnLevelResultChange += LevelManager_OnLevelResultChange;
		LevelManager.OnLevelFinishTimerEnable += LevelManager_OnLevelFinishTimerEnable;
		LevelManager.OnLevelFinishTimerChange += LevelManager_OnLevelFinishTimerChange;

		CompanyLevel.OnCharacterDead += CompanyLevel_OnCharacterDead;
		CompanyLevel.OnEnterFinishPlatform += CompanyLevel_OnEnterFinishPlatform;

		MultiplayerPitGirls.OnStartRace += MultiplayerPitGirls_OnStartRace;

		multiplayerGameManagerInstance = SingletonMonoBehaviour<MultiplayerGameManager>.Instance;
		// OnDestroy removes this room subscription only when this cached reference is non-null.
		multiplayerGameManagerInstance.Room.OnAllUsersLevelCreated += Room_OnStartRace;
	}

	
	/// <summary>
	/// Every subscription made in Awake has a matching removal here; a handler added there without
	/// a removal here would leave the static event holding a destroyed screen.
	/// </summary>
	private void OnDestroy()
	{
		GUIAnnonser.OnStartGame -= GUIAnnonser_OnStartGame;

		GameControlTypePopup.OnControlChange -= GameControlTypePopup_OnControlChange;
		GameManager.OnGameStop -= GameManager_OnGameStop;
		GameManager.OnGameRestart -= GameManager_OnGameRestart;
		TutorialTrigger.OnCharacterEntered -= TutorialTrigger_OnCharacterEntered;
		TrickManager.OnTrickCompleted -= TrickManager_OnTrickCompleted;
		TrickManager.OnTrickIntervalStarted -= TrickManager_OnTrickIntervalStarted;
		TutorialManager.OnMoveForwardTutorial -= TutorialManager_OnMoveForwardTutorial;
		TutorialManager.OnMoveBackwardTutorial -= TutorialManager_OnMoveBackwardTutorial;
		TutorialManager.OnRotateLeftTutorial -= TutorialManager_OnRotateLeftTutorial;
		TutorialManager.OnRotateRightTutorial -= TutorialManager_OnRotateRightTutorial;
		TutorialManager.OnDisableTutorial -= TutorialManager_OnDisableTutorial;
		TutorialLevel.OnRotateTutorialCompleted -= TutorialLevel_OnRotateTutorialCompleted;
		TutorialLevel.OnControlButtonPressed -= TutorialLevel_OnControlButtonPressed;
		TutorialManager.OnGyroscopeChoosedInTutorial -= TutorialManager_OnGyroscopeChoosedInTutorial;

		LevelManager.OnLevelResultChange -= LevelManager_OnLevelResultChange;
		LevelManager.OnLevelFinishTimerEnable -= LevelManager_OnLevelFinishTimerEnable;
		LevelManager.OnLevelFinishTimerChange -= LevelManager_OnLevelFinishTimerChange;
		CompanyLevel.OnCharacterDead -= CompanyLevel_OnCharacterDead;
		CompanyLevel.OnEnterFinishPlatform -= CompanyLevel_OnEnterFinishPlatform;

		MultiplayerPitGirls.OnStartRace -= MultiplayerPitGirls_OnStartRace;

		if(multiplayerGameManagerInstance != null)
		{
			SingletonMonoBehaviour <MultiplayerGameManager>.Instance.Room.OnAllUsersLevelCreated -= Room_OnStartRace;
		}
	}

	
	/// <summary>
	/// Button, popup and checkpoint subscriptions exist only while the screen is enabled and are
	/// paired with OnDisable; buttonLeft and buttonMoveLeft share handlers, as do the right
	/// buttons, so both control layouts raise the same events.
	/// </summary>
	private void OnEnable()
	{
		buttonStart.OnClick += ButtonStart_OnClick;
		buttonPause.OnClick += ButtonPause_OnClick;
		buttonReplay.OnClick += ButtonReplay_OnClick;
		
		buttonLeft.OnDown += ButtonLeft_OnDown;
		buttonLeft.OnUp += ButtonLeft_OnUp;
		buttonRight.OnDown += ButtonRight_OnDown;
		buttonRight.OnUp += ButtonRight_OnUp;

		buttonMoveLeft.OnDown += ButtonLeft_OnDown;
		buttonMoveLeft.OnUp += ButtonLeft_OnUp;
		buttonMoveRight.OnDown += ButtonRight_OnDown;
		buttonMoveRight.OnUp += ButtonRight_OnUp;

		buttonRotateLeft.OnDown += ButtonLeftRotate_OnDown;
		buttonRotateLeft.OnUp += ButtonLeftRotate_OnUp;
		buttonRotateRight.OnDown += ButtonRightRotate_OnDown;
		buttonRotateRight.OnUp += ButtonRightRotate_OnUp;

		buttonShop.OnClick += ButtonShop_OnClick;

		GUIPopup.OnHide += GUIPopup_OnHide;

		// The screen listens to its own static move events, so whatever raises MoveLeftEvent or
		// MoveRightEvent also dismisses the tap-to-launch hint.
		MoveLeftEvent += HandleTouch;
		MoveRightEvent += HandleTouch;

		CheckPoint.OnCheckPoint += CheckPoint_OnCheckPoint;
	}
	
	private void OnDisable()
	{
		buttonStart.OnClick -= ButtonStart_OnClick;
		buttonPause.OnClick -= ButtonPause_OnClick;
		buttonReplay.OnClick -= ButtonReplay_OnClick;
		
		buttonLeft.OnDown -= ButtonLeft_OnDown;
		buttonLeft.OnUp -= ButtonLeft_OnUp;
		buttonRight.OnDown -= ButtonRight_OnDown;
		buttonRight.OnUp -= ButtonRight_OnUp;
		
		buttonMoveLeft.OnDown -= ButtonLeft_OnDown;
		buttonMoveLeft.OnUp -= ButtonLeft_OnUp;
		buttonMoveRight.OnDown -= ButtonRight_OnDown;
		buttonMoveRight.OnUp -= ButtonRight_OnUp;
		
		buttonRotateLeft.OnDown -= ButtonLeftRotate_OnDown;
		buttonRotateLeft.OnUp -= ButtonLeftRotate_OnUp;
		buttonRotateRight.OnDown -= ButtonRightRotate_OnDown;
		buttonRotateRight.OnUp -= ButtonRightRotate_OnUp;
		
		buttonShop.OnClick -= ButtonShop_OnClick;
		
		GUIPopup.OnHide -= GUIPopup_OnHide;

		MoveLeftEvent -= HandleTouch;
		MoveRightEvent -= HandleTouch;

		CheckPoint.OnCheckPoint -= CheckPoint_OnCheckPoint;
	}
	
	/// <summary>
	/// Per-frame work is limited to the tutorial: advancing hint animations and steering during the
	/// rotate tutorial.
	/// </summary>
	void Update()
	{
		TutorialUpdate();
	}

	/// <summary>
	/// In multiplayer levels, repositions each player's info board and off-screen pointer after
	/// gameplay has moved the characters this frame; other level types skip the work.
	/// </summary>
	private void LateUpdate()
	{
		MultiplayerLevel level = SingletonMonoBehaviour<LevelManager>.Instance.CurrentLevel as MultiplayerLevel;
		if(level != null)
		{
			MultiplayerRoom room = SingletonMonoBehaviour<MultiplayerGameManager>.Instance.Room;
			CameraController gameCamera = SingletonMonoBehaviour<GameManager>.Instance.GameCamera;
			tk2dCamera guiCamera = GUIManager.GUICamera;
			var players = level.Players;
			for(int i = 0, count = players.Count; i < count; ++i )
			{
				var player = players[i];
				if(player != null)
				{	
					var playerWorldPosition = player.CharacterTransform.position;
					// z is forced to 0 before converting, and InverseTransformPoint gives the
					// position relative to the game camera in world units.
					var playerScreenPosition = gameCamera.CachedTransform.InverseTransformPoint(new Vector3(playerWorldPosition.x, playerWorldPosition.y, 0.0f));

					// On retina displays the camera-relative position and the vertical lift below
					// are both doubled.
					playerScreenPosition *= tk2dSystem.IsRetina ? 2.0f : 1.0f;

					var delay = LEVEL_RESTART_DELAY * (tk2dSystem.IsRetina ? 2.0f : 1.0f);
					// Lifts the point by delay world units (1.5, or 3 on retina) so the board sits
					// above the character, then converts to pixels; e.g. with 100 pixels per meter
					// at zoom 1, a camera-relative (2, 1) becomes (200, 250).
					playerScreenPosition = new Vector3(playerScreenPosition.x, playerScreenPosition.y + delay, 0.0f) * (gameCamera.CachedCamera.CameraSettings.orthographicPixelsPerMeter * gameCamera.CachedCamera.ZoomFactor);
		
					// Moves the origin by half of the GUI camera's screen extents, then applies
					// the global GUI scale.
					playerScreenPosition+= guiCamera.ScreenExtents.size.ToVector3() * 0.5f;
					playerScreenPosition *= GUIManager.GuiScale;

					GUIMultiplayerPlayerInfoBoard board = null;
					if(boardsList.TryGetValue(player.ConnectionID, out board))
					{
						board.CachedTransform.localPosition = playerScreenPosition;

						// Every board except the local player's fades relative to userBoard; until
						// Show finds the local player, userBoard is null and no fading happens.
						if(userBoard != null && board != userBoard)
						{

							board.Fade(userBoard);
						}
					}

					GUIMultiplayerPlayerPointer pointer = null;
					if(pointersList.TryGetValue(player.ConnectionID, out pointer))
					{

						// The pointer is active only while the computed point is outside the GUI
						// camera's screen extents, and it then follows the board's world position;
						// players on screen have it hidden.
						if(!GUIManager.GUICamera.ScreenExtents.Contains(playerScreenPosition))
						{
							pointer.gameObject.SetActive(true);
							pointer.UpdatePointerPosition(board.CachedTransform.position);
						}
						else
						{
							pointer.gameObject.SetActive(false);
						}


					}
				}
			}
		}
	}

	/// <summary>
	/// Lets other code request a restart without a screen reference; nothing happens unless the
	/// active screen is a GameScreen.
	/// </summary>
	public static void RestartLevel()
	{
		RestartLevel(LEVEL_RESTART_DELAY); 
	}

	public static void RestartLevel(float delay)
	{
		GameScreen screen = GUIManager.ActiveScreen as GameScreen;

		if(screen != null)
		{
			screen.RestartLevelAfterDelay(delay);
		}
	}
	
	/// <summary>
	/// Delays of 0.01 s or less replay at once; longer ones wait in a coroutine using
	/// WaitForSeconds, which counts scaled time, so a zero time scale holds the restart back.
	/// </summary>
	public void RestartLevelAfterDelay(float delay)
	{
		if(delay > 0.01f)
		{
			StartCoroutine(RestartLevelCoroutine(delay));
		}
		else
		{
			Replay();
		}
	}
	
	/// <summary>
	/// Undoes the multi-touch switch made in Show and stops any tutorial button glow before the
	/// base hide runs.
	/// </summary>
	public override void Hide(Action<GUIControl> onFinished = null, bool immediately = false, float delay = 0.0f, bool callInvokes = true)
	{
		tk2dUIManager.Instance.UseMultiTouch = false;
		StopButtonsGlow();
		base.Hide(onFinished, immediately, delay, callInvokes);
	}

	/// <summary>
	/// Resets per-show state, applies the control type, progress bar and stored phase, then
	/// rebuilds the multiplayer boards and pointers for the current level.
	/// </summary>
	public override void Show(Action<GUIControl> onFinished = null, bool immediately = false, float delay = 0.0f, bool callInvokes = true)
	{
		isAnonserStarted = false;
		base.Show(onFinished, immediately, delay, callInvokes);

		if(SingletonMonoBehaviour<ProposalManager>.Instance.IsControlTutorialPopupAvailable)
		{
			GUIManager.ShowPopup(PopupType.ControlTutorial);
		}
		SingletonMonoBehaviour<ProposalManager>.Instance.ShowTutorialPopup();

		tk2dUIManager.Instance.UseMultiTouch = true;
		// One control layout is shown for Buttons and the other for Gyroscope; any other control
		// type hides both.
		buttonsControl.gameObject.SetActive(SingletonMonoBehaviour<GameManager>.Instance.TypeControl == ControlType.Buttons);
		defaultControl.gameObject.SetActive(SingletonMonoBehaviour<GameManager>.Instance.TypeControl == ControlType.Gyroscope);

		if(annonser != null)
		{
			annonser.Hide();
		}

		SingletonMonoBehaviour<AudioManager>.Instance.PlayGameplayTheme();
		
		// The pause button stays hidden until the first tutorial phase has been passed.
		if(!SingletonMonoBehaviour<StatisticsManager>.Instance.TutorialPassPhase1)
		{
			buttonPause.gameObject.SetActive(false);
		}
		else
		{
			buttonPause.gameObject.SetActive(true);
		}
		
		// The restart button is hidden immediately only when a level with a living character
		// exists; if the character is already dead, its current state is left alone.
		if(SingletonMonoBehaviour<LevelManager>.Instance.CurrentLevel != null && SingletonMonoBehaviour<LevelManager>.Instance.CurrentLevel.LevelCharacter != null
			&& !SingletonMonoBehaviour<LevelManager>.Instance.CurrentLevel.LevelCharacter.MainRagdoll.IsDead)
		{
			restartButtonControl.HideImmediately();
		}

		levelProgressBar.IsInverce = false;
		levelProgressBar.IsMadnessMode = false;

		SetLevelResult(SingletonMonoBehaviour<LevelManager>.Instance.CurrentLevelResult);
		
		trickControl.HideImmediately();

		// Reapplies the stored phase rather than choosing a new one, rebuilding the layouters and
		// Idle hints for whichever mode is now loaded.
		SetPhase( phase);

		// The previous boards and pointers are destroyed before the dictionaries are cleared, so
		// the Add calls below start from empty and cannot hit keys left over from an earlier
		// level.
		foreach(var board in boardsList.Values)
		{
			if(board != null)
			{
				Destroy(board.gameObject);
			}
			
		}
		boardsList.Clear();
		
		foreach(var pointer in pointersList.Values)
		{
			if(pointer != null)
			{
				Destroy(pointer.gameObject);
			}
			
		}
		pointersList.Clear();
		
		MultiplayerLevel level = SingletonMonoBehaviour<LevelManager>.Instance.CurrentLevel as MultiplayerLevel;
		if(level != null)
		{
			// Here the start announcement appears only for Record races whose level is not yet
			// active; WiFi races show it from StartLEvelAfterDelay instead.
			if(!level.IsActiveLevel && SingletonMonoBehaviour<MultiplayerGameManager>.Instance.CurrentMultiplayerType == MultiplayerType.Record && !isAnonserStarted)
			{
				isAnonserStarted = true;
				annonser.ShowStartGameAnonser();
			}

			MultiplayerRoom room = SingletonMonoBehaviour<MultiplayerGameManager>.Instance.Room;
			CameraController gameCamera = SingletonMonoBehaviour<GameManager>.Instance.GameCamera;
			tk2dCamera guiCamera = GUIManager.GUICamera;

			var players = level.Players;
			for(int i = 0, count = players.Count; i < count; ++i )
			{
				var player = players[i];
				if(player != null)
				{


					// Both prefabs come from MultiplayerGameManager; without a board prefab no
					// board or pointer is made for a player, because the pointer is created inside
					// the board branch.
					GUIMultiplayerPlayerInfoBoard chosenBoard = SingletonMonoBehaviour<MultiplayerGameManager>.Instance.PlayerBoardPrefab;
					GUIMultiplayerPlayerPointer chosenPointer = SingletonMonoBehaviour<MultiplayerGameManager>.Instance.PointerPreafb;


					if(chosenBoard != null)
					{
						var playerBoard = Instantiate(chosenBoard);

						var userInformation = room.GetUserInformation(player.ConnectionID);
						var isMainPlayer = room.CurrentID == player.ConnectionID;
						playerBoard.CachedTransform.SetParent(CachedTransform);
						playerBoard.SetUser(userInformation.userName, userInformation.country, isMainPlayer);

						if(isMainPlayer)
						{
							userBoard = playerBoard;
						}

						var playerWorldPosition = player.CharacterTransform.position;
						var boardDelay = LEVEL_RESTART_DELAY * (tk2dSystem.IsRetina ? 2.0f : 1.0f);

						// Sets a starting position only; LateUpdate recomputes every board's
						// position each frame.
						var playerScreenPosition = gameCamera.CachedTransform.InverseTransformPoint(new Vector3(playerWorldPosition.x + gameCamera.CameraRect.size.x * 0.5f , playerWorldPosition.y + boardDelay + gameCamera.CameraRect.size.y * 0.5f, 0.0f));
						
						playerBoard.CachedTransform.localPosition = new Vector3(playerScreenPosition.x, playerScreenPosition.y, 0.0f) * (gameCamera.CachedCamera.CameraSettings.orthographicPixelsPerMeter * gameCamera.CachedCamera.ZoomFactor);
						boardsList.Add(player.ConnectionID, playerBoard);

						if(chosenPointer != null)
						{
							// Connection ID 0 gets a board but no off-screen pointer.
							if(player.ConnectionID != 0)
							{
								GUIMultiplayerPlayerPointer playerPointer = Instantiate(chosenPointer);
								playerPointer.CachedTransform.SetParent(CachedTransform);
								playerPointer.SetUser(userInformation.country);
								pointersList.Add(player.ConnectionID, playerPointer);
							}
						}
					}
				}
			}
		}
		
	}
	
	/// <summary>
	/// Once the open animation finishes, Idle pauses the game and Active unpauses it; any other
	/// phase leaves the pause state as it is.
	/// </summary>
	public override void OpenAnimationEnd()
	{
		base.OpenAnimationEnd();
		
		switch(phase)
		{
		case PhaseGameScreen.Idle:
			SingletonMonoBehaviour<GameManager>.Instance.PauseGame(true);
			break;
		case PhaseGameScreen.Active:
			SingletonMonoBehaviour<GameManager>.Instance.PauseGame(false);
			break;
		}
	}
	
	/// <summary>
	/// Closing the screen also closes a Preview popup, hides the banner and drops queued tricks so
	/// none of them appears on a later show.
	/// </summary>
	public override void CloseAnimationStart()
	{
		base.CloseAnimationStart();
		
		if(GUIManager.ActivePopup != null && GUIManager.ActivePopup.TypePopup == PopupType.Preview)
		{
			GUIManager.ClearPopups();
		}
		
		SingletonMonoBehaviour<ProposalManager>.Instance.HideBanner();
		
		queuedTricks.Clear();
	}
	
	/// <summary>
	/// With showFadeAndSlow set, fades the camera and calls ChangeTimeScale(0, 1); the flag set at
	/// the end makes the next move press run HideTapToLaunch through HandleTouch.
	/// </summary>
	public void ShowTapToLaunch(bool showFadeAndSlow)
	{

		tapToStartControl.Show("ui.game.taptolaunch", false);

		if(showFadeAndSlow)
		{
			SingletonMonoBehaviour<GameManager>.Instance.GameCamera.ShowFade();
			SingletonMonoBehaviour<GameManager>.Instance.ChangeTimeScale(0.0f, 1.0f);
		}

		jumpTutorialActive = true;
	}

	/// <summary>
	/// Resets the time scale and fade whether or not ShowTapToLaunch changed them.
	/// </summary>
	public void HideTapToLaunch()
	{
		tapToStartControl.Hide();
		SingletonMonoBehaviour<GameManager>.Instance.ResetTimeScale();
		SingletonMonoBehaviour<GameManager>.Instance.GameCamera.HideFade();
	}

	#endregion // Screen methods

	#region Private methods

	private void CheckPoint_OnCheckPoint (CheckPoint checkPoint)
	{
		if(annonser != null)
		{
			annonser.ShowAnonser(AnonserType.CheckPoint);
		}
	}
	/// <summary>
	/// Keeps the two control layouts in step with a choice made in the control popup, using the
	/// same rule as Show.
	/// </summary>
	private void GameControlTypePopup_OnControlChange(ControlType controlType)
	{
		buttonsControl.gameObject.SetActive(controlType == ControlType.Buttons);
		defaultControl.gameObject.SetActive(controlType == ControlType.Gyroscope);
	}

	/// <summary>
	/// The four tutorial hint handlers choose by control type: the Spine hint animation for the
	/// gyroscope, otherwise a glowing button; rotate left and rotate right share the same Spine
	/// animation.
	/// </summary>
	void TutorialManager_OnMoveForwardTutorial ()
	{
		if(SingletonMonoBehaviour<GameManager>.Instance.TypeControl == ControlType.Gyroscope)
		{
			skeletonAnimation.gameObject.SetActive(true);
			skeletonAnimation.State.SetAnimation(0, CachedAnimationMove, true);
		}
		else
		{
			moveForward.Play(true);
		}
	}

	private void TutorialManager_OnMoveBackwardTutorial ()
	{
		if(SingletonMonoBehaviour<GameManager>.Instance.TypeControl == ControlType.Gyroscope)
		{
			skeletonAnimation.gameObject.SetActive(true);
			skeletonAnimation.State.SetAnimation(0, CachedAnimationMoveBack, true);
		}
		else
		{
			moveBackward.Play(true);
		}
	}

	private void TutorialManager_OnRotateLeftTutorial ()
	{
		if(SingletonMonoBehaviour<GameManager>.Instance.TypeControl == ControlType.Gyroscope)
		{
			skeletonAnimation.gameObject.SetActive(true);
			skeletonAnimation.State.SetAnimation(0, CachedAnimationRotate, true);
		}
		else
		{
			rotateLeft.Play(true);
		}
	}

	private void TutorialManager_OnRotateRightTutorial ()
	{
		if(SingletonMonoBehaviour<GameManager>.Instance.TypeControl == ControlType.Gyroscope)
		{
			skeletonAnimation.gameObject.SetActive(true);
			skeletonAnimation.State.SetAnimation(0, CachedAnimationRotate, true);
		}
		else
		{
			rotateRight.Play(true);
		}
	}

	/// <summary>
	/// Turns off the Spine hint and stops all four button glows together.
	/// </summary>
	private void TutorialManager_OnDisableTutorial ()
	{
		skeletonAnimation.gameObject.SetActive(false);
		StopButtonsGlow();
	}
	
	void TutorialLevel_OnRotateTutorialCompleted ()
	{
		DisableRotateTutorial();
	}

	void TutorialLevel_OnControlButtonPressed ()
	{

	}

	void TutorialManager_OnGyroscopeChoosedInTutorial ()
	{
		tapToStartControl.Show("ui.game.taptostart", true);
	}

	#region Lifecycle

	/// <summary>
	/// A game stop returns the phase to Idle, ends rotate steering and undoes any time-scale change
	/// and camera fade.
	/// </summary>
	void GameManager_OnGameStop()
	{
		phase = PhaseGameScreen.Idle;
		checkingAngle = false;

		SingletonMonoBehaviour<GameManager>.Instance.ResetTimeScale();
		SingletonMonoBehaviour<GameManager>.Instance.GameCamera.HideFade();
	}

	void GameManager_OnGameRestart()
	{
		phase = PhaseGameScreen.Idle;
	}

	/// <summary>
	/// Runs only while IsStarted is false and only in Multiplayer mode, so repeated race-start
	/// events after the first do nothing. It marks the game started, unpauses it, starts the level,
	/// refreshes the progress bar and switches to Active.
	/// </summary>
	private void StartMultiplayerGame()
	{
		if(!SingletonMonoBehaviour<GameManager>.Instance.IsStarted)
		{
			if(SingletonMonoBehaviour<LevelManager>.Instance.CurrentGameMode == GameMode.Multiplayer)
			{
				SingletonMonoBehaviour<GameManager>.Instance.IsStarted = true;
				SingletonMonoBehaviour<GameManager>.Instance.PauseGame(false);
				
				SingletonMonoBehaviour<LevelManager>.Instance.StartLevel();
				SetLevelResult(SingletonMonoBehaviour<LevelManager>.Instance.CurrentLevelResult);
				
				SetPhase(PhaseGameScreen.Active);
			}
		}
	}

	/// <summary>
	/// Every control button press calls this first; only a press made while IsStarted is false in
	/// Company or Tutorial mode starts the level, and later presses just pass through to the input
	/// events.
	/// </summary>
	private void StartCampaignGame()
	{
		if(!SingletonMonoBehaviour<GameManager>.Instance.IsStarted)
		{
			if(SingletonMonoBehaviour<LevelManager>.Instance.CurrentGameMode == GameMode.Company || SingletonMonoBehaviour<LevelManager>.Instance.CurrentGameMode == GameMode.Tutorial)
			{
				SingletonMonoBehaviour<GameManager>.Instance.IsStarted = true;
				SingletonMonoBehaviour<GameManager>.Instance.PauseGame(false);

				SingletonMonoBehaviour<LevelManager>.Instance.StartLevel();
				SetLevelResult(SingletonMonoBehaviour<LevelManager>.Instance.CurrentLevelResult);

				SetPhase(PhaseGameScreen.Active);
			}
		}
	}

	private void OnVideoFinished(bool result)
	{
		if(GUIManager.ActiveScreen.Type == ScreenType.Game)
		{
		}
	}

	#endregion // Lifecycle

	#region Character tutorial

	/// <summary>
	/// Plays a looping hint for a character type the first time that type reaches this point during
	/// the screen's lifetime; clearing the tracks first stops any hint left from before.
	/// </summary>
	private void ShowCharacterTutorial(CharacterRagdollType ragdollType)
	{
		if(characterTutorialShowResults == null)
		{
			characterTutorialShowResults = new Dictionary<CharacterRagdollType, bool>();
			//Vehicles
			characterTutorialShowResults.Add(CharacterRagdollType.LawnMower, false);
			characterTutorialShowResults.Add(CharacterRagdollType.Shopper, false);
			characterTutorialShowResults.Add(CharacterRagdollType.Ahab, false);
			//Platforms
			characterTutorialShowResults.Add(CharacterRagdollType.Varg, false);
			characterTutorialShowResults.Add(CharacterRagdollType.WalterBlack, false);
		}

		skeletonAnimationCharacterTutorial.State.ClearTracks();

		bool tutorialShowResult = false;
		// TryGetValue fails for ragdoll types outside the five listed, so those always take the
		// else branch and keep the layout hidden.
		if(characterTutorialShowResults.TryGetValue(ragdollType, out tutorialShowResult) && !tutorialShowResult)
		{
			//показ туториала только оди раз
			characterTutorialShowResults.Remove(ragdollType);
			characterTutorialShowResults.Add(ragdollType, true);
			//показываем туториал
			switch(ragdollType)
			{
				//Vehicles
				case CharacterRagdollType.LawnMower:
					// LawnMower falls through to this case, so both vehicles show the heavy
					// animation.
					case CharacterRagdollType.Shopper:
						characterTytorialLayout.gameObject.SetActive(true);
						skeletonAnimationCharacterTutorial.State.SetAnimation(0, CachedAnimationHeavy, true);
				break;
				case CharacterRagdollType.Ahab:
						characterTytorialLayout.gameObject.SetActive(true);
						skeletonAnimationCharacterTutorial.State.SetAnimation(0, CachedAnimationGhost, true);
				break;
				//Platforms
				case CharacterRagdollType.Varg:
						characterTytorialLayout.gameObject.SetActive(true);
						skeletonAnimationCharacterTutorial.State.SetAnimation(0, CachedAnimationVarg, true);
				break;
				case CharacterRagdollType.WalterBlack:
				characterTytorialLayout.gameObject.SetActive(true);
				skeletonAnimationCharacterTutorial.State.SetAnimation(0, CachedAnimationWalter, true);
				break;
				default: characterTytorialLayout.gameObject.SetActive(false); break;
			}
		}
		else
		{
			//туториал уже показан ранее
			characterTytorialLayout.gameObject.SetActive(false);
			
		}
	}

	/// <summary>
	/// Called when the phase becomes Active; stops the hint skeleton and hides its layout.
	/// </summary>
	private void HideCharacterTutorial()
	{
		skeletonAnimationCharacterTutorial.State.ClearTracks();
		characterTytorialLayout.gameObject.SetActive(false);
	}

	#endregion

	#region Tricks

	/// <summary>
	/// Starts the animated hide only when the trick control is visible.
	/// </summary>
	private void HideAllTrickMenu()
	{
		if(!trickControl.IsHidden)
		{
			trickControl.Hide();
		}
	}

	/// <summary>
	/// Returns true only when trickLabel accepted the trick and it was shown for a living
	/// character; false tells callers to queue it. Outside MultiplayerType.None, only HeadOff and
	/// Hothead tricks are considered. A refusal after that check also hides the trick control.
	/// </summary>
	private bool TryShowTrickMenu(Trick trick)
	{
		if(SingletonMonoBehaviour<LevelManager>.Instance.CurrentLevel != null)
		{
				if(SingletonMonoBehaviour<MultiplayerGameManager>.Instance.CurrentMultiplayerType == MultiplayerType.None || trick.identifier == TrickIdentifier.HeadOff || trick.identifier == TrickIdentifier.Hothead)
				{
					Character playerCharacter = SingletonMonoBehaviour<LevelManager>.Instance.CurrentLevel.LevelCharacter;
		
					if(trickControl != null && trick != null)
					{
						// A trick is accepted when the control is hidden or it has the same
						// identifier as the trick on screen; a different trick while the control
						// is visible is refused and left for the caller to queue.
						if(trickControl.IsHidden || trick.identifier == trickLabel.CurTrickIdentifier)
						{
							if(trickLabel.TrySetTrick(trick))
							{
								if(playerCharacter != null && !playerCharacter.MainRagdoll.IsDead)
								{
									// A hidden control opens with its animation before the label
									// animates and a delayed hide is scheduled; a visible control
									// showing the same trick is shown immediately, its running
									// coroutines are stopped and a fresh hide is scheduled.
									if(trickControl.IsHidden)
									{
										trickControl.Show( (obj) => 
										{
											trickLabel.ShowAnimation();
											trickControl.Hide((obj2) => 
											{
												if(SingletonMonoBehaviour<LevelManager>.Instance.CurrentGameMode != GameMode.Multiplayer)
													{
														// Each hide callback tries the next queued trick,
														// except in Multiplayer mode; a dequeued trick that
														// is refused again is not put back here.
														if( queuedTricks.Count > 0)
														{
															TryShowTrickMenu(queuedTricks.Dequeue());
														}
													}
											}, false, trickLabel.IsProgressTrick ? trickLabel.TrickDuration + ROTATION_TUTORIAL_ANGLE : 1.0f);
										});
									}
									else
									{
										trickControl.ShowImmediately();
										trickControl.StopAllCoroutines();
										trickLabel.ShowAnimation();
										trickControl.Hide((obj2) => 
										{
											if(SingletonMonoBehaviour<LevelManager>.Instance.CurrentGameMode != GameMode.Multiplayer)
											{
												if( queuedTricks.Count > 0)
												{
													TryShowTrickMenu(queuedTricks.Dequeue());
												}
											}
										}, false, trickLabel.IsProgressTrick ? trickLabel.TrickDuration  : 1.0f);
									}

		
									return true;
								}
							}
						}
					}

					trickControl.Hide();
				}
		}

		return false;
	}

	#endregion // Tricks

	#region Phase

	/// <summary>
	/// Stores the new phase and applies its layout, fade, hints and banner for the current game
	/// mode; modes other than Company, Multiplayer and Tutorial leave the layouters untouched.
	/// </summary>
	private void SetPhase(PhaseGameScreen newPhase)
	{
		phase = newPhase;
		
		switch(phase)
		{
		case PhaseGameScreen.Idle:
			{	
				switch(SingletonMonoBehaviour<LevelManager>.Instance.CurrentGameMode)
				{
				case GameMode.Company:
					foreach(var layouter in layoutersAcive)
					{
						layouter.gameObject.SetActive( false);
					}
					
					foreach(var layouter in layoutersMultiplayerAcive)
					{
						layouter.gameObject.SetActive(false);
					}

					foreach(var layouter in layoutersMultiplayerIdle)
					{
						layouter.gameObject.SetActive(false);
					}

					foreach(var layouter in layoutersIdle)
					{
						layouter.gameObject.SetActive(true);
					}

					// In Company mode the Idle layout also labels the level number, e.g. "LEVEL
					// 3".
					levelName.SetText("LEVEL " + SingletonMonoBehaviour<LevelManager>.Instance.CurrentLevelNumber);

					break;
				case GameMode.Multiplayer:
				case GameMode.Tutorial:
					foreach(var layouter in layoutersAcive)
					{
						layouter.gameObject.SetActive(false);
					}
					
					foreach(var layouter in layoutersMultiplayerAcive)
					{
						layouter.gameObject.SetActive(false);
					}
					foreach(var layouter in layoutersIdle)
					{
						layouter.gameObject.SetActive(false);
					}

					foreach(var layouter in layoutersMultiplayerIdle)
					{
						layouter.gameObject.SetActive(true);
					}

					break;
				}

				if(SingletonMonoBehaviour<LevelManager>.Instance.CurrentGameMode == GameMode.Tutorial)
				{
					SingletonMonoBehaviour<GameManager>.Instance.GameCamera.ShowFade();
				}
				else
				{
					SingletonMonoBehaviour<GameManager>.Instance.GameCamera.HideFade();
				}
				
				// Idle resets per-run HUD state: the progress bar, queued tricks, the Spine hint
				// and the trick pop-up.
				levelProgressBar.Reset();
				queuedTricks.Clear();

				skeletonAnimation.gameObject.SetActive(false);
				trickControl.HideImmediately();
				
				if(SingletonMonoBehaviour<ProposalManager>.Instance.IsRecommendedAvalaible)
				{
					// Array.Find returns the first recommended item whose CanChoose is false, or
					// null when every item can be chosen, in which case GetRecommendedCharacter is
					// not called.
					StoreItemCharacter recommended = Array.Find(SingletonMonoBehaviour<ProposalManager>.Instance.CurrentRecommended, obj => !obj.CanChoose);
					if(recommended != null) SingletonMonoBehaviour<ProposalManager>.Instance.GetRecommendedCharacter(recommended.CharacterID);
				}

				tapToStartControl.Show("ui.game.taptostart", true);

				// Offers the current character's one-time hint while the player waits to start.
				ShowCharacterTutorial(SingletonMonoBehaviour<CharacterManager>.Instance.CurrentCharacterRagdollType);

				SingletonMonoBehaviour<GameManager>.Instance.GameCamera.ShowFadeImmediatly();


				// Applies the same control-layout rule as Show, since the control type may have
				// changed since then.
				buttonsControl.gameObject.SetActive(SingletonMonoBehaviour<GameManager>.Instance.TypeControl == ControlType.Buttons);
				defaultControl.gameObject.SetActive(SingletonMonoBehaviour<GameManager>.Instance.TypeControl == ControlType.Gyroscope);

				SingletonMonoBehaviour<ProposalManager>.Instance.HideBanner();
			}
			break;
		case PhaseGameScreen.Active:
			{
				switch(SingletonMonoBehaviour<LevelManager>.Instance.CurrentGameMode)
				{
				case GameMode.Company:
					
					foreach(var layouter in layoutersMultiplayerAcive)
					{
						layouter.gameObject.SetActive(false);
					}

					foreach(var layouter in layoutersMultiplayerIdle)
					{
						layouter.gameObject.SetActive(false);
					}

					foreach(var layouter in layoutersIdle)
					{
						layouter.gameObject.SetActive(false);
					}

					foreach(var layouter in layoutersAcive)
					{
						layouter.gameObject.SetActive(true);
					}
					break;
				case GameMode.Multiplayer:
				case GameMode.Tutorial:

					foreach(var layouter in layoutersAcive)
					{
						layouter.gameObject.SetActive(false);
					}

					foreach(var layouter in layoutersIdle)
					{
						layouter.gameObject.SetActive(false);
					}

					foreach(var layouter in layoutersMultiplayerIdle)
					{
						layouter.gameObject.SetActive(false);
					}

					foreach(var layouter in layoutersMultiplayerAcive)
					{
						layouter.gameObject.SetActive(true);
					}

					break;
				}

				// Tutorial mode lifts the fade that the Idle phase applied; other modes leave the
				// fade as it is.
				if(SingletonMonoBehaviour<LevelManager>.Instance.CurrentGameMode == GameMode.Tutorial)
				{
					SingletonMonoBehaviour<GameManager>.Instance.GameCamera.HideFade();
				}

				tapToStartControl.Hide();
				HideCharacterTutorial();

				SingletonMonoBehaviour<ProposalManager>.Instance.ShowBanner(AdvertisingManager.BannerType.Small);
				// The small banner is requested in every Active switch, but it is resized only
				// when ProposalManager reports an ad banner as available.
				if(SingletonMonoBehaviour<ProposalManager>.Instance.IsADBannerAvalaible)
				{
					SingletonMonoBehaviour<AdvertisingManager>.Instance.ResizeBanner(AdvertisingManager.BannerType.Small);
				}
			}
			break;
		}
	}

	private void StopButtonsGlow()
	{
		moveForward.Stop();
		moveBackward.Stop();
		rotateLeft.Stop();
		rotateRight.Stop();
	}

	#endregion

	#region Level result

	/// <summary>
	/// Hands the current result to the progress bar together with the level's gold, silver and
	/// bronze thresholds.
	/// </summary>
	private void SetLevelResult(float result)
	{
		levelProgressBar.SetResult(result, 
		                           SingletonMonoBehaviour<LevelManager>.Instance.CurrentlevelGoldResult, 
		                           SingletonMonoBehaviour<LevelManager>.Instance.CurrentlevelSilverResult, 
		                           SingletonMonoBehaviour<LevelManager>.Instance.CurrentlevelBronzeResult);
	}

	#endregion // Level result

	#region Tutorial

	/// <summary>
	/// Runs when the control choice popup closes in Tutorial mode and starts with the move-forward
	/// hint for the chosen control type.
	/// </summary>
	private void StartTutorial()
	{
		if(SingletonMonoBehaviour<GameManager>.Instance.TypeControl == ControlType.Gyroscope)
		{
			skeletonAnimation.gameObject.SetActive(true);
			skeletonAnimation.State.SetAnimation(0, CachedAnimationMove, true);
		}
		else
		{
			moveForward.Play(true);
		}
	}
	
	/// <summary>
	/// Advances both hint skeletons with unscaled time, then runs the rotate tutorial while
	/// checkingAngle is set. The vehicle's rotate body angle is compared against the band around
	/// tutorialStartAngle; leaving it ends the tutorial, and staying inside it turns the character
	/// around the rotate body.
	/// </summary>
	private void TutorialUpdate()
	{
		if(skeletonAnimation.isActiveAndEnabled)
		{
			skeletonAnimation.Update(Time.unscaledDeltaTime);
		}

		if(skeletonAnimationCharacterTutorial.isActiveAndEnabled)
		{
			skeletonAnimationCharacterTutorial.Update(Time.unscaledDeltaTime);
		}	
		
		if(checkingAngle && SingletonMonoBehaviour<LevelManager>.Instance.CurrentLevel != null)
		{
			float currentAngle = SingletonMonoBehaviour<LevelManager>.Instance.CurrentLevel.LevelCharacter.Vehicle.AirRotator.rotateBody.rotation;
			if(currentAngle < tutorialStartAngle - ROTATION_TUTORIAL_ANGLE || currentAngle > tutorialStartAngle + ROTATION_TUTORIAL_ANGLE)
			{
				DisableRotateTutorial();
			}
			else
			{
				float angle = 0.0f;
				float angleFromGyroscope = 0.0f;
				if(SingletonMonoBehaviour<GameManager>.Instance.TypeControl == ControlType.Gyroscope)
				{
					// E.g. an acceleration.x of 0.5 clamps to 0.3, and dividing by -0.3 gives -1,
					// a turn of one degree per frame opposite in sign to the tilt.
					angleFromGyroscope = Mathf.Clamp(Input.acceleration.x, - MAX_ANGLE, MAX_ANGLE);				
					angleFromGyroscope /= - MAX_ANGLE;
				}
				else
				{
					// The right button gives -1 and the left +1; right wins when both are held.
					if(buttonRotateRight.IsPressed)
					{
						angle = - ROTATION_TUTORIAL_ANGULAR_SPEED;
					}
					else if(buttonRotateLeft.IsPressed)
					{
						angle = ROTATION_TUTORIAL_ANGULAR_SPEED;
					}

				}
				// With a given control type only one source can be non-zero, so the larger
				// magnitude picks it; on a tie the button value is kept.
				float controllerAngle = Mathf.Abs(angleFromGyroscope) > Mathf.Abs(angle) ? angleFromGyroscope : angle;


				Character character = SingletonMonoBehaviour<LevelManager>.Instance.CurrentLevel.LevelCharacter;
				Vector2 character2DPosition = character.transform.position;
				Vector2 vehiclePosition = character.Vehicle.AirRotator.rotateBody.position;
				float distance = Vector2.Distance(character2DPosition, vehiclePosition);
				// Adds the controller angle to the character's current polar angle around the
				// rotate body; e.g. a character 1 unit to the right with controllerAngle 1 moves
				// to 1 degree on the same circle of radius 1.
				float angleRadians = Mathf.Atan2(character2DPosition.y - vehiclePosition.y, character2DPosition.x - vehiclePosition.x) + controllerAngle * Mathf.Deg2Rad;
				character.transform.position = new Vector3(Mathf.Cos(angleRadians), Mathf.Sin(angleRadians)) * distance + vehiclePosition.ToVector3();
				// Turns the character's own z rotation by the same amount, so its facing matches
				// the orbit.
				character.transform.localEulerAngles += new Vector3(0.0f, 0.0f, controllerAngle);
			}
		}
	}
	
	/// <summary>
	/// WaitForSecondsRealtime ignores the time scale, so the action still runs while the game is
	/// frozen; a null action just ends the coroutine.
	/// </summary>
	private IEnumerator InvokeWithRealtimeDelay(float delay, Action action)
	{
		yield return new WaitForSecondsRealtime(delay);

		if(action != null)
		{
			action();
		}
	}

	
	/// <summary>
	/// Ends steering, calls ChangeTimeScale(1, 1) and releases the forced camera follow that the
	/// CheckAngle event turned on.
	/// </summary>
	private void DisableRotateTutorial()
	{
		checkingAngle = false;
		
		SingletonMonoBehaviour<GameManager>.Instance.ChangeTimeScale(1.0f, 1.0f);
		SingletonMonoBehaviour<GameManager>.Instance.GameCamera.ForceFolowCharacter(false);
	}
	

	#endregion // Tutorial

	#region Events handling

	/// <summary>
	/// Outside Company mode, flashes the madness score when the rounded result changes; the
	/// progress bar is updated in every mode.
	/// </summary>
	private void LevelManager_OnLevelResultChange(float levelResult)
	{
		if(SingletonMonoBehaviour<LevelManager>.Instance.CurrentGameMode != GameMode.Company)
		{
			int newResult = Mathf.RoundToInt(levelResult);
			if(prevMadnessLevelResult != newResult)
			{
				madnessScoreControl.Show();
				prevMadnessLevelResult = newResult;
			}
		}

		SetLevelResult(levelResult);
	}	

	private void LevelManager_OnLevelFinishTimerChange(float time)
	{
	}
	
	private void LevelManager_OnLevelFinishTimerEnable(bool result)
	{
	}
	
	/// <summary>
	/// Only unfinished Company levels are paused; in other modes the Pause screen opens while
	/// gameplay continues.
	/// </summary>
	private void ButtonPause_OnClick()
	{
		Level level = SingletonMonoBehaviour<LevelManager>.Instance.CurrentLevel;
		if(level != null && level.IsLevelFinished == false && level.GameMode == GameMode.Company)
		{
			SingletonMonoBehaviour<GameManager>.Instance.PauseGame(true);
		}
		
		GUIManager.ShowNextScreen(ScreenType.Pause);

		SingletonMonoBehaviour<AudioManager>.Instance.PlaySingleAudioWithKey("ButtonPress2");
	}
	
	/// <summary>
	/// In Company mode, replays with the character exploding first; other modes ask LevelManager to
	/// explode the character with 0 and null.
	/// </summary>
	private void ButtonReplay_OnClick()
	{
		if(SingletonMonoBehaviour<LevelManager>.Instance.CurrentGameMode == GameMode.Company)
		{
			Replay(true);
			SingletonMonoBehaviour<AudioManager>.Instance.PlaySingleAudioWithKey("ButtonPress2");
		}
		else
		{
			SingletonMonoBehaviour<LevelManager>.Instance.ExplodeCharacter(0,null);
		}
	}
	
	private void ButtonStart_OnClick()
	{
	}

	/// <summary>
	/// Release handlers raise only the shared release events; left and right share
	/// MoveReleaseEvent, and both rotations share RotateReleaseEvent.
	/// </summary>
	private void ButtonRight_OnUp()
	{
		if(MoveReleaseEvent != null)
		{
			MoveReleaseEvent();
		}
	}

	/// <summary>
	/// Press handlers first try to start a campaign game, so the first press both starts the level
	/// and counts as input for the subscribers.
	/// </summary>
	private void ButtonRight_OnDown()
	{
		StartCampaignGame();
		if(MoveRightEvent != null)
		{
			MoveRightEvent();
		}
	}
	
	private void ButtonLeft_OnUp()
	{
		if(MoveReleaseEvent != null)
		{
			MoveReleaseEvent();
		}
	}

	private void ButtonLeft_OnDown()
	{
		StartCampaignGame();
		if(MoveLeftEvent != null)
		{
			MoveLeftEvent();
		}
	}

	private void ButtonRightRotate_OnDown()
	{
		StartCampaignGame();
		if(RotateRightEvent != null)
		{
			RotateRightEvent();
		}
	}

	private void ButtonRightRotate_OnUp()
	{
		if(RotateReleaseEvent != null)
		{
			RotateReleaseEvent();
		}
	}
	
	private void ButtonLeftRotate_OnDown()
	{
		StartCampaignGame();
		if(RotateLeftEvent != null)
		{
			RotateLeftEvent();
		}
	}
	
	private void ButtonLeftRotate_OnUp()
	{
		if(RotateReleaseEvent != null)
		{
			RotateReleaseEvent();
		}
	}



	private void ButtonShop_OnClick()
	{
		GUIManager.ShowNextScreen(ScreenType.Shop);
		SingletonMonoBehaviour<AudioManager>.Instance.PlaySingleAudioWithKey("ButtonPress2");
	}
	
	/// <summary>
	/// Handles the trigger's events in array order, so e.g. [FadeIn, CheckAngle] fades the camera
	/// before freezing time and starting the rotate tutorial.
	/// </summary>
	void TutorialTrigger_OnCharacterEntered(TutorialType[] events)
	{
		for(int i = 0; i < events.Length; ++i)
		{
			switch(events[i])
			{
			case TutorialType.FadeIn:
				SingletonMonoBehaviour<GameManager>.Instance.GameCamera.ShowFade();
				break;
			case TutorialType.FadeOut:
				SingletonMonoBehaviour<GameManager>.Instance.GameCamera.HideFade();
				break;
			case TutorialType.TimeSlow:
				SingletonMonoBehaviour<GameManager>.Instance.ChangeTimeScale(0.1f, LEVEL_RESTART_DELAY);
				break;
			case TutorialType.NormalSpeed:
				SingletonMonoBehaviour<GameManager>.Instance.ResetTimeScale();
				break;
			case TutorialType.CheckAngle:
				// Reads the character's vehicle directly, so a CheckAngle event needs a loaded
				// level with a character.
				tutorialStartAngle = SingletonMonoBehaviour<LevelManager>.Instance.CurrentLevel.LevelCharacter.Vehicle.AirRotator.rotateBody.rotation;
				checkingAngle = true;
				SingletonMonoBehaviour<GameManager>.Instance.ChangeTimeScale(0.0f, 0.5f);
				SingletonMonoBehaviour<GameManager>.Instance.GameCamera.ForceFolowCharacter(true);
				break;
			case TutorialType.Move:
				if(SingletonMonoBehaviour<GameManager>.Instance.TypeControl == ControlType.Gyroscope)
				{
					skeletonAnimation.gameObject.SetActive(true);
					skeletonAnimation.State.SetAnimation(0, CachedAnimationMove, true);
				}
				else
				{
					moveForward.Play(true);
				}
				break;
			case TutorialType.MoveBack:
				if(SingletonMonoBehaviour<GameManager>.Instance.TypeControl == ControlType.Gyroscope)
				{
					skeletonAnimation.gameObject.SetActive(true);
					skeletonAnimation.State.SetAnimation(0, CachedAnimationMoveBack, true);
				}
				else
				{
					moveBackward.Play(true);
				}
				break;
			case TutorialType.Rotate:
				if(SingletonMonoBehaviour<GameManager>.Instance.TypeControl == ControlType.Gyroscope)
				{
					skeletonAnimation.gameObject.SetActive(true);
					skeletonAnimation.State.SetAnimation(0, CachedAnimationRotate, true);
				}
				else
				{
					rotateRight.Play(true);
				}
				break;
			case TutorialType.None:
				skeletonAnimation.gameObject.SetActive(false);
				StopButtonsGlow();
				break;
			case TutorialType.ControlType:
				GUIManager.ShowPopup(PopupType.ChooseControl);
				break;
			}

		}
	}
	
	/// <summary>
	/// Tricks that cannot be shown now, for a living character, are appended to the queue.
	/// </summary>
	private void TrickManager_OnTrickCompleted(Trick trick)
	{
		if(SingletonMonoBehaviour<LevelManager>.Instance.CurrentLevel != null)
		{
			Character playerCharacter = SingletonMonoBehaviour<LevelManager>.Instance.CurrentLevel.LevelCharacter;

			if(playerCharacter != null && !playerCharacter.MainRagdoll.IsDead && trick != null)
			{
			

				if(!TryShowTrickMenu(trick))
				{
					queuedTricks.Enqueue(trick);
				}

			}
		}
	}
	
	/// <summary>
	/// Only negative intervals are shown; a refused one replaces the whole queue, so it is the next
	/// trick shown.
	/// </summary>
	private void TrickManager_OnTrickIntervalStarted(TrickInterval trick)
	{
		if(SingletonMonoBehaviour<LevelManager>.Instance.CurrentLevel != null && !SingletonMonoBehaviour<LevelManager>.Instance.IsCharacterExploded)
		{
			Character playerCharacter = SingletonMonoBehaviour<LevelManager>.Instance.CurrentLevel.LevelCharacter;

			if(playerCharacter != null && !playerCharacter.MainRagdoll.IsDead && trick != null && trick.isNegative)
			{
				if(!TryShowTrickMenu(trick))
				{
					queuedTricks.Clear();
					queuedTricks.Enqueue(trick);
				}

			}
		}
	}
	
	/// <summary>
	/// In every mode, clears queued tricks, hides the trick menu and clears TrickManager's tricks.
	/// In Company mode it also ends the rotate tutorial, then either schedules a restart (hiding a
	/// visible trick control first) or, if the character exploded, hides the trick control
	/// immediately.
	/// </summary>
	private void CompanyLevel_OnCharacterDead(CompanyLevel obj)
	{
		queuedTricks.Clear();
		HideAllTrickMenu();
		SingletonMonoBehaviour<TrickManager>.Instance.ClearTricks();

		if (SingletonMonoBehaviour<LevelManager>.Instance.CurrentGameMode == GameMode.Company) 
		{
			if (checkingAngle) {
				DisableRotateTutorial ();
			}

			if (!SingletonMonoBehaviour<LevelManager>.Instance.IsCharacterExploded) {
				if (trickControl.IsHidden) {
					StartFatalityOrLevelRestart ();
				} else {
					trickControl.Hide ();
					StartFatalityOrLevelRestart ();
				}
			} else {
				trickControl.HideImmediately ();
			}
		}
	}

	/// <summary>
	/// Schedules RestartLevelAfterDelay with the two-second fallen delay.
	/// </summary>
	private void StartFatalityOrLevelRestart()
	{
		Level level = SingletonMonoBehaviour<LevelManager>.Instance.CurrentLevel;
		if(level != null && !level.IsCharacterOutOfScreen && !SingletonMonoBehaviour<LevelManager>.Instance.IsCharacterExploded && SingletonMonoBehaviour<LevelManager>.Instance.CurrentGameMode == GameMode.Company)
		{
			RestartLevelAfterDelay(LEVEL_RESTART_DELAY_WHEN_FALLEN);
		}
		else
		{
			RestartLevelAfterDelay(LEVEL_RESTART_DELAY_WHEN_FALLEN);
		}
	}
	
	/// <summary>
	/// Waits on scaled time before Replay runs without an explosion.
	/// </summary>
	private IEnumerator RestartLevelCoroutine(float delay)
	{
		yield return new WaitForSeconds(delay);
		Replay();
	}
	
	/// <summary>
	/// Needs a game camera for any restart work; without one, only the active layouters are hidden.
	/// Input on this screen is disabled until levelFinishAction runs, and that action re-enables it
	/// whatever the level state.
	/// </summary>
	private void Replay(bool shouldExplodeCharacter = false)
	{
		if(SingletonMonoBehaviour<GameManager>.Instance.GameCamera != null)
		{
			SingletonMonoBehaviour<ProposalManager>.Instance.ShowInterstitialAfterDeath();
			
			if(checkingAngle)
			{
				DisableRotateTutorial();
			}
			
			SingletonMonoBehaviour<GameManager>.Instance.GameCamera.FollowRigid = null;
			GUIManager.InputDisable(this);
			
			// For an unfinished level, non-Company modes finish the multiplayer level; Company
			// mode restarts the game unless LevelManager is busy, going through the interstitial
			// callback when one is available.
			Action levelFinishAction = () => 
			{
				GUIManager.InputEnable(this);
				
				Level level = SingletonMonoBehaviour<LevelManager>.Instance.CurrentLevel;
				
				if(level != null && level.IsLevelFinished == false)
				{
					if(level.GameMode != GameMode.Company)
					{
						SingletonMonoBehaviour<LevelManager>.Instance.FinishMultiplayerLevel();
					}
					else
					{
						if(!SingletonMonoBehaviour<LevelManager>.Instance.IsManagerBusy)
						{
							SingletonMonoBehaviour<ProposalManager>.Instance.HideBanner();
							
							if(SingletonMonoBehaviour<ProposalManager>.Instance.IsInterstitialAfterDeathAvailable)
							{
								SingletonMonoBehaviour<ProposalManager>.Instance.ShowInterstitialAfterDeath(SingletonMonoBehaviour<GameManager>.Instance.RestartGame);
							}
							else
							{
								SingletonMonoBehaviour<GameManager>.Instance.RestartGame();
							}
						}
					}
				}
			};

			// The finish action runs at once unless an explosion was requested, the character is
			// on screen and fast restart is off; in that case ExplodeCharacter runs it from its
			// completion callback.
			if(!shouldExplodeCharacter || SingletonMonoBehaviour<LevelManager>.Instance.CurrentLevel.IsCharacterOutOfScreen || SingletonMonoBehaviour<FatalityManager>.Instance.FastRestartEnabled)
			{
				levelFinishAction();
			}
			else
			{
				SingletonMonoBehaviour<LevelManager>.Instance.ExplodeCharacter(2.7f, ()=> 
                    {
						levelFinishAction();
					});
			}
		}

		// Runs at the end of every Replay call, including the call with no camera.
		foreach(var layouter in layoutersAcive)
		{
			layouter.gameObject.SetActive( false);
		}
	}

	private void CompanyLevel_OnEnterFinishPlatform()
	{
	}
	
	/// <summary>
	/// Only the first move press after ShowTapToLaunch hides the hint, because the flag is cleared
	/// here.
	/// </summary>
	private void HandleTouch()
	{
		if(jumpTutorialActive)
		{
			HideTapToLaunch();
			jumpTutorialActive = false;
		}
	}
	
	/// <summary>
	/// Reacts to a closed popup by type; the level check that follows applies to every popup type
	/// but acts only for MessagePopup.
	/// </summary>
	private void GUIPopup_OnHide(GUIPopup popup)
	{
		if(popup != null)
		{
			if(popup.TypePopup == PopupType.Preview)
			{
				buttonShop.gameObject.SetActive(true);
			}
			else if(popup.TypePopup == PopupType.ChooseControl && SingletonMonoBehaviour<LevelManager>.Instance.CurrentGameMode == GameMode.Tutorial)
			{
				StartTutorial();
			}
			else if(popup.TypePopup == PopupType.NoInternet)
			{
				SingletonMonoBehaviour<GameManager>.Instance.StopGame(ScreenType.Main);
			}
			
			Level level = SingletonMonoBehaviour<LevelManager>.Instance.CurrentLevel;
			// In an unfinished non-Company level with LevelManager not busy, a closed message
			// popup returns to the Main screen for Record, Tutorial and WiFi multiplayer types;
			// None does nothing.
			if(level != null && level.IsLevelFinished == false && level.GameMode != GameMode.Company && popup.TypePopup == PopupType.MessagePopup)
			{
				if(!SingletonMonoBehaviour<LevelManager>.Instance.IsManagerBusy)
				{
					switch(SingletonMonoBehaviour<MultiplayerGameManager>.Instance.CurrentMultiplayerType)
					{
					case MultiplayerType.None:
						break;
					case MultiplayerType.Record:
						SingletonMonoBehaviour<GameManager>.Instance.StopGame(ScreenType.Main);
						break;
					case MultiplayerType.Tutorial:
						SingletonMonoBehaviour<GameManager>.Instance.StopGame(ScreenType.Main);
						break;
					case MultiplayerType.WiFi:
						SingletonMonoBehaviour<GameManager>.Instance.StopGame(ScreenType.Main);
						break;
					}
				}
			}
		}
	}


	/// <summary>
	/// StartMultiplayerGame does nothing once the game has started, so this and
	/// GUIAnnonser_OnStartGame can both fire without starting twice.
	/// </summary>
	private void MultiplayerPitGirls_OnStartRace()
	{
		StartMultiplayerGame();
	}



	/// <summary>
	/// Waits one real-time second, then shows the start announcement only for WiFi races whose
	/// level is still inactive; Record races get it from Show.
	/// </summary>
	private IEnumerator StartLEvelAfterDelay(float delay)
	{
		yield return new WaitForSecondsRealtime(delay);

		MultiplayerLevel multiplayerLevel = SingletonMonoBehaviour<LevelManager>.Instance.CurrentLevel as MultiplayerLevel;
		if(multiplayerLevel != null && !multiplayerLevel.IsActiveLevel && SingletonMonoBehaviour<MultiplayerGameManager>.Instance.CurrentMultiplayerType == MultiplayerType.WiFi)
		{

			annonser.ShowStartGameAnonser();
		}
	}

	/// <summary>
	/// The room event is static to this screen and can fire while it is inactive; the coroutine is
	/// started only when the screen is active and enabled, since Unity cannot run a coroutine on an
	/// inactive object.
	/// </summary>
	private void Room_OnStartRace()
	{
		if(isActiveAndEnabled)
		{
			StartCoroutine(StartLEvelAfterDelay(1.0f));
		}
	}



	/// <summary>
	/// The announcement finishing is one of the two triggers that start a multiplayer race.
	/// </summary>
	private void GUIAnnonser_OnStartGame()
	{


		StartMultiplayerGame();
	}



	#endregion // Events handling
	
	#endregion
}
