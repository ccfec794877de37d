#region Using

using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

#endregion

/// <summary>
/// Base level. It owns the obstacle list, the background and the main character, and passes start,
/// stop, pause, resume, update and fixed update on to each of them. levelFinished is never set true
/// in this class; the finish countdown in UpdateLevel runs only once something else sets it.
/// </summary>
public class Level : MonoBehaviour
{
    #region Constants

    /// <summary>
    /// Уровень закрыт
    /// </summary>
    public const int CLOSE_LEVEL = 0;
    /// <summary>
    /// Нужно открыть уровень
    /// </summary>
    public const int NEED_OPEN_LEVEL = 1;
    /// <summary>
    /// Уровень открыт
    /// </summary>
    public const int OPEN_LEVEL = 2;

    /// <summary>
    /// Ширина коллайдеров, установленная за картой
    /// </summary>
    public const float COLLIDERS_WIDTH = 550.0f;
    /// <summary>
    /// Delay after level finish
    /// </summary>
    public const float Level_FINISH_DELAY = 2.7f;

    #endregion

    #region Variables

    [SerializeField]
    private GameMode gameMode;
    [SerializeField]
    private Rect levelRect;

    // callback level complete or early end
    private Action callbackFinishLevel;

    /// <summary>
    /// Ссылка на задник уровня
    /// </summary>
    private Background levelBackground;
    /// <summary>
    /// Ссылка на главного героя
    /// </summary>
    protected Character levelCharater;
    /// <summary>
    /// Ссылка на стартовую платфому
    /// </summary>
    protected StartPlatform levelStartPlatform;
    /// <summary>
    /// Ссылка на кэшоный транспорт
    /// </summary>
    private Transform cachedTransform;
    /// <summary>
    /// Объекты уровня
    /// </summary>
    private List<ObstacleBase> levelObjects = new List<ObstacleBase>();

    /// <summary>
    /// Текущий уровень инициализирован?
    /// </summary>
    protected bool isActiveLevel = false;
    /// <summary>
    /// Текущий таймер, отдалния с момента закрытия уровня
    /// </summary>
    protected float finishTimer = 0.0f;
    /// <summary>
    /// Таймер рестарта уровня
    /// </summary>
    protected float restartTimer = 0.0f;
    /// <summary>
    /// Задержка перед перезапуском game manager
    /// </summary>
    private float restartDelay = 2.0f;

    /// <summary>
    /// Уровень закрыт?
    /// </summary>
    protected bool levelFinished = false;
    /// <summary>
    /// Результат текущего уровня
    /// </summary>
    protected float levelResult = 0.0f;
    /// <summary>
    /// Stars count for current level
    /// </summary>
    protected int starsCount = 0;
    /// <summary>
    /// Coins count for current level
    /// </summary>
    protected int coinsCount = 0;
    /// <summary>
    /// Reward tricks count for current level
    /// </summary>
    protected int tricksReward = 0;

    /// <summary>
    /// Character out of screen
    /// </summary>
    private bool isCharacterOutOfScreen = false;
    /// <summary>
    /// Character fallen down?
    /// </summary>
    protected bool isCharacterFallen = false;

    /// <summary>
    /// Collider to check left camera bound
    /// </summary>
    private LevelCollisionListener leftListener;
    /// <summary>
    /// Collider to check right camera bound
    /// </summary>
    private LevelCollisionListener rightListener;
    /// <summary>
    /// Collider to check bottom camera bound
    /// </summary>
    private LevelCollisionListener bottomListener;

    /// <summary>
    /// Полезно для оптимизации задников. Каждый сектор должен содержать задник 
    /// с шириной в полтора раза больше, чем длина сектора. 
    /// Полезно для копирования задников
    /// </summary>
    [SerializeField]
    private float optimizeSectorWidth = 25.0f;
    /// <summary>
    /// Ссылки на всех кокурентов на этом уровне
    /// </summary>
    protected List<MultiplayerPlayerBase> playersList = new List<MultiplayerPlayerBase>();

    #endregion
    
    #region Events

    /// <summary>
    /// Вызывается при изменении текущего результата
    /// </summary>
    public event Action<float> OnLevelResultChange;

    /// <summary>
    /// Вызывается при запуске таймера финиша
    /// </summary>
    public event Action<bool> OnLevelFinishTimerEnable;
    /// <summary>
    /// Вызывается в момент обновления таймера финиша
    /// </summary>
    public event Action<float> OnLevelFinishTimerChange;

