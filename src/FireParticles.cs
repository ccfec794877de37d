/*
 * Sets a character part on fire and spreads the fire along the ragdoll hierarchy. Once this
 * component has lived more than FIRE_DELAY seconds, Update calls StartFire. StartFire marks the
 * part as burning, records or broadcasts the event, and attaches a pooled flame effect. After
 * another FIRE_DELAY it adds this component to the parent part and to the direct child parts. The
 * IsInFire flag and the check for an existing FireParticles component keep a part from being lit
 * twice, which also stops parent and child from relighting each other. StopFire returns the effect
 * to the pool and records or broadcasts the stop.
 */
using System;
using System.Collections;
using UnityEngine;

public class FireParticles : MonoBehaviour
{
    private const float FIRE_DELAY = 0.3f;
    private const float FIRE_RADIUS = 0.3f;
    private float timer;
    private ParticleSystemHandler fireEffect;
    private CharacterPart burnPart;
    private Transform cachedTransform;
    /// <summary>
    /// A value of -1 means the effect keeps its own sorting. SetFire applies these only when both
    /// have been changed from -1.
    /// </summary>
    private int sortingLayer = -1;
    private int order = -1;

    private Transform CachedTransform
    {
        get
        {
            if (this.cachedTransform == null)
            {
                this.cachedTransform = this.transform;
            }
            return this.cachedTransform;
        }
    }

    private CharacterPart BurnPart
    {
        get
        {
            if (this.burnPart == null)
            {
                this.burnPart = GetComponent<CharacterPart>();
            }
            return this.burnPart;
        }
    }
    private void Update()
    {
        // The timer is never reset, so after the delay StartFire runs every frame. Those repeat
        // calls do nothing because the part is already IsInFire.
        timer += Time.deltaTime;
        if (timer > FIRE_DELAY)
        {
            this.StartFire();
        }
    }

    public void StartFire() 
    {
        Character character = base.GetComponentInParent<Character>();
        // The listed ragdoll types never catch fire, and neither does a part whose Ragdoll reports
        // IsResistFire.
        if (BurnPart != null && !BurnPart.IsInFire && character != null && character.MainRagdoll.CharacterRagdollType != CharacterRagdollType.Varg && 
            character.MainRagdoll.CharacterRagdollType != CharacterRagdollType.Terminator && character.MainRagdoll.CharacterRagdollType != CharacterRagdollType.GhostRider && 
            character.MainRagdoll.CharacterRagdollType != CharacterRagdollType.RaceRobot)
        {
            Ragdoll ragdoll = BurnPart.GetComponentInParent<Ragdoll>();
            if (!ragdoll.IsResistFire)
            {
                // The flag is set before SetFire and before any spreading, so neighbours that try
                // to burn this part back see it as already lit.
                BurnPart.IsInFire = true;
                SetFire(BurnPart);
                // A destroyed part keeps its flame but does not pass it on.
                if (!BurnPart.IsDestroyed)
                    StartCoroutine(CoroutineDelay(FIRE_DELAY));
            }
        }
    }

    public void StopFire()
    {
        // Without an effect there is nothing to stop, so no stop event is recorded or raised.
        if (fireEffect != null && BurnPart != null)
        {
            fireEffect.Stop();
            ParticleSystemPoolHelper.ReturnToPool(fireEffect);
            // Record and Tutorial modes add a replay event keyed by the part's object identifier.
            // WiFi raises the static OnStopFire event. Other modes do neither.
            switch (SingletonMonoBehaviour<MultiplayerGameManager>.Instance.CurrentMultiplayerType)
            {
                case MultiplayerType.Record:
                case MultiplayerType.Tutorial:
                    TransformRecordObject transformRecordObject = BurnPart.GetComponent<TransformRecordObject>();
                    if (transformRecordObject != null)
                    {
                        StopFireEvent recordingEvent = new StopFireEvent(new StopFireEventData() { objectIdentifier = transformRecordObject.ObjectIdentifier });
                        SingletonMonoBehaviour<Recorder>.Instance.AddRecordEvent(recordingEvent);
                    }
                    break;
                case MultiplayerType.WiFi:
                    if (OnStopFire != null)
                        OnStopFire(BurnPart.CachedRagdoll.CachedCharacter, BurnPart);
                    break;
            }
        }
    }
    private void BurnChildrens()
    {
        if (BurnPart != null) 
        {
            // The search returns this part and every descendant. The parent test below keeps only
            // direct children, and each lit child then spreads further down on its own delay.
            CharacterPart[] bodyParts = base.gameObject.GetComponentsInChildren<CharacterPart>();
            foreach (var part in bodyParts)
            {
                if (part.CachedTransform.parent == BurnPart.CachedTransform && !part.IsDestroyed && !part.IsInFire &&
                    part.gameObject.GetComponent<FireParticles>() == null)
                {
                    // The new component is lit immediately instead of waiting for its own Update
                    // timer. Its delay coroutine carries the fire one level further.
                    FireParticles fireParticles = part.gameObject.AddComponent<FireParticles>();
                    if (fireParticles != null)
                    {
                        fireParticles.StartFire();
                        SingletonMonoBehaviour<AudioManager>.Instance.PlayAudioWithKey("CharacterFlame");
                    }
                }       
            }
        }
    }
    private void BurnParent()
    {
        if (BurnPart != null && CachedTransform.parent != null)
        {
            // If the parent object has no CharacterPart, the fire stops spreading upward here.
            CharacterPart parentPart = CachedTransform.parent.GetComponent<CharacterPart>();
            if (parentPart != null && !parentPart.IsInFire && !parentPart.IsDestroyed && 
                parentPart.gameObject.GetComponent<FireParticles>() == null)
            {
                FireParticles fireParticles = parentPart.gameObject.AddComponent<FireParticles>();
                if (fireParticles != null)
                {
                    fireParticles.StartFire();
                    SingletonMonoBehaviour<AudioManager>.Instance.PlayAudioWithKey("CharacterFlame");
                }
            }
        }
    }

