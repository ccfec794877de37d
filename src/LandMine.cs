/*
 * A proximity mine that arms when a character part, or optionally any body with a Rigidbody2D,
 * enters its trigger zone, then counts time in UpdateObject and explodes through the MineBase
 * pipeline. Explode gathers colliders inside the explosion radius and the base ExplodeAction
 * damages and pushes them; this override then arms any nearby LandMine still idle and swaps the
 * timer sound for the explosion sound. Tuning values live in the serializable description, and
 * SetParameters pushes them onto the rigidbody and trigger collider.
 */
using UnityEngine;
[System.Serializable]
public class LandMineDescription : MineBaseDescription
{
	#region Fields
	/// <summary>
	/// Seconds from arming to explosion when another mine's blast armed this one.
	/// </summary>
	public float mineTriggeredLifetime;
	/// <summary>
	/// Seconds from arming to explosion for any activation through this mine's own trigger zone,
	/// including non-character bodies, since OnTriggerEnter2D always sets triggeredByCharacter.
	/// </summary>
	public float characterTriggeredLifetime;
	public float mass;
	public bool isKinematic;
	public bool triggeredByNonCharacter;
	#endregion
}

public class LandMine : MineBase<LandMineDescription>
{
	#region Fields
	private const string PREFAB_NAME = "LandMine";

	[SerializeField]
	private ParticleController activationParticle;

	/// <summary>
	/// Once set it is never cleared in this class, so a mine arms at most once.
	/// </summary>
	private bool isActivated;
	private float currentLifetime;
	private bool triggeredByCharacter;
	#endregion


	#region Properties
	public override string PrefabName
	{
		get
		{
			return PREFAB_NAME;
		}
	}

	public float CharacterTriggeredLifetime
	{
		get { return description.characterTriggeredLifetime; }
		set
		{
			if (description.characterTriggeredLifetime != value)
			{
				description.characterTriggeredLifetime = value;
			}
		}
	}

	public float MineTriggeredLifetime
	{
		get { return description.mineTriggeredLifetime; }
		set
		{
			if (description.mineTriggeredLifetime != value)
			{
				description.mineTriggeredLifetime = value;
			}
		}
	}

	public float Mass
	{
		get { return description.mass; }
		set
		{
			// Compares against the rigidbody rather than the description, so the rigidbody is
			// always brought in line with the value, and the description is written only when the
			// rigidbody actually changes.
			if(mineRigidBody.mass != value)
			{
				mineRigidBody.mass = value;
				description.mass = value;
			}
		}
	}

	public bool IsKinematic
	{
		get { return mineRigidBody.isKinematic; }
		set
		{
			if(mineRigidBody.isKinematic != value)
			{
				mineRigidBody.isKinematic = value;
				description.isKinematic = value;
			}
		}
	}

	public bool TriggeredByNonCharacter
	{
		get { return description.triggeredByNonCharacter; }
		set
		{
			if (description.triggeredByNonCharacter != value)
			{
				description.triggeredByNonCharacter = value;
			}
		}
	}

	#endregion

	#region Monobehaviour functions
	private void OnDrawGizmos()
	{
        Gizmos.color = Color.yellow;
        // Reads mineRigidBody unconditionally, so this mine needs its rigidbody assigned even
        // though the base allows a null one.
        Gizmos.DrawWireSphere(mineRigidBody.transform.position, TriggerAreaRadius);
        
        Gizmos.color = Color.black;
        Gizmos.DrawWireSphere(mineRigidBody.transform.position, ExplosionAreaRadius);
    }
	#endregion

	#region Public functions

	public override  void Init (Level initLevel)
	{
		base.Init (initLevel);

		activationParticle.InitObject ();
	}
    
    
    public override void OnTriggerEnter2D (Collider2D collider)
	{
		if (!isActivated)
		{
			bool isCharacter = GameLayers.CheckLayer (collider.gameObject.layer, GameLayers.CharacterStuffLayer);
			// && binds tighter than ||, so this reads isCharacter || (TriggeredByNonCharacter &&
			// attachedRigidbody != null); static colliders never arm the mine.
			if (isCharacter || TriggeredByNonCharacter && collider.attachedRigidbody != null)
			{
				isActivated = true;
				activationParticle.ForcePlay();
				PlayAudioWithKey("LandMineTimer", mineRigidBody.transform);
				// Disabling the trigger stops further enters from replaying the particle and timer
				// sound.
				triggerZoneCollider.enabled = false;
				triggeredByCharacter = true;
			}
		}
	}

	public override void UpdateObject(float deltaTime)
	{
		if (isActivated)
		{
			if (!isExploded)
			{
				currentLifetime += deltaTime;
				// Strictly greater: with a lifetime of 2 and deltaTime 0.5 the totals are 0.5,
				// 1.0, 1.5, 2.0 and then 2.5, so the mine explodes on the fifth update.
				if (currentLifetime > (triggeredByCharacter ? CharacterTriggeredLifetime : MineTriggeredLifetime))
				{
					Explode();
				}
			}
		}
	}

	protected override bool ExplodeAction(Collider2D[] colliders, Transform explosionTransform, bool hideAffterExplode = true)
	{
		// The base call omits hideAffterExplode, so its default of true applies and the exploded
		// object is deactivated. It returns true only on the first explosion, so sounds and chain
		// arming happen once.
		if(base.ExplodeAction(colliders, explosionTransform))
		{
			ActivateNearbyMines(colliders);
			PlayAudioWithKey("MineExplosion", mineRigidBody.transform);
			StopAudioWithKey("LandMineTimer", mineRigidBody.transform);
			return true;
		}
		return false;
	}
	#endregion

	/// <summary>
	/// Gives every overlapping rigidbody a fixed impulse of ExplosionForce away from the mine. If
	/// the body belongs to an idle LandMine, it arms that mine directly: it sets
	/// triggeredByCharacter false so MineTriggeredLifetime applies and disables its trigger zone.
	/// Unlike OnTriggerEnter2D, no timer sound is started. This mine is skipped because the base
	/// has already set its isExploded.
	/// </summary>
	private void ActivateNearbyMines(Collider2D[] colliders)
	{
		for (int i = 0; i < colliders.Length; i++)
		{
			Rigidbody2D rigidBody = colliders[i].attachedRigidbody;
			if (rigidBody != null)
			{
				Vector3 direction = (rigidBody.transform.position - mineRigidBody.transform.position).normalized * ExplosionForce;
				rigidBody.AddForce(new Vector2(direction.x, direction.y), ForceMode2D.Impulse);


				LandMine landMine = rigidBody.gameObject.GetComponentInParent<LandMine>();
				if (landMine && !landMine.isActivated && !landMine.isExploded)
				{
						landMine.isActivated = true;
						landMine.activationParticle.ForcePlay();
						landMine.triggeredByCharacter = false;
						landMine.triggerZoneCollider.enabled = false;
				}
			}
		}
	}

	protected override void SetParameters(LandMineDescription descriptionFromFile)
	{
		// The base runs first so the shared radii and force are set. The setters compare against
		// the description still in place, because Deserialize assigns the new one only afterwards.
		base.SetParameters(descriptionFromFile);
		CharacterTriggeredLifetime = descriptionFromFile.characterTriggeredLifetime;
		MineTriggeredLifetime = descriptionFromFile.mineTriggeredLifetime;
		IsKinematic = descriptionFromFile.isKinematic;
		TriggeredByNonCharacter = descriptionFromFile.triggeredByNonCharacter;
		Mass = descriptionFromFile.mass;
	}
}
