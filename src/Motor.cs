/*
 * A breakable engine part that drives optional smoke and fire particle controllers through the
 * ILifeCycles calls and can explode once. Init prepares the controllers that UpdateObject then
 * advances each frame. RunSmoke and RunFire each start their effect only the first time, and only
 * if its controller is assigned. Explode replaces the base blast entirely, so no ExplodeDesc push
 * or damage is applied and the callback is not invoked. Instead it spawns debris copies under the
 * motor, breaks joints of the owning Character and its vehicle, and plays an explosion effect and
 * sound.
 */
using System;
using System.Collections.Generic;
using UnityEngine;


public class Motor : ExplodeObject, ILifeCycles
{
    [SerializeField, SortingLayer]
    private int sortingLayer;
    [SerializeField]
    private int order;
    [SerializeField]
    private string explosionSystemName;
    [SerializeField]
    private ParticleController smokeSystem;
    [SerializeField]
    private ParticleController fireSystem;
    private bool isSmoke;
    private bool isExploded;
    private bool isFire;
    public bool IsFire { get { return isFire; } }
    public bool IsSmoke { get { return isSmoke; } }
    public bool IsExploded { get { return isExploded; } }
    [SerializeField]
    private List<GameObject> motorParts = new List<GameObject>();

    public void Init()
    {
        if (smokeSystem != null)
        {
            smokeSystem.InitObject();
        }

        if (fireSystem != null)
        {
            fireSystem.InitObject();
        }
    }

    public void StartObject()
    {
    }

    public void UpdateObject(float deltaTime)
    {
        if (smokeSystem != null)
        {
            smokeSystem.UpdateObject(deltaTime);
        }

        if (fireSystem != null)
        {
            fireSystem.UpdateObject(deltaTime);
        }
    }

    public void Deinit()
    {
    }

    public void RunSmoke()
    {
        if (!isSmoke)
        {
            if (smokeSystem != null)
            {
                // The flag flips only when a controller exists, so a missing controller never
                // marks the smoke as running.
                isSmoke = true;
                smokeSystem.TryPlayParticle();
            }
        }
    }

    public void RunFire()
    {
        if (!isFire)
        {
            if (fireSystem != null)
            {
                isFire = true;
                fireSystem.TryPlayParticle();
            }
        }
    }

    public override void Explode(Action callback = null)
    {
        if (!isExploded)
        {
            // The flag is set first, so any later call, including one made during the work below,
            // does nothing.
            isExploded = true;
            CreateMotorEmitters();
            Character character = GetComponentInParent<Character>();
            if (character != null)
            {
                // Breaking the bind joints on every ragdoll of the owning Character, plus the
                // vehicle parts' extra joints, lets the pieces come apart after the blast.
                List<Ragdoll> ragdolls = character.Ragdolls;
                for (int i = 0; i < ragdolls.Count; i++)
                {
                    ragdolls[i].BreakBindJoints();
                }
                Vehicle vehicle = character.Vehicle;
                if (vehicle != null)
                {
                    CharacterPart[] vehicleparts = vehicle.CachedParts;
                    for (int i = 0; i < vehicleparts.Length; i++)
                    {
                        vehicleparts[i].BreakUnnecessaryJoints();
                    }
                }
            }
            // Placed at local zero under this transform, the effect appears at the motor, drawn
            // with the serialized sortingLayer and order.
            SingletonMonoBehaviour<ParticleSystemManager>.Instance.PlaySystemOnce("FX_Explosion_car", Vector3.zero, Quaternion.identity, sortingLayer, order, transform, TransformMode.Local);
            SingletonMonoBehaviour<AudioManager>.Instance.PlayAudioWithKey("LawnmowerExplosion", transform, null);
        }
    }

    private void CreateMotorEmitters()
    {
        for (int i = 0; i < motorParts.Count; i++)
        {

            // Each prefab in motorParts is copied once, at the motor's position and rotation, then
            // parented to the motor so it moves with it.
            var obj = Instantiate(motorParts[i], transform.position, transform.rotation);
            if (obj != null)
            {
                obj.transform.parent = transform;
            }
        }
    }
}
