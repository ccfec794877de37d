/*
 * Defines the start platform obstacle, reporting a fixed prefab name to the ObstacleBase
 * machinery. Serialization writes its description object with JsonUtility, and since that class
 * has no fields the result is an empty JSON object; Deserialize ignores its input, so nothing is
 * restored from saved data.
 */
using System;
using UnityEngine;

public class StartPlatform : ObstacleBase
{
    // ========================================================================
    //  Constants

    private const string PREFAB_NAME = "StartPlatform";

	// ========================================================================
	//  Variables

	[SerializeField]
    private StartPlatformDesc startPositionDesc;

	// ========================================================================
	//  Properties
    public override string PrefabName
    {
        get
        {
            return PREFAB_NAME;
        }
    }

	// ========================================================================
	//  Methods

	protected override void Deserialize(string jsonString)
	{
	}

	protected override string Serialize()
	{
		return JsonUtility.ToJson(startPositionDesc);
	}

    // ========================================================================
    //  Internal definitions

    [Serializable]
    public class StartPlatformDesc
    {
    }
}
