/*
 * Runs a geyser obstacle that stays dormant until a character part comes within TriggerRadius.
 * Once set off, it swaps to its destroyed visuals, starts the hatch and idle particles, and then
 * alternates on a timer between a quiet phase and an active phase. While active, it pushes every
 * overlapping rigidbody along the line from its centre, with a strength that falls off with
 * distance. A separate sound trigger collider records whether a character is near enough to hear
 * the splash. StartObject prepares the timer and filter, UpdateObject advances everything each
 * frame, and the description round-trips as JSON.
 */
using System;
using UnityEngine;

/// <summary>
/// Гейзер
/// </summary>
public class Geizer : ObstacleBase
{

    #region classes

    [Serializable]
    public class GeizerDescription
    {
        public float reloadTime;
        public float playTime;
        public float geizerForce;
        public float geizerRadius;
        public float triggerRadius;
    }

    #endregion

    #region enums

	/// <summary>
	/// Состояние гейзера
	/// </summary>
	public enum GeizerState
	{
		/// <summary>
		/// Гейзер в состоянии воспроизведения
		/// </summary>
		Play,
		/// <summary>
		/// Гейзер в состоянии перезарядки
		/// </summary>
		Reload,

        /// <summary>
        /// Состояние бездействия
        /// </summary>
        Idle
	}

    #endregion

    #region constants

	private const string PREFAB_NAME = "Geizer";

    #endregion

    #region constant, fields

    [SerializeField]
    private GeizerDescription description;

    [SerializeField]
    private ParticleSystemHandler geizerSystem;

    [SerializeField]
    private ParticleSystemHandler hatchSystem;

    [SerializeField]
    private ParticleSystemHandler idleSystem;

    [SerializeField]
    private CircleCollider2D soundsTriggerCollider;

    [SerializeField]
    private GameObject baseGeizer;

    [SerializeField]
    private GameObject destroyedGeizer;

    #endregion
  
    #region fields

    /// <summary>
    /// Set to Play in StartObject and then toggled between Play and Reload by the timer; Idle is
    /// never assigned here.
    /// </summary>
    private GeizerState state;
 
    /// <summary>
    /// Gates the splash sound only; the physics of the geyser do not depend on it.
    /// </summary>
    private bool isSoundTriggered;

    private Collider2D[] overlapColliders = null;

    private ContactFilter2D filter;
        
    /// <summary>
    /// Latches true on the first character detection and is never cleared, so the dormant check
    /// runs only until the geyser fires once.
    /// </summary>
    private bool isTriggerGeizer = false;
    /// <summary>
    /// При сработке тригера меняем состояние гейзера. Происходит один раз
    /// </summary>
    private bool isGeizerOn = false;

    /// <summary>
    /// общий таймер на гейзер, который обновляется в апдейте
    /// </summary>
    private float timer;

    #endregion
  
    #region properties

    public override string PrefabName
    {
        get { return PREFAB_NAME; }
    }

    /// <summary>
    /// зона срабатывания гейзера
    /// </summary>
    public float TriggerRadius
    {
        get { return description.triggerRadius; }
        set
        {
            if (description.triggerRadius != value) { 
                description.triggerRadius = value;
            }
        }
    }

    /// <summary>
    /// Сила геизера
    /// </summary>
    public float GeizerForce
    {
        get { 
            return description.geizerForce; 
        }
        set
        {
            if (description.geizerForce != value) {
                description.geizerForce = value;
            }
        }
    }

    /// <summary>
    /// Радиус геизера
    /// </summary>
    public float GeizerRadius
    {
        get { 
            return description.geizerRadius; 
        }
        set
        {
            if (description.geizerRadius != value) {
                description.geizerRadius = value;
            }
        }
    }

    /// <summary>
    /// Время воспроизведения
    /// </summary>
    public float PlayTime
    {
        get { 
            return description.playTime; 
        }
        set
        {
            if (description.playTime != value)
            {               
                description.playTime = value;
            }
        }
    }

    /// <summary>
    /// Время перезарядки
    /// </summary>
    public float ReloadTime
    {
        get { 
            return description.reloadTime; 
        }
        set
        {
            if (description.reloadTime != value)
            {              
                description.reloadTime = value;
            }
        }
    }

    #endregion
    
    #region methods
    
	#region unity methods

    private void OnDrawGizmos()
    {
        Gizmos.color = Color.red;
        Gizmos.DrawWireSphere(CachedTransform.position, TriggerRadius);
    }

    #endregion

    public override void OnTriggerEnter2D(Collider2D collider)
    {
        // Any collider carrying a CharacterPart turns the splash sound on.
        if (collider.GetComponent<CharacterPart>() != null) {
            isSoundTriggered = true;
        }
    }

    public override void OnTriggerExit2D(Collider2D collider)
    {
        if (collider.GetComponent<CharacterPart>() != null) {     
            // Sound is turned off only if the exiting part is actually separated from the sound
            // trigger, so leaving through an overlapping collider keeps the sound on.
            if (collider.Distance(soundsTriggerCollider).distance > 0)
            {
                isSoundTriggered = false;
            } 
        }
    }

