/*
 * Builds a character ragdoll obstacle from a JSON description and keeps it in step for editing and
 * play. Deserialize reads the description. CreateCharacter then clears the children, instantiates
 * the ragdoll prefab for the description's ragdoll type and applies the saved part rotations.
 * Sorting order and horizontal flip are applied after that. Serialize goes the other way, reading
 * each part's current z rotation and the ragdoll's transform back into the same description, while
 * Init and UpdateObject only act once a ragdoll exists.
 */
using System.Collections.Generic;
using UnityEngine;

public class CharacterObstacle : ObstacleBase
{
	/// <summary>
	/// Pairs a ragdoll type with the prefab used for it; CachedRagdolls turns the list of these
	/// into a lookup.
	/// </summary>
	[System.Serializable]
	public class CharacterRagdoll
	{
		public CharacterRagdollType type;
		public Ragdoll ragdollPrefb;
	}

	/// <summary>
	/// One saved part rotation: the part id it applies to and a z angle in degrees, read from
	/// localRotation in Serialize and written to localEulerAngles in CreateCharacter.
	/// </summary>
	[System.Serializable]
	public struct CharacterPartRotate
	{
		public int partId;
		public float localRotate;

		public CharacterPartRotate(int id, float rot)
		{
			this.partId = id;
			this.localRotate = rot;
		}
	}

	/// <summary>
	/// JSON state of the obstacle; Deserialize replaces it whole, and Serialize refreshes
	/// partsLocalRotate and transform before writing it out.
	/// </summary>
	[System.Serializable]
	public class CharacterObstacleDescription
    {
        public CharacterRagdollType ragdollType;
        public bool isStatic;
        public bool isFlipX;
        public int sortingOrder;

        public Transform2D transform;
        public CharacterPartRotate[] partsLocalRotate;
    }

    [SerializeField]
    private CharacterObstacleDescription description;

    #region Inspector
    /// <summary>
    /// Instance made by CreateCharacter; it stays null until a prefab for the type is found, and
    /// most methods skip their work while it is null.
    /// </summary>
    private Ragdoll ragdoll;

    [SerializeField]
    private List<CharacterRagdoll> ragdolls = new List<CharacterRagdoll>();
    #endregion

    /// <summary>
    /// Maps part id to the part of the current ragdoll; rebuilt in CreateCharacter, keeping the
    /// first part when two share an id.
    /// </summary>
    private Dictionary<int, CharacterPart> partsDict = new Dictionary<int, CharacterPart>();

    #region Properties

    private const string PREFAB_NAME = "CharacterObstacle";

    public Ragdoll Ragdoll
    {
        get
        {
            return ragdoll;
        }
    }

    /// <summary>
    /// Static, so one lookup is shared by every CharacterObstacle; it is built once, from the
    /// ragdolls list of whichever instance first reads CachedRagdolls.
    /// </summary>
    private static Dictionary<CharacterRagdollType, Ragdoll> cachedRagdolls = null;

    public Dictionary<CharacterRagdollType, Ragdoll> CachedRagdolls
    {
        get
        {
            if (cachedRagdolls == null)
            {
                cachedRagdolls = new Dictionary<CharacterRagdollType, Ragdoll>();
                // When the list holds duplicate types, the first entry wins.
                for (int i = 0; i < ragdolls.Count; i++)
                {
                    if (!cachedRagdolls.ContainsKey(ragdolls[i].type))
                    {
                        cachedRagdolls.Add(ragdolls[i].type, ragdolls[i].ragdollPrefb);
                    }
                }
            }
            return cachedRagdolls;
        }
    }

    public override string PrefabName
    {
        get
        {
            return PREFAB_NAME;
        }
    }

    public CharacterRagdollType CharacterRagdollType
    {
        get
        {
            return description.ragdollType;
        }
        set
        {
            if (description.ragdollType != value)
            {
                description.ragdollType = value;
            }
        }
    }

    public bool IsStatic
    {
        get
        {
            return description.isStatic;
        }
        set
        {
            if(description.isStatic != value)
            {
                description.isStatic = value;
            }
        }
    }

