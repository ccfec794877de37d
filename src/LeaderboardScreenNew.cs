/*
 * Runs a leaderboard screen with a league tab and world and country rating tabs. Awake builds a
 * fixed pool of rating cells only when a network user exists and the internet is reachable;
 * otherwise it shows locked placeholders instead of the world and country buttons. A world or
 * country click shows a wait animation, switches the tab through the LeaderboardType setter and
 * asks MultiplayerGameManager for the top players. The manager's events, subscribed while the
 * screen is enabled, hand the list to InitRatingInfoCells, which fills the cells, sizes the scroll
 * view and ends the wait state.
 */
using System;
using System.Collections.Generic;
using Spine.Unity;
using UnityEngine;

public class LeaderboardScreenNew : GUIScreen
{
	/// <summary>
	/// The setter does work only when the value changes, so clicking the already selected tab does
	/// not rerun CheckLayouters or refresh the header labels.
	/// </summary>
	public LeaderboardScreenNew.LeaderboardScreenType LeaderboardType
	{
		get
		{
			return this.leaderboardScreenType;
		}
		private set
		{
			if (this.leaderboardScreenType != value)
			{
				this.leaderboardScreenType = value;
				this.CheckLayouters();
				// Both rating tabs show the current user's own row in the bottom header, while the
				// league tab hides it.
				if (this.leaderboardScreenType == LeaderboardScreenNew.LeaderboardScreenType.RatingCountry || this.leaderboardScreenType == LeaderboardScreenNew.LeaderboardScreenType.RatingWorld)
				{
					this.SetTextLabels();
					// Show is called only while the header is hidden, so switching between world
					// and country leaves a visible header as it is.
					if (this.bottomHeaderPositionControl.IsHidden)
					{
						this.bottomHeaderPositionControl.Show();
					}
				}
				else
				{
					this.bottomHeaderPositionControl.Hide();
				}
			}
		}
	}

	private void Awake()
	{
		if (NetworkUserManager.Instance.CurrentNetworkUser != null && Application.internetReachability != NetworkReachability.NotReachable)
		{
			// The cell pool is created only here, so offline or without a user the pool stays
			// empty; the world and country buttons are then deactivated, so no fill request can be
			// made.
			this.CreateScrollViewContent(this.leaderboardScreenType);
			this.buttonCountryLocked.SetActive(false);
			this.buttonWorldLocked.SetActive(false);
		}
		else
		{
			this.buttonCountry.gameObject.SetActive(false);
			this.buttonWorld.gameObject.SetActive(false);
			this.buttonCountryLocked.SetActive(true);
			this.buttonWorldLocked.SetActive(true);
		}
	}

	private void OnEnable()
	{
		// Every subscription here is removed in OnDisable; the manager events are static, so a
		// handler left attached would keep this screen referenced and called after it is disabled.
		this.buttonWorld.OnClick += this.ButtonWorld_OnClick;
		this.buttonLeague.OnClick += this.ButtonLeague_OnClick;
		this.buttonCountry.OnClick += this.ButtonCountry_OnClick;
		this.buttonBack.OnClick += this.ButtonBack_OnClick;
		MultiplayerGameManager.OnGetTopWorldRatingPlayers += this.MultiplayerGameManager_OnGetTopRatingPlayers;
		// Friends results, like world and country results, refill the same shared cells.
		MultiplayerGameManager.OnGetTopFriendsRatingPlayers += this.MultiplayerGameManager_OnGetTopFriendsRatingPlayers;
		MultiplayerGameManager.OnGetTopCountryRatingPlayers += this.MultiplayerGameManager_OnGetTopCountryRatingPlayers;
	}

	private void OnDisable()
	{
		this.buttonWorld.OnClick -= this.ButtonWorld_OnClick;
		this.buttonLeague.OnClick -= this.ButtonLeague_OnClick;
		this.buttonCountry.OnClick -= this.ButtonCountry_OnClick;
		this.buttonBack.OnClick -= this.ButtonBack_OnClick;
		MultiplayerGameManager.OnGetTopWorldRatingPlayers -= this.MultiplayerGameManager_OnGetTopRatingPlayers;
		MultiplayerGameManager.OnGetTopFriendsRatingPlayers -= this.MultiplayerGameManager_OnGetTopFriendsRatingPlayers;
		MultiplayerGameManager.OnGetTopCountryRatingPlayers -= this.MultiplayerGameManager_OnGetTopCountryRatingPlayers;
	}

