/*
 * Offers one purchase that unlocks all level packs, either at the regular price or through a sale
 * offer when the store sale targets levels. Both offers come lazily from ProposalManager and are
 * kept once found. Their price events, like the button clicks, are attached only while the popup
 * is enabled, and they refresh all the price labels. Show picks the visible buy button and, once
 * the open animation finishes, starts an idle particle effect that Update advances with unscaled
 * time and Hide destroys. A successful purchase raises OnUnlockPacksBuy, logs analytics and closes
 * the popup.
 */
using System;
using UnityEngine;

public class UnlockAllPacksPopup : GUIPopup
{
    /// <summary>
    /// Static, so listeners need no reference to the popup; raised after either the regular or the
    /// sale purchase succeeds.
    /// </summary>
    public static event Action OnUnlockPacksBuy;

    [SerializeField]
    private tk2dTextMesh levelPackName;
    [SerializeField]
    private tk2dUIItem buyButton;
    [SerializeField]
    private tk2dUIItem buyDiscountButton;
    [SerializeField]
    private GUILabelPrice priceLabel;
    [SerializeField]
    private GUILabelPrice discountLabel;
    [SerializeField]
    private GUILabelPrice discountOldPriceLabel;

    private StoreItemOffer cachedStoreOfferLevelsPack;

    private StoreItemOffer cachedStoreOfferLevelsPackSale;

    [SerializeField,Header("AllLevelsPackIdleParticles")]
    private GameObject particleSystemParent;
    private ParticleSystemHandler allLevelsPackParticles;

    /// <summary>
    /// Fetched from ProposalManager on first access. A null result is not stored, so later accesses
    /// ask again until an offer exists, after which the same instance is kept.
    /// </summary>
    private StoreItemOffer CachedStoreOfferLevelsPack
    {
        get
        {
            if (cachedStoreOfferLevelsPack == null)
            {
                cachedStoreOfferLevelsPack = ProposalManager.Instance.CachedOfferLevels;
            }
            return cachedStoreOfferLevelsPack;
        }
    }

    /// <summary>
    /// Follows the same lazy rule as CachedStoreOfferLevelsPack, applied to the sale offer.
    /// </summary>
    private StoreItemOffer CachedStoreOfferLevelsPackSale
    {
        get
        {
            if (cachedStoreOfferLevelsPackSale == null)
            {
                cachedStoreOfferLevelsPackSale = ProposalManager.Instance.CachedOfferSaleLevels;
            }
            return cachedStoreOfferLevelsPackSale;
        }
    }

    protected override void OnEnable()
    {
        base.OnEnable();
        buyButton.OnClick += BuyButton_OnClick;
        buyDiscountButton.OnClick += BuyDiscountButton_OnClick;
        if (CachedStoreOfferLevelsPack != null)
        {
            CachedStoreOfferLevelsPack.OnPriceChanged += CachedStoreOfferLevelsPack_OnPriceChanged;
        }
        if (CachedStoreOfferLevelsPackSale != null)
        {
            CachedStoreOfferLevelsPackSale.OnPriceChanged += CachedStoreOfferLevelsPackSale_OnPriceChanged;
        }
    }

    protected override void OnDisable()
    {
        base.OnDisable();
        buyButton.OnClick -= BuyButton_OnClick;
        buyDiscountButton.OnClick -= BuyDiscountButton_OnClick;
        // Removing a handler that was never added is harmless for a C# event, so this stays
        // correct even if an offer first appeared after OnEnable.
        if (CachedStoreOfferLevelsPack != null)
        {
            CachedStoreOfferLevelsPack.OnPriceChanged -= CachedStoreOfferLevelsPack_OnPriceChanged;
        }
        if (CachedStoreOfferLevelsPackSale != null)
        {
            CachedStoreOfferLevelsPackSale.OnPriceChanged -= CachedStoreOfferLevelsPackSale_OnPriceChanged;
        }
    }

    public override void Show(Action<GUIControl> onFinished, bool immediately = false, float delay = 0, bool callInvokes = true)
    {
        SetPrice();
        // Only one buy button is visible: the sale button when the current store sale is of type
        // Levels, and the regular one otherwise.
        if (ProposalManager.Instance.TypeStoreSale == OfferType.Levels)
        {
            buyDiscountButton.gameObject.SetActive(true);
            buyButton.gameObject.SetActive(false);
        }
        else
        {
            buyDiscountButton.gameObject.SetActive(false);
            buyButton.gameObject.SetActive(true);
        }

        // Wraps the caller's callback so the particles start only after the base show finishes.
        // The null check creates them once per showing, and the caller's callback still runs
        // afterwards.
        Action<GUIControl> onFinishedHandler = (obj) => 
        {
            if (allLevelsPackParticles == null && particleSystemParent != null)
            {
                allLevelsPackParticles = ParticleSystemManager.Instance.CreateSystem(assetName: "FX_Popup_LevelPack_idle",
                    isTimeScaled: true,
                    pos: Vector3.zero,
                    rot: Quaternion.identity,
                    parent: particleSystemParent.transform,
                    mode: TransformMode.Local);
                if (allLevelsPackParticles != null)
                {
                    allLevelsPackParticles.Play(true);
                }
            }
            if (onFinished != null)
            {
                onFinished(obj);
            }
        };
        base.Show(onFinishedHandler, immediately, delay, callInvokes);
    }

