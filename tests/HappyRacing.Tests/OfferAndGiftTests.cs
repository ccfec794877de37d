using System;
using System.IO;
using System.Linq;
using HappyRacingStart;
using UnityEngine;
using Xunit;

// The offer popups, the daily gift and trying a recommended character, reached as a player would.
public class OfferAndGiftTests
{
	private readonly Commands commands = new Commands(TextWriter.Null);

	private string Boot(string data = null)
	{
		EngineHost.Reset();
		CustomPlayerPrefs.Save();
		data = data ?? Path.Combine(Path.GetTempPath(), "hr-" + Guid.NewGuid());
		Environment.SetEnvironmentVariable("HAPPYRACING_DATA", data);
		foreach (string phase in new[] { "1", "2", "3" })
		{
			CustomPlayerPrefs.SetBool("Tutorial_Pass_Phase" + phase, true);
		}
		CustomPlayerPrefs.SetInt("Levels_Pass", 3);
		Scene.Build();
		Run("frames 120", "click buttonBackground", "frames 30");
		return data;
	}

	private void Run(params string[] lines)
	{
		foreach (string line in lines)
		{
			commands.Run(line);
		}
	}

	// Only a test's own call makes the billing stand-in pay.
	private void Paid(params string[] lines)
	{
		LLStoreManager.TestPaid = true;
		try
		{
			Run(lines);
		}
		finally
		{
			LLStoreManager.TestPaid = false;
		}
	}

	private static StoreItemCharacter Shop(string id)
	{
		return ShopManager.Instance.StoreItemsCharacters.Find(c => c.CharacterID == id);
	}

	[Fact]
	public void NoAdsPopupGrantsNothingUnpaidAndTheNoAdsOfferWhenPaid()
	{
		Boot();
		StatisticsManager stats = StatisticsManager.Instance;
		int coins = stats.Coins;
		Run("click button", "frames 60");
		Assert.Equal(PopupType.NoAds, GUIManager.ActivePopup.TypePopup);
		Run("click buyButton", "frames 120");
		Assert.False(stats.IsNoADSEnable);
		Assert.Equal(coins, stats.Coins);
		Assert.Equal(PopupType.NoAds, GUIManager.ActivePopup.TypePopup);
		Paid("click buyButton", "frames 120");
		Assert.True(stats.IsNoADSEnable);
		Assert.Equal(coins + 500, stats.Coins);
		Assert.True(GUIManager.ActivePopup == null);
	}

	[Fact]
	public void PremiumChestCardsPopupOpensThePaidChestsInTheRoulette()
	{
		Boot();
		Run("click buttonChallenge", "frames 120");
		GUIShopCard card = UnityEngine.Object.FindObjectsOfType<GUIShopCard>().First(c => (Scene.Get(c, "currentStoreOffer") as StoreItemOffer)?.TypeOffer == OfferType.PremiumChest_x1);
		((tk2dUIItem)Scene.Get(card, "buttonOffer")).RaiseClick();
		Run("frames 60");
		Assert.Equal(PopupType.PremiumChest, GUIManager.ActivePopup.TypePopup);
		Run("click buyX5Button", "frames 120");
		Assert.Equal(0, StatisticsManager.PremiumChestCount);
		Assert.Equal(PopupType.PremiumChest, GUIManager.ActivePopup.TypePopup);
		Paid("click buyX5Button", "frames 120");
		Assert.Equal(PopupType.Roulette, GUIManager.ActivePopup.TypePopup);
		Assert.Equal(RouletteChestType.Premium, RouletteManager.Instance.ChestType);
		Assert.Equal(4, StatisticsManager.PremiumChestCount);
	}

