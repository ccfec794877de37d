using System;
using UnityEngine;

// Spins a body: wheels toward a target speed, or air rotation by acceleration.
[Serializable]
public class Rotator
{
	#region Variables
	public Rigidbody2D rotateBody;
	[SerializeField] private float maxSpeed = 1000f;
	[SerializeField] private float speedAcceleration = 100f;
	[SerializeField] private bool acceleration;
	#endregion

	#region Properties
	public float MaxSpeed { get { return maxSpeed; } set { maxSpeed = value; } }
	public float SpeedAcceleration { get { return speedAcceleration; } set { speedAcceleration = value; } }
	// true: the value adds angular speed (air); false: the body is driven toward MaxSpeed (wheels)
	public bool Acceleration { get { return acceleration; } set { acceleration = value; } }
	#endregion

	#region Public methods
	// Forward spins clockwise (a wheel going right), Back counterclockwise.
	public void ApplyAcceleration(RotateDirection direction, float value)
	{
		if (rotateBody == null || direction == RotateDirection.None)
		{
			return;
		}
		float sign = direction == RotateDirection.Forward ? -1f : 1f;
		float speed = rotateBody.angularVelocity;
		if (acceleration)
		{
			speed += sign * speedAcceleration * value;
		}
		else
		{
			speed += Mathf.Clamp(sign * maxSpeed - speed, -speedAcceleration * value, speedAcceleration * value);
		}
		rotateBody.angularVelocity = Mathf.Clamp(speed, -maxSpeed, maxSpeed);
	}
	#endregion
}
