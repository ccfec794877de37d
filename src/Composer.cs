using UnityEngine;
using System.Collections.Generic;
using System;

/// <summary>
/// Composer object. Used for link objects as composer tree in hierarchy
/// </summary>
public class Composer : Link
{
    /// <summary>
    /// Serialized Composer description class and array of UIDs (LinkedChildObjects)
    /// </summary>
    [Serializable]
    public class ComposerDesc
    {
        /// <summary>
        /// JSON of the base Link state, nested as a string and handed back to base.Deserialize.
        /// </summary>
        public string linkDescription;

        /// <summary>
        /// Child UIDs as strings, in the same order as LinkedChildObjects.
        /// </summary>
        public string[] uids;
    }

    private const string PREFAB_NAME = "Composer";

    protected Guid serializedParentUID;

    [SerializeField]
    private ComposerDesc composerDesc;

    /// <summary>
    /// Filled by Deserialize and turned into LinkedChildObjects only when LinkedObjects runs.
    /// </summary>
    private List<Guid> serializedUids = new List<Guid>();

    [SerializeField]
    private List<ObstacleBase> linkedChildObjects = new List<ObstacleBase>();

   
    /// <summary>
    /// List of the linked objects UIDs
    /// </summary>
    public List<Guid> LinkedObjectsUIDs
    {
        get
        {
            // A new list is built on every call, so changing it does not change the links.
            List<Guid> uids = new List<Guid>();

            for (int i = 0; i < linkedChildObjects.Count; i++)
            {
                uids.Add(linkedChildObjects[i].UID);
            }

            return uids;
        }
    }

    /// <summary>
    /// List of the linked objects
    /// </summary>
    public List<ObstacleBase> LinkedChildObjects
    {
        get
        {
            return linkedChildObjects;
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

    public List<Guid> SerializedUIDs
    {
        get
        {
            return serializedUids;
        }

        set
        {
            serializedUids = value;
        }
    }


    protected override void OnDrawGizmos()
    {
    }


    /// <summary>
    /// Add the child object
    /// </summary>
    public void AddChildObject(ObstacleBase obj)
    {
        Transform cachedTransform = null;

        // Duplicates, the composer's own LinkedObject and objects without a base transform are
        // skipped, because LinkedObjects reparents children by that transform.
        if (!LinkedChildObjects.Contains(obj) && LinkedObject != obj &&
            obj.TryGetBaseTransform(out cachedTransform))
        {
            LinkedChildObjects.Add(obj);
        }
    }


    /// <summary>
    /// Linking the world objects based on the loaded levelObjects
    /// </summary>
    /// <param name="levelObjects">Level objects (World objects)</param>
    public override bool LinkedObjects(List<ObstacleBase> levelObjects)
    {
        if (base.LinkedObjects(levelObjects))
        {
            for (int i = 0; i < SerializedUIDs.Count; i++)
            {
                // UIDs with no match in levelObjects are skipped without a log. Find runs at once,
                // so the lambda reads the current i.
                ObstacleBase child = levelObjects.Find((ObstacleBase obj) => { return obj.UID == SerializedUIDs[i]; });

                if (!ObjectExtension.IsNull(child))
                {
                    LinkedChildObjects.Add(child);
                }
            }
          
            Transform cachedTransform = null;

            // Children are reparented only when the linked object has a base transform. Otherwise
            // false is returned, but the children found above stay in the list.
            if (LinkedObject.TryGetBaseTransform(out cachedTransform))
            {
                for (int i = 0; i < linkedChildObjects.Count; i++)
                {
                    Transform childObject = null;

                    if (!ObjectExtension.IsNull(linkedChildObjects[i]) && linkedChildObjects[i].TryGetBaseTransform(out childObject))
                    {
                        // SetParent keeps world position by default, so children do not jump when
                        // reparented.
                        childObject.SetParent(cachedTransform);
                    }
                    else
                    {
                        CustomDebug.Log("Composer ERROR : Link Child doesn't have the BaseTransform");
                    }
                }

                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Removes last child object from list for editor revert actions
    /// </summary>
    public void RemoveLast()
    {
        // Throws ArgumentOutOfRangeException when the list is empty.
        LinkedChildObjects.RemoveAt(LinkedChildObjects.Count - 1);
    }

    /// <summary>
    /// Deserializes composer from json string.
    /// </summary>
    /// <param name="jsonString">Json serialized data</param>
    protected override void Deserialize(string jsonString)
    {
        composerDesc = JsonUtility.FromJson<ComposerDesc>(jsonString);

        base.Deserialize(composerDesc.linkDescription);

        for (int i = 0; i < composerDesc.uids.Length; i++)
        {
            // Appends to SerializedUIDs without clearing it first. A malformed UID string makes
            // the Guid constructor throw FormatException.
            SerializedUIDs.Add(new Guid(composerDesc.uids[i]));                            
        }
    }

    /// <summary>
    /// Serializes this instance.
    /// </summary>
    /// <returns>Serialized json string.</returns>
    protected override string Serialize()
    {
        // UIDs are written from the live LinkedChildObjects, not from SerializedUIDs.
        composerDesc.linkDescription = base.Serialize();

        List<string> uids = new List<string>();

        for (int i = 0; i < LinkedChildObjects.Count; i++)
        {
            uids.Add(LinkedChildObjects[i].UID.ToString());
        }

        composerDesc.uids = uids.ToArray();

        return JsonUtility.ToJson(composerDesc);
    }
	
}
