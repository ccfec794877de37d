// The store and rewards: ShopManager's store item prefabs, the shop, proposal, reward, game center, tutorial and level managers' settings.
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

namespace HappyRacingStart
{
	public static partial class Scene
	{
		public static void SetUpShop(ShopManager shop)
		{
			List<StoreItemCharacter> characters = new List<StoreItemCharacter>
			{
				ShopCharacter(CharacterID.Homeless, "defaultCharacter", true),
				ShopCharacter(CharacterID.Hipster, "canBuyForCoins", true, "priceCoins", 500, "priceTier", 1),
				ShopCharacter(CharacterID.Daddy, "canBuyForCoins", true, "priceCoins", 1000, "priceTier", 2),
				ShopCharacter(CharacterID.Mim, "canBuyForCoins", true, "priceCoins", 1500, "priceTier", 2, "isNewCharacter", true),
				ShopCharacter(CharacterID.RaceRobot, "isPremium", true, "priceTier", 3),
				ShopCharacter(CharacterID.Dracula, "isPremium", true, "priceTier", 3),
				ShopCharacter(CharacterID.CatLady, "isSpecialTutorial", true),
				ShopCharacter(CharacterID.Lefty, "isSpecialStarterPack", true),
				ShopCharacter(CharacterID.Mario, "isSpecialChallenge", true),
				ShopCharacter(CharacterID.LolPatrol, "isSpecialChallenge", true),
				ShopCharacter(CharacterID.Proffesor, "isSecretCharacter", true, "countLevelsToUnlockSecret", 10),
				ShopCharacter(CharacterID.Neko, "isSpecialVideo", true),
				ShopCharacter(CharacterID.Shopper, "specialLeagueType", LeagueCharacterEnum.Silver),
				ShopCharacter(CharacterID.Ahab, "specialLeagueType", LeagueCharacterEnum.Gold),
				ShopCharacter(CharacterID.Pinky, "specialLeagueType", LeagueCharacterEnum.Platina),
				ShopCharacter(CharacterID.Graham, "specialDailyType", SpecialDailyType.First),
				ShopCharacter(CharacterID.Couple, "specialDailyType", SpecialDailyType.Second),
				ShopCharacter(CharacterID.Terrance, "specialDailyType", SpecialDailyType.Third),
				ShopCharacter(CharacterID.Kim, "subscribeType", SubscribeType.InstagramP, "isFreeCharacter", true),
				ShopCharacter(CharacterID.MiniRider, "specialInviteType", InviteManager.InviteType.PSubscribe, "isFreeCharacter", true)
			};
			object[] pack = { "coinsAddPack", 1000, "middleLeftCharacterID", CharacterID.Daddy, "middleRightCharacterID", CharacterID.Mim };
			Set(shop, "storeItemsCharacters", characters);
			Set(shop, "storeItemsCharactersPayedVersion", characters);
			Set(shop, "storeItemsOffers", new List<StoreItemOffer>
			{
				ShopOffer<StoreItemOffer>("vippack", 10, OfferType.VIP),
				ShopOffer<StoreItemOffer>("doublecoins", 3, OfferType.X2),
				ShopOffer<StoreItemOffer>("allpacks", 5, OfferType.Levels),
				ShopOffer<StoreItemOfferStarterPack>("starterpacknew", 5, OfferType.Starter, pack),
				ShopOffer<StoreItemOfferNoAds>("noads", 2, OfferType.NoAds, "coinsAdd", 500),
				ShopOffer<StoreItemPremiumChestItem>("premiumchest1", 1, OfferType.PremiumChest_x1, "isConsumable", true),
				ShopOffer<StoreItemPremiumChestItem>("premiumchest5", 4, OfferType.PremiumChest_x5, "isConsumable", true),
				ShopOffer<StoreItemPremiumChestItem>("premiumchest10", 7, OfferType.PremiumChest_x10, "isConsumable", true)
			});
			Set(shop, "storeItemsOffersSale", new List<StoreItemOffer>
			{
				ShopOffer<StoreItemOffer>("vippacksale", 5, OfferType.VIP),
				ShopOffer<StoreItemOffer>("doublecoinssale", 2, OfferType.X2),
				ShopOffer<StoreItemOffer>("allpackssale", 3, OfferType.Levels)
			});
			Set(shop, "storeItemsOffersFullPrice", new List<StoreItemOffer>
			{
				ShopOffer<StoreItemOffer>("vippackfull", 15, OfferType.VIP),
				ShopOffer<StoreItemOfferStarterPack>("starterpackfull", 10, OfferType.Starter, pack)
			});
			Set(shop, "storeItemsOffersOld", new List<StoreItemOffer> { ShopOffer<StoreItemOfferStarterPackOld>("starterpack", 3, OfferType.Starter, "coinsAddPack", 500) });
			Set(shop, "storeItemsOffersSaleOld", new List<StoreItemOffer>());
			Set(shop, "storeItemsLevelPacks", new List<StoreItemLevelPack> { ShopItemPrefab<StoreItemLevelPack>("pack_killing_floors", "packID", "killing_floors", "priceTier", 1) });
		}

