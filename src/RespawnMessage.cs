using UnityEngine;
using UnityEngine.Networking;

public class RespawnMessage : NetworkMessageBase
{
	public int connectionId;
	public Vector2 position;

	protected override void Serialize(NetworkWriter writer)
	{
		writer.Write(connectionId);
		writer.Write(position);
	}

	protected override void Deserialize(NetworkReader reader)
	{
		connectionId = reader.ReadInt32();
		position = reader.ReadVector2();
	}
}
