/*
 * Drives a corner button that presents the current proposal from ProposalManager (a gift, a store
 * sale, a free or timed chest, a starter pack or a premium chest) along with a No-Ads button.
 * EnableCorner and DisableCorner add and remove the click, popup and ProposalManager handlers, and
 * the isDisable guard stops repeated calls from adding a handler twice. SetProposalCorner first
 * resets every label, object, animation and particle effect, then turns on only what the given
 * type needs. Timer events rewrite the second label line for the corner they belong to, and Update
 * advances the single tracked particle effect.
 */
using Spine.Unity;
using System;
using UnityEngine;
using UnityEngine.Analytics;

/// <summary>
/// GUI: Proposal Screen.
/// </summary>
public class GUIProposalScreen : MonoBehaviour
{
	[HeaderAttribute("Premium Chest")]
	[SerializeField]
	private GameObject premiumChestCountObject;

	[SerializeField]
	private tk2dTextMesh chestsCountLabel;

	[SerializeField]
	private GameObject premiumChestBackObject;

	[SerializeField]
	private NoAdsButton noAdsButton;

	[SerializeField]
	private SkeletonAnimation animationProposal;

	[SpineAnimation("", "animationProposal", false)]
	[SerializeField]
	private string animationIdle;

	[SerializeField]
	private tk2dUIItem buttonProposal;

	[SerializeField]
	private tk2dTextMesh labelOneLineProposal;

	[SerializeField]
	private tk2dTextMesh labelFirstLineProposal;

	[SerializeField]
	private tk2dTextMesh labelSecondLineProposal;

	[SerializeField]
	private tk2dBaseSprite iconProposal;

	[SpriteName("iconProposal")]
	[SerializeField]
	private string iconGift;

	[SpriteName("iconProposal")]
	[SerializeField]
	private string iconSaleVIP;

	[SpriteName("iconProposal")]
	[SerializeField]
	private string iconSaleLevels;

	[SpriteName("iconProposal")]
	[SerializeField]
	private string iconSaleX2;

	[SpriteName("iconProposal")]
	[SerializeField]
	private string iconChest;

	[SpriteName("iconProposal")]
	[SerializeField]
	private string iconStarterPack;

	[SpriteName("iconProposal")]
	[SerializeField]
	private string iconPremiumChest;

	[SpriteName("iconProposal")]
	[SerializeField]
	private string iconPremiumChestBack;

	[SerializeField]
	private tk2dBaseSprite panelProposal;

	[SpriteName("panelProposal")]
	[SerializeField]
	private string panelActive;

	[SpriteName("panelProposal")]
	[SerializeField]
	private string panelDisable;

	[SerializeField]
	private tk2dBaseSprite iconSale;

	[SerializeField]
	private GUILayoutCell iconCell;

	[SerializeField]
	private GUIButtonGlow buttonGlow;

	[SerializeField]
	private GUILayouter rootLayouter;

	[SerializeField]
	private GUIControl cornerButtonScaleControl;

	/// <summary>
	/// True until EnableCorner runs; Awake sets it, so Start hides the corner and No-Ads buttons
	/// unless EnableCorner was already called.
	/// </summary>
	private bool isDisable;

	/// <summary>
	/// The one effect attached under iconCell; CreateSystem skips creation while this holds a live
	/// object, so DestroySystem must run before a new effect can be made.
	/// </summary>
	private ParticleSystemHandler currentSystem;

	private Spine.Animation cachedAnimationIdle;

	public GUIControl CornerButtonScaleControl
	{
		get
		{
			return this.cornerButtonScaleControl;
		}
	}

	/// <summary>
	/// Looks up animationIdle by name on first use and keeps the result; if the lookup gives null,
	/// it is tried again on the next access.
	/// </summary>
	private Spine.Animation CachedAnimationIdle
	{
		get
		{
			if (this.cachedAnimationIdle == null)
			{
				this.cachedAnimationIdle = this.animationProposal.Skeleton.Data.FindAnimation(this.animationIdle);
			}
			return this.cachedAnimationIdle;
		}
	}

	private void Awake()
	{
		this.isDisable = true;
		// Initializes the skeleton and its mesh, then clears all tracks so nothing plays until
		// SetProposalCorner starts the idle loop.
		this.animationProposal.Initialize(true);
		this.animationProposal.InitializeMesh();
		this.animationProposal.State.ClearTracks();
		this.rootLayouter.Initialize();
	}

	private void OnEnable()
	{
		CustomGUI.OnDebugGUI += this.CustomGUI_OnDebugGUI;
	}