    #endregion

    #region Properties
    
    /// <summary>
    /// Уровень активен?
    /// </summary>
    public bool IsActiveLevel
    {
        get { return isActiveLevel; }
    }
    /// <summary>
    /// Уровень завершен?
    /// </summary>
    public bool IsLevelFinished
    {
        get { return levelFinished; }
    }
    /// <summary>
    /// Персонаж находится вне поля зрения?
    /// </summary>
    public bool IsCharacterOutOfScreen
    {
        get { return isCharacterOutOfScreen; }
        protected set { isCharacterOutOfScreen = value; }
    }

    /// <summary>
    /// Задержка перед перезапуском game manager
    /// </summary>
    public float RestartDelay
    {
        get { return restartDelay; }
        // Zero and negative values are ignored, and the previous delay stays.
        set
        {
            if (value > 0)
            {
                restartDelay = value;
            }
        }
    }
    /// <summary>
    /// Задержка перед вызовом callback
    /// </summary>
    public float FinithDelay
    {
        // Always the constant 2.7 s; only the getter exists.
        get { return Level_FINISH_DELAY; }
    }
    /// <summary>
    /// Game mode
    /// </summary>
    public GameMode GameMode
    {
        get { return gameMode; }
        set { gameMode = value; }
    }

    /// <summary>
    /// The base level has no medal thresholds and no best result, and reports 0 for all of them.
    /// </summary>
    public virtual float GoldResult
    {
        get { return 0.0f; }
    }
    public virtual float SilverResult
    {
        get { return 0.0f; }
    }
    public virtual float BronzeResult
    {
        get { return 0.0f; }
    }
    public virtual float BestUserResult
    {
        get { return 0.0f; }
    }
    /// <summary>
    /// Stars count for current level (for time level only).
    /// </summary>
    public virtual int StarsCount
    {
        get { return starsCount; }
    }
    /// <summary>
    /// Coins count for current level (for time level only).
    /// </summary>
    public virtual int CoinsCount
    {
        get { return coinsCount; }
    }
    /// <summary>
    /// Reward tricks count for current level (for find item level only).
    /// </summary>
    public virtual int TricksReward
    {
        get { return tricksReward; }
    }

    /// <summary>
    /// Является уровень обучающим? 
    /// Для таких уровней будет отключяться сненсор для GA
    /// </summary>
    public virtual bool IsTutorialLevel
    {
        get { return false; }
    }

    /// <summary>
    /// Результат за текущий уровень
    /// </summary>
    public virtual float LevelResult
    {
        get { return levelResult; }
        // Negative values and a repeat of the current value are ignored, so OnLevelResultChange
        // fires only on a real change to a non-negative result.
        set
        {
            if (levelResult != value && value >= 0.0f)
            {
                levelResult = value;
                if (OnLevelResultChange != null)
                {
                    OnLevelResultChange(value);
                }
            }
        }
    }