		public static void SetUpShopScreen(ShopScreen screen)
		{
			Set(screen, "shopItemsDescription", Resources.Load<TextAsset>("ShopItemsDescription"));
			// The cards a screen apart, so the one in view fills the screen; each card's buttons and labels under the layouters
			// that GUIShopCard shows and hides.
			Set(screen, "scrollView", Child<ScrollView>(screen.transform, "scrollView", view => Set(view, "itemStep", 1200f)));
			Set(screen, "templateCard", Prefab<GUIShopCard>("templateCard", card =>
			{
				card.gameObject.AddComponent<GUILayoutCell>();
				Transform root = Holder<GUILayouter>(card, card.transform, "internalRootLayouter");
				Holder<GUILayouter>(card, root, "characterLayouter", "buttonBuyOnlyReal", "buttonBuyReal", "buttonBuyCoins", "buttonChoose", "buttonCurrent", "buttonSpecialDaily", "buttonSpecialVideo", "buttonFree",
					"labelPriceCoins", "labelButtonSpecialDaily", "videoWatchedLabel");
				Holder<GUILayouter>(card, Holder<GUILayouter>(card, root, "offerLayouter", "buttonOffer", "buttonDisableOffer", "additionalButtonOffer", "labelDescriptionOffer", "labelButtonOffer"), "bannerBlockLayouter", "blockBannerCoinsLabel");
				Holder<GUILayouter>(card, root, "rateLayouter", "buttonRate", "additionalButtonRate");
				Holder<GUILayouter>(card, root, "secretCharacterLayouter", "secretCharacterLevelsPassedCountLabel");
			}));
		}

		// The owner's serialized object of that name (a card's layouter, the proposal corner's button), holding the named
		// serialized buttons and labels of the owner, so they show and hide with it.
		private static Transform Holder<T>(Component owner, Transform parent, string name, params string[] fields) where T : Component
		{
			Transform holder = Child<T>(parent, name, component => Set(owner, name, component)).transform;
			foreach (string field in fields)
			{
				Set(owner, field, Placeholder(owner.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).FieldType, field, holder, 5));
			}
			return holder;
		}

		public static void SetUpProposals(ProposalManager proposals)
		{
			Set(proposals, "recommendedCharacters", Resources.Load<TextAsset>("RecommendedCharacters"));
			Set(proposals, "countFreeRecommended", 2);
			Set(proposals, "resultsBetweenForcedPopup", 3);
		}

		// The reward and link settings of SubscribeManager, InviteManager, SinglePlayerRewardManager, LeagueProgressRewardManager; other managers need none.
		public static void SetUpRewards(Component manager)
		{
			if (manager is SubscribeManager)
			{
				Set(manager, "links", new List<SubscribeLink> { new SubscribeLink { subscribeType = SubscribeType.InstagramP, internetLink = "https://instagram.example/happyracing" } });
			}
			else if (manager is InviteManager)
			{
				Set(manager, "inviteLink", "https://happyracing.example/invite");
			}
			else if (manager is SinglePlayerRewardManager)
			{
				Set(manager, "starsToUnlockPackReward", 6);
				Set(manager, "weightForWinCharacter", 1);
				Set(manager, "weightForUpgradeCharacter", 1);
			}
			else if (manager is LeagueProgressRewardManager)
			{
				Set(manager, "rewards", new List<LeagueRewardInfo>
				{
					new LeagueRewardInfo { rank = 2, firstRewardType = LeagueRewardType.Gold, secondRewardType = LeagueRewardType.Chest, gold = 500 },
					new LeagueRewardInfo { rank = 3, firstRewardType = LeagueRewardType.ChallengePack, secondRewardType = LeagueRewardType.Gold, challengePackId = "killing_floors", gold = 1000 },
					new LeagueRewardInfo { rank = 4, firstRewardType = LeagueRewardType.MultiplayerPack, secondRewardType = LeagueRewardType.Chest, multiplayerPackId = "multiplayer_city" }
				});
			}
		}

