using System;
using System.Collections.Generic;
using UnityEngine;

// One body of a ragdoll or vehicle: its health, the joints that hold it, its fire state.
public class CharacterPart : MonoBehaviour
{
	#region Variables
	[SerializeField] private CharacterPartType partType;
	[SerializeField] private int partId;
	[SerializeField] private float partHealth = 100f;
	[SerializeField] private bool isLethal;
	// Joints that hold the part to the rest of the body; empty: the joints on this object tied to a parent part
	[SerializeField] private List<Joint2D> necessaryJoints = new List<Joint2D>();

	private float currentHealth;
	private bool isInited;
	private bool isDestroyed;
	private bool isInFire;
	private Transform cachedTransform;
	private Rigidbody2D body;
	private Collider2D partCollider;
	private Ragdoll cachedRagdoll;
	private List<Joint2D> cachedNecessaryJoints;
	private List<Joint2D> cachedUnnecessaryJoints;
	private List<CharacterPart> cachedChilds;
	#endregion

	#region Events
	public event Action<CharacterPart, Joint2D> OnJointDestroyed;
	public event Action<Damage, CharacterPart> OnApplyDamage;
	public event Action<CharacterPart, Collision2D> OnPartCollisionEnter;
	public event Action<CharacterPart> OnPartDestroyed;
	public event Action<CharacterPart> OnStartFire;
	public event Action<CharacterPart> OnEndFire;
	#endregion

	#region Properties
	public Transform CachedTransform { get { return cachedTransform != null ? cachedTransform : cachedTransform = transform; } }
	public Rigidbody2D Body { get { return body != null ? body : body = GetComponent<Rigidbody2D>(); } }
	public Collider2D Collider { get { return partCollider != null ? partCollider : partCollider = GetComponent<Collider2D>(); } }
	public Ragdoll CachedRagdoll { get { return cachedRagdoll != null ? cachedRagdoll : cachedRagdoll = GetComponentInParent<Ragdoll>(); } }
	public CharacterPartType PartType { get { return partType; } }
	public int PartId { get { return partId; } }
	public bool IsLethal { get { return isLethal; } }
	public bool IsDestroyed { get { return isDestroyed; } }
	public float FullPartHealth { get { return partHealth; } }
	public float PartHealth { get { return isInited ? currentHealth : partHealth; } }
	// Health that the last damage took from the part
	public float AppliedDamage { get; private set; }

	public bool IsInFire
	{
		get { return isInFire; }
		set
		{
			if (isInFire != value)
			{
				isInFire = value;
				if (!isInFire)
				{
					FireParticles fire = GetComponent<FireParticles>();
					if (fire != null)
					{
						fire.StopFire();
						Destroy(fire);
					}
				}
				Action<CharacterPart> handler = isInFire ? OnStartFire : OnEndFire;
				if (handler != null)
				{
					handler(this);
				}
			}
		}
	}

	public List<Joint2D> CachedNecessaryJoints
	{
		get
		{
			if (cachedNecessaryJoints == null)
			{
				cachedNecessaryJoints = new List<Joint2D>(necessaryJoints);
				if (cachedNecessaryJoints.Count == 0)
				{
					CharacterPart parent = CachedTransform.parent != null ? CachedTransform.parent.GetComponentInParent<CharacterPart>() : null;
					foreach (Joint2D joint in GetComponents<Joint2D>())
					{
						if (parent != null && joint.connectedBody == parent.Body)
						{
							cachedNecessaryJoints.Add(joint);
						}
					}
				}
			}
			return cachedNecessaryJoints;
		}
	}

	public List<Joint2D> CachedUnnecessaryJoints
	{
		get
		{
			if (cachedUnnecessaryJoints == null)
			{
				cachedUnnecessaryJoints = new List<Joint2D>(GetComponents<Joint2D>());
				cachedUnnecessaryJoints.RemoveAll(joint => CachedNecessaryJoints.Contains(joint));
			}
			return cachedUnnecessaryJoints;
		}
	}

	// Every part under this one
	public List<CharacterPart> CachedChilds { get { return cachedChilds != null ? cachedChilds : cachedChilds = GetChildrenPartsRecursively(); } }
	#endregion

	#region Public methods
	public void Init()
	{
		isInited = true;
		isDestroyed = false;
		currentHealth = partHealth;
	}

	public List<CharacterPart> GetChildrenPartsRecursively()
	{
		List<CharacterPart> parts = new List<CharacterPart>(GetComponentsInChildren<CharacterPart>(true));
		parts.Remove(this);
		return parts;
	}

	public void ApplyDamage(Damage damage)
	{
		if (damage == null || isDestroyed)
		{
			return;
		}
		AppliedDamage = Mathf.Min(damage.DamageValue, PartHealth);
		currentHealth = PartHealth - AppliedDamage;
		isInited = true;
		if (currentHealth <= 0f)
		{
			isDestroyed = true;
		}
		if (OnApplyDamage != null)
		{
			OnApplyDamage(damage, this);
		}
		if (isDestroyed)
		{
			BreakJoints(CachedNecessaryJoints);
			if (OnPartDestroyed != null)
			{
				OnPartDestroyed(this);
			}
		}
	}

	public void BreakUnnecessaryJoints()
	{
		BreakJoints(CachedUnnecessaryJoints);
	}

	public bool IsTouching(int layerMask)
	{
		return Collider != null && Collider.IsTouchingLayers(layerMask);
	}
	#endregion

	#region Unity messages
	private void OnJointBreak2D(Joint2D joint)
	{
		if (CachedNecessaryJoints.Contains(joint))
		{
			isDestroyed = true;
		}
		if (OnJointDestroyed != null)
		{
			OnJointDestroyed(this, joint);
		}
	}

	private void OnCollisionEnter2D(Collision2D collision)
	{
		if (OnPartCollisionEnter != null)
		{
			OnPartCollisionEnter(this, collision);
		}
	}
	#endregion

	#region Private methods
	private static void BreakJoints(List<Joint2D> joints)
	{
		for (int i = 0; i < joints.Count; i++)
		{
			if (joints[i] != null)
			{
				joints[i].breakForce = 0f;
			}
		}
	}
	#endregion
}
