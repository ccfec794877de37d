public class MultiplayerPack : LevelsPack
{
	public MultiplayerPack(string packsDescription, int packNumber) : base(packsDescription, packNumber)
	{
	}
}
