using UnityEngine.Networking;

public class StopFireMessage : NetworkMessageBase
{
	public string partIdentifire;
	public int connectedID;

	protected override void Serialize(NetworkWriter writer)
	{
		writer.Write(partIdentifire);
		writer.Write(connectedID);
	}

	protected override void Deserialize(NetworkReader reader)
	{
		partIdentifire = reader.ReadString();
		connectedID = reader.ReadInt32();
	}
}
