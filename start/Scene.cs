// The boot scene, built in code as Unity would load it: prefabs registered for Resources.Load, every serialized
// reference a scene would fill given a blank placeholder, then the scene's objects instantiated (Awake runs there).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;

namespace HappyRacingStart
{
	public static partial class Scene
	{
		private static readonly Dictionary<ScreenType, Type> screenClasses = new Dictionary<ScreenType, Type>
		{
			{ ScreenType.DailyGift, typeof(DailyGiftScreen) },
			{ ScreenType.VersusScreen, typeof(VersusScreen) },
			{ ScreenType.Menu, typeof(MainScreen) }, { ScreenType.Main, typeof(MainScreen) }, { ScreenType.Game, typeof(GameScreen) },
			{ ScreenType.Pause, typeof(PauseScreen) }, { ScreenType.Result, typeof(ResultScreenNew) }, { ScreenType.ResultPayed, typeof(ResultScreenPayedVersion) },
			{ ScreenType.ResultMultiplayer, typeof(ResultScreenMultiplayerNew) }, { ScreenType.Packs, typeof(PacksScreen) }, { ScreenType.Shop, typeof(ShopScreen) },
			{ ScreenType.Settings, typeof(SettingsScreenNew) }, { ScreenType.SettingsMultiplayer, typeof(SettingsScreenNew) },
			{ ScreenType.Leaderboard, typeof(LeaderboardScreenNew) }, { ScreenType.Multiplayer, typeof(MultiplayerScreen) }, { ScreenType.MultiplayerWifi, typeof(MultiplayerWifiScreen) }
		};

		private static readonly Dictionary<PopupType, Type> popupClasses = new Dictionary<PopupType, Type>
		{
			{ PopupType.NoAds, typeof(NoAdsPopup) }, { PopupType.PremiumChest, typeof(PremiumChestPopup) }, { PopupType.Rate, typeof(RatePopup) }, { PopupType.UnlockAllPacks, typeof(UnlockAllPacksPopup) },
			{ PopupType.Login, typeof(LoginPopup) },
			{ PopupType.MessagePopup, typeof(MessagePopup) }, { PopupType.EnterNickname, typeof(GUIEnterNicknamePopup) }, { PopupType.ChooseControl, typeof(GameControlTypePopup) },
			{ PopupType.ControlTutorial, typeof(ControlTutorialPopup) }, { PopupType.WhatsNew, typeof(WhatsNewPopup) }, { PopupType.Roulette, typeof(RoulettePopup) },
			{ PopupType.Try, typeof(TryPopup) }, { PopupType.VideoCharacter, typeof(VideoCharacterPopup) }, { PopupType.InviteCharacter, typeof(InviteCharacterPopup) },
			{ PopupType.Subscribe, typeof(SubscribeCharacterPopup) }, { PopupType.StarterPack, typeof(StarterPackPopup) }, { PopupType.DoubleCoins, typeof(DoubleCoinsPopup) },
			{ PopupType.BecomeVipPlayer, typeof(BecomeVipPlayerPopup) }, { PopupType.ProgressLeague, typeof(LeagueProgressPopup) },
			{ PopupType.UnlockLeagueCharacter, typeof(UnlockLeagueCharacterPopup) }, { PopupType.UnlockSecretCharacter, typeof(UnlockSecretCharacterPopup) },
			{ PopupType.UpgradeCharacter, typeof(UpgradeCharacterPopup) }
		};

		// GameManager with its managers prefabs and the game camera, then instantiated: its Awake brings the managers in.
		public static void Build()
		{
			RegisterObstacles();
			List<GameObject> managers = new List<GameObject>();
			// The saved progress and the shop first: the other managers read them as they wake.
			foreach (Type type in typeof(GameManager).Assembly.GetTypes().Where(IsManager).OrderBy(t => t == typeof(StatisticsManager) ? 0 : t == typeof(ShopManager) ? 1 : 2).ThenBy(t => t.Name))
			{
				managers.Add(Prefab(type, type.Name, Configure).gameObject);
			}
			managers.Add(GuiRoot());
			GameManager gameManager = Prefab<GameManager>("GameManager", manager =>
			{
				Set(manager, "managers", managers);
				Set(manager, "gameCamera", Prefab<CameraController>("GameCamera", camera => Set(camera, "cachedCamera", camera.gameObject.AddComponent<tk2dCamera>())));
			});
			UnityEngine.Object.Instantiate(gameManager.gameObject).name = "GameManager";
		}