	public override void Show(Action<GUIControl> onFinished, bool immediately, float delay, bool callInvokes)
	{
		// Every Show starts on the league tab. The field starts as None, so the first Show always
		// counts as a change and runs CheckLayouters.
		this.LeaderboardType = LeaderboardScreenNew.LeaderboardScreenType.League;
		// Runs after the setter so the header is hidden at once without animation, even when the
		// type was already League and the setter did nothing.
		this.bottomHeaderPositionControl.HideImmediately();
		base.Show(onFinished, immediately, delay, callInvokes);
	}

	public override void Hide(Action<GUIControl> onFinished, bool immediately, float delay, bool callInvokes)
	{
		base.Hide(onFinished, immediately, delay, callInvokes);
	}

	public override void OpenAnimationEnd()
	{
		base.OpenAnimationEnd();
	}

	public override void CloseAnimationEnd()
	{
		GUIManager.HideBackgroundCharacters();
		base.CloseAnimationEnd();
	}

	/// <summary>
	/// Fills the bottom header with the current user's rating, nickname, flag and place; the place
	/// arrives later through a manager callback.
	/// </summary>
	private void SetTextLabels()
	{
		if (NetworkUserManager.Instance.CurrentNetworkUser != null)
		{
			int rating = NetworkUserManager.Instance.CurrentNetworkUser.Rating;
			this.labelScore.text = rating.ToString();
			this.labelNickname.text = NetworkUserManager.Instance.CurrentUserNickname;
			// SetSprite reports whether the uppercased country code names a sprite; on false the
			// flag falls back to the "unknown" sprite.
			if (!this.currentPlayerFlag.SetSprite(NetworkUserManager.Instance.CurrentNetworkUser.CountryCode.ToUpper()))
			{
				this.currentPlayerFlag.SetSprite("unknown");
			}
			// The type is read when the request is made, so the country tab asks for the country
			// place and every other type asks for the world place.
			if (this.leaderboardScreenType == LeaderboardScreenNew.LeaderboardScreenType.RatingCountry)
			{
				SingletonMonoBehaviour<MultiplayerGameManager>.Instance.GetCurrentUserCountryPosition(delegate(int position)
				{
					this.labelPlace.text = position.ToString();
				});
			}
			else
			{
				SingletonMonoBehaviour<MultiplayerGameManager>.Instance.GetCurrentUserWorldPosition(delegate(int position)
				{
					this.labelPlace.text = position.ToString();
				});
			}
			rating = SingletonMonoBehaviour<MultiplayerGameManager>.Instance.RatingForSilverLeagueOpen;
			int ratingForGoldLeagueOpen = SingletonMonoBehaviour<MultiplayerGameManager>.Instance.RatingForGoldLeagueOpen;
			int ratingForPlatinaLeagueOpen = SingletonMonoBehaviour<MultiplayerGameManager>.Instance.RatingForPlatinaLeagueOpen;
		}
	}

	/// <summary>
	/// The selected tab's button gets spriteButtonInactive and the other two get
	/// spriteButtonActive; None and RatingFriends match no case and change nothing.
	/// </summary>
	private void CheckLayouters()
	{
		switch (this.leaderboardScreenType)
		{
		case LeaderboardScreenNew.LeaderboardScreenType.League:
			this.leagueLayouter.gameObject.SetActive(true);
			this.ratingLayouter.gameObject.SetActive(false);
			this.ratingHeaderLayouter.gameObject.SetActive(false);
			this.buttonLeagueSprite.SetSprite(this.spriteButtonInactive);
			this.buttonWorldSprite.SetSprite(this.spriteButtonActive);
			this.buttonCountrySprite.SetSprite(this.spriteButtonActive);
			// Only the league tab refreshes the achievements panel.
			this.guiAchievments.ShowAchievments();
			break;
		case LeaderboardScreenNew.LeaderboardScreenType.RatingWorld:
			this.leagueLayouter.gameObject.SetActive(false);
			this.ratingLayouter.gameObject.SetActive(true);
			this.ratingHeaderLayouter.gameObject.SetActive(true);
			this.buttonLeagueSprite.SetSprite(this.spriteButtonActive);
			this.buttonWorldSprite.SetSprite(this.spriteButtonInactive);
			this.buttonCountrySprite.SetSprite(this.spriteButtonActive);
			break;
		case LeaderboardScreenNew.LeaderboardScreenType.RatingCountry:
			this.leagueLayouter.gameObject.SetActive(false);
			this.ratingLayouter.gameObject.SetActive(true);
			this.ratingHeaderLayouter.gameObject.SetActive(true);
			this.buttonLeagueSprite.SetSprite(this.spriteButtonActive);
			this.buttonWorldSprite.SetSprite(this.spriteButtonActive);
			this.buttonCountrySprite.SetSprite(this.spriteButtonInactive);
			break;
		}
	}

