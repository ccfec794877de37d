using System;
using System.Collections.Generic;
using UnityEngine;

public class TriggerZone : TriggerBase
{
	[Serializable]
	public class TriggerZoneDesc
	{
		public Vector2 size;
		public List<string> uids;
	}

	#region Variables
	[SerializeField]
	private BoxCollider2D zoneCollider;
	[SerializeField]
	private TriggerZoneDesc zoneDesc = new TriggerZoneDesc();

	private int partsInZone;
	#endregion

	#region Physics messages
	public override void OnTriggerEnter2D(Collider2D collider)
	{
		if (collider.GetComponent<CharacterPart>() != null && partsInZone++ == 0)
		{
			EnableTrigger();
		}
	}

	public override void OnTriggerExit2D(Collider2D collider)
	{
		if (collider.GetComponent<CharacterPart>() != null && partsInZone > 0 && --partsInZone == 0)
		{
			DisableTrigger();
		}
	}
	#endregion

	#region Serialization
	protected override void Deserialize(string jsonString)
	{
		zoneDesc = JsonUtility.FromJson<TriggerZoneDesc>(jsonString);
		zoneCollider.size = zoneDesc.size;
		SerializedUIDs = zoneDesc.uids.ConvertAll((uid) => new Guid(uid));
	}

	protected override string Serialize()
	{
		zoneDesc.size = zoneCollider.size;
		zoneDesc.uids = linkedObjects.ConvertAll((obj) => obj.UID.ToString());
		return JsonUtility.ToJson(zoneDesc);
	}
	#endregion
}
