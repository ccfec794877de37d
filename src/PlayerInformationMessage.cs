using UnityEngine.Networking;

public class PlayerInformationMessage : NetworkMessageBase
{
	public MultiplayerPlayerData playerData;

	protected override void Serialize(NetworkWriter writer)
	{
		playerData.Write(writer);
	}

	protected override void Deserialize(NetworkReader reader)
	{
		playerData = MultiplayerPlayerData.Read(reader);
	}
}
