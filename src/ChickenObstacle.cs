/*
 * Runs a physics-driven chicken obstacle that wanders near its spawn point and flees from
 * character parts. Deserialize reads the JSON description and either keeps the chicken (recording
 * its start position and mass) or deactivates it, according to CreatePercent. Each
 * FixedUpdateObject has two modes. While a character is near, it pushes the rigidbody away from
 * it. Otherwise it applies walking forces from a timed random Wait/WalkForward/WalkBack/MoveBack
 * state machine tethered to the start position. It then picks a Spine animation from the velocity.
 * A fast enough hit from a character part swaps the skeleton for the part objects, with particles
 * and sound.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class ChickenObstacle : ObstacleBase
{
	#region Constants
	private const string ANIMATION_IDLE_KEY = "idle";
	private const string ANIMATION_WALK_KEY = "walk";
	private const string ANIMATION_RUN_KEY = "run";
	private const string ANIMATION_FALL_KEY = "fall";

	#endregion

	#region EStates

	/// <summary>
	/// None is the default value of curAnimationType, so the first SetAnimation call always differs
	/// from it and starts a clip. GetAnimationKey maps None to null.
	/// </summary>
	public enum ChickenAnimationType
	{
		None = 0,
		Idle = 1,
		Walk = 2,
		Run = 3,
		Fall = 4,
	}

	/// <summary>
	/// Wait is the default value of chickenState. Because nextStateTimer also starts at 0, the
	/// first FixedUpdateObject calls SetNextState from Wait.
	/// </summary>
	public enum ChickenState
	{
		Wait = 0,
		WalkForward = 1,
		WalkBack = 2,
		MoveBack = 3,
	}


    /// <summary>
    /// Round-trips through JsonUtility in Serialize and Deserialize. createPercent is compared
    /// against Random.Range(0, 100), so 100 always creates the chicken and 0 never does.
    /// </summary>
    [Serializable]
    public class ChickenObstacleDescription
    {
        public float mass;
		public float moveSpeed;
		public float moveDistanceX;
		public int createPercent;
    }
	#endregion

	[SerializeField]
	private ChickenObstacleDescription description;

	#region Inspector
	#pragma warning disable 649
	[SerializeField]
	protected Spine.Unity.SkeletonAnimation skeletonAnimation;
	[SerializeField]
	private Rigidbody2D chickenRigidBody;
	[SerializeField]
	private Collider2D chickenCollider;
	[SerializeField]
	private CircleCollider2D triggerCollider;
	[SerializeField]
	private LayerMask groundMask;
	[SerializeField]
	private LayerMask characterMask;
	#pragma warning restore 649

	/// <summary>
	/// Hidden by Init, then reparented under CachedTransform and shown by PrepearToDestroy when the
	/// chicken is killed.
	/// </summary>
	[SerializeField]
	private List<GameObject> partList = new List<GameObject>();

    #endregion

    /// <summary>
    /// Captured in CreateChicken. It is the anchor for the MoveDitance tether and for the MoveBack
    /// steering direction.
    /// </summary>
    private Vector3 startPosition;

	private ChickenState chickenState;
	private ChickenAnimationType curAnimationType;
	/// <summary>
	/// Seconds left in the current state. FixedUpdateObject counts it down, and SetNewState refills
	/// it.
	/// </summary>
	private float nextStateTimer;

	private bool isCollideGround;
	private bool isRunAway;
	/// <summary>
	/// Keeps the idle sound from restarting on every trigger entry. It is cleared only when the
	/// overlap check finds no character left.
	/// </summary>
	private bool isPlaying;

    private Renderer cachedAnimationRenderer = null;

	private const string PREFAB_NAME = "ChickenObstacle";
	/// <summary>
	/// Fixed buffer for OverlapCircleNonAlloc, so at most 10 character colliders are reported per
	/// check.
	/// </summary>
	private Collider2D[] characterColliders = new Collider2D[10];

	#region Properties

	/// <summary>
	/// Fetches the skeleton's Renderer on first use and reuses it afterwards.
	/// </summary>
	private Renderer CachedAnimationRenderer
    {
        get
        {
            if (cachedAnimationRenderer == null)
            {
                cachedAnimationRenderer = skeletonAnimation.GetComponent<Renderer>();
            }
            return cachedAnimationRenderer;
        }
    }

    public override string PrefabName
    {
        get
        {
            return PREFAB_NAME;
        }
    }

    public virtual bool IsFlip
    {
        set
        {
            // Mirrors the skeleton horizontally through a negative x scale. It also resets y and z
            // scale to 1.
            skeletonAnimation.transform.localScale = new Vector3(value ? -1 : 1, 1, 1);
        }
    }

    protected virtual string IdleSoundKey
    {
        get
        {
            return "ChickenMove";
        }
    }

    protected virtual string DeathParticleKey
    {
        get
        {
            return "FX_Chiсken_dead";
        }
    }

    public int CreatePercent
    {
        get
        {
            return description.createPercent;
        }
        // Ignores unchanged values and anything outside 1..100.
        set
        {
            if (description.createPercent != value && value > 0 && value <= 100)
            {
                description.createPercent = value;
            }
        }
    }

    public float MoveDitance
    {
        get
        {
            return description.moveDistanceX;
        }
        // Accepts only new positive values; zero or negative input leaves the description
        // unchanged. MoveSpeed and Mass follow the same rule.
        set
        {
            if (description.moveDistanceX != value && value > 0)
            {
                description.moveDistanceX = value;
            }
        }
    }

    public float MoveSpeed
    {
        get
        {
            return description.moveSpeed;
        }
        set
        {
            if (description.moveSpeed != value && value > 0)
            {
                description.moveSpeed = value;
            }
        }
    }

    public float Mass
    {
        get
        {
            return description.mass;
        }
        set
        {
            if (description.mass != value && value > 0)
            {
                description.mass = value;
            }
        }
    }

    public Spine.Unity.SkeletonAnimation SkeletonAnimation
    {
        get
        {
            return skeletonAnimation;
        }
    }

    public Spine.Skeleton AnimationSkeleton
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
            // Reads track 0 only. SetAnimation relies on a null result here to choose between
            // starting a clip and queueing one.
            var trackentry = AnimationState.GetCurrent(0);
            if (trackentry != null)
            {
                return trackentry.Animation;
            }

            return null;
        }
    }

	#endregion

	#region Unity methods

	private void OnDrawGizmos()
	{
	}

    #endregion

    #region OptimizedMethods

    public override void Init(Level initLevel)
    {
        base.Init(initLevel);

        // Parts stay hidden until PrepearToDestroy reveals them.
        for (int i = 0; i < partList.Count; i++)
		{
			GameObject part = partList[i];
			part.SetActive(false);
		}

		isPlaying = false;
	}

	public override void OnTriggerEnter2D(Collider2D collider)
	{
		var part = collider.GetComponent<CharacterPart>();
		// Any non-destroyed CharacterPart entering the trigger starts run-away mode;
		// FixedUpdateObject later ends it.
		if (part != null && !part.IsDestroyed)
		{
		   isRunAway = true;
		   if(!isPlaying)
		   {
               AudioManager.Instance.PlayAudioWithKey(IdleSoundKey, chickenRigidBody.transform);
               isPlaying = true;
		   }
		}
	}

	public override void OnCollisionEnter2D(Collision2D collision)
    {
        CharacterPart part = collision.gameObject.GetComponent<CharacterPart>();
	    if(part != null)
        {
	        // Only a collision whose rigidbody speed magnitude exceeds 5 kills the chicken. Slower
	        // touches only push it physically.
	        if (collision.rigidbody.velocity.magnitude > 5)
	        {
                ParticleSystemManager.Instance.PlaySystemOnce(DeathParticleKey, skeletonAnimation.transform.position + new Vector3(0, 0.5f), Quaternion.identity, null, TransformMode.World);
                AudioManager.Instance.StopAudioWithKey(IdleSoundKey, chickenRigidBody.transform);
                AudioManager.Instance.PlayAudioWithKey(GetRandomDeathSoundKey(), chickenRigidBody.position);
                PrepearToDestroy();
	        }
        }
    }

    public override void FixedUpdateObject(float deltaTime)
    {
        // Stays 0 unless characters are found. It is only read in the run-away branch, where
        // Mathf.Sign(0) would give 1.
        float distance = 0;

		if (isRunAway)
		{
			var count = Physics2D.OverlapCircleNonAlloc(skeletonAnimation.transform.position, triggerCollider.radius, characterColliders, characterMask);
			if (count == 0)
			{
				isRunAway = false;
				isPlaying = false;
				AudioManager.Instance.StopAudioWithKey(IdleSoundKey, chickenRigidBody.transform);
			}
			// Each iteration overwrites distance, so the last collider in the buffer sets the flee
			// direction. Example: chicken x=3 and character x=5 give distance -2 and sign -1, so
			// the chicken is pushed left, away from the character.
			for (int i = 0; i < count; i++)
			{
				distance = skeletonAnimation.transform.position.x - characterColliders[i].transform.position.x;
			}
		}

		// The chicken counts as grounded if its collider touches the ground layer or a 0.5-unit
		// downward ray hits it. The animation choice later uses only the touching check.
		isCollideGround = chickenCollider.IsTouchingLayers(groundMask);
		RaycastHit2D raycastToGround = Physics2D.Raycast(chickenRigidBody.position, Vector2.down, 0.5f, groundMask);

		if (isCollideGround || raycastToGround.collider != null)
		{
			if (isRunAway)
			{
			    // Forces apply only below twice MoveSpeed. Example: MoveSpeed 2 and Mass 1 give a
			    // sideways force of 20 and an upward force of 16 each step while the speed is
			    // under 4.
			    if (chickenRigidBody.velocity.magnitude < MoveSpeed * 2)
			    {
                    var sign = Mathf.Sign(distance);
			        chickenRigidBody.AddForce(Vector2.right * (MoveSpeed * Mass)  * (10f * sign));
			        chickenRigidBody.AddForce(Vector2.up * (MoveSpeed * Mass) * 8f);
			    }
			}
			else
			{
			    // Walking states push only while the speed is under MoveSpeed, which caps walking
			    // pace. Wait applies no force and lets the chicken coast.
			    switch(chickenState)
			    {
			        case ChickenState.WalkBack:
			            if (chickenRigidBody.velocity.magnitude < MoveSpeed)
			            {
			                chickenRigidBody.AddForce(-Vector2.right * (MoveSpeed * Mass));
			            }
			            break;
			        case ChickenState.WalkForward:
			            if (chickenRigidBody.velocity.magnitude < MoveSpeed)
			            {
			                chickenRigidBody.AddForce(Vector2.right * (MoveSpeed * Mass));
			            }
			            break;
			        case ChickenState.MoveBack:
			            if (chickenRigidBody.velocity.magnitude < MoveSpeed)
			            {
			                // The sign of the x offset to the start point steers the chicken back
			                // toward it.
			                var sign = Mathf.Sign((this.startPosition - skeletonAnimation.transform.position).x);
			                chickenRigidBody.AddForce(Vector2.right * (MoveSpeed * Mass) * sign);
			                var distanceToStart = Vector3.Distance(skeletonAnimation.transform.position, this.startPosition);
			                // The return ends inside half the tether. Example: with MoveDitance 4,
			                // coming within 2 units calls SetNextState, which moves MoveBack to
			                // Wait.
			                if(distanceToStart < MoveDitance * 0.5f)
			                {
			                    SetNextState();
			                }
			            }
			            break;
			    }
			    // Outside the tether, MoveBack is re-entered every step, which refills its 2–3 s
			    // timer. The timer therefore cannot expire until the chicken is back within range.
			    if(Vector3.Distance(skeletonAnimation.transform.position, this.startPosition) > MoveDitance)
			    {
                    SetNewState(ChickenState.MoveBack);
			    }
			}
		}

		// Runs every step, including in the air and while fleeing.
		this.SetAnimationWithMoveVelocity(chickenRigidBody.velocity);

		// The countdown also runs during run-away, so the wandering state keeps changing in the
		// background.
		nextStateTimer -= deltaTime;
		if(nextStateTimer <= 0)
		{
		    this.SetNextState();
        }
    }

    public override void UpdateObject(float deltaTime)
    {
        // The skeleton is advanced by hand, and only while its renderer is visible. Off-screen the
        // animation freezes.
        if (skeletonAnimation != null && CachedAnimationRenderer.isVisible)
        {
            skeletonAnimation.Update(deltaTime);
        }
    }

    #endregion

    protected override void Deserialize(string jsonString)
	{
		description = JsonUtility.FromJson<ChickenObstacleDescription>(jsonString);
	    // The roll is an integer from 0 to 99. Example: CreatePercent 30 creates the chicken on
	    // rolls 0–29.
	    if (UnityEngine.Random.Range(0, 100) < CreatePercent)
	    {
	        this.CreateChicken();
	    }
	    else
	    {
	        gameObject.SetActive(false);
	    }
	}

	protected override string Serialize()
	{
		return JsonUtility.ToJson(description);
	}

	#region Methods
	private void CreateChicken()
	{
		// Must run before the first FixedUpdateObject, since the tether and MoveBack measure from
		// this point.
		this.startPosition = CachedTransform.position;

		if (chickenRigidBody != null)
		{
            chickenRigidBody.mass = this.Mass;
		}
	}

    private string GetAnimationKey(ChickenAnimationType animationType)
    {
        switch (animationType)
        {
            case ChickenAnimationType.Idle:
                return ANIMATION_IDLE_KEY;
            case ChickenAnimationType.Walk:
                return ANIMATION_WALK_KEY;
            case ChickenAnimationType.Run:
                return ANIMATION_RUN_KEY;
            case ChickenAnimationType.Fall:
                return ANIMATION_FALL_KEY;
        }

        return null;
    }

    private void SetAnimationWithMoveVelocity(Vector2 velocity)
    {
        // The order of the checks matters: being airborne wins over any velocity. Example:
        // MoveSpeed 2 runs above x-velocity 1.4 and walks between 0.1 and 1.4, and the negative
        // ranges mirror this with IsFlip set. Idle leaves the previous flip in place.
        if (!isCollideGround)
        {
            this.SetAnimation(ChickenAnimationType.Fall, true);
        }
        else if (velocity.x > MoveSpeed * 0.7f)
        {
            this.SetAnimation(ChickenAnimationType.Run, true);
            this.IsFlip = false;
        }
        else if (velocity.x > 0.1f)
        {
            this.SetAnimation(ChickenAnimationType.Walk, true);
            this.IsFlip = false;
        }
        else if (velocity.x < -MoveSpeed * 0.7f)
        {
            this.SetAnimation(ChickenAnimationType.Run, true);
            this.IsFlip = true;
        }
        else if (velocity.x < -0.1f)
        {
            this.SetAnimation(ChickenAnimationType.Walk, true);
            this.IsFlip = true;
        }
        else
        {
            this.SetAnimation(ChickenAnimationType.Idle, true);
        }
    }

    /// <summary>
    /// Random.Range(0, 2) with integers yields 0 or 1. Each wandering state therefore moves to one
    /// of the other two with equal odds, and MoveBack always returns to Wait.
    /// </summary>
    private void SetNextState()
    {
        switch (chickenState)
        {
            case ChickenState.Wait:
                switch (UnityEngine.Random.Range(0, 2))
                {
                    case 0:
                        this.SetNewState(ChickenState.WalkBack);
                        break;
                    case 1:
                        this.SetNewState(ChickenState.WalkForward);
                        break;
                }
                break;
            case ChickenState.WalkBack:
                switch (UnityEngine.Random.Range(0, 2))
                {
                    case 0:
                        this.SetNewState(ChickenState.Wait);
                        break;
                    case 1:
                        this.SetNewState(ChickenState.WalkForward);
                        break;
                }
                break;
            case ChickenState.WalkForward:
                switch (UnityEngine.Random.Range(0, 2))
                {
                    case 0:
                        this.SetNewState(ChickenState.Wait);
                        break;
                    case 1:
                        this.SetNewState(ChickenState.WalkBack);
                        break;
                }
                break;
            case ChickenState.MoveBack:
                this.SetNewState(ChickenState.Wait);
                break;
        }
    }

    private void SetNewState(ChickenState newState)
    {
        switch (newState)
        {
            case ChickenState.Wait:
                // Wandering states last 3–7 s, while a MoveBack lasts 2–3 s unless the tether
                // check ends it sooner.
                nextStateTimer = UnityEngine.Random.Range(3f, 7f);
                break;
            case ChickenState.WalkBack:
                nextStateTimer = UnityEngine.Random.Range(3f, 7f);
                break;
            case ChickenState.WalkForward:
                nextStateTimer = UnityEngine.Random.Range(3f, 7f);
                break;
            case ChickenState.MoveBack:
                nextStateTimer = UnityEngine.Random.Range(2f, 3f);
                break;
        }

        this.chickenState = newState;
    }

    /// <summary>
    /// Acts only when the type changes. curAnimationType is updated even if no key or skeleton is
    /// available, so a failed switch is not retried. With a clip already playing, a 0.1 s crossfade
    /// is registered and the new clip is queued on track 0 with a 0.1 delay. Otherwise the new clip
    /// is set immediately.
    /// </summary>
    private void SetAnimation(ChickenAnimationType animationType, bool isLoop = true)
    {
        if (this.curAnimationType != animationType)
        {
            this.curAnimationType = animationType;

            var key = this.GetAnimationKey(animationType);
            if (!string.IsNullOrEmpty(key) && skeletonAnimation != null)
            {
                if (this.CurrentAnimation != null)
                {
                    skeletonAnimation.State.Data.SetMix(CurrentAnimation.Name, key, 0.1f);
                    AnimationState.AddAnimation(0, key, isLoop, 0.1f);
                }
                else
                {
                    AnimationState.SetAnimation(0, key, isLoop);
                }
            }
        }
    }

    protected virtual string GetRandomDeathSoundKey()
    {
	    string sound = null;
        // Picks one of three death sound keys with equal odds.
        switch (UnityEngine.Random.Range(0, 3))
        {
            case 0:
                sound = "ChickenDeath";
                break;
            case 1:
                sound = "ChickenDeath1";
                break;
            case 2:
                sound = "ChickenDeath2";
                break;
        }
	    return sound;
    }

    /// <summary>
    /// Hides the skeleton and shows the part objects under CachedTransform.
    /// </summary>
    protected virtual void PrepearToDestroy()
    {
        skeletonAnimation.gameObject.SetActive(false);

        for (int i = 0; i < partList.Count; i++)
        {
            GameObject part = partList[i];

            part.transform.SetParent(CachedTransform);
            part.SetActive(true);
        }
    }

	#endregion
}
