using System.Runtime.InteropServices;

[StructLayout(LayoutKind.Sequential, Pack = 1)]
public class MultiplayerRoomData
{
	[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 64)]
	public string address;

	public int port;

	[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 64)]
	public string name;

	[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 64)]
	public string levelID;

	public MultiplayerPlayerData player;

	public static MultiplayerRoomData Create(int port, string address, string name, string levelID, MultiplayerPlayerData player)
	{
		MultiplayerRoomData data = new MultiplayerRoomData();
		data.port = port;
		data.address = address;
		data.name = name;
		data.levelID = levelID;
		data.player = player;
		return data;
	}
}
