/*
 * Presents the character that ProposalManager currently offers as a free try, and lets the player
 * try it through a video, buy it with money or coins, or pick it outright. Show reads that
 * character once, fills the price labels and ability panel, spawns an idle animated copy of its
 * GUI prefab and picks which one of six button layouts is visible. Hide tears those pieces down
 * again. Button handlers are attached only while the object is enabled, and each one passes the
 * request to ProposalManager or the game managers, closing the popup only when the result is
 * successful. A static game-start subscription, held for the whole object lifetime, arms the
 * pointing hand hint.
 */
using UnityEngine;

public class TryPopup : GUIPopup {

    /// <summary>
    /// Each value maps to exactly one layouter, which SetPopupType turns on while it switches the
    /// other five off.
    /// </summary>
    private enum TryPopupType
    {
        MoneyVideo,
        Chose,
        BuyMonney,
        MonneyCoins,
        Coins,
        MoneyFreeTry,
    }

    [SerializeField]
    private tk2dUIItem buttonFree;

    [SerializeField]
    private tk2dUIItem[] buttonPayMoney;

    [SerializeField]
    private tk2dUIItem[] buttonPayCoins;

    [SerializeField]
    private tk2dUIItem buttonChoose;

    [SerializeField]
    private tk2dUIItem buttonVideo;

    [SerializeField]
    private Transform animationParent;
    
    [SerializeField]
    private GUILabelPrice[] labelsPriceMoney;

    [SerializeField]
    private tk2dTextMesh[] coinsPriceLabels;

    [SerializeField]
    private GUICharacterAbilities abilities;

    [SerializeField]
    private GUIHand handTry;

    [SerializeField]
    private GUILayouter layouterVipIcon;

    [SerializeField]
    private GUILayouter layouterBuyVideo;

    [SerializeField]
    private GUILayouter layouterChoose;

    [SerializeField]
    private GUILayouter layouterBuyMonney;

    [SerializeField]
    private GUILayouter layouterBuyCoinsBuyMonney;

    [SerializeField]
    private GUILayouter layouterBuyCoins;

    [SerializeField]
    private GUILayouter layouterBuyMoneyFreeTry;

    [SerializeField]
    private GUIControl noCoinsControl;

    /// <summary>
    /// Read in Show and kept until Hide, which also detaches its price handler; null when no offer
    /// exists or the popup is hidden.
    /// </summary>
    private StoreItemCharacter cachedFreeCharacter;

    /// <summary>
    /// Cloned from the matching GUI prefab in Show and destroyed in Hide, so at most one copy lives
    /// under animationParent per showing.
    /// </summary>
    private GUICharacter animationCharacter;

    /// <summary>
    /// Set true by each game start and false by the free, video, money and coin buttons, so the
    /// hand hint can show only until the player presses one of those buttons after the latest game
    /// start.
    /// </summary>
    private bool enableInteranlHand = false;

	/// <summary>
	/// Subscribed in Awake and released in OnDestroy rather than in OnEnable, so game starts are
	/// still seen while the popup is inactive.
	/// </summary>
	private void Awake () {
        GameManager.OnGameStart += GameManager_OnGameStart;
	}

    /// <summary>
    /// Each addition is paired with a removal in OnDisable, so repeated enable and disable cycles
    /// never leave a handler attached twice.
    /// </summary>
    protected override void OnEnable()
    {
        buttonFree.OnClick += ButtonFree_OnClick;
        buttonChoose.OnClick += ButtonChoose_OnClick;
        buttonVideo.OnClick += ButtonVideo_OnClick;
        for (int i = 0; i < buttonPayMoney.Length; i++)
        {
            buttonPayMoney[i].OnClick += ButtonPayMoney_OnClick;
        }
        for (int i = 0; i < buttonPayCoins.Length; i++)
        {
            buttonPayCoins[i].OnClick += ButtonPayCoins_OnClick;
        }
        

        base.OnEnable();
    }

    protected override void OnDisable()
    {
        buttonFree.OnClick -= ButtonFree_OnClick;
        buttonChoose.OnClick -= ButtonChoose_OnClick;
        buttonVideo.OnClick -= ButtonVideo_OnClick;
        for (int i = 0; i < buttonPayMoney.Length; i++)
        {
            buttonPayMoney[i].OnClick -= ButtonPayMoney_OnClick;
        }
        for (int i = 0; i < buttonPayCoins.Length; i++)
        {
            buttonPayCoins[i].OnClick -= ButtonPayCoins_OnClick;
        }

        base.OnDisable();
    }

