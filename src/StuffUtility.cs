using System.Collections.Generic;
using System.Text;
using UnityEngine;

public static class StuffUtility
{
	#region Public functions
	public static void SetObjectActive(GameObject target, bool isActive)
	{
		if (target != null && target.activeSelf != isActive)
		{
			target.SetActive(isActive);
		}
	}

	public static void DestroyAllChildren(this Transform parent)
	{
		for (int i = parent.childCount - 1; i >= 0; i--)
		{
			Object.Destroy(parent.GetChild(i).gameObject);
		}
	}

	public static void DestroyAllChildren<T>(Transform parent) where T : Component
	{
		foreach (T child in GetFirstLevelChildren<T>(parent, true))
		{
			Object.Destroy(child.gameObject);
		}
	}

	public static List<T> GetFirstLevelChildren<T>(Transform parent, bool includeInactive) where T : Component
	{
		List<T> result = new List<T>();
		for (int i = 0; i < parent.childCount; i++)
		{
			Transform child = parent.GetChild(i);
			T component = child.GetComponent<T>();
			if (component != null && (includeInactive || child.gameObject.activeInHierarchy))
			{
				result.Add(component);
			}
		}
		return result;
	}

	public static Vector2 GetAverageContactPoint(this ContactPoint2D[] contacts)
	{
		Vector2 sum = Vector2.zero;
		foreach (ContactPoint2D contact in contacts)
		{
			sum += contact.point;
		}
		return contacts.Length == 0 ? sum : sum / contacts.Length;
	}

	// Signed angle in degrees from 'from' to 'to', counterclockwise positive.
	public static float Angle(Vector2 from, Vector2 to)
	{
		return Mathf.Atan2(from.x * to.y - from.y * to.x, from.x * to.x + from.y * to.y) * Mathf.Rad2Deg;
	}

	// Rotates 'point' around 'pivot' by 'angle' degrees.
	public static Vector2 Rotate(Vector2 pivot, Vector2 point, float angle)
	{
		float rad = angle * Mathf.Deg2Rad;
		float cos = Mathf.Cos(rad);
		float sin = Mathf.Sin(rad);
		Vector2 offset = point - pivot;
		return pivot + new Vector2(offset.x * cos - offset.y * sin, offset.x * sin + offset.y * cos);
	}

	// The point at 'offset' from 'center', the offset turned by 'angle' degrees around z.
	public static Vector3 Rotate(this Vector3 center, Vector3 offset, float angle)
	{
		return center + Quaternion.Euler(0f, 0f, angle) * offset;
	}

	public static void Clear(StringBuilder builder)
	{
		builder.Length = 0;
	}
	#endregion
}
