using UnityEngine.Networking;

public class BreakJointMessage : NetworkMessageBase
{
	public int connectionId;
	public string jointIdentifier;

	protected override void Serialize(NetworkWriter writer)
	{
		writer.Write(connectionId);
		writer.Write(jointIdentifier);
	}

	protected override void Deserialize(NetworkReader reader)
	{
		connectionId = reader.ReadInt32();
		jointIdentifier = reader.ReadString();
	}
}