		private static bool IsManager(Type type)
		{
			for (Type baseType = type.BaseType; baseType != null; baseType = baseType.BaseType)
			{
				if (baseType.IsGenericType && baseType.GetGenericTypeDefinition() == typeof(SingletonMonoBehaviour<>))
				{
					return !type.IsAbstract && type != typeof(GameManager) && type != typeof(GUIManager);
				}
			}
			return false;
		}

		// What a scene gives each manager beyond blank placeholders: its lists and data files.
		private static void Configure(Component manager)
		{
			if (manager is CharacterManager characters)
			{
				SetUpCharacterManager(characters);
			}
			else if (manager is ShopManager shop)
			{
				SetUpShop(shop);
			}
			else if (manager is LevelManager levels)
			{
				SetUpLevelManager(levels);
			}
			else if (manager is ProposalManager proposals)
			{
				SetUpProposals(proposals);
			}
			else if (manager is GameCenterManager gameCenter)
			{
				SetUpGameCenter(gameCenter);
			}
			else if (manager is TutorialManager tutorials)
			{
				SetUpTutorials(tutorials);
			}
			else
			{
				SetUpRewards(manager);
			}
		}

		// The GUI root: GUIManager over the screen and popup managers, the backdrop, loading and proposal screens.
		private static GameObject GuiRoot()
		{
			return Prefab<GUIManager>("GUI", gui =>
			{
				Transform root = gui.transform;
				Set(gui, "screenManager", Child<GUIScreenManager>(root, "Screens", screens =>
				{
					Set(screens, "screens", Enum.GetValues(typeof(ScreenType)).Cast<ScreenType>().Where(t => t != ScreenType.None).Select(Screen).ToList());
					Set(screens, "screensWithoutSwitchAnimation", new List<ScreenType>());
					Set(screens, "screensClearingHistory", new List<ScreenType> { ScreenType.Menu, ScreenType.Main });
					Set(screens, "screensWithoutBackground", new List<ScreenType> { ScreenType.Game, ScreenType.Tutorial });
					Set(screens, "screensWithoutBanner", new List<ScreenType>());
					Set(screens, "screensWithComboCounter", new List<ScreenType> { ScreenType.Game });
					Set(screens, "screensCreateWithLoad", new List<ScreenType> { ScreenType.Game });
				}));
				Set(gui, "popupManager", Child<GUIPopupManager>(root, "Popups", popups => Set(popups, "popups", Enum.GetValues(typeof(PopupType)).Cast<PopupType>().Select(Popup).ToList())));
				Set(gui, "backgroundScreen", Child<GUIBackgroundScreen>(root, "Background", background =>
				{
					Set(background, "screensWithGround", new List<ScreenType> { ScreenType.Main, ScreenType.Menu });
					Set(background, "curve", new AnimationCurve(new Keyframe(0f, 1f), new Keyframe(1f, 1f)));
				}));
				Set(gui, "loadingScreen", Child<GUILoadingScreen>(root, "Loading"));
				Set(gui, "proposalScreen", Child<GUIProposalScreen>(root, "Proposal", corner => Holder<tk2dUIItem>(corner, corner.transform, "buttonProposal", "labelOneLineProposal", "labelFirstLineProposal", "labelSecondLineProposal")));
				Set(gui, "guiCharacters", CharacterIds().Select(id => Prefab<GUICharacter>("GUICharacter_" + id, character => Set(character, "characterID", id))).ToList());
				Child<tk2dUIManager>(root, "UIManager");
				Set(gui, "guiCamera", Child<tk2dCamera>(root, "GUICamera", camera => camera.CameraSettings.orthographicPixelsPerMeter = 1f));
			}).gameObject;
		}

