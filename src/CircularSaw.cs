/*
 * Drives a saw obstacle that spins its blade, optionally travels along a line, a full circle or a
 * back-and-forth arc, and cuts character parts that touch it. All settings live in one
 * serializable description that the properties read and write and that Serialize and Deserialize
 * turn to and from JSON. Init resets travel state and places the circle centre. While the saw is
 * active, UpdateObject spins the blade each frame, damages touching parts, waits out pauses and
 * advances the trajectory. Collision callbacks keep the list of touching parts and per-kind
 * contact counts that start and stop the cut sound, sparks and blood, and the ITriggerable calls
 * switch the saw on or off.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class CircularSaw : ObstacleBase, ITriggerable
{
	/// <summary>
	/// Static has no branch in UpdateObject, so such a saw only spins in place.
	/// </summary>
	public enum MovementTrajectoryType
	{
		Static,

		BackAndForth,

		Circle,

		CustomArc
	}

	public enum TriggerAction
	{
		None,

		Enable,

		Disable
	}

	/// <summary>
	/// Holds every tunable setting and is the unit that Serialize and Deserialize convert, so
	/// fields added here are written and read with it.
	/// </summary>
	[Serializable]
	public class CircularSawDescription
	{
		public MovementTrajectoryType trajectory;

		public bool isActive;

		public float speed;

		public float rotationSpeed;

		/// <summary>
		/// Seconds to pause at each end of a BackAndForth or CustomArc leg.
		/// </summary>
		public float delay;

		public float radius;

		/// <summary>
		/// Length of one BackAndForth leg in world units.
		/// </summary>
		public float distance;

		public float movementAngle;

		/// <summary>
		/// Angle in degrees from the saw's position to the circle centre, used by
		/// RecalcualteCircleCenter and Init.
		/// </summary>
		public float startAngle;

		/// <summary>
		/// Arc swept by one CustomArc leg, in degrees.
		/// </summary>
		public float circularArcLength;

		public TriggerAction triggerEnterAction;

		public TriggerAction triggerExitAction;

		/// <summary>
		/// Dealt once on first contact, then per second while the part stays in contact and the saw
		/// is active.
		/// </summary>
		public float damagePerColision;

		public bool playingSounds;
	}

	private const string SAW_PREFAB_NAME = "CircularSaw";

	[SerializeField]
	private CircularSawDescription description;

	[SerializeField]
	private GameObject sawObject;

	[SerializeField]
	private ParticleSystemHandler sparksParticlePrefab;

	[SerializeField]
	private ParticleSystemHandler bloodParticlePrefab;

	private ParticleSystemHandler sparksEffect;

	private ParticleSystemHandler bloodEffect;

	/// <summary>
	/// True while travel is paused after a reversal; cleared once currentDelay exceeds Delay.
	/// </summary>
	private bool delayEnabled;

	private float currentDelay;

	/// <summary>
	/// Travel accumulated on the current leg, reset to zero at each reversal.
	/// </summary>
	private float distancePassed;

	/// <summary>
	/// Leg direction shared by BackAndForth and CustomArc; false is the first leg after Init.
	/// </summary>
	private bool isMovingBack;

	/// <summary>
	/// Touching parts that sit under a vehicle; sparks start when this leaves zero and stop when it
	/// returns to zero.
	/// </summary>
	private int vehicleCollisionCount;

	private int ragdollCollisionCount;

	/// <summary>
	/// A flag, not a count: the work sound starts when the first part enters the trigger, and any
	/// part leaving resets it.
	/// </summary>
	private bool isSoundTriggered;

	private Vector3 circleCenter;

	private float collisionTimer;

	/// <summary>
	/// Parts currently in contact; each is hit once on entry and then damaged continuously in
	/// UpdateObject, and membership stops the same part being hit twice on repeated entries.
	/// </summary>
	private List<CharacterPart> damagedParts = new List<CharacterPart>();

	public override string PrefabName
	{
		get
		{
			return "CircularSaw";
		}
	}

	public bool IsActive
	{
		get
		{
			return description.isActive;
		}
		set
		{
			description.isActive = value;
		}
	}

	public MovementTrajectoryType TrajectoryType
	{
		get
		{
			return description.trajectory;
		}
		set
		{
			if (description.trajectory != value)
			{
				description.trajectory = value;
			}
		}
	}

	public float Speed
	{
		get
		{
			return description.speed;
		}
		set
		{
			if (description.speed != value)
			{
				description.speed = value;
			}
		}
	}

	public float Radius
	{
		get
		{
			return description.radius;
		}
		set
		{
			if (description.radius != value)
			{
				description.radius = value;
				// The centre depends on radius and start angle, so it is rebuilt from the current
				// position; the other setters only store the value.
				RecalcualteCircleCenter();
			}
		}
	}

	public float Distance
	{
		get
		{
			return description.distance;
		}
		set
		{
			if (description.distance != value)
			{
				description.distance = value;
			}
		}
	}

	public float RotationSpeed
	{
		get
		{
			return description.rotationSpeed;
		}
		set
		{
			if (description.rotationSpeed != value)
			{
				description.rotationSpeed = value;
			}
		}
	}

	public float Delay
	{
		get
		{
			return description.delay;
		}
		set
		{
			if (description.delay != value)
			{
				description.delay = value;
			}
		}
	}

	public float StartAngle
	{
		get
		{
			return description.startAngle;
		}
		set
		{
			if (description.startAngle != value)
			{
				description.startAngle = value;
				RecalcualteCircleCenter();
			}
		}
	}

	public float CircularArcLength
	{
		get
		{
			return description.circularArcLength;
		}
		set
		{
			if (description.circularArcLength != value)
			{
				description.circularArcLength = value;
			}
		}
	}

	public float MovementAngle
	{
		get
		{
			return description.movementAngle;
		}
		set
		{
			if (description.movementAngle != value)
			{
				description.movementAngle = value;
			}
		}
	}

	public TriggerAction TriggerEnterAction
	{
		get
		{
			return description.triggerEnterAction;
		}
		set
		{
			if (description.triggerEnterAction != value)
			{
				description.triggerEnterAction = value;
			}
		}
	}

	public TriggerAction TriggerExitAction
	{
		get
		{
			return description.triggerExitAction;
		}
		set
		{
			if (description.triggerExitAction != value)
			{
				description.triggerExitAction = value;
			}
		}
	}

	public float DamagePerCollision
	{
		get
		{
			return description.damagePerColision;
		}
		set
		{
			if (description.damagePerColision != value)
			{
				description.damagePerColision = value;
			}
		}
	}

	/// <summary>
	/// Created on first read and parented at the saw's origin, so reading it in a collision
	/// callback is what spawns the sparks object.
	/// </summary>
	private ParticleSystemHandler SparksEffect
	{
		get
		{
			if (sparksEffect == null && sparksParticlePrefab != null)
			{
				sparksEffect = UnityEngine.Object.Instantiate(sparksParticlePrefab);
				if (sparksEffect != null)
				{
					sparksEffect.transform.parent = CachedTransform;
					sparksEffect.transform.localPosition = Vector3.zero;
				}
			}
			return sparksEffect;
		}
	}

	public bool PlayingSounds
	{
		get
		{
			return description.playingSounds;
		}
		set
		{
			if (description.playingSounds != value)
			{
				description.playingSounds = value;
			}
		}
	}

	/// <summary>
	/// None leaves IsActive as it was.
	/// </summary>
	public void TriggerEnter()
	{
		if (TriggerEnterAction == TriggerAction.Enable)
		{
			IsActive = true;
		}
		else if (TriggerEnterAction == TriggerAction.Disable)
		{
			IsActive = false;
		}
	}

	public void TriggerExit()
	{
		if (TriggerExitAction == TriggerAction.Enable)
		{
			IsActive = true;
		}
		else if (TriggerExitAction == TriggerAction.Disable)
		{
			IsActive = false;
		}
	}

	private void OnDrawGizmos()
	{
		// Outside play mode Init has not run, so the centre is derived from the current position
		// to keep the gizmo in step with edits.
		if (!UnityEngine.Application.isPlaying)
		{
			RecalcualteCircleCenter();
		}
		if (TrajectoryType == MovementTrajectoryType.Circle)
		{
			Gizmos.color = Color.red;
			Gizmos.DrawWireSphere(circleCenter, Radius);
			return;
		}
		Vector3 vector;
		Vector3 end;
		// Marks the two ends of the current leg with short vertical lines.
		if (TrajectoryType == MovementTrajectoryType.BackAndForth)
		{
			if (isMovingBack)
			{
				vector = new Vector3(0f - Mathf.Cos(MovementAngle * Mathf.Deg2Rad), Mathf.Sin(MovementAngle * Mathf.Deg2Rad)) * distancePassed;
				end = new Vector3(0f - Mathf.Cos((MovementAngle + 180f) * Mathf.Deg2Rad), Mathf.Sin((MovementAngle + 180f) * Mathf.Deg2Rad)) * (Distance - distancePassed);
			}
			else
			{
				vector = new Vector3(Mathf.Cos((MovementAngle + 180f) * Mathf.Deg2Rad), Mathf.Sin((MovementAngle + 180f) * Mathf.Deg2Rad)) * (Distance - distancePassed);
				end = new Vector3(0f - Mathf.Cos((MovementAngle + 180f) * Mathf.Deg2Rad), Mathf.Sin((MovementAngle + 180f) * Mathf.Deg2Rad)) * distancePassed;
			}
			vector += CachedTransform.position;
			end += CachedTransform.position;
			Gizmos.color = Color.red;
			Gizmos.DrawLine(vector, vector + new Vector3(0f, 1f));
			Gizmos.color = Color.red;
			Gizmos.DrawLine(end, end + new Vector3(0f, 1f));
		}
		else if (TrajectoryType == MovementTrajectoryType.CustomArc)
		{
			Gizmos.color = Color.red;
			Gizmos.DrawWireSphere(circleCenter, Radius);
		}
	}

	public override void OnTriggerEnter2D(Collider2D collider)
	{
		if (!isSoundTriggered && collider.GetComponent<CharacterPart>() != null)
		{
			PlayAudioWithKey("CircularSawWork");
			isSoundTriggered = true;
		}
	}

	public override void OnTriggerExit2D(Collider2D collider)
	{
		if (collider.GetComponent<CharacterPart>() != null)
		{
			isSoundTriggered = false;
			StopAudioWithKey("CircularSawWork");
		}
	}

	public override void OnCollisionEnter2D(Collision2D collision)
	{
		CharacterPart characterPart = collision.gameObject.GetComponent<CharacterPart>();
		if (characterPart && !damagedParts.Contains(characterPart))
		{
			// One hit of DamagePerCollision at the first contact point, pushed along the relative
			// velocity; further damage comes from UpdateObject.
			characterPart.ApplyDamage(Damage.Create(DamagePerCollision, Damage.DamageType.Cut, collision.contacts[0].point, collision.relativeVelocity.normalized, float.Epsilon));
			// The cut sound plays only when the first part starts touching, not for each
			// additional part.
			if (damagedParts.Count == 0 && IsActive)
			{
				PlaySingleAudioWithKey("CircularSawCut");
			}
			damagedParts.Add(characterPart);
			Vehicle vehicle = characterPart.GetComponentInParent<Vehicle>();
			Ragdoll ragdoll = characterPart.GetComponentInParent<Ragdoll>();
			// Reading SparksEffect here may instantiate it; a part under a vehicle gets sparks,
			// anything else falls through to the ragdoll branch.
			if (SparksEffect != null && vehicle != null)
			{
				if (vehicleCollisionCount == 0 && IsActive)
				{
					SparksEffect.Play();
				}
				Vector2 averageContactPoint = StuffUtility.GetAverageContactPoint(collision.contacts);
				// Angle from the blade centre to the contact point, turned by 90 degrees: a
				// contact directly to the right gives atan2(0, d) = 0, so z = 90.
				float z = Mathf.Atan2(averageContactPoint.y - sawObject.transform.position.y, averageContactPoint.x - sawObject.transform.position.x) * Mathf.Rad2Deg + 90f;
				SparksEffect.transform.position = averageContactPoint;
				SparksEffect.transform.rotation = Quaternion.Euler(new Vector3(0f, 0f, z));
				vehicleCollisionCount++;
			}
			else
			{
				// Nothing is shown for parts with no ragdoll, or when there is neither an existing
				// effect nor a prefab to make one.
				if (ragdoll == null || (bloodEffect == null && bloodParticlePrefab == null))
				{
					return;
				}
				if (bloodEffect == null)
				{
					// Made once and reused; if a Terminator ragdoll is hit first, the sparks
					// prefab is used, and that choice stays for later ragdolls.
					bloodEffect = UnityEngine.Object.Instantiate((ragdoll.CharacterRagdollType == CharacterRagdollType.Terminator) ? sparksParticlePrefab : bloodParticlePrefab);
				}
				if (bloodEffect)
				{
					bloodEffect.transform.parent = CachedTransform;
					bloodEffect.transform.localPosition = Vector3.zero;
					if (ragdollCollisionCount == 0 && IsActive)
					{
						bloodEffect.Play();
					}
					Vector2 averageContactPoint2 = StuffUtility.GetAverageContactPoint(collision.contacts);
					float z2 = Mathf.Atan2(averageContactPoint2.y - sawObject.transform.position.y, averageContactPoint2.x - sawObject.transform.position.x) * Mathf.Rad2Deg + 90f;
					bloodEffect.transform.position = averageContactPoint2;
					bloodEffect.transform.rotation = Quaternion.Euler(new Vector3(0f, 0f, z2));
					ragdollCollisionCount++;
				}
			}
		}
	}

	public override void OnCollisionExit2D(Collision2D collision)
	{
		CharacterPart part = collision.gameObject.GetComponent<CharacterPart>();
		// Only parts counted on entry are undone, so exits from other colliders leave the counters
		// untouched.
		if (part != null && damagedParts.Contains(part))
		{
			damagedParts.Remove(part);
			if (damagedParts.Count == 0)
			{
				StopAudioWithKey("CircularSawCut");
			}
			// Mirrors the entry branches so the matching counter is decremented; each effect stops
			// when its last contact leaves.
			if (SparksEffect != null && part.GetComponentInParent<Vehicle>())
			{
				vehicleCollisionCount--;
				if (vehicleCollisionCount == 0)
				{
					SparksEffect.Stop();
				}
			}
			else if (bloodEffect != null && part.GetComponentInParent<Ragdoll>())
			{
				ragdollCollisionCount--;
				if (ragdollCollisionCount == 0)
				{
					bloodEffect.Stop();
				}
			}
		}
	}

	public override void Init(Level initLevel)
	{
		base.Init(initLevel);
		isMovingBack = false;
		delayEnabled = false;
		distancePassed = 0f;
		currentDelay = 0f;
		// The centre sits Radius away along StartAngle: StartAngle 90 and Radius 3 put it 3 units
		// above the saw, which then travels around it.
		circleCenter = new Vector3(Mathf.Cos(StartAngle * Mathf.Deg2Rad), Mathf.Sin(StartAngle * Mathf.Deg2Rad)) * Radius + CachedTransform.position;
		IsActive = description.isActive;
	}

	public override void UpdateObject(float deltaTime)
	{
		if (!IsActive)
		{
			return;
		}
		// Blade spin runs before the pause check, so the blade keeps turning while travel is
		// paused.
		float angle = deltaTime * RotationSpeed;
		sawObject.transform.Rotate(new Vector3(0f, 0f, angle));
		if (damagedParts.Count > 0)
		{
			collisionTimer += deltaTime;
			if (collisionTimer > 2f)
			{
				collisionTimer = 0f;
			}
		}
		else
		{
			collisionTimer = 0f;
		}
		// Damage scales with frame time, so a part in contact takes DamagePerCollision per second
		// on top of the entry hit.
		for (int i = 0; i < damagedParts.Count; i++)
		{
			CharacterPart characterPart = damagedParts[i];
			if (characterPart)
			{
				characterPart.ApplyDamage(Damage.Create(DamagePerCollision * deltaTime, Damage.DamageType.Cut, characterPart.CachedTransform.position, Vector2.zero, float.Epsilon));
			}
		}
		// The pause counts up from zero, and once it passes Delay, movement resumes in the same
		// frame.
		if (delayEnabled)
		{
			currentDelay += deltaTime;
			if (currentDelay > Delay)
			{
				delayEnabled = false;
			}
			else
			{
				return;
			}
		}
		// The first leg moves opposite to MovementAngle: with angle 0, Distance 4 and Speed 2, the
		// saw goes left for 2 seconds, pauses, then returns right.
		if (TrajectoryType == MovementTrajectoryType.BackAndForth)
		{
			float step = Speed * deltaTime;
			if (isMovingBack)
			{
				CachedTransform.position += new Vector3(Mathf.Cos(MovementAngle * Mathf.Deg2Rad), Mathf.Sin(MovementAngle * Mathf.Deg2Rad)) * step;
			}
			else
			{
				CachedTransform.position -= new Vector3(Mathf.Cos(MovementAngle * Mathf.Deg2Rad), Mathf.Sin(MovementAngle * Mathf.Deg2Rad)) * step;
			}
			distancePassed += step;
			// A reversal sets distancePassed to zero, so any overshoot past Distance in the last
			// step is not carried into the next leg.
			if (distancePassed >= Distance)
			{
				distancePassed = 0f;
				isMovingBack = !isMovingBack;
				delayEnabled = true;
				currentDelay = 0f;
			}
		}
		else if (TrajectoryType == MovementTrajectoryType.Circle)
		{
			// RotateAround turns both position and orientation about the Z axis by Speed degrees
			// per second; this mode never reverses or pauses.
			CachedTransform.RotateAround(circleCenter, new Vector3(0f, 0f, 1f), deltaTime * Speed);
		}
		else if (TrajectoryType == MovementTrajectoryType.CustomArc)
		{
			Vector3 position = CachedTransform.position;
			if (isMovingBack)
			{
				CachedTransform.RotateAround(circleCenter, new Vector3(0f, 0f, 1f), 0f - deltaTime * Speed);
			}
			else
			{
				CachedTransform.RotateAround(circleCenter, new Vector3(0f, 0f, 1f), deltaTime * Speed);
			}
			// The chord moved each frame approximates the arc travelled.
			distancePassed += Mathf.Abs(Vector3.Distance(CachedTransform.position, position));
			// Converts the arc in degrees to a length: Radius 2 and 90 degrees give 2 × 90 ×
			// 0.01745 ≈ 3.14 units before reversing.
			if (distancePassed > Radius * CircularArcLength * Mathf.Deg2Rad)
			{
				isMovingBack = !isMovingBack;
				distancePassed = 0f;
				delayEnabled = true;
				currentDelay = 0f;
			}
		}
	}

	private void RecalcualteCircleCenter()
	{
		circleCenter = new Vector3(Mathf.Cos(StartAngle * Mathf.Deg2Rad), Mathf.Sin(StartAngle * Mathf.Deg2Rad)) * Radius + CachedTransform.position;
	}

	/// <summary>
	/// Replaces the whole description and rebuilds the centre from the current position.
	/// </summary>
	protected override void Deserialize(string jsonString)
	{
		CircularSawDescription circularSawDescription = UnityEngine.JsonUtility.FromJson<CircularSawDescription>(jsonString);
		description = circularSawDescription;
		RecalcualteCircleCenter();
	}

	protected override string Serialize()
	{
		return UnityEngine.JsonUtility.ToJson(description);
	}
}
