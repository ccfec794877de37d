using UnityEngine;

public class PoolableParticle : MonoBehaviour
{
	#region Variables
	private ParticleSystemHandler handler;
	#endregion

	#region Unity lifecycle
	private void Awake()
	{
		handler = GetComponent<ParticleSystemHandler>();
	}

	private void LateUpdate()
	{
		if (handler != null && !handler.IsAlive())
		{
			handler.ReturnToPool();
		}
	}
	#endregion
}
