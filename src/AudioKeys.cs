/// <summary>
/// Holds string constants in five nested groups (InGame, UI, Music, Ambient and Voice), plus a
/// Category class whose five values spell those group names. Nothing here has state or behaviour,
/// so no call order applies; code that uses a constant passes along only its string. With C#'s
/// default equality, exact spelling and casing decide whether two such strings match, not the
/// identifier. Because the members are const, C# copies each value into every compiled caller, so a
/// changed value reaches another assembly only after that assembly is rebuilt.
/// </summary>
public class AudioKeys{
	
	/// <summary>
	/// Each value equals the simple name of one sibling class: "Music", "UI", "InGame", "Ambient"
	/// and "Voice". So a category string and its group line up by text alone. Nothing in the code
	/// ties the two together, so renaming a group class leaves these strings as they are.
	/// </summary>
	public class Category
	{
		public const string MUSIC = "Music";
		public const string UI = "UI";
		public const string INGAME = "InGame";
		public const string AMBIENT = "Ambient";
		public const string VOICE = "Voice";

	}
	
	/// <summary>
	/// Keys for in-level events, in loose groups under the inline comments: objects and traps,
	/// vehicle collisions, characters and their rides, pop-ups and atmosphere, and fatality
	/// sequences. Several identifiers do not spell the same words as their values, so search by the
	/// value when tracing a sound string.
	/// </summary>
	public class InGame
	{
		public const string ALARM = "Alarm";
		public const string RESPAWN = "Respawn";

		//OBJECTS
		public const string MULT_FIRE_GEIZER_SPLASH = "GeizerFireSpalsh";
		/// <summary>
		/// This loop key and the splash key above both carry the MULT_ prefix, as does GEIZER_LOOP
		/// below. GEIZER_SPLASH further down is a separate key with its own value, "GeizerSplash".
		/// </summary>
		public const string MULT_FIRE_GEIZER_LOOP = "FireGeizerLoop";

		public const string MULT_GEIZER_LOOP = "GeizerLoop";

		public const string TIMER_BOMB = "TimerBomb";
		public const string LAZER_SHOOTING = "LazerShooting";
		public const string LAZER_START = "LazerStart";
		public const string BARREL_COLIDE = "BarrelColide";

		public const string BIG_ROCK_FALL = "BigRockFall";
		public const string BREAKABLE_PLATFORM_BREAKE = "BreakablePlatformBreake";
		public const string BREAKABLE_PLATFORM_PLANK_BREAKE = "BreakablePlatformPlankBreake";
		public const string GLASS_PLATFORM_BREAKE = "GlassPlatformBreake";
		public const string HANDING_PLATFORM_HOLDER_SNAP = "HandingPlatformHolderSnap";
		/// <summary>
		/// The value begins "Hading", not the "Handing" of the key above. So the two platform keys
		/// share no prefix that a text search on one would also find in the other.
		/// </summary>
		public const string HADNING_PLATFORM_COLIDE = "HadingPlatformColide";
		public const string SWING_COLIDE_PLATFORM = "SwingColidePlatform";
		public const string BOX_DESTROY = "BoxDestroy";
		public const string STONE_COLIDE = "StoneColide";

		public const string BOOST_BEZIER = "BoostBezier";
		/// <summary>
		/// Refer to this member by its identifier exactly as written. Its value is
		/// "CircularSawWork", which shares the "CircularSaw" start with CIRCULAR_SAW_CUT below.
		/// </summary>
		public const string CIRCULAW_SAW_WORK = "CircularSawWork";
		public const string CIRCULAR_SAW_CUT = "CircularSawCut";
		public const string FAN_WORK = "FanWork";
		public const string GEIZER_SPLASH = "GeizerSplash";
		public const string GEIZER_HATCH = "GeizerHatch";
		public const string BUTTON_PRESSED = "ButtonPressed";
		public const string JUMPER_SPRING = "JumperSpring";
		public const string GATES_OPEN = "GatesOpen";
		public const string ELEVATOR_MOVE = "ElevatorMove";
		public const string ELEVATOR_SWITCH = "ElevatorSwitch";
		public const string FIRE = "Fire";

