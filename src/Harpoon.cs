/*
 * Runs a turret that spots character parts inside a circular trigger, turns toward one, and fires
 * piercing arrows at it. Entering the trigger turns on overlap polling in UpdateObject, which uses
 * the filter from Init, so Init must run first. ChooseTarget keeps the first valid body part
 * beyond MinRadius. Aiming eases toward the target inside optional angle limits. A shot needs
 * alignment, a raycast that finds a character and a finished reload. Fire creates and tracks
 * arrows, and OnPierceObject turns the first pierce of each arrow into damage, effects and the
 * OnPierceRagdoll event.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class Harpoon : ObstacleBase 
{
    /// <summary>
    /// Caps how many fired arrows are kept alive, and sizes the raycast hit buffer.
    /// </summary>
    private const int MAX_ARROW = 10;

    private const string PREFAB_NAME = "Harpoon";

    [Serializable]
    public class HarpoonDescription
    {
        public float arrowLaunchImpulse;
        public float arrowMass;
        public float arrowDamage;
        public float arrowSpeed;
        public float reloadTime;
        public float triggerRadius;
        public float minRadius;
        public float rotateSpeed;
        public bool useLimits;
        public float limitsAngle;
    }

    [SerializeField]
    private HarpoonDescription description;

    [SerializeField]
    private CircleCollider2D trigger;

    [SerializeField]
    private PierceObject arrowObject;

    [SerializeField]
    private Rigidbody2D harpoonBody;

    [SerializeField]
    private Transform harpoonTransform;

    /// <summary>
    /// isCanFire starts false, so the first shot waits until reloadTimer passes ReloadTime.
    /// </summary>
    private float reloadTimer;
    private bool isCanFire;

    private ContactFilter2D filter;

    private CharacterPart target;

    private bool isAiming;

    /// <summary>
    /// Turns overlap polling on or off. Trigger entry sets it; exit clears it, and so does a poll
    /// that finds nothing.
    /// </summary>
    private bool isInFireRadius = true;

    public event Action<PierceObject> OnPierceRagdoll;

    /// <summary>
    /// Минимальная дистанция до обнаружения героя
    /// </summary>
    /// <value>The radius value.</value>
    public float MinRadius
    {
        get
        {
            return description.minRadius;
        }
        set
        {
            if(description.minRadius != value)
            {
                description.minRadius = value;
            }
        }
    }

    /// <summary>
    /// Используем ли лимиты по углам
    /// </summary>
    /// <value><c>true</c> if use limits; otherwise, <c>false</c>.</value>
    public bool UseLimits
    {
        get
        {
            return description.useLimits;
        }
        set
        {
            if(description.useLimits != value)
            {
                description.useLimits = value;
            }
        }
    }

    /// <summary>
    /// Угол в градусах, который будет удерживать ракету от стрельбы
    /// относительно харпуна
    /// </summary>
    /// <value>The limits angle.</value>
    public float LimitsAngle
    {
        get
        {
            return description.limitsAngle;
        }
        set
        {
            if(description.limitsAngle != value)
            {
                description.limitsAngle = value;
            }
        }
    }

    public override string PrefabName
    {
        get
        {
            return PREFAB_NAME;
        }
    }

    /// <summary>
    /// Скорость разворота
    /// </summary>
    /// <value>The rotate speed.</value>
    public float RotateSpeed
    {
        get
        {
            return description.rotateSpeed;
        }
        set
        {
            if(description.rotateSpeed != value)
            {
                description.rotateSpeed = value;
            }
        }
    }

    /// <summary>
    /// Перезарядка между выстрелами
    /// </summary>
    /// <value>The reload time.</value>
    public float ReloadTime
    {
        get
        {
            return description.reloadTime;
        }
        set
        {
            if(description.reloadTime != value)
            {
                description.reloadTime = value;
            }
        }
    }

    /// <summary>
    /// Скорость запуска стрелы
    /// </summary>
    /// <value>The arrow speed.</value>
    public float ArrowSpeed
    {
        get
        {
            return description.arrowSpeed;
        }
        set
        {
            if(description.arrowSpeed != value)
            {
                description.arrowSpeed = value;
            }
        }
    }

    /// <summary>
    /// Масса стрелы
    /// </summary>
    /// <value>The arrow mass.</value>
    public float ArrowMass
    {
        get
        {
            return description.arrowMass;
        }
        set
        {
            if(description.arrowMass != value)
            {
                description.arrowMass = value;
            }
        }
    }

    /// <summary>
    /// Урон, наносимый стрелой
    /// </summary>
    /// <value>The arrow damage.</value>
    public float ArrowDamage
    {
        get
        {
            return description.arrowDamage;
        }
        set
        {
            if(description.arrowDamage != value)
            {
                description.arrowDamage = value;
            }
        }
    }

    /// <summary>
    /// Радиус обнаружения целей
    /// </summary>
    /// <value>The trigger radius.</value>
    public float TriggerRadius
    {
        get
        {
            return description.triggerRadius;
        }
        set
        {
            if(description.triggerRadius != value)
            {
                description.triggerRadius = value;

                if(trigger != null)
                {
                    trigger.radius = value;
                    // Keeps the collider in step with the stored radius and forces it to act as a
                    // trigger.
                    trigger.isTrigger = true;
                }
            }
        }
    }

    public override void Init(Level initLevel)
    {
        base.Init(initLevel);

        filter = new ContactFilter2D();
        filter.layerMask = GameLayers.CharacterLayer;

        isAiming = true;

        isInFireRadius = true;
    }

    private List<PierceObject> arrowsList = new List<PierceObject>();

    /// <summary>
    /// Overlaps beyond 15 colliders are not seen in a poll.
    /// </summary>
    private Collider2D[] colliders = new Collider2D[15];

    private RaycastHit2D[] hints = new RaycastHit2D[MAX_ARROW];

    public override void OnTriggerEnter2D(Collider2D collider)
    {
        isInFireRadius = true;
    }

    /// <summary>
    /// The flag is cleared even if other characters remain inside, so polling stops until another
    /// collider enters.
    /// </summary>
    public override void OnTriggerExit2D(Collider2D collider)
    {
        if(target != null && collider.transform == target.CachedTransform)
        {
            target = null;
        }
        isInFireRadius = false;
    }

    /// <summary>
    /// Поиск целей по очереди
    /// </summary>
    /// <param name="incomingCollider">Incoming collider.</param>
    private void ChooseTarget(Collider2D incomingCollider)
    {
        // A current target is never replaced here. Among the polled colliders, the first one that
        // passes every check wins.
        if(target == null)
        {
            CharacterPart newPart = incomingCollider.GetComponent<CharacterPart>();
            if(newPart != null && newPart.CachedRagdoll !=null && 
                !newPart.IsDestroyed && newPart.PartType == CharacterPartType.Body &&
                Vector3.Distance(newPart.CachedTransform.position, CachedTransform.position) > MinRadius)
            {
                target = newPart;
            }
        }
    }

    public override void UpdateObject(float deltaTime)
    {
        if(isInFireRadius)
        {
            // Polls the trigger for colliders passing the filter, writing them into the reusable
            // buffer.
            int collidersCount = trigger.OverlapCollider(filter,colliders);

            if (collidersCount > 0)
            {
                for(int i = 0; i < collidersCount; i ++)
                {
                    ChooseTarget(colliders[i]);
                }
            }
            else
            {
                isInFireRadius = false;
            }
        }
        if(isAiming && target !=null)
        {
            if(Vector3.Distance(target.transform.position, CachedTransform.position) > MinRadius)
            {
                // Lerp with t = deltaTime*RotateSpeed moves part of the way each frame: 0.02*5
                // covers 10% of the remaining angle. LookRotation with forward as the first
                // argument turns the up axis toward the target in 2D.
                Quaternion firePoint = Quaternion.Lerp(harpoonTransform.rotation, 
                    Quaternion.LookRotation(Vector3.forward, target.CachedTransform.position - harpoonTransform.position), deltaTime * RotateSpeed);
                // The candidate angle must lie within half of LimitsAngle of the root's z on
                // either side; 90 allows ±45. Outside that range the barrel does not turn at all
                // that frame.
                bool isRightAngle = UseLimits ? (Mathf.Abs(Mathf.DeltaAngle(CachedTransform.eulerAngles.z, firePoint.eulerAngles.z)) <
                    LimitsAngle * 0.5f) : true;
                if (isRightAngle)
                {
                    harpoonTransform.eulerAngles = new Vector3(0, 0, firePoint.eulerAngles.z);
                    // Fires only when the barrel is within 10 degrees of the target.
                    if (Vector2.Angle(harpoonTransform.up, target.CachedTransform.position - harpoonTransform.position) < 10f)
                    {
                        if (CheckTrigger() && isCanFire)
                        {
                            Fire();
                            isCanFire = false;
                            // Restarting the timer at 0 together with clearing isCanFire starts a
                            // full reload after each shot.
                            reloadTimer = 0;
                        }
                    }
                }
            }

            // Checked after aiming, so a destroyed target is dropped even when it is within
            // MinRadius.
            if(target.IsDestroyed)
            {
                target = null;
            }
        }

        Reload(deltaTime);
    }

    /// <summary>
    /// Находит ли харпун препятствия для выстрела
    /// </summary>
    /// <returns><c>true</c>, if trigger was checked, <c>false</c> otherwise.</returns>
    private bool CheckTrigger()
    {
        // The ray starts MinRadius ahead of the barrel and runs TriggerRadius along it. It returns
        // true if any non-trigger hit has a CharacterPart. Because every hit is scanned, objects
        // in front of the character do not stop the check.
        int hintsCount = Physics2D.RaycastNonAlloc(harpoonTransform.position + harpoonTransform.up * MinRadius, harpoonTransform.up, hints, TriggerRadius);
        bool result = false;
        if (hintsCount > 0)
        {
            for (int i = 0; i < hintsCount; i++)
            {
                if (!hints[i].collider.isTrigger)
                {
                    CharacterPart newPart = hints[i].collider.gameObject.GetComponent<CharacterPart>();
                    if (newPart != null)
                    {
                        result = true;
                        break;
                    }
                }
            }
        }
        return result;
    }

    /// <summary>
    /// Перезарядка
    /// </summary>
    /// <param name="deltaTime">Delta time.</param>
    private void Reload(float deltaTime)
    {
        reloadTimer += deltaTime;
        // Strictly greater: with ReloadTime 1, firing is allowed once more than a second has built
        // up. The timer keeps growing while no shot is fired.
        if(ReloadTime < reloadTimer)
        {
            isCanFire = true;
        }
    }

    protected override void Deserialize(string jsonString)
    {
        HarpoonDescription desc = JsonUtility.FromJson<HarpoonDescription>(jsonString);

        // Set through the property before the description is swapped, so the collider radius
        // updates unless it equals the old stored value.
        TriggerRadius = desc.triggerRadius;

        description = desc;
    }

    protected override string Serialize()
    {
        return JsonUtility.ToJson(description);
    }

    private void Fire()
    {
        PierceObject arrow = GameObject.Instantiate(arrowObject);
        if (arrow !=null)
        {
            // The arrow is parented to the root while keeping its world pose, placed at the root
            // and turned -90 degrees from the barrel.
            arrow.CachedTransform.SetParent(CachedTransform, true);
            arrow.CachedTransform.position = CachedTransform.position;
            arrow.CachedTransform.localRotation = Quaternion.identity;
            arrow.CachedTransform.eulerAngles = harpoonTransform.eulerAngles + new Vector3(0, 0, -90);
            // The handler removes itself after the first pierce, so each arrow reports only once.
            arrow.OnPierce += OnPierceObject;
            arrow.Initialize(ArrowMass, harpoonTransform.up, ArrowSpeed);
            arrowsList.Add(arrow);

            // Adding the eleventh arrow destroys the oldest and drops it from the list, keeping at
            // most MAX_ARROW.
            if (arrowsList.Count > MAX_ARROW)
            {
                PierceObject firstObject = arrowsList.FirstObject();
                if(firstObject!=null)
                {
                    GameObject.DestroyObject(firstObject.gameObject);
                }
                arrowsList.RemoveAt(0);
            }
            PlaySingleAudioWithKey("HarpoonHit");
        }
    }

    /// <summary>
    /// Handles the ragdoll case only when the collider has a CharacterPart and a Ragdoll above it.
    /// The main character also gets a trick, and a head hit reports an achievement. Damage uses
    /// ArrowDamage at the arrow's position. Blood is skipped for Terminator ragdolls, and listeners
    /// get the arrow afterwards.
    /// </summary>
    private void OnPierceObject(PierceObject arrow, Collider2D pierceCollider)
    {
        CharacterPart part = pierceCollider.gameObject.GetComponent<CharacterPart>();
        if (part != null)
        {
            Ragdoll ragdoll = part.gameObject.GetComponentInParent<Ragdoll>();
            if (ragdoll != null)
            {
                if(ragdoll.Type == RagdollType.MainCharacter)
                {
                    SingletonMonoBehaviour<TrickManager>.Instance.RegisterTrick(TrickIdentifier.Hedgehog, ragdoll.CachedCharacter);

                    if(part.PartType == CharacterPartType.Head)
                    {
                        SingletonMonoBehaviour<AchievmentsManager>.Instance.ReportProgressOnAchievment(AchievmentType.Headshot);
                    }
                }

                part.ApplyDamage(Damage.Create(ArrowDamage, Damage.DamageType.Beat, arrow.CachedTransform.position.ToVector2(), Vector2.zero, float.Epsilon));

                if(ragdoll.CharacterRagdollType != CharacterRagdollType.Terminator)
                {
                    SingletonMonoBehaviour<ParticleSystemManager>.Instance.
                    PlaySystemOnce("FX_Blood_shot_2", arrow.CachedTransform.position, Quaternion.identity, part.CachedTransform, TransformMode.World);
                }


                if (OnPierceRagdoll != null)
                {
                    OnPierceRagdoll(arrow);
                }
            }
        }
        // Plays the collide sound for colliders under a BezierPlatform or any ObstacleBase,
        // whether or not a character was hit.
        if (pierceCollider.gameObject.GetComponentInParent<BezierPlatform>() || pierceCollider.gameObject.GetComponentInParent<ObstacleBase>())
        {
            SingletonMonoBehaviour<AudioManager>.Instance.PlaySingleAudioWithKey("HarpoonColide", pierceCollider.transform.position);;
        }
        arrow.OnPierce -= OnPierceObject;
    }
}
