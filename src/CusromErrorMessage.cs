using UnityEngine.Networking;

public class CusromErrorMessage : NetworkMessageBase
{
	public int errorType;

	protected override void Serialize(NetworkWriter writer)
	{
		writer.Write(errorType);
	}

	protected override void Deserialize(NetworkReader reader)
	{
		errorType = reader.ReadInt32();
	}
}
