/*
 * A multiplayer geyser driven by an externally supplied shared time instead of its own clock. Init
 * selects the water or fire sprites, particles and audio keys from Type. It then builds a Timer
 * spanning LoopDelay + PlayTime with events that start the idle effect, turn the jet on, and turn
 * it off TURN_OFF_DELAY before the span ends. While the jet is on, UpdateObject pushes overlapping
 * bodies outward with distance falloff and either sets character parts on fire or puts them out.
 * Trigger enter and exit only decide whether sounds are played.
 */
using UnityEngine;

public class MultiplayerGeizer : ObstacleBase, IMultiplayerObstacle
{
	#region Description
	[System.Serializable]
	public enum GeyzerType
	{
		Water,
		Fire
	}

	[System.Serializable]
	public class MultiplayerGeizerDescription
	{
		#region Fields

		public float playTime;
		public float geizerForce;
		public float geizerRadius;
		public float triggerRadius;
		public float startDelay;
		public float loopDelay;
		public float preExplodeSystemDelay;
		/// <summary>
		/// Stored as an int and cast to GeyzerType, where Water is 0 and Fire is 1.
		/// </summary>
		public int type;
		#endregion
	}

	#endregion
	#region Fields
	/// <summary>
	/// OverlapCollider fills at most this many entries, so further overlaps in the same frame are
	/// ignored.
	/// </summary>
	private const int MAX_COLLIDER_COUNT = 30;
	/// <summary>
	/// The push stops this many seconds before the end of the LoopDelay + PlayTime span.
	/// </summary>
	private const float TURN_OFF_DELAY = 0.3f;
	private const string PREFAB_NAME = "MultiplayerGeizer";
	public const string PREEXPLOSION_SYSTEM_ACTION_KEY = "PreExplodeSystem";
	public const string PRETURN_OFF_SYSTEM_ACTION_KEY = "PreTurnOffSystem";
	private const string PLAY_TIME_KEY = "OnPlayTime";
	private const string LOOP_FINISH_KEY = "OnLoopFinish";

	private string audioKeyGeizerLoop = string.Empty;
	private string audioKeyGeizer = string.Empty;

	[SerializeField]
	private MultiplayerGeizerDescription description;

	[SerializeField]
	private ParticleSystemHandler geizerWaterSystem;

	[SerializeField]
	private ParticleSystemHandler geizerFireSystem;

	[SerializeField]
	private ParticleSystemHandler idleWaterSystem;

	[SerializeField]
	private ParticleSystemHandler idleFireSystem;

	[SerializeField]
	private tk2dSprite fireGeizerFront;

	[SerializeField]
	private tk2dSprite fireGeizerBack;

	[SerializeField]
	private tk2dSprite waterGeizerBase;

	[SerializeField]
	private CircleCollider2D soundTriggeredCollider;

	private ParticleSystemHandler idleParticleEffect;
	private ParticleSystemHandler geyzerParticleSystem;
	private Collider2D[] overlapColliders;
	private ContactFilter2D filter;
	/// <summary>
	/// Set by the LOOP_FINISH event and cleared by the pre-turn-off event; it gates all pushing and
	/// fire handling in UpdateObject.
	/// </summary>
	private bool isGeizerOn;
	/// <summary>
	/// A single flag rather than a count, shared by all character parts.
	/// </summary>
	private bool isSoundTriggered;
	private Timer geizerTimer;
	#endregion

	#region Properties

	public override string PrefabName
	{
		get
		{
			return PREFAB_NAME;
		}
	}

	public float TriggerRadius
	{
		get { return description.triggerRadius; }
		set
		{
			if (description.triggerRadius != value)
			{
				description.triggerRadius = value;
			}
		}
	}

	public float GeizerForce
	{
		get { return description.geizerForce; }
		set
		{
			if (description.geizerForce != value)
			{
				description.geizerForce = value;
			}
		}
	}

	public float GeizerRadius
	{
		get { return description.geizerRadius; }
		set
		{
			if (description.geizerRadius != value)
			{
				description.geizerRadius = value;
			}
		}
	}

	public float PlayTime
	{
		get { return description.playTime; }
		set
		{
			if (description.playTime != value)
			{
				description.playTime = value;
			}
		}
	}

