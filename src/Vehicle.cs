/*
 * Runs a physics-driven vehicle character: wheel rotators take a move direction each fixed step,
 * an air rotator tilts the body, and audio keys are chosen from the main ragdoll's character type
 * for driving, turbo, wheel spin, wheel loss and damage. Init must run first; it reads the control
 * type, starts the drive loop and sums part health into the vehicle's health. FixedUpdateVehicle
 * is the per-step entry: it plays wheel-phase sounds, kills the vehicle once no ground collider
 * keeps a HingeJoint2D, drives the still-attached wheels, then evaluates the Manual and Nosemanual
 * tricks. Entries 0 and 1 of groundColliders are treated as the two wheels, so at least two are
 * needed. The trick frame counters and wheel-sound flags carry state from one step to the next.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class Vehicle : CharacterObject
{
    /// <summary>
    /// Grace period, counted in CheckWheelTricks calls. When a trick is registered its counter is
    /// set to 6, and each later call without that wheel grounded lowers it. After 6 such calls it
    /// goes 5, 4, 3, 2, 1, 0, and the trick is stopped on the sixth.
    /// </summary>
    private const int WHEEL_TRICKS_DELAY_FRAMES = 6;
    private const float MAX_ANGLE = 0.3f;

    [Serializable]
    public struct VehicleMassCenter
    {
        public MassCenterType type;
        public Vector2 center;
    }
    
    [SerializeField] private Motor motor;
    [SerializeField] private Rotator airRotator;
    /// <summary>
    /// Linear top speed. Only writes through MaxSpeed reach the wheel rotators, and only when the
    /// new value differs from the stored one.
    /// </summary>
    [SerializeField, HideInInspector] private float maxSpeed = 0;
    [SerializeField, HideInInspector] private float speedAcceleration = 0;
    [SerializeField] private AccelerationInput accelerationInput;
    
    public AccelerationInput AccelerationInput { get { return accelerationInput; } }

    /// <summary>
    /// When false, Rotate applies the Back direction with zero acceleration, so analog input no
    /// longer tilts the vehicle.
    /// </summary>
    private bool isUseControll = true;

    /// <summary>
    /// Write-only. Turning control off also clears rotDir, so a held rotate direction cannot keep
    /// forcing full rotation in Rotate.
    /// </summary>
    public bool IsUseControll
    {
        set
        {
            isUseControll = value;
            if (!isUseControll)
            {
                rotDir = RotateDirection.None;
            }
        }
    }

    /// <summary>
    /// The setter turns a linear speed into an angular limit per wheel by dividing by that wheel's
    /// CircleCollider2D radius. Wheels without a circle collider keep their previous limit.
    /// </summary>
    public float MaxSpeed
    {
        get
        {
            return maxSpeed;
        }
        set
        {
            if (maxSpeed != value)
            {
                maxSpeed = value;

                for (int i = 0; i < groundRotator.Count; i++)
                {
                    Rotator targetRotator = groundRotator[i];
                    CircleCollider2D collider = targetRotator.rotateBody.gameObject.GetComponent<CircleCollider2D>();
                    if (collider != null)
                    {
                        // Example: maxSpeed 10 on a wheel of radius 0.5 gives an angular limit of
                        // 20. The loop reads groundRotator itself, not the cached copy.
                        targetRotator.MaxSpeed = maxSpeed / collider.radius;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Same conversion as MaxSpeed, applied to acceleration. With speedAcceleration 4 and radius
    /// 0.25, the rotator receives 16.
    /// </summary>
    public float SpeedAcceleration
    {
        get
        {
            return speedAcceleration;
        }
        set
        {
            if (speedAcceleration != value)
            {
                speedAcceleration = value;

                for (int i = 0; i < groundRotator.Count; i++)
                {
                    Rotator targetRotator = groundRotator[i];
                    CircleCollider2D collider = targetRotator.rotateBody.gameObject.GetComponent<CircleCollider2D>();
                    if (collider != null)
                    {
                        targetRotator.SpeedAcceleration = speedAcceleration / collider.radius;
                    }
                }
            }
        }
    }
    
    public Rotator AirRotator { get { return airRotator; } }

    [SerializeField] private List<Rotator> groundRotator = new List<Rotator>();
    /// <summary>
    /// Copied from groundRotator on first read. Later edits to groundRotator are not visible
    /// through CachedGroundRotator, which is what FixedUpdateVehicle iterates.
    /// </summary>
    private List<Rotator> cachedGroundRotator = null;
    public List<Rotator> CachedGroundRotator
    {
        get
        {
            if (cachedGroundRotator == null)
            {
                cachedGroundRotator = new List<Rotator>(groundRotator);
            }
            return cachedGroundRotator;
        }
    }

    /// <summary>
    /// Entries 0 and 1 are used as the two wheels by CheckWheelPhase, CheckWheelTricks and the
    /// joint-destroyed handler.
    /// </summary>
    [SerializeField] private List<Collider2D> groundColliders = new List<Collider2D>();
    /// <summary>
    /// Lazily copied on first read of CachedGroundColliders, like the other cached lists, so later
    /// changes to groundColliders are not reflected.
    /// </summary>
    private List<Collider2D> cachedColliders;
    public List<Collider2D> CachedGroundColliders
    {
        get
        {
            if (cachedColliders == null)
            {
                cachedColliders = new List<Collider2D>(groundColliders);
            }
            return cachedColliders;
        }
    }

    private RotateDirection moveDir;
    /// <summary>
    /// Starts or stops the motor turbo sound only when the direction actually changes.
    /// FixedUpdateVehicle writes moveDir directly, which skips this sound switch.
    /// </summary>
    public RotateDirection MoveDirection
    {
        get
        {
            return moveDir;
        }
        set
        {
            if (moveDir != value)
            {
                moveDir = value;
                MotorSound(moveDir != RotateDirection.None);
            }
        }
    }

    private RotateDirection rotDir;
    /// <summary>
    /// Read by Rotate. Any value other than None overrides analog acceleration and rotates at full
    /// rate 1.
    /// </summary>
    public RotateDirection RotateDirection
    {
        get
        {
            return rotDir;
        }
        set
        {
            if (rotDir != value)
            {
                rotDir = value;
            }
        }
    }

    [SerializeField] private List<Ragdoll> ragdolls = new List<Ragdoll>();

    private List<Ragdoll> cachedRagdolls = null;
    public List<Ragdoll> CachedRagdolls
    {
        get
        {
            if (cachedRagdolls == null)
            {
                cachedRagdolls = new List<Ragdoll>(ragdolls);
            }
            return cachedRagdolls;
        }
    }
    
    /// <summary>
    /// True if any non-null ragdoll that still has vehicle binding joints touches the ground.
    /// Ragdolls already detached from the vehicle are ignored.
    /// </summary>
    private bool IsRagdollCollideTheGround
    {
        get
        {
            for (int i = 0; i < CachedRagdolls.Count; i++)
            {
                Ragdoll ragdoll = CachedRagdolls[i];
                if (ragdoll != null && ragdoll.CachedVehicleBindingJoints.Count > 0)
                {
                    if (ragdoll.IsCollideTheGround)
                    {
                        return true;
                    }
                }
            }
            return false;
        }
    }
    
    /// <summary>
    /// The setter ignores writes once base health is no longer positive, so the death handling
    /// below runs at most once. This matters because FixedUpdateVehicle keeps assigning -1 every
    /// step after all wheels detach.
    /// </summary>
    public override float CharacterHealth
    {
        get
        {
            return base.CharacterHealth;
        }
        set
        {
            if (base.CharacterHealth != value && base.CharacterHealth > 0)
            {
                base.CharacterHealth = value;
                
                // On death, a vehicle with a motor explodes it; without a motor, every non-null
                // ragdoll has its binding joints broken.
                if (isDead)
                {
                    if (motor != null)
                    {
                        motor.Explode(null);
                    }
                    else
                    {
                        for (int i = 0; i < CachedRagdolls.Count; i++)
                        {
                            Ragdoll ragdoll = CachedRagdolls[i];
                            if (ragdoll != null)
                            {
                                ragdoll.BreakBindJoints();
                            }
                        }
                    }
                }
            }
        }
    }

    private bool IsCharacterCollideGround
    {
        get
        {
            return IsRagdollCollideTheGround && IsCollideTheGround;
        }
    }

    /// <summary>
    /// Always true, so the IsRiding checks in FixedUpdateVehicle and Rotate reduce to the explosion
    /// test.
    /// </summary>
    public bool IsRiding { get { return true; } }

    /// <summary>
    /// Subscribes only while enabled. OnDisable removes the handler, so a disabled vehicle does not
    /// react to control changes.
    /// </summary>
    private void OnEnable()
    {
        GameControlTypePopup.OnControlChange += GameControlTypePopup_OnControlChange;
    }

    private void OnDisable()
    {
        GameControlTypePopup.OnControlChange -= GameControlTypePopup_OnControlChange;
    }

    /// <summary>
    /// Expects partsList to be non-empty and accelerationInput and airRotator to be assigned. The
    /// drive loop sound is picked by character type, and types missing from the switch get none.
    /// </summary>
    public override void Init()
    {
        base.Init();
        
        controlType = GameManager.Instance.TypeControl;
        accelerationInput.Init();

        airRotator.Acceleration = true;

        // The first part's transform anchors most drive sounds.
        Rigidbody2D partRigidbody = partsList[0].GetComponent<Rigidbody2D>();

        if (CachedCharacter != null)
        {
            switch (CachedCharacter.MainRagdoll.CharacterRagdollType)
            {
                case CharacterRagdollType.Shopper:
                case CharacterRagdollType.Ahab:
                case CharacterRagdollType.LawnMower:
                    PlaySingleAudioWithKey("LawnmowerDrive", partRigidbody.transform);
                    break;

                case CharacterRagdollType.Pinky:
                case CharacterRagdollType.Neko:
                case CharacterRagdollType.Graham:
                case CharacterRagdollType.MiniRider:
                case CharacterRagdollType.Mario:
                case CharacterRagdollType.LolPatrol:
                    PlaySingleAudioWithKey("PinkyDrive", partRigidbody.transform);
                    break;

                case CharacterRagdollType.GaleSoldier:
                    PlaySingleAudioWithKey("SoldierDrive", partRigidbody.transform);
                    break;

                case CharacterRagdollType.Xellirics:
                    // Searches this object and its children for a CharacterPart, then looks for
                    // one named SoundBox1 among that part and its recursive children. The root
                    // part is added to the list so it is searched too.
                    CharacterPart soundBox = GetComponentInChildren<CharacterPart>();
                    if (soundBox != null)
                    {
                        List<CharacterPart> t = soundBox.GetChildrenPartsRecursively();
                        t.Add(soundBox);
                        CharacterPart s = t.Find(obj => obj.name == "SoundBox1");

                        if (s != null)
                        {
                            PlaySingleAudioWithKey("ScrillexBeat", s.CachedTransform);
                        }
                    }
                    
                    // This case anchors the drive sound on the motor's transform rather than the
                    // first part, so a motor must be assigned for this character type.
                    PlaySingleAudioWithKey("PinkyDrive", motor.transform);
                    break;

                case CharacterRagdollType.Couple:
                case CharacterRagdollType.Kim:
                    PlaySingleAudioWithKey("CoupleDrive", motor.transform);
                    break;

                case CharacterRagdollType.Terrance:
                    PlaySingleAudioWithKey("CoupleDrive", partRigidbody.transform);
                    break;

                case CharacterRagdollType.Overlord:
                case CharacterRagdollType.Terminator:
                case CharacterRagdollType.GhostRider:
                    PlaySingleAudioWithKey("TerminatorDrive", partRigidbody.transform);
                    break;

                case CharacterRagdollType.Varg:
                case CharacterRagdollType.WalterBlack:
                case CharacterRagdollType.Trump:
                case CharacterRagdollType.PupilMichael:
                    PlaySingleAudioWithKey("VargDrive", partRigidbody.transform);
                    break;

                case CharacterRagdollType.DocMorty:
                    PlaySingleAudioWithKey("UfoDrive", partRigidbody.transform);
                    break;

                case CharacterRagdollType.MrGorskiy:
                    PlaySingleAudioWithKey("MoonRoverIdle", partRigidbody.transform);
                    break;
            }
        }

        // Maximum and current health both start as the sum of every part's FullPartHealth. For
        // example, parts of 100, 50 and 50 give 200.
        float totalHealth = 0;
        this.partsList.ForEach((obj) => totalHealth += obj.FullPartHealth);
        characterHealth = totalHealth;
        currentCharacterHealth = characterHealth;
    }

    /// <summary>
    /// Overrides base teardown with no action. base.Deinit is not called.
    /// </summary>
    public override void Deinit()
    {
        
    }
    
    /// <summary>
    /// Frames of grace left before Manual or Nosemanual is stopped after its wheel loses ground
    /// contact; see WHEEL_TRICKS_DELAY_FRAMES.
    /// </summary>
    private int manualTrickFrameCounter = 0;
    private int noManualTrickFrameCounter = 0;

    /// <summary>
    /// Edge flags for CheckWheelPhase. A wheel sound plays once on entering the angle window, and
    /// the flag resets only after the wheel leaves it.
    /// </summary>
    private bool wheelSoundPlayed = false;
    private bool additionWheelSoundPlayed = false;
    
    private ControlType controlType;

    /// <summary>
    /// The order matters: sounds first, then the death check, then driving, then trick evaluation
    /// against this step's wheel state.
    /// </summary>
    public void FixedUpdateVehicle(float fixedDeltaTime)
    {
        CheckWheelPhase();

        // Counts ground colliders with no HingeJoint2D. When every one lacks it, as when both
        // wheels are detached, health is set to -1, which kills the vehicle through the
        // CharacterHealth setter.
        int cachedindChecker = 0;
        for (int i = 0; i < groundColliders.Count; i++)
        {
            Collider2D collider = groundColliders[i];
            if (collider.gameObject.GetComponent<HingeJoint2D>() == null)
            {
                cachedindChecker++;
            }
        }
        if (groundColliders.Count == cachedindChecker)
        {
            CharacterHealth = -1;
        }

        // Only a vehicle with a motor can count as exploded here, and only when its health reads
        // exactly zero.
        bool isExplosed = motor != null ? CharacterHealth == 0 : false;

        // Written to the field rather than the property, so zeroing the direction on explosion
        // does not trigger MotorSound.
        moveDir = (IsRiding && !isExplosed) ? moveDir : RotateDirection.None;

        for (int i = 0; i < CachedGroundRotator.Count; i++)
        {
            Rotator rotator = CachedGroundRotator[i];
            // Only wheels still held by a joint receive driving acceleration. Detached wheels spin
            // freely.
            if (rotator.rotateBody.GetComponent<Joint2D>() != null)
            {
                rotator.ApplyAcceleration(moveDir, fixedDeltaTime);
            }
        }
        CheckWheelTricks();
    }

    /// <summary>
    /// An explicit rotate direction wins at full rate 1. Otherwise the analog value drives Back.
    /// For example, rotDir None, control on and acceleration 0.5 gives ApplyAcceleration(Back,
    /// 0.5). With control off the rate is 0.
    /// </summary>
    public void Rotate(float acceleration)
    {
        bool isExplosed = motor != null ? CharacterHealth == 0 : false;

        if (IsRiding && !isExplosed)
        {
            if (rotDir != RotateDirection.None)
            {
                airRotator.ApplyAcceleration(rotDir, 1);
            }
            else
            {
                airRotator.ApplyAcceleration(RotateDirection.Back, isUseControll ? acceleration : 0);
            }
        }
    }

    /// <summary>
    /// Turns on each wheel's hinge motor with speed rotator.MaxSpeed × angularSpeed and torque
    /// 8000. For example, MaxSpeed 20 and angularSpeed -1 gives a motorSpeed of -20. Null rotators
    /// and wheels without a HingeJoint2D are skipped.
    /// </summary>
    public void SetGroundRotatorSign(float angularSpeed)
    {
        for (int i = 0; i < groundRotator.Count; i++)
        {
            Rotator rotator = groundRotator[i];

            if (rotator != null)
            {
                HingeJoint2D hingeJoint = rotator.rotateBody.GetComponent<HingeJoint2D>();
                if (hingeJoint != null)
                {
                    hingeJoint.useMotor = true;

                    JointMotor2D jointMotor = hingeJoint.motor;

                    jointMotor.motorSpeed = rotator.MaxSpeed * angularSpeed;
                    jointMotor.maxMotorTorque = 8000;

                    // JointMotor2D is a struct, so the edited copy must be assigned back for the
                    // hinge to use it.
                    hingeJoint.motor = jointMotor;
                }
            }
        }
    }

    /// <summary>
    /// While the vehicle touches the ground, plays a click-style wheel sound each time the chosen
    /// wheel's rotation passes near zero degrees. Types not in the switch leave the wheel null and
    /// play nothing. CachedCharacter is read without a null check here.
    /// </summary>
    private void CheckWheelPhase()
    {
        Rigidbody2D leftWheelRigidbody = groundColliders[0].GetComponent<Rigidbody2D>();
        Rigidbody2D rightWheelRigidbody = groundColliders[1].GetComponent<Rigidbody2D>();
        Rigidbody2D wheelRigidbody = null;
        Rigidbody2D wheelRigidbody2 = null;

        string sound = null;
        string sound2 = null;

       
        if (IsCollideTheGround)
        {
            switch (CachedCharacter.MainRagdoll.CharacterRagdollType)
            {
                case CharacterRagdollType.Dracula:
                    wheelRigidbody = leftWheelRigidbody;
                    sound = "HomelessWheel";
                    break;

                case CharacterRagdollType.Hipster:
                case CharacterRagdollType.Daddy:
                case CharacterRagdollType.Mim:
                    wheelRigidbody = leftWheelRigidbody;
                    sound = "HipsterWheel";
                    break;

                case CharacterRagdollType.CatLady:
                case CharacterRagdollType.Lefty:
                case CharacterRagdollType.KaceyTwitch:
                case CharacterRagdollType.RaceRobot:
                case CharacterRagdollType.BadGuys:
                    wheelRigidbody = leftWheelRigidbody;
                    sound = "CatLadyWheel";
                    break;

                case CharacterRagdollType.Homeless:
                    wheelRigidbody = rightWheelRigidbody;
                    sound = "HomelessWheel";
                    break;

                case CharacterRagdollType.Proffesor:
                    wheelRigidbody = rightWheelRigidbody;
                    wheelRigidbody2 = leftWheelRigidbody;
                    sound = "ProfessorRide";
                    sound2 = "ProfessorRide2";
                    break;
            }
            
            if (CachedCharacter.MainRagdoll.CharacterRagdollType == CharacterRagdollType.Proffesor)
            {
                if (wheelRigidbody != null && sound != null)
                {
                    // Rotation in degrees is truncated to an int. C#'s % keeps the sign, and Abs
                    // folds negatives. For example, -725.6 becomes -725, then -5, then 5, which is
                    // inside the window. Proffesor also accepts angles above 340, so its window
                    // spans about 20 degrees on both sides of zero.
                    int angle = Mathf.Abs((int)wheelRigidbody.rotation % 360);
                    if (angle < 20 || angle > 340)
                    {
                        if (!wheelSoundPlayed)
                        {
                            // For Proffesor both wheels are tracked, each with its own sound and
                            // flag, and played through PlayAudioWithKey without a transform.
                            PlayAudioWithKey(sound);
                            wheelSoundPlayed = true;
                        }
                    }
                    else
                    {
                        wheelSoundPlayed = false;
                    }
                }
                
                if (wheelRigidbody2 != null && sound2 != null)
                {
                    int angle = Mathf.Abs((int)wheelRigidbody2.rotation % 360);
                    if (angle < 20 || angle > 340)
                    {
                        if (!additionWheelSoundPlayed)
                        {
                            PlayAudioWithKey(sound2);
                            additionWheelSoundPlayed = true;
                        }
                    }
                    else
                    {
                        additionWheelSoundPlayed = false;
                    }
                }
            }
            else
            {
                if (wheelRigidbody != null && sound != null)
                {
                    // Other types accept only folded angles below 20. A rotation of 350 folds to
                    // 350 and does not trigger, while -10 folds to 10 and does.
                    int angle = Mathf.Abs((int)wheelRigidbody.rotation % 360);
                    if (angle < 20)
                    {
                        if (!wheelSoundPlayed)
                        {
                            PlaySingleAudioWithKey(sound, wheelRigidbody.transform);
                            wheelSoundPlayed = true;
                        }
                    }
                    else
                    {
                        wheelSoundPlayed = false;
                    }
                }

                if (wheelRigidbody2 != null && sound2 != null)
                {
                    int angle = Mathf.Abs((int)wheelRigidbody2.rotation % 360);
                    if (angle < 20)
                    {
                        if (!additionWheelSoundPlayed)
                        {
                            PlaySingleAudioWithKey(sound2, wheelRigidbody2.transform);
                            additionWheelSoundPlayed = true;
                        }
                    }
                    else
                    {
                        additionWheelSoundPlayed = false;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Builds either a play or a stop action anchored on the air rotator's body, then applies it to
    /// the turbo key for the character type. Types not listed, such as GaleSoldier, get no turbo
    /// sound.
    /// </summary>
    private void MotorSound(bool play)
    {
        Action<string> act;
        if (play)
        {
            act = (string name) => PlaySingleAudioWithKey(name, AirRotator.rotateBody.transform);
        }
        else
        {
            act = (string name) => StopAudioWithKey(name, AirRotator.rotateBody.transform);
        }

        switch (CachedCharacter.MainRagdoll.CharacterRagdollType)
        {
            case CharacterRagdollType.Shopper:
            case CharacterRagdollType.Ahab:
            case CharacterRagdollType.LawnMower:
            case CharacterRagdollType.Graham:
            case CharacterRagdollType.Mario:
                act.Invoke("LawnmowerTurbo");
                break;

            case CharacterRagdollType.Pinky:
            case CharacterRagdollType.Neko:
            case CharacterRagdollType.Xellirics:
                act.Invoke("PinkyTurbo");
                break;

            case CharacterRagdollType.MiniRider:
            case CharacterRagdollType.LolPatrol:
                act.Invoke("RalfTurbo");
                break;

            case CharacterRagdollType.Couple:
            case CharacterRagdollType.Kim:
            case CharacterRagdollType.Terrance:
                act.Invoke("CoupleTurbo");
                break;

            case CharacterRagdollType.Overlord:
            case CharacterRagdollType.Terminator:
            case CharacterRagdollType.GhostRider:
                act.Invoke("TerminatorTurbo");
                break;
            
            case CharacterRagdollType.Varg:
            case CharacterRagdollType.WalterBlack:
            case CharacterRagdollType.Trump:
            case CharacterRagdollType.PupilMichael:
                act.Invoke("VargTurbo");
                break;
                
            case CharacterRagdollType.DocMorty:
                act.Invoke("UfoTurbo");
                break;

            case CharacterRagdollType.MrGorskiy:
                act.Invoke("MoonRoverAcc");
                break;
        }
    }

    /// <summary>
    /// Plays one of three damage sounds chosen by character type, with no transform anchor. It is
    /// called from CharacterPart_OnApplyDamage when health crosses a step.
    /// </summary>
    private void PlayVehicleDamageSound()
    {
        if (CachedCharacter != null)
        {
            switch (CachedCharacter.MainRagdoll.CharacterRagdollType)
            {
                case CharacterRagdollType.Hipster:
                case CharacterRagdollType.Daddy:
                case CharacterRagdollType.Mim:
                    PlaySingleAudioWithKey("HipsterBrakeTransport", null);
                    break;

                case CharacterRagdollType.CatLady:
                case CharacterRagdollType.Homeless:
                case CharacterRagdollType.Lefty:
                case CharacterRagdollType.KaceyTwitch:
                case CharacterRagdollType.Dracula:
                case CharacterRagdollType.BadGuys:
                case CharacterRagdollType.RaceRobot:
                case CharacterRagdollType.MiniRider:
                case CharacterRagdollType.LolPatrol:
                    PlaySingleAudioWithKey("HomelessBrakeTransport", null);
                    break;

                case CharacterRagdollType.Shopper:
                case CharacterRagdollType.Couple:
                case CharacterRagdollType.Kim:
                case CharacterRagdollType.Pinky:
                case CharacterRagdollType.Terrance:
                case CharacterRagdollType.Neko:
                case CharacterRagdollType.Ahab:
                case CharacterRagdollType.Overlord:
                case CharacterRagdollType.Varg:
                case CharacterRagdollType.WalterBlack:
                case CharacterRagdollType.LawnMower:
                case CharacterRagdollType.Terminator:
                case CharacterRagdollType.Xellirics:
                case CharacterRagdollType.GaleSoldier:
                case CharacterRagdollType.GhostRider:
                case CharacterRagdollType.Graham:
                case CharacterRagdollType.Mario:
                case CharacterRagdollType.MrGorskiy:
                case CharacterRagdollType.PupilMichael:
                    PlaySingleAudioWithKey("LawnmowerBrakeTransport", null);
                    break;
            }
        }
    }
    
    /// <summary>
    /// Detects wheelies. Nosemanual needs wheel 0 alone on the ground, spinning fast. Manual needs
    /// wheel 1 alone on the ground, spinning fast. Nothing is evaluated if either wheel lacks a
    /// Rigidbody2D.
    /// </summary>
    private void CheckWheelTricks()
    {
        Rigidbody2D rigidbody = groundColliders[0].GetComponent<Rigidbody2D>();
        Rigidbody2D rigidbody2 = groundColliders[1].GetComponent<Rigidbody2D>();

        if (rigidbody != null && rigidbody2 != null)
        {
            // Any intact non-wheel part touching the ground layer mask, or a bound ragdoll on the
            // ground, disqualifies both tricks.
            bool anyOtherPartInTheGround = false;
            for (int i = 0; i < partsList.Count; i++)
            {
                CharacterPart part = partsList[i];
                if (!part.IsDestroyed && part.PartType != CharacterPartType.Wheel)
                {
                    Collider2D collider0 = part.GetComponent<Collider2D>();
                    if (collider0 != null)
                    {
                        if (collider0.IsTouchingLayers((int)ground))
                        {
                            anyOtherPartInTheGround = true;
                            break;
                        }
                    }
                }
            }
            anyOtherPartInTheGround = anyOtherPartInTheGround || IsRagdollCollideTheGround;

            // True when the wheel both touches the ground and still has a Joint2D of any kind,
            // meaning it is attached and grounded.
            bool hasDistanceJoint = groundColliders[0].IsTouchingLayers((int)ground) && rigidbody.GetComponent<Joint2D>() != null;
            bool hasDistanceJoint2 = groundColliders[1].IsTouchingLayers((int)ground) && rigidbody2.GetComponent<Joint2D>() != null;
            
            // Nosemanual
            float maxSpeed = 0;
            float maxSpeed2 = 0;
            CircleCollider2D collider = groundColliders[0] as CircleCollider2D;
            CircleCollider2D collider2 = groundColliders[1] as CircleCollider2D;
            if (collider != null)
            {
                // The spin threshold scales inversely with radius: radius 0.4 needs more than 2000
                // degrees per second of angular velocity. A non-circle collider leaves the
                // threshold at 0, so any spin qualifies.
                maxSpeed = 800 / collider.radius;
            }

            if (collider2 != null)
            {
                maxSpeed2 = 800 / collider2.radius;
            }
            
            // A grounded wheel that fails the conditions stops the trick at once. A wheel off the
            // ground only counts down the grace counter, so brief bounces do not end the trick.
            if (hasDistanceJoint)
            {
                if (Mathf.Abs(rigidbody.angularVelocity) > maxSpeed && !hasDistanceJoint2 && !anyOtherPartInTheGround)
                {
                    TrickManager.Instance.RegisterTrick(TrickIdentifier.Nosemanual, CachedCharacter);
                    noManualTrickFrameCounter = WHEEL_TRICKS_DELAY_FRAMES;
                }
                else
                {
                    TrickManager.Instance.StopTrick(TrickIdentifier.Nosemanual, CachedCharacter);
                }
            }
            else
            {
                noManualTrickFrameCounter--;
                if (noManualTrickFrameCounter <= 0)
                {
                    TrickManager.Instance.StopTrick(TrickIdentifier.Nosemanual, CachedCharacter);
                }
            }

            // Manual
            if (hasDistanceJoint2)
            {
                if (Mathf.Abs(rigidbody2.angularVelocity) > maxSpeed2 && !hasDistanceJoint && !anyOtherPartInTheGround)
                {
                    TrickManager.Instance.RegisterTrick(TrickIdentifier.Manual, CachedCharacter);
                    manualTrickFrameCounter = WHEEL_TRICKS_DELAY_FRAMES;
                }
                else
                {
                    TrickManager.Instance.StopTrick(TrickIdentifier.Manual, CachedCharacter);
                }
            }
            else
            {
                manualTrickFrameCounter--;
                if (manualTrickFrameCounter <= 0)
                {
                    TrickManager.Instance.StopTrick(TrickIdentifier.Manual, CachedCharacter);
                }
            }
        }
    }

    /// <summary>
    /// Acts only for wheel parts when there are exactly two ground colliders. A wheel is matched by
    /// comparing the first Joint2D on its body with the destroyed one. Base handling always runs
    /// afterwards.
    /// </summary>
    protected override void CharacterPart_OnJointDestroyed(CharacterPart part, Joint2D destroyedJoint)
    {
        if (part.PartType == CharacterPartType.Wheel && groundColliders.Count == 2)
        {
            Rigidbody2D rigidbody = groundColliders[0].GetComponent<Rigidbody2D>();
            Rigidbody2D rigidbody2 = groundColliders[1].GetComponent<Rigidbody2D>();

            bool leftWheelHasJoint = rigidbody.GetComponent<Joint2D>() == destroyedJoint;
            bool rightWheelHasJoint = rigidbody2.GetComponent<Joint2D>() == destroyedJoint;

            // Registers OneWheel when exactly one of the two wheel checks matched the destroyed
            // joint.
            if (leftWheelHasJoint && !rightWheelHasJoint || !leftWheelHasJoint && rightWheelHasJoint)
            {
                TrickManager.Instance.RegisterTrick(TrickIdentifier.OneWheel, CachedCharacter);
            }

            // A wheel-break sound, chosen by character type, plays whenever either wheel's joint
            // was the one destroyed.
            if (leftWheelHasJoint || rightWheelHasJoint)
            {
                if (CachedCharacter != null)
                {
                    switch (CachedCharacter.MainRagdoll.CharacterRagdollType)
                    {
                        case CharacterRagdollType.CatLady:
                        case CharacterRagdollType.Homeless:
                        case CharacterRagdollType.Lefty:
                        case CharacterRagdollType.KaceyTwitch:
                        case CharacterRagdollType.Dracula:
                        case CharacterRagdollType.BadGuys:
                        case CharacterRagdollType.Graham:
                        case CharacterRagdollType.RaceRobot:
                        case CharacterRagdollType.MiniRider:
                        case CharacterRagdollType.Mario:
                        case CharacterRagdollType.LolPatrol:
                            PlayAudioWithKey("HomelessBrakeWheel");
                            break;

                        case CharacterRagdollType.Hipster:
                        case CharacterRagdollType.Daddy:
                        case CharacterRagdollType.Mim:
                            PlayAudioWithKey("HipsterBrakeWheel");
                            break;

                        case CharacterRagdollType.Shopper:
                        case CharacterRagdollType.Couple:
                        case CharacterRagdollType.Kim:
                        case CharacterRagdollType.Pinky:
                        case CharacterRagdollType.Terrance:
                        case CharacterRagdollType.Ahab:
                        case CharacterRagdollType.Overlord:
                        case CharacterRagdollType.Varg:
                        case CharacterRagdollType.WalterBlack:
                        case CharacterRagdollType.Neko:
                        case CharacterRagdollType.LawnMower:
                        case CharacterRagdollType.Terminator:
                        case CharacterRagdollType.Xellirics:
                        case CharacterRagdollType.GhostRider:
                        case CharacterRagdollType.MrGorskiy:
                        case CharacterRagdollType.PupilMichael:
                            PlayAudioWithKey("LawnmowerBrakeWheel");
                            break;
                    }
                }
            }
        }
        base.CharacterPart_OnJointDestroyed(part, destroyedJoint);
    }

    /// <summary>
    /// Before damage is applied, finds the 0.2-wide health step the current value sits in. If
    /// CharacterHealthProcent is 0.55, step 0.4 is chosen, because 0.55 - 0.4 = 0.15 falls in (0,
    /// 0.2]. The damage sound then plays only if the hit takes health to 0.4 or below. If health is
    /// already zero or less, no step matches and the threshold stays 0.
    /// </summary>
    protected override void CharacterPart_OnApplyDamage(Damage damage, CharacterPart part)
    {
        float checkBrakeTransport = 0;
        for (int i = 0; i <= 5; i++)
        {
            float breaksHealth = i * 0.2f;
            float currentHealth = CharacterHealthProcent - breaksHealth;
            if (currentHealth <= 0.2f && currentHealth > 0)
            {
                checkBrakeTransport = breaksHealth;
                break;
            }
        }
        
        base.CharacterPart_OnApplyDamage(damage, part);
        
        if (CharacterHealthProcent <= checkBrakeTransport)
        {
            PlayVehicleDamageSound();
        }
    }

    /// <summary>
    /// Stores the new control type, forwards it to the acceleration input, and gives the air
    /// rotator a zero-acceleration call with no direction.
    /// </summary>
    private void GameControlTypePopup_OnControlChange(ControlType controlType)
    {
        this.controlType = controlType;
        accelerationInput.ControlType = controlType;
        airRotator.ApplyAcceleration(RotateDirection.None, 0);
    }
}
