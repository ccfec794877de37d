using System;
using UnityEngine;

public abstract class ObstacleBase : MonoBehaviour
{
	#region Variables
	[SerializeField]
	protected Collider2D baseCollider;
	[SerializeField]
	protected Rigidbody2D baseRigidBody;
	[SerializeField]
	protected Transform baseTransform;

	private Guid uid = Guid.NewGuid();
	private Transform cachedTransform;
	private Level cachedLevel;
	protected bool isPaused;
	#endregion

	#region Properties
	public virtual string PrefabName
	{
		get { return GetType().Name; }
	}

	public Guid UID
	{
		get { return uid; }
		set { uid = value; }
	}

	public Transform CachedTransform
	{
		get
		{
			if (cachedTransform == null)
			{
				cachedTransform = transform;
			}
			return cachedTransform;
		}
	}

	public Level CachedLevel
	{
		get { return cachedLevel; }
	}
	#endregion

	#region Life cycle
	public virtual void Init(Level initLevel)
	{
		cachedLevel = initLevel;
	}

	public virtual void StartObject()
	{
	}

	public virtual void StopObject()
	{
	}

	public virtual void PauseObject()
	{
		isPaused = true;
	}

	public virtual void Resumebject()
	{
		isPaused = false;
	}

	public void BaseUpdate(float deltaTime)
	{
		if (!isPaused)
		{
			UpdateObject(deltaTime);
		}
	}

	public void BaseFixedUpdate(float deltaTime)
	{
		if (!isPaused)
		{
			FixedUpdateObject(deltaTime);
		}
	}

	public virtual void UpdateObject(float deltaTime)
	{
	}

	public virtual void FixedUpdateObject(float deltaTime)
	{
	}
	#endregion

	#region Physics messages
	public virtual void OnCollisionEnter2D(Collision2D collision)
	{
	}

	public virtual void OnCollisionExit2D(Collision2D collision)
	{
	}

	public virtual void OnTriggerEnter2D(Collider2D collider)
	{
	}

	public virtual void OnTriggerExit2D(Collider2D collider)
	{
	}
	#endregion

	#region Base parts
	public bool TryGetBaseRigidBody(out Rigidbody2D body)
	{
		body = baseRigidBody != null ? baseRigidBody : GetComponent<Rigidbody2D>();
		return body != null;
	}

	public bool TryGetBaseTransform(out Transform target)
	{
		target = baseTransform != null ? baseTransform : CachedTransform;
		return true;
	}
	#endregion

	#region Audio
	public void PlayAudioWithKey(string key)
	{
		PlayAudioWithKey(key, CachedTransform);
	}

	public void PlayAudioWithKey(string key, Transform source)
	{
		SingletonMonoBehaviour<AudioManager>.Instance.PlayAudioWithKey(key, source);
	}

	public void PlaySingleAudioWithKey(string key)
	{
		SingletonMonoBehaviour<AudioManager>.Instance.PlaySingleAudioWithKey(key, CachedTransform);
	}

	public void StopAudioWithKey(string key)
	{
		StopAudioWithKey(key, CachedTransform);
	}

	public void StopAudioWithKey(string key, Transform source)
	{
		SingletonMonoBehaviour<AudioManager>.Instance.StopAudioWithKey(key, source);
	}
	#endregion

	#region Serialization
	public void DeserializeObject(string jsonString)
	{
		Deserialize(jsonString);
	}

	public string SerializeObject()
	{
		return Serialize();
	}

	protected abstract void Deserialize(string jsonString);

	protected abstract string Serialize();
	#endregion
}
