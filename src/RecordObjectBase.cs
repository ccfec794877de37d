using UnityEngine;

// An object of a character that records and replays: known by its identifier (default: its name).
public class RecordObjectBase : MonoBehaviour
{
	#region Variables
	[SerializeField] private string objectIdentifier;

	private int hashCode;
	#endregion

	#region Properties
	public string ObjectIdentifier
	{
		get { return string.IsNullOrEmpty(objectIdentifier) ? name : objectIdentifier; }
		set { objectIdentifier = value; hashCode = 0; }
	}

	public int HashCode { get { return hashCode != 0 ? hashCode : hashCode = ObjectIdentifier.GetHashCode(); } }
	#endregion
}
