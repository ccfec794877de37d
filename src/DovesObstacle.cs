/*
 * Spawns a flock of doves the first time its trigger is entered and then moves them every frame. A
 * percentage roll decides whether the flock appears at all. Spawned doves are scattered around the
 * obstacle, given random sizes and speeds, and all fly in the shared direction. Each dove removes
 * itself through its event when it collides, and the settings are stored as a JSON description.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class DovesObstacle : ObstacleBase, ITriggerable
{
	[Serializable]
	public class DovesObstacleDescription
	{
		public int dovesCount;

		public float dovesSpeedMin;

		public float dovesSpeedMax;

		public Vector3 dovesCreatePosition;

		public Vector3 flyDirection;

		public float createRadius;

		public float doveSizeMinCoeff;

		public float doveSizeMaxCoeff;

		public int createPercent;
	}

	private const string PREFAB_NAME = "DovesObstacle";

	[SerializeField]
	private DovesObstacleDescription description;

	[SerializeField]
	private Dove dovePrefab;

	/// <summary>
	/// Set before the chance roll, so a failed roll is never retried.
	/// </summary>
	private bool isDovesCreated;

	private List<Dove> doves = new List<Dove>();

	public override string PrefabName
	{
		get
		{
			return "DovesObstacle";
		}
	}

	public int CreatePercent
	{
		get
		{
			return description.createPercent;
		}
		set
		{
			// Accepts only values from 1 to 100.
			if (description.createPercent != value && value > 0 && value <= 100)
			{
				description.createPercent = value;
			}
		}
	}

	public int DovesCount
	{
		get
		{
			return description.dovesCount;
		}
		set
		{
			if (description.dovesCount != value && value > 0)
			{
				description.dovesCount = value;
			}
		}
	}

	public float DoveSizeMaxCoeff
	{
		get
		{
			return description.doveSizeMaxCoeff;
		}
		set
		{
			if (description.doveSizeMaxCoeff != value && value > 0f)
			{
				description.doveSizeMaxCoeff = value;
			}
		}
	}

	public float DoveSizeMinCoeff
	{
		get
		{
			return description.doveSizeMinCoeff;
		}
		set
		{
			if (description.doveSizeMinCoeff != value && value > 0f)
			{
				description.doveSizeMinCoeff = value;
			}
		}
	}

	public float CreateRadius
	{
		get
		{
			return description.createRadius;
		}
		set
		{
			if (description.createRadius != value && value > 0f)
			{
				description.createRadius = value;
			}
		}
	}

	public Vector3 FlyDirection
	{
		get
		{
			// Always normalized on read; zero vectors are rejected on write.
			return description.flyDirection.normalized;
		}
		set
		{
			if (description.flyDirection != value && value != Vector3.zero)
			{
				description.flyDirection = value;
			}
		}
	}

	public float DovesSpeedMin
	{
		get
		{
			return description.dovesSpeedMin;
		}
		set
		{
			if (description.dovesSpeedMin != value && value > 0f)
			{
				description.dovesSpeedMin = value;
			}
		}
	}

	public float DovesSpeedMax
	{
		get
		{
			return description.dovesSpeedMax;
		}
		set
		{
			if (description.dovesSpeedMax != value && value > 0f)
			{
				description.dovesSpeedMax = value;
			}
		}
	}

	public void TriggerEnter()
	{
		if (!isDovesCreated)
		{
			isDovesCreated = true;
			// Range(0, 100) yields 0 to 99, so CreatePercent 100 always spawns and 30 spawns about
			// 30% of the time.
			if (UnityEngine.Random.Range(0, 100) < CreatePercent)
			{
				CreateDoves();
				SingletonMonoBehaviour<AudioManager>.Instance.PlayAudioWithKey("PigeonMove", SoundsManager.GetCurrentAudioListener().transform);
			}
		}
	}

	public void TriggerExit()
	{
	}

	public override void UpdateObject(float deltaTime)
	{
		for (int i = 0; i < doves.Count; i++)
		{
			doves[i].UpdateDove(deltaTime);
		}
	}

	private void CreateDoves()
	{
		// Clears doves from any earlier spawn before building the new set.
		StuffUtility.DestroyAllChildren<Dove>(CachedTransform);
		doves.Clear();
		if (dovePrefab != null)
		{
			// Doves sit on evenly spaced angles: 4 doves get 0, 90, 180 and 270 degrees.
			float angleStep = 360f / DovesCount;
			float angle = 0f;
			for (int i = 0; i < DovesCount; i++)
			{
				Dove dove = UnityEngine.Object.Instantiate(dovePrefab);
				if (dove)
				{
					dove.CachedTransform.SetParent(CachedTransform);
					dove.CachedTransform.position = PosWithAngle(CachedTransform.position, angle);
					// Size is set before Init because Init uses it to mirror the bird.
					dove.Size = UnityEngine.Random.Range(DoveSizeMinCoeff, DoveSizeMaxCoeff);
					// Sorting order follows the spawn index so overlapping doves draw in a fixed
					// order.
					dove.SortingOrder = i;
					dove.OnDoveTriggerEnter += Dove_OnDoveTriggerEnter;
					dove.SetAnimation(Dove.DoveAnimationType.Fly);
					dove.Init(FlyDirection, UnityEngine.Random.Range(DovesSpeedMin, DovesSpeedMax));
					doves.Add(dove);
				}
				angle += angleStep;
			}
		}
	}

	protected override void Deserialize(string jsonString)
	{
		DovesObstacleDescription dovesObstacleDescription = JsonUtility.FromJson<DovesObstacleDescription>(jsonString);
		description = dovesObstacleDescription;
	}

	protected override string Serialize()
	{
		return JsonUtility.ToJson(description);
	}

	private Vector3 PosWithAngle(Vector3 center, float angle)
	{
		// Cubing a uniform random value biases positions toward the centre: a roll of 0.5 places
		// the dove at 0.125 × CreateRadius.
		return center + new Vector3(Mathf.Cos(angle * Mathf.Deg2Rad), Mathf.Sin(angle * Mathf.Deg2Rad)) * CreateRadius * Mathf.Pow(UnityEngine.Random.Range(0f, 1f), 3f);
	}

	private void Dove_OnDoveTriggerEnter(Dove dove)
	{
		// Only doves still tracked are destroyed, so a second collision report for the same dove
		// does nothing.
		if (dove && doves.Contains(dove))
		{
			doves.Remove(dove);
			UnityEngine.Object.Destroy(dove.gameObject);
			dove = null;
		}
	}
}
