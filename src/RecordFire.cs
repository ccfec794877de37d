using UnityEngine;

// The fire of a part of a replayed or remote character: only shown, it neither burns nor spreads.
public class RecordFire : MonoBehaviour
{
	#region Variables
	private ParticleSystemHandler fireEffect;
	#endregion

	#region Public methods
	public static RecordFire Get(Component target)
	{
		RecordFire recordFire = target.GetComponent<RecordFire>();
		return recordFire != null ? recordFire : target.gameObject.AddComponent<RecordFire>();
	}

	public void SetFire(CharacterPart part)
	{
		if (fireEffect != null || part == null)
		{
			return;
		}
		bool limb = part.PartType == CharacterPartType.Arm || part.PartType == CharacterPartType.Forearm || part.PartType == CharacterPartType.Leg || part.PartType == CharacterPartType.Shin;
		fireEffect = SingletonMonoBehaviour<ParticleSystemManager>.Instance.CreateSystem(limb ? "FX_Fire_Arm" : "FX_Fire_Head", true, part.CachedTransform.position, part.CachedTransform.rotation, part.CachedTransform, TransformMode.World);
		if (fireEffect != null)
		{
			fireEffect.Play(true);
		}
	}

	public void StopFire()
	{
		if (fireEffect != null)
		{
			fireEffect.Stop();
			ParticleSystemPoolHelper.ReturnToPool(fireEffect);
			fireEffect = null;
		}
	}
	#endregion
}
