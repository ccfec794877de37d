/*
 * Drives the starter pack purchase popup. On show it fills the price labels from the discounted
 * and full-price starter offers, clones three character previews under fixed transforms, and hides
 * the button, buy and character sub-controls. Either buy button disables input and calls Buy on
 * the discounted offer. Success runs the open sequence (show animation, coin effect, then the
 * choose buttons) and re-enables input about 1.9 seconds later; failure re-enables it at once.
 * Choosing a character works only once the offer reports Bought; it sets the current character and
 * hides the popup, which destroys every spawned effect and preview.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Spine;
using Spine.Unity;
using UnityEngine;
using UnityEngine.Analytics;
using Event = Spine.Event;

/// <summary>
/// Popup предложения покупки Стартового пака
/// </summary>
public class StarterPackPopup : GUIPopup
{
	#region Fields

	[SerializeField]
	private tk2dUIItem buyButton = null;
	
	[SerializeField]
	private tk2dUIItem buyButtonDiscount = null;
	
	[SerializeField]
	private tk2dUIItem chooseLeftButton = null;

	[SerializeField]
	private tk2dUIItem chooseMiddleLeftButton = null;

	[SerializeField]
	private tk2dUIItem chooseMiddleRightButton = null;

	[SerializeField]
	private tk2dUIItem chooseLeftCardButton = null;

	[SerializeField]
	private tk2dUIItem chooseMiddleLeftCardButton = null;

	[SerializeField]
	private tk2dUIItem chooseMiddleRightCardButton = null;

	[SerializeField]
	private GUILabelPrice priceLabel = null;

	[SerializeField]
	private GUILabelPrice discountLabel = null;

	[SerializeField]
	private GUILabelPrice discountOldPriceLabel = null;

	[SerializeField]
	private tk2dTextMesh coinsGetLabel = null;

	[SerializeField]
	private tk2dTextMesh middleLeftCharacterNameLabel = null;

	[SerializeField]
	private tk2dTextMesh middleRightCharacterNameLabel = null;

	[SerializeField]
	private tk2dTextMesh secretCharacterNameLabel = null;

	[SerializeField]
	private Transform middleLeftCharacterTransform = null;

	[SerializeField]
	private Transform middleRightCharacterTransform = null;

	[SerializeField]
	private Transform secretCharacterTransform = null;

	[SerializeField]
	private GUIControl buttonsControl = null;

	[SerializeField]
	private GUIControl buyButtonControl = null;

	[SerializeField]
	private GUIControl characterControl = null;

	[SerializeField]
	private Transform coinsEffectTransform = null;

	[SerializeField]
	private SkeletonAnimation secretCharacterCardAnimation = null;

	/// <summary>
	/// Names of animations in the secret card's skeleton data; CachedAnimationIdle and
	/// CachedAnimationIdleShort resolve them lazily.
	/// </summary>
	[SerializeField, SpineAnimation(dataField = "secretCharacterCardAnimation")]
	private string animationIdle;

	[SerializeField, SpineAnimation(dataField = "secretCharacterCardAnimation")]
	private string animationShow;

	/// <summary>
	/// Names of events raised by the card's animation state.
	/// SecretCharacterCardAnimation_State_Event compares each incoming event's data with the
	/// EventData looked up from these names.
	/// </summary>
	[SerializeField, SpineEvent(dataField = "secretCharacterCardAnimation")]
	private string nameEventStartShow;

	[SerializeField, SpineEvent(dataField = "secretCharacterCardAnimation")]
	private string nameEventEndShow;

	/// <summary>
	/// Filled lazily by the matching properties. A null lookup result is not cached, so the search
	/// repeats on the next access.
	/// </summary>
	private StoreItemOfferStarterPack cachedStoreOfferStarterPack = null;
	private StoreItemOfferStarterPack cachedStoreOfferStarterPackFull = null;

	/// <summary>
	/// Preview instances created in Show and destroyed in Hide; each stays null when nothing is
	/// shown or its template lookup failed.
	/// </summary>
	private GUICharacter secretCharacter = null;
	private GUICharacter middleLeftCharacter = null;
	private GUICharacter middleRightCharacter = null;

	/// <summary>
	/// Effects spawned during the open sequence. Update steps them manually and Hide destroys them.
	/// </summary>
	private ParticleSystemHandler coinsEffect = null;
	private ParticleSystemHandler openCardEffect = null;

	private Spine.Animation cachedAnimationIdle = null;
	private Spine.Animation cachedAnimationShow = null;

	private Spine.EventData cachedEventStartShow = null;
	private Spine.EventData cachedEventEndShow = null;
	
	#endregion

	#region Properties & Indexers
	
	/// <summary>
	/// Looks up the event by name on first use and caches it. The event handler compares e.Data
	/// with this object.
	/// </summary>
	public Spine.EventData CachedEventStartShow
	{
		get
		{
			if (cachedEventStartShow == null)
			{
				cachedEventStartShow = secretCharacterCardAnimation.Skeleton.Data.FindEvent(nameEventStartShow);
			}

			return cachedEventStartShow;
		}
	}

	public Spine.EventData CachedEventEndShow
	{
		get
		{
			if (cachedEventEndShow == null)
			{
				cachedEventEndShow = secretCharacterCardAnimation.Skeleton.Data.FindEvent(nameEventEndShow);
			}

			return cachedEventEndShow;
		}
	}

	private Spine.Animation CachedAnimationIdle
	{
		get
		{
			if (cachedAnimationIdle == null)
			{
				cachedAnimationIdle = secretCharacterCardAnimation.Skeleton.Data.FindAnimation(animationIdle);
			}

			return cachedAnimationIdle;
		}
	}

	/// <summary>
	/// Resolves and caches the animation named by animationShow, which OpenStarterPack plays once
	/// to reveal the card.
	/// </summary>
	private Spine.Animation CachedAnimationIdleShort
	{
		get
		{
			if (cachedAnimationShow == null)
			{
				cachedAnimationShow = secretCharacterCardAnimation.Skeleton.Data.FindAnimation(animationShow);
			}

			return cachedAnimationShow;
		}
	}

	/// <summary>
	/// First full-price shop offer of type Starter; its price becomes the crossed-out old price.
	/// The as cast yields null if that offer is of another class.
	/// </summary>
	private StoreItemOfferStarterPack CachedStoreOfferStarterPackFull
	{
		get
		{
			if (cachedStoreOfferStarterPackFull == null)
			{
				cachedStoreOfferStarterPackFull = SingletonMonoBehaviour<ShopManager>.Instance.StoreItemsOffersFullPrice.Find((obj) => obj.TypeOffer == OfferType.Starter) as StoreItemOfferStarterPack;
			}
			
			return cachedStoreOfferStarterPackFull;
		}
	}

	/// <summary>
	/// The discounted offer comes from ProposalManager. Purchases, the coin count and the character
	/// items are all read from it.
	/// </summary>
	private StoreItemOfferStarterPack CachedStoreOfferStarterPack
	{
		get
		{
			if (cachedStoreOfferStarterPack == null)
			{
				cachedStoreOfferStarterPack = SingletonMonoBehaviour<ProposalManager>.Instance.CachedOfferStarterPack as StoreItemOfferStarterPack;
			}
			
			return cachedStoreOfferStarterPack;
		}
	}

	#endregion

	#region Methods

	/// <summary>
	/// Subscribes handlers for both buy buttons, the three choose buttons and their card twins,
	/// price changes on both offers, and card animation events. OnDisable removes the same set, so
	/// re-enabling does not subscribe twice.
	/// </summary>
	protected override void OnEnable()
	{
		base.OnEnable();

		buyButton.OnClick += BuyButton_OnClick;
		buyButtonDiscount.OnClick += BuyButtonDiscount_OnClick;

		chooseLeftButton.OnClick += ChooseLeftButton_OnClick;
		chooseMiddleLeftButton.OnClick += ChooseMiddleLeftButton_OnClick;
		chooseMiddleRightButton.OnClick += ChooseMiddleRightButton_OnClick;

		chooseLeftCardButton.OnClick += ChooseLeftButton_OnClick;
		chooseMiddleLeftCardButton.OnClick += ChooseMiddleLeftButton_OnClick;
		chooseMiddleRightCardButton.OnClick += ChooseMiddleRightButton_OnClick;

		if (CachedStoreOfferStarterPack != null)
		{
			CachedStoreOfferStarterPack.OnPriceChanged += CachedStoreOfferStarterPack_OnPriceChanged;
		}

		if (CachedStoreOfferStarterPackFull != null)
		{
			CachedStoreOfferStarterPackFull.OnPriceChanged += CachedStoreOfferStarterPackSale_OnPriceChanged;
		}

		secretCharacterCardAnimation.State.Event += SecretCharacterCardAnimation_State_Event;
	}

	protected override void OnDisable()
	{
		base.OnDisable();
		
		buyButton.OnClick -= BuyButton_OnClick;
		buyButtonDiscount.OnClick -= BuyButtonDiscount_OnClick;

		chooseLeftButton.OnClick -= ChooseLeftButton_OnClick;
		chooseMiddleLeftButton.OnClick -= ChooseMiddleLeftButton_OnClick;
		chooseMiddleRightButton.OnClick -= ChooseMiddleRightButton_OnClick;

		chooseLeftCardButton.OnClick -= ChooseLeftButton_OnClick;
		chooseMiddleLeftCardButton.OnClick -= ChooseMiddleLeftButton_OnClick;
		chooseMiddleRightCardButton.OnClick -= ChooseMiddleRightButton_OnClick;

		if (CachedStoreOfferStarterPack != null)
		{
			CachedStoreOfferStarterPack.OnPriceChanged -= CachedStoreOfferStarterPack_OnPriceChanged;
		}

		if (CachedStoreOfferStarterPackFull != null)
		{
			CachedStoreOfferStarterPackFull.OnPriceChanged -= CachedStoreOfferStarterPackSale_OnPriceChanged;
		}
		
		secretCharacterCardAnimation.State.Event -= SecretCharacterCardAnimation_State_Event;
	}

	/// <summary>
	/// Advances active effects by Time.unscaledDeltaTime, which ignores Time.timeScale, so they
	/// keep animating even while game time is scaled or paused.
	/// </summary>
	private void Update()
	{
		if (coinsEffect != null)
		{
			coinsEffect.Simulate(Time.unscaledDeltaTime, true, false);
		}

		if (openCardEffect != null)
		{
			openCardEffect.Simulate(Time.unscaledDeltaTime, true, false);
		}
	}

	/// <summary>
	/// Show the popup.
	/// </summary>
	/// <param name="onFinished">On finished.</param>
	/// <param name="immediately">If set to <c>true</c> immediately.</param>
	/// <param name="delay">Delay.</param>
	/// <param name="callInvokes">If set to <c>true</c> call invokes.</param>
	public override void Show(Action<GUIControl> onFinished, bool immediately, float delay, bool callInvokes)
	{
		// Prices and previews are rebuilt on each show. The three sub-controls start hidden and
		// appear only after a successful purchase.
		SetPrice();
		CreateCharactersGUI();
		
		buttonsControl.HideImmediately();
		buyButtonControl.HideImmediately();
		characterControl.HideImmediately();

		// Only the discount buy button is offered at start.
		buyButtonDiscount.gameObject.SetActive(true);
		buyButton.gameObject.SetActive(false);
		
		if (CachedStoreOfferStarterPack != null)
		{
			coinsGetLabel.text = CachedStoreOfferStarterPack.CoinsAddPack;
		}

		// Loops the idle animation on track 0 until OpenStarterPack replaces it with the show
		// animation.
		secretCharacterCardAnimation.State.SetAnimation(0, CachedAnimationIdle, true);
		
		base.Show(onFinished, immediately, delay, callInvokes);
	}

	/// <summary>
	/// Destroys each spawned effect and character preview and clears its field. This lets the next
	/// Show start from nothing and stops Update from simulating the effects.
	/// </summary>
	public override void Hide(Action<GUIControl> onFinished, bool immediately, float delay, bool callInvokes)
	{
		if (coinsEffect != null)
		{
			Destroy(coinsEffect.gameObject);
			coinsEffect = null;
		}
		
		if (openCardEffect != null)
		{
			Destroy(openCardEffect.gameObject);
			openCardEffect = null;
		}
		
		if (secretCharacter != null)
		{
			Destroy(secretCharacter.gameObject);
			secretCharacter = null;
		}
		
		if (middleLeftCharacter != null)
		{
			Destroy(middleLeftCharacter.gameObject);
			middleLeftCharacter = null;
		}
		
		if (middleRightCharacter != null)
		{
			Destroy(middleRightCharacter.gameObject);
			middleRightCharacter = null;
		}
		
		base.Hide(onFinished, immediately, delay, callInvokes);
	}

	/// <summary>
	/// Создаем GUI отображение для персонажей - секретного и двух новых
	/// </summary>
	private void CreateCharactersGUI()
	{
		// Each field receives the instance placed under the transform passed in its call, and a
		// null result leaves that slot empty. Hide destroys all three fields alike.
		secretCharacter = CreateGUICharacter(CachedStoreOfferStarterPack.CachedMiddleLeftStoreCharacter.CharacterID,
			middleLeftCharacterTransform,
			middleLeftCharacterNameLabel);
		
		middleLeftCharacter = CreateGUICharacter(CachedStoreOfferStarterPack.CachedMiddleRightStoreCharacter.CharacterID,
			middleRightCharacterTransform,
			middleRightCharacterNameLabel);
		
		middleRightCharacter = CreateGUICharacter(CachedStoreOfferStarterPack.CachedSecretStoreCharacter.CharacterID,
			secretCharacterTransform,
			null);
	}

	/// <summary>
	/// Clones the template GUICharacter whose CharacterID matches and places it at the parent's
	/// origin with unit scale. It then stops the clone and draws it on GUI_Popup_Elements at order
	/// 10. Returns null for an empty ID, a null parent or no matching template; the name label is
	/// written only when a match is found.
	/// </summary>
	private GUICharacter CreateGUICharacter(string characterID, Transform characterGUITransform, tk2dTextMesh nameLabel)
	{
		if (!string.IsNullOrEmpty(characterID) && characterGUITransform != null)
		{
			GUICharacter findedCharacter = GUIManager.GUICharacters.Find((gui) => gui.CharacterID == characterID);

			if (findedCharacter != null)
			{
				GUICharacter newCharacter = Instantiate(findedCharacter);
				newCharacter.CachedTransform.SetParent(characterGUITransform);
				newCharacter.CachedTransform.localPosition = Vector3.zero;
				newCharacter.CachedTransform.localRotation = Quaternion.identity;
				newCharacter.CachedTransform.localScale = Vector3.one;
				newCharacter.Stop();
				newCharacter.Sortinglayer = "GUI_Popup_Elements";
				newCharacter.SortingOrder = 10;
				
				if (nameLabel != null)
				{
					nameLabel.text = newCharacter.CharacterName;
				}

				return newCharacter;
			}
		}

		return null;
	}

	/// <summary>
	/// Устанавливаем цену в лэйбле
	/// </summary>
	private void SetPrice()
	{
		// The discount label needs only the discounted offer. The plain price and the crossed-out
		// old price need both offers; if either is missing, both labels are blanked. Both
		// price-change handlers call this again.
		if (CachedStoreOfferStarterPack != null)
		{
			discountLabel.SetPrice(CachedStoreOfferStarterPack.PriceString);
		}
		else
		{
			discountLabel.SetPrice(string.Empty);
		}
		
		if (CachedStoreOfferStarterPack != null && CachedStoreOfferStarterPackFull != null)
		{
			priceLabel.SetPrice(CachedStoreOfferStarterPack.PriceString);
			discountOldPriceLabel.SetPrice(CachedStoreOfferStarterPackFull.PriceString);
		}
		else
		{
			priceLabel.SetPrice(string.Empty);
			discountOldPriceLabel.SetPrice(string.Empty);
		}
	}

	/// <summary>
	/// Создает и прикрепляет к объекту эффект из пулинга
	/// </summary>
	/// <param name="assetLinkString">Asset link string.</param>
	/// <param name="parent">Parent.</param>
	/// <param name="loop">If set to <c>true</c> loop.</param>
	private ParticleSystemHandler CreateEffect(string assetLinkString, Transform parent, bool loop = false)
	{
		// Requests a particle system from ParticleSystemManager, attached locally at the parent's
		// origin, and resets its local scale to one. Returns null for a null parent, an empty
		// asset key or a failed creation.
		if (parent != null && !string.IsNullOrEmpty(assetLinkString))
		{
			ParticleSystemHandler handler = SingletonMonoBehaviour<ParticleSystemManager>.Instance.CreateSystem(assetLinkString, loop, Vector3.zero,
				Quaternion.identity, parent, TransformMode.Local);
			
			if (handler != null)
			{
				handler.transform.localScale = Vector3.one;
				return handler;
			}
		}
		
		return null;
	}

	/// <summary>
	/// Timed reveal using real-time waits, which Time.timeScale does not affect. After 1.5 s the
	/// open sound and coin burst start; after another 0.2 s the choose buttons appear. The callback
	/// runs 0.2 s later, about 1.9 s after the start.
	/// </summary>
	private IEnumerator OpenSequence(Action callback)
	{
		yield return new WaitForSecondsRealtime(1.5f);
		
		SingletonMonoBehaviour<AudioManager>.Instance.PlayAudioWithKey("StarterPackOpen");

		coinsEffect = CreateEffect("FX_Roulette_win_coins_MEDIUM", coinsEffectTransform);

		if (coinsEffect != null)
		{
			// Coins draw at order 10 on the popup layer, below the card effect at order 20.
			SingletonMonoBehaviour<ParticleSystemManager>.Instance.SortSystem(coinsEffect,
				SortingLayer.GetLayerValueFromName("GUI_Popup_Elements"), 10);
			
			coinsEffect.Play(true);
		}
		
		yield return new WaitForSecondsRealtime(0.2f);
		
		buttonsControl.Show();
		
		yield return new WaitForSecondsRealtime(0.2f);
		
		callback();
	}

	/// <summary>
	/// Resets every non-null atlas asset of the skeleton data, then the data asset itself, and
	/// reinitializes the SkeletonAnimation. Does nothing for null input.
	/// </summary>
	private void RefreshSkeletonAnimation(SkeletonAnimation skeletonAnimation)
	{
		if (skeletonAnimation != null)
		{
			foreach (var item in skeletonAnimation.skeletonDataAsset.atlasAssets)
			{
				if (item != null)
				{
					item.Reset();
				}
			}

			skeletonAnimation.skeletonDataAsset.Reset();
			skeletonAnimation.Initialize(true);
		}
	}

	/// <summary>
	/// Открытие пака, включение эффектов и анимаций
	/// </summary>
	private void OpenStarterPack()
	{
		// Runs only after a successful Buy. It plays the show animation once and starts the timed
		// sequence, whose callback re-enables the input the buy handler disabled. It then reports
		// the purchase.
		buyButtonControl.Show();
		
		secretCharacterCardAnimation.State.SetAnimation(0, CachedAnimationIdleShort, false);
		
		StartCoroutine(OpenSequence(() =>
		{
			GUIManager.InputEnable(this);
		}));

		SingletonMonoBehaviour<ShopManager>.Instance.RefreshOfferAnalytics();

		string analyticsID = "Buy_starter_pack";
		Dictionary<string, object> segmentation = new Dictionary<string, object>();
		// The analytics event carries total play minutes and completed packs at purchase time.
		segmentation.Add("minutes_in_game", SingletonMonoBehaviour<StatisticsManager>.Instance.TotalGameMinutes);
		segmentation.Add("packs_complete", SingletonMonoBehaviour<StatisticsManager>.Instance.PacksComplete);
		UnityEngine.Analytics.Analytics.CustomEvent(analyticsID, segmentation);
	}

	#endregion

	#region EventHandlers

	private void BuyButton_OnClick()
	{
		SingletonMonoBehaviour<AudioManager>.Instance.PlaySingleAudioWithKey("ButtonPress2");

		if (CachedStoreOfferStarterPack != null)
		{
			// Input stays disabled while the purchase is pending. A failed purchase re-enables it
			// at once; a successful one re-enables it at the end of OpenSequence.
			GUIManager.InputDisable(this);
			
			CachedStoreOfferStarterPack.Buy((result) =>
			{
				if (result)
				{
					OpenStarterPack();
				}
				else
				{
					GUIManager.InputEnable(this);
				}
			});
		}
	}
	
	/// <summary>
	/// Same purchase flow as BuyButton_OnClick, also against the discounted offer.
	/// </summary>
	private void BuyButtonDiscount_OnClick()
	{
		SingletonMonoBehaviour<AudioManager>.Instance.PlaySingleAudioWithKey("ButtonPress2");
		
		if (CachedStoreOfferStarterPack != null)
		{
			GUIManager.InputDisable(this);
			
			CachedStoreOfferStarterPack.Buy((result) =>
				{
					if (result)
					{
						OpenStarterPack();
					}
					else
					{
						GUIManager.InputEnable(this);
					}
				});
		}
	}

	// Pack price change callback
	private void CachedStoreOfferStarterPack_OnPriceChanged(StoreItem storeItem)
	{
		SetPrice();
	}
	
	// Pack price change callback
	private void CachedStoreOfferStarterPackSale_OnPriceChanged(StoreItem storeItem)
	{
		SetPrice();
	}
	
	// Character right choose callback
	private void ChooseMiddleRightButton_OnClick()
	{
		// Ignored until the offer reports Bought, so the choose buttons do nothing before
		// purchase. After purchase the popup hides even if the character item is missing; only the
		// change of current character is skipped.
		if (CachedStoreOfferStarterPack.Bought)
		{
			if (CachedStoreOfferStarterPack.CachedMiddleRightStoreCharacter != null)
			{
				SingletonMonoBehaviour<AudioManager>.Instance.PlayAudioWithKey("CharacterChoose");
				SingletonMonoBehaviour<EventManager>.Instance.SendTrackEvent(EventKeys.CHOOSE_CHARCTER, CachedStoreOfferStarterPack.CachedMiddleRightStoreCharacter.CharacterID);
				SingletonMonoBehaviour<CharacterManager>.Instance.CurrentCharacterID = CachedStoreOfferStarterPack.CachedMiddleRightStoreCharacter.CharacterID;
			}

			Hide();
		}
	}
	
	// Character middle choose callback
	private void ChooseMiddleLeftButton_OnClick()
	{
		// Same flow as the other choose handlers, selecting the middle-left character item.
		if (CachedStoreOfferStarterPack.Bought)
		{
			if (CachedStoreOfferStarterPack.CachedMiddleLeftStoreCharacter != null)
			{
				SingletonMonoBehaviour<AudioManager>.Instance.PlayAudioWithKey("CharacterChoose");
				SingletonMonoBehaviour<EventManager>.Instance.SendTrackEvent(EventKeys.CHOOSE_CHARCTER, CachedStoreOfferStarterPack.CachedMiddleLeftStoreCharacter.CharacterID);
				SingletonMonoBehaviour<CharacterManager>.Instance.CurrentCharacterID = CachedStoreOfferStarterPack.CachedMiddleLeftStoreCharacter.CharacterID;
			}
			
			Hide();
		}
	}
	
	// Character left choose callback
	private void ChooseLeftButton_OnClick()
	{
		// Selects the secret character item; the left button and the left card button both route
		// here.
		if (CachedStoreOfferStarterPack.Bought)
		{
			if (CachedStoreOfferStarterPack.CachedSecretStoreCharacter != null)
			{
				SingletonMonoBehaviour<AudioManager>.Instance.PlayAudioWithKey("CharacterChoose");
				SingletonMonoBehaviour<EventManager>.Instance.SendTrackEvent(EventKeys.CHOOSE_CHARCTER, CachedStoreOfferStarterPack.CachedSecretStoreCharacter.CharacterID);
				SingletonMonoBehaviour<CharacterManager>.Instance.CurrentCharacterID = CachedStoreOfferStarterPack.CachedSecretStoreCharacter.CharacterID;
			}
			
			Hide();
		}
	}
	
	/// <summary>
	/// Reacts to the card animation's events. The end-of-show event spawns the card effect on the
	/// card itself at order 20 and reveals the character control.
	/// </summary>
	private void SecretCharacterCardAnimation_State_Event(Spine.AnimationState state, int trackIndex, Event e)
	{
		if (e.Data == CachedEventStartShow)
		{
		}
		else if (e.Data == CachedEventEndShow)
		{
			openCardEffect = CreateEffect("FX_Roulette_win_character", secretCharacterCardAnimation.transform);
			
			if (openCardEffect != null)
			{
				SingletonMonoBehaviour<ParticleSystemManager>.Instance.SortSystem(openCardEffect,
					SortingLayer.GetLayerValueFromName("GUI_Popup_Elements"), 20);
			
				openCardEffect.Play(true);
			}
			
			characterControl.Show();
		}
	}

	#endregion
}
