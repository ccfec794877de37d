using UnityEngine;
using System.Collections.Generic;
using System;

/// <summary>
/// Represent a tranfromer. Transformer takes the objects that is linked to him
/// and modified his posiotion in the world.
/// </summary>
public class Transformer : Link
{
    /// <summary>
    /// Represent the possibled transformation for the specific object
    /// </summary>
    public enum MovementType
    {
        /// <summary>
        /// Bit flags. Linear and Circle offsets add together when both are set.
        /// </summary>
        None = 0,

        Linear = 1 << 0,

        Circle = 1 << 1,

        Rotate = 1 << 2
    }

    /// <summary>
    /// Used for serialisation of the start transformation
    /// </summary>
    [Serializable]
    public class StartTransform
    {
        /// <summary>
        /// World pose captured by Serialize from LinkedObject. Only z rotation is kept.
        /// </summary>
        public Vector3 startPos;

        public float startRot;
    }

    /// <summary>
    /// Used for serialisation of the Linear Transformation
    /// </summary>
    [Serializable]
    public class LinearTransform
    {
        public Vector2 startPos;

        public Vector2 finishPos;

        public float startDelay;

        public float finishDelay;

        public float speed;
    }

    /// <summary>
    /// Used for serialisation of the Cicrclular Transformation
    /// </summary>
    [Serializable]
    public class CircleTransform
    {
        public Vector2 center;

        public float radius;

        public float speed;
    }

    /// <summary>
    /// Used for serialisation of the Rotational Transformation
    /// </summary>
    [Serializable]
    public class RotateTransform
    {
        public float speed;
    }

    /// <summary>
    /// A struct, but its fields are class references, so changes made through the properties are
    /// written into transformerDesc.
    /// </summary>
    [Serializable]
    public struct TransformerDesc
    {
        public string linkDescription;

        public LinearTransform linearTransform;

        public CircleTransform circleTransform;

        public RotateTransform rotateTransform;

        public StartTransform startTransform;

        public int transformFlag;
    }

    private const string PREFAB_NAME = "Transformer";

    [SerializeField]
    private TransformerDesc transformerDesc;
        
    private Transform objectTransform;

    private Rigidbody2D rigidTransform;

    //Overall timer for the transform object. Used to calculate the position on each update iteration.
    private float timer;

    public int TransformFlag
    {
        get
        {
            return transformerDesc.transformFlag;
        }

        set
        {
            if (transformerDesc.transformFlag != value)
            {
                transformerDesc.transformFlag = value;
            }
        }
    }

    public StartTransform StartTransformDesc
    {
        get
        {
            return transformerDesc.startTransform;
        }

        set
        {
            if (transformerDesc.startTransform != value)
            {
                transformerDesc.startTransform = value;
            }
        }
    }

    public LinearTransform LinearTransformDesc
    {
        get
        {
            return transformerDesc.linearTransform;
        }

        set
        {
            if (transformerDesc.linearTransform != value)
            {
                transformerDesc.linearTransform = value;
            }
        }
    }

    public RotateTransform RotateTransformDesc
    {
        get
        {
            return transformerDesc.rotateTransform;
        }
    }