		public static void SetUpGameCenter(GameCenterManager manager)
		{
			Set(manager, "descriptionGameCenterLevels", Resources.Load<TextAsset>("GameCenter/Levels"));
			Set(manager, "descriptionGameCenterAchievments", Resources.Load<TextAsset>("GameCenter/Achievments"));
		}

		public static void SetUpTutorials(TutorialManager manager)
		{
			Set(manager, "tutorials", new List<TutorialInfo>
			{
				new TutorialInfo { tutorialLevelId = "tutorial_1", opponentsCount = 0, type = TutorialLevelType.Single },
				new TutorialInfo { tutorialLevelId = "tutorial_2", opponentsCount = 2, type = TutorialLevelType.Multiplayer },
				new TutorialInfo { tutorialLevelId = "tutorial_3", opponentsCount = 3, type = TutorialLevelType.Multiplayer }
			});
		}

		public static void SetUpLevelManager(LevelManager manager)
		{
			Set(manager, "descriptionPacks", Resources.Load<TextAsset>("Packs/levels_packs"));
			Set(manager, "descriptionFlatoutPacks", Resources.Load<TextAsset>("Packs/flatout_packs"));
			Set(manager, "multiplayerPacks", Resources.Load<TextAsset>("Packs/multiplayer_packs"));
			Set(manager, "tutorialLevelFirstID", "tutorial_1");
			Set(manager, "tutorialLevelSecondID", "tutorial_2");
			Set(manager, "tutorialLevelThirdID", "tutorial_3");
			Set(manager, "tutorialLevelTryID", "tutorial_try");
			Set(manager, "threeStarsRewardChallenge", 100);
			Set(manager, "firstPassCoins", 50);
			Set(manager, "oneStarsCoins", 10);
			Set(manager, "twoStarsCoins", 20);
			Set(manager, "threeStarsCoins", 30);
			List<LayerBackground> layers = new List<LayerBackground>
			{
				BackgroundLayer("Sky", 40f, new Vector3(0.9f, 0.9f, 0f), 30f),
				BackgroundLayer("Buildings", 16f, new Vector3(0.5f, 0.6f, 0f), 20f),
				BackgroundLayer("Street", 10f, new Vector3(0.2f, 0.3f, 0f), 10f)
			};
			Set(manager, "backgroundPrefabs", new List<Background> { Prefab<Background>("Brooklyn Background", background =>
			{
				Set(background, "backgroundType", BackgroundType.Brooklyn);
				Set(background, "layersPrefabs", layers);
				Set(background, "layersPrefabsLowQuality", new List<LayerBackground>(layers));
				Set(background, "width", 40f);
				Set(background, "backColor", new Color(0.55f, 0.75f, 0.9f, 1f));
			}) });
		}

		// A store item prefab: its id, then pairs of serialized field name and value.
		private static T ShopItemPrefab<T>(string id, params object[] fields) where T : StoreItem
		{
			return Prefab<T>(id, item =>
			{
				Set(item, "shopItemID", id);
				for (int i = 0; i + 1 < fields.Length; i += 2)
				{
					Set(item, (string)fields[i], fields[i + 1]);
				}
			});
		}

		private static StoreItemCharacter ShopCharacter(string id, params object[] fields)
		{
			StoreItemCharacter character = ShopItemPrefab<StoreItemCharacter>(id, fields);
			Set(character, "characterID", id);
			return character;
		}

		private static T ShopOffer<T>(string id, int tier, OfferType type, params object[] fields) where T : StoreItemOffer
		{
			T offer = ShopItemPrefab<T>(id, fields);
			Set(offer, "priceTier", tier);
			Set(offer, "typeOffer", type);
			return offer;
		}

		// A background layer prefab, its one tile a child that the layer repeats along the level.
		private static LayerBackground BackgroundLayer(string name, float tileWidth, Vector3 shiftCoeff, float depth)
		{
			return Prefab<LayerBackground>(name, layer =>
			{
				GameObject tile = EngineHost.CreatePrefab("Tile");
				tile.transform.SetParent(layer.transform, false);
				layer.transform.position = new Vector3(0f, 0f, depth);
				Set(layer, "tile", tile.transform);
				Set(layer, "tileWidth", tileWidth);
				Set(layer, "shiftCoeff", shiftCoeff);
			});
		}
	}
}