		private static GUIScreen Screen(ScreenType type)
		{
			Type component;
			return (GUIScreen)Prefab(screenClasses.TryGetValue(type, out component) ? component : typeof(GUIScreen), type + "Screen", screen =>
			{
				Set(screen, "type", type);
				if (screen is ShopScreen shop)
				{
					SetUpShopScreen(shop);
				}
				else if (screen is PacksScreen)
				{
					Set(screen, "packItemPrefab", PackItem());
				}
				else if (screen is VersusScreen)
				{
					Set(screen, "quickRacePlayersList", Enumerable.Range(1, 4).Select(number => Child<GUIQuickRacePlayerInfo>(screen.transform, "player" + number)).ToList());
				}
				else if (screen is MultiplayerWifiScreen wifi)
				{
					SetUpWifiScreen(wifi);
				}
				else if (screen is ResultScreenNew)
				{
					SetUpResultScreen((GUIScreen)screen);
				}
			});
		}

		private static GUIPopup Popup(PopupType type)
		{
			Type component;
			return (GUIPopup)Prefab(popupClasses.TryGetValue(type, out component) ? component : typeof(GUIPopup), type + "Popup", popup =>
			{
				Set(popup, "typePopup", type);
				if (popup is TryPopup)
				{
					// each offer's button under the layouter that TryPopup shows for it
					Holder<GUILayouter>(popup, popup.transform, "layouterBuyMoneyFreeTry", "buttonFree");
					Holder<GUILayouter>(popup, popup.transform, "layouterBuyVideo", "buttonVideo");
					Holder<GUILayouter>(popup, popup.transform, "layouterChoose", "buttonChoose");
				}
			});
		}

		// The nearest concrete kind of an abstract component type (tk2dBaseSprite: tk2dSprite), as a scene would hold.
		private static Type Concrete(Type type)
		{
			return new[] { type.Assembly, typeof(GameManager).Assembly }.Distinct().SelectMany(assembly => assembly.GetTypes())
				.Where(candidate => !candidate.IsAbstract && !candidate.IsGenericTypeDefinition && type.IsAssignableFrom(candidate))
				.OrderBy(candidate => Depth(candidate) - Depth(type)).ThenBy(candidate => candidate.Name, StringComparer.Ordinal).FirstOrDefault() ?? type;
		}

		private static int Depth(Type type)
		{
			int depth = 0;
			for (; type != null; type = type.BaseType)
			{
				depth++;
			}
			return depth;
		}

		// A pack's card: its button on the root (PacksScreen names it pack_<id>) and eight level cells, buttonLevel1..8.
		private static GUILevelPackItem PackItem()
		{
			return Prefab<GUILevelPackItem>("PackItem", item =>
			{
				item.gameObject.AddComponent<tk2dUIItem>();
				// the lock button sits on the lock, shown only while the pack is locked
				Spine.Unity.SkeletonAnimation lockAnimation = Child<Spine.Unity.SkeletonAnimation>(item.transform, "lockSkeletonAnimation");
				Set(item, "lockSkeletonAnimation", lockAnimation);
				Set(item, "buttonLockLevelPack", Child<tk2dUIItem>(lockAnimation.transform, "buttonLockLevelPack"));
				Set(item, "cellsLevels", Enumerable.Range(1, 8).Select(number => Child<GUILevel>(item.transform, "Level" + number, level => Set(level, "button", Child<tk2dUIItem>(level.transform, "buttonLevel" + number)))).ToArray());
			});
		}

		// The result's buttons under resultLayouter, the chest's under chestLayouter: the screen swaps the two.
		private static void SetUpResultScreen(GUIScreen screen)
		{
			Transform result = Holder<GUILayouter>(screen, screen.transform, "resultLayouter", "buttonGetProposal", "buttonRateUs");
			Holder<GUIControl>(screen, result, "buttonControl", "buttonRestart", "buttonNext", "buttonOnlyNext");
			Transform chest = Holder<GUILayouter>(screen, screen.transform, "chestLayouter");
			Holder<GUIControl>(screen, chest, "getProposalButtonControl", "buttonGetProposalOnChest", "buttonRateUsOnChest");
			Holder<GUIControl>(screen, chest, "buttonCloseProposalControl", "buttonCloseProposal");
		}

