// Stand-in for the Unity engine (UnityEngine): SystemInfo.deviceUniqueIdentifier, one id per data folder (kept in a file there), so each HAPPYRACING_DATA folder is one device. Not Unity's code; written from the game's calls.
using System;
using System.IO;

namespace UnityEngine
{
	public static class SystemInfo
	{
		public static string deviceUniqueIdentifier
		{
			get
			{
				string file = Path.Combine(Application.persistentDataPath, "device_id");
				if (!File.Exists(file))
					File.WriteAllText(file, Guid.NewGuid().ToString("N"));
				return File.ReadAllText(file).Trim();
			}
		}
	}
}