	/// <summary>
	/// Resets every non-null atlas of the skeleton data, then the data asset, then reinitializes
	/// the animation; a null argument does nothing.
	/// </summary>
	private void RefreshSkeletonAnimation(SkeletonAnimation skeletonAnimation)
	{
		if (skeletonAnimation != null)
		{
			foreach (AtlasAsset atlasAsset in skeletonAnimation.skeletonDataAsset.atlasAssets)
			{
				if (atlasAsset != null)
				{
					atlasAsset.Reset();
				}
			}
			skeletonAnimation.skeletonDataAsset.Reset();
			skeletonAnimation.Initialize(true);
		}
	}

	private void CreateScrollViewContent(LeaderboardScreenNew.LeaderboardScreenType type)
	{
		for (int i = 0; i < this.numberRatingCells; i++)
		{
			// Each cell is parented under the scroll content, and its root layouter is registered
			// with the handler cell so layout passes size and place it.
			GUIRatingInfoCell guiratingInfoCell = UnityEngine.Object.Instantiate<GUIRatingInfoCell>(this.guiRatingInfoCell, this.scrollContentTransform);
			this.ratingItemsHandlerCell.LayoutHandlerObjects.Add(guiratingInfoCell.RootLayouter.gameObject);
			this.ratingInfoCells.Add(guiratingInfoCell);
		}
	}

	/// <summary>
	/// Writes user i into cell i and hides the rest. It needs users.Count to be no larger than the
	/// pool, and the requests ask for numberRatingCells users, the same count as the pool.
	/// </summary>
	private void InitRatingInfoCells(List<NetworkUser> users)
	{
		int lastIndex = 0;
		if (users != null)
		{
			int i = 0;
			int count = users.Count;
			while (i < count)
			{
				// An empty or null nickname is shown as "Noname".
				string nickname = string.IsNullOrEmpty(users[i].Nickname) ? "Noname" : users[i].Nickname;
				string score = users[i].Rating.ToString();
				// Places are 1-based: the first user, at i = 0, gets "1".
				string place = (i + 1).ToString();
				string countryCode = users[i].CountryCode;
				this.ratingInfoCells[i].gameObject.SetActive(true);
				this.ratingInfoCells[i].Init(score, nickname, place, countryCode);
				lastIndex = i;
				i++;
			}
			// Cells after the last user are hidden. With 10 users and 25 cells, cells 10 to 24 are
			// deactivated.
			int j = i;
			while (j < this.ratingInfoCells.Count)
			{
				this.ratingInfoCells[j].gameObject.SetActive(false);
				j++;
			}
		}
		// With null users no cell is touched, but layout, scrolling and the end of the wait state
		// still run. The layout is updated first so the cell height read below is current.
		this.rootLayouter.UpdateLayout();
		this.scrollView.contentContainer = this.scrollContentTransform;
		this.scrollView.SnapTransform.localPosition = this.scrollView.contentContainer.localPosition;
		this.scrollView.ResetContainer();
		// The length uses the index of the last filled cell, not the count. With 25 users and a
		// cell height of 60 it is 24 * 60 + 20 = 1460; with one user or null it is 20.
		float contentLength = lastIndex * this.ratingItemsHandlerCell.RecievedRect.height + 20f;
		this.scrollView.contentLength = contentLength;
		// Ends the wait state that the world and country click handlers started.
		this.waitAnimation.gameObject.SetActive(false);
		this.contentLayouter.SetActive(true);
	}

	private void ButtonBack_OnClick()
	{
		SingletonMonoBehaviour<AudioManager>.Instance.PlaySingleAudioWithKey("ButtonPress2", null);
		GUIManager.ShowNextScreen(ScreenType.Main, null, false);
	}

	private void ButtonCountry_OnClick()
	{
		// The spinner stays up and the content stays hidden until a manager event reaches
		// InitRatingInfoCells.
		this.waitAnimation.gameObject.SetActive(true);
		this.contentLayouter.SetActive(false);
		SingletonMonoBehaviour<AudioManager>.Instance.PlaySingleAudioWithKey("ButtonPress2", null);
		// The type is set before the request, so the layouters and the place lookup in
		// SetTextLabels already match the country tab.
		this.LeaderboardType = LeaderboardScreenNew.LeaderboardScreenType.RatingCountry;
		SingletonMonoBehaviour<MultiplayerGameManager>.Instance.GetTopCountryPlayers(this.numberRatingCells);
	}

