/*
 * Drives a physics ragdoll built from CharacterPart bodies, turning part damage, joint breaks,
 * collisions and fire into health changes, tricks, achievements, sounds and detaching from a
 * vehicle. Init subscribes to every part's fire events, seeds partsNodes with one group rooted at
 * the body, and starts the trail. UpdateObject then runs the per-frame timers: personal sounds,
 * the loool cooldown, jump delay, and the deaths after burning or losing the head. When a
 * necessary joint breaks, DestroyNode splits the group so that GetNodeKey can tell whether a
 * burning part still hangs from the body. Jump and Explode release the vehicle binding joints, and
 * the joint handler later removes them from the cached lists.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Random = UnityEngine.Random;

/// <summary>
/// Series of interlocked characterParts for the creation of the controlled character.
/// </summary>
public class Ragdoll : CharacterObject
{
    [SerializeField]
    private RagdollType ragdollType;
    [SerializeField]
    private RagdollSexType ragdollSexType;

    /// <summary>
    /// A group of joints that must all be destroyed before the ragdoll is torn off the vehicle;
    /// emptying any one group breaks every vehicle binding joint.
    /// </summary>
    [Serializable]
    public class VehicleNecessaryBindingJoints
    {
        public List<Joint2D> BindingJoints;
    }

    [SerializeField]
    private List<VehicleNecessaryBindingJoints> necessaryBindingJoints;

    /// <summary>
    /// Scales the explosion impulse by distance from the body, for example a part 1.5 units away
    /// gets power 1 - 1.5/3 = 0.5 and an impulse of 400.
    /// </summary>
    private const float EXPLOSION_FORCE = 800f;
    /// <summary>
    /// Applied as Beat damage to each CharacterPart reached by the explosion.
    /// </summary>
    private const float EXPLOSION_DAMAGE = 100000f;
    /// <summary>
    /// Limit for the accelerometer x reading; the clamped value is divided by it so the tilt input
    /// spans -1 to 1.
    /// </summary>
    private const float MAX_ANGLE = 0.3f;
    /// <summary>
    /// Upper bound in seconds for the random personal sound cooldown; CoroutineJump also uses it as
    /// the maximum jump deviation in degrees.
    /// </summary>
    private const float PERSONAL_SOUND_COOLDOWN_TIME_MAX = 30f;
    private const float PERSONAL_SOUND_COOLDOWN_TIME_MIN = 10f;

    public event Action<CharacterPart, Collision2D> OnPartCollision2DEnter;
    public event Action<Damage, CharacterPart> OnDamage;
    /// <summary>
    /// Raised only when the broken joint is one of the part's necessary joints and the part is
    /// still in CachedPartsList.
    /// </summary>
    public event Action<CharacterPart, Joint2D> OnNecessaryJointDestroyed;
    /// <summary>
    /// Raised once, when the last cached vehicle binding joint is removed.
    /// </summary>
    public event Action<Ragdoll> OnRagdollBreakAllBindingJoints;
    /// <summary>
    /// Raised when one necessary binding group is emptied, and only before the first such group has
    /// triggered.
    /// </summary>
    public event Action<Ragdoll> OnRagdollBreakAllNecessaryBindingJoints;
    /// <summary>
    /// Raised only while alive and only for a part whose node root is the body.
    /// </summary>
    public event Action<Ragdoll> OnRagdollStartFire;
    /// <summary>
    /// Raised when no part still attached to the body is in fire.
    /// </summary>
    public event Action<Ragdoll> OnRagdollEndFire;

    [SerializeField]
    private CharacterFaceAnimationCache characterFaceAnimationCache;
    [SerializeField]
    private CharacterRagdollType mainRagdollType;
    [SerializeField]
    private Rotator rotator;
    /// <summary>
    /// Joints holding the ragdoll to the vehicle; BreakBindJoints sets their break force and torque
    /// to zero so the physics engine breaks them under any load.
    /// </summary>
    [SerializeField]
    private List<Joint2D> vehicleBindingJoints = new List<Joint2D>();
    /// <summary>
    /// Seconds that jumpDelayTimer must reach before CoroutineJump applies force.
    /// </summary>
    [SerializeField]
    private float jumpDelay = 2f;
    /// <summary>
    /// Seconds after which isLoool is cleared, letting another Loooool trick register on a fast
    /// collision.
    /// </summary>
    private float looolDuration = 3f;
    [SerializeField]
    private float jumpForce;
    [SerializeField]
    private bool isResistFire;
    [SerializeField]
    private TrailHandler trailHandler;

    /// <summary>
    /// Starts true; cleared when a non-main ragdoll's health reaches zero or when the last vehicle
    /// binding joint is removed.
    /// </summary>
    private bool isRiding = true;
    /// <summary>
    /// Lazy copy of vehicleBindingJoints, so removing destroyed joints leaves the serialized list
    /// untouched.
    /// </summary>
    private List<Joint2D> cachedVehicleBindingJoints;
    /// <summary>
    /// Lazy copy of the outer list only; each BindingJoints list inside is the same object as in
    /// necessaryBindingJoints, so Remove and Clear on it change the serialized group too.
    /// </summary>
    private List<VehicleNecessaryBindingJoints> cachedeNecessaryBindingJoints;
    private CharacterPart ragdollBody;
    private int destroyedArmsCount;
    private int destroyedLegsCount;
    private int destroyedPartsCount;
    private bool isBleeding;
    private bool isWasted;
    /// <summary>
    /// Set only for the main character when a part attached to the body catches fire; while set,
    /// fireTimer runs toward fireDuration and then kills.
    /// </summary>
    private bool isHothead;
    private bool isHeadOff;
    private bool isLoool;
    private bool isByeBro;
    private float looolTimer;
    private bool isStatic;
    private float fireTimer;
    /// <summary>
    /// Taken from the Hothead trick's interval; if that trick is not a TrickInterval it keeps its
    /// old value, and with the initial 0 the first update with a positive deltaTime kills.
    /// </summary>
    private float fireDuration;
    /// <summary>
    /// Taken from the HeadOff trick's interval; headOffTimer counting past it kills the ragdoll.
    /// </summary>
    private float headOffDuration;
    private float headOffTimer;
    /// <summary>
    /// Counts down; at zero a personal sound may play and a new 10 to 30 second cooldown is drawn.
    /// </summary>
    private float personalSoundsTimer;
    private bool isCanJump;
    /// <summary>
    /// Set by the first Jump and never cleared in this class; keeps jumps and the jump timer active
    /// even if IsCanJump is turned off.
    /// </summary>
    private bool isJumpMode;
    private float jumpDelayTimer;
    /// <summary>
    /// Makes only the first emptied necessary binding group break the vehicle joints and raise its
    /// event.
    /// </summary>
    private bool isBreakNecessaryBindingJoints;
    private bool isExploderd;
    /// <summary>
    /// Stored by SetCharacterUpgrade and cast to TrailKeys in Init, so it must be set before Init
    /// to choose the trail.
    /// </summary>
    private int upgradeLevel;
    /// <summary>
    /// Maps each root part to the parts still connected under it; Init seeds one entry for the body
    /// whose list also holds the body, and DestroyNode splits entries when necessary joints break.
    /// </summary>
    private Dictionary<CharacterPart, List<CharacterPart>> partsNodes = new Dictionary<CharacterPart, List<CharacterPart>>();

    /// <summary>
    /// Flag for resisting to fire.
    /// </summary>
	public bool IsResistFire { get { return isResistFire; } set { if (value != isResistFire) { isResistFire = value; } } }

    /// <summary>
    /// Write-only; forwards to the face animation cache when there is one and otherwise does
    /// nothing.
    /// </summary>
    public bool UseEventsAnimations
    {
        set
        {
            if (characterFaceAnimationCache != null)
            {
                characterFaceAnimationCache.UseEventsAnimations = value;
            }
        }
    }

    /// <summary>
    /// The setter mutes or unmutes face animation audio first, then stores the flag in the base
    /// class.
    /// </summary>
    public override bool IsAudioActive
    {
        get
        {
            return base.IsAudioActive;
        }
        set
        {
            if (characterFaceAnimationCache != null)
            {
                characterFaceAnimationCache.IsPlayAudio = value;
            }
            base.IsAudioActive = value;
        }
    }

    /// <summary>
    /// Gets Ragdoll has exploded flag.
    /// </summary>
	public bool IsExploded { get { return isExploderd; } }

    /// <summary>
    /// Gets is burning flag.
    /// </summary>
	public bool IsBurning { get { return isHothead; } }

    /// <summary>
    /// Is head destroyed
    /// </summary>
    public bool IsHeadOff { get { return isHeadOff; } }

    /// <summary>
    /// Gets or sets mass of the ragdoll.
    /// </summary>
	public float RagdollMass
    {
        // Sums the current Rigidbody2D mass of every cached part.
        get
        {
            float ragdollMass = 0;
            for (int i = 0; i < CachedPartsList.Count; i++)
            {
                ragdollMass += CachedPartsList[i].Body.mass;
            }

            return ragdollMass;
        }

        set
        {
            // Values of zero or below are ignored.
            if (value > 0)
            {
                float currRagdollMass = 0;
                CharacterPart[] parts = CachedParts;
                for (int i = 0; i < parts.Length; i++)
                {
                    CharacterPart part = parts[i];

                    // Turning auto mass on and off makes the physics engine recompute each part's
                    // mass from its colliders and then keep it fixed, so the total is spread in
                    // proportion to collider size.
                    part.Body.useAutoMass = true;
                    part.Body.useAutoMass = false;

                    currRagdollMass += part.Body.mass;
                }

                // Scales every part by the same ratio, for example auto masses 2, 3 and 5 (total
                // 10) with value 20 become 4, 6 and 10.
                for (int i = 0; i < parts.Length; i++)
                {
                    CharacterPart part = parts[i];
                    part.Body.mass *= (value / currRagdollMass);
                }
            }
        }

    }
    /// <summary>
    /// Gets character ragdoll type.
    /// </summary>
    public CharacterRagdollType CharacterRagdollType { get { return mainRagdollType; } }
    //List of necessary binding joints.
	public List<VehicleNecessaryBindingJoints> CachedNecessaryBindingJoints
    {
        get
        {
            if (cachedeNecessaryBindingJoints == null)
            {
                cachedeNecessaryBindingJoints = new List<VehicleNecessaryBindingJoints>(necessaryBindingJoints);
            }
            return cachedeNecessaryBindingJoints;
        }
    }
    //Rotator to rotate ragdoll's body.
	public Rotator Rotator { get { return rotator; } }

    /// <summary>
    /// Gets or sets jump delay.
    /// </summary>
    public float JumpDelay {
        get { return jumpDelay; }
        set
        {
            if (jumpDelay != value)
            {
                jumpDelay = value;
            }
        }
    }
    /// <summary>
    /// Gets or sets jump power.
    /// </summary>
    public float JumpForce { get { return jumpForce; } set { if (jumpForce != value) { jumpForce = value; } } }
    /// <summary>
    /// Flag for possibilty of the ragdoll to jump.
    /// </summary>
    public bool IsCanJump { get { return isCanJump; } set { if (isCanJump != value) { isCanJump = value; } } }
    /// <summary>
    /// Get ragdoll's body.
    /// </summary>
    public CharacterPart Body
    {
        // Finds the first part of type Body and caches it; if there is none it stays null and the
        // search runs again on every access.
        get
        {
            if (ragdollBody == null)
            {
                for (int i = 0; i < CachedPartsList.Count; i++)
                {
                    if (CachedPartsList[i].PartType == CharacterPartType.Body)
                    {
                        ragdollBody = CachedPartsList[i];
                        break;
                    }
                }
            }
            return ragdollBody;
        }
    }
	/// <summary>
	/// Gets list of binding joints
	/// </summary>
	public List<Joint2D> CachedVehicleBindingJoints
    {
        get
        {
            if (cachedVehicleBindingJoints == null)
            {
                cachedVehicleBindingJoints = new List<Joint2D>(vehicleBindingJoints);
			}
			return cachedVehicleBindingJoints;
		}
	}

    /// <summary>
    /// Gets of sets static flag.
    /// </summary>
    public bool IsStatic
    {
        get
        {
            return isStatic;
        }
        // Setting it makes every part kinematic or dynamic; a collision with relative speed above
        // 5 clears it.
        set
        {
            if (isStatic != value)
            {
                isStatic = value;
                for (int i = 0; i < CachedPartsList.Count; i++)
                {
                    CharacterPart part = CachedPartsList[i];
					part.Body.isKinematic = isStatic;
                }
            }
        }
    }

    /// <summary>
    ///  Get character's face animation cache.
    /// </summary>
    public CharacterFaceAnimationCache FaceAnimationCache { get { return characterFaceAnimationCache; } }

    /// <summary>
    /// Set animation by group type
    /// </summary>
    public void SetAnimation(CharacterFaceAnimationGroupType groupType)
    {
        // Ignored once the ragdoll is dead or when no face animation cache is assigned.
        if (characterFaceAnimationCache != null && !IsDead)
        {
            characterFaceAnimationCache.SetAnimation(groupType, false);
        }
    }
    /// <summary>
    /// Gets ragdoll type.
    /// </summary>
    public RagdollType Type { get { return ragdollType; } set { if (ragdollType != value) { ragdollType = value; } } }
    /// <summary>
    /// Gets or sets ragdoll sex type.
    /// </summary>
    public RagdollSexType SexType { get { return ragdollSexType; } set { if (ragdollSexType != value) { ragdollSexType = value; } } }

    /// <summary>
    /// Gets or sets ragdoll current health.
    /// </summary>
	public override float CharacterHealth
    {
        get
        {
            return base.CharacterHealth;
        }
        // Acts only when the value changes; non-main ragdolls register Bleeding once, the first
        // time health drops below half while alive, and stop riding at zero or below.
        set
        {
            if (base.CharacterHealth != value)
            {
                base.CharacterHealth = value;
                if (ragdollType != RagdollType.MainCharacter)
                {
                    if (CharacterHealthProcent < 0.5f && !isBleeding && !IsDead)
                    {
                        isBleeding = true;
                        SingletonMonoBehaviour<TrickManager>.Instance.RegisterTrick(TrickIdentifier.Bleeding, CachedCharacter);
                    }
                    if (this.currentCharacterHealth <= 0)
                    {
                        isRiding = false;
                    }
                }
            }
        }
    }
    /// <summary>
    /// Flag for riding on vehicle.
    /// </summary>
	public bool IsRiding { get { return isRiding; } set { isRiding = value; } }
    /// <summary>
    /// Init the ragdoll.
    /// </summary>
    public override void Init()
    {
        // Base Init runs first so the cached parts used below are ready.
        base.Init();

        personalSoundsTimer = Random.Range(PERSONAL_SOUND_COOLDOWN_TIME_MIN,
            PERSONAL_SOUND_COOLDOWN_TIME_MAX);

        // Each part's fire events are routed here so burning can be tracked across the whole body
        // node.
        for (int i = 0; i < CachedPartsList.Count; i++)
        {
            var nextCachedPart = CachedPartsList[i];

            nextCachedPart.OnStartFire += CharacterPart_OnStartFire;
            nextCachedPart.OnEndFire += CharacterPart_OnEndFire;
        }
        // Starting the timer at jumpDelay lets the first jump fire at once.
        jumpDelayTimer = jumpDelay;
        if (rotator != null)
        {
            rotator.Acceleration = true;
        }

        // Body must exist here, since BuildNode calls GetComponentsInChildren on it and a null
        // body throws.
        BuildNode();
        if (trailHandler != null)
        {
            trailHandler.Play((TrailKeys)upgradeLevel);
        }
    }

    /// <summary>
    /// Updates this object.
    /// </summary>
    public override void UpdateObject(float deltaTime)
    {
        base.UpdateObject(deltaTime);

        if (IsDead == false)
        {
            // Advances by Time.fixedDeltaTime per call, not by the deltaTime passed in.
            UpdatePersonalSounds(Time.fixedDeltaTime);
        }

        // The timer runs even while isLoool is false and is reset only when the flag is cleared.
        looolTimer += deltaTime;
        if (isLoool && looolTimer > looolDuration)
        {
            isLoool = false;
            looolTimer = 0;
        }

        if (FaceAnimationCache != null)
        {
            FaceAnimationCache.UpdateAnimation(deltaTime);
        }

        // The delay timer grows only while jumping is allowed, so time spent with jumps disabled
        // does not count.
        if (IsCanJump || isJumpMode)
        {
            jumpDelayTimer += deltaTime;
        }

        // HumanTorch progress is reported only if the ragdoll was alive when the burn time ran
        // out.
        if (isHothead)
        {
            fireTimer += deltaTime;
            if (fireTimer > fireDuration)
            {
                if (!isDead)
                {
                    SingletonMonoBehaviour<AchievmentsManager>.Instance.ReportProgressOnChainedAchievment(ChainedAchievmentType.HumanTorch);
                }
                Kill();
            }
        }
        else
        {
            // Leaving the fire resets the burn timer, so a new fire starts counting from zero.
            fireTimer = 0f;
        }
        if (isHeadOff)
        {
            headOffTimer += deltaTime;
            if (headOffTimer > headOffDuration)
            {
                Kill();
            }
        }
        // The tilt input only steers the main character.
        if (rotator != null && (ragdollType == RagdollType.MainCharacter))
        {
            // Worked example: x = 0.15 gives 0.5 after scaling, tan(0.175 pi) * 0.5 is about 0.31;
            // x at or beyond 0.3 gives about 0.98, and negative x mirrors this.
            float tilt = Mathf.Clamp(Input.acceleration.x, -MAX_ANGLE, MAX_ANGLE);
            tilt *= (1f / MAX_ANGLE);
            tilt = Mathf.Tan(tilt * Mathf.PI * 0.35f) * 0.5f;
            rotator.ApplyAcceleration(RotateDirection.Back, tilt);
        }
    }
    /// <summary>
    /// Set ragdoll upgrade level
    /// </summary>
    public void SetCharacterUpgrade(int upgradeLevel)
    {
        // The level is kept only when a trail handler exists; Init reads it to pick the trail.
        if (trailHandler != null)
        {
            this.upgradeLevel = upgradeLevel;
        }
    }
    /// <summary>
    /// Return root of part node
    /// </summary>
    /// <param name="nodePart"></param>
    /// <returns></returns>
    public CharacterPart GetNodeKey(CharacterPart nodePart)
    {
        // Returns the first key whose list holds the part; a part found in no list is treated as
        // its own root and returned.
        foreach (var item in partsNodes.Keys)
        {
            List<CharacterPart> nodePartsList = null;
            if (partsNodes.TryGetValue(item, out nodePartsList))
            {
                for (int i = 0; i < nodePartsList.Count; i++)
                {
                    if (nodePartsList.Contains(nodePart))
                    {
                        return item;
                    }
                }
            }
        }
        return nodePart;
    }
    /// <summary>
    /// Just a stub
    /// </summary>
    private void Start()
    {
    }

    /// <summary>
    /// Deinit this object.
    /// </summary>
    public override void Deinit()
    {
        base.Deinit();
    }

    /// <summary>
    /// Only stops the face animation sound.
    /// </summary>
    public void StopRagdoll()
    {
        if (FaceAnimationCache != null)
        {
            FaceAnimationCache.StopSound();
        }
    }

    /// <summary>
    /// Only the first call with a body present explodes; every call, repeated ones included, still
    /// schedules onFinished after finishDelay.
    /// </summary>
    public void Explode(float finishDelay, Action onFinished)
    {
        if (isExploderd == false && Body != null)
        {
            isExploderd = true;

            BreakBindJoints();

            Character character = GetComponentInParent<Character>();
            //we need to set character health to 0
            //in order to count him in check
            //OnCharacterControllerSceneStateChange
            //please, refer it for the additional comments
            if (character != null)
            {
                character.Vehicle.CharacterHealth = -1;
            }
                 
            // The explosion itself runs later as a coroutine, after the binding joints have been
            // told to break.
            StartCoroutine(Explode());
        }
        StartCoroutine(CuroutineDelayExplodeFinish(finishDelay, onFinished));
    }

    /// <summary>
    /// Entries stay in the list; they are removed only when CharacterPart_OnJointDestroyed reports
    /// the broken joint.
    /// </summary>
    public void BreakBindJoints()
    {
        for (int i = 0; i < this.CachedVehicleBindingJoints.Count; i++)
        {
            if (this.CachedVehicleBindingJoints[i] != null)
            {
                CachedVehicleBindingJoints[i].breakForce = 0f;
                CachedVehicleBindingJoints[i].breakTorque = 0f;
            }
        }
    }

    /// <summary>
    /// If the object can jump, than make him jump.
    /// </summary>
    /// <param name="inputEventType"></param>
    public void ProcessInputEvent(RagdollEventType inputEventType)
    {
        // Inputs are ignored unless jumping is allowed; RotateLeft jumps Back and RotateRight
        // jumps Forward.
        if (IsCanJump || isJumpMode)
        {
            switch (inputEventType)
            {
                case RagdollEventType.RotateLeft:
                    Jump(RotateDirection.Back);
                    break;
                case RagdollEventType.RotateRight:
                    Jump(RotateDirection.Forward);
                    break;
                default:
                    break;
            }
        }
    }

    /// <summary>
    /// Jump in the specific direction.
    /// </summary>
    public void Jump(RotateDirection dir)
    {
        // Jump does not check IsCanJump itself; after an explosion it does nothing.
        if (isExploderd == false)
        {
            // The first jump enables jumping, fills the delay timer so this jump lands, and
            // releases the ragdoll from the vehicle.
            if (!isJumpMode)
            {
                isJumpMode = true;
                IsCanJump = true;
                jumpDelayTimer = this.jumpDelay;
                BreakBindJoints();
            }
            StartCoroutine(CoroutineJump(dir));
        }
    }

    /// <summary>
    /// Preparing nodes
    /// </summary>
    private void BuildNode()
    {
        // Builds one node keyed by the body holding every CharacterPart found under the body's
        // hierarchy, the body included; an existing body entry is not replaced.
        var bodyPart = Body;
        List<CharacterPart> nodesList = new List<CharacterPart>();
        List<CharacterPart> components = new List<CharacterPart>();
        bodyPart.GetComponentsInChildren(components);
        for (int i = 0; i < components.Count; i++)
        {
            nodesList.Add(components[i]);
        }

        if (partsNodes.ContainsKey(bodyPart) == false)
        {
            partsNodes.Add(bodyPart, nodesList);
        }
    }
    /// <summary>
    /// Destroing node's
    /// </summary>
    /// <param name="part"></param>
    private void DestroyNode(CharacterPart part)
    {
        // Splits the node holding the part: parts under the cut part form a new node keyed by it,
        // and the rest stay under the old root. For example Body {Body, UpperArm, Hand, Head} with
        // UpperArm cut gives Body {Body, Head} and UpperArm {Hand}.
        CharacterPart mainPartNodeKey = GetNodeKey(part);
        if (mainPartNodeKey != null)
        {
            List<CharacterPart> partsList = null;
            if (partsNodes.TryGetValue(mainPartNodeKey, out partsList))
            {
                partsNodes.Remove(mainPartNodeKey);

                List<CharacterPart> newPartsList1 = new List<CharacterPart>();
                List<CharacterPart> newPartsList2 = new List<CharacterPart>();
                List<CharacterPart> cutedComponents = new List<CharacterPart>();
                part.GetComponentsInChildren(cutedComponents);

                for (int i = 0; i < partsList.Count; i++)
                {
                    CharacterPart c = partsList[i];
                    // The cut part leaves every list, so GetNodeKey afterwards returns the part
                    // itself.
                    if (c != part)
                    {
                        if (cutedComponents.Contains(c))
                        {
                            newPartsList1.Add(c);
                        }
                        else
                        {
                            newPartsList2.Add(c);
                        }
                    }
                }

                if (partsNodes.ContainsKey(part) == false)
                {
                    partsNodes.Add(part, newPartsList1);
                }

                if (partsNodes.ContainsKey(mainPartNodeKey) == false)
                {
                    partsNodes.Add(mainPartNodeKey, newPartsList2);
                }
            }
        }
    }

    /// <summary>
    /// Wait for a delay and call onFinished().
    /// </summary>
    /// <param name="delay">Delay to wait.</param>
    /// <param name="onFinished">OnFinished callback.</param>
    protected virtual IEnumerator CuroutineDelayExplodeFinish(float delay, Action onFinished)
    {
        // Real time is used, so the wait is not affected by Time.timeScale.
        yield return new WaitForSecondsRealtime(delay);

        if (onFinished != null)
        {
            onFinished();
        }
    }

    /// <summary>
    /// Only Homeless and LawnMower ragdolls have personal sounds; other types leave the key empty,
    /// play nothing, and still get a new cooldown.
    /// </summary>
    private void UpdatePersonalSounds(float deltaTime)
    {
        personalSoundsTimer -= deltaTime;
        if (personalSoundsTimer < 0f)
        {
            personalSoundsTimer = Random.Range(PERSONAL_SOUND_COOLDOWN_TIME_MIN,
                PERSONAL_SOUND_COOLDOWN_TIME_MAX);

            string soundKey = string.Empty;
            switch (CharacterRagdollType)
            {
                case CharacterRagdollType.Homeless:
                    // The integer Random.Range excludes its maximum, so this picks 0 or 1 with
                    // equal chance.
                    switch (Random.Range(0, 2))
                    {
                        case 0:
                            soundKey = "HomelessFart2";
                            break;
                        case 1:
                            soundKey = "HomelessFart4";
                            break;
                    }
                    break;
                case CharacterRagdollType.LawnMower:
                    switch (Random.Range(0, 2))
                    {
                        case 0:
                            soundKey = "LawnmowerFart1";
                            break;
                        case 1:
                            soundKey = "LawnmowerFart2";
                            break;
                    }
                    break;
            }
            if (string.IsNullOrEmpty(soundKey) == false)
            {
                PlaySingleAudioWithKey(soundKey);
            }
        }
    }

    /// <summary>
    /// Rotates a vector counterclockwise by degrees, for example (0, 1) by 30 gives (-0.5, 0.87).
    /// </summary>
    private Vector2 Rotate(Vector2 point, float angleDeg)
    {
        angleDeg *= Mathf.Deg2Rad;
        return new Vector2(point.x * Mathf.Cos(angleDeg) - point.y * Mathf.Sin(angleDeg),
            point.x * Mathf.Sin(angleDeg) + point.y * Mathf.Cos(angleDeg));
    }

    /// <summary>
    /// Waits for the next physics step before applying force; calls made before the delay has
    /// elapsed do nothing.
    /// </summary>
    private IEnumerator CoroutineJump(RotateDirection dir)
    {
        yield return new WaitForFixedUpdate();

        if (jumpDelayTimer >= jumpDelay)
        {
            jumpDelayTimer = 0;
            Vector2 direction = Vector2.up;
            float maxAngle = PERSONAL_SOUND_COOLDOWN_TIME_MAX;
            switch (dir)
            {
                // A negative angle tilts the up vector toward +x and a positive angle toward -x,
                // by up to 30 degrees at random.
                case RotateDirection.Forward:
                    direction = Rotate(Vector2.up, Random.Range(-maxAngle, 0f));
                    break;
                case RotateDirection.Back:
                    direction = Rotate(Vector2.up, Random.Range(0f, maxAngle));
                    break;
            }

            // Force is scaled by each part's mass, so every part gets the same acceleration; with
            // 10 parts, jumpForce 5 and mass 2 the force is 5 * 2 * 9 = 90.
            float impulse = 0.9f * CachedPartsList.Count;
            for (int i = 0; i < CachedPartsList.Count; i++)
            {
                CharacterPart part = CachedPartsList[i];
                part.Body.AddForce(direction * jumpForce * part.Body.mass * impulse,
                    ForceMode2D.Force
                );
            }
        }
    }

    /// <summary>
    /// Waits for the end of the frame and then a physics step before reading positions, then pushes
    /// every rigidbody that has a collider under the Character away from the body.
    /// </summary>
    private IEnumerator Explode()
    {
        yield return new WaitForEndOfFrame();
        yield return new WaitForFixedUpdate();

        Vector2 explosionPos = Body.CachedTransform.position.ToVector2();
        Character character = GetComponentInParent<Character>();
        var colliders = character.GetComponentsInChildren<Collider2D>();
        for (int i = 0; i < colliders.Length; i++)
        {
            Rigidbody2D rigidBody = colliders[i].GetComponent<Rigidbody2D>();
            if (rigidBody != null)
            {
                Vector2 objectPos = rigidBody.transform.position.ToVector2();
                float currentDist = Mathf.Abs(Vector2.Distance(objectPos, explosionPos));

                float power = 1f - (currentDist / 3f);
                Vector2 force = ((objectPos - explosionPos).normalized) * power * EXPLOSION_FORCE;

                rigidBody.AddForceAtPosition(force, explosionPos, ForceMode2D.Impulse);
                var part = rigidBody.gameObject.GetComponent<CharacterPart>();

                // Only rigidbodies that are CharacterParts take the explosion damage.
                if (part != null)
                {
                    part.ApplyDamage(
                        Damage.Create(EXPLOSION_DAMAGE, Damage.DamageType.Beat,
                            objectPos,
                            force));
                }
            }
        }
    }

	/// <summary>
	/// Returns true only when this removal empties the list, after invoking the callback; a joint
	/// not in the list or an already empty list gives false.
	/// </summary>
	private bool TryRemoveJointFromList(List<Joint2D> jointList, Joint2D destroyedJoint, Action<Ragdoll> callback)
    {
        if (jointList != null && destroyedJoint != null)
        {
            if (jointList.Contains(destroyedJoint))
            {
                jointList.Remove(destroyedJoint);
                if (jointList.Count == 0)
                {
                    if (callback != null)
                        callback(this);

                    return true;
                }
            }
        }

        return false;
    }

    private void CharacterPart_OnStartFire(CharacterPart part)
    {
        // True when the part's node root is the body, meaning the part is still attached to it.
        bool fireMainPart = this.GetNodeKey(part) == Body;

        if (IsDead == false && OnRagdollStartFire != null && fireMainPart)
        {
            OnRagdollStartFire(this);
        }
        // Only the main character enters hothead mode, and only once per burn.
        if (Type == RagdollType.MainCharacter && fireMainPart)
        {
            if (isHothead == false)
            {
                this.isHothead = true;
                Trick trick = SingletonMonoBehaviour<TrickManager>.Instance.RegisterTrick(TrickIdentifier.Hothead, CachedCharacter);

                if (trick != null)
                {
                    TrickInterval burnTrick = trick as TrickInterval;
                    if (burnTrick != null)
                    {
                        fireDuration = burnTrick.Duration;
                    }
                }
            }
        }
    }

    private void CharacterPart_OnEndFire(CharacterPart part)
    {
        // Dead ragdolls are skipped, so isHothead stays set after death.
        if (IsDead == false)
        {
            // Burning ends only when no part still attached to the body is in fire.
            bool stillBurning = false;
            for (int i = 0; i < CachedPartsList.Count; i++)
            {
                CharacterPart otherpart = CachedPartsList[i];
                if (otherpart.IsInFire && GetNodeKey(otherpart) == Body)
                {
                    stillBurning = true;
                    break;
                }
            }
            if (stillBurning == false)
            {
                if (OnRagdollEndFire != null)
                {
                    OnRagdollEndFire(this);
                }
                isHothead = false;
                SingletonMonoBehaviour<TrickManager>.Instance.StopTrick(TrickIdentifier.Hothead, CachedCharacter);
            }
        }
    }

    /// <summary>
    /// Base handling runs before listeners hear of the damage.
    /// </summary>
    protected override void CharacterPart_OnApplyDamage(Damage damage, CharacterPart part)
    {
        base.CharacterPart_OnApplyDamage(damage, part);

        if (OnDamage != null)
        {
            OnDamage(damage, part);
        }

        if (Type == RagdollType.MainCharacter)
        {
            // BombJumper is registered for explosion damage to an intact part while the main
            // character lives.
            if (damage.Type == Damage.DamageType.Explode && IsDead == false && part.IsDestroyed == false)
            {
                SingletonMonoBehaviour<TrickManager>.Instance.RegisterTrick(TrickIdentifier.BombJumper, CachedCharacter);
            }

            if (IsDead == false && part.PartType == CharacterPartType.Body)
            {
                if (damage.Type == Damage.DamageType.Cut ||
                    damage.Type == Damage.DamageType.Cut ||
                    damage.Type == Damage.DamageType.Fire ||
                    damage.Type == Damage.DamageType.Explode)
                {
                    PlayAudioWithKey("BodyBrake");
                }
            }
        }
    }

    protected override void CharacterPart_OnJointDestroyed(CharacterPart part, Joint2D destroyedJoint)
    {
        // Secondary pets make a cry when one of their necessary joints breaks while alive.
        if (Type == RagdollType.Secondary)
        {
            if (IsDead == false && part.CachedNecessaryJoints.Contains(destroyedJoint))
            {
                switch (CharacterRagdollType)
                {
                    case CharacterRagdollType.BlackSmallCat:
                        PlaySingleAudioWithKey("CatLadyCat2");
                        break;
                    case CharacterRagdollType.RedCat:
                        PlaySingleAudioWithKey("CatLadyCat1");
                        break;
                    case CharacterRagdollType.GrayCat:
                        PlaySingleAudioWithKey("CatLadyCat1");
                        break;
                    case CharacterRagdollType.BlackCat:
                        PlaySingleAudioWithKey("CatLadyCat1");
                        break;
                    case CharacterRagdollType.Dog:
                        PlaySingleAudioWithKey("PinkyDog2");
                        break;
                }
            }
        }

        switch (part.PartType)
        {
            case CharacterPartType.Arm:
                // Arm and leg losses register Wasted for a living main character and play a
                // tearing sound.
                destroyedArmsCount++;

                if (Type == RagdollType.MainCharacter && IsDead == false)
                {
                    GUIManager.GUIComboCounter.SetTrickReward(DestroyPartType.hand);
                    SingletonMonoBehaviour<TrickManager>.Instance.RegisterTrick(TrickIdentifier.Wasted, CachedCharacter);
                }

                destroyedPartsCount++;
                PlaySingleAudioWithKey("TearLimb", part.CachedTransform);
                break;
            case CharacterPartType.Head:
                if (Type == RagdollType.MainCharacter)
                {
                    TrickInterval trickInterval = SingletonMonoBehaviour<TrickManager>.Instance.RegisterTrick(TrickIdentifier.HeadOff, CachedCharacter) as TrickInterval;
                    if (trickInterval != null)
                    {
                        // Emptying every necessary binding group means later joint breaks can no
                        // longer empty one, so they never trigger BreakBindJoints.
                        for (int i = 0; i < CachedNecessaryBindingJoints.Count; i++)
                        {
                            var necessaryBindingJoints = CachedNecessaryBindingJoints[i].BindingJoints;
                            necessaryBindingJoints.Clear();
                        }
                        // Starts the delayed death counted by headOffTimer in UpdateObject.
                        headOffDuration = trickInterval.Duration;
                    }
                }
                else
                {
                    // Any other ragdoll dies at once when its head comes off.
                    Kill();
                }
                isHeadOff = true;
                SingletonMonoBehaviour<AchievmentsManager>.Instance.ReportProgressOnChainedAchievment(ChainedAchievmentType.Headless);
                PlaySingleAudioWithKey("CuttingHead", part.CachedTransform);
                break;
            case CharacterPartType.Leg:
                destroyedLegsCount++;
                if (IsDead == false && Type == RagdollType.MainCharacter)
                {
                    SingletonMonoBehaviour<TrickManager>.Instance.RegisterTrick(TrickIdentifier.Wasted, CachedCharacter);
                }
                destroyedPartsCount++;
                if (Type == RagdollType.MainCharacter)
                {
                    GUIManager.GUIComboCounter.SetTrickReward(DestroyPartType.leg);
                }
                PlaySingleAudioWithKey("TearLimb", part.CachedTransform);
                break;
        }

        // A random bone or body sound plays for every destroyed joint.
        PlaySingleAudioWithKey(GetRandomDamageSoundKey(), part.CachedTransform);

        //We need a check, because BreakBindJoints in Jump call this method with parts, that isn't relevant
        //I mean CachedChilds CachedNecessaryJoints and ect, that is already destroyed parts in this callection
        //it can triggering some events, and activasion unnessasery logic
        if (CachedPartsList.Contains(part))
        {
            // Health drops by the part's health; a lethal part other than the head sets health to
            // -1, so the head's death goes through the head-off timer instead.
            CharacterHealth -= part.PartHealth;
            part.BreakUnnecessaryJoints();

            if (part.IsLethal && part.PartType != CharacterPartType.Head)
            {
                CharacterHealth = -1f;
            }

            if (part.CachedNecessaryJoints.Contains(destroyedJoint))
			{
                if (OnNecessaryJointDestroyed != null)
                    OnNecessaryJointDestroyed(part, destroyedJoint);
            }
        }

        // Node splitting happens for any broken necessary joint, even on parts no longer in
        // CachedPartsList.
        if (part.CachedNecessaryJoints.Contains(destroyedJoint))
        {
            DestroyNode(part);
        }


        // Emptying the vehicle binding list dismounts the ragdoll and reports Birdman progress.
        if (this.TryRemoveJointFromList(CachedVehicleBindingJoints, destroyedJoint, OnRagdollBreakAllBindingJoints))
        {
            isRiding = false;
            SingletonMonoBehaviour<AchievmentsManager>.Instance.ReportProgressOnAchievment(AchievmentType.Birdman);
        }

        // Once one group has emptied, the other groups are no longer checked.
        for (int i = 0; i < CachedNecessaryBindingJoints.Count; i++)
        {
            if (isBreakNecessaryBindingJoints == false)
            {
                if (this.TryRemoveJointFromList(CachedNecessaryBindingJoints[i].BindingJoints, destroyedJoint, OnRagdollBreakAllNecessaryBindingJoints))
                {
                    this.BreakBindJoints();

                    isBreakNecessaryBindingJoints = true;
                }
            }
        }

        // Intact children still in the part list also subtract their health, for example a part
        // worth 10 with two intact children worth 5 each takes 20 in total.
        for (int i = 0; i < part.CachedChilds.Count; i++)
        {
            CharacterPart child = part.CachedChilds[i];
            if (child.IsDestroyed == false && CachedPartsList.Contains(child))
            {
                CharacterHealth -= child.PartHealth;
            }
        }

        // Base handling runs last, after this ragdoll's bookkeeping.
        base.CharacterPart_OnJointDestroyed(part, destroyedJoint);
    }

    /// <summary>
    /// Base handling and the collision event run first.
    /// </summary>
    protected override void CharacterPart_OnPartCollisionEnter(CharacterPart part, Collision2D coll)
    {
        base.CharacterPart_OnPartCollisionEnter(part, coll);

        if (OnPartCollision2DEnter != null)
        {
            OnPartCollision2DEnter(part, coll);
        }

        if (coll.rigidbody != null)
        {
            // A collision where the reported rigidbody moves faster than 20 registers Loooool,
            // then blocks it until looolDuration passes.
            if (coll.rigidbody.velocity.magnitude > 20f && isLoool == false)
            {
                isLoool = true;
                SingletonMonoBehaviour<TrickManager>.Instance.RegisterTrick(TrickIdentifier.Loooool, CachedCharacter);
            }
        }

        if (ragdollType == RagdollType.MainCharacter)
        {
            if (part.PartType == CharacterPartType.Head)
            {
                // Dumbhead needs the head itself moving faster than 20 while touching the ground
                // layers; blood plays at the first contact point.
                if ((part.Body.velocity.magnitude > 20f) && part.Body.IsTouchingLayers(ground))
                {
                    SingletonMonoBehaviour<TrickManager>.Instance.RegisterTrick(TrickIdentifier.Dumbhead, CachedCharacter);
                    SingletonMonoBehaviour<ParticleSystemManager>.Instance.PlaySystemOnce("FX_Blood_shot_2", coll.contacts[0].point.ToVector3(), Quaternion.identity, part.CachedTransform);
                }
            }
        }

        // A hit with relative speed above 5 wakes a static ragdoll by making all parts dynamic
        // again.
        if (coll.relativeVelocity.magnitude > 5f && IsStatic)
        {
            IsStatic = false;
        }
    }

    /// <summary>
    /// Overridden with an empty body, so the base class handling of destroyed parts does not run
    /// for ragdolls.
    /// </summary>
    protected override void CharacterPart_OnPartDestroyed(CharacterPart destroyedPart)
    {
    }

    /// <summary>
    /// Picks one of 11 keys with equal chance, eight bone sounds and three body sounds, so a bone
    /// sound is chosen 8 times in 11; every value 0 to 10 has a case, so the key is never null.
    /// </summary>
    private string GetRandomDamageSoundKey()
    {
        string damageSoundKey = null;
        int keyVal = Random.Range(0, 11);
        switch (keyVal)
        {
            case 0:
                damageSoundKey = "Bones1";
                break;
            case 1:
                damageSoundKey = "Bones2";
                break;
            case 2:
                damageSoundKey = "Bones3";
                break;
            case 3:
                damageSoundKey = "Bones4";
                break;
            case 4:
                damageSoundKey = "Bones5";
                break;
            case 5:
                damageSoundKey = "Bones6";
                break;
            case 6:
                damageSoundKey = "Bones7";
                break;
            case 7:
                damageSoundKey = "Bones8";
                break;
            case 8:
                damageSoundKey = "DamageBody1";
                break;
            case 9:
                damageSoundKey = "DamageBody2";
                break;
            case 10:
                damageSoundKey = "DamageBody3";
                break;
        }
        return damageSoundKey;
    }

}
