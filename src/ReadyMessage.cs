using UnityEngine.Networking;

public class ReadyMessage : NetworkMessageBase
{
	public int connectionId;
	public bool isReady;

	protected override void Serialize(NetworkWriter writer)
	{
		writer.Write(connectionId);
		writer.Write(isReady);
	}

	protected override void Deserialize(NetworkReader reader)
	{
		connectionId = reader.ReadInt32();
		isReady = reader.ReadBoolean();
	}
}
