using UnityEngine;

public class SoundObject
{
	#region Variables
	public readonly string Key;
	public readonly Transform Source;
	public readonly bool IsLoop;
	public float TimeLeft;
	public bool IsMuted;
	private Vector3 position;
	#endregion

	#region Constructors
	public SoundObject(string key, Transform source, Vector3 soundPosition, bool isLoop, float length)
	{
		Key = key;
		Source = source;
		position = soundPosition;
		IsLoop = isLoop;
		TimeLeft = length;
		Volume = 1f;
	}
	#endregion

	#region Properties
	public float Volume { get; set; }

	public Vector3 Position
	{
		get { return Source != null ? Source.position : position; }
	}
	#endregion
}
