/*
 * Builds and drives one leaf of a gate: a tk2d sprite strip made of side, central, mechanism and
 * holder parts, a box collider and a hinge joint. ResizeDoor stretches the central sprite to fit a
 * requested length, lays the parts out end to end, fits the collider and then calls
 * UpdateJointAnchors to move the hinge to the mechanism. OpenDoor and CloseDoor make the body
 * dynamic or drive it through the hinge motor. The sign of the motor speed depends on whether the
 * door is the left or right leaf.
 */
using UnityEngine;

/// <summary>
/// класс отвечающий за створку врат
/// </summary>
public class GatesDoor : MonoBehaviour
{

    #region enums

    public enum DoorType
    {
        Left,
        Right
    }

    #endregion

    #region constants

    /// <summary>
    /// The torque cap is very large, so the motor holds its speed against almost any load on the
    /// door.
    /// </summary>
    private const float DEFAULT_MOTOR_TORQUE = 1000000f;

    #endregion

    #region constant, fields

    /// <summary>
    /// выбираем тип двери (левая или правая)
    /// </summary>
    [SerializeField]
    private DoorType doorType;

    /// <summary>
    /// спрайт боковой части
    /// </summary>
    [SerializeField]
    private tk2dSprite sidePart;

    /// <summary>
    /// спрайт центра
    /// </summary>
    [SerializeField]
    private tk2dSprite centralPart;

    /// <summary>
    /// спрайт механизма
    /// </summary>
    [SerializeField]
    private tk2dSprite mechanismPart;

    /// <summary>
    /// спрайт крепления
    /// </summary>
    [SerializeField]
    private tk2dSprite holderPart;

    /// <summary>
    /// коллайдер центральной части
    /// </summary>
    [SerializeField]
    private BoxCollider2D centralPartCollider;

    /// <summary>
    /// хинджоинт
    /// </summary>
    [SerializeField]
    private HingeJoint2D hingeJoint;

    /// <summary>
    /// rigidbody двери
    /// </summary>
    [SerializeField]
    private Rigidbody2D doorBody;

    /// <summary>
    /// повернута ли створка
    /// </summary>
    [SerializeField]
    private bool isFlipped;

    #endregion

    #region fields

    private bool isKinematicDoor;

    /// <summary>
    /// These 50-unit defaults apply until Gates.Init overwrites them.
    /// </summary>
    private float openSpeed = 50f;

    private float closeSpeed = 50f;

    #endregion

    #region properties

    public Rigidbody2D DoorBody
    {
        get { return doorBody; }
    }

    /// <summary>
    /// Speed of opening  
    /// </summary>
    public float OpenSpeed
    {
        get { return openSpeed; }
        set { openSpeed = value; }
    }

    /// <summary>
    /// Speed of closing
    /// </summary>
    public float CloseSpeed
    {
        get { return closeSpeed; }
        set { closeSpeed = value; }
    }

    /// <summary>
    /// is door kinematic
    /// </summary>
    public bool IsKinematicDoor {
        get { return isKinematicDoor; }
        set { isKinematicDoor = value; }
    }

    public float Mass
    {
        get { return doorBody.mass; }

        set { doorBody.mass = value; }
    }

    #endregion

    #region methods