    /// <summary>
    /// Объекты на уровне
    /// </summary>
    public ObstacleBase[] LevelObjects
    {
        // Returns a new array on each call; changing it does not touch the level's list.
        get { return levelObjects.ToArray(); }
    }
    /// <summary>
    /// Levels rect in which objects can be located.
    /// </summary>
    public Rect LevelRect
    {
        // A side of 5 or less counts as unset, and a 5 by 5 rect at the origin is returned
        // instead. For example, a stored size of (4, 100) yields (0, 0, 5, 5).
        get
        {
            if (levelRect.size.x > 5.0f && levelRect.size.y > 5.0f)
            {
                return levelRect;
            }
            else
            {
                return new Rect(Vector2.zero, new Vector2(5.0f, 5.0f));
            }
        }
        set
        {
            // The value is compared and stored raw, without the getter's 5 by 5 fallback. The
            // boundary listeners exist only after this setter has run with a new value; a rect set
            // only in the inspector creates none.
            if (levelRect != value)
            {
                levelRect = value;

                // Each listener is created once and parented to the level. Later rect changes only
                // move its collider, so the handlers are subscribed once.
                if (leftListener == null)
                {
                    GameObject lObj = new GameObject("LeftListener");
                    leftListener = lObj.AddComponent<LevelCollisionListener>();

                    leftListener.transform.parent = CachedTransform;

                    leftListener.OnListenerExit += Listener_OnListenerExit;
                    leftListener.OnListenerEnter += Listener_OnListenerEnter;
                }

                if (rightListener == null)
                {
                    GameObject rObj = new GameObject("RightListener");
                    rightListener = rObj.AddComponent<LevelCollisionListener>();

					rightListener.transform.parent = CachedTransform;

                    rightListener.OnListenerExit += Listener_OnListenerExit;
                    rightListener.OnListenerEnter += Listener_OnListenerEnter;
                }

                if (bottomListener == null)
                {
                    GameObject dObj = new GameObject("BottomListener");
                    bottomListener = dObj.AddComponent<LevelCollisionListener>();

					bottomListener.transform.parent = CachedTransform;

                    bottomListener.OnListenerExit += Listener_OnListenerExit;
                    bottomListener.OnListenerEnter += Listener_OnListenerEnter;
                }

                // Left and right strips are 550 wide, just outside xMin and xMax. They start at y
                // = -550 whatever yMin is, and are 30 times the rect height tall. The bottom strip
                // lies under yMin, starts at x = -550 whatever xMin is, and spans the width plus
                // 550 on each side. For a rect (0, 0, 100, 20): left is (-550, -550, 550, 600),
                // right is (100, -550, 550, 600), bottom is (-550, -550, 1200, 550).
                leftListener.ColliderRect = new Rect(new Vector2(levelRect.xMin - COLLIDERS_WIDTH, -COLLIDERS_WIDTH), 
                    new Vector2(COLLIDERS_WIDTH, levelRect.height * 30.0f));
                rightListener.ColliderRect = new Rect(new Vector2(levelRect.xMax, -COLLIDERS_WIDTH), 
                    new Vector2(COLLIDERS_WIDTH, levelRect.height * 30.0f));

                bottomListener.ColliderRect = new Rect(new Vector2(-COLLIDERS_WIDTH, levelRect.yMin - COLLIDERS_WIDTH), 
                    new Vector2(levelRect.width + COLLIDERS_WIDTH * 2, COLLIDERS_WIDTH));
            }
        }
    }

    /// <summary>
    /// Ссылка на стартовый блок
    /// </summary>
    public StartPlatform LevelStartPlatform
    {
        get { return levelStartPlatform; }
    }
    /// <summary>
    /// Ссылка на главного героя
    /// </summary>
    public Character LevelCharacter
    {
        get { return levelCharater; }
    }
    /// <summary>
    /// Ссылки на всех мультиплеерщиков
    /// </summary>
    public List<MultiplayerPlayerBase> Players
    {
        get { return playersList; }
    }
    /// <summary>
    /// Ссылка на кэшируемый transform
    /// </summary>
    public Transform CachedTransform
    {
        get
        {
            if (cachedTransform == null)
            {
                cachedTransform = transform;
            }

            return cachedTransform;
        }
    }

    #endregion

    #region Public Methods

    /// <summary>
    /// Устанавливает ссылку на главного героя
    /// </summary>
    /// <param name="character"></param>
    public virtual void SetMainCharacter(Character character)
    {
        // Without a game camera, the character is not stored either, and the previous reference
        // stays.
        CameraController gameCamera = GameManager.Instance.GameCamera;
        if (character != null && gameCamera != null)
        {
            levelCharater = character;
            gameCamera.FollowRigid = levelCharater.FollowRigid;
        }
    }

