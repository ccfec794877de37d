/*
 * Drives a ball hanging on a rope from a fixed anchor point. While enabled, UpdateObject pushes
 * holderBody with impulses toward a target speed, either only near the bottom of the swing or
 * along the circle at all times, then redraws the rope. Hits damage character parts, play
 * particles above an impulse threshold and play a sound. As an ITriggerable, linked triggers such
 * as Button.EnableTrigger calling TriggerEnter switch it on or off, which toggles kinematic on
 * both bodies. Settings round-trip through JSON, and Deserialize applies them through the setters.
 */
using System;
using UnityEngine;
using Random = UnityEngine.Random;

public class WreckingBall : ObstacleBase, ITriggerable 
{
	private const string SMOOTH_BALL_PREFAB_NAME = "WreckingBallSmooth";

	/// <summary>
	/// None leaves the state unchanged, while Enable and Disable set Disabled.
	/// </summary>
	public enum TriggerAction
	{
		None,
		Enable,
		Disable
	}

	[Serializable]
	public class WreckingBallDescription
	{
		public float ballMass;
		public float ballScale;
		public float damagePerCollision;
		public bool disabled;
		public float desiredVelocity;
		public bool pendulumMode;
		public TriggerAction exitAction;
		public TriggerAction enterAction;
		public Vector3 holderBodyPosition;
	}

	[SerializeField]
	private WreckingBallDescription description;

	[SerializeField]
	private Rigidbody2D ballBody;
	[SerializeField]
	private tk2dSprite ropeSprite;
	[SerializeField]
	private tk2dSprite ballSprite;
	[SerializeField]
	private CircleCollider2D ballCollider;

	[SerializeField]
	private Rigidbody2D holderBody;
	[SerializeField]
	private ParticleController hitParticle;

	[SerializeField]
	private DistanceJoint2D distanceJoint;

	public override string PrefabName { get { return SMOOTH_BALL_PREFAB_NAME; } }

	#region Properties
	public float BallMass
	{
		// Reads the body rather than the description, and the setter writes both.
		get { return ballBody.mass; }
		set 
		{
			if (ballBody.mass != value) 
			{
				description.ballMass = value;
				ballBody.mass = value;
			}
		}
	}
	public float BallScale
	{
		get { return description.ballScale; }
		set 
		{
			// Scales at or below 0.1 are ignored.
			if (description.ballScale != value && value > 0.1f) 
			{
				ballSprite.scale = new Vector2(0.01f, 0.01f) * value;
				// Divides by the old scale to get the size at scale 1, then multiplies by the new
				// scale. A radius of 0.5 at scale 1, set to scale 2, becomes 1.
				float oldScale1 = ballCollider.radius / description.ballScale;
				Vector2 oldScale2 = ballCollider.offset / description.ballScale;
				ballCollider.radius = oldScale1 * value;
				ballCollider.offset = oldScale2 * value;
				// Keeps the holder at 45% of the ball sprite's height above the ball sprite's
				// position.
				holderBody.transform.position = new Vector2(0, ballSprite.GetUntrimmedBounds().size.y * 0.45f).ToVector3() + ballSprite.transform.position;
				description.ballScale = value;
			}
		}
	}
	public float DamagePerCollision
	{
		get { return description.damagePerCollision; }
		set 
		{
			if (description.damagePerCollision != value) 
			{
				description.damagePerCollision = value;
			}
		}
	}
	public Vector3 AnchorPosition
	{
		get { return description.holderBodyPosition; }
		set 
		{
			// Moves the whole object by the change in anchor, so the ball keeps its place relative
			// to the anchor. Moving the anchor by (1,0) shifts everything by (1,0).
			Vector3 offset = value - description.holderBodyPosition;
			description.holderBodyPosition = value;
			CachedTransform.position += offset;
		}
	}
	public bool Disabled
	{
		get { return description.disabled; }
		set 
		{
			description.disabled = value;

			// Kinematic bodies ignore forces, so Disabled freezes the ball. UpdateObject also
			// skips the drive and the rope update.
			holderBody.isKinematic = value;
			ballBody.isKinematic = value;

		}
	}
	public float DesiredVelocity 
	{
		get { return description.desiredVelocity; }
		set {

			if (description.desiredVelocity != value) 
			{
				description.desiredVelocity = value;
			}
		}
	}
	public bool PendulumMode 
	{
		get { return description.pendulumMode; }
		set {
			
			if (description.pendulumMode != value) 
			{
				description.pendulumMode = value;
			}
		}
	}
	public TriggerAction TriggerEnterAction
	{
		get { return description.enterAction; }
		set 
		{
			description.enterAction = value;
		}
	}
	public TriggerAction TriggerExitAction
	{
		get { return description.exitAction; }
		set 
		{
			description.exitAction = value;
		}
	}
	#endregion


	public void TriggerEnter () 
	{
		HandleTrigger(TriggerEnterAction);
	}

	public void TriggerExit () 
	{
		HandleTrigger(TriggerExitAction);
	}

	private void HandleTrigger(TriggerAction action) 
	{
		if (action == TriggerAction.Disable)
		{
			Disabled = true;
		}
		else if (action == TriggerAction.Enable) 
		{
			Disabled = false;
		}
	}

