using UnityEngine;
using System.Collections.Generic;
using System;

/// <summary>
/// Jumper link for connections between jumpers and co. logic afterwards
/// </summary>
public class PinballJumperLink : ObstacleBase
{
    /// <summary>
    /// Serializing class for jumper link
    /// </summary>
    [Serializable]
    public class PinballJumperLinkDescription
    {   
        /// <summary>
        /// UIDs are kept as strings. Guid lists are rebuilt from them in Deserialize.
        /// </summary>
        public List<string> leftJumpersUids;
        public List<string> rightJumpersUids;
    }
    
    private const string PREFAB_NAME = "PinballJumperLink";

    [SerializeField]
    private PinballJumperLinkDescription description;

    /// <summary>
    /// Filled only by Deserialize. AddLeft and AddRight change the string lists, not these.
    /// </summary>
    private List<Guid> serializedLeftUids = new List<Guid>();
    private List<Guid> serializedRightUids = new List<Guid>();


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

    public List<string> RightJumpersUIDs
    {
        get
        {
            // Created on first access so callers never get null.
            if (description.rightJumpersUids == null)
            {
                description.rightJumpersUids = new List<string>();
            }

            return description.rightJumpersUids;
        }
    }

    public List<string> LeftJumpersUIDs
    {
        get
        {
            if (description.leftJumpersUids == null)
            {
                description.leftJumpersUids = new List<string>();
            }

            return description.leftJumpersUids;
        }
    }

    public List<Guid> SerializedLeftUIDs
    {
        get
        {
            return serializedLeftUids;
        }
        set
        {
            serializedLeftUids = value;
        }
    }

    public List<Guid> SerializedRightUIDs
    {
        get
        {
            return serializedRightUids;
        }
        set
        {
            serializedRightUids = value;
        }
    }

    /// <summary>
    /// Register right jumper in description
    /// </summary>
    /// <param name="jumper">Jumper</param>
    public void AddRight(Jumper jumper)
    {
        // Duplicates are found by string compare. Guid.ToString uses one format, so the same Guid
        // always gives the same string.
        if (!RightJumpersUIDs.Contains(jumper.UID.ToString()))
        {
            RightJumpersUIDs.Add(jumper.UID.ToString());
        }
    }

    /// <summary>
    /// Register left jumper in description
    /// </summary>
    /// <param name="jumper">Jumper</param>
    public void AddLeft(Jumper jumper)
    {
        if (!LeftJumpersUIDs.Contains(jumper.UID.ToString()))
        {
            LeftJumpersUIDs.Add(jumper.UID.ToString());
        }
    }

    /// <summary>
    /// Cleans left jumpers array
    /// </summary>
    public void ClearLeft()
    {
        LeftJumpersUIDs.Clear();
    }

    /// <summary>
    /// Cleans right jumpers array
    /// </summary>
    public void ClearRight()
    {
        RightJumpersUIDs.Clear();
    }

    /// <summary>
    /// Serialize description to JSON
    /// </summary>
    /// <returns>Serialized json string.</returns>
    protected override string Serialize()
    {
        return JsonUtility.ToJson(description);
    }

    /// <summary>
    /// Deserializes jumper link from json string.
    /// </summary>
    /// <param name="jsonString">Json serialized data</param>
    protected override void Deserialize(string jsonString)
    {
        description = JsonUtility.FromJson<PinballJumperLinkDescription>(jsonString);

        List<Guid> deserializedLeftUID = new List<Guid>();
        List<Guid> deserializedRightUID = new List<Guid>();

        // A malformed UID string makes the Guid constructor throw FormatException.
        for (int i = 0; i < description.leftJumpersUids.Count; i++)
        {
            deserializedLeftUID.Add(new Guid(description.leftJumpersUids[i]));
        }

        for (int i = 0; i < description.rightJumpersUids.Count; i++)
        {
            deserializedRightUID.Add(new Guid(description.rightJumpersUids[i]));
        }

        // Assigned only after both sides parse. If parsing throws, the previous lists stay.
        SerializedLeftUIDs = deserializedLeftUID;
        SerializedRightUIDs = deserializedRightUID;
    }
}
