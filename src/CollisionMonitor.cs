/*
 * Relays the 2D collision and trigger callbacks of the collider it sits on to an ObstacleBase, so
 * an obstacle can react to contacts on other objects.
 */
using UnityEngine;

public class CollisionMonitor : MonoBehaviour
{
	[SerializeField]
	private ObstacleBase parent;

	private ObstacleBase cachedParent;

	/// <summary>
	/// Falls back to the serialized parent whenever no override is cached; the setter ignores null,
	/// so a set value can't be cleared through it.
	/// </summary>
	public ObstacleBase Parent
	{
		get
		{
			if (cachedParent == null)
			{
				cachedParent = parent;
			}
			return cachedParent;
		}
		set
		{
			if (Parent != value && value != null)
			{
				cachedParent = value;
			}
		}
	}

	private void OnCollisionEnter2D(Collision2D collision)
	{
		if (Parent != null)
		{
			Parent.OnCollisionEnter2D(collision);
		}
	}

	private void OnCollisionExit2D(Collision2D collision)
	{
		if (Parent != null)
		{
			Parent.OnCollisionExit2D(collision);
		}
	}

	private void OnTriggerEnter2D(Collider2D collider)
	{
		if (Parent != null)
		{
			Parent.OnTriggerEnter2D(collider);
		}
	}

	private void OnTriggerExit2D(Collider2D collider)
	{
		if (Parent != null)
		{
			Parent.OnTriggerExit2D(collider);
		}
	}
}
