/*
 * Serializable settings naming a particle effect, the transform to spawn it under and a Spine
 * event name. CreteSystem spawns the effect at the parent's local origin.
 */
using System;
using UnityEngine;

[Serializable]
public struct GUIEffectDescription
{
	[Enum(typeof(ParticleSystemKeys))]
	public string effectName;

	public Transform parent;

	[global::Spine.Unity.SpineEvent("", "skeletonAnimation")]
	public string eventName;

	public ParticleSystemHandler CreteSystem(bool loop = false)
	{
		ParticleSystemHandler particleSystemHandler = null;
		// Both a name and a parent are required. Otherwise null is returned.
		if (!string.IsNullOrEmpty(effectName) && parent != null)
		{
			particleSystemHandler = SingletonMonoBehaviour<ParticleSystemManager>.Instance.CreateSystem(effectName, loop, Vector3.zero, Quaternion.identity, parent, TransformMode.Local);
			if (particleSystemHandler != null)
			{
				// Resets the scale so the effect uses the parent's scale alone.
				particleSystemHandler.transform.localScale = Vector3.one;
			}
		}
		return particleSystemHandler;
	}
}