		private static IEnumerable<string> CharacterIds()
		{
			return typeof(CharacterID).GetFields(BindingFlags.Public | BindingFlags.Static).Where(field => field.IsLiteral).Select(field => (string)field.GetValue(null));
		}

		private static T Child<T>(Transform parent, string name, Action<T> setup = null) where T : Component
		{
			GameObject child = EngineHost.CreatePrefab(name);
			child.transform.SetParent(parent, false);
			T component = child.AddComponent<T>();
			if (setup != null)
			{
				setup(component);
			}
			return component;
		}

		// A prefab holding one component of the type, its empty references given placeholders.
		public static T Prefab<T>(string name, Action<T> setup = null) where T : Component
		{
			return (T)Prefab(typeof(T), name, component => { if (setup != null) setup((T)component); });
		}

		public static Component Prefab(Type type, string name, Action<Component> setup = null)
		{
			GameObject prefab = EngineHost.CreatePrefab(name);
			Component component = type == typeof(Transform) ? prefab.transform : prefab.AddComponent(type);
			if (setup != null)
			{
				setup(component);
			}
			FillPlaceholders(prefab);
			return component;
		}

		// Sets a serialized field, as the inspector would, on the field's declaring class or a base of it.
		public static void Set(object target, string field, object value)
		{
			for (Type type = target.GetType(); type != null; type = type.BaseType)
			{
				FieldInfo info = type.GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly);
				if (info != null)
				{
					info.SetValue(target, value);
					return;
				}
			}
			throw new MissingFieldException(target.GetType().Name, field);
		}

