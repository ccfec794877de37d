/*
 * Spawns an upgrade trail particle effect chosen from the owning character's upgrade level and
 * plays it by stepping it manually with unscaled time, so it runs even when game time is slowed or
 * stopped. CreateEffect must run before StartEffect, SortParticle or SetCustomSpace do anything,
 * since they all act only on the created effect. The isPlaying flag is shared between StartEffect,
 * StopEffect and Update to decide whether the effect advances each frame.
 */
using UnityEngine;

public class GUICharacterUpgradeFX : MonoBehaviour
{
	private Transform cachedTransform;

	private ParticleSystemHandler activeEffect;

	private bool isPlaying;

	public Transform CachedTransform
	{
		get
		{
			if (cachedTransform == null)
			{
				cachedTransform = base.transform;
			}
			return cachedTransform;
		}
	}

	private void Update()
	{
		// Resets the rotation every frame so the effect ignores any rotation of its parents.
		CachedTransform.rotation = Quaternion.identity;
		if (activeEffect != null && isPlaying)
		{
			// Uses unscaled delta time, so the effect still advances when Time.timeScale is zero.
			activeEffect.Simulate(Time.unscaledDeltaTime, true, false);
		}
	}

	private void Awake()
	{
		if (tk2dSystem.IsRetina)
		{
			// On retina setups the offset from the parent is doubled, for example (10, 5) becomes
			// (20, 10).
			CachedTransform.localPosition *= 2f;
		}
	}

	public void ClearEffect()
	{
		if (activeEffect != null)
		{
			UnityEngine.Object.Destroy(activeEffect.gameObject);
			activeEffect = null;
		}
	}

	/// <summary>
	/// Builds the effect for the current upgrade level and, if one was created, sorts it into the
	/// given sorting layer and order.
	/// </summary>
	public void CreateEffect(string sortingLayer, int orderLayer, bool isRoulette = false)
	{
		CheckUpgradeLevelParticles(isRoulette);
		if (activeEffect != null)
		{
			SortParticle(sortingLayer, orderLayer);
		}
	}

	public void SetCustomSpace(Transform spaceTransform)
	{
		if (activeEffect != null && base.transform != null)
		{
			var particleSystems = activeEffect.ParticleSystems;
			foreach (ParticleSystem particleSystem in particleSystems)
			{
				ParticleSystem.MainModule main = particleSystem.main;
				main.customSimulationSpace = spaceTransform;
			}
		}
	}

	public void StartEffect()
	{
		if (activeEffect != null)
		{
			activeEffect.Play(true);
		}
		// The flag is set even when no effect exists yet, so an effect created later is stepped by
		// Update right away.
		isPlaying = true;
	}

	public void StopEffect()
	{
		if (activeEffect != null)
		{
			activeEffect.Stop();
		}
		isPlaying = false;
	}

	public void SortParticle(string sortingLayer, int orderLayer)
	{
		if (activeEffect != null)
		{
			SingletonMonoBehaviour<ParticleSystemManager>.Instance.SortSystem(activeEffect, SortingLayer.NameToID(sortingLayer), orderLayer);
		}
	}

	private void CheckUpgradeLevelParticles(bool isRoulette = false)
	{
		// Needs a GUICharacter on this object or a parent, or nothing is created.
		GUICharacter character = GetComponentInParent<GUICharacter>();
		if (character == null)
		{
			return;
		}
		string text = string.Empty;
		// In roulette mode the next level is shown. For example, stored level 1 becomes 2, which
		// picks trail_2. Any resulting level other than 1 or 2 creates nothing and leaves
		// activeEffect as it was.
		switch (isRoulette ? (SingletonMonoBehaviour<StatisticsManager>.Instance.GetCharacterUpgradeLevel(character.CharacterID) + 1) : SingletonMonoBehaviour<StatisticsManager>.Instance.GetCharacterUpgradeLevel(character.CharacterID))
		{
		case 0:
			break;
		case 1:
			text = "FX_Popup_Upgrade_character_trail_1";
			break;
		case 2:
			text = "FX_Popup_Upgrade_character_trail_2";
			break;
		}
		if (!string.IsNullOrEmpty(text))
		{
			activeEffect = SingletonMonoBehaviour<ParticleSystemManager>.Instance.CreateSystem(text, true, Vector3.zero, Quaternion.identity, CachedTransform, TransformMode.Local);
		}
	}
}