    public CircleTransform CircleTransformDesc
    {
        get
        {
            return transformerDesc.circleTransform;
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

    protected override void OnDrawGizmos()
    {
        return;
    }

    public override void UpdateObject(float deltaTime)
    {
        base.UpdateObject(deltaTime);

        // The timer advances only here. FixedUpdateObject reads the last value set.
        timer += deltaTime;

        // Set only when the linked object has no rigidbody. Rigidbodies are moved in
        // FixedUpdateObject instead.
        if (objectTransform != null)
        {
            Transform objTransform = objectTransform;

            // The LinearPos result, which includes its own startPos, is added on top of startPos.
            // Linear and circle points therefore act as offsets from the start pose.
            Vector3 newPos = transformerDesc.startTransform.startPos;
            float newRot = transformerDesc.startTransform.startRot;

            if (IsFlag((int)MovementType.Linear))
            {
                newPos += LinearPos(timer);
            }
            if (IsFlag((int)MovementType.Circle))
            {
                newPos += CirclePos(timer);
            }
            if (IsFlag((int)MovementType.Rotate))
            {
                // Replaces the start rotation rather than adding to it.
                newRot = RotateAngle(timer);
            }

            objTransform.position = newPos;
            objTransform.rotation = Quaternion.Euler(new Vector3(0, 0, newRot));
        }
    }

    public override bool LinkedObjects(List<ObstacleBase> levelObjects)
    {
        if (base.LinkedObjects(levelObjects))
        {
            // A rigidbody takes priority and is made kinematic so physics does not fight
            // MovePosition. The method returns before objectTransform is looked up.
            if (linkedObject.TryGetBaseRigidBody(out rigidTransform))
            {
                rigidTransform.isKinematic = true;
                rigidTransform.MovePosition(transformerDesc.startTransform.startPos);
                rigidTransform.MoveRotation(transformerDesc.startTransform.startRot);

                return true;
            }

            if (linkedObject.TryGetBaseTransform(out objectTransform))
            {
                objectTransform.position = transformerDesc.startTransform.startPos;
                objectTransform.eulerAngles = new Vector3(0, 0, transformerDesc.startTransform.startRot);

                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Used for initialization of the object
    /// </summary>
    /// <param name="initLevel">Reference to the Level</param>
    public override void Init(Level initLevel)
    {
        base.Init(initLevel);
    }

    /// <summary>
    /// Calculate the Lineat Transformation based on the time, start and finish points, delay and transition speed.
    /// </summary>
    public Vector3 LinearPos(float time)
    {
        // One-way travel time. Example: (0,0) to (4,0) at speed 2 with delays 1 and 0.5 gives
        // delta 2 and duration 5.5. The cycle is: wait 0 to 1, out 1 to 3, wait 3 to 3.5, back 3.5
        // to 5.5. A speed of 0 counts as 1 only here.
        float delta = (this.LinearTransformDesc.finishPos - this.LinearTransformDesc.startPos).magnitude / (this.LinearTransformDesc.speed == 0 ? 1 : this.LinearTransformDesc.speed);
        float duration = this.LinearTransformDesc.startDelay + this.LinearTransformDesc.finishDelay + delta * 2;
        float x = Mathf.Repeat(time, duration);

        // Return leg. In the example above, x of 4.5 gives (4,0) + (-1,0) * 1 * 2 = (2,0).
        if (x > this.LinearTransformDesc.startDelay + delta + this.LinearTransformDesc.finishDelay)
        {
            return (Vector2)this.LinearTransformDesc.finishPos + (this.LinearTransformDesc.startPos - this.LinearTransformDesc.finishPos).normalized * (x - (this.LinearTransformDesc.startDelay + delta + this.LinearTransformDesc.finishDelay)) * this.LinearTransformDesc.speed;
        }
        else if (x > this.LinearTransformDesc.startDelay + delta)
        {
            return this.LinearTransformDesc.finishPos;
        }
        else if (x > this.LinearTransformDesc.startDelay)
        {
            // Outward leg, measured from the end of the start delay.
            return (Vector2)this.LinearTransformDesc.startPos + (this.LinearTransformDesc.finishPos - this.LinearTransformDesc.startPos).normalized * (x - this.LinearTransformDesc.startDelay) * this.LinearTransformDesc.speed;
        }

        return this.LinearTransformDesc.startPos;
    }

    /// <summary>
    /// Calcuate the Roatational Transformatin based on the time and transition speed
    /// </summary>
    public float RotateAngle(float time)
    {        
        // Degrees, because both Quaternion.Euler and MoveRotation take degrees. The angle grows
        // without bound with timer.
        return time * this.RotateTransformDesc.speed;
    }

    /// <summary>
    /// Calculate the Circular Transformation based on the time, radius, speed and the center position
    /// </summary>
    public Vector3 CirclePos(float time)
    {
        // Period of one full circle. Example: radius 2 at speed pi gives circumference 4pi and a
        // 4-second period.
        float delta = 2 * Mathf.PI * this.CircleTransformDesc.radius / (this.CircleTransformDesc.speed == 0 ? 1 : this.CircleTransformDesc.speed);

        float x = Mathf.Repeat(time, delta);

        float circleLength = 2 * Mathf.PI * this.CircleTransformDesc.radius;
        // Reduces to 2pi * x / delta radians. In the example above, x of 1 gives pi/2.
        float angle = circleLength * x / delta / this.CircleTransformDesc.radius;

        // Adding Deg2Rad adds a fixed one-degree phase. The center is an offset added to startPos.
        Vector2 pos = new Vector2(this.CircleTransformDesc.radius * Mathf.Cos(angle + Mathf.Deg2Rad) + this.CircleTransformDesc.center.x, this.CircleTransformDesc.radius * Mathf.Sin(angle + Mathf.Deg2Rad) + this.CircleTransformDesc.center.y);

        return pos;
    }

    /// <summary>
    /// Set the given flag
    /// </summary>
    public void SetItemFlag(int flag)
    {
        TransformFlag |= flag;
    }

    /// <summary>
    /// Unset the given flag
    /// </summary>
    public void UnsetItemFlag(int flag)
    {
        TransformFlag &= ~flag;
    }

    /// <summary>
    /// Reset the item's flags
    /// </summary>
    public void ResetItemFlag()
    {
        TransformFlag = 0;
    }

    /// <summary>
    /// Test if flag is on or off
    /// </summary>
    public bool IsFlag(int flag)
    {
        return ((TransformFlag & flag) != 0);
    }

    /// <summary>
    /// Uses the timer advanced in UpdateObject, so a fixed step only moves the body to the latest
    /// computed pose.
    /// </summary>
    public override void FixedUpdateObject(float deltaTime)
    {
        if (rigidTransform != null)
        {
            Rigidbody2D rig = rigidTransform;

            Vector3 newPos = transformerDesc.startTransform.startPos;
            float newRot = transformerDesc.startTransform.startRot;

            if (IsFlag((int)MovementType.Linear))
            {
                newPos += LinearPos(timer);
            }
            if (IsFlag((int)MovementType.Circle))
            {
                newPos += CirclePos(timer);
            }
            if (IsFlag((int)MovementType.Rotate))
            {
                newRot = RotateAngle(timer);
            }

            rig.MovePosition(newPos);
            rig.MoveRotation(newRot);
        }
    }

    public override void AddLinkedObject(ObstacleBase obj)
    {
        base.AddLinkedObject(obj);

        // Prefers a rigidbody and looks up a plain transform only when there is none.
        if (linkedObject.TryGetBaseRigidBody(out rigidTransform))
        {
            rigidTransform.isKinematic = true;
        }
        else
        {
            linkedObject.TryGetBaseTransform(out objectTransform);
        }
    }

    /// <summary>
    /// Deserialize the linked object and prepare it for simulation
    /// </summary>
    protected override void Deserialize(string jsonString)
    {
        transformerDesc = JsonUtility.FromJson<TransformerDesc>(jsonString);

        // The base Link reads its own state from the nested string.
        base.Deserialize(transformerDesc.linkDescription);
    }

    /// <summary>
    /// Serialize this Transformer object to save it's initial state and simulation parameters.
    /// </summary>
    protected override string Serialize()
    {
        transformerDesc.linkDescription = base.Serialize();

        if (LinkedObject != null)
        {
            // Captures the linked object's current pose so a reload starts from where it was
            // placed.
            transformerDesc.startTransform.startPos = LinkedObject.transform.position;
            transformerDesc.startTransform.startRot = LinkedObject.transform.eulerAngles.z;
        }

        return JsonUtility.ToJson(transformerDesc);
    }
}
