using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

public static class CustomPlayerPrefs
{
	#region Variables
	private static readonly Dictionary<string, string> memory = new Dictionary<string, string>();
	#endregion

	#region Public functions
	public static bool HasKey(string key)
	{
		return memory.ContainsKey(key) || PlayerPrefs.HasKey(key);
	}

	public static string GetString(string key, string defaultValue = "")
	{
		string value;
		if (memory.TryGetValue(key, out value))
		{
			return value;
		}
		return PlayerPrefs.GetString(key, defaultValue);
	}

	public static void SetString(string key, string value, bool saveInMemory = false)
	{
		if (saveInMemory)
		{
			memory[key] = value;
		}
		else
		{
			memory.Remove(key);
			PlayerPrefs.SetString(key, value);
		}
	}

	public static int GetInt(string key, int defaultValue = 0)
	{
		int value;
		return int.TryParse(GetString(key, null), NumberStyles.Integer, CultureInfo.InvariantCulture, out value) ? value : defaultValue;
	}

	public static void SetInt(string key, int value, bool saveInMemory = false)
	{
		SetString(key, value.ToString(CultureInfo.InvariantCulture), saveInMemory);
	}

	public static bool GetBool(string key, bool defaultValue = false)
	{
		return GetInt(key, defaultValue ? 1 : 0) != 0;
	}

	public static void SetBool(string key, bool value, bool saveInMemory = false)
	{
		SetInt(key, value ? 1 : 0, saveInMemory);
	}

	public static DateTime GetDate(string key)
	{
		return GetDate(key, DateTime.MinValue);
	}

	public static DateTime GetDate(string key, DateTime defaultValue)
	{
		long ticks;
		return long.TryParse(GetString(key, null), NumberStyles.Integer, CultureInfo.InvariantCulture, out ticks) ? new DateTime(ticks) : defaultValue;
	}

	public static void SetDate(string key, DateTime value, bool saveInMemory = false)
	{
		SetString(key, value.Ticks.ToString(CultureInfo.InvariantCulture), saveInMemory);
	}

	public static void DeleteKey(string key)
	{
		memory.Remove(key);
		PlayerPrefs.DeleteKey(key);
	}

	public static void Save()
	{
		foreach (KeyValuePair<string, string> pair in memory)
		{
			PlayerPrefs.SetString(pair.Key, pair.Value);
		}
		memory.Clear();
		PlayerPrefs.Save();
	}
	#endregion
}
