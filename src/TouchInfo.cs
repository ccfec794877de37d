using UnityEngine;

public class TouchInfo
{
	#region Variables
	public static float StationaryDelta;

	public int id;
	public Vector2 startPosition;
	public Vector2 position;
	public TouchPhase phase;
	#endregion

	#region Constructors
	public TouchInfo()
	{
	}

	public TouchInfo(Touch touch)
	{
		id = touch.fingerId;
		startPosition = touch.position;
		position = touch.position;
		phase = touch.phase;
	}

	public TouchInfo(TouchInfo other)
	{
		id = other.id;
		startPosition = other.startPosition;
		position = other.position;
		phase = other.phase;
	}
	#endregion

	#region Properties
	public bool IsStationary
	{
		get { return (position - startPosition).magnitude <= StationaryDelta; }
	}
	#endregion

	#region Public functions
	public void UpdatePosition(Vector2 newPosition)
	{
		position = newPosition;
	}
	#endregion
}
