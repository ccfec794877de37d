using System;
using System.IO;
using System.Linq;
using HappyRacingStart;
using UnityEngine;
using Xunit;

// Level progress and its saving, and the rules the play rests on (stars, coins, tricks, damage, mines).
public class ProgressAndLevelTests
{
	private readonly Commands commands = new Commands(TextWriter.Null);

	[Fact]
	public void PassingLevelGivesStarsAndCoinsOpensNextAndSurvivesRestart()
	{
		string data = Boot();
		Finish(Play("level_1_1"), 20f);
		StatisticsManager stats = StatisticsManager.Instance;
		Assert.Equal(ScreenType.Result, GUIManager.ActiveScreen.Type);
		Assert.Equal(3, LevelManager.Instance.CurrentLevelStars);
		Assert.Equal(3, stats.Stars);
		Assert.Equal(3, stats.GetStarsLevel("level_1_1"));
		Assert.Equal(100, stats.Coins);
		Assert.Equal(1, stats.GetOpenStatusLevel("level_1_2"));
		Assert.Equal(0, stats.GetStarsLevel("level_1_2"));
		Assert.False(PlayerPrefs.HasKey("IsChallengeRewardGivenLevel_level_1_1"));
		EngineHost.ApplicationPause(true);
		Assert.True(PlayerPrefs.HasKey("IsChallengeRewardGivenLevel_level_1_1"));

		Environment.SetEnvironmentVariable("HAPPYRACING_DATA", data + "-elsewhere");
		Assert.Equal(0, CustomPlayerPrefs.GetInt("Stars"));
		Boot(data);
		stats = StatisticsManager.Instance;
		Assert.Equal(3, stats.Stars);
		Assert.Equal(100, stats.Coins);
		Assert.Equal(3, stats.GetStarsLevel("level_1_1"));
		Assert.Equal(1, stats.GetOpenStatusLevel("level_1_2"));
		Assert.True(LevelManager.Instance.Packs.Single(p => p.PackId == "killing_floors").IsStarsOpenPack);
		LevelManager.Instance.CurrentLevelID = "level_1_1";
		Assert.False(ProposalManager.Instance.IsChallengeRewardAvailable);
	}

	[Fact]
	public void StarsFollowResultTimeAndReplayNeverLowersThem()
	{
		Boot();
		Finish(Play("level_1_1"), 31f);
		StatisticsManager stats = StatisticsManager.Instance;
		Assert.Equal(2, LevelManager.Instance.CurrentLevelStars);
		Assert.Equal(50 + 20, LevelManager.Instance.CoinsCurrentLevel);
		Assert.Equal(0, stats.Coins);
		Assert.Equal(31f, stats.GetBestLevelResult("level_1_1"), 1);

		commands.Run("click buttonRestart");
		Finish(Ride(), 41f);
		Assert.Equal(1, LevelManager.Instance.CurrentLevelStars);
		Assert.Equal(10, LevelManager.Instance.CoinsCurrentLevel);
		Assert.Equal(2, stats.Stars);
		Assert.Equal(2, stats.GetStarsLevel("level_1_1"));
		Assert.Equal(1, stats.GetLevelAttemptsWithoutStarsIncrease("level_1_1"));
		Assert.Equal(31f, stats.GetBestLevelResult("level_1_1"), 1);
	}

	[Fact]
	public void TricksPayTheirRewardAndACounterOnlyWhenCountedEnough()
	{
		Boot();
		Character character = Play("level_1_1").LevelCharacter;
		TrickManager tricks = TrickManager.Instance;
		tricks.RegisterTrick(TrickIdentifier.Backflip, character);
		Assert.Equal(50, tricks.CompletedTricksReward);
		Assert.Equal(TrickIdentifier.Backflip, GUIManager.ActiveScreen.GetComponentInChildren<GUITrick>().CurTrickIdentifier);
		tricks.RegisterTrick(TrickIdentifier.Wasted, character);
		commands.Run("frames 200");
		Assert.Equal(50, tricks.CompletedTricksReward);
		tricks.RegisterTrick(TrickIdentifier.Wasted, character);
		commands.Run("frames 30");
		tricks.RegisterTrick(TrickIdentifier.Wasted, character);
		commands.Run("frames 200");
		Assert.Equal(50 + 2 * 50, tricks.CompletedTricksReward);
	}

