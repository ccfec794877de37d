/*
 * Generic base for mines whose tuning is held in a serializable description of type T. Deserialize
 * parses JSON into a new T and runs SetParameters, so the property setters compare it with the
 * current description and push the trigger radius into the collider; only then does the new
 * description replace the old one. Explode centres an overlap circle on the rigidbody, or on the
 * mine's own transform when there is none. ExplodeAction then does its work once, guarded by
 * isExploded. Subclasses extend SetParameters and ExplodeAction and call the base first.
 */
using UnityEngine;
public class MineBase<T> : ObstacleBase where T : MineBaseDescription
{
	#region Fields




	[SerializeField]
	protected T description;

	[SerializeField]
	protected CircleCollider2D triggerZoneCollider;

	[SerializeField]
	protected ParticleController explosionSystem;

	[SerializeField]
	protected LayerMask explosionMask;

	/// <summary>
	/// Active mines require a Rigidbody2d to move around. Passive mines should keep it's rigid body empty or null.
	/// </summary>
	[SerializeField]
	protected Rigidbody2D mineRigidBody;

	/// <summary>
	/// Set by the first successful ExplodeAction and never cleared here; a subclass may reset it to
	/// allow repeated explosions.
	/// </summary>
	protected bool isExploded = false;
	#endregion

	#region Properties

	public float TriggerAreaRadius
	{
		get { return description.triggerAreaRadius; }
		set
		{
			if (description.triggerAreaRadius != value)
			{
				description.triggerAreaRadius = value;
				// The collider radius is updated only when the value differs from the description,
				// so the two stay in step only if they started equal.
				triggerZoneCollider.radius = value;
			}
		}
	}

	public float ExplosionAreaRadius
	{
		get { return description.explosionAreaRadius; }
		set
		{
			if (description.explosionAreaRadius != value)
			{
				description.explosionAreaRadius = value;
			}
		}
	}

	public float ExplosionForce
	{
		get { return description.explosionForce; }
		set
		{
			if (description.explosionForce != value)
			{
				description.explosionForce = value;
			}
		}
	}

	public float ExplosionDamage
	{
		get { return description.explosionDamage; }
		set
		{
			if (description.explosionDamage != value)
			{
				description.explosionDamage = value;
			}
		}
	}

	#endregion

	#region Public functions

	public override void Init (Level initLevel)
	{
		base.Init (initLevel);
	
		explosionSystem.InitObject ();
	}

	public virtual void Explode()
	{
		Transform explosionTransform = (mineRigidBody == null) ? CachedTransform : mineRigidBody.transform;
		// OverlapCircleAll returns an empty array when nothing overlaps, in which case
		// ExplodeAction only plays the effect and hides the object.
		Collider2D[] colliders = Physics2D.OverlapCircleAll(explosionTransform.position, ExplosionAreaRadius, explosionMask);
		ExplodeAction(colliders, explosionTransform);
	}
	#endregion


	#region Protected functions

	protected virtual void SetParameters(T descriptionFromFile)
	{
		TriggerAreaRadius = descriptionFromFile.triggerAreaRadius;
		ExplosionAreaRadius = descriptionFromFile.explosionAreaRadius;
		ExplosionForce = descriptionFromFile.explosionForce;
		ExplosionDamage = descriptionFromFile.explosionDamage;
	}

	protected override void Deserialize(string jsonString)
	{
		// JsonUtility leaves fields missing from the JSON at their defaults, zero or false.
		T descriptionFromFile = JsonUtility.FromJson<T>(jsonString);
		SetParameters(descriptionFromFile);
		description = descriptionFromFile;
	}

	protected override string Serialize()
	{
		return JsonUtility.ToJson(description);
	}

	protected virtual bool ExplodeAction(Collider2D[] colliders, Transform explosionTransform, bool hideAffterExplode = true)
	{
		if (!isExploded)
		{
			isExploded = true;
			for (int i = 0; i < colliders.Length; i++)
			{
				CharacterPart part = colliders[i].GetComponent<CharacterPart>();
				if (part != null)
				{
					// Damage origin and direction are taken from CachedTransform, not
					// explosionTransform. A part exactly at that position gets a zero direction,
					// because normalized returns zero for a zero vector.
					part.ApplyDamage(Damage.Create(ExplosionDamage,	Damage.DamageType.Explode, CachedTransform.position, (part.CachedTransform.position - CachedTransform.position).normalized, float.Epsilon));
				}

				Rigidbody2D rigidBody = colliders[i].attachedRigidbody;
				if (rigidBody != null)
				{
					// The impulse magnitude is always ExplosionForce, whatever the distance: with
					// a force of 10, bodies near the centre and at the edge both receive 10.
					Vector3 direction = (rigidBody.transform.position - explosionTransform.position).normalized * ExplosionForce;
					rigidBody.AddForce(new Vector2(direction.x, direction.y), ForceMode2D.Impulse);
				}
			}

			// The particle is moved to the blast point before playing, so it appears where a
			// moving mine actually was.
			explosionSystem.transform.position = explosionTransform.position;
			explosionSystem.ForcePlay();

			if(hideAffterExplode)
			{
				// Deactivates whichever object supplied explosionTransform, either the rigidbody's
				// object or the mine's own.
				explosionTransform.gameObject.SetActive(false);
			}

			return true;
		}
		return false;
	}
	#endregion
}
