/*
 * Models a two-door gate obstacle whose settings live in one serializable description and are
 * pushed onto two GatesDoor children. Level triggers call TriggerEnter or TriggerExit, and
 * collisions call OnCollisionEnter2D; each of these is routed into OpenGates or CloseGates. A
 * three-value state field lets each of those two calls act only once in a row. Init must run
 * before the gates are used, because it copies the kinematic flag and both speeds onto the doors
 * and applies the open-by-default option. Deserialize rebuilds the description from JSON and
 * reapplies mass, gravity and door length.
 */
using System;
using UnityEngine;

public class Gates : ObstacleBase, ITriggerable
{

    #region classes

    /// <summary>
    /// JsonUtility stores and loads this class whole, so every public field here round-trips
    /// through Serialize and Deserialize.
    /// </summary>
    [Serializable]
    public class GatesDescription
    {
        public float length;
        public float mass;
        public float gravityScale;
        public bool dontReactToCharacter;
        public bool isKinematic;
        public float openSpeed;
        public float closeSpeed;
        public bool isOpenDefault;
        public TriggerAction triggerEnterAction;
        public TriggerAction triggerExitAction;
    }

    #endregion

    #region enums

    public enum TriggerAction
    {
        None,

        OpenGates,
        CloseGates,

    }

    /// <summary>
    /// Waiting is the enum's zero value, so a gate that has not been opened or closed yet accepts
    /// either command.
    /// </summary>
    public enum GatesStates
    {
        Waiting,
        Open,
        Close,

    }

    #endregion

    #region constants

    private const string PREFAB_NAME = "Gates";

    #endregion

    #region constant fields

    [SerializeField]
    private GatesDescription description;

    [SerializeField]
    private GatesDoor leftDoor;

    [SerializeField]
    private GatesDoor rightDoor;

    #endregion

    #region fields

    /// <summary>
    /// State machine
    /// </summary>
    private GatesStates gatesStates;

    #endregion

    #region properties

    public override string PrefabName
    {
        get { return PREFAB_NAME; }
    }

    /// <summary>
    /// Открыта по умолчанию
    /// </summary>
    public bool IsOpenDefault
    {
        get { 
            return description.isOpenDefault; 
        }

        set
        {
            // Most setters only store into the description; IsOpenDefault, IsKinematic, OpenSpeed
            // and CloseSpeed reach the doors only at the next Init.
            if (description.isOpenDefault != value) {
                description.isOpenDefault = value;
            }
        }
    }

    public bool IsKinematic
    {
        get { 
            return description.isKinematic; 
        }

        set
        {
            if (description.isKinematic != value) {             
                description.isKinematic = value;
            }
        }
    }

    public float OpenSpeed
    {
        get { 
            return description.openSpeed; 
        }

        set
        {
            if (description.openSpeed != value)
            {
                description.openSpeed = value;
            }
        }
    }

    public float CloseSpeed
    {
        get { 
            return description.closeSpeed; 
        }

        set
        {
            if (description.closeSpeed != value) {
                description.closeSpeed = value;
            }
        }
    }

    public float Length
    {
        get {
            return description.length;
        }

        set
        {
            if (description.length != value) {
                description.length = value;
                // The doors are rebuilt at once, so the visible width follows the new Length
                // without waiting for Init.
                ResizeGates();
            }
        }
    }

    public float Mass
    {
        get 
        {
            // The value is read back from the left door rather than the description; the setter
            // keeps both doors and the description equal.
            return leftDoor.Mass;
        }
        set
        {
            // Both doors are checked, so a mismatch on either door still causes all three values
            // to be rewritten.
            if (leftDoor.Mass != value || rightDoor.Mass != value) {
                description.mass = value;
                leftDoor.Mass = value;
                rightDoor.Mass = value;
            }
        }
    }

    public float GravityScale
    {
        get
        {
            return description.gravityScale;
        }
        set
        {
            if (description.gravityScale != value) {
                description.gravityScale = value;
                // Gravity goes straight onto each door's Rigidbody2D, so it takes effect
                // immediately.
                leftDoor.SetGravityScale(value);
                rightDoor.SetGravityScale(value);
            }
        }
    }

