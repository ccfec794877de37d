/*
 * A singleton that maps string IDs to slice borders, using pair and dictionary wrapper types that
 * Unity can serialize.
 */
using System;
using UnityEngine;

public class tk2dSliceBordersCollector : ScriptableSingleton<tk2dSliceBordersCollector>
{
	[Serializable]
	public class NameToBorderPair : SerializablePair<string, tk2dSliceBorders>
	{
	}

	[Serializable]
	public class NameToBorderDictionary : SerializableDictionary<NameToBorderPair, string, tk2dSliceBorders>
	{
	}

	[SerializeField]
	public NameToBorderDictionary borders;

	/// <summary>
	/// An unknown ID gives a new default borders object instead of null.
	/// </summary>
	public tk2dSliceBorders GetBordersForID(string strID)
	{
		tk2dSliceBorders value;
		if (borders.TryGetValue(strID, out value))
		{
			return value;
		}
		return new tk2dSliceBorders();
	}
}