		/// <summary>
		/// The mine explosion and the flying mine explosion are distinct strings. Code that plays
		/// one does not match the other.
		/// </summary>
		public const string MINE_EXPLOSION = "MineExplosion";
		public const string FLYING_MINE_ACTIVATE = "FlyingMineActivate";
		public const string FLYING_MINE_MOVE = "FlyingMineMove";
		public const string FLYING_MINE_EXPLOSION = "FlyingMineExplosion";
		public const string LAND_MINE_TIMER = "LandMineTimer";

		public const string HARPOON_HIT = "HarpoonHit";
		public const string HARPOON_COLIDE = "HarpoonColide";

		public const string SPIKED_PLATFORM_COLIDE = "SpikedPlatformColide";

		public const string PRESS_FALL = "PressFall";
		public const string PRESS_MOVE = "PressMove";

		public const string WRECKING_BALL_HIT = "WreckingBallHit";

		//vehicle hit
		public const string TRAILER_COLIDE = "TrailerColide";
		public const string CABRIOLET_COLIDE = "CabrioletColide";
		public const string BUS_COLIDE = "BusColide";
		public const string CAR_COLIDE = "CarColide";
		/// <summary>
		/// Sits among the vehicle collision keys but carries no vehicle name in its value.
		/// </summary>
		public const string LANDING = "Landing";

		public const string BUS_FALL = "BusFall";
		public const string CAR_FALL = "CarFall";

		//Characters
		public const string CHICKEN_MOVE = "ChickenMove";
		public const string CHICKEN_DEATH = "ChickenDeath";
		/// <summary>
		/// CHICKEN_DEATH, CHICKEN_DEATH_1 and CHICKEN_DEATH_2 are three distinct values. The
		/// unnumbered key does not equal the _1 variant.
		/// </summary>
		public const string CHICKEN_DEATH_1 = "ChickenDeath1";
		public const string CHICKEN_DEATH_2 = "ChickenDeath2";

		public const string PIGEON_MOVE = "PigeonMove";
		public const string PIGEON_DEATH = "PigeonDeath";

		/// <summary>
		/// The digit in each identifier equals the digit in its value, from Bones1 to Bones8. For
		/// example, BONES_5 holds "Bones5".
		/// </summary>
		public const string BONES_1 = "Bones1";
		public const string BONES_2 = "Bones2";
		public const string BONES_3 = "Bones3";
		public const string BONES_4 = "Bones4";
		public const string BONES_5 = "Bones5";
		public const string BONES_6 = "Bones6";
		public const string BONES_7 = "Bones7";
		public const string BONES_8 = "Bones8";

		/// <summary>
		/// Same pattern as the bones keys, for numbers 1 to 3: DAMAGE_BODY_2 holds "DamageBody2".
		/// </summary>
		public const string DAMAGE_BODY_1 = "DamageBody1";
		public const string DAMAGE_BODY_2 = "DamageBody2";
		public const string DAMAGE_BODY_3 = "DamageBody3";

		/// <summary>
		/// The values say "Ride" where the identifiers say DRIVE. The unsuffixed key holds
		/// "ProfessorRide", and the numbered ones start at 2.
		/// </summary>
		public const string PROFESSOR_DRIVE = "ProfessorRide";
		public const string PROFESSOR_DRIVE_2 = "ProfessorRide2";
		public const string PROFESSOR_DRIVE_3 = "ProfessorRide3";
		public const string PROFESSOR_DRIVE_4 = "ProfessorRide4";
		public const string CUTTING_HEAD = "CuttingHead";
		public const string TEAR_LIMB = "TearLimb";
		/// <summary>
		/// The value is "BodyBrake", not a spelling of the identifier's BREAKE.
		/// </summary>
		public const string BODY_BREAKE = "BodyBrake";

