using System;
using System.Collections.Generic;
using Spine.Unity;
using UnityEngine;
using Random = UnityEngine.Random;

// The Spine face of a ragdoll: animation groups (idle, pain, fear, burn, dead) with their screams.
public class CharacterFaceAnimationCache : MonoBehaviour
{
	#region Nested types
	[Serializable]
	public class AnimationGroup
	{
		public CharacterFaceAnimationGroupType type;
		[SpineAnimation] public string[] animations;
		public string[] soundKeys;
	}
	#endregion

	#region Variables
	[SerializeField] private SkeletonAnimation skeletonAnimation;
	[SerializeField] private List<AnimationGroup> groups = new List<AnimationGroup>();

	private bool useEventsAnimations = true;
	private bool isPlayAudio = true;
	private string currentSound;
	private Ragdoll ragdoll;
	#endregion

	#region Properties
	public SkeletonAnimation SkeletonAnimation { get { return skeletonAnimation; } }
	// The face reacts to what happens to the ragdoll (damage, fire, death)
	public bool UseEventsAnimations { set { useEventsAnimations = value; } }
	public bool IsPlayAudio { set { isPlayAudio = value; if (!value) { StopSound(); } } }
	#endregion

	#region Unity lifecycle
	private void OnEnable()
	{
		ragdoll = GetComponentInParent<Ragdoll>();
		if (ragdoll != null)
		{
			ragdoll.OnDamage += Ragdoll_OnDamage;
			ragdoll.OnRagdollStartFire += Ragdoll_OnRagdollStartFire;
			ragdoll.OnRagdollEndFire += Ragdoll_OnRagdollEndFire;
			ragdoll.OnDead += Ragdoll_OnDead;
		}
	}

	private void OnDisable()
	{
		if (ragdoll != null)
		{
			ragdoll.OnDamage -= Ragdoll_OnDamage;
			ragdoll.OnRagdollStartFire -= Ragdoll_OnRagdollStartFire;
			ragdoll.OnRagdollEndFire -= Ragdoll_OnRagdollEndFire;
			ragdoll.OnDead -= Ragdoll_OnDead;
		}
	}
	#endregion

	#region Public methods
	// Plays a random animation of the group, then goes back to idle unless it loops.
	public void SetAnimation(CharacterFaceAnimationGroupType groupType, bool loop)
	{
		AnimationGroup group = groups.Find(g => g.type == groupType);
		if (group == null || skeletonAnimation == null || group.animations == null || group.animations.Length == 0)
		{
			return;
		}
		skeletonAnimation.State.SetAnimation(0, group.animations[Random.Range(0, group.animations.Length)], loop);
		AnimationGroup idle = groups.Find(g => g.type == CharacterFaceAnimationGroupType.Idle);
		if (!loop && groupType != CharacterFaceAnimationGroupType.Dead && idle != null && idle.animations.Length > 0)
		{
			skeletonAnimation.State.AddAnimation(0, idle.animations[0], true, 0f);
		}
		if (isPlayAudio && group.soundKeys != null && group.soundKeys.Length > 0)
		{
			StopSound();
			currentSound = group.soundKeys[Random.Range(0, group.soundKeys.Length)];
			SingletonMonoBehaviour<AudioManager>.Instance.PlaySingleAudioWithKey(currentSound, transform);
		}
	}

	public void UpdateAnimation(float deltaTime)
	{
		if (skeletonAnimation != null)
		{
			skeletonAnimation.Update(deltaTime);
		}
	}

	public void StopSound()
	{
		if (currentSound != null)
		{
			SingletonMonoBehaviour<AudioManager>.Instance.StopAudioWithKey(currentSound, transform);
			currentSound = null;
		}
	}
	#endregion

	#region Handlers
	private void Ragdoll_OnDamage(Damage damage, CharacterPart part)
	{
		if (useEventsAnimations && !ragdoll.IsDead)
		{
			SetAnimation(CharacterFaceAnimationGroupType.Pain, false);
		}
	}

	private void Ragdoll_OnRagdollStartFire(Ragdoll burning)
	{
		if (useEventsAnimations)
		{
			SetAnimation(CharacterFaceAnimationGroupType.Burn, true);
		}
	}

	private void Ragdoll_OnRagdollEndFire(Ragdoll burning)
	{
		if (useEventsAnimations)
		{
			SetAnimation(CharacterFaceAnimationGroupType.Idle, true);
		}
	}

	private void Ragdoll_OnDead(CharacterObject dead)
	{
		if (useEventsAnimations)
		{
			SetAnimation(CharacterFaceAnimationGroupType.Dead, true);
		}
	}
	#endregion
}
