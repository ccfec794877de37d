/*
 * Lets a 2D physics joint report and force its own breaking. When Unity calls OnJointBreak2D for
 * the watched joint while listening is on, a BreakJointEventData record with the record object's
 * identifier and the joint identifier is raised on the static event. The per-instance event fires
 * on every call. BreakJoint zeroes the joint's break limits and starts a coroutine that nudges the
 * body and then restores a body type.
 */
using System.Collections;
using UnityEngine;
using System.Runtime.InteropServices;

[StructLayout(LayoutKind.Sequential, Pack = 1)]
public class BreakJointEventData : RecordingEventData
{    
    /// <summary>
    /// Packed as a fixed 64-character inline string to fit the sequential, one-byte-packed layout.
    /// </summary>
    [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 64)]
    public string jointIdentifier;
}

public class JointHandler : MonoBehaviour
{
    [SerializeField]
    private Joint2D joint;
    [SerializeField]
    private string identifier;

    private RecordObjectBase recordObject;
    private bool isEventListening;
    /// <summary>
    /// A value of -1 means the hash is not computed yet. Once cached, later Identifier changes do
    /// not update it.
    /// </summary>
    private int hashCode = -1;

    public static event System.Action<JointHandler, BreakJointEventData> OnJointBreak;

    public event System.Action<JointHandler> OnJointHandlerBreak;

    public Joint2D Joint
    {
        get { return joint; }
        set { joint = value; }
    }

    public int HashCode
    {
        get
        {
            if (hashCode == -1)
            {
                hashCode = identifier.GetHashCode();
            }
            return hashCode;
        }
    }

    public string Identifier
    {
        get { return identifier; }
        set { identifier = value; }
    }

    public RecordObjectBase RecordObject
    {
        // Looked up once on first use, then reused.
        get { return recordObject != null ? recordObject : recordObject = this.GetComponent<RecordObjectBase>(); }
    }

    public bool IsEventListening
    {
        get { return isEventListening; }
        set { isEventListening = value; }
    }

    private void OnJointBreak2D(Joint2D breakJoint)
    {        
        if (isEventListening)
        {
            if (joint == breakJoint)
            {
                if (JointHandler.OnJointBreak != null)
                {
                    var data = new BreakJointEventData();
                    data.objectIdentifier = this.RecordObject.ObjectIdentifier;
                    // The time is left at 0 here.
                    data.eventTime = 0f;
                    data.jointIdentifier = identifier;
                    JointHandler.OnJointBreak(this, data);
                }
            }
        }

        // This runs for any broken joint, even when listening is off or the joint is not this
        // handler's.
        if (this.OnJointHandlerBreak != null)
            this.OnJointHandlerBreak(this);
    }

    public void BreakJoint()
    {
        if (joint != null)
        {
            // With both limits at 0, almost any load exceeds them, so the joint breaks on a coming
            // physics step.
            joint.breakForce = 0;
            joint.breakTorque = 0;

            if (joint != null)
            {
                Rigidbody2D body = joint.gameObject.GetComponent<Rigidbody2D>();
                if (body != null)
                {
                    // Dynamic lets the torque and impulse in ChangeBodyType move the body.
                    body.bodyType = RigidbodyType2D.Dynamic;
                    IEnumerator itr = ChangeBodyType(body, RigidbodyType2D.Kinematic);
                    StartCoroutine(itr);
                }
            }
        }
    }

    private IEnumerator ChangeBodyType(Rigidbody2D body, RigidbodyType2D type)
    {
        // This waits one physics step so the push happens after the break step.
        yield return new WaitForFixedUpdate();
        if (body != null)
        {
           body.AddTorque(5);
           body.AddForce(Vector2.up, ForceMode2D.Impulse);
            
        }
        yield return new WaitForEndOfFrame();
        yield return new WaitForFixedUpdate();
        if (body != null)
        {            
            // After another frame and physics step, the body is set to the type passed in, which
            // is Kinematic from BreakJoint.
            body.bodyType = type;
        }
    }
}
