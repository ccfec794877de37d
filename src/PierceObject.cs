using System;
using UnityEngine;

public class PierceObject : MonoBehaviour
{
	#region Variables
	[SerializeField]
	private Rigidbody2D body;

	private Transform cachedTransform;
	private bool isPierced;
	#endregion

	#region Events
	public event Action<PierceObject, Collider2D> OnPierce;
	#endregion

	#region Properties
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
	#endregion

	#region Public methods
	public void Initialize(float mass, Vector2 direction, float speed)
	{
		isPierced = false;
		body.mass = mass;
		body.isKinematic = false;
		body.velocity = direction.normalized * speed;
	}
	#endregion

	#region Unity messages
	private void OnCollisionEnter2D(Collision2D collision)
	{
		if (!isPierced)
		{
			isPierced = true;
			body.velocity = Vector2.zero;
			body.angularVelocity = 0.0f;
			body.isKinematic = true;
			CachedTransform.SetParent(collision.collider.transform, true);
			if (OnPierce != null)
			{
				OnPierce(this, collision.collider);
			}
		}
	}
	#endregion
}
