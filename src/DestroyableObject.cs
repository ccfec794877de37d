using UnityEngine;

public abstract class DestroyableObject : ObstacleBase
{
	#region Constants
	private const float MIN_IMPACT = 1.0f;
	#endregion

	#region Variables
	protected bool isDestroyed;
	#endregion

	#region Properties
	public abstract float Durability { get; set; }
	#endregion

	#region Damage
	public override void OnCollisionEnter2D(Collision2D collision)
	{
		Rigidbody2D body = collision.rigidbody;
		float impact = collision.relativeVelocity.magnitude * (body != null ? body.mass : 1.0f);
		if (!isDestroyed && impact > MIN_IMPACT && collision.contacts.Length > 0)
		{
			Vector2 point = StuffUtility.GetAverageContactPoint(collision.contacts);
			CreateCollisionParticles(point, StuffUtility.Angle(Vector2.up, collision.contacts[0].normal));
			DealDamage(impact, point);
		}
	}

	protected void DealDamage(float damage, Vector3 point)
	{
		if (!isDestroyed)
		{
			Durability -= damage;
			if (Durability <= 0.0f)
			{
				isDestroyed = true;
				foreach (Collider2D objectCollider in GetComponentsInChildren<Collider2D>())
				{
					objectCollider.enabled = false;
				}
				DestroyObject();
			}
		}
	}

	protected virtual void DestroyObject()
	{
		gameObject.SetActive(false);
	}

	protected virtual void CreateCollisionParticles(Vector2 position, float rotation)
	{
	}
	#endregion
}