    private void OnDestroy()
    {
        GameManager.OnGameStart -= GameManager_OnGameStart;
    }

    /// <summary>
    /// When ProposalManager has no free character, nothing is configured and the popup opens with
    /// the layouts and labels left over from the previous showing.
    /// </summary>
    public override void Show(System.Action<GUIControl> onFinished, bool immediately = false, float delay = 0, bool callInvokes = true)
    {
        cachedFreeCharacter = ProposalManager.Instance.CharacterFree;
        if (cachedFreeCharacter != null)
        {
            layouterVipIcon.gameObject.SetActive(cachedFreeCharacter.IsPremium);
            for (int i = 0; i < labelsPriceMoney.Length; i++)
            {
                labelsPriceMoney[i].SetPrice(cachedFreeCharacter.PriceString);
            }
            // Removed again in Hide; while the popup is open it keeps the money labels in step
            // with store price updates.
            cachedFreeCharacter.OnPriceChanged += CachedFreeCharacter_OnPriceChanged;

            // The prefab is matched by CharacterID; if none matches, no animated copy is made, and
            // SetAbilities below then receives null.
            GUICharacter characterPrefab = GUIManager.GUICharacters.Find(obj => obj.CharacterID == cachedFreeCharacter.CharacterID);
            if (characterPrefab != null)
            {
                animationCharacter = Instantiate(characterPrefab);
                // Parented and reset to zero position, unit scale and no rotation so the copy sits
                // exactly at animationParent, drawn on the popup sorting layer.
                animationCharacter.CachedTransform.parent = animationParent;
                animationCharacter.CachedTransform.localPosition = Vector3.zero;
                animationCharacter.CachedTransform.localScale = Vector3.one;
                animationCharacter.CachedTransform.localEulerAngles = Vector3.zero;
                animationCharacter.Sortinglayer = "GUI_Popup_Elements";
                animationCharacter.PlayIdleShort(true);
            }

            abilities.SetAbilities(characterPrefab);

            // The hint needs both the tutorial flag and a game start since the last
            // purchase-button press; otherwise any running hint is stopped.
            if (ProposalManager.Instance.IsRecommendedTutorialEnable && enableInteranlHand)
            {
                handTry.PlayPoint();
            }
            else
            {
                handTry.Stop();
            }

            for (int i = 0; i < coinsPriceLabels.Length; i++)
            {
                coinsPriceLabels[i].text = cachedFreeCharacter.PriceCoins.ToString();
            }

            // In the paid version the layout is money plus coins when the character can be bought
            // for coins, else money only. Otherwise it is the free-try layout when ProposalManager
            // marks the recommendation as free, else the video layout. For example, a free build
            // with IsRecommendedFree false shows the video layout.
            if (GameManager.Instance.IsPayedVersion)
            {
                if (cachedFreeCharacter.CanBuyForCoins)
                {
                    SetPopupType(TryPopupType.MonneyCoins);
                }
                else
                {
                    SetPopupType(TryPopupType.BuyMonney);
                }
            }
            else
            {
                if (ProposalManager.Instance.IsRecommendedFree)
                {
                    SetPopupType(TryPopupType.MoneyFreeTry);
                }
                else
                    SetPopupType(TryPopupType.MoneyVideo);
            }
            
            // Runs last, so a character that CanChoose always gets the choose layout, replacing
            // whichever buy layout was set above.
            if (cachedFreeCharacter.CanChoose)
            {
                SetPopupType(TryPopupType.Chose);
            }
        }

        base.Show(onFinished, immediately, delay, callInvokes);
    }

    /// <summary>
    /// Reverses Show: it destroys the animated copy, detaches the price handler and drops the
    /// cached character, so the next Show starts from the current ProposalManager offer.
    /// </summary>
    public override void Hide(System.Action<GUIControl> onFinished, bool immediately = false, float delay = 0, bool callInvokes = true)
    {
        if (animationCharacter)
        {
            Destroy(animationCharacter.gameObject);
        }
        animationCharacter = null;
        if (cachedFreeCharacter != null)
        {
			cachedFreeCharacter.OnPriceChanged -= CachedFreeCharacter_OnPriceChanged;
			cachedFreeCharacter = null;
        }

        base.Hide(onFinished, immediately, delay, callInvokes);
    }

