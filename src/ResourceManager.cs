using System;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UnityEngine;

public class ResourceManager : SingletonMonoBehaviour<ResourceManager>
{
	#region Constants
	public const string FOLDER_OBSTACLES = "Obstacles";
	#endregion

	#region Public methods
	public Level LoadLevel(string text)
	{
		JObject levelFile = JObject.Parse(text);
		GameMode gameMode = (GameMode)Enum.Parse(typeof(GameMode), (string)levelFile["gameMode"], true);
		Type levelType = gameMode == GameMode.Tutorial ? typeof(TutorialLevel) : gameMode == GameMode.Multiplayer ? typeof(MultiplayerLevel) : typeof(CompanyLevel);

		Level level = (Level)new GameObject("Level").AddComponent(levelType);
		level.GameMode = gameMode;
		JToken rect = levelFile["levelRect"];
		level.LevelRect = new Rect((float)rect["x"], (float)rect["y"], (float)rect["width"], (float)rect["height"]);

		foreach (JToken objectToken in levelFile["objects"])
		{
			string prefabName = (string)objectToken["prefab"];
			ObstacleBase prefab = Resources.Load<ObstacleBase>(PathUtils.AppendPathComponent(FOLDER_OBSTACLES, prefabName));
			if (prefab == null)
			{
				CustomDebug.LogError("Level object prefab not found: " + prefabName);
				continue;
			}

			JToken position = objectToken["position"];
			Vector3 objectPosition = position != null ? new Vector3((float)position["x"], (float)position["y"], 0.0f) : Vector3.zero;
			ObstacleBase obstacle = Instantiate(prefab, objectPosition, Quaternion.Euler(0.0f, 0.0f, (float?)objectToken["rotation"] ?? 0.0f));
			obstacle.name = prefabName;
			string uid = (string)objectToken["uid"];
			if (uid != null)
			{
				obstacle.UID = new Guid(uid);
			}
			JToken description = objectToken["description"];
			obstacle.DeserializeObject(description != null ? description.ToString(Formatting.None) : "{}");
			level.AddLevelObject(obstacle, objectPosition);
		}

		return level;
	}

	public void UnloadLevel(Level level, bool freeMemory)
	{
		if (level != null)
		{
			Destroy(level.gameObject);
		}

		if (freeMemory)
		{
			GC.Collect();
		}
	}
	#endregion
}
