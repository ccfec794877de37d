/*
 * Stages a background scene in which two characters are spawned facing each other, ticked by this
 * component's Update and FixedUpdate, and tracked by a camera placed between them.
 * CreateCharacters only spawns while Show has the screen visible, and RemoveCharacters destroys
 * both characters and resets time scale through the game manager. When a broken joint on a main
 * ragdoll belongs to a part touching the opposite stuff layer, OnCharactersContact fires once and
 * the curve starts driving Time.timeScale for the set number of seconds.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class GUIBackgroundScreen : MonoBehaviour 
{
	/// <summary>
	/// Applied to every ragdoll of each spawned character in SetCharacter.
	/// </summary>
	private const float MAX_BREAK_FORCE_FOR_NECESSARY_JOINTS = 9000f;
	private const float MAX_BREAK_FORCE_FOR_UNNECESSARY_JOINTS = 6000f;
		
	/// <summary>
	/// Raised from the joint-destroyed handler only while isContact is false, so at most once per
	/// CreateCharacters call.
	/// </summary>
	public static event Action OnCharactersContact;
	
	[SerializeField]
	private GameObject backgroundObject;
	[SerializeField]
	private tk2dCamera sceneCamera;
	[SerializeField]
	private AnimationCurve curve;
	[SerializeField]
	private Transform groundBackground;

	[SerializeField]
	private List<ScreenType> screensWithGround;

	// IMPORTANT!!! in seconds
	[SerializeField]
	private float seconds = 8f;
	[SerializeField]
	private Vector3 cameraOffset = new Vector3(0f, 5.6f, -10f);
	[SerializeField]
	private Vector3 characterPosition = new Vector3(13f, 3f);
	
	[Enum (typeof(CharacterID))]
	[SerializeField]
	private List<string> wrongCharactersIDs = new List<string>();
	
	private Character leftCharacter;
	private Character rightCharacter;
		
	private Transform cachedTransform;
	private bool isShow = false;
	/// <summary>
	/// Gates both the slow-motion timer in Update and the single firing of OnCharactersContact, and
	/// is set back to false in Awake and CreateCharacters.
	/// </summary>
	private bool isContact = true;

	/// <summary>
	/// Advanced with unscaled time, so it keeps moving even when the curve drops timeScale to zero.
	/// </summary>
	private float timer;
	
	public enum CharacterPositionType
	{
		Right,
		Left
	}
	
	public Transform CachedTransform 
	{
		get
		{
			if (cachedTransform == null)
			{
				cachedTransform = transform;
			}
			return cachedTransform;
		}
	}
				
	private void Awake()
	{
		isContact = false;

		timer = 0f;
	}
	
	private void OnDestroy()
	{
	}
	
	private void Update()
	{
		if (leftCharacter != null && rightCharacter != null)
		{
			leftCharacter.UpdateCharacter(Time.deltaTime);
			rightCharacter.UpdateCharacter(Time.deltaTime);

			// With seconds = 8, four real seconds after contact the curve is sampled at 0.5. The
			// final step can carry timer slightly past seconds, and after that timeScale keeps its
			// last value.
			if (isContact == true && timer <= seconds)
			{
				timer += Time.unscaledDeltaTime;
				Time.timeScale = Mathf.Max(curve.Evaluate(timer / seconds), 0f);
			}
		}
	}
			
	private void FixedUpdate()
	{
		if (leftCharacter != null && rightCharacter != null)
		{
			leftCharacter.FixedUpdateCharacter(Time.fixedDeltaTime);
			rightCharacter.FixedUpdateCharacter(Time.fixedDeltaTime);
		}
	}
			
	private void LateUpdate()
	{
		if (leftCharacter != null && rightCharacter != null && sceneCamera != null)
		{
			Transform leftTransform = leftCharacter.FollowRigid.transform;
			Transform rightTransform = rightCharacter.FollowRigid.transform;
			
			Vector3 leftPosition = backgroundObject.transform.InverseTransformPoint(leftTransform.position);
			Vector3 rightPosition = backgroundObject.transform.InverseTransformPoint(rightTransform.position);
			
			// Gives half the horizontal gap in background space. With left x = -13 and right x =
			// 13, dist is 13, so the camera sits at x 0 plus cameraOffset.
			float dist = Vector2.Distance(new Vector2(leftPosition.x, 0f), new Vector2(rightPosition.x, 0f)) / 2f;
			
			sceneCamera.transform.localPosition = new Vector3((leftPosition.x + dist), 0f, 0f) + cameraOffset;
		}
	}
		
	public void Show(ScreenType forScreen)
	{
		if(isShow == false)
		{
			sceneCamera.enabled = true;
			
			isShow = true;
			backgroundObject.SetActive(true);
		}

		// The ground is toggled on every call, even when the screen is already shown.
		if( screensWithGround.Contains(forScreen))
		{
			groundBackground.gameObject.SetActive(true);
		}
		else
		{
			groundBackground.gameObject.SetActive(false);
		}
	}
	
	public void Hide()
	{
		if(isShow == true)
		{
			isShow = false;
			backgroundObject.SetActive(false);
			sceneCamera.enabled = false;
		}
	}
	
	public void CreateCharacters()
	{
		if(isShow == true)
		{
			isContact = false;
			timer = 0f;
			// Starts the scene at the curve's initial speed before any contact happens.
			Time.timeScale = Mathf.Max(curve.Evaluate(0f), 0f);
			
			// Copies the manager's ID list so that removing the excluded IDs and the chosen left
			// ID leaves the manager's list alone. Removing leftID keeps the right pick from
			// matching it, unless that ID appears twice.
			var tempArray = new List<string>(SingletonMonoBehaviour<CharacterManager>.Instance.CharactersIDs); 
			
			for(int i = 0; i < wrongCharactersIDs.Count; i++)
			{
				tempArray.Remove(wrongCharactersIDs[i]);
			}
			
			string leftID = tempArray.RandomObject();
			tempArray.Remove(leftID);
			
			string rightID = tempArray.RandomObject();
			
			leftCharacter = SingletonMonoBehaviour<CharacterManager>.Instance.CreateCharacter(leftID);
						
			if (leftCharacter != null)
			{
				SetCharacter(leftCharacter, GetPositon(CharacterPositionType.Left));
				// The two sides get opposite ground rotator signs.
				leftCharacter.Vehicle.SetGroundRotatorSign(1f);
			}
			
			rightCharacter = SingletonMonoBehaviour<CharacterManager>.Instance.CreateCharacter(rightID);
			
			if (rightCharacter != null)
			{
				// The mirroring runs before SetCharacter parents and places the character.
				FlipCharacter(rightCharacter);
				SetCharacter(rightCharacter, GetPositon(CharacterPositionType.Right));
				rightCharacter.Vehicle.SetGroundRotatorSign(-1f);
			}
		}
	}
	
	public void RemoveCharacters()
	{
		SingletonMonoBehaviour<GameManager>.Instance.ResetTimeScale();

		if (leftCharacter != null)
		{
			Destroy(leftCharacter.gameObject);
			leftCharacter = null;
		}
		
		if (rightCharacter != null)
		{
			Destroy(rightCharacter.gameObject);
			rightCharacter = null;
		}
	}
	
	private void SetCharacter(Character character, Vector2 position)
	{
		if (character != null)
		{
			// Hooks this character's main ragdoll up to the contact check.
			character.MainRagdoll.OnCharacterJointDestroyed += Character_MainRagdoll_OnCharacterJointDestroyed;
			
			// Увеличим силу разлома суставов
			for (int i = 0; i < character.Ragdolls.Count; i++) 
			{
				var ragdoll = character.Ragdolls[i];
				ragdoll.MaxBreakForceForNecessaryJoints = MAX_BREAK_FORCE_FOR_NECESSARY_JOINTS;
				ragdoll.MaxBreakForceForUnecessaryJoints = MAX_BREAK_FORCE_FOR_UNNECESSARY_JOINTS; 
			}

			character.PlayAudio(false);
			character.UseControll(false);
			character.InitCharacter();
			character.StartCharacter();
			// Parenting first means the position below is read in the background's local space.
			character.CachedTransform.SetParent(backgroundObject.transform);
			character.CachedTransform.localPosition = position;

			var bloodEffectsArray = character.GetComponentsInChildren<BloodEffect>(true);
			foreach(BloodEffect item in bloodEffectsArray)
			{
				if(item != null)
				{
					item.IsAudioPlayed = false;
				}	
			}
		}
	}
	
	private Vector2 GetPositon(CharacterPositionType type)
	{
		switch (type)
		{
		case CharacterPositionType.Left:
			// The left slot mirrors x, so the default (13, 3) puts the left character at (-13, 3)
			// and the right one at (13, 3).
			return new Vector2(-characterPosition.x, characterPosition.y);
		case CharacterPositionType.Right:
			return characterPosition;
		default:
			return Vector2.zero;
		}
	}
	
	private void FlipCharacter(Character character)
	{
		AnchorJointScript.EditAnchorsWithParent(character.gameObject, true);

		if (character != null)
		{
			// A 180° turn about Y mirrors the character horizontally.
			character.CachedTransform.eulerAngles = new Vector3(0f, 180f, 0f);
			
			var jointsArray = character.GetComponentsInChildren<HingeJoint2D>();
			
			foreach(HingeJoint2D item in jointsArray)
			{
				if (item.useLimits == true)
				{
					var limits = item.limits;
					
					JointAngleLimits2D newLimits = new JointAngleLimits2D();
					// The mirrored hinge range is swapped and negated; for example, min -30 and
					// max 60 become min -60 and max 30.
					newLimits.max = Mathf.Abs(limits.min);
					newLimits.min = -Mathf.Abs(limits.max);
					
					item.limits = newLimits;
				}
			}
			
			var transformArray = character.GetComponentsInChildren<Transform>();
			foreach(Transform item in transformArray)
			{
				// Moves the flipped character onto the Additional layer variants, so its layers
				// differ from those of the unflipped one.
				if (GameLayers.CheckLayer(item.gameObject.layer, GameLayers.CharacterLayer) == true)
				{
					item.gameObject.layer = LayerMask.NameToLayer("AdditionalCharacter");
				}
				else if (GameLayers.CheckLayer(item.gameObject.layer, GameLayers.VehicleLayer) == true)
				{
					item.gameObject.layer = LayerMask.NameToLayer("AdditionalVehicle");
				}
				else if (GameLayers.CheckLayer(item.gameObject.layer, GameLayers.CharacterSupportLayer) == true)
				{
					item.gameObject.layer = LayerMask.NameToLayer("AdditionalCharacterSupport");
				}
			}
		}
	}
	
	private void Character_MainRagdoll_OnCharacterJointDestroyed(CharacterPart characterPart)
	{
		// Counts as contact only when the broken part is on one stuff layer and touches the other,
		// in either direction.
		if
		(
			(GameLayers.CheckLayer(characterPart.gameObject.layer, GameLayers.CharacterStuffLayer) == true
			&& characterPart.IsTouching(GameLayers.AdditionalCharacterStuffLayer) == true)
			||
			(GameLayers.CheckLayer(characterPart.gameObject.layer, GameLayers.AdditionalCharacterStuffLayer) == true
			&& characterPart.IsTouching(GameLayers.CharacterStuffLayer) == true)
		)
		{
			if (isContact == false)
			{
				if (OnCharactersContact != null)
				{
					OnCharactersContact();
				}

				isContact = true;
			}
		}
	}
}
