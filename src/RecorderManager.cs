using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using UnityEngine;

// The ghosts of a ghost race: fetches other players' records of the level from the server and makes them ready players of the room.
public class RecorderManager : SingletonMonoBehaviour<RecorderManager>
{
	#region Variables
	private readonly Dictionary<int, RecordUserData> recordUsers = new Dictionary<int, RecordUserData>();
	private readonly List<RecordUserDataRecive> requests = new List<RecordUserDataRecive>();
	private int requestNumber;
	#endregion

	#region Public methods
	// The ghosts found join the room with ids 1, 2, ...; a room that the server cannot fill is made smaller.
	public void SendRequestGetTracks(string characterID, string levelID, int count)
	{
		StopRequest();
		recordUsers.Clear();
		int number = requestNumber;
		var parameters = new Dictionary<string, string> { { "level", levelID }, { "character", characterID }, { "limit", count.ToString() } };
		SingletonMonoBehaviour<MultiplayerGameManager>.Instance.LoadLevelByFilter(parameters, (response) =>
		{
			if (number != requestNumber)
			{
				return;
			}
			NetworkData networkData = response != null && response.StatusCode == 200 ? JsonUtility.FromJson<NetworkData>(response.DataAsText) : null;
			int found = networkData != null ? networkData.results.Length : 0;
			CustomDebug.Log("RecorderManager: " + found + " tracks of " + levelID);
			MultiplayerRoom room = SingletonMonoBehaviour<MultiplayerGameManager>.Instance.Room;
			if (found > 0 && found + 1 < room.MaxPlayersCount)
			{
				room.Initialize(room.LevelID, found + 1, room.CurrentID);
			}
			for (int i = 0; i < found; i++)
			{
				int id = i + 1;
				RecordUserDataRecive recive = new RecordUserDataRecive();
				recive.OnRecive += (received) =>
				{
					if (requests.Remove(received))
					{
						CreateRecordUser(id, received.RecordData);
					}
				};
				requests.Add(recive);
				recive.Initialize(networkData.results[i]);
			}
		});
	}

	public void StopRequest()
	{
		requestNumber++;
		requests.Clear();
	}

	public void CreateRecordUser(int id, RecordUserData recordUserData)
	{
		byte[] data = recordUserData != null ? recordUserData.data : null;
		FileHeader_V1 header = data != null ? BinaryDataHelper.ReadBinary<FileHeader_V1>(data) : null;
		if (header == null)
		{
			CustomDebug.LogError("RecorderManager: no record for ghost " + id);
			return;
		}
		AnimationInfoData info = BinaryDataHelper.ReadBinary<AnimationInfoData>(data.Skip(Marshal.SizeOf(typeof(FileHeader_V1))).ToArray());
		recordUsers[id] = recordUserData;
		MultiplayerRoom room = SingletonMonoBehaviour<MultiplayerGameManager>.Instance.Room;
		room.AddNewPlayer(id, recordUserData.userName);
		room.SetCharacter(id, header.characterID);
		room.SetCharacterUpgradeLevel(id, info != null ? info.upgradeLevel : 0);
		room.SetCountry(id, recordUserData.countryCode);
		room.SetLevelCreated(id, true);
		room.SetReady(id, true);
	}

	public RecordUserData GetRecordUserData(int id)
	{
		RecordUserData recordUserData;
		return recordUsers.TryGetValue(id, out recordUserData) ? recordUserData : null;
	}
	#endregion
}