    /// <summary>
    /// Destroying the effect here means every Show after a Hide creates a fresh one.
    /// </summary>
    public override void Hide(Action<GUIControl> onFinished, bool immediately = false, float delay = 0, bool callInvokes = true)
    {
        if (allLevelsPackParticles != null)
        {
            Destroy(allLevelsPackParticles.gameObject);
            allLevelsPackParticles = null;
        }
        base.Hide(onFinished, immediately, delay, callInvokes);
    }

    /// <summary>
    /// Advances the effect by the unscaled frame time each frame, which does not depend on
    /// Time.timeScale.
    /// </summary>
    private void Update()
    {
        if (allLevelsPackParticles != null)
        {
            allLevelsPackParticles.Simulate(Time.unscaledDeltaTime, true, restart: false);
        }
    }

    /// <summary>
    /// The sale label shows the sale price, while both the regular label and the old-price label
    /// show the regular price, so the discount view pairs old and new prices. A missing offer
    /// blanks its labels.
    /// </summary>
    private void SetPrice()
    {
        if (CachedStoreOfferLevelsPackSale != null)
        {
            discountLabel.SetPrice(CachedStoreOfferLevelsPackSale.PriceString);
        }
        else
        {
            discountLabel.SetPrice(string.Empty);
        }
        if (CachedStoreOfferLevelsPack != null)
        {
            priceLabel.SetPrice(CachedStoreOfferLevelsPack.PriceString);
            discountOldPriceLabel.SetPrice(CachedStoreOfferLevelsPack.PriceString);
        }
        else
        {
            priceLabel.SetPrice(string.Empty);
            discountOldPriceLabel.SetPrice(string.Empty);
        }
    }

    private void BuyButton_OnClick()
    {
        AudioManager.Instance.PlaySingleAudioWithKey("ButtonPress2");
        if (CachedStoreOfferLevelsPack != null)
        {
            // Input is disabled for the whole purchase and re-enabled in the callback whatever the
            // result; on failure the popup stays open.
            GUIManager.InputDisable(this);
            CachedStoreOfferLevelsPack.Buy(result =>
			{
				GUIManager.InputEnable (this);
                if (result)
                {
                    if (OnUnlockPacksBuy != null)
                    {
                        OnUnlockPacksBuy();
                    }
                    ShopManager.Instance.RefreshOfferAnalytics();
                    System.Collections.Generic.Dictionary<string, object> eventParameters = new System.Collections.Generic.Dictionary<string, object> ();
					eventParameters.Add ("minutes_in_game", StatisticsManager.Instance.TotalGameMinutes);
					eventParameters.Add ("packs_complete", StatisticsManager.Instance.PacksComplete);
					UnityEngine.Analytics.Analytics.CustomEvent ("Buy_all_levels_pack", eventParameters);
					Hide();
				}
			});
        }
    }

    private void BuyDiscountButton_OnClick()
    {
        AudioManager.Instance.PlaySingleAudioWithKey("ButtonPress2");
        if (CachedStoreOfferLevelsPackSale != null)
        {
            GUIManager.InputDisable(this);
            // Uses the same flow as the regular purchase, but for the sale offer, logged under a
            // separate event name.
            CachedStoreOfferLevelsPackSale.Buy((result) =>
            {
                GUIManager.InputEnable(this);
                if (result)
                {
                    if (OnUnlockPacksBuy != null)
                    {
                        OnUnlockPacksBuy();
                    }
                    ShopManager.Instance.RefreshOfferAnalytics();
                    System.Collections.Generic.Dictionary<string, object> eventParameters = new System.Collections.Generic.Dictionary<string, object>();
                    eventParameters.Add("minutes_in_game", StatisticsManager.Instance.TotalGameMinutes);
                    eventParameters.Add("packs_complete", StatisticsManager.Instance.PacksComplete);
                    UnityEngine.Analytics.Analytics.CustomEvent("Buy_SALE_all_levels_pack", eventParameters);
                    Hide();
                }
            });
        }
    }

    /// <summary>
    /// Either price change redraws all three labels, since the old-price label depends on the
    /// regular offer.
    /// </summary>
    private void CachedStoreOfferLevelsPackSale_OnPriceChanged(StoreItem obj)
    {
        SetPrice();
    }

    private void CachedStoreOfferLevelsPack_OnPriceChanged(StoreItem obj)
    {
        SetPrice();
    }
}