    /// <summary>
    /// Инициализация встроенного уровня (Ссылка на разлогинового героя)
    /// </summary>
    /// <param name="newBack">Задний фон уровня</param>
    /// <param name="callback">Метод, вызываемый в момент, когда все герои деактивированы</param>
    /// <param name="players">Ссылки на всех игроков для загрузки мультиплеерного режима</param>
    public virtual void InitLevel(Background newBack, Character character, Action callback, List<MultiplayerPlayerBase> players = null)
    {
        // Linking looks obstacles up by UID in levelObjects, so obstacles must be added through
        // AddLevelObject before this call.
        LinkButtons();
        LinkObjects();

        CameraController gameCamera = GameManager.Instance.GameCamera;
        if (gameCamera != null)
        {
            gameCamera.SetDefaultZoom();
            gameCamera.CurLevel = this;
        }
        
        // A non-null character needs levelStartPlatform. It is set only when a StartPlatform is
        // added through AddLevelObject.
        if (character != null)
        {
            character.CachedTransform.parent = CachedTransform;
            character.CachedTransform.position = levelStartPlatform.CachedTransform.position;
            character.InitCharacter();
        }
        SetMainCharacter(character);

        if (newBack != null)
        {
            levelBackground = newBack;
            levelBackground.CachedTransform.parent = CachedTransform;
            // Anchored at the lower left corner of LevelRect, which falls back to the 5 by 5 rect
            // when unset.
            levelBackground.CachedTransform.position = new Vector3(LevelRect.xMin, LevelRect.yMin, 0.0f);
            levelBackground.CachedTransform.eulerAngles = Vector3.zero;
        }

        for (int i = 0, icount = levelObjects.Count; i < icount; i++)
        {
            ObstacleBase obstacle = levelObjects[i];
            if (obstacle != null)
            {
                obstacle.Init(this);
            }
        }
        
        // restartTimer and isActiveLevel are left as they are; the level becomes active only in
        // StartLevel.
        levelResult = 0.0f;
        finishTimer = 0.0f;
        levelFinished = false;
        isCharacterOutOfScreen = false;
        isCharacterFallen = false;

        // Stored last. UpdateLevel calls it once and then clears it.
        callbackFinishLevel = callback;
    }
    /// <summary>
    /// Деинициализация уровня
    /// </summary>
    public virtual void DeinitLevel()
    {
        CameraController gameCamera = GameManager.Instance.GameCamera;
        if (gameCamera != null)
        {
            gameCamera.SetDefaultZoom();
            gameCamera.CurLevel = null;
            gameCamera.FollowRigid = null;
        }

        // переносим в ставший везде задник в кэш
        if (levelBackground != null)
        {
            // Detached so the background is not destroyed together with the level object.
            levelBackground.CachedTransform.SetParent(null);
        }

        DeinitCharacter();
    }

    /// <summary>
    /// Запуск встроенного уровня 
    /// </summary>
    public virtual void StartLevel()
    {
        string levelID = LevelManager.Instance.CurrentLevelID;
        int attempts = StatisticsManager.Instance.GetLevelAttemptsWithoutStarsIncrease(levelID);
        // After three or more attempts on a level that does not have three stars, the attempt
        // counter starts again from zero.
        if (attempts >= 3 &&
            StatisticsManager.Instance.GetStarsLevel(levelID) != 3)
        {
            StatisticsManager.Instance.SetLevelAttemptsWithoutStarsIncrease(levelID, 0);
        }

        if (levelBackground != null)
        {
            levelBackground.StartBackground();
        }

        for (int i = 0, icount = levelObjects.Count; i < icount; i++)
        {
            ObstacleBase obstacle = levelObjects[i];
            if (obstacle != null)
            {
                obstacle.StartObject();
            }
        }
        
        StartCharacter();
        isActiveLevel = true;

        AudioManager.Instance.UnMuteInGameSonds();
    }
    /// <summary>
    /// Остановка встроенного уровня
    /// </summary>
    public virtual void StopLevel()
    {
        // Cleared first, so from here on UpdateLevel counts restartTimer toward RestartDelay.
        isActiveLevel = false;
        
        if (levelBackground != null)
        {
            levelBackground.StopBackground();
        }

        for (int i = 0; i < levelObjects.Count; i++)
        {
            ObstacleBase obstacle = levelObjects[i];
            if (obstacle != null)
            {
                obstacle.StopObject();
            }
        }

        StopCharacter();

        AudioManager.Instance.MuteInGameSonds();
    }

    /// <summary>
    /// Общий апдейт всех препятствий
    /// </summary>
    /// <param name="deltaTime">Дельта времени</param>
    public virtual void UpdateObstacles(float deltaTime)
    {
        // The count is read once, so obstacles added during the loop are not updated until the
        // next call.
        for (int i = 0, icount = levelObjects.Count; i < icount; i++)
        {
            ObstacleBase curObst = levelObjects[i];
            if (curObst != null)
            {
                curObst.BaseUpdate(deltaTime);
            }
        }
    }
    /// <summary>
    /// Общий физический апдейт всех препятствий
    /// </summary>
    /// <param name="deltaTime">Дельта времени</param>
    public virtual void FixedUpdateObstacles(float deltaTime)
    {
        for (int i = 0, icount = levelObjects.Count; i < icount; i++)
        {
            ObstacleBase curObst = levelObjects[i];
            if (curObst != null)
            {
                curObst.BaseFixedUpdate(deltaTime);
            }
        }
    }