    /// <summary>
    /// Exactly one of the six layouters ends up active for each enum value; a value outside the
    /// enum changes nothing.
    /// </summary>
    private void SetPopupType(TryPopupType type)
    {
        switch (type)
        {
            case TryPopupType.MoneyVideo:
                layouterBuyVideo.gameObject.SetActive(true);
                layouterChoose.gameObject.SetActive(false);
                layouterBuyMonney.gameObject.SetActive(false);
                layouterBuyCoinsBuyMonney.gameObject.SetActive(false);
                layouterBuyCoins.gameObject.SetActive(false);
                layouterBuyMoneyFreeTry.gameObject.SetActive(false);
                break;
            case TryPopupType.Chose:
                layouterBuyVideo.gameObject.SetActive(false);
                layouterChoose.gameObject.SetActive(true);
                layouterBuyMonney.gameObject.SetActive(false);
                layouterBuyCoinsBuyMonney.gameObject.SetActive(false);
                layouterBuyCoins.gameObject.SetActive(false);
                layouterBuyMoneyFreeTry.gameObject.SetActive(false);
                break;
            case TryPopupType.BuyMonney:
                layouterBuyVideo.gameObject.SetActive(false);
                layouterChoose.gameObject.SetActive(false);
                layouterBuyMonney.gameObject.SetActive(true);
                layouterBuyCoinsBuyMonney.gameObject.SetActive(false);
                layouterBuyCoins.gameObject.SetActive(false);
                layouterBuyMoneyFreeTry.gameObject.SetActive(false);
                break;
            case TryPopupType.MonneyCoins:
                layouterBuyVideo.gameObject.SetActive(false);
                layouterChoose.gameObject.SetActive(false);
                layouterBuyMonney.gameObject.SetActive(false);
                layouterBuyCoinsBuyMonney.gameObject.SetActive(true);
                layouterBuyCoins.gameObject.SetActive(false);
                layouterBuyMoneyFreeTry.gameObject.SetActive(false);
                break;
            case TryPopupType.Coins:
                layouterBuyVideo.gameObject.SetActive(false);
                layouterChoose.gameObject.SetActive(false);
                layouterBuyMonney.gameObject.SetActive(false);
                layouterBuyCoinsBuyMonney.gameObject.SetActive(false);
                layouterBuyCoins.gameObject.SetActive(true);
                layouterBuyMoneyFreeTry.gameObject.SetActive(false);
                break;
            case TryPopupType.MoneyFreeTry:
                layouterBuyVideo.gameObject.SetActive(false);
                layouterChoose.gameObject.SetActive(false);
                layouterBuyMonney.gameObject.SetActive(false);
                layouterBuyCoinsBuyMonney.gameObject.SetActive(false);
                layouterBuyCoins.gameObject.SetActive(false);
                layouterBuyMoneyFreeTry.gameObject.SetActive(true);
                break;
        }
    }

    /// <summary>
    /// Stops the hint until the next game start, then asks ProposalManager to grant the free try.
    /// </summary>
    private void ButtonFree_OnClick()
    {
        enableInteranlHand = false;
        handTry.Stop();
        AudioManager.Instance.PlaySingleAudioWithKey("ButtonPress2");
        ProposalManager.Instance.PopupFreeRecommendedCharacter((result) =>
        {
            // Hide runs first and clears cachedFreeCharacter, so the character used for analytics
            // is read again from ProposalManager.
            if (result)
            {
                Hide();
                StatisticsManager.Instance.IncreaseGlobalFreeTryLevel(LevelManager.Instance.CurrentLevelID);
                StoreItemCharacter freeCharacter = ProposalManager.Instance.CharacterFree;
                System.Collections.Generic.Dictionary<string, object> eventParameters = new System.Collections.Generic.Dictionary<string, object>();
                eventParameters.Add("name_of_level", LevelManager.Instance.CurrentLevelID);
                eventParameters.Add("char_name", freeCharacter.CharacterID);
                UnityEngine.Analytics.Analytics.CustomEvent("free_try_video", eventParameters);

                // The second event is named per character, for example ID hero gives
                // free_try_name_hero, and carries only the level as a parameter.
                string debugEventVideo = "free_try_name_" + freeCharacter.CharacterID;
                eventParameters = new System.Collections.Generic.Dictionary<string, object>();
                eventParameters.Add("name_of_level", LevelManager.Instance.CurrentLevelID);
                UnityEngine.Analytics.Analytics.CustomEvent(debugEventVideo, eventParameters);
            }
            else
            {
                // A failure is reported as a missing video when the advertising manager sees a
                // connection, and as no internet otherwise.
                if (AdvertisingManager.Instance.IsInternetAvailable)
                {
                    GUIManager.ShowPopup(PopupType.NoVideoAvailable);
                }
                else
                {
                    GUIManager.ShowPopup(PopupType.NoInternet);
                }
            }
        });
    }

