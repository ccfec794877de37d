using System.Collections.Generic;
using UnityEngine;

public static class ArrayExtention
{
	public static T RandomObject<T>(this T[] array)
	{
		return array[Random.Range(0, array.Length)];
	}

	public static T RandomObject<T>(this List<T> list)
	{
		return list[Random.Range(0, list.Count)];
	}

	public static T FirstObject<T>(this List<T> list) where T : class
	{
		return list != null && list.Count > 0 ? list[0] : null;
	}
}
