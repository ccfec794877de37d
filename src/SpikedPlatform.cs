/*
 * Builds a row of spike sprites with one box collider over them, and impales character parts that
 * touch it. A hit deals StayInSpikesDamage times 1000, and a part that ends up destroyed is pinned
 * to the platform body with a slider joint. ResizeSpikedPlatform lays out the spikes and the
 * collider from Length and Height. Within this class it runs only after Deserialize loads the
 * description; the property setters just store values. Init has to run before any trigger because
 * it creates the list of pinned parts.
 */
using System;
using System.Collections.Generic;
using Random = UnityEngine.Random;
using UnityEngine;

public class SpikedPlatform : ObstacleBase
{
	private const string PREFAB_NAME = "SpikedPlatform"; 
	public override string PrefabName { get { return PREFAB_NAME; } }
	
	[Serializable]
	public class SpikedPlatformDescription
	{
		public float length;
		public float height;
		public float stayInSpikesDamage;
		public float characterReferenceSpeed;
	}

	[SerializeField]
	private SpikedPlatformDescription description;

	[SerializeField]
	private Transform spikesParent;
	[SerializeField]
	private BoxCollider2D spikesCollider;

	[SerializeField]
	private Rigidbody2D body;

	[SerializeField]
	private Spike spikePrefab;

	/// <summary>
	/// Parts that already have a joint, so a second touch doesn't add another one.
	/// </summary>
	private List<CharacterPart> spikedParts;


	#region Properties
	public float Length 
	{
		get { return description.length; }
		set {
			if (description.length != value) 
			{
				description.length = value;
			}
		}
	}
	public float Height {
		get { return description.height; }
		set {
			if (description.height != value) {
				description.height = value;
			}
		}
	}
	public float StayInSpikesDamage {
		get { return description.stayInSpikesDamage; }
		set {
			if (description.stayInSpikesDamage != value) {
				description.stayInSpikesDamage = value;
			}
		}
	}
	public float CharacterReferenceSpeed {
		get { return description.characterReferenceSpeed; }
		set {
			if (description.characterReferenceSpeed != value) {
				description.characterReferenceSpeed = value;
			}
		}
	}
	#endregion



	public override void Init (Level initLevel)
	{
		base.Init (initLevel);
		spikedParts = new List<CharacterPart>();
	}

	public override void OnTriggerEnter2D (Collider2D collider)
	{	
		// Only solid colliders with a rigidbody on the character layer pass. Inside that, parts on
		// the vehicle layer and Terminator ragdolls are skipped.
		if (collider.attachedRigidbody != null && !collider.isTrigger && GameLayers.CheckLayer(collider.gameObject.layer, GameLayers.CharacterStuffLayer)) 
		{	
			Character characterComponent = collider.gameObject.GetComponentInParent<Character>();
			if (characterComponent != null) {
				CharacterPart characterPart = collider.gameObject.GetComponent<CharacterPart>();
				if (characterPart != null && !GameLayers.CheckLayer(collider.gameObject.layer, GameLayers.VehicleLayer) && characterComponent.MainRagdoll.CharacterRagdollType != CharacterRagdollType.Terminator) {
					DealDamage(characterPart, StayInSpikesDamage * 1000.0f);

					SingletonMonoBehaviour<AudioManager>.Instance.PlaySingleAudioWithKey("SpikedPlatformColide", collider.transform.position);
				}
			}
		}
	}

	private void DealDamage(CharacterPart characterPart, float damage) 
	{
		characterPart.ApplyDamage(Damage.Create(damage, Damage.DamageType.Beat, characterPart.transform.position, Vector2.zero));

		if (characterPart.IsDestroyed && !spikedParts.Contains(characterPart)) 
		{
			// The joint sits on the platform body and holds the part's body. The anchor is the
			// part's offset from the body, passed through StuffUtility.Rotate with the negated
			// body angle, then moved down by half of Height.
			SliderJoint2D joint = body.gameObject.AddComponent<SliderJoint2D>();
			joint.connectedBody = characterPart.Body;
			joint.autoConfigureConnectedAnchor = false;
			joint.connectedAnchor = Vector2.zero;
			joint.anchor = StuffUtility.Rotate(Vector2.zero, characterPart.transform.position.ToVector2() - body.position, -body.transform.eulerAngles.z) + new Vector2(0, -Height * 0.5f);
			JointTranslationLimits2D rot2DLimits = new JointTranslationLimits2D();
			// Lets the part slide up to 40% of Height either way along the 90 degree axis set
			// below.
			rot2DLimits.max = Height * 0.4f;
			rot2DLimits.min = -Height * 0.4f;
			
			joint.useLimits = true;
			joint.limits = rot2DLimits;
			
			joint.autoConfigureAngle = false;
			joint.angle = 90;
			// Stops the pinned part from colliding with the spikes it hangs on.
			Physics2D.IgnoreCollision(characterPart.Collider, spikesCollider);	
			spikedParts.Add(characterPart);

			if (characterPart.IsInFire) 
			{
				SingletonMonoBehaviour<AchievmentsManager>.Instance.ReportProgressOnAchievment(AchievmentType.Barbecue);
			}
		} 
	}

	private void ResizeSpikedPlatform() 
	{
	
		StuffUtility.DestroyAllChildren(spikesParent);


		Vector2 spikeSize = spikePrefab.Size;
		// Spacing between spikes, set to twice a spike's width.
		float order = spikeSize.x * 2;
		// Each block takes one spike width plus one step. A width of 0.5 and Length 10 give order
		// 1 and floor(10 / 1.5) = 6 spikes, at x = 0 through 5.
		int spikeBlocksCount = Mathf.FloorToInt(Length / (spikeSize.x + order));

		Spike lastSpike = null;
		for (int i=0; i<spikeBlocksCount; i++) 
		{
			Spike spike = GameObject.Instantiate(spikePrefab) as Spike;
			spike.transform.parent = spikesParent;

			spike.Height = Height;

			if (i == 0) 
			{
				spike.transform.localPosition = Vector3.zero;
			} 
			else 
			{		
				spike.transform.localPosition = new Vector3(lastSpike.transform.localPosition.x + order, 0);
			}
			spike.transform.localEulerAngles = Vector3.zero;
			lastSpike = spike;
		}
		// In the same example the collider is 6 wide and its x offset is 2.5, centred over the
		// row. The y offset works out to -0.525 Height. With zero spikes the width is zero.
		spikesCollider.size = new Vector2(order * spikeBlocksCount, Height * 0.95f);
		spikesCollider.offset = new Vector2(order * 0.5f * (spikeBlocksCount - 1), -(Height - spikesCollider.size.y * 0.5f));
	}


	#region Serialization/Deserialization
	protected override void Deserialize (string jsonString)
	{

		description = JsonUtility.FromJson<SpikedPlatformDescription>(jsonString);
		// Rebuilds the spikes from the newly loaded values; this is how Length and Height changes
		// take effect.
		ResizeSpikedPlatform();
	}

	protected override string Serialize ()
	{
		return JsonUtility.ToJson(description);
	}
	#endregion
}
