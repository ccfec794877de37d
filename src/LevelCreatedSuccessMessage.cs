using UnityEngine.Networking;

public class LevelCreatedSuccessMessage : NetworkMessageBase
{
	public int connectionId;

	protected override void Serialize(NetworkWriter writer)
	{
		writer.Write(connectionId);
	}

	protected override void Deserialize(NetworkReader reader)
	{
		connectionId = reader.ReadInt32();
	}
}
