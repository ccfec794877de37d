/*
 * Runs a spring jumper whose body hangs on two distance joints set to Height. A state machine
 * drives it: in Idle and Recharging a steady force presses the body down. A character touching it
 * while it is Idle and automatic starts PrejumpDelay, and Shoot then launches it upward and starts
 * Recharging, which returns to Idle after RechargingTime. The spring sprites are resized every
 * frame to span the stand and the jumper. Shoot is public and can also be called directly.
 */
using System;
using UnityEngine;

public class Jumper : ObstacleBase 
{
    /// <summary>
    /// Multiplied by the body's mass, this gives a downward acceleration of 50 along the local up
    /// axis, whatever the mass.
    /// </summary>
    private const float IDLE_FORCE = 50;

    private const string PREFAB_NAME = "Jumper";
    public enum JumperState
    {
        Idle,
        Recharging = 3,
        PrejumpDelay = 4
    }

    [Serializable]
    public class JumperDescription
    {
        public float height;
        public float impactForce;
        public float rechargingTime;
        public float jumpDelay;
        public float platformMass;
    }

    [SerializeField]
    private JumperDescription description;

    [SerializeField]
    private tk2dSprite jumperSprite;

    [SerializeField]
    private tk2dSprite standSprite;

    [SerializeField]
    private tk2dTiledSprite leftSpringSprite;

    [SerializeField]
    private tk2dTiledSprite rightSpringSprite;

    [SerializeField]
    private Rigidbody2D jumperBody;

    [SerializeField]
    private DistanceJoint2D leftJoint;

    [SerializeField]
    private DistanceJoint2D rightJoint;

    [SerializeField]
    private Collider2D platformCollider;

    [SerializeField]
    private ParticleController arrowEffect;

    /// <summary>
    /// Reset to 0 when PrejumpDelay or Recharging begins, and counted only in those states.
    /// </summary>
    private float currentStateTime;

    private JumperState state;

    /// <summary>
    /// When false, collisions no longer start a jump, and only a direct Shoot call launches it.
    /// </summary>
    private bool isAutomatic = true;

    public event Action<Jumper> OnShoot;

    public override string PrefabName
    {
        get
        {
            return PREFAB_NAME;
        }
    }

    public bool IsAutomatic
    {
        get
        {
            return isAutomatic;
        }
        set
        {
            if(isAutomatic != value)
            {
                isAutomatic = value;
            }
        }
    }

    public float Height
    {
        get
        {
            return description.height;
        }
        set
        {
            if(description.height != value)
            {
                description.height = value;
                // Both joints take the new height, so the resting gap changes at once.
                leftJoint.distance = value;
                rightJoint.distance = value;
            }
        }
    }

    public float ImpactForce
    {
        get
        {
            return description.impactForce;
        }
        set
        {
            if(description.impactForce != value)
            {
                description.impactForce = value;
            }
        }
    }

    public float RechargingTime
    {
        get
        {
            return description.rechargingTime;
        }
        set
        {
            if(description.rechargingTime != value)
            {
                description.rechargingTime = value;
            }
        }
    }

    public float JumpDelay
    {
        get
        {
            return description.jumpDelay;
        }
        set
        {
            if (description.jumpDelay != value)
            {
                description.jumpDelay = value;
            }
        }
    }

    public float PlatformMass
    {
        get
        {
            return jumperBody.mass;
        }
        set
        {
            // The getter and the comparison read the body, so the description is written only when
            // the body's mass actually changes.
            if(jumperBody.mass != value)
            {
                description.platformMass = value;
                jumperBody.mass = value;
            }
        }
    }

    void OnDrawGizmos()
    {
        // Draws a green line across the springs at Height minus half the jumper sprite's height,
        // and a line from the root up to Height minus its full height.
        float offsetLength = Height - jumperSprite.GetUntrimmedBounds().size.y * 0.5f;

        Gizmos.color = Color.green;

        Gizmos.DrawLine(leftSpringSprite.transform.position + CachedTransform.up * offsetLength, 
            rightSpringSprite.transform.position + CachedTransform.up * offsetLength);

        Gizmos.DrawLine(CachedTransform.position, CachedTransform.position + CachedTransform.up * (Height - jumperSprite.GetUntrimmedBounds().size.y));
    }

    public override void Init(Level initLevel)
    {
        base.Init(initLevel);

        state = JumperState.Idle;

        arrowEffect.InitObject();

    }

    public override void UpdateObject(float deltaTime)
    {
        ResizeSprings();

        switch (state)
        {
            case JumperState.Recharging:
                currentStateTime += deltaTime;

                jumperBody.AddForce(-CachedTransform.up * PlatformMass * IDLE_FORCE);

                // Uses >= here but > for the jump delay; with RechargingTime 0, Recharging ends on
                // the first update.
                if (currentStateTime >= RechargingTime)
                {
                    state = JumperState.Idle;
                    arrowEffect.Stop();
                }
                break;
            case JumperState.Idle:
                jumperBody.AddForce(-CachedTransform.up * PlatformMass * IDLE_FORCE);
                break;
            // No force is applied while waiting, so the body rests on the joints until Shoot.
            case JumperState.PrejumpDelay:
                currentStateTime += deltaTime;
                if (currentStateTime > JumpDelay)
                {
                    Shoot();
                }
                break;
        }
    }

    public void Shoot()
    {
        arrowEffect.ForcePlay();

        // The impulse is not scaled by mass, so a heavier body gains less speed from the same
        // ImpactForce.
        jumperBody.AddForce(CachedTransform.up * ImpactForce, ForceMode2D.Impulse);

        // Shoot works in any state and always restarts Recharging from 0.
        state = JumperState.Recharging;
        currentStateTime = 0;

        PlayAudioWithKey("JumperSpring");

        if (OnShoot != null)
        {
            OnShoot(this);
        }
    }

    public override void OnCollisionEnter2D(Collision2D collision)
    {
        if (state == JumperState.Idle && isAutomatic)
        {
            // collision.collider is the incoming collider, so only touching character parts start
            // the delay.
            CharacterPart newPart = collision.collider.gameObject.GetComponent<CharacterPart>();

            if(newPart != null)
            {
                state = JumperState.PrejumpDelay;
                currentStateTime = 0;
            }
        }
    }

    private void ResizeSprings()
    {
        float distance = Vector3.Distance(standSprite.gameObject.transform.position, jumperSprite.gameObject.transform.position);

        // Turns world distance into tiled height: a distance of 1.0 gives 1.0/0.01*2-100 = 100. A
        // distance of 0.4 gives -20, which the clamp raises to 0.1. The spring width is kept as it
        // is.
        distance = distance / 0.01f * 2 - 100;

        distance = Mathf.Max(0.1f, distance);

        float offset = leftSpringSprite.dimensions.x;

        leftSpringSprite.dimensions = new Vector2(offset, distance);
        rightSpringSprite.dimensions = new Vector2(offset, distance);
    }

    protected override void Deserialize(string jsonString)
    {
        JumperDescription desc = JsonUtility.FromJson<JumperDescription>(jsonString);

        // Applied through the setters while the old description is present, so the joints and mass
        // update unless a value equals the old stored one.
        Height = desc.height;
        ImpactForce = desc.impactForce;
        RechargingTime = desc.rechargingTime;
        JumpDelay = desc.jumpDelay;
        PlatformMass = desc.platformMass;

        description = desc;
    }

    protected override string Serialize()
    {
        return JsonUtility.ToJson(description);
    }
}