		public const string HOMELESS_BRAKE_WHEEL = "HomelessBrakeWheel";
		public const string HOMELESS_BRAKE_TRANSPORT = "HomelessBrakeTransport";
		public const string HOMELESS_WHEEL = "HomelessWheel";
		/// <summary>
		/// Only the numbers 2 and 4 exist for this character's fart keys.
		/// </summary>
		public const string HOMELESS_FART_2 = "HomelessFart2";
		public const string HOMELESS_FART_4 = "HomelessFart4";

		public const string LAWNMOWER_BRAKE_WHEEL = "LawnmowerBrakeWheel";
		public const string LAWNMOWER_BRAKE_TRANSPORT = "LawnmowerBrakeTransport";
		/// <summary>
		/// The identifier reads LAWMOWER, but the value is "LawnmowerExplosion", sharing the
		/// "Lawnmower" start with the other keys in this group.
		/// </summary>
		public const string LAWMOWER_EXPLOSION = "LawnmowerExplosion";
		public const string LAWNMOWER_TURBO = "LawnmowerTurbo";
		public const string LAWNMOWER_DRIVE = "LawnmowerDrive";
		public const string LAWNMOWER_FART_1 = "LawnmowerFart1";
		public const string LAWNMOWER_FART_2 = "LawnmowerFart2";

		public const string HIPSTER_BRAKE_WHEEL= "HipsterBrakeWheel";
		public const string HIPSTER_WHEEL = "HipsterWheel";
		public const string HIPSTER_BRAKE_TRANSPORT = "HipsterBrakeTransport";

		public const string CATLADY_WHEEL = "CatLadyWheel";
		public const string CATLADY_CAT_1 = "CatLadyCat1";
		public const string CATLADY_CAT_2 = "CatLadyCat2";

		/// <summary>
		/// Only this cat death value carries a "_v2" suffix. The other three end in their number
		/// alone.
		/// </summary>
		public const string CAT_DEATH_1 = "Cat_death_1_v2";
		public const string CAT_DEATH_2 = "Cat_death_2";
		public const string CAT_DEATH_3 = "Cat_death_3";
		public const string CAT_DEATH_4 = "Cat_death_4";

		public const string PINKY_DRIVE = "PinkyDrive";
		public const string PINKY_DOG_1 = "PinkyDog1";

		public const string SOLDIER_DRIVE = "SoldierDrive";

		public const string UFO_DRIVE = "UfoDrive";
		public const string UFO_TURBO = "UfoTurbo";

		public const string MOON_ROVER_IDLE = "MoonRoverIdle";
		public const string MOON_ROVER_ACC = "MoonRoverAcc";

		/// <summary>
		/// Holds the same string, "Looney_prof", as UI.SHOP_LOONEY_PROF. A comparison on the value
		/// cannot tell which of the two constants supplied it.
		/// </summary>
		public const string LOONEY_PROF = "Looney_prof";
		public const string PINKY_DOG_2 = "PinkyDog2";

		public const string PINKY_TURBO = "PinkyTurbo";

		public const string RALF_TURBO = "RalfTurbo";

		public const string COUPLE_DRIVE = "CoupleDrive";
		public const string COUPLE_TURBO = "CoupleTurbo";

		public const string TERMINATOR_DRIVE = "TerminatorDrive";
		public const string TERMINATOR_TURBO = "TerminatorTurbo";

		public const string VARG_DRIVE = "VargDrive";
		public const string VARG_TURBO = "VargTurbo";

		//PopUps and Atmos
		public const string SCRILLEX_BEAT = "ScrillexBeat";

		public const string SNORE_MALE = "SnoreMale";
		public const string SNORE_FEMALE = "SnoreFemale";

		public const string SCREAM_FEMALE_IDLE = "ScreamFemaleIdle";
		public const string SCREAM_FEMALE_FINISH = "ScreamFemaleFinish";
		public const string SCREAM_MALE_IDLE = "ScreamMaleIdle";
		public const string SCREAM_MALE_STOP = "ScreamMaleStop";