	[Fact]
	public void RatePopupAfterAResultClosesLaterAndRatesNow()
	{
		Boot();
		LevelManager.Instance.CurrentLevelID = "level_1_1";
		GameManager.Instance.StartGame();
		Run("frames 300", "click buttonClose", "frames 30", "down buttonMoveRight", "frames 1200", "touch FinishPlatform Body", "frames 900");
		Assert.Equal(ScreenType.Result, GUIManager.ActiveScreen.Type);
		Assert.Equal(PopupType.Rate, GUIManager.ActivePopup.TypePopup);
		Run("click buttonLater", "frames 60");
		Assert.True(GUIManager.ActivePopup == null);
		Assert.True(RateMeManager.Instance.IsRateItunesAvalaible);
		ProposalManager.Instance.GetProposalPopup();
		Run("frames 60", "click buttonRate", "frames 60");
		Assert.True(GUIManager.ActivePopup == null);
		Assert.False(RateMeManager.Instance.IsRateItunesAvalaible);
	}

	[Fact]
	public void LockedPackOffersAllPacksWhichOpenOnlyWhenPaid()
	{
		Boot();
		GUIManager.ShowNextScreen(ScreenType.Packs);
		Run("frames 600", "click buttonLockLevelPack", "frames 60");
		Assert.Equal(PopupType.UnlockAllPacks, GUIManager.ActivePopup.TypePopup);
		GUILevelPackItem locked = UnityEngine.Object.FindObjectsOfType<GUILevelPackItem>().Single(item => item.LevelsPack.PackId == "killing_floors");
		Run("click buyButton", "frames 120");
		Assert.False(locked.LevelsPack.IsStarsOpenPack);
		Paid("click buyButton", "frames 120");
		Assert.True(locked.LevelsPack.IsStarsOpenPack);
		Assert.True(locked.IsOpen);
		Assert.True(GUIManager.ActivePopup == null);
	}

	[Fact]
	public void DailyGiftFromTheCornerIsTakenOnceADayAndSaved()
	{
		string data = Boot();
		Run("frames 60");
		((tk2dUIItem)Scene.Get(GUIManager.ProposalScreen, "buttonProposal")).RaiseClick();
		Run("frames 120");
		Assert.Equal(ScreenType.DailyGift, GUIManager.ActiveScreen.Type);
		Run("click buttonTake", "frames 120");
		Assert.Equal(ScreenType.Menu, GUIManager.ActiveScreen.Type);
		Assert.True(Shop(CharacterID.Graham).CanChoose);
		int coins = StatisticsManager.Instance.Coins;
		GiftManager.Instance.OpenGift();
		Assert.False(Shop(CharacterID.Couple).CanChoose);
		Assert.Equal(coins, StatisticsManager.Instance.Coins);
		Boot(data);
		Assert.True(Shop(CharacterID.Graham).CanChoose);
		Assert.False(GiftManager.Instance.IsGiftAvailable);
		Assert.Equal(2, GiftManager.Instance.GiftNumber);
	}

	[Fact]
	public void TryPopupOffersARecommendedCharacterNotOwnedAndTriesItForTheLevel()
	{
		Boot();
		LevelManager.Instance.CurrentLevelID = "level_1_1";
		GameManager.Instance.StartGame();
		Run("frames 300");
		Assert.Equal(PopupType.Try, GUIManager.ActivePopup.TypePopup);
		Assert.Equal(CharacterID.Hipster, ProposalManager.Instance.CharacterFree.CharacterID);
		Run("click buttonFree", "frames 300");
		Assert.True(GUIManager.ActivePopup == null);
		Assert.Equal(CharacterID.Hipster, CharacterManager.Instance.CurrentCharacterID);
		Assert.False(Shop(CharacterID.Hipster).CanChoose);
	}

	[Fact]
	public void LeagueRewardChestOnTheRightOpensTheRoulette()
	{
		Boot();
		LeagueProgressPopup.ShowPopup(new LeagueRewardInfo { rank = 2, firstRewardType = LeagueRewardType.Gold, secondRewardType = LeagueRewardType.Chest, gold = 500 });
		Run("frames 120", "click buyButton", "frames 240");
		Assert.Equal(PopupType.Roulette, GUIManager.ActivePopup.TypePopup);
	}
}
