// Stand-in for the Unity engine (UnityEngine): PlayerPrefs, kept as JSON in Application.persistentDataPath so they survive a restart. Not Unity's code; written from the game's calls.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace UnityEngine
{
	public static class PlayerPrefs
	{
		static Dictionary<string, object> store;
		static string storePath;
		static bool dirty;

		static PlayerPrefs()
		{
			AppDomain.CurrentDomain.ProcessExit += (s, e) => Save();
		}

		// stand-in hooks: the file, and the saved values sorted by key
		public static string FilePath { get { return Path.Combine(Application.DataFolder, "PlayerPrefs.json"); } }
		public static IEnumerable<KeyValuePair<string, object>> Entries { get { return Store.OrderBy(kv => kv.Key, StringComparer.Ordinal).ToList(); } }

		// read lazily, again whenever the data folder changes (so a test that points HAPPYRACING_DATA elsewhere gets a fresh store)
		static Dictionary<string, object> Store
		{
			get
			{
				string path = FilePath;
				if (store != null && path == storePath)
					return store;
				Save();
				store = new Dictionary<string, object>();
				storePath = path;
				if (File.Exists(path))
				{
					foreach (var p in JObject.Parse(File.ReadAllText(path)).Properties())
					{
						var v = (JValue)p.Value;
						store[p.Name] = v.Type == JTokenType.Integer ? (object)(int)v : v.Type == JTokenType.Float ? (object)(float)v : (string)v;
					}
				}
				return store;
			}
		}

		public static int GetInt(string key, int defaultValue = 0) { return Get(key, defaultValue); }
		public static float GetFloat(string key, float defaultValue = 0f) { return Get(key, defaultValue); }
		public static string GetString(string key, string defaultValue = "") { return Get(key, defaultValue); }
		public static void SetInt(string key, int value) { Set(key, value); }
		public static void SetFloat(string key, float value) { Set(key, value); }
		public static void SetString(string key, string value) { Set(key, value ?? ""); }
		public static bool HasKey(string key) { return Store.ContainsKey(key); }

		public static void DeleteKey(string key)
		{
			if (Store.Remove(key))
				dirty = true;
		}

		public static void DeleteAll()
		{
			Store.Clear();
			dirty = true;
		}

		public static void Save()
		{
			if (!dirty || store == null)
				return;
			Directory.CreateDirectory(Path.GetDirectoryName(storePath));
			File.WriteAllText(storePath + ".tmp", JsonConvert.SerializeObject(store, Formatting.Indented));
			File.Move(storePath + ".tmp", storePath, true);
			dirty = false;
		}

		static T Get<T>(string key, T defaultValue)
		{
			object v;
			return Store.TryGetValue(key, out v) && v is T ? (T)v : defaultValue;
		}

		static void Set(string key, object value)
		{
			Store[key] = value;
			dirty = true;
		}
	}
}
