using UnityEngine.Networking;

public class NetworkMessageBase
{
	#region Variables
	public int channelID;

	private byte[] payload;
	#endregion

	#region Public methods
	public T Read<T>() where T : NetworkMessageBase, new()
	{
		T message = new T();
		message.channelID = channelID;
		message.Deserialize(new NetworkReader(payload ?? new byte[0]));
		return message;
	}
	#endregion

	#region Serialization
	protected virtual void Serialize(NetworkWriter writer)
	{
	}

	protected virtual void Deserialize(NetworkReader reader)
	{
	}

	// Frame on the wire: short msgType, int id (server to client: the client's own id), then the message body.
	public byte[] Pack(short msgType, int id)
	{
		NetworkWriter writer = new NetworkWriter();
		writer.Write(msgType);
		writer.Write(id);
		Serialize(writer);
		return writer.ToArray();
	}

	public static NetworkMessageBase Unpack(byte[] buffer, int size, int channelID, out short msgType, out int id)
	{
		NetworkReader reader = new NetworkReader(buffer);
		msgType = reader.ReadInt16();
		id = reader.ReadInt32();
		NetworkMessageBase message = new NetworkMessageBase();
		message.channelID = channelID;
		message.payload = reader.ReadBytes(size - reader.Position);
		return message;
	}
	#endregion
}
