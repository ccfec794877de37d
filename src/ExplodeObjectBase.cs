/*
 * Arms a timed explosion and fires it after a delay. OnTriggerEnter2D arms it when the entering
 * collider's object has a CharacterPart, and TriggerEnter arms it with no check; both only set
 * isActive while neither isActive nor isExploded is set. UpdateObject then adds frame time to
 * timer and, once it passes ExplodeDelay, sets isExploded and calls Explode. StartObject copies
 * TriggerRadius onto the circle collider. The nested ExplodeObject's own settings travel inside
 * the JSON as the explodeInfo string.
 */
using UnityEngine;
using System;

public class ExplodeObjectBase : ObstacleBase, ITriggerable
{
    /// <summary>
    /// JSON shape of the level data; explodeInfo holds the nested ExplodeObject's own serialized
    /// string.
    /// </summary>
    [Serializable]
    public class ExplodeObjectDesc
    {
        public string explodeInfo;
        public string shakeInfo;

        public float triggerRadius;
        public float explodeDelay;
    }

    private const string PREFAB_NAME = "ExplodeObject";

    [SerializeField]
    private ExplodeObjectDesc explodeObjecDescription;

    [SerializeField]
    private ExplodeObject expodeObject;

    [SerializeField]
    private CircleCollider2D trigger;

    /// <summary>
    /// Seconds counted since arming; it is never reset here, so the countdown runs only once.
    /// </summary>
    private float timer;
    private bool isActive;
    private bool isExploded;   

    public ExplodeObject Expode
    {
        get
        {
            return expodeObject;
        }
    }

    /// <summary>
    /// Prefab name for this class
    /// </summary>
    public override string PrefabName
    {
        get
        {
            return PREFAB_NAME;
        }
    }

    /// <summary>
    /// Delay from trigger until expode in seconds
    /// </summary>
    public float ExplodeDelay
    {
        get
        {
            return explodeObjecDescription.explodeDelay;
        }
        set
        {
            if (explodeObjecDescription.explodeDelay != value)
            {
                explodeObjecDescription.explodeDelay = value;
            }
        }
    }

    public float TriggerRadius
    {
        get
        {
            return explodeObjecDescription.triggerRadius;
        }

        set
        {
            if (explodeObjecDescription.triggerRadius != value)
            {
                explodeObjecDescription.triggerRadius = value;
            }
        }
    }

    /// <summary>
    /// Draws gizmos
    /// </summary>
    protected virtual void OnDrawGizmos()
    {
        Gizmos.color = Color.yellow;
        Gizmos.DrawWireSphere(expodeObject.transform.position, TriggerRadius);
    }
    
    /// <summary>
    /// Trigger entered
    /// </summary>
    /// <param name="collider">collider thrown</param>
    public override void OnTriggerEnter2D(Collider2D collider)
    {
        if (!isActive && !isExploded)
        {
            CharacterPart characterParthat = collider.gameObject.GetComponent<CharacterPart>();

            // Only a collider whose object carries a CharacterPart arms the object; other
            // colliders are ignored.
            if (characterParthat != null)
            {
                isActive = true;
            }
        }
    }

	/// <summary>
	/// Special method for the prev colider to work
	/// </summary>
    public virtual void TriggerEnter()
    {
        if (!isActive && !isExploded)
        {
            isActive = true;
        }
    }

    /// <summary>
    /// Trigger exit
    /// </summary>
    public virtual void TriggerExit()
    {

    }

    /// <summary>
    /// Updates logic
    /// </summary>
    /// <param name="deltaTime">time from prev frame</param>
    public override void UpdateObject(float deltaTime)
    {
        base.UpdateObject(deltaTime);

        if (!isExploded && isActive)
        {
            timer += deltaTime;

            // The comparison is strict. With ExplodeDelay 2 and frames of 0.5 s, timer reaches 2.0
            // on the fourth frame, and the explosion fires on the fifth frame at 2.5.
            if (timer > ExplodeDelay)
            {
                // The flag is set first, so later frames skip this branch.
                isExploded = true;
                Explode();
            }
        }
    }

    public override void StartObject()
    {
        base.StartObject();

        if (trigger != null)
        {
            // Keeps the physical trigger the same size as the serialized radius drawn by the
            // gizmo.
            trigger.radius = TriggerRadius;
        }
    }

    /// <summary>
    /// Demonstrates explode action
    /// </summary>
    public virtual void Explode()
    {
        if (expodeObject != null)
        {
            expodeObject.Explode(null);

            // The effect is parented to this object in local mode at Vector3.zero, so it appears
            // at this object's origin. It plays only when an ExplodeObject is assigned.
            SingletonMonoBehaviour<ParticleSystemManager>.Instance.PlaySystemOnce("FX_Explosion_car", Vector3.zero, Quaternion.identity, 1, 1, transform, TransformMode.Local);
        }
    }

    /// <summary>
    /// Deserializes level object from json string.
    /// </summary>
    /// <param name="jsonString">Json string</param>
    protected override void Deserialize(string jsonString)
    {
        explodeObjecDescription = JsonUtility.FromJson<ExplodeObjectDesc>(jsonString);

        if (expodeObject != null)
        {
            // The nested settings are applied only when an ExplodeObject is assigned.
            expodeObject.DeserializeExplode(explodeObjecDescription.explodeInfo);
        }
    }

    /// <summary>
    /// Serializes level object to json string.
    /// </summary>
    /// <returns>Json string.</returns>
    protected override string Serialize()
    {
        if (expodeObject != null)
        {
            // Refreshes explodeInfo from the live ExplodeObject before writing. Without one, the
            // string from the last load is written unchanged.
            explodeObjecDescription.explodeInfo = expodeObject.GetSerializeExplode();
        }

        return JsonUtility.ToJson(explodeObjecDescription);
    }
}
