using UnityEngine;

// Fixes (or frees) the connected anchors of every joint under an object, e.g. before it is flipped.
public class AnchorJointScript : MonoBehaviour
{
	#region Public methods
	public static void EditAnchorsWithParent(GameObject parent, bool fix)
	{
		foreach (AnchoredJoint2D joint in parent.GetComponentsInChildren<AnchoredJoint2D>(true))
		{
			if (fix)
			{
				joint.connectedAnchor = joint.connectedAnchor;
			}
			joint.autoConfigureConnectedAnchor = !fix;
		}
	}
	#endregion
}
