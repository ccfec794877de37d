using System.Runtime.InteropServices;
using UnityEngine.Networking;

[StructLayout(LayoutKind.Sequential, Pack = 1)]
public class MultiplayerPlayerData
{
	public int userID;

	[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 64)]
	public string characterID;

	[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 64)]
	public string id;

	[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 64)]
	public string playerName;

	public bool isReady;

	public static MultiplayerPlayerData Create(int userID, string characterID, string id, string playerName)
	{
		MultiplayerPlayerData data = new MultiplayerPlayerData();
		data.userID = userID;
		data.characterID = characterID;
		data.id = id;
		data.playerName = playerName;
		return data;
	}

	public void Write(NetworkWriter writer)
	{
		writer.Write(userID);
		writer.Write(characterID);
		writer.Write(id);
		writer.Write(playerName);
		writer.Write(isReady);
	}

	public static MultiplayerPlayerData Read(NetworkReader reader)
	{
		MultiplayerPlayerData data = Create(reader.ReadInt32(), reader.ReadString(), reader.ReadString(), reader.ReadString());
		data.isReady = reader.ReadBoolean();
		return data;
	}
}
