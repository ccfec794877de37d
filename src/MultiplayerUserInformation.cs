public class MultiplayerUserInformation
{
	public int connectionID;
	public int checkPointNumber;
	public int place;
	public int characterUpgradeLevel;
	public string userName;
	public string characterID;
	public string country;
	public bool isReady;
	public bool isDead;
	public bool isFinished;
	public bool isLevelCreated;
}
