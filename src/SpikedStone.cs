/*
 * Gives a Stone spikes. A solid character part touching its trigger takes 10000 Beat damage. If
 * that destroys the part, it is pinned once to the stone's base rigidbody with a slider joint, and
 * a Barbecue achievement is reported if the part is burning. The filtering and joint setup follow
 * the spiked platform's steps, with a fixed height in place of a configured one.
 */
using UnityEngine;
using System.Collections.Generic;

public class SpikedStone : Stone
{
	/// <summary>
	/// Created at field setup, so unlike the platform this class needs no Init before triggers.
	/// </summary>
	private List<CharacterPart> spikedParts = new List<CharacterPart>();

	public override void OnTriggerEnter2D (Collider2D collider)
	{	
		if (collider.attachedRigidbody != null && !collider.isTrigger && GameLayers.CheckLayer(collider.gameObject.layer, GameLayers.CharacterStuffLayer)) 
		{	
			Character characterComponent = collider.gameObject.GetComponentInParent<Character>();
			if (characterComponent != null) {
				CharacterPart characterPart = collider.gameObject.GetComponent<CharacterPart>();
				if (characterPart != null && !GameLayers.CheckLayer(collider.gameObject.layer, GameLayers.VehicleLayer) && 
				    characterComponent.MainRagdoll.CharacterRagdollType != CharacterRagdollType.Terminator) 
				{
					DealDamage(characterPart, 10000.0f);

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
			Rigidbody2D baseRB = null;
			float height = -0.5f;

			// The joint goes on the rigidbody that TryGetBaseRigidBody writes out.
			TryGetBaseRigidBody(out baseRB);

			SliderJoint2D joint = baseRB.gameObject.AddComponent<SliderJoint2D>();
			joint.connectedBody = characterPart.Body;
			joint.autoConfigureConnectedAnchor = false;
			joint.connectedAnchor = Vector2.zero;
			// With height -0.5, the anchor is shifted 0.25 up from the part's rotated offset.
			joint.anchor = StuffUtility.Rotate(Vector2.zero, characterPart.transform.position.ToVector2() - baseRB.position, -baseRB.transform.eulerAngles.z) + new Vector2(0, -height * 0.5f);
			JointTranslationLimits2D rot2DLimits = new JointTranslationLimits2D();
			rot2DLimits.max = height * 0.4f;
			rot2DLimits.min = -height * 0.4f;
			
			joint.useLimits = true;
			joint.limits = rot2DLimits;
			
			joint.autoConfigureAngle = false;
			joint.angle = 90;
			

			// Recording the part keeps later touches from adding a second joint.
			spikedParts.Add(characterPart);

			if (characterPart.IsInFire) 
			{
				SingletonMonoBehaviour<AchievmentsManager>.Instance.ReportProgressOnAchievment(AchievmentType.Barbecue);
			}
		}
	}
}