		public const string BLOOD_FONTAIN_1 = "BloodFontain1";
		public const string BLOOD_FONTAIN_2 = "BloodFontain2";
		/// <summary>
		/// The value spells "Fantain", unlike the "Fontain" of the two keys above. A string built
		/// on the pattern of those two would not equal this one.
		/// </summary>
		public const string BLOOD_FONTAIN_3 = "BloodFantain3";

		public const string PAIN_FEMALE_1 = "PainFemale1";
		public const string PAIN_FEMALE_2 = "PainFemale2";
		public const string PAIN_MALE_1 = "PainMale1";
		public const string PAIN_MALE_2 = "PainMale2";
		public const string PAIN_MALE_3 = "PainMale3";

		//FATALITY!
		public const string CHARACTER_FLAME = "CharacterFlame";

		/// <summary>
		/// The value ends in "normal" although the identifier says LIGHT. Like the two keys below,
		/// it uses underscores and lowercase words.
		/// </summary>
		public const string MAN_PAIN_LIGHT = "Man_pain_normal";
		public const string MAN_PAIN_STRONG = "Man_pain_strong";
		public const string WOMAN_PAIN = "Woman_pain";

		public const string ROBOT_SCREAM = "RobotScream";

		/// <summary>
		/// The three UFO fatality keys are listed depart, ray, arrive. Their order here says
		/// nothing about the order in which they play.
		/// </summary>
		public const string FATALITY_UFO_DEPART = "FatalityUFODepart";
		public const string FATALITY_UFO_RAY = "FatalityUFORay";
		public const string FATALITY_UFO_ARRIVE = "FatalityUFOArrive";

		public const string FATALITY_SPEAR = "FatalitySpear";

		public const string FATALITY_SAFE_START = "FatalitySafeStart";
		public const string FATALITY_SAFE_FALL = "FatalitySafeFall";

		public const string FATALITY_BATS_FLY = "FatalityBatsFly";
		public const string FATALITY_BATS_EAT = "FatalityBatsEat";

		public const string MADNESS_BOOST = "MadnessBoost";
	}

	
	public class UI
	{
		/// <summary>
		/// Keys for menus, shop, rewards and result screens, including one voice-like key per shop
		/// character.
		/// </summary>
		public const string LEAGUE_POPUP = "LeaguePopup";
		/// <summary>
		/// The value says "Hit" where the identifier says STRIKE.
		/// </summary>
		public const string GRAHAM_BOTTLE_STRIKE = "GrahamBottleHit";
		public const string GRAHAM_BOTTLE_BREAK = "GrahamBottleBreak";

		/// <summary>
		/// This value is the ordinary non-empty text "None", not null or an empty string. Code that
		/// tests for a missing key by null or emptiness will treat it as a real key.
		/// </summary>
		public const string NONE = "None";
		public const string COMMERCIAL = "Commercial";

		/// <summary>
		/// These four values use underscores and lowercase words, unlike most of the UI keys.
		/// </summary>
		public const string CHAINSAW_CUT = "Chainsaw_cut";
		public const string BACKSWORD_HIT = "Backsword_hit";
		public const string AXE_HIT = "Axe_hit";
		public const string CHAINSAW_HIT = "Chainsaw_hit";

		public const string LOGO_SOUND = "LogoSound";
		public const string STARTER_PACK_OPEN = "StarterPackOpen";
		public const string BLINK = "Blink";
		public const string INTRO_OUT = "IntroOut";
		public const string UNLOCK_PACK = "UnlockPack";
		public const string ACHIEVEMENT_GET = "AchievementGet";
		public const string SCROLL = "Scroll";
		public const string UNLOCK_LEVEL_1 = "UnlockLevel1";
		public const string UNLOCK_LEVEL_2 = "UnlockLevel2";
		/// <summary>
		/// The value carries a "UI" prefix that the identifier lacks.
		/// </summary>
		public const string WINDOWS_APPEAR = "UIWindowsAppear";
		
