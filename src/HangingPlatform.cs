/*
 * Builds a platform that hangs from two holder bodies on distance joints and can drop one or both
 * ends when a character hits it hard enough. ResizePlatform lays out the edges, the tiled centre,
 * the collider, the hooks and the joint anchors from Length. Each update turns the hooks toward
 * their holders and stretches the ropes between them. Deserialize applies mass and type through
 * the properties before it replaces the description, then resizes and restores the holders and
 * joints. Serialize copies the live holder positions and joint distances back into the description
 * before writing JSON.
 */
using System;
using UnityEngine;

public class HangingPlatform : ObstacleBase 
{
    /// <summary>
    /// Sprite names picked by the PlatformType setter; each colour has a tile for the stretched
    /// centre and an edge used at both ends.
    /// </summary>
    private const string RED_PLATFORM_TILE = "up_platform_tile";
    private const string RED_PLATFORM_EDGE = "up_platform_end";

    private const string GREEN_PLATFORM_TILE = "up_platform2_tile";
    private const string GREEN_PLATFORM_EDGE = "up_platform2_end";

    private const string DARK_RED_PLATFORM_TILE = "up_platform3_tile";
    private const string DARK_RED_PLATFORM_EDGE = "up_platform3_end";

    private const string PREFAB_NAME = "HangingPlatform";

    /// <summary>
    /// Data that JsonUtility reads and writes; the holder positions are local positions, as
    /// Serialize stores them.
    /// </summary>
    [Serializable]
    public class HangingPlatformDescription
    {
        /// <summary>
        /// Number of centre tiles; ResizePlatform multiplies it by the tile sprite's width.
        /// </summary>
        public float length;
        public float platformMass;
        /// <summary>
        /// Compared with the other body's mass times its sliding speed in OnCollisionEnter2D.
        /// </summary>
        public float breakingForceThreshold;
        public Vector3 leftHolderPosition;
        public Vector3 rightHolderPosition;
        public float leftJointDistance;
        public float rightJointDistance;
        public float platformRotation;
        public Type type;
        public BreakRope breakRope;
    }

    public enum Type
    {
        /// <summary>
        /// Values start at 1, so a default 0 matches no branch in PlatformType and leaves the
        /// sprites as they are.
        /// </summary>
        Red = 1,
        Green = 2,
        DarkRed = 3
    }

    public enum BreakRope
    {
        Left,
        Right,
        LeftRight,
    }

    /// <summary>
    /// Replaced as a whole by Deserialize, so property setters called before that point compare
    /// against the previous values.
    /// </summary>
    [SerializeField]
    private HangingPlatformDescription description;

    [SerializeField]
    private tk2dSprite leftEdgeSprite;

    [SerializeField]
    private tk2dSprite rightEdgeSprite;

    [SerializeField]
    private tk2dTiledSprite centralPart;

    [SerializeField]
    private BoxCollider2D centralPartCollider;

    [SerializeField]
    private GameObject leftHook;

    [SerializeField]
    private GameObject rightHook;

    [SerializeField]
    private tk2dSprite leftHookSprite;

    [SerializeField]
    private tk2dSprite rightHookSprite;

    [SerializeField]
    private tk2dSprite leftRope;

    [SerializeField]
    private tk2dSprite rightRope;

    [SerializeField]
    private Transform platformTransform;

    [SerializeField]
    private Rigidbody2D platformBody;

    /// <summary>
    /// Disabling a holder joint is how a rope breaks; the connected anchor and distance are set in
    /// ResizePlatform and Deserialize.
    /// </summary>
    [SerializeField]
    private DistanceJoint2D leftHolderJoint;

    [SerializeField]
    private DistanceJoint2D rightHolderJoint;

    [SerializeField]
    private Rigidbody2D leftHolderBody;

    [SerializeField]
    private Rigidbody2D rightHolderBody;