	private void ButtonWorld_OnClick()
	{
		this.waitAnimation.gameObject.SetActive(true);
		this.contentLayouter.SetActive(false);
		SingletonMonoBehaviour<AudioManager>.Instance.PlaySingleAudioWithKey("ButtonPress2", null);
		this.LeaderboardType = LeaderboardScreenNew.LeaderboardScreenType.RatingWorld;
		SingletonMonoBehaviour<MultiplayerGameManager>.Instance.GetTopWorldPlayers(this.numberRatingCells);
	}

	private void ButtonLeague_OnClick()
	{
		// League needs no server data, so there is no wait state and no request, only the layout
		// switch done by the setter.
		SingletonMonoBehaviour<AudioManager>.Instance.PlaySingleAudioWithKey("ButtonPress2", null);
		this.LeaderboardType = LeaderboardScreenNew.LeaderboardScreenType.League;
	}

	private void MultiplayerGameManager_OnGetTopRatingPlayers(List<NetworkUser> users)
	{
		this.InitRatingInfoCells(users);
	}

	private void MultiplayerGameManager_OnGetTopFriendsRatingPlayers(List<NetworkUser> users)
	{
		this.InitRatingInfoCells(users);
	}

	private void MultiplayerGameManager_OnGetTopCountryRatingPlayers(List<NetworkUser> users)
	{
		this.InitRatingInfoCells(users);
	}

	/// <summary>
	/// This is the same name as the flag fallback in SetTextLabels, which uses the literal
	/// directly.
	/// </summary>
	private const string DEFAULT_COUNTRY_FLAG_NAME = "unknown";

	[SerializeField]
	private GUILayouter rootLayouter;

	[SerializeField]
	private ScrollView scrollView;

	[SerializeField]
	private GameObject buttonWorldLocked;

	[SerializeField]
	private GameObject buttonCountryLocked;

	[SerializeField]
	private SkeletonAnimation waitAnimation;

	[SerializeField]
	private GameObject contentLayouter;

	[Header("Buttons")]
	[SerializeField]
	private tk2dUIItem buttonLeague;

	[SerializeField]
	private tk2dUIItem buttonWorld;

	[SerializeField]
	private tk2dUIItem buttonCountry;

	[SerializeField]
	private tk2dUIItem buttonBack;

	[Header("Current User Info")]
	[SerializeField]
	private tk2dTextMesh labelNickname;

	[SerializeField]
	private tk2dTextMesh labelPlace;

	[SerializeField]
	private tk2dTextMesh labelScore;

	[SerializeField]
	private tk2dSprite currentPlayerFlag;

	/// <summary>
	/// Sprite name for the buttons of tabs that are not selected.
	/// </summary>
	[SerializeField]
	[SpriteName("buttonLeagueSprite")]
	private string spriteButtonActive;

	/// <summary>
	/// Sprite name for the button of the selected tab.
	/// </summary>
	[SpriteName("buttonLeagueSprite")]
	[SerializeField]
	private string spriteButtonInactive;

	[SerializeField]
	private tk2dSlicedSprite buttonLeagueSprite;

	[SerializeField]
	private tk2dSlicedSprite buttonWorldSprite;

	[SerializeField]
	private tk2dSlicedSprite buttonCountrySprite;

	[SerializeField]
	private Transform scrollContentTransform;

	[SerializeField]
	private GUILayouter leagueLayouter;

	[SerializeField]
	private GUILayouter ratingLayouter;

	[SerializeField]
	private GUILayoutCell ratingHeaderLayouter;

	[SerializeField]
	private GUIRatingInfoCell guiRatingInfoCell;

	[SerializeField]
	private GUILayoutCell ratingItemsHandlerCell;

	[SerializeField]
	private GUIControl bottomHeaderPositionControl;

	[SerializeField]
	private GUIAchievmentsLeaderboard guiAchievments;

	/// <summary>
	/// Holds the default None until the first Show; set it only through LeaderboardType so the
	/// layouters and header stay in step.
	/// </summary>
	private LeaderboardScreenNew.LeaderboardScreenType leaderboardScreenType;

	/// <summary>
	/// This is both the number of pooled cells and the number of players requested, so the two
	/// always match.
	/// </summary>
	[SerializeField]
	private int numberRatingCells = 25;

	/// <summary>
	/// Filled once in Awake and reused for every world, country or friends result.
	/// </summary>
	private List<GUIRatingInfoCell> ratingInfoCells = new List<GUIRatingInfoCell>();

	public enum LeaderboardScreenType
	{
		None,
		League,
		RatingWorld,
		RatingCountry,
		RatingFriends
	}
}
