using System.Collections.Generic;
using Core.LocaliationKeys;
using UnityEngine;

public class LocalisationManager : SingletonMonoBehaviour<LocalisationManager>
{
	#region Variables
	[SerializeField]
	private string language = LocalisationFiles.DEFAULT_LANGUAGE;

	private Dictionary<string, string> texts;
	#endregion

	#region Properties
	private Dictionary<string, string> Texts
	{
		get
		{
			if (texts == null)
			{
				texts = new Dictionary<string, string>();
				TextAsset asset = Resources.Load<TextAsset>(PathUtils.AppendPathComponent(LocalisationFiles.FOLDER, language));
				if (asset == null)
				{
					CustomDebug.LogError("LocalisationManager: no texts for " + language);
					return texts;
				}
				foreach (string line in CSVReader.SplitCsvGridByRows(asset.text))
				{
					int separator = line.IndexOf('=');
					if (separator > 0 && !line.StartsWith("#"))
					{
						texts[line.Substring(0, separator).Trim()] = line.Substring(separator + 1).Replace("\\n", "\n");
					}
				}
			}
			return texts;
		}
	}
	#endregion

	#region Public functions
	public static string LocalizedStringOrSource(string key)
	{
		string text;
		return key != null && Instance != null && Instance.Texts.TryGetValue(key, out text) ? text : key;
	}

	public string GetTextByKey(string key)
	{
		string text;
		if (key != null && Texts.TryGetValue(key, out text))
		{
			return text;
		}
		CustomDebug.LogError("LocalisationManager: no text for key " + key);
		return string.Empty;
	}
	#endregion
}
