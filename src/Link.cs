using System;
using System.Collections.Generic;
using UnityEngine;

public abstract class Link : ObstacleBase
{
	[Serializable]
	public class LinkDesc
	{
		public string uid;
	}

	#region Variables
	[SerializeField]
	private LinkDesc linkDesc = new LinkDesc();

	protected ObstacleBase linkedObject;
	#endregion

	#region Properties
	public ObstacleBase LinkedObject
	{
		get { return linkedObject; }
	}
	#endregion

	#region Links
	public virtual bool LinkedObjects(List<ObstacleBase> levelObjects)
	{
		Guid uid;
		if (Guid.TryParse(linkDesc.uid, out uid))
		{
			linkedObject = levelObjects.Find((obj) => obj != null && obj.UID == uid);
		}
		return linkedObject != null;
	}

	public virtual void AddLinkedObject(ObstacleBase obj)
	{
		linkedObject = obj;
	}

	protected virtual void OnDrawGizmos()
	{
		if (linkedObject != null)
		{
			Gizmos.DrawLine(CachedTransform.position, linkedObject.CachedTransform.position);
		}
	}
	#endregion

	#region Serialization
	protected override void Deserialize(string jsonString)
	{
		linkDesc = JsonUtility.FromJson<LinkDesc>(jsonString);
	}

	protected override string Serialize()
	{
		linkDesc.uid = linkedObject != null ? linkedObject.UID.ToString() : string.Empty;
		return JsonUtility.ToJson(linkDesc);
	}
	#endregion
}