    /// <summary>
    /// Апдейт уровня
    /// </summary>
    /// <param name="deltaTime"></param>
    public virtual void UpdateLevel(float deltaTime)
    {
        // отправка апдейта кадра в задник
        if (levelBackground != null)
        {
            levelBackground.UpdateBackground(deltaTime);
        }

        UpdateObstacles(deltaTime);
        UpdateCharacter(deltaTime);

        // если уровень завершен - запускаем таймер обработки финишера
        if (levelFinished)
        {
            // The countdown keeps growing after the callback. The callback and StopCharacter run
            // only once, because the callback is cleared. With 2.7 s at 60 updates per second,
            // this is about the 162nd update after finishing.
            finishTimer += deltaTime;
            if (finishTimer >= FinithDelay)
            {
                if (callbackFinishLevel != null)
                {
                    callbackFinishLevel();
                    callbackFinishLevel = null;

                    StopCharacter();
                }
            }
        }
        else
        {
            finishTimer = 0.0f;
        }

        // таймер ожидания рестарта уровня
        if (!isActiveLevel)
        {
            // restartTimer is cleared only while the level is active. Once RestartDelay has
            // passed, RestartGame is called on each following update until the level is active
            // again. A level starts inactive, so this also counts before StartLevel.
            restartTimer += deltaTime;
            if (restartTimer > RestartDelay)
            {
                GameManager.Instance.RestartGame();
            }
        }
        else
        {
            restartTimer = 0.0f;
        }
    }

    /// <summary>
    /// Физический апдейт уровня
    /// </summary>
    /// <param name="deltaTime"></param>
    public virtual void FixedUpdateLevel(float deltaTime)
    {
        FixedUpdateObstacles(deltaTime);
        FixedUpdateCharacter(deltaTime);
    }

    /// <summary>
    /// Поставить уровень на паузу
    /// </summary>
    public virtual void PauseLevel()
    {
        // Pause stops the background with the same call StopLevel uses, and ResumeLevel restarts
        // it with StartBackground.
        if (levelBackground != null)
        {
            levelBackground.StopBackground();
        }

        for (int i = 0, icount = levelObjects.Count; i < icount; i++)
        {
            ObstacleBase curObst = levelObjects[i];
            if (curObst != null)
            {
                curObst.PauseObject();
            }
        }

        PauseCharacter();
    }

    /// <summary>
    /// Снять уровень с паузы
    /// </summary>
    public virtual void ResumeLevel()
    {
        if (levelBackground != null)
        {
            levelBackground.StartBackground();
        }

        for (int i = 0, icount = levelObjects.Count; i < icount; i++)
        {
            ObstacleBase curObst = levelObjects[i];
            if (curObst != null)
            {
                curObst.Resumebject();
            }
        }

        ResumeCharacter();
    }
    
    /// <summary>
    /// Добавление препятствия в массив obstacle и присвоить ему parent
    /// </summary>
    /// <param name="obstacle"></param>
    /// <param name="position"></param>
    public virtual void AddLevelObject(ObstacleBase obstacle, Vector3 position = new Vector3())
    {
        if (obstacle != null)
        {
            // position is local to the level. Duplicates are not checked, and the last
            // StartPlatform added becomes the start platform.
            obstacle.CachedTransform.parent = CachedTransform;
            obstacle.CachedTransform.localPosition = position;

            levelObjects.Add(obstacle);

            if (obstacle is StartPlatform)
            {
                levelStartPlatform = obstacle as StartPlatform;
            }
        }
    }
    /// <summary>
    /// Удалить препятствие из массива obstacle
    /// </summary>
    /// <param name="obj"></param>
    public void RemoveLevelObject(ObstacleBase obj)
    {
        // Only the first occurrence is removed. The object stays parented to the level, and it
        // remains the start platform if it was one.
        if (levelObjects.Contains(obj))
        {
            levelObjects.Remove(obj);
        }
    }

    /// <summary>
    /// Перемещает персонажа к стартовому блоку
    /// </summary>
    public virtual void SetCharacterStartPosition()
    {
        // Both the character and the start platform must already be set.
        levelCharater.CachedTransform.position = levelStartPlatform.CachedTransform.position;
    }

    #endregion

    #region Character

