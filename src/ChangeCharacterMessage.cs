using UnityEngine.Networking;

public class ChangeCharacterMessage : NetworkMessageBase
{
	public string newCharacterID;
	public int upgradeLevel;

	protected override void Serialize(NetworkWriter writer)
	{
		writer.Write(newCharacterID);
		writer.Write(upgradeLevel);
	}

	protected override void Deserialize(NetworkReader reader)
	{
		newCharacterID = reader.ReadString();
		upgradeLevel = reader.ReadInt32();
	}
}
