/*
 * Defines a polygon area that slows game time. When a character's FollowRigid body enters,
 * GameManager's time scale is set to SlomoValue, and it is reset on exit. The polygon is path 0 of
 * the PolygonCollider2D; the point methods edit that path, and Serialize copies it into the
 * description before writing JSON.
 */
using UnityEngine;
using System;
using LevelEditor;

public class SlomoZone : ObstacleBase
{
	private const string PREFAB_NAME = "SlomoZone"; 
	public override string PrefabName { get { return PREFAB_NAME; } }
	
	[Serializable]
	public class SlomoZoneDescription
	{
		public float slomoValue;
		public Vector2[] colliderPoints;
	}

	[SerializeField]
	private PolygonCollider2D zoneCollider; 

	[SerializeField]
	private SlomoZoneDescription description = new SlomoZoneDescription();

	public float SlomoValue 
	{
		get { return description.slomoValue; }
		set 
		{
			if (description.slomoValue != value) 
			{
				// The stored value has a floor of 0.1. The inequality tests the raw value, so
				// setting 0.05 stores 0.1.
				description.slomoValue = Mathf.Max(0.1f, value);
			}

		}
	}

	private void OnDrawGizmos() 
	{
		Gizmos.color = Color.black;
		Vector2[] points = GetZonePoints();
		for (int i=1; i<points.Length; ++i) 
		{
			// Edges join consecutive points, and the next line closes the polygon. Only the
			// position is added, so the object's rotation and scale are not shown.
			Gizmos.DrawLine(CachedTransform.position + points[i].ToVector3(), CachedTransform.position + points[i - 1].ToVector3());
		}
		Gizmos.DrawLine(CachedTransform.position + points[0].ToVector3(), CachedTransform.position + points[points.Length - 1].ToVector3());
	}
	
	public override void OnTriggerEnter2D (Collider2D collider)
	{
		if (collider.attachedRigidbody) 
		{
			Character characterComponent = collider.gameObject.GetComponentInParent<Character>();
			// Matching FollowRigid makes just that one body of the character count, so its other
			// parts crossing the edge don't fire this again.
			if (characterComponent && characterComponent.FollowRigid == collider.attachedRigidbody) 
			{
				SingletonMonoBehaviour<GameManager>.Instance.SetTimeScaleImmediate(SlomoValue);
			}
		}
	}

	public override void OnTriggerExit2D (Collider2D collider)
	{
		if (collider.attachedRigidbody) 
		{
			Character characterComponent = collider.gameObject.GetComponentInParent<Character>();
			if (characterComponent && characterComponent.FollowRigid == collider.attachedRigidbody )
			{
				SingletonMonoBehaviour<GameManager>.Instance.ResetTimeScale();
			}
		}
	}
	#region Collider2D point methods	
	public Vector2[] GetZonePoints() 
	{
		return zoneCollider.GetPath(0);
	}
	public void SetZonePoints(Vector2[] points) 
	{
		zoneCollider.SetPath(0, points);
	}
	public void AddPoint() 
	{
		Vector2[] points = GetZonePoints();
		Vector2[] newPoints = new Vector2[points.Length + 1];
		Array.Copy(points, newPoints, points.Length);
		// Appends the midpoint of the closing edge. For (0,0),(2,0),(2,2) the new point is (1,1).
		newPoints[newPoints.Length - 1] = (points[0] + points[points.Length - 1])*0.5f;
		SetZonePoints(newPoints);
	}
	#endregion


	#region Serialization/Deserialization
	protected override void Deserialize (string jsonString)
	{
		SlomoZoneDescription tempDescription = JsonUtility.FromJson<SlomoZoneDescription>(jsonString);
		// Goes through the setter so the 0.1 floor applies. The points go straight into the
		// collider and only reach the description on the next Serialize.
		SlomoValue = tempDescription.slomoValue;
		zoneCollider.SetPath(0, tempDescription.colliderPoints);
	}
	
	protected override string Serialize ()
	{
		description.colliderPoints = zoneCollider.GetPath(0);
		return JsonUtility.ToJson(description);
	}
	#endregion
}