    /// <summary>
    /// Метод, выполняемый в момент деинициализации главного героя
    /// </summary>
    protected virtual void DeinitCharacter()
    {
        if (levelCharater != null)
        {
            levelCharater.DeinitCharacter();
        }
    }
    /// <summary>
    /// Метод, выполняемый в момент запуска главного героя
    /// </summary> 
    protected virtual void StartCharacter()
    {
        if (levelCharater != null)
        {
            levelCharater.StartCharacter();
        }
    }
    /// <summary>
    /// Метод, выполняемый в момент остановки главного героя
    /// </summary> 
    protected virtual void StopCharacter()
    {
        if (levelCharater != null)
        {
            levelCharater.StopCharacter();
        }
    }
    /// <summary>
    /// Метод, выполняемый в момент постановки на паузу главного героя
    /// </summary> 
    protected virtual void PauseCharacter()
    {
        if (levelCharater != null)
        {
            levelCharater.PauseCharacter();
        }
    }
    /// <summary>
    /// Метод, выполняемый в момент снятия с паузы главного героя
    /// </summary> 
    public virtual void ResumeCharacter()
    {
        if (levelCharater != null)
        {
            levelCharater.ResumeCharacter();
        }
    }

    /// <summary>
    /// Метод, выполняемый в Update для главного героя
    /// </summary>
    /// <param name="deltaTime"></param>
    protected virtual void UpdateCharacter(float deltaTime)
    {
        if (levelCharater != null)
        {
            levelCharater.UpdateCharacter(deltaTime);
        }
    }
    /// <summary>
    /// Метод, выполняемый в FixedUpdate для главного героя
    /// </summary>
    /// <param name="deltaTime"></param>
    protected virtual void FixedUpdateCharacter(float deltaTime)
    {
        if (levelCharater != null)
        {
            levelCharater.FixedUpdateCharacter(deltaTime);
        }
    }

    /// <summary>
    /// Вызывается в момент падения игрока
    /// </summary>
    protected virtual void CharacterFell()
    {

    }

    #endregion

    #region FinishTimer

    /// <summary>
    /// Показывает отсчет до перезапуска уровня
    /// </summary>
    protected void ShowFinishTimer()
    {
        // These events are raised only when something has subscribed.
        if (OnLevelFinishTimerEnable != null)
        {
            OnLevelFinishTimerEnable(true);
        }
    }

    /// <summary>
    /// Скрывает отсчет до перезапуска уровня
    /// </summary>
    protected void HideFinishTimer()
    {
        if (OnLevelFinishTimerEnable != null)
        {
            OnLevelFinishTimerEnable(false);
        }
    }

    /// <summary>
    /// Обновляет значение текущего отсчета до перезапуска уровня
    /// </summary>
    /// <param name="time"></param>
    protected void ChangeFinishTimer(float time)
    {
        if (OnLevelFinishTimerChange != null)
        {
            OnLevelFinishTimerChange(time);
        }
    }
    
    #endregion
    
    #region Employees

    /// <summary>
    /// Связывается TriggerBase с помощью UID и добавляет в ссылки на кнопку
    /// </summary>
    private void LinkButtons()
    {
        // Each trigger's previous links are cleared and rebuilt from its serialized UIDs. When no
        // obstacle matches a UID, Find yields null and that is passed on.
        List<TriggerBase> buttons = new List<TriggerBase>();
        GetComponentsInChildren(buttons);
        for (int i = 0; i < buttons.Count; i++)
        {
            TriggerBase curButton = buttons[i];
            if (curButton != null)
            {
                curButton.ClearLinkedObjects();

                List<Guid> uids = curButton.SerializedUIDs;
                if (uids != null)
                {
                    for (int n = 0; n < uids.Count; n++)
                    {
                        curButton.AddLinkedObject(levelObjects.Find((obj) => { return obj.UID == uids[n]; }));
                    }
                }
            }
        }
    }

    /// <summary>
    /// Связывается препятствия с помощью UID и добавляет в ссылки на друг друга
    /// </summary>
    private void LinkObjects()
    {
        List<Link> linkList = new List<Link>();
        GetComponentsInChildren(linkList);
        for (int i = 0; i < linkList.Count; i++)
        {
            Link curLink = linkList[i];
            if (curLink != null)
            {
                // A failed link is only logged, and initialization continues.
                if (!curLink.LinkedObjects(levelObjects))
                {
                    CustomDebug.Log(curLink.name + " Error link Objects");
                }
            }
        }
    }

