using Newtonsoft.Json.Linq;
using UnityEngine;

namespace LevelEditor
{
	public static class LevelWriter
	{
		public static string Save(Level level)
		{
			Rect rect = level.LevelRect;
			JArray objects = new JArray();
			foreach (ObstacleBase obstacle in level.LevelObjects)
			{
				Vector3 position = obstacle.CachedTransform.localPosition;
				objects.Add(new JObject(new JProperty("prefab", obstacle.PrefabName), new JProperty("uid", obstacle.UID.ToString()),
					new JProperty("position", new JObject(new JProperty("x", position.x), new JProperty("y", position.y))),
					new JProperty("rotation", obstacle.CachedTransform.localEulerAngles.z), new JProperty("description", JObject.Parse(obstacle.SerializeObject()))));
			}
			return new JObject(new JProperty("gameMode", level.GameMode.ToString()),
				new JProperty("levelRect", new JObject(new JProperty("x", rect.x), new JProperty("y", rect.y), new JProperty("width", rect.width), new JProperty("height", rect.height))),
				new JProperty("objects", objects)).ToString();
		}
	}
}
