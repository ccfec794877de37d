using System;
using UnityEngine;

public class BezierPlatform : ObstacleBase
{
	[Serializable]
	public class BezierPlatformDesc
	{
		public Vector2[] points;
		public int segments = 16;
		public float depth = 1.0f;
	}

	#region Variables
	[SerializeField]
	private PolygonCollider2D platformCollider;
	[SerializeField]
	private BezierPlatformDesc platformDesc = new BezierPlatformDesc();
	#endregion

	#region Serialization
	protected override void Deserialize(string jsonString)
	{
		platformDesc = JsonUtility.FromJson<BezierPlatformDesc>(jsonString);
		int count = Mathf.Max(platformDesc.segments, 1);
		Vector2[] path = new Vector2[count + 3];
		for (int i = 0; i <= count; i++)
		{
			path[i] = Bezier2D.Evaluate((float)i / count, platformDesc.points);
		}
		path[count + 1] = path[count] + Vector2.down * platformDesc.depth;
		path[count + 2] = path[0] + Vector2.down * platformDesc.depth;
		platformCollider.SetPath(0, path);
	}

	protected override string Serialize()
	{
		return JsonUtility.ToJson(platformDesc);
	}
	#endregion
}
