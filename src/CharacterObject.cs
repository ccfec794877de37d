using System;
using System.Collections.Generic;
using UnityEngine;

// Base of Vehicle and Ragdoll: a set of CharacterParts sharing one health.
public abstract class CharacterObject : MonoBehaviour, ILifeCycles
{
	#region Variables
	[SerializeField] protected List<CharacterPart> partsList = new List<CharacterPart>();
	[SerializeField] protected float characterHealth = 100f;
	[SerializeField] protected LayerMask ground;

	protected float currentCharacterHealth;
	protected bool isDead;

	private bool isAudioActive = true;
	private Character cachedCharacter;
	private List<CharacterPart> cachedPartsList;
	#endregion

	#region Events
	public event Action<CharacterObject> OnDead;
	public event Action<CharacterPart> OnCharacterJointDestroyed;
	#endregion

	#region Properties
	public List<CharacterPart> CachedPartsList
	{
		get
		{
			if (cachedPartsList == null)
			{
				cachedPartsList = new List<CharacterPart>(partsList);
				cachedPartsList.RemoveAll(part => part == null);
			}
			return cachedPartsList;
		}
	}

	public CharacterPart[] CachedParts { get { return CachedPartsList.ToArray(); } }

	public Character CachedCharacter
	{
		get
		{
			if (cachedCharacter == null)
			{
				cachedCharacter = GetComponentInParent<Character>();
			}
			return cachedCharacter;
		}
	}

	public virtual float CharacterHealth
	{
		get { return currentCharacterHealth; }
		set
		{
			currentCharacterHealth = value;
			if (currentCharacterHealth <= 0f && !isDead)
			{
				isDead = true;
				if (OnDead != null)
				{
					OnDead(this);
				}
			}
		}
	}

	public float CharacterHealthProcent { get { return characterHealth > 0f ? Mathf.Clamp01(currentCharacterHealth / characterHealth) : 0f; } }

	public bool IsDead { get { return isDead; } }

	public bool IsCollideTheGround
	{
		get
		{
			for (int i = 0; i < CachedPartsList.Count; i++)
			{
				CharacterPart part = CachedPartsList[i];
				if (part != null && part.Collider != null && part.Collider.IsTouchingLayers(ground))
				{
					return true;
				}
			}
			return false;
		}
	}

	public virtual bool IsAudioActive { get { return isAudioActive; } set { isAudioActive = value; } }

	public bool SleepPhysics
	{
		set
		{
			for (int i = 0; i < partsList.Count; i++)
			{
				Rigidbody2D body = partsList[i] != null ? partsList[i].Body : null;
				if (body != null)
				{
					body.simulated = !value;
				}
			}
		}
	}

	public float MaxBreakForceForNecessaryJoints { set { SetBreakForce(value, true); } }

	public float MaxBreakForceForUnecessaryJoints { set { SetBreakForce(value, false); } }
	#endregion

	#region ILifeCycles
	public virtual void Init()
	{
		isDead = false;
		currentCharacterHealth = characterHealth;
		for (int i = 0; i < CachedPartsList.Count; i++)
		{
			CharacterPart part = CachedPartsList[i];
			part.Init();
			part.OnApplyDamage += CharacterPart_OnApplyDamage;
			part.OnJointDestroyed += CharacterPart_OnJointDestroyed;
			part.OnPartCollisionEnter += CharacterPart_OnPartCollisionEnter;
			part.OnPartDestroyed += CharacterPart_OnPartDestroyed;
		}
	}

	public virtual void StartObject()
	{
	}

	public virtual void UpdateObject(float deltaTime)
	{
	}

	public virtual void Deinit()
	{
		for (int i = 0; i < partsList.Count; i++)
		{
			CharacterPart part = partsList[i];
			if (part != null)
			{
				part.OnApplyDamage -= CharacterPart_OnApplyDamage;
				part.OnJointDestroyed -= CharacterPart_OnJointDestroyed;
				part.OnPartCollisionEnter -= CharacterPart_OnPartCollisionEnter;
				part.OnPartDestroyed -= CharacterPart_OnPartDestroyed;
			}
		}
	}
	#endregion

	#region Public methods
	public void Kill()
	{
		if (!isDead)
		{
			CharacterHealth = -1f;
		}
	}

	public void PlayAudioWithKey(string key)
	{
		if (IsAudioActive)
		{
			SingletonMonoBehaviour<AudioManager>.Instance.PlayAudioWithKey(key, transform, null);
		}
	}

	public void PlaySingleAudioWithKey(string key, Transform source = null)
	{
		if (IsAudioActive)
		{
			SingletonMonoBehaviour<AudioManager>.Instance.PlaySingleAudioWithKey(key, source != null ? source : transform);
		}
	}

	public void StopAudioWithKey(string key, Transform source)
	{
		SingletonMonoBehaviour<AudioManager>.Instance.StopAudioWithKey(key, source);
	}
	#endregion

	#region Part callbacks
	// Damage taken by a part is taken from the whole object's health.
	protected virtual void CharacterPart_OnApplyDamage(Damage damage, CharacterPart part)
	{
		if (CachedPartsList.Contains(part))
		{
			CharacterHealth -= part.AppliedDamage;
		}
	}

	// A part torn off (and every part under it) no longer belongs to the object.
	protected virtual void CharacterPart_OnJointDestroyed(CharacterPart part, Joint2D destroyedJoint)
	{
		if (part.CachedNecessaryJoints.Contains(destroyedJoint))
		{
			CachedPartsList.Remove(part);
			List<CharacterPart> children = part.CachedChilds;
			for (int i = 0; i < children.Count; i++)
			{
				CachedPartsList.Remove(children[i]);
			}
			if (OnCharacterJointDestroyed != null)
			{
				OnCharacterJointDestroyed(part);
			}
		}
	}

	protected virtual void CharacterPart_OnPartCollisionEnter(CharacterPart part, Collision2D collision)
	{
	}

	protected virtual void CharacterPart_OnPartDestroyed(CharacterPart part)
	{
	}
	#endregion

	#region Private methods
	private void SetBreakForce(float force, bool necessary)
	{
		for (int i = 0; i < CachedPartsList.Count; i++)
		{
			List<Joint2D> joints = necessary ? CachedPartsList[i].CachedNecessaryJoints : CachedPartsList[i].CachedUnnecessaryJoints;
			for (int j = 0; j < joints.Count; j++)
			{
				if (joints[j] != null)
				{
					joints[j].breakForce = force;
				}
			}
		}
	}
	#endregion
}
