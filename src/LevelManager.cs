/*
 * Manages one playable level at a time. At startup it collects level IDs and builds the regular,
 * flatout and multiplayer pack lists, dropping any ID that has no level asset. It builds a level
 * with its background and characters over several frames, passes per-frame and pause calls to it,
 * scores it when it finishes and then tears it down. CurrentLevelID must be set before
 * CreateLevel, and the start, stop, pause and update calls do nothing until the creation coroutine
 * marks the level ready. FinishLevel turns the level result into stars, coins, a best score,
 * unlocks and achievements, stores them through StatisticsManager and shows a result screen, while
 * ClearLevel unhooks and destroys the level. Static events let other systems follow creation,
 * clearing, result changes and finish-timer changes without holding the level object.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Analytics;

public class LevelManager : SingletonMonoBehaviour<LevelManager>
{
	/// <summary>
	/// Star tiers awarded in FinishLevel; they are also the case labels that pick the coin reward
	/// there, so each value must stay distinct.
	/// </summary>
	public const int GOLD_STARS_COUNT = 3;
	public const int SILVER_STARS_COUNT = 2;
	public const int BRONZE_STARS_COUNT = 1;
	/// <summary>
	/// Resources subfolder holding one TextAsset per level; the asset name is the level ID, and
	/// CoroutineCreateLevel loads the level text from this folder joined with that ID.
	/// </summary>
	public const string FOLDER_DEFAULT_LEVELS = "Levels";
	/// <summary>
	/// Raised at the start of every ClearLevel call, even when no level exists.
	/// </summary>
	public static event Action OnClearLevel;

	/// <summary>
	/// Raised as the last step of level creation, after the creation callback has run.
	/// </summary>
	public static event Action OnCreateLevel;

	/// <summary>
	/// These three are static relays of the current level's own events; the level instance's events
	/// are hooked in CoroutineCreateLevel and unhooked in ClearLevel, so listeners subscribed here
	/// keep working across level swaps.
	/// </summary>
	public static event Action<float> OnLevelResultChange;

	public static event Action<bool> OnLevelFinishTimerEnable;

	public static event Action<float> OnLevelFinishTimerChange;

	/// <summary>
	/// Raised by FinishLevel and FinishMultiplayerLevel after statistics are written and just
	/// before the result screen is shown.
	/// </summary>
	public static Action OnQALevelFinish;
	/// <summary>
	/// Receives true only when FinishLevel raised the player's total Stars above the snapshot taken
	/// at its start; FinishMultiplayerLevel always passes false.
	/// </summary>
	public static Action<bool> OnLevelFinished;

	//Game Layout
	[SerializeField]
	private TextAsset descriptionPacks;   	
	/// <summary>
	/// Each pack CSV is split into rows by CSVReader, and each row becomes one pack. The flatout
	/// and multiplayer assets are skipped when unassigned, while descriptionPacks is always parsed
	/// in Awake and so must be assigned.
	/// </summary>
	[SerializeField]
	private TextAsset descriptionFlatoutPacks;
	[SerializeField]
	private TextAsset multiplayerPacks;     
	/// <summary>
	/// Background prefabs are looked up by their Type through CachedBackground; when two prefabs
	/// share a type, the one earlier in the list is used.
	/// </summary>
	[SerializeField]
	private List<Background> backgroundPrefabs;
	/// <summary>
	/// Base challenge reward, read through ThreeStarsRewardChallenge, which doubles it under double
	/// coins.
	/// </summary>
	[SerializeField]
	private int threeStarsRewardChallenge;
	/// <summary>
	/// Combined in FinishLevel: firstPassCoins is added only when the level had no stored stars,
	/// plus the one star amount matching the tier reached, and the total is then doubled under
	/// double coins.
	/// </summary>
	[SerializeField]
	private int firstPassCoins;
	[SerializeField]
	private int oneStarsCoins;
	[SerializeField]
	private int twoStarsCoins;
	[SerializeField]
	private int threeStarsCoins;
	/// <summary>
	/// These IDs are compared with currentLevelID by the IsTutorialLevel properties; Awake also
	/// preselects the first one until tutorial phase 1 is passed.
	/// </summary>
	[SerializeField]
    private string tutorialLevelFirstID;
	[SerializeField]
	private string tutorialLevelSecondID;
	[SerializeField]
	private string tutorialLevelThirdID;
	[SerializeField]
	private string tutorialLevelTryID;

	//Runetime layout
	private List<LevelsPack> packs = new List<LevelsPack>();
	/// <summary>
	/// Multiplayer packs are kept apart from packs, and the CurrentLevelID setter does not search
	/// them.
	/// </summary>
	private List<MultiplayerPack> multiplayerPacksList = new List<MultiplayerPack>();
	/// <summary>
	/// Keyed by game mode, so there is at most one flatout pack per mode; a second CSV row with the
	/// same PackGameMode makes Dictionary.Add in Awake throw.
	/// </summary>
	private Dictionary<GameMode, LevelsPack> flatoutPacks = new Dictionary<GameMode, LevelsPack>();
	/// <summary>
	/// Built on first access through CachedBackground, from the serialized prefab list.
	/// </summary>
	private Dictionary<BackgroundType, Background> cachedBackground;

	/// <summary>
	/// The current ID and pack are updated together by the CurrentLevelID setter; FinishLevel
	/// recomputes the next ID and the next pack.
	/// </summary>
	private string currentLevelID;
	private LevelsPack currentLevelsPack;

	private LevelsPack nextLevelsPack;
	private string nextLevelID;

	/// <summary>
	/// Level object built by CoroutineCreateLevel; it is null before the first creation and again
	/// once CoroutineClearLevel completes.
	/// </summary>
	private Level currentLevel;

	/// <summary>
	/// Background instance that is kept across levels while its type stays the same, unless
	/// ClearLevel is asked to free memory.
	/// </summary>
	private Background curBackground;

	/// <summary>
	/// Names of all level assets found in Awake; an ID must be in this list for the CurrentLevelID
	/// setter or CreateLevel to accept it.
	/// </summary>
	private List<string> levelsIDs = new List<string>();

	/// <summary>
	/// Gate for StartLevel, StopLevel, PauseLevel, ResumeLevel and the update forwarders; it is
	/// true only from the end of creation until ClearLevel starts.
	/// </summary>
	private bool isReadyLevel    = false;

	/// <summary>
	/// currentLevelStars is the tier earned in the last FinishLevel; currentLevelStarsGet is how
	/// many of those stars were new compared with the stored per-level best.
	/// </summary>
	private int currentLevelStars;
	private int currentLevelStarsGet;

	/// <summary>
	/// Coins from first pass and stars, and coins from completed tricks; both are reset when a
	/// level is created or cleared.
	/// </summary>
	private int coinsCurrentLevel;
	private int coinsTrickCurrentLevel;

	/// <summary>
	/// Each flag is set for the whole span of its coroutine; together they are exposed as
	/// IsManagerBusy.
	/// </summary>
	private bool isLevelCreating = false;
	private bool isLevelClearing = false;

	/// <summary>
	/// Set by FinishLevel, FinishMultiplayerLevel and the company finish-platform event; it is
	/// reset only near the end of level creation.
	/// </summary>
	private bool isLevelFinished = false;

	/// <summary>
	/// Filled in FinishLevel: the stored best result before this run, and whether this run replaced
	/// it.
	/// </summary>
	private bool isBestScore;
	private float previousBestScore;

	/// <summary>
	/// Doubles the base under double coins; for example, a base of 100 returns 200.
	/// </summary>
	public int ThreeStarsRewardChallenge
	{
		get
		{
			if (SingletonMonoBehaviour<StatisticsManager>.Instance.IsDoubleCoins)
			{
				return threeStarsRewardChallenge * 2;
			}
			else
			{
				return threeStarsRewardChallenge;
			}
		}
	}

	public bool IsLevelFinished
	{
		get { return isLevelFinished;  }
	}

	/// <summary>
	/// True from the first line of either coroutine until its last step; note that the creation
	/// callback runs while this is still true.
	/// </summary>
	public bool IsManagerBusy
	{
		get { return isLevelCreating || isLevelClearing; }
	}

	public Dictionary<GameMode, LevelsPack> FlatoutPacks
	{
		get { return flatoutPacks; }
	}

    /// <summary>
    /// Uses the current pack's background type. With no pack, a Record multiplayer session asks
    /// MultiplayerGameManager for the type, and every other case falls back to Brooklyn.
    /// </summary>
    private BackgroundType CurrentBackgroundType
    {
        get { return currentLevelsPack != null ? currentLevelsPack.BackgroundType : SingletonMonoBehaviour<MultiplayerGameManager>.Instance.CurrentMultiplayerType == MultiplayerType.Record ? SingletonMonoBehaviour<MultiplayerGameManager>.Instance.GetBackGroundType() : BackgroundType.Brooklyn; }
    }

    /// <summary>
    /// Lazily maps each BackgroundType to the first prefab of that type in backgroundPrefabs; later
    /// duplicates are skipped rather than added, so Add cannot throw.
    /// </summary>
    private Dictionary<BackgroundType, Background> CachedBackground
    {
        get
        {
            if (cachedBackground == null)
            {
                cachedBackground = new Dictionary<BackgroundType, Background>();
                for (int i = 0; i < backgroundPrefabs.Count; i++)
                {
                    Background bg = backgroundPrefabs[i];
                    if (!cachedBackground.ContainsKey(bg.Type))
                    {
                        cachedBackground.Add(bg.Type, bg);
                    }
                }
            }
            return cachedBackground;
        }
    }

    public List<LevelsPack> Packs
    {
        get { return packs; }
    }

    public List<MultiplayerPack> MultiplayerPacksList
    {
        get { return multiplayerPacksList; }
    }

    public string CurrentLevelID
    {
        get
        {
            return currentLevelID;
        }

        // Null, empty and unknown IDs are ignored, leaving the selection unchanged. Regular packs
        // are searched first, and a match there also sets nextLevelID. A match in a flatout pack
        // sets only the pack, so nextLevelID keeps its earlier value. If no pack lists the ID,
        // currentLevelID still changes while currentLevelsPack stays as it was.
        set
        {
            if (!string.IsNullOrEmpty(value) && levelsIDs.Contains(value))
            {
                currentLevelID = value;
                for (int i = 0; i < packs.Count; i++)
                {
                    if (packs[i].LevelsIDsPack.Contains(currentLevelID))
                    {
                        currentLevelsPack = packs[i];
                        nextLevelID = currentLevelsPack.GetNextLevelID(currentLevelID);
                        return;
                    }
                }
                foreach (LevelsPack pack in flatoutPacks.Values)
                {
                    if (pack.LevelsIDsPack.Contains(currentLevelID))
                    {
                        currentLevelsPack = pack;
                        return;
                    }
                }
            }
        }
    }

    public string NextLevelID
    {
        get { return nextLevelID; }
    }

    public string CurrentLevelNumber
    {
        // Empty when no pack is selected; otherwise the pack produces the number string for
        // currentLevelID.
        get { return currentLevelsPack != null ? currentLevelsPack.GetLevelNumber(currentLevelID) : string.Empty; }
    }

    public LevelsPack CurrentLevelsPack
    {
        get { return currentLevelsPack; }
    }

    public LevelsPack NextLevelsPack
    {
        get { return nextLevelsPack; }
    }

    /// <summary>
    /// This and the threshold readers below return 0 while no level exists, for example between a
    /// clear and the next creation.
    /// </summary>
    public float CurrentLevelResult
    {
        get { return currentLevel != null ? currentLevel.LevelResult : 0; }
    }

    public int CurrentLevelStars
    {
        get { return currentLevelStars; }
    }

    public int CurrentLevelStarsGet
    {
        get { return currentLevelStarsGet; }
        set { currentLevelStarsGet = value; }
    }

    public float CurrentlevelGoldResult
    {
        get { return currentLevel != null ? currentLevel.GoldResult : 0; }
    }

    public float CurrentlevelSilverResult
    {
        get { return currentLevel != null ? currentLevel.SilverResult : 0; }
    }

    public float CurrentlevelBronzeResult
    {
        get { return currentLevel != null ? currentLevel.BronzeResult : 0; }
    }

    public int CoinsCurrentLevel
    {
        get { return coinsCurrentLevel; }
    }

    public int CoinsTrickCurrentLevel
    {
        get { return coinsTrickCurrentLevel; }
    }

    /// <summary>
    /// Needs a created level; returns false when that level has no character.
    /// </summary>
    public bool IsCharacterExploded
    {
        get { return CurrentLevel.LevelCharacter != null ? CurrentLevel.LevelCharacter.MainRagdoll.IsExploded : false; }
    }


    public Level CurrentLevel
    {
        get { return currentLevel; }
    }

    /// <summary>
    /// Treated as Company whenever no level is loaded, so the postfix and name properties below
    /// still resolve between levels.
    /// </summary>
    public GameMode CurrentGameMode
    {
        get { return currentLevel == null ? GameMode.Company : currentLevel.GameMode; }
    }

    /// <summary>
    /// Only Company has a score postfix; every other mode gets an empty string.
    /// </summary>
    public string CurrentGameModeLocalizationPostfix
    {
        get 
        {
            switch (CurrentGameMode)
            {
                case GameMode.Company:
                    return SingletonMonoBehaviour<LocalisationManager>.Instance.GetTextByKey("ui.score.company.postfix");
                default:
                    return string.Empty;
            }
        }
    }

    public string CurrentGameModeName
    {
        get
        {
            switch (CurrentGameMode)
            {
                case GameMode.Company:
                    return LocalisationManager.LocalizedStringOrSource("ui.result.preview.company.name");
                default:
                    return string.Empty;
            }
        }
    }

    public string TutorialLevelFirstID
    {
        get { return tutorialLevelFirstID; }
    }

    public string TutorialLevelSecondID
    {
        get { return tutorialLevelSecondID; }
    }

    public string TutorialLevelThirdID
    {
        get { return tutorialLevelThirdID; }
    }

    public bool IsTutorialLevelFirst
    {
        get { return currentLevelID == tutorialLevelFirstID; }
    }

    public bool IsTutorialLevelSecond
    {
        get { return currentLevelID == tutorialLevelSecondID; }
    }

    public bool IsTutorialLevelThird
    {
        get { return currentLevelID == tutorialLevelThirdID; }
    }

    public string TutorialLevelTryID
    {
        get { return tutorialLevelTryID; }
    }

	public bool IsBestScore
	{
		get { return isBestScore; }
	}

	public float PreviousBestScore
	{
		get { return previousBestScore; }
	}
    #region MonoBehaviour's methods

	/// <summary>
	/// The finish-platform subscription is paired with OnDestroy rather than OnEnable and
	/// OnDisable, so it follows the object's whole lifetime.
	/// </summary>
	protected override void Awake()
	{
		base.Awake();
		CompanyLevel.OnEnterFinishPlatform += CompanyLevel_OnEnterFinishPlatform;
		levelsIDs.Clear();
		// Level assets are loaded only to collect their names as IDs. They are unloaded at the end
		// of Awake, and each level's text is loaded again when it is created.
		TextAsset[] levelList = Resources.LoadAll<TextAsset>(FOLDER_DEFAULT_LEVELS);
		for (int i = 0; i < levelList.Length; i++)
		{
			if (levelList[i] != null)
			{
				levelsIDs.Add(levelList[i].name);
			}
		}

		// Flatout packs are marked fully open as soon as they are parsed.
		if (descriptionFlatoutPacks != null)
		{
			flatoutPacks.Clear();
			string[] levelsFlatoutPackDeclarations = CSVReader.SplitCsvGridByRows(descriptionFlatoutPacks.text);
			for (int i = 0; i < levelsFlatoutPackDeclarations.Length; i++)
			{
				var pack = new FlatoutLevelsPack(levelsFlatoutPackDeclarations[i]);
				pack.IsAllOpenPack = true;
				flatoutPacks.Add(pack.PackGameMode, pack);
			}

			foreach (LevelsPack pack in flatoutPacks.Values)
			{
				if (pack != null)
				{
					// Removes pack entries that have no matching level asset. Remove drops the
					// first equal entry, which is the one at i because earlier copies were already
					// removed, and i-- re-checks the entry that shifted into slot i. Empty IDs are
					// kept.
					for (int i = 0; i < pack.LevelsIDsPack.Count; i++)
					{
						string id = pack.LevelsIDsPack[i];
						if (!string.IsNullOrEmpty(id) && !levelsIDs.Contains(id))
						{
							pack.LevelsIDsPack.Remove(id);
							i--;
						}
					}
				}
			}
		}

		if (multiplayerPacks != null)
		{
			multiplayerPacksList.Clear();
			var multiplayerLevelsPackDeclarations = CSVReader.SplitCsvGridByRows(multiplayerPacks.text);
			for (int i = 0; i < multiplayerLevelsPackDeclarations.Length; i++)
			{
				// Multiplayer packs receive their CSV row index as the second argument, as regular
				// packs do below.
				var pack = new MultiplayerPack(multiplayerLevelsPackDeclarations[i], i);
				pack.IsAllOpenPack = true;
				multiplayerPacksList.Add(pack);
			}

			foreach (LevelsPack pack in multiplayerPacksList)
			{
				if (pack != null)
				{
					for (int i = 0; i < pack.LevelsIDsPack.Count; i++)
					{
						string id = pack.LevelsIDsPack[i];
						if (!string.IsNullOrEmpty(id) && !levelsIDs.Contains(id))
						{
							pack.LevelsIDsPack.Remove(id);
							i--;
						}
					}
				}
			}
		}

        // Create packs
        string[] levelsPackDeclarations = CSVReader.SplitCsvGridByRows(descriptionPacks.text);
        // Regular packs keep CSV row order; FinishLevel relies on this order to find the next pack
        // by index.
        for (int i = 0; i < levelsPackDeclarations.Length; i++)
        {
            var pack = new LevelsPack(levelsPackDeclarations[i], i);
            packs.Add(pack);
        }

		for (int i = 0; i < packs.Count; i++)
		{
			LevelsPack pack = packs[i];
			if (pack != null)
			{
				// Same pruning as above: a pack listing a, x, b with no asset for x ends up as a,
				// b, and j steps back once so that b is checked.
				for (int j = 0; j < pack.LevelsIDsPack.Count; j++)
				{
					string id = pack.LevelsIDsPack[j];
					if (!string.IsNullOrEmpty(id) && !levelsIDs.Contains(id))
					{
						pack.LevelsIDsPack.Remove(id);
						j--;
					}
				}
			}
		}

        // Runs after pruning so that unlock checks see the final pack contents; it needs
        // ShopManager and StatisticsManager instances to be available already.
        CheckPacks();

        // Set first level
        if (!SingletonMonoBehaviour<StatisticsManager>.Instance.TutorialPassPhase1 && levelsIDs.Contains(tutorialLevelFirstID))
        {
            // Until tutorial phase 1 is passed, the first tutorial level is preselected and given
            // open status 2, the same value the debug unlock button writes.
            CurrentLevelID = tutorialLevelFirstID;
            SingletonMonoBehaviour<StatisticsManager>.Instance.SetOpenStatusLevel(CurrentLevelID, 2);
        }

		// The parsed pack description assets are released here; only the pack objects built from
		// them remain.
		descriptionPacks = null;
		descriptionFlatoutPacks = null;

		// Unload each level TextAsset; only the names stored in levelsIDs remain.
		for (int i = 0; i < levelList.Length; i++)
		{
			if (levelList[i] != null)
			{
				Resources.UnloadAsset(levelList[i]);
				levelList[i] = null;
			}
		}
		levelList = null;
	}

    /// <summary>
    /// Opens a regular pack once LevelPassStars reaches its NeedStarsUnlockPack or its shop item is
    /// bought. It only ever sets IsStarsOpenPack to true, so an opened pack stays open. Because
    /// &amp;&amp; binds tighter than ||, a bought pack is set open on every call. For example, a
    /// pack needing 30 stars opens once LevelPassStars is 30 or more.
    /// </summary>
    public void CheckPacks()
    {
        for (int i = 0; i < packs.Count; i++)
        {
            LevelsPack pack = packs[i];
            if (pack != null)
            {
                //Check if bought
                StoreItemLevelPack packToCheck = SingletonMonoBehaviour<ShopManager>.Instance.StoreItemsLevelPacks.Find(obj =>
                {
                    return obj.CachedLevelPack.PackId == pack.PackId;
                });

                bool isBought = false;
                if (packToCheck != null)
                {
                    isBought = packToCheck.Bought;
                }

                if (pack.NeedStarsUnlockPack <= SingletonMonoBehaviour<StatisticsManager>.Instance.LevelPassStars && !pack.IsStarsOpenPack || isBought)
                {
                    pack.IsStarsOpenPack = true;
                }
            }
        }
    }

	/// <summary>
	/// The debug GUI buttons are only hooked while this component is enabled.
	/// </summary>
	private void OnEnable()
	{
		CustomGUI.OnDebugGUI += CustomGUI_OnDebugGUI;
	}

	private void OnDisable()
	{
		CustomGUI.OnDebugGUI -= CustomGUI_OnDebugGUI;
	}

    #endregion
    #region public methods
    /// <summary>
    /// Adds the reward, doubled under double coins, to the player's coins and stores a flag keyed
    /// by the current level ID.
    /// </summary>
    public void ClaimChallengeReward()
    {
        SingletonMonoBehaviour<StatisticsManager>.Instance.Coins += ThreeStarsRewardChallenge;
        CustomPlayerPrefs.SetBool(string.Format("IsChallengeRewardGivenLevel_{0}", SingletonMonoBehaviour<LevelManager>.Instance.CurrentLevelID), true, true);
    }

	/// <summary>
	/// Does nothing when no level or no character exists.
	/// </summary>
	public void CatapultMainCharacter()
	{
		if (currentLevel != null && currentLevel.LevelCharacter != null)
		{
			currentLevel.LevelCharacter.CatapultMainCharacter();
		}
	}

	public void ExplodeCharacter(float finishDelay, Action onFinished)
	{
		currentLevel.LevelCharacter.MainRagdoll.Explode(finishDelay, onFinished);
	}

    protected override void OnDestroy()
    {
        CompanyLevel.OnEnterFinishPlatform -= CompanyLevel_OnEnterFinishPlatform;
        base.OnDestroy();
    }

    /// <summary>
    /// Resets the per-level counters and starts the creation coroutine only for a known ID. For an
    /// unknown ID the callback runs at once and no level is built.
    /// </summary>
    public void CreateLevel(Action callback)
    {
        if (levelsIDs.Contains(CurrentLevelID))
        {
            isReadyLevel = false;
            currentLevelStars = 0;
            coinsCurrentLevel = 0;
            coinsTrickCurrentLevel = 0;
            StartCoroutine(CoroutineCreateLevel(callback));
        }
        else
        {
            if (callback != null)
            {
                callback();
            }
        }
    }

    /// <summary>
    /// These forwarders do nothing while creation is still running or once clearing has begun, so
    /// calls made in those windows are dropped.
    /// </summary>
    public void StartLevel()
    {
        if (isReadyLevel && currentLevel != null)
            currentLevel.StartLevel();
    }

    public void StopLevel()
    {
        if (isReadyLevel && currentLevel != null)
            currentLevel.StopLevel();
    }

    public void PauseLevel()
    {
        if (isReadyLevel && currentLevel != null)
            currentLevel.PauseLevel();
    }

    public void ResumeLevel()
    {
        if (isReadyLevel && currentLevel != null)
            currentLevel.ResumeLevel();
    }

    public void UpdateLevel(float deltaTime)
    {
        if (isReadyLevel && currentLevel != null)
            currentLevel.UpdateLevel(deltaTime);
    }

    public void FixedUpdateLevel(float deltaTime)
    {
        if (isReadyLevel && currentLevel != null)
            currentLevel.FixedUpdateLevel(deltaTime);
    }

    /// <summary>
    /// OnClearLevel fires first, even with no level. With a level, readiness is dropped and the
    /// level's events are unhooked before the coroutine starts, so no result or timer change
    /// reaches listeners during teardown. Passing withFreeMemory as false keeps the background, and
    /// CoroutineCreateLevel can then resize and reuse it when the next level has the same
    /// background type.
    /// </summary>
    public void ClearLevel(Action callback, bool withFreeMemory = true)
    {
        if (OnClearLevel != null)
        {
            OnClearLevel();
        }

        if (currentLevel != null)
        {
            isReadyLevel = false;
            coinsCurrentLevel = 0;
            coinsTrickCurrentLevel = 0;
            currentLevel.OnLevelResultChange -= CurrentLevel_OnLevelResultChange;
            currentLevel.OnLevelFinishTimerEnable -= CurrentLevel_OnLevelFinishTimerEnable;
            currentLevel.OnLevelFinishTimerChange -= CurrentLevel_OnLevelFinishTimerChange;
            StartCoroutine(CoroutineClearLevel(callback, withFreeMemory));
        }
        else
        {
            if (callback != null)
            {
                callback();
            }
        }
    }

    public void RefreshFinishLevelAnalitics()
    {
    }

    /// <summary>
    /// A multiplayer finish counts only LevelsPass and awards no stars or coins; it shows the
    /// multiplayer result screen and reports false to OnLevelFinished.
    /// </summary>
    public void FinishMultiplayerLevel()
    {
        SingletonMonoBehaviour<StatisticsManager>.Instance.LevelsPass++;

        SingletonMonoBehaviour<AudioManager>.Instance.PlaySingleAudioWithKey("Finish");

        isLevelFinished = true;
       
        if (OnQALevelFinish != null)
        {
            OnQALevelFinish();
        }
        GUIManager.ShowNextScreen(ScreenType.ResultMultiplayer);
        if (OnLevelFinished != null)
        {
            OnLevelFinished(false);
        }
    }

    /// <summary>
    /// Scores the finished single-player level and records progress before showing the result
    /// screen. Order matters here: the old per-level stars are read before SetStarsLevel overwrites
    /// them, and a star snapshot is taken first so the flag passed to OnLevelFinished can be
    /// decided at the end.
    /// </summary>
    public void FinishLevel()
    {
        SingletonMonoBehaviour<StatisticsManager>.Instance.LevelsPass++;
        SingletonMonoBehaviour<StatisticsManager>.Instance.SingleLevelsPass++;

        SingletonMonoBehaviour<AudioManager>.Instance.PlaySingleAudioWithKey("Finish");

        // Snapshot of LevelPassStars taken before any star is added; it is compared with Stars at
        // the end.
        int starsBeforeLevel = SingletonMonoBehaviour<StatisticsManager>.Instance.LevelPassStars;

        SingletonMonoBehaviour<GameManager>.Instance.PauseGame(true);

        isLevelFinished = true;
        // Trick coins are kept separate from coinsCurrentLevel and are not doubled in this method.
        coinsTrickCurrentLevel = SingletonMonoBehaviour<TrickManager>.Instance.CompletedTricksReward;

        if (CurrentLevel != null)
        {
            switch (CurrentLevel.GameMode)
            {
                // In Company mode a lower result is better: with gold 30 and silver 45, a result
                // of 40 gets 2 stars, and any result above 45 still gets 1.
                case GameMode.Company:
                    if (CurrentLevelResult <= CurrentlevelGoldResult)
                    {
                        currentLevelStars = GOLD_STARS_COUNT;
                    }
                    else
                    {
                        if (CurrentLevelResult <= CurrentlevelSilverResult)
                        {
                            currentLevelStars = SILVER_STARS_COUNT;
                        }
                        else
                        {
                            currentLevelStars = BRONZE_STARS_COUNT;
                        }
                    }
                    break;
                // Other modes reward higher results. Below the bronze threshold no branch assigns,
                // so currentLevelStars keeps the 0 set by CreateLevel.
                default:
                    if (CurrentLevelResult >= CurrentlevelGoldResult)
                    {
                        currentLevelStars = GOLD_STARS_COUNT;
                    }
                    else
                    {
                        if (CurrentLevelResult >= CurrentlevelSilverResult)
                        {
                            currentLevelStars = SILVER_STARS_COUNT;
                        }
                        else
                        {
                            if (CurrentLevelResult >= CurrentlevelBronzeResult)
                            {
                                currentLevelStars = BRONZE_STARS_COUNT;
                            }
                        }
                    }
                    break;
            }
        }
        // Stored stars are clamped to the range 0 to 3, so a negative stored value counts as 0 and
        // makes this run a first pass that earns firstPassCoins.
        int starsOldOnLevel = Mathf.Clamp(SingletonMonoBehaviour<StatisticsManager>.Instance.GetStarsLevel(CurrentLevelID), 0, GOLD_STARS_COUNT);
        coinsCurrentLevel = 0;
        if (starsOldOnLevel == 0)
        {
            coinsCurrentLevel = firstPassCoins;
        }

        // Only improvement counts: stored 1 and earned 3 adds 2 to Stars, while earned 2 after a
        // stored 3 adds 0, and Mathf.Max keeps the stored 3.
        currentLevelStarsGet = Mathf.Clamp(CurrentLevelStars - starsOldOnLevel, 0, 3);

        SingletonMonoBehaviour<StatisticsManager>.Instance.Stars += currentLevelStarsGet;
        SingletonMonoBehaviour<StatisticsManager>.Instance.SetStarsLevel(CurrentLevelID, Mathf.Max(CurrentLevelStars, starsOldOnLevel));

        int starsCountForCurrentLevel = SingletonMonoBehaviour<StatisticsManager>.Instance.GetStarsLevel(CurrentLevelID);
        // Counts consecutive finishes that neither added stars nor reached 3 stars; any gain, or a
        // level already at 3 stars, resets the count to 0. Mathf.Clamp returns 0 for a negative
        // stored count because the lower bound is checked first, so the count restarts at 1, while
        // a stored 4 becomes 5.
        if (currentLevelStarsGet == 0 && Mathf.Clamp(starsCountForCurrentLevel, 0, 3) != 3)
        {
            int levelAttemptsWithoutStarsIncrease = SingletonMonoBehaviour<StatisticsManager>.Instance.GetLevelAttemptsWithoutStarsIncrease(CurrentLevelID);
            SingletonMonoBehaviour<StatisticsManager>.Instance.SetLevelAttemptsWithoutStarsIncrease(CurrentLevelID, 1 + Mathf.Clamp(levelAttemptsWithoutStarsIncrease, 0, levelAttemptsWithoutStarsIncrease));
        }
        else
        {
            SingletonMonoBehaviour<StatisticsManager>.Instance.SetLevelAttemptsWithoutStarsIncrease(CurrentLevelID, 0);
        }

        // Example: a first pass with 2 stars gives firstPassCoins plus twoStarsCoins; with values
        // of 50 and 20 that is 70, or 140 under double coins. A tier of 0 adds nothing.
        switch (CurrentLevelStars)
        {
            case BRONZE_STARS_COUNT:
                coinsCurrentLevel += oneStarsCoins;
                break;
            case SILVER_STARS_COUNT:
                coinsCurrentLevel += twoStarsCoins;
                break;
            case GOLD_STARS_COUNT:
                coinsCurrentLevel += threeStarsCoins;
                break;
            default:
                break;
        }

        coinsCurrentLevel *= SingletonMonoBehaviour<StatisticsManager>.Instance.IsDoubleCoins ? 2 : 1;

        // previousBestScore keeps the value from before this run, and a negative stored value
        // means no record exists yet. In Company mode the first record is saved without setting
        // isBestScore. Otherwise a lower result wins: a previous 42 and a result of 38 store 38
        // and set isBestScore. In other modes, a missing record is saved and flagged as best.
        previousBestScore = SingletonMonoBehaviour<StatisticsManager>.Instance.GetBestLevelResult(CurrentLevelID);
        float bestScore = currentLevel.LevelResult;
        isBestScore = false;
        if (CurrentGameMode == GameMode.Company && previousBestScore < 0)
        {
            SingletonMonoBehaviour<StatisticsManager>.Instance.SetBestLevelResult(CurrentLevelID, currentLevel.LevelResult);
        }
        else
        {
            if (bestScore < previousBestScore || previousBestScore < 0)
            {
                SingletonMonoBehaviour<StatisticsManager>.Instance.SetBestLevelResult(CurrentLevelID, currentLevel.LevelResult);
                isBestScore = true;
            }
        }


        // The next pack is the one after the current pack in packs order. If the current pack is a
        // flatout pack, IndexOf returns -1, and index 0 then selects the first regular pack.
        nextLevelID = currentLevelsPack.GetNextLevelID(CurrentLevelID);
        nextLevelsPack = null;

        int index = packs.IndexOf(currentLevelsPack) + 1;
        if (index < packs.Count)
        {
            nextLevelsPack = packs[index];
        }

        {
            // Pack completion is recorded only on a first pass of the pack's last level, and
            // IsLevelPackPass limits it to once per pack. It sends an analytics event named
            // pack_finish_ plus the pack ID with the current Stars, reports the pack achievement
            // and sends a LEVEL_COMPLETE track event.
            if (starsOldOnLevel == 0 && string.IsNullOrEmpty(currentLevelsPack.GetNextLevelID(CurrentLevelID)))
            {
                string packKey = currentLevelsPack.PackId;
                if (!SingletonMonoBehaviour<StatisticsManager>.Instance.IsLevelPackPass(packKey))
                {
                    SingletonMonoBehaviour<StatisticsManager>.Instance.SetLevelPackPassStatus(packKey, true);
                    string achievmentKey = "pack_finish_" + packKey;
                    Dictionary<string, object> parameters = new Dictionary<string, object>();
                    parameters.Add("sum_stars", SingletonMonoBehaviour<StatisticsManager>.Instance.Stars);
                    Analytics.CustomEvent(achievmentKey, parameters);
                    RegisterPackAchievement(packKey);
                    SingletonMonoBehaviour<EventManager>.Instance.SendTrackEvent(EventKeys.LEVEL_COMPLETE, packKey);
                }
            }
        }
        // Unlocks the next level in the same pack: a negative star value becomes 0, and the open
        // status becomes 1 unless it is already 2, which is never lowered.
        if (!string.IsNullOrEmpty(nextLevelID))
        {
            if (SingletonMonoBehaviour<StatisticsManager>.Instance.GetStarsLevel(nextLevelID) < 0)
            {
                SingletonMonoBehaviour<StatisticsManager>.Instance.SetStarsLevel(nextLevelID, 0);
            }

            if (SingletonMonoBehaviour<StatisticsManager>.Instance.GetOpenStatusLevel(nextLevelID) != 2)
            {
                SingletonMonoBehaviour<StatisticsManager>.Instance.SetOpenStatusLevel(nextLevelID, 1);
            }
        }
        else
        {
            // At the end of a pack, nextLevelID is set to null when the next pack is open by stars
            // and its first level already has status 1 or 2; otherwise it stays as GetNextLevelID
            // returned it.
            if (nextLevelsPack != null && nextLevelsPack.IsStarsOpenPack)
            {
                List<string> levelsIDsPackNext = nextLevelsPack.LevelsIDsPack;
                if (levelsIDsPackNext != null && levelsIDsPackNext.Count > 0 && !string.IsNullOrEmpty(levelsIDsPackNext[0]))
                {
                    switch (SingletonMonoBehaviour<StatisticsManager>.Instance.GetOpenStatusLevel(levelsIDsPackNext[0]))
                    {
                        case 2:
                        case 1:
                            nextLevelID = null;
                            break;
                    }
                }
            }
        }

        if (currentLevel != null)
        {
            bool isWingsal = false;
            int gravityFallsIndex = 0;
            // Each OneWheel trick reports Monocycle progress once, so two such tricks report
            // twice; Armlees and GravityFalls tricks are only tallied here.
            foreach (Trick completedTrick in SingletonMonoBehaviour<TrickManager>.Instance.CompletedTricks)
            {
                switch (completedTrick.identifier)
                {
                    case TrickIdentifier.OneWheel:
                        SingletonMonoBehaviour<AchievmentsManager>.Instance.ReportProgressOnAchievment(AchievmentType.Monocycle);
                        break;
                    case TrickIdentifier.Armlees:
                        isWingsal = true;
                        break;
                    case TrickIdentifier.GravityFalls:
                        gravityFallsIndex++;
                        break;
                }
            }

            if (currentLevel.LevelCharacter != null)
            {
                // RealStuntman needs at least one Armlees trick and two GravityFalls tricks in the
                // same run.
                if (isWingsal && gravityFallsIndex >= 2)
                {
                    SingletonMonoBehaviour<AchievmentsManager>.Instance.ReportProgressOnAchievment(AchievmentType.RealStuntman);
                }
                if (currentLevel.LevelCharacter.MainRagdoll.IsHeadOff)
                {
                    SingletonMonoBehaviour<AchievmentsManager>.Instance.ReportProgressOnAchievment(AchievmentType.AlmostUnharmed);
                }
                // Burnout is reported when any FireParticles component sits under the character.
                if (currentLevel.LevelCharacter.GetComponentInChildren<FireParticles>() != null)
                {
                    SingletonMonoBehaviour<AchievmentsManager>.Instance.ReportProgressOnAchievment(AchievmentType.Burnout);
                }
            }
        }

        if (OnQALevelFinish != null)
        {
            OnQALevelFinish();
        }
        // The paid result screen is used only in the paid version when a paid chest is available;
        // every other case shows the regular result screen.
        if (SingletonMonoBehaviour<GameManager>.Instance.IsPayedVersion)
        {
            if (SingletonMonoBehaviour<ProposalManager>.Instance.IsPayedChestAvalaible)
            {
                GUIManager.ShowNextScreen(ScreenType.ResultPayed);
            }
            else
            {
                GUIManager.ShowNextScreen(ScreenType.Result);
            }
        }
        else
        {
            GUIManager.ShowNextScreen(ScreenType.Result);
        }
        if (OnLevelFinished != null)
        {
            // True only when the run raised Stars above the snapshot taken at the start of this
            // method.
            if (starsBeforeLevel < SingletonMonoBehaviour<StatisticsManager>.Instance.Stars)
            {
                OnLevelFinished(true);
            }
            else
            {
                OnLevelFinished(false);
            }
        }
    }
    #endregion

    #region private methods

    /// <summary>
    /// Maps finished pack IDs to achievements; IDs not listed report nothing. The strings must
    /// exactly match the PackId values coming from the pack CSV.
    /// </summary>
    private void RegisterPackAchievement(string packId)
    {
        switch (packId)
        {
            case "easy_city":
                SingletonMonoBehaviour<AchievmentsManager>.Instance.ReportProgressOnAchievment(AchievmentType.Beginner);
                break;
            case "killing_floors":
                SingletonMonoBehaviour<AchievmentsManager>.Instance.ReportProgressOnAchievment(AchievmentType.Pupil);
                break;
            case "junk_factory":
                SingletonMonoBehaviour<AchievmentsManager>.Instance.ReportProgressOnAchievment(AchievmentType.Intern);
                break;
            case "tokyo_race":
                SingletonMonoBehaviour<AchievmentsManager>.Instance.ReportProgressOnAchievment(AchievmentType.Master);
                break;
            case "wrong_street":
                SingletonMonoBehaviour<AchievmentsManager>.Instance.ReportProgressOnAchievment(AchievmentType.Champion);
                break;
            case "crash_site":
                SingletonMonoBehaviour<AchievmentsManager>.Instance.ReportProgressOnAchievment(AchievmentType.Godlike);
                break;
            case "minefild":
                SingletonMonoBehaviour<AchievmentsManager>.Instance.ReportProgressOnAchievment(AchievmentType.Hero);
                break;
            case "explosion_blvd":
                SingletonMonoBehaviour<AchievmentsManager>.Instance.ReportProgressOnAchievment(AchievmentType.Legend);
                break;
            case "massacre_fair":
                SingletonMonoBehaviour<AchievmentsManager>.Instance.ReportProgressOnAchievment(AchievmentType.Celebrity);
                break;
            case "parkour_zone":
                SingletonMonoBehaviour<AchievmentsManager>.Instance.ReportProgressOnAchievment(AchievmentType.Chief);
                break;
            case "guts_alley":
                SingletonMonoBehaviour<AchievmentsManager>.Instance.ReportProgressOnAchievment(AchievmentType.Lord);
                break;
            case "cruelty_drive":
                SingletonMonoBehaviour<AchievmentsManager>.Instance.ReportProgressOnAchievment(AchievmentType.Supreme);
                break;
            case "nightmare_corner":
                SingletonMonoBehaviour<AchievmentsManager>.Instance.ReportProgressOnAchievment(AchievmentType.Beast);
                break;
            case "death_underground":
                SingletonMonoBehaviour<AchievmentsManager>.Instance.ReportProgressOnAchievment(AchievmentType.Monstr);
                break;
            case "crazy_park":
                SingletonMonoBehaviour<AchievmentsManager>.Instance.ReportProgressOnAchievment(AchievmentType.Hellrider);
                break;
            case "horror_square":
                SingletonMonoBehaviour<AchievmentsManager>.Instance.ReportProgressOnAchievment(AchievmentType.Demon);
                break;
            case "explosion_area":
                SingletonMonoBehaviour<AchievmentsManager>.Instance.ReportProgressOnAchievment(AchievmentType.Butcher);
                break;
            case "demolition_city":
                SingletonMonoBehaviour<AchievmentsManager>.Instance.ReportProgressOnAchievment(AchievmentType.Devil);
                break;
        }
    }



    /// <summary>
    /// Passed to Level.InitLevel as the finish callback for Company levels; the multiplayer variant
    /// below is passed for Tutorial and Multiplayer levels.
    /// </summary>
    private void CallbackFinishLevel()
    {
        FinishLevel();
    }

    private void CallbackFinishMultiplayerLevel()
    {
        FinishMultiplayerLevel();
    }

    /// <summary>
    /// Builds the level across several frames, waiting for end of frame between steps: it loads and
    /// parses the level text, sets up or reuses the background, creates characters, initialises the
    /// level, resets the camera, places the characters, then hooks events and marks the level
    /// ready. CurrentLevelID is read again at each use, so it should stay unchanged while this
    /// runs.
    /// </summary>
    private IEnumerator CoroutineCreateLevel(Action callback)
    {
        isLevelCreating = true;

        yield return new WaitForEndOfFrame();

        // The attempt counter is raised before the level is even loaded, so every created level
        // counts as an attempt.
        SingletonMonoBehaviour<StatisticsManager>.Instance.IncreaseGlobalAttemptsLevel(CurrentLevelID);

        // Reloads the level text that Awake unloaded, from the level folder joined with the level
        // ID.
        TextAsset assetLevel = Resources.Load<TextAsset>(PathUtils.AppendPathComponent(FOLDER_DEFAULT_LEVELS, CurrentLevelID));
        if (assetLevel == null)
        {
            CustomDebug.LogError("assetLevel == null    " + CurrentLevelID);
        }

        currentLevel = SingletonMonoBehaviour<ResourceManager>.Instance.LoadLevel(assetLevel.text);

        // The background is rebuilt only when none exists or its type differs from the new level's
        // type; otherwise it is resized to the new level's width. In both cases the camera is
        // reset before the background work.
        bool isBackgroundChange = false;
        if (curBackground != null)
        {
            if (CurrentBackgroundType != curBackground.Type)
            {
                curBackground.DeinitBackground();
                Destroy(curBackground.gameObject);
                curBackground = null;
                isBackgroundChange = true;
            }
        }
        else
        {
            isBackgroundChange = true;
        }

        if (isBackgroundChange)
        {
            Background BackgroundPrefab = null;
            bool foundBackGround = CachedBackground.TryGetValue(CurrentBackgroundType, out BackgroundPrefab);
            if (foundBackGround)
            {
                SingletonMonoBehaviour<GameManager>.Instance.GameCamera.ResetCamera();
                curBackground = Instantiate(BackgroundPrefab);
                curBackground.InitBackround(currentLevel.LevelRect.size.x, SingletonMonoBehaviour<GameManager>.Instance.GameCamera);
            }
        }
        else
        {
            if (curBackground != null)
            {
                SingletonMonoBehaviour<GameManager>.Instance.GameCamera.ResetCamera();
                curBackground.ResizeBackround(currentLevel.LevelRect.size.x);
            }
        }
        yield return new WaitForEndOfFrame();

        if (currentLevel.GameMode == GameMode.Company)
        {
            // A Company level gets one local character, set to the stored upgrade level for its
            // character ID.
            Character newCharacter = SingletonMonoBehaviour<CharacterManager>.Instance.CreateCharacter(true);
            if (newCharacter != null)
            {
                newCharacter.MainRagdoll.SetCharacterUpgrade(SingletonMonoBehaviour<StatisticsManager>.Instance.GetCharacterUpgradeLevel(newCharacter.CharacterID));
            }

            yield return new WaitForEndOfFrame();

            currentLevel.InitLevel(curBackground, newCharacter, CallbackFinishLevel, null);
        }
        else
        {
            if (currentLevel.GameMode == GameMode.Tutorial)
            {
                // Builds one player object per room entry, with place numbers following list order
                // from 1. Every player starts without physics and driven by event animations; then
                // the local player, whose ConnectionID equals room.CurrentID, is switched to
                // physics and taken off event animations.
                var players = new List<MultiplayerPlayerBase>();
                var room = SingletonMonoBehaviour<MultiplayerGameManager>.Instance.Room;
                var usersInforms = room.PlayersInformations;
                for (int i = 0; i < usersInforms.Count; i++)
                {
                    MultiplayerUserInformation inform = usersInforms[i];
                    room.SetPlaceForce(inform.connectionID, i + 1);
                    Character newCharacter = SingletonMonoBehaviour<CharacterManager>.Instance.CreateCharacter(inform.characterID);
                    CustomDebug.Log("inform.connectionID:" + inform.connectionID + "  inform.characterID:" + inform.characterID);
                    var multiplayerCharacterGameObjecet = new GameObject("multiplayerPlayer:" + newCharacter.CharacterID);
                    // In this branch the RecordPlayer type is chosen when the multiplayer type is
                    // Tutorial; the Multiplayer branch below chooses it when the type is Record.
                    var typePlayer = SingletonMonoBehaviour<MultiplayerGameManager>.Instance.CurrentMultiplayerType == MultiplayerType.Tutorial ? typeof(RecordPlayer) : typeof(MultiplayerPlayer);
                    var multiplayerCharacter = multiplayerCharacterGameObjecet.AddComponent(typePlayer) as MultiplayerPlayerBase;
                    multiplayerCharacter.SetCharacter(inform.connectionID, newCharacter, inform.characterUpgradeLevel);
                    multiplayerCharacter.SetUsePhysics(false);
                    multiplayerCharacter.CurrentCharacter.UseEventsAnimations = true;
                    players.Add(multiplayerCharacter);
                }

                // List.Find returns null when no entry matches room.CurrentID.
                MultiplayerPlayerBase mainMultiplayerPlayer = players.Find(p => p.ConnectionID == room.CurrentID);
                mainMultiplayerPlayer.SetUsePhysics(true);
                mainMultiplayerPlayer.CurrentCharacter.UseEventsAnimations = false;
                CustomDebug.Log("room.CurrentID:" + room.CurrentID + "  characterID:" + mainMultiplayerPlayer.CurrentCharacter.CharacterID);

                yield return new WaitForEndOfFrame();

                currentLevel.InitLevel(curBackground, mainMultiplayerPlayer.CurrentCharacter, CallbackFinishMultiplayerLevel, players);
            }
            else
            {
                // A level in any mode other than Company, Tutorial or Multiplayer is not
                // initialised by this coroutine.
                if (currentLevel.GameMode == GameMode.Multiplayer)
                {
                    var players = new List<MultiplayerPlayerBase>();
                    var room = SingletonMonoBehaviour<MultiplayerGameManager>.Instance.Room;
                    var usersInforms = room.PlayersInformations;
                    for (int i = 0; i < usersInforms.Count; i++)
                    {
                        MultiplayerUserInformation inform = usersInforms[i];
                        room.SetPlaceForce(inform.connectionID, i + 1);
                        Character newCharacter = SingletonMonoBehaviour<CharacterManager>.Instance.CreateCharacter(inform.characterID);
                        CustomDebug.Log("inform.connectionID:" + inform.connectionID + "  inform.characterID:" + inform.characterID);
                        var multiplayerCharacterGameObjecet = new GameObject("multiplayerPlayer:" + newCharacter.CharacterID);
                        var typePlayer = SingletonMonoBehaviour<MultiplayerGameManager>.Instance.CurrentMultiplayerType == MultiplayerType.Record ? typeof(RecordPlayer) : typeof(MultiplayerPlayer);
                        var multiplayerCharacter = multiplayerCharacterGameObjecet.AddComponent(typePlayer) as MultiplayerPlayerBase;
                        multiplayerCharacter.SetCharacter(inform.connectionID, newCharacter, inform.characterUpgradeLevel);
                        multiplayerCharacter.SetUsePhysics(false);
                        multiplayerCharacter.CurrentCharacter.UseEventsAnimations = true;
                        players.Add(multiplayerCharacter);
                    }

                    MultiplayerPlayerBase mainMultiplayerPlayer = players.Find(p => p.ConnectionID == room.CurrentID);
                    mainMultiplayerPlayer.SetUsePhysics(true);
                    mainMultiplayerPlayer.CurrentCharacter.UseEventsAnimations = false;
                    CustomDebug.Log("room.CurrentID:" + room.CurrentID + "  characterID:" + mainMultiplayerPlayer.CurrentCharacter.CharacterID);

                    yield return new WaitForEndOfFrame();

                    currentLevel.InitLevel(curBackground, mainMultiplayerPlayer.CurrentCharacter, CallbackFinishMultiplayerLevel, players);
                }
            }
        }


        // The finished flag is reset only here, after characters exist, so during the first frames
        // of creation it keeps its value from the previous level.
        isLevelFinished = false;
        // The camera is reset, shown faded and updated once, and the background is forced to
        // update, all before the characters are placed.
        SingletonMonoBehaviour<GameManager>.Instance.GameCamera.ResetCamera();
        SingletonMonoBehaviour<GameManager>.Instance.GameCamera.ShowFadeImmediatly();
        SingletonMonoBehaviour<GameManager>.Instance.GameCamera.LateUpdateCamera(Time.deltaTime);
        if (curBackground != null)
        {
            curBackground.LateUpdateBackground(true);
        }

        yield return new WaitForEndOfFrame();

        currentLevel.SetCharacterStartPosition();

        // Hooked here and unhooked in ClearLevel before that level is released.
        currentLevel.OnLevelResultChange += CurrentLevel_OnLevelResultChange;
        currentLevel.OnLevelFinishTimerEnable += CurrentLevel_OnLevelFinishTimerEnable;
        currentLevel.OnLevelFinishTimerChange += CurrentLevel_OnLevelFinishTimerChange;

        Resources.UnloadAsset(assetLevel);
        // The callback runs after isReadyLevel is set but before isLevelCreating is cleared, so
        // IsManagerBusy is still true inside it; OnCreateLevel fires last.
        isReadyLevel = true;
        if (callback != null)
        {
            callback();
        }
        isLevelCreating = false;
        SingletonMonoBehaviour<AudioManager>.Instance.PlayAudioWithKey("StartLevel", (sound) =>
        {
            sound.Volume = 1.5f;
        });

        if (OnCreateLevel != null)
        {
            OnCreateLevel();
        }
    }

    /// <summary>
    /// One frame after ClearLevel, stops and deinitialises the level, frees the background only
    /// when withFreeMemory is set, and asks CharacterManager and ResourceManager to release the
    /// character and the level. currentLevel is nulled only after another frame, just before the
    /// callback runs.
    /// </summary>
    private IEnumerator CoroutineClearLevel(Action callback, bool withFreeMemory)
    {
        isLevelClearing = true;

        yield return new WaitForEndOfFrame();

        currentLevel.StopLevel();
        currentLevel.DeinitLevel();

        if (withFreeMemory)
        {
            if (curBackground != null)
            {
                curBackground.DeinitBackground();
                Destroy(curBackground.gameObject);
                curBackground = null;
            }
        }

        SingletonMonoBehaviour<CharacterManager>.Instance.DestroyCharacter(withFreeMemory);
        SingletonMonoBehaviour<ResourceManager>.Instance.UnloadLevel(currentLevel, withFreeMemory);
        yield return new WaitForEndOfFrame();

        currentLevel = null;
        if (callback != null)
        {
            callback();
        }
        isLevelClearing = false;
    }

	/// <summary>
	/// Only sets the flag; it does not call FinishLevel.
	/// </summary>
	void CompanyLevel_OnEnterFinishPlatform()
	{
		isLevelFinished = true;
	}

	void CurrentLevel_OnLevelResultChange(float levelResult)
	{
		if (OnLevelResultChange != null)
		{
			OnLevelResultChange(levelResult);
		}
	}

	void CurrentLevel_OnLevelFinishTimerEnable(bool result)
	{
		if (OnLevelFinishTimerEnable != null)
		{
			OnLevelFinishTimerEnable(result);
		}
	}

	void CurrentLevel_OnLevelFinishTimerChange(float time)
	{
		if (OnLevelFinishTimerChange != null)
		{
			OnLevelFinishTimerChange(time);
		}
	}

	/// <summary>
	/// Debug buttons: Open Content opens every shop character, gives every level open status 2 and
	/// opens all regular and flatout packs; Finish Level runs FinishLevel and is shown only while a
	/// level is ready.
	/// </summary>
	private void CustomGUI_OnDebugGUI()
	{
        if (GUI.Button(new Rect(Screen.width - 150, Screen.height * 0.5f - 300, 150, 150), "Open Content"))
		{
			List<StoreItemCharacter> characters = SingletonMonoBehaviour<ShopManager>.Instance.StoreItemsCharacters;
			for (int j = 0; j < characters.Count; j++)
			{
				characters[j].OpenShopItem();
			}
			for (int i = 0; i < levelsIDs.Count; i++)
			{
                SingletonMonoBehaviour<StatisticsManager>.Instance.SetOpenStatusLevel(levelsIDs[i], 2);
			}
			for (int i = 0; i < packs.Count; i++)
			{
				packs[i].IsAllOpenPack = true;
			}
			foreach (LevelsPack pack in flatoutPacks.Values)
			{
				pack.IsAllOpenPack = true;
			}
		}

        if (isReadyLevel && GUI.Button(new Rect(Screen.width - 100, Screen.height * 0.5f - 150, 100, 100), "Finish Level"))
		{

			FinishLevel();
		}
	}


	#endregion

}
