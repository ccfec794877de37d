using UnityEngine.Networking;

public class ChangeLevelMessage : NetworkMessageBase
{
	public string levelID;

	protected override void Serialize(NetworkWriter writer)
	{
		writer.Write(levelID);
	}

	protected override void Deserialize(NetworkReader reader)
	{
		levelID = reader.ReadString();
	}
}