    public int SortingOrder
    {
        get
        {
            return description.sortingOrder;
        }
        set
        {
            if(description.sortingOrder != value)
            {
                // The change is applied as an offset to orders already set, e.g. going from 5 to 8
                // adds 3 to each enabled renderer and blood effect.
                int delta = value - description.sortingOrder;
                description.sortingOrder = value;
                if(ragdoll != null)
                {
                    this.SortRagdoll(ragdoll, delta);
                }
            }
        }
    }
    #endregion

    public bool IsFlipX
    {
        get
        {
            return description.isFlipX;
        }
        set
        {
            description.isFlipX = value;
            
            // Flipping is a 180 degree turn around Y, not a negative scale.
            CachedTransform.eulerAngles = new Vector3(0, description.isFlipX ? 180 : 0, 0);

            // A turned body mirrors joint angles, so limits are swapped and negated: min -30 and
            // max 60 become max 30 and min -60. This runs only when the flag is set to true.
            if (description.isFlipX)
            {
                var joints = GetComponentsInChildren<HingeJoint2D>();
                foreach (var hingeJoint in joints)
                {
                    if(hingeJoint.useLimits)
                    {
                        var limits = hingeJoint.limits;
                        hingeJoint.limits = new JointAngleLimits2D() 
                        { 
                            max = Mathf.Abs(limits.min), 
                            min = -Mathf.Abs(limits.max) 
                        };
                    }
                }
            }
        }
    }

    #region OptimizedMethods


    public override void Init(Level initLevel)
    {
        base.Init(initLevel);

        if (ragdoll != null)
        {
            ragdoll.Init();
            if (ragdoll.FaceAnimationCache != null && ragdoll.FaceAnimationCache.SkeletonAnimation.skeletonDataAsset != null)
            {
                // Resets the face skeleton's atlas assets and data asset, then reinitializes the
                // skeleton animation with the flag set so it is rebuilt after the resets.
                var atlasAssets = ragdoll.FaceAnimationCache.SkeletonAnimation.skeletonDataAsset.atlasAssets;
                for (int i = 0; i < atlasAssets.Length; i++)
                {
                    if (atlasAssets[i] != null)
                    {
                        atlasAssets[i].Reset();
                    }
                }

                ragdoll.FaceAnimationCache.SkeletonAnimation.skeletonDataAsset.Reset();
                ragdoll.FaceAnimationCache.SkeletonAnimation.Initialize(true);
            }

            var parts = GetComponentsInChildren<CharacterPart>();
            for (int i = 0; i < parts.Length; i++)
            {
                parts[i].Init();
            }

            // Rebuilds every tk2d sprite under the obstacle, not only those under the ragdoll.
            var sprites = GetComponentsInChildren<tk2dBaseSprite>();
            for (int i = 0; i < sprites.Length; i++)
            {
                sprites[i].Build();
            }
        }
    }


	public override void UpdateObject(float deltaTime)
	{
		if (ragdoll != null)
		{
			ragdoll.UpdateObject(deltaTime);
		}
	}

    /// <summary>
    /// Rest pose: every part except the Body part gets identity world rotation.
    /// </summary>
    public void ToSetupPose()
    {
        if (ragdoll != null)
        {
            CharacterPart[] parts = ragdoll.gameObject.GetComponentsInChildren<CharacterPart>();
            for (int i = 0; i < parts.Length; i++)
            {
                if (parts[i].PartType != BodyPartType.Body)
                {
                    parts[i].CachedTransform.rotation = Quaternion.identity;
                }
            }
        }
    }

    #endregion