	private void OnDrawGizmos() 
	{
		if (!Application.isPlaying) 
		{
			// Outside play mode, the rope follows the ball as it is moved in the editor.
			ResizeRope();
		}

		// The circle around the anchor passing through the holder marks the holder's swing path.
		float radius = Vector3.Distance(description.holderBodyPosition, holderBody.position.ToVector3());
		Gizmos.color = Color.black;
		Gizmos.DrawWireSphere(description.holderBodyPosition, radius);
	}
	
	public override void Init(Level initLevel)
	{
		base.Init(initLevel);
		hitParticle.InitObject();
	}


	public override void OnCollisionEnter2D(Collision2D collision) 
	{
		CharacterPart characterPart = collision.gameObject.GetComponent<CharacterPart>();
		if (characterPart != null)
		{
			characterPart.ApplyDamage(Damage.Create(DamagePerCollision, Damage.DamageType.Beat, collision.contacts[0].point, collision.relativeVelocity.normalized));
		}
		// Speed times mass stands in for the impulse checked against the threshold. For example,
		// speed 4 and mass 5 give 20.
		if (collision.relativeVelocity.magnitude * BallMass > hitParticle.TriggerImpulse) {
			hitParticle.TryPlayParticle(collision.contacts.GetAverageContactPoint());
		}

		if (GameLayers.CheckLayer(collision.gameObject.layer, GameLayers.ObstacleLayer | GameLayers.CharacterStuffLayer)) {
			SingletonMonoBehaviour<AudioManager>.Instance.PlaySingleAudioWithKey("WreckingBallHit", collision.contacts.GetAverageContactPoint());
		}
	}


	public override void UpdateObject (float deltaTime)
	{	
		if (!Disabled) 
		{
			// Direction from the holder to the anchor in degrees; 90 means the anchor is straight
			// above.
			float angle = Mathf.Atan2(description.holderBodyPosition.y - holderBody.position.y, description.holderBodyPosition.x - holderBody.position.x) * Mathf.Rad2Deg;
			float forceCoef = 10;
			float resistCoef = 10;
			// Positive only while the holder is slower than the target. A target of 5 at speed 3
			// gives 2, which becomes an impulse of 20 with forceCoef 10.
			float force = Mathf.Abs(DesiredVelocity) - holderBody.velocity.magnitude;
			if (PendulumMode) 
			{
				// Pushes only within 10 degrees of the bottom, along the current horizontal
				// motion. Mathf.Sign returns 1 at zero, so a ball at rest is pushed toward +x.
				if (angle < 90.0f + resistCoef && angle > 90.0f - resistCoef && force > 0) 
				{
					holderBody.AddForce(new Vector2(Mathf.Sign(holderBody.velocity.x) * force * forceCoef, 0), ForceMode2D.Impulse);
				}
			} 
			else if (force > 0) 
			{
				// Subtracting 90 gives the tangent direction. With the anchor straight above, 90
				// becomes 0 and the push is (1,0), signed by DesiredVelocity so the ball circles
				// one way.
				angle -= 90;
				Vector2 vec = new Vector2(Mathf.Cos(angle * Mathf.Deg2Rad), Mathf.Sin(angle * Mathf.Deg2Rad));
				holderBody.AddForce(vec * force * forceCoef * Mathf.Sign(DesiredVelocity), ForceMode2D.Impulse);
			}

			ResizeRope();
		}
		// Particles keep updating even while the ball is disabled.
		hitParticle.UpdateObject(deltaTime);
    }


	#region Serialization/Deserialization
	protected override void Deserialize (string jsonString)
	{
		WreckingBallDescription tempDescription = JsonUtility.FromJson<WreckingBallDescription>(jsonString);
		// The setters run before the description is replaced because BallScale divides by the old
		// ballScale to rescale the collider, and Disabled applies the kinematic state.
		BallMass = tempDescription.ballMass;
		BallScale = tempDescription.ballScale;
		DamagePerCollision = tempDescription.damagePerCollision;
		Disabled = tempDescription.disabled;
		description = tempDescription;
		distanceJoint.connectedAnchor = description.holderBodyPosition.ToVector2();
		ResizeRope();
	}

	protected override string Serialize ()
	{
		return JsonUtility.ToJson(description);
	}
	#endregion


	private void ResizeRope() 
	{
		// Where the rope meets the ball: a point 45% of the ball sprite's height from its
		// position, passed through Rotate with the ball body's rotation.
		Vector3 ballOuterPosition = ballSprite.transform.position.Rotate(new Vector3(0, ballSprite.GetUntrimmedBounds().size.y * 0.45f), ballBody.rotation);
		float distance = Vector3.Distance(ballOuterPosition, description.holderBodyPosition);
		float angle = Mathf.Atan2(description.holderBodyPosition.y - ballOuterPosition.y, description.holderBodyPosition.x - ballOuterPosition.x) * Mathf.Rad2Deg;

		// Stretches the rope so its height equals the distance. A height of 2 at scale.y 0.01 with
		// a distance of 4 gives 0.02.
		ropeSprite.scale = new Vector3(0.01f, (distance / ropeSprite.GetUntrimmedBounds().size.y) * ropeSprite.scale.y); 
		ropeSprite.transform.position = description.holderBodyPosition;
		// Rotating by angle - 90 lines the sprite's vertical axis up with the direction between
		// the ball and the anchor.
		ropeSprite.transform.eulerAngles = new Vector3(0, 0, angle - 90); 
	}
}