    public bool DontReactToCharacter
    {
        get
        {
            return description.dontReactToCharacter;
        }
        set
        {
            if (description.dontReactToCharacter != value) {
                description.dontReactToCharacter = value;
            }
        }
    }

    public TriggerAction TriggerEnterAction
    {
        get { 
            return description.triggerEnterAction; 
        }

        set
        {
            if (description.triggerEnterAction != value)
            {
                description.triggerEnterAction = value;
            }
        }
    }

    public TriggerAction TriggerExitAction
    {
        get { 
            return description.triggerExitAction; 
        }

        set
        {
            if (description.triggerExitAction != value) {
                description.triggerExitAction = value;
            }
        }
    }

    #endregion

    #region methods

    public void TriggerEnter()
    {
        // TriggerAction.None matches no case and leaves the gate untouched.
        switch (TriggerEnterAction)
        {
            case TriggerAction.OpenGates: OpenGates(); break;
            case TriggerAction.CloseGates: CloseGates(); break;
        }
    }

    public void TriggerExit()
    {
        switch (TriggerExitAction)
        {
            case TriggerAction.OpenGates: OpenGates(); break;
            case TriggerAction.CloseGates: CloseGates(); break;
        }
    }

    public override void OnCollisionEnter2D(Collision2D collision)
    {
        // The collision argument is not inspected, so any collision opens the gates unless the
        // flag is set.
        if (DontReactToCharacter == false) {
            OpenGates();
        }
    }

    public void OpenGates()
    {
        // From Waiting or Close the doors are driven open; calling this while already Open does
        // nothing and plays no sound.
        switch (gatesStates)
        {
            case GatesStates.Close:
            case GatesStates.Waiting: {
                leftDoor.OpenDoor();
                rightDoor.OpenDoor();
                gatesStates = GatesStates.Open;
                PlaySingleAudioWithKey("GatesOpen");
                break;
            }
        }
    }

    public void CloseGates()
    {
        // Mirrors OpenGates: only Open or Waiting moves to Close, so a second close in a row is
        // ignored.
        switch (gatesStates)
        {
            case GatesStates.Open:
            case GatesStates.Waiting: {
                leftDoor.CloseDoor();
                rightDoor.CloseDoor();
                gatesStates = GatesStates.Close;
                PlaySingleAudioWithKey("GatesOpen");
                break;
            }
        }
    }

    public override void Init(Level initLevel)
    {
        base.Init(initLevel);
        // These copies must come before OpenGates below, because GatesDoor.OpenDoor reads the
        // kinematic flag and OpenSpeed at the moment it is called.
        leftDoor.IsKinematicDoor = rightDoor.IsKinematicDoor = IsKinematic;
        leftDoor.OpenSpeed = rightDoor.OpenSpeed = OpenSpeed;
        leftDoor.CloseSpeed = rightDoor.CloseSpeed = CloseSpeed;

        if (IsOpenDefault) {
            OpenGates();
        }
    }

    private void ResizeGates()
    {
        // Each door takes half the span; for example, Length 6 gives two 3-unit doors meeting at
        // the gate's origin.
        leftDoor.ResizeDoor(Length / 2);
        rightDoor.ResizeDoor(Length / 2);
        // Turning the left door 180 degrees around Y mirrors it, so both doors extend outward from
        // the shared centre.
        leftDoor.transform.localEulerAngles = new Vector3(0, 180, 0);
        // X and Y are reset to the origin while Z is kept, which preserves each door's draw depth.
        leftDoor.transform.localPosition = new Vector3(0, 0, leftDoor.transform.localPosition.z);
        rightDoor.transform.localPosition = new Vector3(0, 0, rightDoor.transform.localPosition.z);
    }

    #endregion

    #region, overriden methods

    protected override void Deserialize(string jsonString)
    {
        GatesDescription tempDescription = JsonUtility.FromJson<GatesDescription>(jsonString);
        description = tempDescription;
        // Going through the Mass setter pushes the loaded mass onto both door bodies rather than
        // only storing it.
        Mass = description.mass;
        leftDoor.SetGravityScale(description.gravityScale);
        rightDoor.SetGravityScale(description.gravityScale);
        // Resizing runs after the description is replaced, so it uses the loaded Length.
        ResizeGates();
    }

    protected override string Serialize()
    {
        return JsonUtility.ToJson(description);
    }

    #endregion
}