    private void CreateCharacter()
    {
        // Unity's Destroy takes effect at the end of the frame, so the old children still exist
        // for the rest of this call.
        for (int i = 0; i < CachedTransform.childCount; i++)
        {
            Destroy(CachedTransform.GetChild(i).gameObject);
        }

        Ragdoll prefabRagdoll = null;
        // If the type has no prefab, no character is built and everything below is skipped.
        if (this.CachedRagdolls.TryGetValue(this.CharacterRagdollType, out prefabRagdoll))
        {
            ragdoll = Instantiate(prefabRagdoll);
            if (ragdoll != null)
            {
                // Places the instance under this obstacle at the local origin with no rotation
                // before any pose is applied.
                ragdoll.Type = RagdollType.None;
                ragdoll.transform.SetParent(CachedTransform);
                ragdoll.transform.localPosition = Vector3.zero;
                ragdoll.transform.localRotation = Quaternion.identity;
                ragdoll.BreakBindJoints();

                ragdoll.IsStatic = IsStatic;

                // Rest pose first, so the saved rotations below are applied to a known starting
                // pose.
                this.ToSetupPose();

                partsDict.Clear();

                CharacterPart[] parts = ragdoll.gameObject.GetComponentsInChildren<CharacterPart>();
                for (int i = 0; i < parts.Length; i++)
                {
                    parts[i].Init();
                    if (!partsDict.ContainsKey(parts[i].PartId))
                    {
                        partsDict.Add(parts[i].PartId, parts[i]);
                    }
                }

                // Saved rotations whose part id is not in the new ragdoll are ignored.
                for (int i = 0; i < description.partsLocalRotate.Length; i++)
                {
                    CharacterPart part = null;
                    if (partsDict.TryGetValue(description.partsLocalRotate[i].partId, out part))
                    {
                        part.CachedTransform.localEulerAngles = new Vector3(0, 0, description.partsLocalRotate[i].localRotate);
                    }
                }
            }

            // Puts every child on the obstacle's layer, so layer masks treat the whole character
            // like the obstacle.
            var transforms = GetComponentsInChildren<Transform>();
            for (int i = 0; i < transforms.Length; i++)
            {
                transforms[i].gameObject.layer = gameObject.layer;
            }

            if (Application.isPlaying)
            {
                // In play mode only, each pair of part colliders stops colliding with each other:
                // n parts give n(n-1)/2 calls, e.g. 45 for 10 parts.
                for (int i = 0; i < ragdoll.CachedPartsList.Count - 1; i++)
                {
                    for (int j = i + 1; j < ragdoll.CachedPartsList.Count; j++)
                    {
                        Physics2D.IgnoreCollision(ragdoll.CachedPartsList[i].Collider, ragdoll.CachedPartsList[j].Collider);
                    }
                }
            }
        }
    }

    protected override void Deserialize(string jsonString)
    {
        description = JsonUtility.FromJson<CharacterObstacleDescription>(jsonString);

        this.CreateCharacter();

        // Prefab orders are shifted by the full saved value here; later changes go through
        // SortingOrder as differences.
        if(ragdoll != null)
        {
            this.SortRagdoll(ragdoll, description.sortingOrder);
        }

        // Goes through the setter so rotation and joint limits follow the loaded flag.
        this.IsFlipX = description.isFlipX;
    }

    protected override string Serialize()
    {
        // Rotations are recorded in the order GetComponentsInChildren returns parts across the
        // whole obstacle.
        CharacterPart[] parts = GetComponentsInChildren<CharacterPart>();
        description.partsLocalRotate = new CharacterPartRotate[parts.Length];
        for (int i = 0; i < description.partsLocalRotate.Length; i++)
        {
            description.partsLocalRotate[i] = new CharacterPartRotate(parts[i].PartId, parts[i].transform.localRotation.eulerAngles.z);
        }

        // Stores the ragdoll's transform, not the obstacle's own.
        this.description.transform = new Transform2D(ragdoll.transform);

        return JsonUtility.ToJson(description);
    }

    /// <summary>
    /// Adds order to every enabled renderer and every blood effect under the ragdoll; disabled
    /// renderers keep their values.
    /// </summary>
    private void SortRagdoll(Ragdoll ragdoll, int order)
    {
        if (ragdoll != null)
        {
            var renderers = ragdoll.GetComponentsInChildren<Renderer>();
            foreach (var part in renderers)
            {
                if (part != null && part.enabled)
                {
                    part.sortingOrder += order;
                }
            }

            var bloodEffects = ragdoll.GetComponentsInChildren<BloodEffect>();
            for (int i = 0; i < bloodEffects.Length; i++)
            {
                bloodEffects[i].SortingOrder += order;
            }
        }
    }
}
