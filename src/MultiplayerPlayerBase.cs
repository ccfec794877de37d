/*
 * Binds one network connection to a Character and drives per-player effects for a multiplayer
 * race. SetCharacter stores the connection ID and upgrade level and gathers the character's record
 * objects, which the physics setters then update in bulk through their TransformRecordObject
 * entries. VanishPlayer and RespawnPlayerEffect schedule work on timers kept in a shared list, and
 * those timers advance only when a caller ticks UpdatePlayer with a frame delta. Checkpoint passes
 * go to the game manager's room, keyed by connection ID, and subclasses report death or finishing
 * through the protected Record_ methods.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class MultiplayerPlayerBase : MonoBehaviour
{
    // ========================================================================
    //  Constants

    private const string VANISH = "Vanish";
    private const string PLAY_EFFECT = "PlayEffect";

    // ========================================================================
    //  Fields

    protected Character currentCharacter;

    protected int connectionID;

    /// <summary>
    /// Filled by SetCharacter from the character's children and cleared first, so switching
    /// characters replaces the entries instead of appending to them.
    /// </summary>
    protected List<RecordObjectBase> recordObjects = new List<RecordObjectBase>();

    private Vector2 checkPointPosition;

	protected Transform cachedTransform;
    protected Transform characterTransform;

    private int characterUpgradeLevel = 0;

    /// <summary>
    /// Holds the timers from VanishPlayer and RespawnPlayerEffect; they advance only through
    /// UpdatePlayer.
    /// </summary>
    private List<Timer> timersList = new List<Timer>();

	// ========================================================================
	//  Events

	public event Action<MultiplayerPlayerBase> OnDead;
    public event Action<MultiplayerPlayerBase> OnFinished;

	// ========================================================================
	//  Properties

	public Transform CachedTransform
	{
		get
		{
			// Looked up once and reused on later reads.
			if (cachedTransform == null)
			{
				cachedTransform = transform;
			}
			return cachedTransform;
		}
	}

    public int CharacterUpgradeLevel
    {
        get
        {
            return characterUpgradeLevel;
        }
    }

    public Vector2 CheckPointPosition
    {
        get
        {
            return checkPointPosition;
        }
        set
        {
            checkPointPosition = value;
        }
    }

    public virtual Transform CharacterTransform
    {
        get
        {
            // Read from the character's FollowRigid on first access, so currentCharacter must
            // already be set by SetCharacter.
            if (characterTransform == null)
            {
                characterTransform = currentCharacter.FollowRigid.transform;
            }

            return characterTransform;
        }
    }

    public int ConnectionID
    {
        get
        {
            return connectionID;
        }
    }

    public Character CurrentCharacter
    {
        get
        {
            return currentCharacter;
        }
    }

    public void CheckPointPass(int checkPointNumber)
    {
        // The room records the pass under this player's connection ID.
        SingletonMonoBehaviour<MultiplayerGameManager>.Instance.Room.SetCheckPointPass(connectionID, checkPointNumber);
    }

    // ------------------------------------------------------------------------
    public void VanishPlayer(float delay)
    {
        var vanishTimer = Timer.Create(delay, false);
        if (vanishTimer != null)
        {
            // Each fade is delayed by this amount and lasts the rest of the timer: with delay 2
            // the fade waits 0.5 s and then runs for 1.5 s.
            float tweenDelay = 0.5f;
            vanishTimer.AddEvent(VANISH, tweenDelay, (t) =>
            {
                // Passing true includes inactive children, so hidden parts fade as well.
                var renderers = CurrentCharacter.GetComponentsInChildren<Renderer>(true);
                for (int i = 0, r = renderers.Length; i < r; ++i)
                {
                    var tween = renderers[i].gameObject.AddComponent<TweenColor>();
                    if(tween!=null)
                    {
                        // Renderers on objects with a MeshRenderer also receive a SkeletonColor
                        // component next to the tween.
                        if(tween.gameObject.GetComponent<MeshRenderer>())
                        {
                            tween.gameObject.AddComponent<SkeletonColor>();
                        }
                        tween.Delay = tweenDelay;
                        tween.duration = delay - tweenDelay;
                        tween.beginColor = Color.white;
                        tween.endColor = Color.clear;
                        tween.Target = renderers[i].gameObject;
                        tween.Play(true);
                    }
                }

                // Particle systems get their own tween plus a ParticlesColor component, with the
                // same timing and white-to-clear colours as the renderers.
                var particleSystems = CurrentCharacter.GetComponentsInChildren<ParticleSystem>(true);
                for (int i = 0, r = particleSystems.Length; i < r; ++i)
                {
                    var tween = particleSystems[i].gameObject.AddComponent<TweenColor>();
                    if(tween != null)
                    {
                        tween.gameObject.AddComponent<ParticlesColor>();
                        tween.Delay = tweenDelay;
                        tween.duration = delay - tweenDelay;
                        tween.beginColor = Color.white;
                        tween.endColor = Color.clear;
                        tween.Target = particleSystems[i].gameObject;
                        tween.Play(true);
                    }
                }
            });
            vanishTimer.Start();
            // The timer is stored so that UpdatePlayer can advance it.
            timersList.Add(vanishTimer);
        }
    }

    public void RespawnPlayerEffect(float delay)
    {
        var respawnTimer = Timer.Create(delay, false);
        if (respawnTimer != null)
        {
            // The event offset is 0.2 below the timer length, so a 1-second timer uses 0.8.
            respawnTimer.AddEvent(PLAY_EFFECT, delay - 0.2f, (t) =>
            {
                SingletonMonoBehaviour<AudioManager>.Instance.PlaySingleAudioWithKey("Respawn");
                // The effect spawns at CheckPointPosition as read when the event runs, so that
                // position should be set before then.
                ParticleSystemHandler system = SingletonMonoBehaviour<ParticleSystemManager>.Instance.CreateSystem("FX_Ressurection", false, CheckPointPosition, Quaternion.identity);
                if (system != null)
                {
                    system.Play(true);
                }
            });
            respawnTimer.Start();
            timersList.Add(respawnTimer);
        }
    }

    public RecordObjectBase GetRecordObject(string identifier)
    {
        // List.Find returns the first match, or null if no record object has this identifier.
        return recordObjects.Find((RecordObjectBase obj) => { return obj.ObjectIdentifier == identifier; });
    }
    public RecordObjectBase GetRecordObject(int identifierHashCode)
    {
        // Matches on the stored hash code instead of the string; the first match wins, and null
        // comes back if none match.
        return recordObjects.Find((RecordObjectBase obj) => { return obj.HashCode == identifierHashCode; });
    }

    // ------------------------------------------------------------------------
    public void SetUsePhysics(bool answer)
    {
        for (int i = 0, n = recordObjects.Count; i < n; ++i)
        {
            // Only TransformRecordObject entries are changed; other record object types are
            // skipped.
            var obj = recordObjects[i] as TransformRecordObject;
            if (obj != null)
            {
                obj.IsUsePhysics = answer;
            }
        }
    }

    public void SetBodiesType(RigidbodyType2D type)
    {
        for (int i = 0, n = recordObjects.Count; i < n; ++i)
        {
            var obj = recordObjects[i] as TransformRecordObject;
            if (obj != null)
            {
                obj.SetBodyType(type);
            }
        }
    }

    public void SetBodiesLayer(int layerRagdoll, int layerVehicle)
    {
        for (int i = 0, n = recordObjects.Count; i < n; ++i)
        {
            var obj = recordObjects[i] as TransformRecordObject;
            if (obj != null)
            {
                obj.SetBodyLayer(layerRagdoll, layerVehicle);
            }
        }
    }

    public virtual void SetCharacter(int connectionID, Character character, int characterUpgradeLevel)
    {
        this.connectionID = connectionID;

        // With a null character only the connection ID changes; the previous character, record
        // list and upgrade level stay.
        if (character != null)
        {
            recordObjects.Clear();
            currentCharacter = character;
            currentCharacter.MainRagdoll.SetCharacterUpgrade(characterUpgradeLevel);
            currentCharacter.CachedMultiplayerPlayerBase = this;
            // Passing false collects only active children, and the results are added to the list
            // cleared above.
            currentCharacter.GetComponentsInChildren<RecordObjectBase>(false, recordObjects);
            this.characterUpgradeLevel = characterUpgradeLevel;
        }
    }

    /// <summary>
    /// Does the same loop as SetBodiesType.
    /// </summary>
    public void SetBodyType(RigidbodyType2D tupe)
    {
        for (int i = 0, n = recordObjects.Count; i < n; ++i)
        {
            var obj = recordObjects[i] as TransformRecordObject;
            if (obj != null)
            {
                obj.SetBodyType(tupe);
            }
        }
    }

    public void UpdatePlayer(float deltaTime)
    {
        // The count is read once, so a timer added during this loop is not ticked until the next
        // call; null entries are skipped.
        for (int i = 0, n = timersList.Count; i < n; ++i)
        {
            var timer = timersList[i];
            if (timer != null)
            {
                timer.Update(deltaTime);
            }
        }
    }
    // ------------------------------------------------------------------------
    protected virtual void Record_OnFinished()
    {
        // The null check skips raising the event when nothing has subscribed.
        if (OnFinished != null)
        {
            OnFinished(this);
        }
    }
    protected virtual void Record_OnDead()
    {
        if (OnDead != null)
        {
            OnDead(this);
        }
    }
}
