using UnityEngine;

// A recorded body of a character: gives its pose as frames, and is moved between received frames.
public class TransformRecordObject : RecordObjectBase
{
	#region Variables
	private Transform cachedTransform;
	private Rigidbody2D body;
	private CharacterPart cachedCharacterPart;
	private bool isUsePhysics = true;
	private Transform2DData fromPose;
	private Transform2DData toPose;
	private float fromTime;
	private float toTime;
	private bool hasTarget;
	#endregion

	#region Properties
	public Transform CachedTransform { get { return cachedTransform != null ? cachedTransform : cachedTransform = transform; } }
	public Rigidbody2D Body { get { return body != null ? body : body = GetComponent<Rigidbody2D>(); } }
	public CharacterPart CachedCharacterPart { get { return cachedCharacterPart != null ? cachedCharacterPart : cachedCharacterPart = GetComponent<CharacterPart>(); } }

	// false: the body is moved by the record (kinematic), not by the physics
	public bool IsUsePhysics
	{
		set
		{
			isUsePhysics = value;
			SetBodyType(value ? RigidbodyType2D.Dynamic : RigidbodyType2D.Kinematic);
		}
	}
	#endregion

	#region Public methods
	public void SetBodyType(RigidbodyType2D type)
	{
		if (Body != null)
		{
			Body.bodyType = type;
		}
	}

	public void SetBodyLayer(int layerRagdoll, int layerVehicle)
	{
		gameObject.layer = GetComponentInParent<Vehicle>() != null ? layerVehicle : layerRagdoll;
	}

	public TransformFrameData GetFrameData(float frameTime)
	{
		return new TransformFrameData { frameTime = frameTime, transformData = new Transform2D(CachedTransform).GetData() };
	}

	// Moves from the present pose at startTime to the frame's pose at endTime.
	public void SetFrame(float startTime, float endTime, TransformFrameData frame)
	{
		fromPose = new Transform2D(CachedTransform).GetData();
		toPose = frame.transformData;
		fromTime = startTime;
		toTime = endTime;
		hasTarget = true;
	}

	public void ApplyTime(float time)
	{
		if (!hasTarget || isUsePhysics)
		{
			return;
		}
		float t = toTime > fromTime ? Mathf.Clamp01((time - fromTime) / (toTime - fromTime)) : 1f;
		CachedTransform.position = new Vector3(Mathf.Lerp(fromPose.x, toPose.x, t), Mathf.Lerp(fromPose.y, toPose.y, t), CachedTransform.position.z);
		CachedTransform.rotation = Quaternion.Euler(0f, 0f, fromPose.rotation + Mathf.DeltaAngle(fromPose.rotation, toPose.rotation) * t);
	}
	#endregion
}