    public BreakRope BreakRopeType
    {
        get
        {
            return description.breakRope;
        }
        set
        {
            if(description.breakRope != value)
            {
                description.breakRope = value;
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

    public float Length
    {
        get
        {
            return description.length;
        }
        set
        {
            if(description.length != value)
            {
                description.length = value;
            }
        }
    }

    /// <summary>
    /// The getter and the comparison read the body, not the description, so
    /// description.platformMass is written only when the body's mass actually changes.
    /// </summary>
    public float PlatformMass
    {
        get
        {
            return platformBody.mass;
        }
        set
        {
            if(platformBody.mass != value)
            {
                description.platformMass = value;
                platformBody.mass = value;
            }
        }
    }

    public float BreakingForceThreshold
    {
        get
        {
            return description.breakingForceThreshold;
        }
        set
        {
            if (description.breakingForceThreshold != value)
            {
                description.breakingForceThreshold = value;
            }
        }
    }

    /// <summary>
    /// World position of the holder; it reaches the description only when Serialize runs.
    /// </summary>
    public Vector3 RightHolderPosition
    {
        get
        {
            return rightHolderBody.transform.position;
        }
        set
        {
            rightHolderBody.transform.position = value;
        }
    }

    public Vector3 LeftHolderPosition
    {
        get
        {
            return leftHolderBody.transform.position;
        }
        set
        {
            leftHolderBody.transform.position = value;
        }
    }

    /// <summary>
    /// Only the z angle is kept; for example, a rotation of 30 degrees about z stores 30 and sets
    /// the platform's local angles to (0, 0, 30).
    /// </summary>
    public Quaternion PlatformRotation
    {
        get
        {
            return Quaternion.Euler(new Vector3(0, 0, description.platformRotation));
        }
        set
        {
            description.platformRotation = value.eulerAngles.z;
            platformTransform.localEulerAngles = new Vector3(0, 0, value.eulerAngles.z);
        }
    }

    public Vector3 PlatformPosition
    {
        get
        {
            return CachedTransform.position;
        }
        set
        {
            // delta is old minus new, the opposite of the move. Moving the root from (0,0) to
            // (2,1) gives delta (-2,-1), and the holders' local positions shift by that, so
            // holders parented under this transform keep their world place while the platform
            // moves. The z part is dropped.
            Vector3 delta = CachedTransform.position - value;
            CachedTransform.position = value;

            rightHolderBody.transform.localPosition += new Vector3(delta.x, delta.y);
            leftHolderBody.transform.localPosition += new Vector3(delta.x, delta.y);
        }
    }

    public Type PlatformType
    {
        get
        {
            return description.type;
        }
        set
        {
            // Sprites are swapped only when the type changes, so setting the current type again
            // does nothing.
            if(description.type != value)
            {
                description.type = value;

                string tileName = null;
                string edgeName = null;
                if(value == Type.Red)
                {
                    tileName = RED_PLATFORM_TILE;
                    edgeName = RED_PLATFORM_EDGE;
                }
                else if(value == Type.Green)
                {
                    tileName = GREEN_PLATFORM_TILE;
                    edgeName = GREEN_PLATFORM_EDGE;
                }
                else if(value == Type.DarkRed)
                {
                    tileName = DARK_RED_PLATFORM_TILE;
                    edgeName = DARK_RED_PLATFORM_EDGE;
                }

                // An undefined enum value leaves both names null; the type is still stored, but
                // the sprites are left untouched.
                if(tileName != null && edgeName != null)
                {
                    centralPart.SetSprite(tileName);
                    leftEdgeSprite.SetSprite(edgeName);
                    rightEdgeSprite.SetSprite(edgeName);
                }
            }
        }
    }

    /// <summary>
    /// Keeps ropes and hooks lined up in the editor; during play UpdateObject does this instead.
    /// </summary>
    void OnDrawGizmos()
    {
        if(!Application.isPlaying)
        {
            UpdateRopes();
            UpdateHooks();
        }
    }

    public override void UpdateObject(float deltaTime)
    {
        UpdateRopes();
        UpdateHooks();
    }

    public override void OnCollisionEnter2D(Collision2D collision)
    {
        if(collision.gameObject.GetComponent<CharacterPart>() != null)
        {
            // Despite its name, impactAngle is the speed along the contact tangent, since (ny,
            // -nx) is the first contact normal turned by -90 degrees. With normal (0,1) and
            // relative velocity (3,-4) it is 3; a 2-unit body then gives 6, which breaks a rope if
            // the threshold is 5.
            float impactAngle = Mathf.Abs(Vector2.Dot(collision.relativeVelocity,
                new Vector2(collision.contacts[0].normal.y, -collision.contacts[0].normal.x)));

            // Hits from colliders without a rigidbody never break a rope.
            if(collision.rigidbody != null && collision.rigidbody.mass * impactAngle > BreakingForceThreshold)
            {
                switch (BreakRopeType)
                {
                    case BreakRope.Left:
                        BreakLeftRope();
                        break;

                    case BreakRope.Right:
                        BreakRightRope();
                        break;

                    case BreakRope.LeftRight:
                        BreakRightRope();
                        BreakLeftRope();
                        break;
                }
            }
        }
        // This check is separate from the character check, so any obstacle-layer object moving
        // faster than 3 units per second plays the sound.
        if(collision.relativeVelocity.magnitude > 3 &&
           GameLayers.CheckLayer(collision.gameObject.layer, GameLayers.ObstacleLayer))
        {
            SingletonMonoBehaviour<AudioManager>.Instance.PlaySingleAudioWithKey(
                "HadingPlatformColide", StuffUtility.GetAverageContactPoint(collision.contacts));
        }
    }

    private void BreakLeftRope()
    {
        // The sound plays only while the joint is still enabled, so later hits on a broken rope
        // are silent.
        if(leftHolderJoint.enabled)
        {
            SingletonMonoBehaviour<AudioManager>.Instance.PlaySingleAudioWithKey("HandingPlatformHolderSnap", leftHook.transform);
        }
        leftHolderJoint.enabled = false;
    }

    private void BreakRightRope()
    {
        if (rightHolderJoint.enabled)
        {
            SingletonMonoBehaviour<AudioManager>.Instance.PlaySingleAudioWithKey("HandingPlatformHolderSnap", rightHook.transform);
        }
        rightHolderJoint.enabled = false;
    }

    /// <summary>
    /// Lays out the parts along local x, with the left edge at the origin. oldLength is the centre
    /// span from the current Length. Example: Length 3, tile width 0.5 and edge width 0.4 give
    /// oldLength 1.5, centre x 0.95 and right edge x 1.9. Dimensions x becomes 1.5/0.01*2+2 = 302,
    /// and the collider width is 302*0.005+0.8 = 2.31.
    /// </summary>
    private void ResizePlatform()
    {
        float oldLength = Length * centralPart.GetUntrimmedBounds().size.x;
        // Read before dimensions change, so the last step can move the right holder by the growth:
        // going from 202 to 302 moves it 1.0 to the right.
        float oldDimesions = centralPart.dimensions.x;

        // Lifts the centre tile by 0.4 of the height trimmed off the edge sprite.
        float yLocalPositionOffset = (
            leftEdgeSprite.GetUntrimmedBounds().size.y
             - leftEdgeSprite.GetBounds().size.y) * 0.4f;

        leftEdgeSprite.transform.localPosition = Vector3.zero;
        centralPart.transform.localPosition = 
            new Vector3((oldLength + leftEdgeSprite.GetUntrimmedBounds().size.x) * 0.5f, yLocalPositionOffset);
        rightEdgeSprite.transform.localPosition = 
            new Vector3(centralPart.transform.localPosition.x * 2, 0);

        centralPart.dimensions = 
            new Vector2(oldLength, centralPart.GetUntrimmedBounds().size.y) / 0.01f * 2 + new Vector2(2, 0);

        centralPartCollider.size = centralPart.dimensions * 0.01f * 0.5f + 
            new Vector2(leftEdgeSprite.GetUntrimmedBounds().size.x * 2, 0);

        leftHook.transform.localPosition = leftEdgeSprite.transform.localPosition;
        rightHook.transform.localPosition = rightEdgeSprite.transform.localPosition;

        leftHolderJoint.connectedAnchor = Vector2.zero;
        // Places the right anchor at the right edge's x, and the left anchor at the left edge's
        // origin.
        rightHolderJoint.connectedAnchor = 
            new Vector2(oldLength + leftEdgeSprite.GetUntrimmedBounds().size.x, 0);

        // Lifts each hook sprite by half its height above the hook's pivot.
        Vector3 hookPositionOffset = new Vector3(0, leftHookSprite.GetUntrimmedBounds().size.y * 0.5f);
        leftHookSprite.transform.localPosition = hookPositionOffset;
        rightHookSprite.transform.localPosition = hookPositionOffset;

        RightHolderPosition += new Vector3(
            (centralPart.dimensions.x - oldDimesions) * 0.01f, 0);
    }

    private void UpdateHooks()
    {
        Vector2 leftPos = leftHolderBody.transform.position.ToVector2();
        Vector2 rightPos = rightHolderBody.transform.position.ToVector2();
        Vector2 leftHook = this.leftHook.transform.position;
        Vector2 rightHook = this.rightHook.transform.position;

        // Atan2 gives the angle of the hook-to-holder vector from +x. Subtracting 90 points the
        // hook's up axis at the holder, so a holder straight above gives an angle of 0.
        float leftAtan2 = Mathf.Atan2(leftPos.y - leftHook.y, leftPos.x - leftHook.x) * Mathf.Rad2Deg;
        float rightAtan2 = Mathf.Atan2(rightPos.y - rightHook.y, rightPos.x - rightHook.x) * Mathf.Rad2Deg;

        this.leftHook.transform.eulerAngles = new Vector3(0, 0, leftAtan2 - 90);
        this.rightHook.transform.eulerAngles = new Vector3(0, 0, rightAtan2 - 90);
    }

    private void UpdateRopes()
    {
        // Rope length is the distance from holder to hook, minus the hook sprite's height, which
        // the rope does not cover.
        float leftDistance = Vector2.Distance(leftHolderBody.position, leftHook.transform.position.ToVector2()) -
            leftHookSprite.GetUntrimmedBounds().size.y;

        float rightDistance = Vector2.Distance(rightHolderBody.position, rightHook.transform.position.ToVector2()) -
            rightHookSprite.GetUntrimmedBounds().size.y;

        // Scale is reset first so GetUntrimmedBounds measures the rope at its base scale. The y
        // scale then makes its height equal to the distance: a distance of 2 and a base height of
        // 0.5 give 0.04.
        leftRope.scale = new Vector3(0.01f, 0.01f);
        leftRope.scale = new Vector3(0.01f, (leftDistance / leftRope.GetUntrimmedBounds().size.y) * 0.01f);

        rightRope.scale = new Vector3(0.01f, 0.01f);
        rightRope.scale = new Vector3(0.01f, (rightDistance / rightRope.GetUntrimmedBounds().size.y) * 0.01f);

        leftRope.transform.localPosition =
            new Vector3(0, leftHookSprite.GetUntrimmedBounds().size.y + leftDistance);

        rightRope.transform.localPosition =
            new Vector3(0, rightHookSprite.GetUntrimmedBounds().size.y + rightDistance);
    }

    /// <summary>
    /// The order matters. Mass and type go through the setters while the old description is still
    /// present, so the body and sprites get updated. Then the description is swapped, and
    /// ResizePlatform reads the new Length. The holder positions below overwrite the right-holder
    /// shift that ResizePlatform made.
    /// </summary>
    protected override void Deserialize(string jsonString)
    {
        HangingPlatformDescription desc = JsonUtility.FromJson<HangingPlatformDescription>(jsonString);

        PlatformMass = desc.platformMass;
        PlatformType = desc.type;

        description = desc;

        ResizePlatform();

        leftHolderBody.transform.localPosition = desc.leftHolderPosition;
        rightHolderBody.transform.localPosition = desc.rightHolderPosition;

        leftHolderJoint.distance = desc.leftJointDistance;
        rightHolderJoint.distance = desc.rightJointDistance;
        
        // Sets world rotation, whereas the PlatformRotation setter sets local angles.
        platformTransform.rotation = Quaternion.Euler(new Vector3(0, 0, desc.platformRotation));

        // Refreshes the visuals right away rather than waiting for the next update.
        UpdateHooks();
        UpdateRopes();
    }

    protected override string Serialize()
    {
        description.leftHolderPosition = leftHolderBody.transform.localPosition;
        description.rightHolderPosition = rightHolderBody.transform.localPosition;

        description.leftJointDistance = leftHolderJoint.distance;
        description.rightJointDistance = rightHolderJoint.distance;

        return JsonUtility.ToJson(description);
    }
}
