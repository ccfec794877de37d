using System;
using UnityEngine;

public class LevelCollisionListener : MonoBehaviour
{
	#region Variables
	private BoxCollider2D listenerCollider;
	#endregion

	#region Events
	public event Action<LevelCollisionListener, Collider2D> OnListenerEnter;
	public event Action<LevelCollisionListener, Collider2D> OnListenerExit;
	#endregion

	#region Properties
	public Rect ColliderRect
	{
		set
		{
			if (listenerCollider == null)
			{
				listenerCollider = gameObject.AddComponent<BoxCollider2D>();
				listenerCollider.isTrigger = true;
			}
			transform.position = value.center;
			listenerCollider.size = value.size;
		}
	}
	#endregion

	#region Unity messages
	private void OnTriggerEnter2D(Collider2D collider)
	{
		if (OnListenerEnter != null)
		{
			OnListenerEnter(this, collider);
		}
	}

	private void OnTriggerExit2D(Collider2D collider)
	{
		if (OnListenerExit != null)
		{
			OnListenerExit(this, collider);
		}
	}
	#endregion
}