		public const string BUTTON_PRESS = "ButtonPress";
		public const string BUTTON_PRESS2 = "ButtonPress2";
		public const string BUTTON_PRESS3 = "ButtonPress3";
		public const string DAILY_GIFT = "DailyGift";
		public const string SHOP_SPIN = "ShopSpin";

		public const string GET_CHARACTER_COMMON = "GetCharacterCommon";
		public const string GET_CHARACTER_RARE = "GetCharacterRare";
		public const string CHARACTER_CHOOSE = "CharacterChoose";

		public const string ROULETTE_SPIN = "RouletteSpin";

		public const string COINS_FEW = "CoinsFew";
		public const string COINS_MIDDLING = "CoinsMiddling";
		public const string COINS_MANY = "CoinsMany";
		public const string COINS_COLLECT = "CoinsCollect";

		public const string FINISH = "Finish";
		public const string OPEN_CHEST = "OpenChest";
		/// <summary>
		/// The value is just "Prize", without the chest wording of the identifier.
		/// </summary>
		public const string CHEST_PRIZE = "Prize";

		public const string RESULT_SCREEN_ROTATE = "ResultScreenRotate";
		public const string RESULT_SCREAM_1 = "ResultScream1";
		public const string RESULT_SCREAM_2 = "ResultScream2";
		public const string RESULT_SCREAM_3 = "ResultScream3";

		/// <summary>
		/// Most shop keys hold "Shop" followed by the character name. SHOP_LOONEY_PROF and
		/// LOL_PATROL in this list do not start with "Shop".
		/// </summary>
		public const string SHOP_AHAB = "ShopAhab";
		public const string SHOP_CATLADY = "ShopCatLady";
		public const string SHOP_COUPLE = "ShopCouple";
		public const string SHOP_DADDY = "ShopDaddy";
		public const string SHOP_DRACULA = "ShopDracula";
		public const string SHOP_HIPSTER = "ShopHipster";
		public const string SHOP_HOMELESS = "ShopHomeless";
		public const string SHOP_KACETWITCH = "ShopKaceTwitch";
		public const string SHOP_KIM = "ShopKim";
		public const string SHOP_LAWNMOVER = "ShopLawnmover";
		public const string SHOP_LEFTY = "ShopLefty";
		public const string SHOP_NEKO = "ShopNeko";
		public const string SHOP_OVERLORD = "ShopOverlord";
		public const string SHOP_PINKY = "ShopPinky";
		public const string SHOP_SHOPPER = "ShopShopper";
		public const string SHOP_TERMINATOR = "ShopTerminator";
		public const string SHOP_TERRANCE = "ShopTerrance";
		public const string SHOP_VARG = "ShopVarg";
		public const string SHOP_WALTERBLACK = "ShopWalterBlack";
		public const string SHOP_XELLIRICKS = "ShopXellirics";
		/// <summary>
		/// Same string as InGame.LOONEY_PROF, so the UI and InGame groups share this one value.
		/// </summary>
		public const string SHOP_LOONEY_PROF = "Looney_prof";
		public const string SHOP_ROBOT_RACER = "ShopRobotRacer";
		public const string SHOP_SOLDIER = "ShopSoldier";
		public const string SHOP_TEENAGERS = "ShopTeenagers";
		public const string SHOP_TRUMP = "ShopTrump";
		public const string SHOP_RALF_LOOP = "ShopRalfLoop";
		public const string SHOP_RALF = "ShopRalf";
		public const string SHOP_BADGUYS_WHEEL = "ShopBadguysWheel";
		public const string SHOP_TRUMP_DRIVE = "ShopTrumpDrive";
		/// <summary>
		/// The value is "ShopProfLoop", while SHOP_PROFESSOR below holds "ShopProf".
		/// </summary>
		public const string SHOP_PROFESSOR_DRIVE = "ShopProfLoop";
		public const string SHOP_PROFESSOR = "ShopProf";
		public const string SHOP_GHOST_GUITAR = "ShopGhostGuitar";
		public const string SHOP_GHOST_DRIVE ="ShopGhostDrive";
		public const string SHOP_PLASMA_GUN = "ShopPlasmaGun";
		public const string SHOP_ARCHI_SHOT = "ShopArchiShot";
		public const string SHOP_WHISTLE = "ShopWhistle";
		public const string SHOP_UFO_IDLE = "ShopUFOIdle";
		public const string SHOP_DOC_MORTY = "ShopDocMorty";
		public const string SHOP_FERNANDO = "ShopFernando";
		public const string SHOP_GORSKIY = "ShopGorskiy";
		public const string LOL_PATROL = "LolPatrol";
		public const string SHOP_PUPIL = "ShopPupil";
		public const string SHOP_MIM = "ShopMim";
		public const string SHOP_MIM_IDLE = "ShopMimIdle";
		public const string SHOP_MOONROVER_IDLE ="ShopMoonRoverIdle";



	}
	