	public float LoopDelay
	{
		get { return description.loopDelay; }
		set
		{
			if (description.loopDelay != value)
			{
				description.loopDelay = value;
			}
		}
	}

	public float StartDelay
	{
		get { return description.startDelay; }
		set
		{
			if (description.startDelay != value)
			{
				description.startDelay = value;
			}
		}
	}

	public float PreExplodeSystemDelay
	{
		get { return description.preExplodeSystemDelay; }
		set
		{
			if (description.preExplodeSystemDelay != value)
			{
				description.preExplodeSystemDelay = value;
			}
		}
	}

	public GeyzerType Type
	{
		get { return (GeyzerType)description.type; }
		set
		{
			if (description.type != (int)value)
			{
				description.type = (int)value;
			}
		}
	}
	#endregion

	#region Public functions

	/// <summary>
	/// Does nothing until the shared time passes StartDelay; afterwards the timer gets time minus
	/// StartDelay, so with StartDelay 2 and time 5 it receives 3.
	/// </summary>
	public void UpdateMultiplayerObject(float time)
	{
		if (time > StartDelay)
		{
			geizerTimer.Start();
			geizerTimer.LoopUpdate(time - StartDelay);
		}
	}
	#endregion

	#region Monobehaviour functions
	private void OnDrawGizmos()
	{
		Gizmos.color = Color.red;
		Gizmos.DrawWireSphere(CachedTransform.position, TriggerRadius);
	}

	public override void OnTriggerEnter2D(Collider2D collider)
	{
		if (collider.GetComponent<CharacterPart>() != null)
		{
			isSoundTriggered = true;
		}
	}

	public override void OnTriggerExit2D(Collider2D collider)
	{
		if (collider.GetComponent<CharacterPart>() != null)
		{
			// Collider2D.Distance is zero or negative while the colliders still touch or overlap,
			// so sounds stay enabled until the part has fully left soundTriggeredCollider.
			if (collider.Distance(soundTriggeredCollider).distance > 0)
			{
				isSoundTriggered = false;
			}
		}
	}
	#endregion

	public override void Init (Level initLevel)
	{
		base.Init (initLevel);
		// There is no default branch: any other int leaves idleParticleEffect and
		// geyzerParticleSystem null and the audio keys empty, which the null checks in the timer
		// actions tolerate.
		switch (Type)
		{
			case GeyzerType.Water:
			{
				idleParticleEffect = idleWaterSystem;
				idleFireSystem.Stop ();
				geyzerParticleSystem = geizerWaterSystem;
				audioKeyGeizerLoop = "GeizerLoop";
				audioKeyGeizer = "GeizerSplash";

				waterGeizerBase.gameObject.SetActive (true);
				fireGeizerBack.gameObject.SetActive (false);
				fireGeizerFront.gameObject.SetActive (false);
				break;
			}
			case GeyzerType.Fire:
			{
				idleParticleEffect = idleFireSystem;
				idleWaterSystem.Stop ();
				geyzerParticleSystem = geizerFireSystem;
				audioKeyGeizerLoop = "FireGeizerLoop";
				audioKeyGeizer = "GeizerFireSpalsh";

				waterGeizerBase.gameObject.SetActive (false);
				fireGeizerBack.gameObject.SetActive (true);
				fireGeizerFront.gameObject.SetActive (true);
				break;
			}
		}

		#region Init Timers
		// The timers are built from the description as it stands at Init, so Deserialize must come
		// first and later property changes do not move the events. Example with LoopDelay 4,
		// PlayTime 2 and PreExplodeSystemDelay 1: idle effect at 3, jet on at 4, jet off at 5.7,
		// span end at 6.
		geizerTimer = Timer.Create(LoopDelay + PlayTime, false);
		geizerTimer.AddEvent(PREEXPLOSION_SYSTEM_ACTION_KEY, LoopDelay - PreExplodeSystemDelay, PreExplodeSystemAction());
		geizerTimer.AddEvent(LOOP_FINISH_KEY, LoopDelay, t =>
			{
				if (idleParticleEffect != null)
				{
					idleParticleEffect.Stop ();
					StopAudioWithKey(audioKeyGeizerLoop);
				}

				PlayGeizer();
				isGeizerOn = true;
			});
		geizerTimer.AddEvent(PRETURN_OFF_SYSTEM_ACTION_KEY, LoopDelay + PlayTime - TURN_OFF_DELAY, PreTurnOffSystemAction());
		geizerTimer.AddEvent(PLAY_TIME_KEY, LoopDelay + PlayTime, t =>
			{
			});
		#endregion

		// Allocated once and reused every frame; until Init runs it is null, and UpdateObject's
		// check skips all work.
		overlapColliders = new Collider2D[MAX_COLLIDER_COUNT];
		filter = new ContactFilter2D();
		filter.layerMask = (LayerMask)GameLayers.ObstaclesCollideLayer;
	}