	private void OnDisable()
	{
		CustomGUI.OnDebugGUI -= this.CustomGUI_OnDebugGUI;
	}

	private void Start()
	{
		this.buttonProposal.gameObject.SetActive(!this.isDisable);
		this.ShowNoAdsProposal(!this.isDisable);
	}

	private void Update()
	{
		// Passes unscaled delta time, so the effect's advance does not depend on Time.timeScale.
		if (this.currentSystem != null)
		{
			this.currentSystem.Simulate(Time.unscaledDeltaTime, true, false);
		}
	}

	public void ShowNoADsButton(bool isImmediately = false)
	{
		this.noAdsButton.Show(isImmediately);
	}

	public void HideNoADsButton(bool isImmediately = false)
	{
		this.noAdsButton.Hide(isImmediately);
	}

	public void HideCornerButton(bool isImmediately = false)
	{
		// An immediate call passes no callback, so the particle effect stays in place; the
		// animated path destroys it in the scale control's callback.
		if (isImmediately)
		{
			this.cornerButtonScaleControl.Show(null, true, true);
		}
		else
		{
			this.cornerButtonScaleControl.Show((GUIControl cornerButtonScaleControl) => { this.DestroySystem(); });
		}
	}

	public void ShowCornerButton(bool isImmediately = false)
	{
		// Refreshes the corner content from ProposalManager before the scale control animates, so
		// the button appears with current data.
		this.SetProposalCorner(SingletonMonoBehaviour<ProposalManager>.Instance.CurrentProposalCorner);
		if (isImmediately)
		{
			this.cornerButtonScaleControl.Hide(null, true, true);
		}
		else
		{
			this.cornerButtonScaleControl.Hide();
		}
	}

	public void EnableCorner()
	{
		// The guard keeps repeated calls from subscribing the same handlers twice.
		if (this.isDisable)
		{
			// Runs before ShowCornerButton, so the CurrentProposalCorner read inside it comes
			// after SetPremiumChestCornerProposal.
			SingletonMonoBehaviour<ProposalManager>.Instance.SetPremiumChestCornerProposal();
			this.ShowCornerButton(true);
			this.isDisable = false;
			this.buttonProposal.gameObject.SetActive(true);
			this.ShowNoAdsProposal(true);
			this.buttonProposal.OnClick += this.ButtonProposal_OnClick;
			GUIPopup.OnHide += this.GUIPopup_OnHide;

			ProposalManager.OnCornerTypeChange += this.ProposalManager_OnCornerTypeChange;
			ProposalManager.OnSaleTimeChange += this.ProposalManager_OnSaleTimeChange;
			ProposalManager.OnFreeChestTimeChange += this.ProposalManager_OnFreeChestTimeChange;
			ProposalManager.OnStarterPackTimeChange += this.ProposalManager_OnStarterPackTimeChange;
			// Applies the corner again after the events are hooked, reading CurrentProposalCorner
			// afresh.
			this.SetProposalCorner(SingletonMonoBehaviour<ProposalManager>.Instance.CurrentProposalCorner);
		}
	}

	public void DisableCorner()
	{
		// Undoes EnableCorner: removes every handler it added, hides both buttons and destroys the
		// particle effect.
		if (!this.isDisable)
		{
			this.isDisable = true;
			this.buttonProposal.OnClick -= this.ButtonProposal_OnClick;
			GUIPopup.OnHide -= this.GUIPopup_OnHide;

			ProposalManager.OnCornerTypeChange -= this.ProposalManager_OnCornerTypeChange;
			ProposalManager.OnSaleTimeChange -= this.ProposalManager_OnSaleTimeChange;
			ProposalManager.OnFreeChestTimeChange -= this.ProposalManager_OnFreeChestTimeChange;
			ProposalManager.OnStarterPackTimeChange -= this.ProposalManager_OnStarterPackTimeChange;

			this.buttonProposal.gameObject.SetActive(false);
			this.ShowNoAdsProposal(false);
			this.DestroySystem();
		}
	}

	public void CheckLabels()
	{
		// Runs GUIManager's disable and enable pair. Then, if the corner is active and shows the
		// premium chest, it rewrites the chest count from StatisticsManager.
		GUIManager.ProposalCornerDisable();
		GUIManager.ProposalCornerEnable();

		if (this.isDisable == false && SingletonMonoBehaviour<ProposalManager>.Instance.CurrentProposalCorner == ProposalCornerType.PremiumChest)
		{
			this.chestsCountLabel.text = StatisticsManager.PremiumChestCount.ToString();
		}
	}