    private void SetFire(CharacterPart part)
    {
        // Only parts on the character stuff layer get an effect and an event. A part on another
        // layer is still flagged IsInFire by StartFire, but nothing visible appears.
        if (part != null && GameLayers.CheckLayer(part.gameObject.layer, GameLayers.CharacterStuffLayer))
        {
            // The string stays empty for part types not listed below, or for a Body with no
            // Character above it. In that case no effect is created.
            string fire = string.Empty;
            switch (SingletonMonoBehaviour<MultiplayerGameManager>.Instance.CurrentMultiplayerType)
            {
                case MultiplayerType.Record:
                case MultiplayerType.Tutorial:
                    TransformRecordObject transformRecordObject = part.GetComponent<TransformRecordObject>();
                    if (transformRecordObject != null)
                    {
                        SetFireEvent recordingEvent = new SetFireEvent(new RecordingEventData() { objectIdentifier = transformRecordObject.ObjectIdentifier });
                        SingletonMonoBehaviour<Recorder>.Instance.AddRecordEvent(recordingEvent);
                    }
                    break;
                case MultiplayerType.WiFi:
                    // SetFire is only called with BurnPart, so the event reports the same part
                    // that was passed in.
                    if (OnSetFire != null)
                        OnSetFire(BurnPart.CachedRagdoll.CachedCharacter, BurnPart);
                    break;
            }
            switch (part.PartType)
            {
                case CharacterPartType.Body:
                    Character character = base.GetComponentInParent<Character>();
                    if (character != null)
                    {
                        // Body parts of the listed ragdoll types use the body flame. Every other
                        // type uses the head flame on its body.
                        switch (character.MainRagdoll.CharacterRagdollType)
                        {
                            case CharacterRagdollType.Kim:
                            case CharacterRagdollType.Ahab:
                            case CharacterRagdollType.Varg:
                            case CharacterRagdollType.LawnMower:
                            case CharacterRagdollType.Shopper:
                                fire = "FX_Fire_Body";
                                break;
                            default:
                                fire = "FX_Fire_Head";
                                break;
                        }
                    }
                    break;
                case CharacterPartType.Head:
                    fire = "FX_Fire_Head";
                    break;
                case CharacterPartType.Butt:
                    fire = "FX_Fire_Head";
                    break;
                case CharacterPartType.Arm:
                case CharacterPartType.Forearm:
                case CharacterPartType.Leg:
                case CharacterPartType.Shin:
                    fire = "FX_Fire_Arm";
                    break;
            }
            if (!string.IsNullOrEmpty(fire))
            {
                // The effect is parented to the part. A Butt part's flame is shifted by (-0.14,
                // -0.14) from the part's position.
                fireEffect = SingletonMonoBehaviour<ParticleSystemManager>.Instance.CreateSystem(fire, true, 
                    part.CachedTransform.position + (part.PartType == CharacterPartType.Butt ? new Vector3(-0.14f, -0.14f, 0f) : Vector3.zero), 
                    part.CachedTransform.rotation, part.CachedTransform, TransformMode.World);
                if (fireEffect != null)
                {
                    if(sortingLayer != -1 && order != -1)
                    {
                        SingletonMonoBehaviour<ParticleSystemManager>.Instance.SetLayer(fireEffect, sortingLayer);
                        SingletonMonoBehaviour<ParticleSystemManager>.Instance.SortSystem(fireEffect, order);
                    }
                    fireEffect.Play(true);
                }
            }
        }
    }

    /// <summary>
    /// The parent is lit first, then the direct children, each after the same FIRE_DELAY used for
    /// the first ignition.
    /// </summary>
    private IEnumerator CoroutineDelay(float waitDelay)
    {
        yield return new WaitForSeconds(waitDelay);
        this.BurnParent();
        this.BurnChildrens();
    }

    /// <summary>
    /// These are static, so subscribers hear about every burning part in the scene, along with its
    /// owning Character.
    /// </summary>
    public static event Action<Character, CharacterPart> OnSetFire;
    public static event Action<Character, CharacterPart> OnStopFire;
}
