/*
 * A multiplayer mine that explodes on a repeating schedule taken from shared time instead of on
 * contact. Init builds a Timer spanning LoopDelay, with a warning event WARNING_SOUND_EFFECT
 * seconds before the end and an explosion event at LoopDelay. UpdateMultiplayerObject feeds it
 * time minus StartDelay. ExplodeAction keeps the object visible and clears isExploded, so the base
 * once-only guard allows the next scheduled explosion. Trigger enter and exit only control whether
 * sounds play.
 */
using UnityEngine;
[System.Serializable]
public class MultiplayerLandMineDescription : MineBaseDescription
{
	#region Fields
	public float startDelay;
	public float loopDelay;
	public float preExplodeSystemDelay;
	#endregion
}

public class MultiplayerLandMine : MineBase<MultiplayerLandMineDescription>, IMultiplayerObstacle
{
	#region Fields
	private const string PREFAB_NAME = "MultiplayerLandMine";
	/// <summary>
	/// Lead time of the warning: with LoopDelay 3 the warning fires at 1.8 and the explosion at 3.
	/// </summary>
	private const float WARNING_SOUND_EFFECT = 1.2f;
	public const string PREEXPLOSION_SYSTEM_ACTION_KEY = "PreExplodeSystem";

	private const string START_DELAY_KEY = "OnStartDelay";

	[SerializeField]
	private ParticleController activationParticle;


	private Timer explosionTimer;

	/// <summary>
	/// One flag for all character parts: the first part to leave clears it, even if others are
	/// still inside.
	/// </summary>
	private bool isSoundTriggered;
	#endregion


	#region Properties
	public override string PrefabName
	{
		get
		{
			return PREFAB_NAME;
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
	#endregion

	#region Public functions
	public void UpdateMultiplayerObject(float time)
	{
		// Before StartDelay nothing is scheduled; with StartDelay 1 and time 4 the timer receives
		// 3.
		if (time > StartDelay)
		{
			explosionTimer.Start ();
			explosionTimer.LoopUpdate (time - StartDelay);
		}
	}
	#endregion

	#region Monobehaviours functions
	private void OnDrawGizmos()
	{
		Gizmos.color = Color.black;
		// Drawn at CachedTransform, while Explode centres on the rigidbody whenever one is
		// assigned.
		Gizmos.DrawWireSphere(CachedTransform.position, ExplosionAreaRadius);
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
			isSoundTriggered = false;
		}
	}
	#endregion

	#region Public functions

	public override void Init (Level initLevel)
	{
		base.Init (initLevel);

		activationParticle.InitObject ();

		// Events are added only when the timer was created; their offsets come from the
		// description as it stands at Init.
		explosionTimer = Timer.Create (LoopDelay, false);
		if (explosionTimer != null)
		{
			// Init mine sound effect before an explosion.
			explosionTimer.AddEvent(PREEXPLOSION_SYSTEM_ACTION_KEY, LoopDelay - WARNING_SOUND_EFFECT, PreExplodeSystemAction());
			// Explode runs first, then the activation particle started by the warning event is
			// stopped.
			explosionTimer.AddEvent(START_DELAY_KEY, LoopDelay, t =>
				{
					Explode();
					activationParticle.Stop();
				});
		}
	}

	public override void StartObject()
	{
		base.StartObject ();
	}

	public override void StopObject()
	{
		base.StopObject();
	}
	#endregion

	#region System actions on timer loop
	private System.Action<Timer> PreExplodeSystemAction()
	{
		return t =>
		{
			if (isSoundTriggered)
			{
				PlayAudioWithKey("TimerBomb", CachedTransform );
			}
			// The warning particle plays whether or not a character is in range; only the sound
			// depends on the flag.
			activationParticle.ForcePlay();
		};
	}
	#endregion

	protected override bool ExplodeAction(Collider2D[] colliders, Transform explosionTransform, bool hideAffterExplode)
	{
		// Passes false whatever hideAffterExplode says, so the mine stays active for the next
		// cycle.
		if(base.ExplodeAction(colliders, explosionTransform, false))
		{
			if (isSoundTriggered)
			{
				PlayAudioWithKey ("MineExplosion", CachedTransform);
			}
			// Set explosion flag to false for multiplayer mine, because we need work with it by timers.
			isExploded = false;
			return true;
		}
		return false;
	}

	protected override void SetParameters(MultiplayerLandMineDescription descriptionFromFile)
	{
		base.SetParameters(descriptionFromFile);
		// Runs after the base so the shared blast values are set first; Init reads LoopDelay and
		// StartDelay when building the timer.
		PreExplodeSystemDelay = descriptionFromFile.preExplodeSystemDelay;
		LoopDelay = descriptionFromFile.loopDelay;
		StartDelay = descriptionFromFile.startDelay;
	}
}