	private void SetProposalCorner(ProposalCornerType type)
	{
		// The button and its glow respond only to types that can be claimed, so None and
		// TimerChest leave both disabled. Each enabled flag is written only when its value
		// changes.
		var isEnableButton = type != ProposalCornerType.None && type != ProposalCornerType.TimerChest;
		if (this.buttonGlow.enabled != isEnableButton)
		{
			this.buttonGlow.enabled = isEnableButton;
		}

		if (this.buttonProposal.enabled != isEnableButton)
		{
			this.buttonProposal.enabled = isEnableButton;
		}
			
		// Clears everything the previous type may have turned on, so each case below switches on
		// only its own parts. The panel sprite is not reset here, so PremiumChest keeps whatever
		// sprite the panel last had.
		this.DestroySystem();
		this.animationProposal.State.ClearTracks();
		this.animationProposal.Skeleton.SetToSetupPose();
		this.labelOneLineProposal.gameObject.SetActive(false);
		this.labelFirstLineProposal.gameObject.SetActive(false);
		this.labelSecondLineProposal.gameObject.SetActive(false);
		this.premiumChestCountObject.SetActive(false);
		this.premiumChestBackObject.SetActive(false);
		this.panelProposal.gameObject.SetActive(true);

        switch (type)
		{
			// Shows the premium chest icon and its back object, a count label filled from
			// StatisticsManager.PremiumChestCount, the looping idle animation and the daily gift
			// effect.
			case ProposalCornerType.PremiumChest:
			{
				this.buttonProposal.gameObject.SetActive(true);
				this.premiumChestCountObject.SetActive(true);
				this.premiumChestBackObject.SetActive(true);
				this.chestsCountLabel.text = StatisticsManager.PremiumChestCount.ToString();
				this.iconProposal.SetSprite(this.iconPremiumChest);
				this.labelOneLineProposal.gameObject.SetActive(false);
				this.animationProposal.State.SetAnimation(0, this.CachedAnimationIdle, true);
				this.iconSale.gameObject.SetActive(false);
				this.CreateSystem("FX_Proposals_DailyGift_idle", this.iconCell.CachedTransform, true);
				break;
			}
			case ProposalCornerType.Gift:
			{
				this.buttonProposal.gameObject.SetActive(true);
				this.iconProposal.SetSprite(this.iconGift);
				this.panelProposal.SetSprite(this.panelActive);
				this.labelOneLineProposal.gameObject.SetActive(true);
				this.labelOneLineProposal.text = LocalisationManager.LocalizedStringOrSource("ui.corner.proposal.gift");
				this.animationProposal.State.SetAnimation(0, this.CachedAnimationIdle, true);
				this.iconSale.gameObject.SetActive(false);
				this.CreateSystem("FX_Proposals_DailyGift_idle", this.iconCell.CachedTransform, true);
				break;
			}
			case ProposalCornerType.Sale:
			{
				// TypeStoreSale is nullable; with no sale offer the button is hidden and no
				// animation or effect starts.
				var tempOffer = SingletonMonoBehaviour<ProposalManager>.Instance.TypeStoreSale;
				if (tempOffer != null)
				{
					this.buttonProposal.gameObject.SetActive(true);
					this.panelProposal.SetSprite(this.panelActive);
					this.labelFirstLineProposal.gameObject.SetActive(true);
					this.labelSecondLineProposal.gameObject.SetActive(true);
					// An offer type outside these three still shows both labels and the sale icon,
					// but leaves their text and the main icon as they were.
					switch (tempOffer.Value)
					{
						case OfferType.VIP:
						{
							this.iconProposal.SetSprite(this.iconSaleVIP);
							this.labelFirstLineProposal.text = LocalisationManager.LocalizedStringOrSource("ui.corner.proposal.sale.vip");
							this.labelSecondLineProposal.text = SingletonMonoBehaviour<ProposalManager>.Instance.LeftTimeStoreSale.ToHHMMSS();
							this.CreateSystem("FX_Proposals_CoinsX2_idle", this.iconCell.CachedTransform, true);
							break;
						}
						case OfferType.Levels:
						{
							this.iconProposal.SetSprite(this.iconSaleLevels);
							this.labelFirstLineProposal.text = LocalisationManager.LocalizedStringOrSource("ui.corner.proposal.sale.levels");
							this.labelSecondLineProposal.text = SingletonMonoBehaviour<ProposalManager>.Instance.LeftTimeStoreSale.ToHHMMSS();
							this.CreateSystem("FX_Proposals_Levels_idle", this.iconCell.CachedTransform, true);
							// Shifts the Levels effect up from iconCell, by 10 units on retina and
							// 5 otherwise.
							this.currentSystem.transform.localPosition = new Vector3(0f, tk2dSystem.IsRetina ? 10f : 5f);
							break;
						}
						case OfferType.X2:
						{
							this.iconProposal.SetSprite(this.iconSaleX2);
							this.labelFirstLineProposal.text = LocalisationManager.LocalizedStringOrSource("ui.corner.proposal.sale.x2");
							this.labelSecondLineProposal.text = SingletonMonoBehaviour<ProposalManager>.Instance.LeftTimeStoreSale.ToHHMMSS();
							this.CreateSystem("FX_Proposals_CoinsX2_idle", this.iconCell.CachedTransform, true);
							// The X2 effect shifts right by the same retina-dependent amount.
							this.currentSystem.transform.localPosition = new Vector3(tk2dSystem.IsRetina ? 10f : 5f, 0f);
							break;
						}
					}
					this.iconSale.gameObject.SetActive(true);
					this.animationProposal.State.SetAnimation(0, this.CachedAnimationIdle, true);
				}
				else
				{
					this.buttonProposal.gameObject.SetActive(false);
				}
				break;
			}
			case ProposalCornerType.FreeChest:
			{
				this.buttonProposal.gameObject.SetActive(true);
				this.panelProposal.SetSprite(this.panelActive);
				this.iconProposal.SetSprite(this.iconChest);
				this.labelOneLineProposal.gameObject.SetActive(true);
				this.labelOneLineProposal.text = LocalisationManager.LocalizedStringOrSource("ui.corner.proposal.chest");
				this.animationProposal.State.SetAnimation(0, this.CachedAnimationIdle, true);
				this.iconSale.gameObject.SetActive(false);
				this.CreateSystem("FX_Proposals_FreeChest_idle", this.iconCell.CachedTransform, true);
				break;
			}
			case ProposalCornerType.Starter:
			{
				this.buttonProposal.gameObject.SetActive(true);
				this.iconProposal.SetSprite(this.iconStarterPack);
				this.panelProposal.SetSprite(this.panelActive);
				this.labelFirstLineProposal.gameObject.SetActive(true);
				this.labelSecondLineProposal.gameObject.SetActive(true);
				this.labelFirstLineProposal.text = LocalisationManager.LocalizedStringOrSource("ui.corner.proposal.pack");
				this.labelSecondLineProposal.text = SingletonMonoBehaviour<ProposalManager>.Instance.LeftTimeStarterPack.ToHHMMSS();
				this.animationProposal.State.SetAnimation(0, this.CachedAnimationIdle, true);
				this.iconSale.gameObject.SetActive(false);
				this.CreateSystem("FX_Proposals_DailyGift_idle", this.iconCell.CachedTransform, true);
				break;
			}
			case ProposalCornerType.TimerChest:
			{
				// TimerChest shows the disabled panel and a countdown, with no idle animation or
				// effect; the button is visible but disabled, so it cannot be clicked.
				this.buttonProposal.enabled = false;
				this.buttonProposal.gameObject.SetActive(true);
				this.iconProposal.SetSprite(this.iconChest);
				this.panelProposal.SetSprite(this.panelDisable);
				this.labelFirstLineProposal.gameObject.SetActive(true);
				this.labelSecondLineProposal.gameObject.SetActive(true);
				this.labelFirstLineProposal.text = LocalisationManager.LocalizedStringOrSource("ui.corner.proposal.timer");
				this.labelSecondLineProposal.text = SingletonMonoBehaviour<ProposalManager>.Instance.LeftTimeFreeChest.ToHHMMSS();
				this.iconSale.gameObject.SetActive(false);
				break;
			}
			case ProposalCornerType.None:
			{
				// Only the button needs hiding; every other part was switched off by the reset
				// above.
				this.buttonProposal.gameObject.SetActive(false);
				break;
			}
		}
	}

