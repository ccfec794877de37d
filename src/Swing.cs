/*
 * Builds a platform from a left end, a stretched middle and a right end, with one box collider
 * over all three and a pillar placed below. ResizePlatfrom lays these out from Length and
 * PillarRelativePosition and reapplies the angular drag. The Length and pillar setters call it,
 * while mass and drag go straight to the platform body. Deserialize loads the JSON description and
 * rebuilds, and hits from the obstacle layer play a sound.
 */
using System;
using UnityEngine;

public class Swing : ObstacleBase
{
	private const string PREFAB_NAME = "Swing"; 
	public override string PrefabName { get { return PREFAB_NAME; } }
	
	[Serializable]
	public class SwingDescription
	{
		public float length;
		public float platformMass;
		public float pillarRelativePosition;
		public float angularDrag;
	}

	[SerializeField]
	private SwingDescription description;

	[SerializeField]
	private tk2dSprite leftSide;
	[SerializeField]
	private tk2dSprite rightSide;
	[SerializeField]
	private tk2dSprite centralPart;
	[SerializeField]
	private tk2dSprite pillar;


	[SerializeField]
	private BoxCollider2D platformCollider;
	[SerializeField]
	private Rigidbody2D platformBody;
	[SerializeField]
	private Rigidbody2D pillarBody;



	public float Length 
	{
		get { return description.length; }
		set 
		{
			if (description.length != value) 
			{
				description.length = value;
				ResizePlatfrom();
			}
		}
	}
	public float PlatformMass 
	{
		get { return description.platformMass; }
		set 
		{
			if (description.platformMass != value) 
			{
				description.platformMass = value;
				platformBody.mass = value;
			}
		}
	}
	public float PillarRelativePosition
	{
		get { return description.pillarRelativePosition; }
		set 
		{
			// Values outside the open range (-0.5, 0.5) are ignored, which keeps the pillar under
			// the middle part; 0 is its centre.
			if (description.pillarRelativePosition != value && value > -0.5f && value < 0.5f) 
			{
				description.pillarRelativePosition = value;
				ResizePlatfrom();
			}
		}
	}

	public float PlatformAngularDrag 
	{
		get { return description.angularDrag; }
		set 
		{
			if (description.angularDrag != value) 
			{
				description.angularDrag = value;
				if (platformBody != null) 
				{
					platformBody.angularDrag = description.angularDrag;
				}
			}
		}
	}

	
	private void ResizePlatfrom() 
	{
		Vector3 trimmedSize = leftSide.GetUntrimmedBounds().size;
		// Scales the middle so its width equals Length. A width of 2 at scale.x 0.01 with Length 6
		// gives scale.x 0.03. The y scale is fixed at 0.01.
		centralPart.scale = new Vector3((Length / centralPart.GetUntrimmedBounds().size.x) * centralPart.scale.x, 0.01f);

		leftSide.transform.localPosition = Vector3.zero;
		// With an end width of 1 and a middle of 6, the middle sits at 3.5 and the right end at 7,
		// so the pieces meet edge to edge.
		centralPart.transform.localPosition = new Vector3((trimmedSize.x + centralPart.GetUntrimmedBounds().size.x) * 0.5f, 0);
		rightSide.transform.localPosition = centralPart.transform.localPosition * 2.0f;
		
		platformCollider.size = centralPart.GetUntrimmedBounds().size.ToVector2() + new Vector2(trimmedSize.x * 2.0f, 0);
		// In the same example the width is 6 + 2 = 8 and the offset is (8 - 1) / 2 = 3.5, covering
		// -0.5 to 7.5.
		platformCollider.offset = new Vector2((platformCollider.size.x - trimmedSize.x) * 0.5f, 0);

		platformBody.angularDrag = description.angularDrag;

		// A relative position of 0.25 gives x = 6 * 0.25 + 3.5 = 5. The y is 75% of an end's
		// height downward.
		pillar.transform.localPosition = new Vector3(centralPart.GetUntrimmedBounds().size.x * PillarRelativePosition + centralPart.transform.localPosition.x, -trimmedSize.y * 0.75f);
	}

	
	#region Serialization/Deserialization
	protected override void Deserialize (string jsonString)
	{
		SwingDescription tempDesciption = JsonUtility.FromJson<SwingDescription>(jsonString);
		// Set through the setter before the description is replaced, so the comparison is against
		// the old value and a change reaches the body.
		PlatformMass = tempDesciption.platformMass;
		description = tempDesciption;
		ResizePlatfrom();
	}
	
	protected override string Serialize ()
	{
		return JsonUtility.ToJson(description);
	}
	#endregion


	#region Unity Callbacks
	public override void OnCollisionEnter2D (Collision2D collision)
	{
		base.OnCollisionEnter2D (collision);
		if (GameLayers.CheckLayer(collision.gameObject.layer, GameLayers.ObstacleLayer)) 
		{
			SingletonMonoBehaviour<AudioManager>.Instance.PlaySingleAudioWithKey("SwingColidePlatform", collision.contacts.GetAverageContactPoint());
		}
	}
	#endregion
}
