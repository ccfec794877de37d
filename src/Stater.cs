using UnityEngine;
using System.Collections.Generic;
using System;

/// <summary>
/// Represents a stater. It is similar with a switch. Changes the state of objects
/// </summary>
public class Stater : TriggerZone
{
    /// <summary>
    /// Serialized Stater description
    /// </summary>
    [Serializable]
    public class StaterDesc
    {
        /// <summary>
        /// JSON of the base TriggerZone state, nested as a string.
        /// </summary>
        public string triggerZoneDescription;

        /// <summary>
        /// Bit set of StaterType values.
        /// </summary>
        public int staterFlag;
    }

    /// <summary>
    /// Types of things that could happen after a trigger
    /// </summary>
    public enum StaterType : int
    {
        /// <summary>
        /// Values are bit flags and combine with OR. For example, Show | Hide is 5.
        /// </summary>
        None = 0,

        Show = 1,

        SaticDynamic = 2,

        Hide = 4
    }

    private const string PREFAB_NAME = "Stater";

    /// <summary>
    /// Serialized UID of the parent object
    /// </summary>
    protected Guid serializedParentUID;

    /// <summary>
    /// Contain the serialized properties
    /// </summary>
    [SerializeField]
    private StaterDesc staterDesc;

    /// <summary>
    /// Get the prefab name of the Stater
    /// </summary>
    public override string PrefabName
    {
        get
        {
            return PREFAB_NAME;
        }
    }
       
    public int StaterFlag
    {
        get
        {
            return staterDesc.staterFlag;
        }

        set
        {
            if (staterDesc.staterFlag != value)
            {
                staterDesc.staterFlag = value;
            }
        }
    }

    /// <summary>
    /// Add new object to the linkedObjects list
    /// </summary>
    /// <param name="obj">World object that you wan to link to the level</param>
    public override void AddLinkedObject(ObstacleBase obj)
    {
        if (linkedObjects == null)
        {
            linkedObjects = new List<ObstacleBase>();
        }

        if (obj != null && !linkedObjects.Contains(obj))
        {
            // At play time, objects linked with Show start hidden and those with Hide start
            // visible, so the trigger flips them. With both flags set, Hide runs last and the
            // object starts visible. In edit mode objects are left as they are.
            if (Application.isPlaying)
            {
                if (IsFlag((int)StaterType.Show))
                {
                    obj.gameObject.SetActive(false);
                }

                if (IsFlag((int)StaterType.Hide))
                {
                    obj.gameObject.SetActive(true);
                }
            }

            linkedObjects.Add(obj);
        }
        else
        {
            // Also logged when obj is null.
            CustomDebug.Log("You have already added this object");
        }
    }


    /// <summary>
    /// Event method called whe an object enter the triggered zone
    /// </summary>
    /// <param name="collider">Colider of the object that trigger the event</param>
    public override void OnTriggerEnter2D(Collider2D collider)
    {
        // Only the character's FollowRigid counts, so its other bodies entering the zone do
        // nothing.
        if (collider.attachedRigidbody)
        {
            Character bodyController = collider.gameObject.GetComponentInParent<Character>();

            if (bodyController != null && bodyController.FollowRigid == collider.attachedRigidbody)
            {
                ChangeStates();
            }
        }
    }

    /// <summary>
    /// Event method called whe an object exit the triggered zone
    /// </summary>
    /// <param name="collider">Colider of the object that exit the triggered zone</param>
    public override void OnTriggerExit2D(Collider2D collider)
    {

    }

    /// <summary>
    /// Change the states of the World objects that is related to the Strater
    /// </summary>
    private void ChangeStates()
    {
        // Runs once. isTriggered is set only after every linked object has been handled.
        if (!isTriggered)
        {
            for (int i = 0; i < linkedObjects.Count; i++)
            {
                ObstacleBase obj = linkedObjects[i];

                // Show runs before Hide, so with both flags set the object ends hidden.
                if (IsFlag((int)StaterType.Show))
                {
                    obj.gameObject.SetActive(true);
                }
                if (IsFlag((int)StaterType.Hide))
                {
                    obj.gameObject.SetActive(false);
                }
                if (IsFlag((int)StaterType.SaticDynamic))
                {
                    Rigidbody2D obstacleRigid = null;

                    if (obj.TryGetBaseRigidBody(out obstacleRigid))
                    {                       
                        // Toggles rather than sets: dynamic bodies become kinematic and kinematic
                        // bodies become dynamic.
                        obstacleRigid.isKinematic = !obstacleRigid.isKinematic;
                    }
                }
            }

            isTriggered = true;
        }
    }

    /// <summary>
    /// Deserializes the specified jsonString.
    /// </summary>
    /// <param name="jsonString">JSON string.</param>
    protected override void Deserialize(string jsonString)
    {
        staterDesc = JsonUtility.FromJson<StaterDesc>(jsonString);

        base.Deserialize(staterDesc.triggerZoneDescription);
    }


    /// <summary>
    /// Serializes the object to json format.
    /// </summary>
    /// <returns>Json string.</returns>
    protected override string Serialize()
    {
        staterDesc.triggerZoneDescription = base.Serialize();

        return JsonUtility.ToJson(staterDesc);
    }

    /// <summary>
    /// Function used to set the item flag while editing this obstacle
    /// </summary>
    public void SetItemFlag(int flag)
    {
        // Example: flag 4 set on 1 gives 5.
        StaterFlag |= flag;
    }

    /// <summary>
    /// Function used to unset the item flag while editing this obstacle
    /// </summary>
    public void UnsetItemFlag(int flag)
    {
        // Example: unsetting 1 on 5 gives 4.
        StaterFlag &= ~flag;
    }

    /// <summary>
    /// Used to reset all the flags while editing this obstacle
    /// </summary>
    public void ResetItemFlag()
    {
        StaterFlag = 0;
    }

    /// <summary>
    /// Function to test if an flag is on or off
    /// </summary>
    public bool IsFlag(int flag)
    {
        // True if any bit of flag is set, so a combined value checks for any of its flags.
        return ((StaterFlag & flag) != 0);
    }
}
