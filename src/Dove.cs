/*
 * Animates a Spine bird that flies in a straight line and reports its own death. Init sets its
 * heading, facing and a random animation phase, and the owner then calls UpdateDove each frame.
 * Hitting anything outside the Trigger layer plays a death effect and sound and raises
 * OnDoveTriggerEnter for the owner to handle.
 */
using Spine;
using Spine.Unity;
using System;
using UnityEngine;

public class Dove : MonoBehaviour
{
	public enum DoveAnimationType
	{
		None,

		Fly
	}

	private const string ANIMATION_FLY = "fly";

	[SerializeField]
	private SkeletonAnimation skeletonAnimation;

	private Transform cachedTransform;

	private Vector3 flyDirection;

	private float flySpeed;

	private float size = 1f;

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

	public float Size
	{
		get
		{
			return size;
		}
		set
		{
			// Non-positive sizes are ignored; Init reads size to mirror the bird, so set it before
			// Init.
			if (size != value && value > 0f)
			{
				size = value;
				CachedTransform.localScale = Vector3.one * size;
			}
		}
	}

	public SkeletonAnimation SkeletonAnimation
	{
		get
		{
			return skeletonAnimation;
		}
	}

	public Skeleton AnimationSkeleton
	{
		get
		{
			return skeletonAnimation.Skeleton;
		}
	}

	public Spine.AnimationState AnimationState
	{
		get
		{
			return skeletonAnimation.State;
		}
	}

	public Spine.Animation CurrentAnimation
	{
		get
		{
			TrackEntry current = AnimationState.GetCurrent(0);
			if (current != null)
			{
				return current.Animation;
			}
			return null;
		}
	}

	public int SortingOrder
	{
		set
		{
			Renderer component = GetComponent<Renderer>();
			if (component != null)
			{
				component.sortingOrder = value;
			}
		}
	}

	public event Action<Dove> OnDoveTriggerEnter;

	public void OnCollisionEnter2D(Collision2D coll)
	{
		// Contacts with the Trigger layer are ignored; every other collision kills the dove.
		if (coll.gameObject.layer != LayerMask.NameToLayer("Trigger"))
		{
			SingletonMonoBehaviour<ParticleSystemManager>.Instance.PlaySystemOnce("FX_Dove_dead", CachedTransform.position, Quaternion.identity, null, TransformMode.World);
			SingletonMonoBehaviour<AudioManager>.Instance.PlayAudioWithKey("PigeonDeath", null);
			if (this.OnDoveTriggerEnter != null)
			{
				this.OnDoveTriggerEnter(this);
			}
		}
	}

	public void Init(Vector3 flyDirection, float flySpeed)
	{
		this.flyDirection = flyDirection.normalized;
		this.flySpeed = flySpeed;
		// Rotation is taken relative to up; a positive angle also mirrors the bird on X by
		// negating size.
		float angle = StuffUtility.Angle(flyDirection.ToVector2(), Vector2.up);
		CachedTransform.rotation = Quaternion.Euler(new Vector3(0f, 0f, -angle));
		// Advancing by a random 0 to 3 seconds puts doves spawned together out of step in their
		// flapping.
		skeletonAnimation.Update(UnityEngine.Random.Range(0f, 3f));
		if (angle > 0f)
		{
			CachedTransform.localScale = new Vector3(0f - size, size, size);
		}
	}

	public void UpdateDove(float deltaTime)
	{
		if (skeletonAnimation)
		{
			skeletonAnimation.Update(deltaTime);
			// Moves flySpeed units each call along the normalized direction.
			CachedTransform.position += flyDirection * flySpeed;
		}
	}

	public void SetAnimation(DoveAnimationType animationType, bool isLoop = true)
	{
		string animationKey = GetAnimationKey(animationType);
		if (!string.IsNullOrEmpty(animationKey) && skeletonAnimation != null)
		{
			// Track and pose are reset before the new animation so that no keyed values from the
			// previous one remain.
			AnimationState.ClearTrack(0);
			skeletonAnimation.Skeleton.SetToSetupPose();
			AnimationState.SetAnimation(0, animationKey, isLoop);
		}
	}

	private string GetAnimationKey(DoveAnimationType animationType)
	{
		switch (animationType)
		{
		case DoveAnimationType.Fly:
			return "fly";
		// None maps to null, which SetAnimation treats as no change.
		case DoveAnimationType.None:
			return null;
		default:
			return null;
		}
	}
}