	public override void StartObject()
	{
		base.StartObject ();
	}

	public override void StopObject()
	{
		base.StopObject();
	}

	public override void UpdateObject (float deltaTime)
	{
		if (isGeizerOn && overlapColliders != null)
		{
			// Returns how many entries of the shared buffer were written this frame; only that
			// prefix is read.
			int collidersCount = baseCollider.OverlapCollider(filter, overlapColliders);
			for (int i = 0; i < collidersCount; i++)
			{
				Rigidbody2D rigidBody = overlapColliders[i].attachedRigidbody;
				if (rigidBody != null)
				{
					Vector2 targetPosition = rigidBody.transform.position.ToVector2();

					float distance = Mathf.Abs(Vector2.Distance(targetPosition, CachedTransform.position));
					// Linear falloff: with GeizerRadius 4, GeizerForce 100 and a body 1 unit away,
					// distanceNormalized is 0.75 and the outward force is 75. At exactly
					// GeizerRadius the force is zero.
					float distanceNormalized = 1 - distance / GeizerRadius;

					Vector2 force = (targetPosition - CachedTransform.position.ToVector2()).normalized * distanceNormalized * GeizerForce;
					rigidBody.AddForce(force, ForceMode2D.Force);
				}

				// Runs for every overlapping collider, including those without a rigidbody.
				switch (Type)
				{
					case GeyzerType.Fire:
					{
						// Checks the level's main ragdoll, not this collider's part, so once that
						// ragdoll burns no further fires are started.
						if (!CachedLevel.LevelCharacter.MainRagdoll.IsBurning)
						{
							BurnCharacter (overlapColliders [i]);
						}
						break;
					}
					case GeyzerType.Water:
					{
						// Each frame the water jet is on, it clears IsInFire on any character part
						// in range.
						CharacterPart part = overlapColliders [i].gameObject.GetComponent <CharacterPart> ();
						if (Type == GeyzerType.Water && part != null)
						{
							part.IsInFire = false;
						}
						break;
					}
				}
			}
		}
	}

	private void BurnCharacter(Collider2D collider)
	{
		CharacterPart part = collider.gameObject.GetComponent <CharacterPart> ();
		// Checking for an existing FireParticles keeps the geyser from stacking fire components on
		// the same part every frame.
		if (part != null && part.CachedRagdoll != null && part.gameObject.GetComponent <FireParticles>() == null)
		{
			FireParticles currentFire = part.gameObject.AddComponent <FireParticles> ();
			if (currentFire != null)
			{
				currentFire.StartFire ();
			}
		}
	}

	protected override void Deserialize(string jsonString)
	{
		// Assigns the parsed description directly, without the setters; the values take effect
		// only when Init builds the timers.
		description = JsonUtility.FromJson <MultiplayerGeizerDescription>(jsonString);
	}

	protected override string Serialize()
	{
		return JsonUtility.ToJson (description);
	}

	#region System actions on timer loop
	private System.Action<Timer> PreExplodeSystemAction()
	{
		return t =>
		{
			// The loop sound plays only while a character part is in range, but the idle particle
			// always starts.
			if (isSoundTriggered)
			{
				PlayAudioWithKey(audioKeyGeizerLoop, CachedTransform );
			}
			if (idleParticleEffect != null)
			{
				idleParticleEffect.Play(true);
			}
		};
	}

	private System.Action<Timer> PreTurnOffSystemAction()
	{
		return t =>
		{
			isGeizerOn = false;
		};
	}
	#endregion

	private void PlayGeizer()
	{
		if (isSoundTriggered)
		{
			PlayAudioWithKey(audioKeyGeizer, CachedTransform );
		}
		if (geyzerParticleSystem != null)
		{
			geyzerParticleSystem.Play(true);
		}
	}
}