	/// <summary>
	/// Keys for music tracks and menu music transitions.
	/// </summary>
	public class Music
	{
		//Game
		public const string GAMEPLAY = "Gameplay";
		/// <summary>
		/// The numbered gameplay values use an underscore before the digit, and "Gameplay" without
		/// a digit is a separate key.
		/// </summary>
		public const string GAMEPLAY_1 = "Gameplay_1";
		public const string GAMEPLAY_2 = "Gameplay_2";
		public const string GAMEPLAY_3 = "Gameplay_3";
		//RADIO
		public const string GAMEPLAY_RADIO = "GameplayRadio";
		/// <summary>
		/// MENU, MENU_START and MENU_STOP are three separate strings. None of them is derived from
		/// another at run time.
		/// </summary>
		public const string MENU= "Menu";
		public const string MENU_START= "MenuStart";
		public const string MENU_STOP= "MenuStop";
		public const string START_LEVEL= "StartLevel";
	}
	
	/// <summary>
	/// Holds a single key.
	/// </summary>
	public class Ambient
	{
		public const string BROOKLYN_AMBIENT = "BrooklynAmbient";
	}
	
	/// <summary>
	/// Keys for announcer lines. As elsewhere in this class, several values are spelled differently
	/// from their identifiers.
	/// </summary>
	public class Voice
	{
		/// <summary>
		/// The value reads "Challenger" where the identifier reads CHALLENGE.
		/// </summary>
		public const string A_NEW_CHALLENGE_APPROACHES = "ANewChallengerApproaches";
		public const string A_NEW_RANK_RECHED = "ANewRankReched";
		public const string CHECK_POINT = "CheckPoint";
		public const string CHOSE_YOU_CHARACTER = "ChoseYouCharacter";
		public const string COUNTDOWN = "Countdown";
		public const string EXELLENT_CHOICE = "ExellentChoice";
		public const string GO = "GO";
		public const string PLAYER_ONE_READY = "PlayerOneReady";
		public const string PLAYER_TWO_READY = "PlayerTwoReady";
		public const string WELL_YOU_ARE_GETTING_BETTER = "WellYouAreGettingBetter";
		public const string YOU_ARE_CHAMPION = "YouAreChampion";
		public const string YOU_CHARACTER_BECOMES_FASTER = "YouCharacterBecomesFaster";
		public const string YOU_LOSE = "YouLose";
		public const string YOU_WON_A_CHARACTER = "YouWonACharacter";
		/// <summary>
		/// The value is "ChooseYoutChallenge", so match it exactly when searching.
		/// </summary>
		public const string CHOOSE_YOUR_CHALLENNGE = "ChooseYoutChallenge";
		public const string YOU_WON_NOT_MUCH = "YouWonNotMuch";
		/// <summary>
		/// THREE, TWO and ONE are separate keys from COUNTDOWN and from GO.
		/// </summary>
		public const string THREE = "Three";
		public const string TWO = "Two";
		public const string ONE = "One";
	}
}
