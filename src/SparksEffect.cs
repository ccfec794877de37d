using UnityEngine;

// Sparks where a vehicle part hits something hard.
public class SparksEffect : MonoBehaviour
{
	#region Constants
	private const string SPARKS_SYSTEM = "FX_Sparks";
	#endregion

	#region Variables
	[SerializeField] private float minImpulse = 5f;
	#endregion

	#region Unity messages
	private void OnCollisionEnter2D(Collision2D collision)
	{
		if (collision.contacts.Length > 0 && collision.relativeVelocity.magnitude >= minImpulse)
		{
			Vector2 normal = collision.contacts[0].normal;
			ParticleSystemHandler sparks = SingletonMonoBehaviour<ParticleSystemManager>.Instance.CreateSystem(SPARKS_SYSTEM, false, StuffUtility.GetAverageContactPoint(collision.contacts), Quaternion.Euler(0f, 0f, Mathf.Atan2(normal.y, normal.x) * Mathf.Rad2Deg), null, TransformMode.World);
			if (sparks != null)
			{
				sparks.gameObject.AddComponent<PoolableParticle>();
				sparks.Play(true);
			}
		}
	}
	#endregion
}
