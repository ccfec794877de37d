using UnityEngine.Networking;

public class SyncConnectionsMessage : NetworkMessageBase
{
	public string levelID;
	public uint playersCount;
	public MultiplayerPlayerData[] multiplayerPlayerDatas;

	protected override void Serialize(NetworkWriter writer)
	{
		writer.Write(levelID);
		writer.Write(playersCount);
		for (int i = 0; i < playersCount; i++)
		{
			multiplayerPlayerDatas[i].Write(writer);
		}
	}

	protected override void Deserialize(NetworkReader reader)
	{
		levelID = reader.ReadString();
		playersCount = reader.ReadUInt32();
		multiplayerPlayerDatas = new MultiplayerPlayerData[playersCount];
		for (int i = 0; i < playersCount; i++)
		{
			multiplayerPlayerDatas[i] = MultiplayerPlayerData.Read(reader);
		}
	}
}
