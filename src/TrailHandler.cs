using UnityEngine;

// The upgrade trail behind a character.
public class TrailHandler : MonoBehaviour
{
	#region Constants
	private const string TRAIL_SYSTEM = "FX_Upgrade_character_trail_";
	#endregion

	#region Variables
	private ParticleSystemHandler trail;
	#endregion

	#region Public methods
	public void Play(TrailKeys key)
	{
		if (trail != null)
		{
			ParticleSystemPoolHelper.ReturnToPool(trail);
			trail = null;
		}
		if (key != TrailKeys.None)
		{
			trail = SingletonMonoBehaviour<ParticleSystemManager>.Instance.CreateSystem(TRAIL_SYSTEM + (int)key, true, transform.position, transform.rotation, transform, TransformMode.World);
			if (trail != null)
			{
				trail.Play(true);
			}
		}
	}
	#endregion
}
