using System;
using System.Collections.Generic;
using UnityEngine;

// A dictionary the inspector can edit: kept as a list of pairs, looked up through a map built on first use.
[Serializable]
public class SerializableDictionary<TPair, TKey, TValue> where TPair : SerializablePair<TKey, TValue>, new()
{
	#region Variables
	[SerializeField]
	private List<TPair> pairs = new List<TPair>();
	private Dictionary<TKey, TValue> map;
	#endregion

	#region Public functions
	public bool TryGetValue(TKey key, out TValue value)
	{
		if (map == null)
		{
			map = new Dictionary<TKey, TValue>();
			foreach (TPair pair in pairs)
			{
				map[pair.key] = pair.value;
			}
		}
		return map.TryGetValue(key, out value);
	}
	#endregion
}