    /// <summary>
    /// Picking skips any purchase: it switches the current character to the offered one, restarts
    /// the game and closes. With no offer, the click only plays the sound.
    /// </summary>
    private void ButtonChoose_OnClick()
    {
        AudioManager.Instance.PlaySingleAudioWithKey("ButtonPress2");
        StoreItemCharacter freeCharacter = ProposalManager.Instance.CharacterFree;
        if (freeCharacter != null)
        {
            CharacterManager.Instance.CurrentCharacterID = freeCharacter.CharacterID;
            GameManager.Instance.RestartGame();
            Hide();
        }        
    }

    /// <summary>
    /// The money purchase goes through ProposalManager; only a true result logs the event and
    /// closes, while a false result leaves the popup open.
    /// </summary>
    private void ButtonPayMoney_OnClick()
    {
        enableInteranlHand = false;
        handTry.Stop();
        AudioManager.Instance.PlaySingleAudioWithKey("ButtonPress2");
        ProposalManager.Instance.PopupBuyRecommendedCharacter((result) =>
        {
            if (result)
            {
                string debugEventBuyProposal = "free_try_name_buy_";
                System.Collections.Generic.Dictionary<string, object> eventParameters = new System.Collections.Generic.Dictionary<string, object>();
                eventParameters.Add("name_of_level", LevelManager.Instance.CurrentLevelID);
                UnityEngine.Analytics.Analytics.CustomEvent(debugEventBuyProposal, eventParameters);

                Hide();
            }
        });
    }

    /// <summary>
    /// Follows the same steps as ButtonFree_OnClick; both buttons request the same free try.
    /// </summary>
    private void ButtonVideo_OnClick()
    {
        enableInteranlHand = false;
        handTry.Stop();
        AudioManager.Instance.PlaySingleAudioWithKey("ButtonPress2");
        ProposalManager.Instance.PopupFreeRecommendedCharacter((result) => 
        {
            if (result)
            {
                Hide();
                StatisticsManager.Instance.IncreaseGlobalFreeTryLevel(LevelManager.Instance.CurrentLevelID);
                StoreItemCharacter freeCharacter = ProposalManager.Instance.CharacterFree;
                System.Collections.Generic.Dictionary<string, object> eventParameters = new System.Collections.Generic.Dictionary<string, object>();
                eventParameters.Add("name_of_level", LevelManager.Instance.CurrentLevelID);
                eventParameters.Add("char_name", freeCharacter.CharacterID);
                UnityEngine.Analytics.Analytics.CustomEvent("free_try_video", eventParameters);

                string debugEventVideo = "free_try_name_" + freeCharacter.CharacterID;
                eventParameters = new System.Collections.Generic.Dictionary<string, object>();
                eventParameters.Add("name_of_level", LevelManager.Instance.CurrentLevelID);
                UnityEngine.Analytics.Analytics.CustomEvent(debugEventVideo, eventParameters);
            }
            else
            {
                if (AdvertisingManager.Instance.IsInternetAvailable)
                {
                    GUIManager.ShowPopup(PopupType.NoVideoAvailable);
                }
                else
                {
                    GUIManager.ShowPopup(PopupType.NoInternet);
                }
            }
        }); 
    }

    /// <summary>
    /// Unlike the other buttons, the sound waits for the result: on success the press sound plays
    /// and the popup closes, and on failure a different sound plays and noCoinsControl is shown.
    /// </summary>
    private void ButtonPayCoins_OnClick()
    {
        enableInteranlHand = false;
        handTry.Stop();
        ProposalManager.Instance.PopupBuyRecommendedCharacterCoins((result) =>
        {
            if (result)
            {
                AudioManager.Instance.PlaySingleAudioWithKey("ButtonPress2");
                Hide();
            }
            else
            {
                AudioManager.Instance.PlaySingleAudioWithKey("ButtonPress3");
                noCoinsControl.Show();
            }
        });
    }

    /// <summary>
    /// Only the money labels follow price changes; the coin labels keep the value written in Show.
    /// </summary>
    private void CachedFreeCharacter_OnPriceChanged(StoreItem obj)
    {
        for (int i = 0; i < labelsPriceMoney.Length; i++)
        {
            labelsPriceMoney[i].SetPrice(obj.PriceString);
        }
    }

    /// <summary>
    /// Arms the hint for the next Show; see enableInteranlHand for when it is cleared.
    /// </summary>
    private void GameManager_OnGameStart()
    {
        this.enableInteranlHand = true;
    }
}
