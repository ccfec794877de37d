// Stand-in for the Spine runtime (Spine, Spine.Unity): SkeletonAnimation, SkeletonUtilityBone, WaitForSpineAnimationComplete. Not Spine's code; written from the game's calls.
using UnityEngine;

namespace Spine.Unity
{
	// Time goes on through the player loop's Update (Time.deltaTime, or Time.unscaledDeltaTime when unscaledTime is set, so it goes on
	// while the game is paused) and through Update(float) that the game calls itself, both times timeScale.
	[RequireComponent(typeof(MeshRenderer))]
	public class SkeletonAnimation : MonoBehaviour
	{
		public SkeletonDataAsset skeletonDataAsset;
		[SerializeField] string _animationName;
		public bool loop;
		public float timeScale = 1;
		public bool unscaledTime;
		Skeleton skel;
		AnimationState anim;
		SkeletonData own;
		bool valid;

		public Skeleton Skeleton { get { Initialize(false); return skel; } }
		public AnimationState state { get { Initialize(false); return anim; } }
		public AnimationState State { get { return state; } }
		public MeshRenderer MeshRenderer { get { InitializeMesh(); return GetComponent<MeshRenderer>(); } }

		public string AnimationName
		{
			get { var t = valid ? anim.GetCurrent(0) : null; return t != null ? t.Animation.Name : _animationName; }
			set
			{
				_animationName = value;
				if (!valid) return;
				if (string.IsNullOrEmpty(value)) anim.ClearTrack(0);
				else if (anim.GetCurrent(0)?.Animation.Name != value) anim.SetAnimation(0, value, loop);
			}
		}

		void Awake()
		{
			InitializeMesh();
			Initialize(false);
		}

		void Update() { Update(unscaledTime ? Time.unscaledDeltaTime : Time.deltaTime); }

		public void Update(float deltaTime)
		{
			if (valid) anim.Update(deltaTime * timeScale);
		}

		// A new skeleton and state over the asset's data (listeners of the old state are dropped); without an asset, a blank data of its own.
		public void Initialize(bool overwrite)
		{
			if (valid && !overwrite) return;
			var data = skeletonDataAsset != null ? skeletonDataAsset.GetSkeletonData(false) : own ?? (own = new SkeletonData());
			skel = new Skeleton(data);
			anim = new AnimationState(new AnimationStateData(data));
			valid = true;
			if (!string.IsNullOrEmpty(_animationName)) anim.SetAnimation(0, _animationName, loop);
		}

		public void InitializeMesh()
		{
			if (GetComponent<MeshRenderer>() == null) gameObject.AddComponent<MeshRenderer>();
		}
	}

	public class SkeletonUtilityBone : MonoBehaviour
	{
		public Transform CachedTransform { get { return transform; } }
	}

	public class WaitForSpineAnimationComplete : CustomYieldInstruction
	{
		readonly TrackEntry entry;

		public WaitForSpineAnimationComplete(TrackEntry trackEntry) { entry = trackEntry; }

		public override bool keepWaiting { get { return !entry.completed; } }
	}
}
