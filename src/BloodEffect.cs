using UnityEngine;

// Blood from the wound when the part it sits on is torn off.
public class BloodEffect : MonoBehaviour
{
	#region Constants
	private const string BLOOD_SYSTEM = "FX_Blood_shot_2";
	private const string BLOOD_SOUND = "Blood";
	#endregion

	#region Variables
	[SerializeField] private int sortingOrder;

	private bool isAudioPlayed = true;
	private CharacterPart part;
	#endregion

	#region Properties
	public int SortingOrder { get { return sortingOrder; } set { sortingOrder = value; } }
	// Plays a sound with the blood
	public bool IsAudioPlayed { get { return isAudioPlayed; } set { isAudioPlayed = value; } }
	#endregion

	#region Unity lifecycle
	private void OnEnable()
	{
		part = GetComponentInParent<CharacterPart>();
		if (part != null)
		{
			part.OnJointDestroyed += CharacterPart_OnJointDestroyed;
		}
	}

	private void OnDisable()
	{
		if (part != null)
		{
			part.OnJointDestroyed -= CharacterPart_OnJointDestroyed;
		}
	}
	#endregion

	#region Handlers
	private void CharacterPart_OnJointDestroyed(CharacterPart destroyedPart, Joint2D joint)
	{
		if (!destroyedPart.CachedNecessaryJoints.Contains(joint))
		{
			return;
		}
		ParticleSystemHandler blood = SingletonMonoBehaviour<ParticleSystemManager>.Instance.CreateSystem(BLOOD_SYSTEM, false, transform.position, transform.rotation, transform, TransformMode.World);
		if (blood != null)
		{
			SingletonMonoBehaviour<ParticleSystemManager>.Instance.SortSystem(blood, sortingOrder);
			blood.Play(true);
		}
		if (isAudioPlayed)
		{
			SingletonMonoBehaviour<AudioManager>.Instance.PlaySingleAudioWithKey(BLOOD_SOUND, transform);
		}
	}
	#endregion
}
