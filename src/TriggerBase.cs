using System;
using System.Collections.Generic;

public abstract class TriggerBase : ObstacleBase
{
	#region Variables
	protected List<ObstacleBase> linkedObjects = new List<ObstacleBase>();
	protected bool isTriggered;
	private List<Guid> serializedUIDs = new List<Guid>();
	#endregion

	#region Properties
	public List<ObstacleBase> LinkedObjects
	{
		get { return linkedObjects; }
	}

	public List<Guid> SerializedUIDs
	{
		get { return serializedUIDs; }
		set { serializedUIDs = value; }
	}
	#endregion

	#region Links
	public void ClearLinkedObjects()
	{
		linkedObjects.Clear();
	}

	public virtual void AddLinkedObject(ObstacleBase obj)
	{
		if (obj != null && !linkedObjects.Contains(obj))
		{
			linkedObjects.Add(obj);
		}
	}
	#endregion

	#region Trigger
	public virtual void EnableTrigger()
	{
		if (!isTriggered)
		{
			isTriggered = true;
			linkedObjects.ForEach((obj) => { var target = obj as ITriggerable; if (target != null) target.TriggerEnter(); });
		}
	}

	public virtual void DisableTrigger()
	{
		if (isTriggered)
		{
			isTriggered = false;
			linkedObjects.ForEach((obj) => { var target = obj as ITriggerable; if (target != null) target.TriggerExit(); });
		}
	}
	#endregion
}
