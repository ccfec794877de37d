using UnityEngine;
using System;

/// <summary>
/// Class for flying mines. Mines explodes when hits character, have special logic e.g. Rocket
/// </summary>
public class FlyingMine : MineBase<FlyingMineDescription>
{
	private const string PREFAB_NAME = "FlyingMine";

	[SerializeField]
	private ParticleController activeEffect;

	[SerializeField]
	private ParticleController idleEffect;

	//Activation flag
	private bool isActivated = false;

	//Elapsed time since activation of the mine
	private float currentLifetime = 0;

	/// <summary>
	/// Length of animation curve form first to latest key
	/// </summary>
	private float speedCurveLength;

	//Target follow transform
	private Transform target;

    public event Action<Vector3> OnExplodeInPosition;

    /// <summary>
    /// Prefab name for this class
    /// </summary>
    public override string PrefabName
    {
        get
        {
            return PREFAB_NAME;
        }
    }

    /// <summary>
    /// Lifetime of mine in seconds
    /// </summary>
    public float Lifetime
	{
		get
		{
			return description.lifetime;
		}

		set
		{
			if (description.lifetime != value)
			{
				description.lifetime = value;
			}
		}
	}

    /// <summary>
    /// Speed of flying mine
    /// </summary>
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

    /// <summary>
    /// Speed curve for mine
    /// </summary>
    public AnimationCurve SpeedCurve
	{
		get
		{
			return description.speedCurve;
		}

		set
		{
			if (description.speedCurve != value)
			{
				description.speedCurve = value;
			}
		}
	}

	/// <summary>
	/// Draws mine gizmos
	/// </summary>
	private void OnDrawGizmos()
	{
		Gizmos.color = Color.yellow;

		Gizmos.DrawWireSphere(mineRigidBody.transform.position, TriggerAreaRadius);
		Gizmos.color = Color.black;
		Gizmos.DrawWireSphere(mineRigidBody.transform.position, ExplosionAreaRadius);
	}

	//Init from base class
	public override void Init(Level initLevel) 
	{
		base.Init(initLevel);

		//Init speed curve
		speedCurveLength = SpeedCurve.keys[SpeedCurve.keys.Length - 1].time - SpeedCurve.keys[0].time;

		idleEffect.InitObject();
		activeEffect.InitObject();
	}

	//Called on collision with another rigidbody
	public override void OnCollisionEnter2D(Collision2D collision)
	{
		// Contact only counts after the trigger zone has activated the mine.
		if (isActivated && !isExploded)
		{
			CharacterPart mineCharacterPart = collision.gameObject.GetComponent<CharacterPart>();

			if (mineCharacterPart != null)
			{
                // Ahab ragdolls touch the mine without setting it off.
                bool raptor = false;

                Character character = collision.gameObject.GetComponentInParent<Character>();

                if (character != null)
                {
                    CharacterRagdollType characterRagdollType = character.MainRagdoll.CharacterRagdollType;

                    if (characterRagdollType == CharacterRagdollType.Ahab)
                    {
                        raptor = true;
                    }
                }

                if (!raptor)
				    Explode();
			}
		}
	}

	//Trigger enter from base class
	public override void OnTriggerEnter2D(Collider2D collider) {
		if (!isActivated)
		{
			// Activation needs the character stuff layer and a Ragdoll parent. Terrance and
			// Proffesor ragdolls never activate the mine.
			bool charecterLayer = GameLayers.CheckLayer(collider.gameObject.layer, GameLayers.CharacterStuffLayer);
			Ragdoll characterRagdoll = collider.gameObject.GetComponentInParent<Ragdoll>();

			//Check for layer
			if (charecterLayer && characterRagdoll != null
                && characterRagdoll.CharacterRagdollType != CharacterRagdollType.Terrance
               && characterRagdoll.CharacterRagdollType != CharacterRagdollType.Proffesor)
			{				
				//Activate object
				isActivated = true;

				//Set target
				target = collider.transform;

				//Play effects
				idleEffect.Stop();
				activeEffect.ForcePlay();

				//Play sound
				PlaySingleAudioWithKey("FlyingMineActivate");

				//Disable area trigger
				triggerZoneCollider.enabled = false;
			}
		}
	}

	/// <summary>
	/// Lifetime is counted only after activation. When it runs out the mine explodes instead of
	/// moving that frame.
	/// </summary>
	public override void UpdateObject(float deltaTime) {
		//Fly to target
		if (isActivated && !isExploded)
		{
			currentLifetime += deltaTime;

			//Explode after lifetime
			if (currentLifetime > Lifetime)
			{
				Explode();

				return;
			}

			//Map elapsed lifetime onto the time range of the curve
			float evaulateSpeedArgument = (currentLifetime / Lifetime) * speedCurveLength + SpeedCurve.keys[0].time;
			//Current speed from curve

			float currentSpeed = Speed * SpeedCurve.Evaluate(evaulateSpeedArgument);

			// Example: lifetime 4, elapsed 1, curve keys from 0.5 to 2.5 give a curve argument of
			// 1/4 * 2 + 0.5 = 1.0. The mine then moves Speed * curve value * deltaTime toward the
			// target.
			CachedTransform.position = CachedTransform.position + (target.position - CachedTransform.position).normalized * deltaTime * currentSpeed;

			// Atan2 gives the direction from the target to the mine. Adding 180 turns it toward
			// the target, plus a fixed 20-degree offset.
			float angleBetweenTargets = Mathf.Atan2(CachedTransform.position.y - target.position.y, CachedTransform.position.x - target.position.x) * Mathf.Rad2Deg + 180 + 20;
			// Shortest signed difference, in the range -180 to 180.
			float angleToTarget = Mathf.DeltaAngle(CachedTransform.eulerAngles.z, angleBetweenTargets);

			// Turns gradually: 90 degrees off at deltaTime 0.02 turns 1.8 degrees this frame.
			CachedTransform.eulerAngles = CachedTransform.eulerAngles + new Vector3(0, 0, angleToTarget * deltaTime);

			PlaySingleAudioWithKey("FlyingMineMove");
		}
	}

	//Explode action from base class
	protected override bool ExplodeAction(Collider2D[] colliders, Transform explosionTransform, bool hideAffterExplode = true) {
		// True is always passed, so the mine is hidden after exploding whatever the argument.
		if (base.ExplodeAction(colliders, explosionTransform, true))
		{
            if (OnExplodeInPosition != null)
            {
                // Fires only when the base explosion actually went through.
                OnExplodeInPosition(CachedTransform.position);
            }
			PlayAudioWithKey ("FlyingMineExplosion");

			StopAudioWithKey ("FlyingMineMove");

			return true;
		}

		return false;
	}

    /// <summary>
    /// Set serialized parameters for current class type
    /// </summary>
    /// <param name="descriptionFromFile">Base description with base parameters</param>
    protected override void SetParameters(FlyingMineDescription descriptionFromFile)
    {
        base.SetParameters(descriptionFromFile);

        // Assigned through the property setters, which write into description.
        Lifetime = descriptionFromFile.lifetime;
        Speed = descriptionFromFile.speed;
        SpeedCurve = descriptionFromFile.speedCurve;
    }
}
