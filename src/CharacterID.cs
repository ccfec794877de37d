// The character ids (CharacterManager prefabs, the shop table, saved choice), for [Enum(typeof(CharacterID))].
public static class CharacterID
{
	public const string Homeless = "homeless";
	public const string Hipster = "hipster";
	public const string Daddy = "daddy";
	public const string Mim = "mim";
	public const string CatLady = "catlady";
	public const string Lefty = "lefty";
	public const string KaceyTwitch = "kaceytwitch";
	public const string RaceRobot = "racerobot";
	public const string BadGuys = "badguys";
	public const string Dracula = "dracula";
	public const string Proffesor = "proffesor";
	public const string Shopper = "shopper";
	public const string Ahab = "ahab";
	public const string LawnMower = "lawnmower";
	public const string Pinky = "pinky";
	public const string Neko = "neko";
	public const string Graham = "graham";
	public const string MiniRider = "minirider";
	public const string Mario = "mario";
	public const string LolPatrol = "lolpatrol";
	public const string GaleSoldier = "galesoldier";
	public const string Xellirics = "xellirics";
	public const string Couple = "couple";
	public const string Kim = "kim";
	public const string Terrance = "terrance";
	public const string Overlord = "overlord";
	public const string Terminator = "terminator";
	public const string GhostRider = "ghostrider";
	public const string Varg = "varg";
	public const string WalterBlack = "walterblack";
	public const string Trump = "trump";
	public const string PupilMichael = "pupilmichael";
	public const string DocMorty = "docmorty";
	public const string MrGorskiy = "mrgorskiy";
}
