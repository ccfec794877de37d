using System;
using UnityEngine;

public class Stone : ObstacleBase
{
	[Serializable]
	public class StoneDesc
	{
		public float mass = 1.0f;
		public bool isKinematic;
	}

	#region Variables
	[SerializeField]
	private StoneDesc stoneDesc = new StoneDesc();
	#endregion

	#region Serialization
	protected override void Deserialize(string jsonString)
	{
		stoneDesc = JsonUtility.FromJson<StoneDesc>(jsonString);
		Rigidbody2D body;
		if (TryGetBaseRigidBody(out body))
		{
			body.mass = stoneDesc.mass;
			body.isKinematic = stoneDesc.isKinematic;
		}
	}

	protected override string Serialize()
	{
		return JsonUtility.ToJson(stoneDesc);
	}
	#endregion
}
