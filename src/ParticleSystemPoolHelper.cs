using UnityEngine;

public static class ParticleSystemPoolHelper
{
	#region Public functions
	public static void ReturnToPool(this ParticleSystemHandler handler)
	{
		if (handler != null)
		{
			ParticleSystemManager manager = SingletonMonoBehaviour<ParticleSystemManager>.Instance;
			if (manager != null)
			{
				manager.ReturnToPool(handler);
			}
			else
			{
				Object.Destroy(handler.gameObject);
			}
		}
	}

	public static void ReturnToPool(this GameObject gameObject)
	{
		if (gameObject != null)
		{
			ParticleSystemHandler handler = gameObject.GetComponent<ParticleSystemHandler>();
			if (handler != null)
			{
				handler.ReturnToPool();
			}
			else
			{
				Object.Destroy(gameObject);
			}
		}
	}
	#endregion
}