		public static object Get(object target, string field)
		{
			for (Type type = target.GetType(); type != null; type = type.BaseType)
			{
				FieldInfo info = type.GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly);
				if (info != null)
				{
					return info.GetValue(target);
				}
			}
			throw new MissingFieldException(target.GetType().Name, field);
		}

		// Gives each empty serialized reference of the prefab's components a blank object of its type, as a scene would,
		// then the serialized values their defaults (SerializedDefaults).
		public static void FillPlaceholders(GameObject prefab, int depth = 5)
		{
			if (depth <= 0)
			{
				return;
			}
			foreach (Component component in prefab.GetComponentsInChildren<Component>(true).ToArray())
			{
				foreach (FieldInfo field in SerializedFields(component.GetType()))
				{
					if (typeof(UnityEngine.Object).IsAssignableFrom(field.FieldType) && field.GetValue(component) as UnityEngine.Object == null)
					{
						field.SetValue(component, Placeholder(field.FieldType, field.Name, component.transform, depth));
					}
				}
			}
			SerializedDefaults(prefab);
			LookUpSpineEvents(prefab);
			SetUpSkeletons(prefab);
		}

		// The inspector binds each [SpineEvent] name to its skeleton's data: the event is looked up there, so the blank
		// skeleton raises it when an animation ends.
		private static void LookUpSpineEvents(GameObject prefab)
		{
			foreach (Component component in prefab.GetComponentsInChildren<Component>(true))
			{
				foreach (FieldInfo field in SerializedFields(component.GetType()))
				{
					Spine.Unity.SpineEventAttribute spineEvent = (Spine.Unity.SpineEventAttribute)Attribute.GetCustomAttribute(field, typeof(Spine.Unity.SpineEventAttribute));
					Spine.Unity.SkeletonAnimation skeleton = spineEvent != null ? SerializedFields(component.GetType()).FirstOrDefault(data => data.Name == spineEvent.dataField)?.GetValue(component) as Spine.Unity.SkeletonAnimation : null;
					if (skeleton != null)
					{
						skeleton.Skeleton.Data.FindEvent((string)field.GetValue(component));
					}
				}
			}
		}

		// Unity's serializer never leaves a serialized list, array, string or plain [Serializable] class of a script null:
		// each gets its empty value (a Spine or sprite name its field's name, a list of sprite names numbered), nested classes too.
		public static void SerializedDefaults(GameObject root)
		{
			foreach (Component component in root.GetComponentsInChildren<Component>(true))
			{
				SerializedDefaults(component, 0);
			}
		}

		private static void SerializedDefaults(object target, int depth)
		{
			foreach (FieldInfo field in SerializedFields(target.GetType()))
			{
				Type type = field.FieldType;
				object value = field.GetValue(target);
				if (value == null && type == typeof(string))
				{
					field.SetValue(target, field.IsDefined(typeof(Spine.Unity.SpineAnimationAttribute), false) || field.IsDefined(typeof(Spine.Unity.SpineEventAttribute), false) || field.IsDefined(typeof(SpriteNameAttribute), false) ? field.Name : string.Empty);
				}
				else if (value is string[] names && field.IsDefined(typeof(SpriteNameAttribute), false))
				{
					for (int i = 0; i < names.Length; i++)
					{
						names[i] = names[i] ?? field.Name + i;
					}
				}
				else if (value == null && type.IsArray)
				{
					field.SetValue(target, Array.CreateInstance(type.GetElementType(), 0));
				}
				else if (value == null && type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
				{
					field.SetValue(target, Activator.CreateInstance(type));
				}
				else if (depth < 5 && type.IsClass && !type.IsAbstract && type.IsSerializable && !typeof(UnityEngine.Object).IsAssignableFrom(type) && !typeof(Delegate).IsAssignableFrom(type) && (value != null || type.GetConstructor(Type.EmptyTypes) != null))
				{
					if (value == null)
					{
						field.SetValue(target, value = Activator.CreateInstance(type));
					}
					SerializedDefaults(value, depth + 1);
				}
			}
		}

		// Public and [SerializeField] fields of a script and its bases, as the inspector shows them.
		private static IEnumerable<FieldInfo> SerializedFields(Type type)
		{
			for (; type != null && type != typeof(MonoBehaviour) && type != typeof(Component) && type != typeof(object); type = type.BaseType)
			{
				foreach (FieldInfo field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if ((field.IsPublic || field.IsDefined(typeof(SerializeField), false)) && !field.IsNotSerialized && !field.IsInitOnly)
					{
						yield return field;
					}
				}
			}
		}

		private static UnityEngine.Object Placeholder(Type type, string name, Transform parent, int depth)
		{
			if (type.IsAbstract && typeof(Component).IsAssignableFrom(type))
			{
				type = Concrete(type);
			}
			if (type == typeof(GameObject) || (typeof(Component).IsAssignableFrom(type) && !type.IsAbstract && type != typeof(Transform)))
			{
				// A template the code instantiates (a "...Prefab" or "template..." field) is a project asset, not a child.
				bool template = name.IndexOf("prefab", StringComparison.OrdinalIgnoreCase) >= 0 || name.StartsWith("template", StringComparison.OrdinalIgnoreCase);
				GameObject placeholder = EngineHost.CreatePrefab(name);
				if (!template)
				{
					placeholder.transform.SetParent(parent, false);
				}
				if (type == typeof(GameObject))
				{
					return placeholder;
				}
				Component component = placeholder.AddComponent(type);
				if (template && parent.GetComponentInParent<GUIControl>() != null && placeholder.GetComponent<GUILayoutCell>() == null)
				{
					placeholder.AddComponent<GUILayoutCell>();
				}
				FillPlaceholders(placeholder, depth - 1);
				return component;
			}
			if (typeof(ScriptableObject).IsAssignableFrom(type) && !type.IsAbstract)
			{
				return ScriptableObject.CreateInstance(type);
			}
			if (type == typeof(Transform))
			{
				GameObject placeholder = EngineHost.CreatePrefab(name);
				placeholder.transform.SetParent(parent, false);
				return placeholder.transform;
			}
			return null;
		}
	}
}