	[Fact]
	public void DamageDestroysPartAndHeadLossKillsRider()
	{
		Boot();
		Ragdoll rider = Play("level_1_1").LevelCharacter.MainRagdoll;
		CharacterPart head = rider.CachedPartsList.Single(p => p.PartType == CharacterPartType.Head);
		head.ApplyDamage(Damage.Create(30f, Damage.DamageType.Beat, Vector2.zero, Vector2.up));
		Assert.Equal(20f, head.PartHealth);
		Assert.False(head.IsDestroyed);
		Assert.Equal(120f, rider.CharacterHealth);
		head.ApplyDamage(Damage.Create(40f, Damage.DamageType.Cut, Vector2.zero, Vector2.up));
		Assert.True(head.IsDestroyed);
		Assert.Equal(100f, rider.CharacterHealth);
		commands.Run("frames 5");
		Assert.True(rider.IsHeadOff);
		Assert.DoesNotContain(head, rider.CachedPartsList);
		Assert.False(rider.IsDead);
		commands.Run("frames 330");
		Assert.True(rider.IsDead);
	}

	[Fact]
	public void MineExplosionDamagesOnlyPartsInItsRadius()
	{
		Boot();
		Character character = Play("level_1_1").LevelCharacter;
		LandMine mine = LevelManager.Instance.CurrentLevel.LevelObjects.OfType<LandMine>().Single();
		character.transform.position = mine.transform.position + new Vector3(-1f, 0f, 0f);
		CharacterPart[] parts = character.GetComponentsInChildren<CharacterPart>();
		CharacterPart head = parts.Single(p => p.PartType == CharacterPartType.Head);
		head.transform.position = mine.transform.position + new Vector3(8f, 0f, 0f);
		commands.Run("touch LandMine Body");
		commands.Run("frames 20");
		Assert.All(parts, p => Assert.Equal(p.FullPartHealth, p.PartHealth));
		commands.Run("frames 30");
		Assert.All(parts.Where(p => p != head), p => Assert.True(p.IsDestroyed, p.name));
		Assert.Equal(50f, head.PartHealth);
		Assert.False(head.IsDestroyed);
		Assert.False(mine.gameObject.activeSelf);
	}

	// Boots the game with the tutorial passed and prefs in the given (or a fresh) folder; returns the folder.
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
		Scene.Build();
		commands.Run("frames 120");
		return data;
	}

	// Starts the level as a level button of the packs does (GUILevelPackItem.GUILevel_OnClick), then rides.
	private CompanyLevel Play(string levelID)
	{
		LevelManager.Instance.CurrentLevelID = levelID;
		GameManager.Instance.StartGame();
		return Ride();
	}

	// Waits for the level, closes the offer popup and gives gas: the level runs.
	private CompanyLevel Ride()
	{
		commands.Run("frames 300");
		commands.Run("click buttonClose");
		commands.Run("frames 30");
		commands.Run("down buttonMoveRight");
		commands.Run("frames 1");
		Assert.False(GameManager.Instance.IsGamePaused);
		return (CompanyLevel)LevelManager.Instance.CurrentLevel;
	}

	// Rides until the result reaches the time, then enters the finish platform and lets the result screen run.
	private void Finish(CompanyLevel level, float seconds)
	{
		commands.Run("frames " + (int)((seconds - level.LevelResult) * 60f));
		commands.Run("touch FinishPlatform Body");
		commands.Run("frames 600");
		Assert.True(LevelManager.Instance.IsLevelFinished);
	}
}
