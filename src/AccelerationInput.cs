using System;
using UnityEngine;

// The rotation input of a vehicle: the rotate buttons, or the device tilt (Input.acceleration.x).
[Serializable]
public class AccelerationInput
{
	#region Constants
	private const float MAX_TILT = 0.3f;
	#endregion

	#region Variables
	[SerializeField] private float buttonsAcceleration = 5f;

	private ControlType controlType;
	private RotateDirection rotDir;
	private float currentAcceleration;
	#endregion

	#region Properties
	public ControlType ControlType { set { controlType = value; currentAcceleration = 0f; } }
	public RotateDirection RotDir { get { return rotDir; } set { rotDir = value; } }
	// -1..1, positive rotates counterclockwise
	public float CurrentAcceleration { get { return currentAcceleration; } }
	#endregion

	#region Public methods
	public void Init()
	{
		controlType = SingletonMonoBehaviour<GameManager>.Instance.TypeControl;
		rotDir = RotateDirection.None;
		currentAcceleration = 0f;
	}

	public void UpdateInput(float deltaTime)
	{
		if (controlType == ControlType.Gyroscope)
		{
			float tilt = Mathf.Clamp(Input.acceleration.x, -MAX_TILT, MAX_TILT) / MAX_TILT;
			currentAcceleration = Mathf.Clamp(Mathf.Tan(tilt * Mathf.PI * 0.35f) * 0.5f, -1f, 1f);
		}
		else
		{
			float target = rotDir == RotateDirection.Forward ? 1f : (rotDir == RotateDirection.Back ? -1f : 0f);
			currentAcceleration += Mathf.Clamp(target - currentAcceleration, -buttonsAcceleration * deltaTime, buttonsAcceleration * deltaTime);
		}
	}
	#endregion
}