    public override void StartObject()
    {
		base.StartObject();

        // The array has 30 slots, so OverlapCollider reports at most 30 contacts per call.
        overlapColliders = new Collider2D[30];
        filter = default(ContactFilter2D);
        filter.layerMask = GameLayers.ObstaclesCollideLayer;
		//Тк есть задержка
        timer = PlayTime;
		// Because the timer starts at PlayTime, the first UpdateObject after triggering pushes it
		// past PlayTime and fires the first burst at once.
		state = GeizerState.Play;
        idleSystem.Stop();
    }

	public override void UpdateObject(float deltaTime)
	{
		base.UpdateObject(deltaTime);
        // Проверка, произошло ли срабатывание гейзера
        if (isTriggerGeizer == false)
        {
            // The circle query has no layer mask and is repeated every frame until the geyser
            // triggers.
            Collider2D[] hits = Physics2D.OverlapCircleAll(CachedTransform.position, TriggerRadius);

			// A lone hit is ignored; at least two colliders must overlap the circle before any of
			// them is checked for a CharacterPart.
			if (hits.Length > 1)
            {
                for (int i = 0; i < hits.Length; i++)
                {
                    var col = hits[i];
                    if (col.gameObject.GetComponent<CharacterPart>())
                    {
                        isTriggerGeizer = true;
                        if (hatchSystem != null)
                        {
                            hatchSystem.Play(true);
                            SingletonMonoBehaviour<AudioManager>.Instance.PlayAudioWithKey("GeizerHatch");
                            idleSystem.Play(true);
                        }
                        // The visual swap happens even when hatchSystem is absent; only the
                        // particles and hatch sound depend on it.
                        destroyedGeizer.SetActive(true);
                        baseGeizer.SetActive(false);
                    }
                }
            }
        }
        // Если срабатывание произошло, то начинаются просчёты циклов геизера
        else
        {
            timer += deltaTime;
            switch (state)
            {
				// With PlayTime 2 and ReloadTime 1: a burst fires, the push lasts about 1 second
				// in Reload, then about 2 quiet seconds in Play, and the cycle repeats.
				case GeizerState.Play:
					if (timer > PlayTime) {
						timer = 0;
						state = GeizerState.Reload;
                        // выкидываем гравитацию через срабатывание таймера, а не через смену state
                        isGeizerOn = true;
						// The state changes and the burst fires in the same frame, so the push
						// starts together with the particles.
						PlayGeizer();
					}
                    break;
                case GeizerState.Reload:
                    if (timer > ReloadTime)
                    {
                        timer = 0;
						state = GeizerState.Play;
                        // Returning to Play ends the push for the whole PlayTime wait.
                        isGeizerOn = false;
                    }
                    break;

            }
        }

        // Логика гравитации
        if(isGeizerOn)
        {
            // сброс массива
            overlapColliders = new Collider2D[30];
            if (overlapColliders != null)
            {
                // The geyser's own base collider defines the area searched, and count tells how
                // many array slots were filled.
                var count = baseCollider.OverlapCollider(filter, overlapColliders);
                if (count > 0)
                {
					for (var i = 0; i < count; i++) 
                    {
                        var rigBody = overlapColliders[i].gameObject.GetComponent<Rigidbody2D>();
                        if (rigBody != null)
                        {

                            var bodyPosition = rigBody.transform.position.ToVector2();
                            var distance = Mathf.Abs(Vector2.Distance(bodyPosition, CachedTransform.position));
                            // Strength falls linearly with distance; for example, distance 1 with
                            // GeizerRadius 4 gives 0.75, and with GeizerForce 100 that is a force
                            // of 75. Beyond the radius the factor turns negative, so the force
                            // then points back toward the centre.
                            var forceModule = 1 - distance / GeizerRadius;
                            // The direction runs from the geyser's centre to the body, so positive
                            // forces push bodies away.
                            var distanceVector = (bodyPosition - CachedTransform.position.ToVector2()).normalized;
                            var finalForce = distanceVector * forceModule * GeizerForce;

                            rigBody.AddForce(finalForce, ForceMode2D.Force);
                        } 

                        var cObj = overlapColliders[i].gameObject.GetComponent<CharacterPart>();
                        if (cObj != null) 
                        {
                            // Any character part inside the geyser area has its IsInFire flag
                            // cleared on every active frame.
                            cObj.IsInFire = false;
                        }                       
                    }
                }
            }
            overlapColliders = null;

        }  
		

	}
    
    private void PlayGeizer()
    {
		if (geizerSystem != null)
		{
            // The splash is heard only while a character is inside the sound trigger, but the
            // particles play either way.
            if (isSoundTriggered) {
                PlayAudioWithKey("GeizerSplash");
            }
            
            geizerSystem.Play(true);
		}
    }

    #endregion

    #region overriden methods

    protected override void Deserialize(string jsonString)
    {
        GeizerDescription tempDescription = JsonUtility.FromJson<GeizerDescription>(jsonString);
        // Only the description is replaced; the particle and collider references set in the editor
        // are unchanged.
        description = tempDescription;
    }

    protected override string Serialize()
    {
        return JsonUtility.ToJson(description);
    }

    #endregion
}
