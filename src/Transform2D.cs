using System;
using UnityEngine;

// A 2D pose: position and rotation about z (degrees).
[Serializable]
public class Transform2D
{
	#region Variables
	public Vector2 position;
	public float rotation;
	#endregion

	public Transform2D()
	{
	}

	public Transform2D(Transform transform)
	{
		position = transform.position;
		rotation = transform.eulerAngles.z;
	}

	public Transform2D(ref Transform2DData data)
	{
		position = new Vector2(data.x, data.y);
		rotation = data.rotation;
	}

	#region Public methods
	public Transform2DData GetData()
	{
		return new Transform2DData { x = position.x, y = position.y, rotation = rotation };
	}
	#endregion
}