    /// <summary>
    /// Started once per boundary entry of the main body, so several can run at once. Finished and
    /// fallen are checked before the 0.2 s wait; isCharacterFallen is checked again after it.
    /// </summary>
    private IEnumerator CheckCharacterPosition(LevelCollisionListener listener, Collider2D collider)
    {
		if (!IsLevelFinished && !isCharacterFallen)
		{
			yield return new WaitForSeconds(0.2f);

			CharacterPart part = collider.gameObject.GetComponent<CharacterPart>();
			// Rect.Contains on a Vector3 tests only x and y.
			if (!LevelRect.Contains(part.CachedTransform.position))
			{
				IsCharacterOutOfScreen = true;

				if (!isCharacterFallen)
				{
					// Если коллайдер не контактирует с левой и правой границей
					if (listener != leftListener && listener != rightListener)
					{
                        // Only a listener other than left or right marks a fall. Leaving past a
                        // side edge just sets the out-of-screen flag, which
                        // Listener_OnListenerExit can clear.
                        isCharacterFallen = true;
                        Character character = collider.gameObject.GetComponentInParent<Character>();
						// если игрок был в фокусе камеры, то убираем его из фокуса, так как он уже за пределами игровой зоны

						CameraController gameCamera = GameManager.Instance.GameCamera;
						// Follow is dropped whether the camera tracks this part or the character's
						// own follow body.
						if (gameCamera.FollowRigid == part.Body || gameCamera.FollowRigid == character.FollowRigid)
						{
							gameCamera.FollowRigid = null;
						}

						// The effect, the sounds and CharacterFell run only when the character was
						// not exploded; the fall flag is set either way.
						if (!LevelManager.Instance.IsCharacterExploded)
						{
							string particleName = "FX_Blood_explore_2";
							// The default effect is replaced for two ragdoll types.
							switch (part.CachedRagdoll.CharacterRagdollType)
							{
			                    case CharacterRagdollType.Ahab:
									particleName = "FX_Hydrant_geyser_0";
			                        break;
			                    case CharacterRagdollType.Terminator:
									particleName = "FX_Explosion_car";
			                        break;
							}

			                // Placed at the main body's x and the bottom edge of the camera view,
			                // and parented to the level.
			                ParticleSystemManager.Instance.PlaySystemOnce(particleName, 
                                new Vector3(character.MainRagdoll.Body.transform.position.x,
                                    GameManager.Instance.GameCamera.CameraRect.yMin, 0.0f), 
                                Quaternion.identity, CachedTransform, TransformMode.World);
							
							AudioManager.Instance.PlayAudioWithKey("BodyBrake", null);
							AudioManager.Instance.PlayAudioWithKey("BloodFontain1", null);
							CharacterFell();
						}
					}
				}
			}
		}
    }
    
    #endregion

    #region Listeners

	private void Listener_OnListenerEnter(LevelCollisionListener listener, Collider2D collider)
	{
		if (!IsLevelFinished && !isCharacterFallen)
		{
			CharacterPart part = collider.gameObject.GetComponent<CharacterPart>();
			// Only the body part of the main character ragdoll that belongs to this level's
			// character is tracked.
			if (part != null && part.PartType == CharacterPartType.Body &&
				part.CachedRagdoll != null && part.CachedRagdoll.Type == RagdollType.MainCharacter &&
				part.gameObject.GetComponentInParent<Character>() == this.levelCharater)
			{
				StartCoroutine(CheckCharacterPosition(listener, collider));
			}
		}
    }

	private void Listener_OnListenerExit(LevelCollisionListener listener, Collider2D collider)
	{
		if (!isCharacterFallen && IsCharacterOutOfScreen)
		{
			CharacterPart part = collider.gameObject.GetComponent<CharacterPart>();
			if (part != null && part.PartType == CharacterPartType.Body &&
				part.CachedRagdoll != null && part.CachedRagdoll.Type == RagdollType.MainCharacter)
			{
				// The out-of-screen flag clears only once the body is back inside LevelRect.
				// Camera follow is restored only if nothing else is being followed.
				if (LevelRect.Contains(part.Body.transform.position))
				{
					if (GameManager.Instance.GameCamera.FollowRigid == null)
					{
						GameManager.Instance.GameCamera.FollowRigid = part.Body;
					}

					IsCharacterOutOfScreen = false;
				}
			}
		}
	}

	#endregion
}
