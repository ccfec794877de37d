using System.Collections.Generic;
using System.Runtime.InteropServices;
using UnityEngine.Networking;

public class MovementMessage : NetworkMessageBase
{
	#region Frame descriptions
	public struct MultiplayerFrameDesc
	{
		public int timeStamp;
		public int connectionId;
		public int playersCount;
		public float frameTime;
	}

	public struct MultiplayerPlayerFrameDesc
	{
		public int userID;
		public int translateFrameCount;
	}
	#endregion

	#region Variables
	public int currentNumber;
	public MultiplayerFrameDesc multiplayerFrameDesc;
	public MultiplayerPlayerFrameDesc[] multiplayerPlayerFrameDescs;
	public TransformFrameData[] transformFramesDatas;
	#endregion

	// The sender's own player: one frame per TransformRecordObject of its character, in hierarchy order.
	public static MovementMessage Create(int timeStamp, int connectionId, List<MultiplayerPlayerBase> players, float frameTime)
	{
		List<MultiplayerPlayerFrameDesc> playerDescs = new List<MultiplayerPlayerFrameDesc>();
		List<TransformFrameData> frames = new List<TransformFrameData>();
		for (int i = 0; i < players.Count; i++)
		{
			MultiplayerPlayerBase player = players[i];
			if (player != null && player.ConnectionID == connectionId && player.CurrentCharacter != null)
			{
				TransformRecordObject[] parts = player.CurrentCharacter.GetComponentsInChildren<TransformRecordObject>();
				for (int j = 0; j < parts.Length; j++)
				{
					frames.Add(parts[j].GetFrameData(frameTime));
				}
				MultiplayerPlayerFrameDesc playerDesc = new MultiplayerPlayerFrameDesc();
				playerDesc.userID = connectionId;
				playerDesc.translateFrameCount = parts.Length;
				playerDescs.Add(playerDesc);
			}
		}
		MovementMessage message = new MovementMessage();
		message.multiplayerFrameDesc.timeStamp = timeStamp;
		message.multiplayerFrameDesc.connectionId = connectionId;
		message.multiplayerFrameDesc.playersCount = playerDescs.Count;
		message.multiplayerFrameDesc.frameTime = frameTime;
		message.multiplayerPlayerFrameDescs = playerDescs.ToArray();
		message.transformFramesDatas = frames.ToArray();
		return message;
	}

	#region Serialization
	protected override void Serialize(NetworkWriter writer)
	{
		writer.Write(currentNumber);
		writer.Write(multiplayerFrameDesc.timeStamp);
		writer.Write(multiplayerFrameDesc.connectionId);
		writer.Write(multiplayerFrameDesc.playersCount);
		writer.Write(multiplayerFrameDesc.frameTime);
		for (int i = 0; i < multiplayerFrameDesc.playersCount; i++)
		{
			writer.Write(multiplayerPlayerFrameDescs[i].userID);
			writer.Write(multiplayerPlayerFrameDescs[i].translateFrameCount);
		}
		int size = Marshal.SizeOf(typeof(TransformFrameData));
		writer.Write(transformFramesDatas.Length);
		for (int i = 0; i < transformFramesDatas.Length; i++)
		{
			writer.Write(BinaryDataHelper.WriteBinary(transformFramesDatas[i]), size);
		}
	}

	protected override void Deserialize(NetworkReader reader)
	{
		currentNumber = reader.ReadInt32();
		multiplayerFrameDesc.timeStamp = reader.ReadInt32();
		multiplayerFrameDesc.connectionId = reader.ReadInt32();
		multiplayerFrameDesc.playersCount = reader.ReadInt32();
		multiplayerFrameDesc.frameTime = reader.ReadSingle();
		multiplayerPlayerFrameDescs = new MultiplayerPlayerFrameDesc[multiplayerFrameDesc.playersCount];
		for (int i = 0; i < multiplayerPlayerFrameDescs.Length; i++)
		{
			multiplayerPlayerFrameDescs[i].userID = reader.ReadInt32();
			multiplayerPlayerFrameDescs[i].translateFrameCount = reader.ReadInt32();
		}
		int size = Marshal.SizeOf(typeof(TransformFrameData));
		transformFramesDatas = new TransformFrameData[reader.ReadInt32()];
		for (int i = 0; i < transformFramesDatas.Length; i++)
		{
			transformFramesDatas[i] = BinaryDataHelper.ReadBinary<TransformFrameData>(reader.ReadBytes(size));
		}
	}
	#endregion
}
