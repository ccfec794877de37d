using UnityEngine.Networking;

public class CharacterEventMessage : NetworkMessageBase
{
	public int connectionId;
	public int eventType;

	protected override void Serialize(NetworkWriter writer)
	{
		writer.Write(connectionId);
		writer.Write(eventType);
	}

	protected override void Deserialize(NetworkReader reader)
	{
		connectionId = reader.ReadInt32();
		eventType = reader.ReadInt32();
	}
}