	private void CreateSystem(string assetLinkString, Transform parent, bool loop = false)
	{
		// The Unity object comparison also treats a destroyed handler as false. So a new effect is
		// created only when none is live and a parent exists.
		if (this.currentSystem == false && parent != null)
		{
			var tempSystem = SingletonMonoBehaviour<ParticleSystemManager>.Instance.CreateSystem(assetLinkString,
				loop,
				Vector3.zero,
				Quaternion.identity,
				parent,
				TransformMode.Local);

			if (tempSystem != null)
			{
				// Resets the scale to one under the parent and starts playback before recording
				// the effect; a null result leaves currentSystem unchanged.
				tempSystem.transform.localScale = Vector3.one;
				tempSystem.Play(true);
				this.currentSystem = tempSystem;
			}
		}
	}

	private void DestroySystem()
	{
		if (this.currentSystem)
		{
			this.currentSystem.Stop();
			// Destroys the effect's GameObject and clears the reference, so a later CreateSystem
			// can proceed.
			UnityEngine.Object.Destroy(this.currentSystem.gameObject);
			this.currentSystem = null;
		}
	}

	public void ShowNoAdsProposal(bool isAvailable)
	{
		// Active only when isAvailable is true and IsNoADSEnable is false in StatisticsManager.
		this.noAdsButton.gameObject.SetActive(!SingletonMonoBehaviour<StatisticsManager>.Instance.IsNoADSEnable && isAvailable);
	}

