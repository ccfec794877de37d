using System;
using UnityEngine;

[Serializable]
public class SerializablePair<TKey, TValue>
{
	#region Variables
	[SerializeField]
	public TKey key;
	[SerializeField]
	public TValue value;
	#endregion
}
