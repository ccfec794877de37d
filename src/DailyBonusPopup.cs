/*
 * Popup type that declares no members of its own, so all its behaviour comes from GUIPopup.
 */
using UnityEngine;

public class DailyBonusPopup : GUIPopup
{
	#region ================= PUBLIC PROPERTIES
	#endregion
	#region ================= SERIALIZED FIELDS
	#endregion
	#region ================= NON-SERIALIZED FIELDS

	#endregion
	#region ================= PROPERTIES
	#endregion
	#region ================= METHODS
	#endregion
}