	private void GiftManager_OnOpenGift(ProposalCornerType type)
	{
		this.SetProposalCorner(SingletonMonoBehaviour<ProposalManager>.Instance.CurrentProposalCorner);
	}

	private void ProposalManager_OnCornerTypeChange(ProposalCornerType type)
	{
		this.SetProposalCorner(type);
	}

	private void ProposalManager_OnSaleTimeChange(TimeSpan obj)
	{
		// All three timers write to labelSecondLineProposal, so each handler updates it only when
		// its own type is the current corner.
		if (SingletonMonoBehaviour<ProposalManager>.Instance.CurrentProposalCorner == ProposalCornerType.Sale)
		{
			this.labelSecondLineProposal.text = SingletonMonoBehaviour<ProposalManager>.Instance.LeftTimeStoreSale.ToHHMMSS();
		}
	}

	private void ProposalManager_OnStarterPackTimeChange(TimeSpan obj)
	{
		if (SingletonMonoBehaviour<ProposalManager>.Instance.CurrentProposalCorner == ProposalCornerType.Starter)
		{
			this.labelSecondLineProposal.text = SingletonMonoBehaviour<ProposalManager>.Instance.LeftTimeStarterPack.ToHHMMSS();
		}
	}

	private void ProposalManager_OnFreeChestTimeChange(TimeSpan obj)
	{
		if (SingletonMonoBehaviour<ProposalManager>.Instance.CurrentProposalCorner == ProposalCornerType.TimerChest)
		{
			this.labelSecondLineProposal.text = SingletonMonoBehaviour<ProposalManager>.Instance.LeftTimeFreeChest.ToHHMMSS();
		}
	}

	private void ButtonProposal_OnClick()
	{
		var type = SingletonMonoBehaviour<ProposalManager>.Instance.CurrentProposalCorner;

		// Claims only the types that SetProposalCorner enables, and plays the button sound.
		if (type != ProposalCornerType.None && type != ProposalCornerType.TimerChest)
		{
			SingletonMonoBehaviour<ProposalManager>.Instance.GetProposalCorner();
			SingletonMonoBehaviour<AudioManager>.Instance.PlaySingleAudioWithKey("ButtonPress2", null);

			// IsFreeChestTaken is set before the analytics event is sent, so get_free_chest goes
			// out only on the first claim while the flag stays true.
			if (type == ProposalCornerType.FreeChest && SingletonMonoBehaviour<StatisticsManager>.Instance.IsFreeChestTaken == false)
			{
				SingletonMonoBehaviour<StatisticsManager>.Instance.IsFreeChestTaken = true;
				Analytics.CustomEvent("get_free_chest");
			}
		}
	}

	private void ButtonNoAdsProposal_OnClick()
	{
		SingletonMonoBehaviour<AudioManager>.Instance.PlaySingleAudioWithKey("ButtonPress2", null);
		GUIManager.ShowPopup(PopupType.NoAds, null, null);
	}

	private void GUIPopup_OnHide(GUIPopup popup)
	{
		// After the No-Ads popup closes, re-checks the button from its current active state, which
		// hides it if IsNoADSEnable has become true.
		if (popup != null && popup.TypePopup == PopupType.NoAds)
		{
			this.ShowNoAdsProposal(this.noAdsButton.gameObject.activeSelf);
		}

		// After the Roulette popup closes, CheckLabels refreshes the corner and the chest count.
		if (popup != null && popup.TypePopup == PopupType.Roulette)
		{
			this.CheckLabels();
		}
	}

	private void CustomGUI_OnDebugGUI()
	{
	}

}