    /// <summary>
    /// Метод, регулирующий длину створки
    /// </summary>
    public void ResizeDoor(float length)
    {
        // The sprite is first set to a known 0.01 scale so its measured width can serve as a
        // reference for the scale computed below.
        centralPart.scale = new Vector3(0.01f, 0.01f);
        Vector2 centralPartDefaultSize = centralPart.GetUntrimmedBounds().size;

        float centralPartFinalSize = length - mechanismPart.GetUntrimmedBounds().size.x - sidePart.GetUntrimmedBounds().size.x;
        // For example, length 3 with a 0.5 mechanism and a 0.3 side leaves 2.2 for the centre; if
        // the centre measured 1.1 at scale 0.01, the new scale is 2.2 / 1.1 * 0.01 = 0.02.
        float centralPartFinalScale = centralPartFinalSize / centralPartDefaultSize.x * 0.01f;
        // The negative X scale flips the central sprite horizontally while keeping its width.
        centralPart.scale = new Vector3(-centralPartFinalScale, 0.01f);

        //выстраиваем спрайты и задаём позицию хинджоинта
        sidePart.transform.localPosition = new Vector3(sidePart.GetUntrimmedBounds().size.x * 0.5f, 0);
        centralPart.transform.localPosition = new Vector3(centralPartFinalSize + sidePart.GetUntrimmedBounds().size.x * 1, 0);
        mechanismPart.transform.localPosition = new Vector3(centralPart.transform.localPosition.x + mechanismPart.GetUntrimmedBounds().size.x * 0.5f, 0);
        holderPart.transform.localPosition = new Vector3(holderPart.GetUntrimmedBounds().size.x * 0.5f + mechanismPart.GetUntrimmedBounds().size.x * 0.5f, 0);

        // The collider spans the centre, half the side, the full mechanism and the holder, so it
        // covers the whole visible leaf.
        Vector2 centralPartColliderSize = new Vector2(centralPartFinalSize + sidePart.GetUntrimmedBounds().size.x * 0.5f + mechanismPart.GetUntrimmedBounds().size.x + holderPart.GetUntrimmedBounds().size.x, centralPart.GetUntrimmedBounds().size.y);
        centralPartCollider.size = centralPartColliderSize;
        centralPartCollider.offset = new Vector2(centralPartColliderSize.x * 0.5f + sidePart.GetUntrimmedBounds().size.x * 0.5f, 0);

        // The anchor is computed before the centre is stretched below, so the extra overlap does
        // not shift the hinge.
        UpdateJointAnchors();

        //для того, чтобы закрывались ворота
        float backDistance = holderPart.GetUntrimmedBounds().size.x * 0.33f;
        // The overlap is 33% of the holder width; the centre moves by half of it and its scale
        // grows by overlap divided by its current width, so the centre reaches toward the holder.
        centralPart.transform.localPosition += new Vector3(backDistance * 0.5f, 0);
        centralPart.scale = Vector3.Scale(centralPart.scale, new Vector3(1 + backDistance / centralPart.GetUntrimmedBounds().size.x, 1));
    }

    public void OpenDoor()
    {
        // The body always becomes dynamic here, so the door responds to physics even when no motor
        // is used.
        doorBody.isKinematic = false;
        if (isKinematicDoor) {
            hingeJoint.useMotor = true;
            JointMotor2D motor = new JointMotor2D();
            // Left and right leaves get opposite motor signs so they swing in mirrored directions;
            // CloseDoor uses the reverse signs.
            motor.motorSpeed = doorType == DoorType.Left ? OpenSpeed : -OpenSpeed;
            motor.maxMotorTorque = DEFAULT_MOTOR_TORQUE;
            hingeJoint.motor = motor;
        }
        else {
            // Without the motor the hinge turns freely, so the door opens only by being pushed or
            // pulled by physics.
            hingeJoint.useMotor = false;
        }
    }

    public void CloseDoor()
    {
        // Closing always uses the motor, whatever isKinematicDoor says, and does not change the
        // body's kinematic flag.
        hingeJoint.useMotor = true;
        JointMotor2D motor = new JointMotor2D();
        motor.motorSpeed = doorType == DoorType.Left ? -CloseSpeed : CloseSpeed;
        motor.maxMotorTorque = DEFAULT_MOTOR_TORQUE;
        hingeJoint.motor = motor;
    }

    public void SetGravityScale(float gravityScale)
    {
        doorBody.gravityScale = gravityScale;
    }

    public void UpdateJointAnchors()
    {
        float xOffset = 0;
        if (isFlipped) {
            xOffset = mechanismPart.GetUntrimmedBounds().size.x + centralPart.GetUntrimmedBounds().size.x * 2 + sidePart.GetUntrimmedBounds().size.x * 2;
        }
        else {
            xOffset = -holderPart.GetUntrimmedBounds().size.x - mechanismPart.GetUntrimmedBounds().size.x;
        }

        // The anchor is placed at the mechanism, measured relative to the holder and corrected by
        // the flip-dependent offset; Y follows the mechanism's height.
        hingeJoint.anchor = new Vector2(mechanismPart.transform.localPosition.x - holderPart.transform.localPosition.x - xOffset, 
        mechanismPart.transform.localPosition.y);
        JointAngleLimits2D jointLimit = hingeJoint.limits;
        // The limits are shifted by the current joint angle, so they stay relative to the leaf's
        // present pose; each call adds the angle again.
        jointLimit.max += hingeJoint.jointAngle;
        jointLimit.min += hingeJoint.jointAngle;
        hingeJoint.limits = jointLimit;    
    }

    #endregion
}
