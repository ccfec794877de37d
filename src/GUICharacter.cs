using Spine.Unity;
using UnityEngine;

// A character shown in the GUI (shop cards, popups, lobby): its Spine skeleton, idle/wave animations, sorting, and the
// shop description (speed, abilities). GUIManager.GUICharacters holds one prefab per character id.
public class GUICharacter : MonoBehaviour
{
	#region Variables
	[SerializeField] private string characterID;
	[SerializeField] private int characterSpeed;
	[SerializeField] private AbilitiesType[] characterAbilities = new AbilitiesType[0];
	[SerializeField] private SkeletonAnimation skeletonAnimation;
	[SerializeField, SpineAnimation("", "skeletonAnimation")] private string animationIdleShort = "idle_short";
	[SerializeField, SpineAnimation("", "skeletonAnimation")] private string animationIdleLong = "idle_long";
	[SerializeField, SpineAnimation("", "skeletonAnimation")] private string animationWave = "wave";

	private Transform cachedTransform;
	#endregion

	#region Properties
	public string CharacterID { get { return characterID; } }

	public string CharacterName { get { return LocalisationManager.LocalizedStringOrSource("ui.character.name." + characterID); } }

	public string CharacterIcon { get { return "icon_" + characterID; } }

	public int CharacterSpeed { get { return characterSpeed; } }

	public AbilitiesType[] CharacterAbilities { get { return characterAbilities; } }

	public SkeletonAnimation SkeletonAnimation { get { return skeletonAnimation; } }

	public GUICharacterUpgradeFX GUICharacterUpgradeFX { get { return GetComponentInChildren<GUICharacterUpgradeFX>(true); } }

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

	public int SortingOrder
	{
		get { return skeletonAnimation.MeshRenderer.sortingOrder; }
		set { skeletonAnimation.MeshRenderer.sortingOrder = value; }
	}

	public string Sortinglayer
	{
		set { skeletonAnimation.MeshRenderer.sortingLayerName = value; }
	}
	#endregion

	#region Animations
	public void Stop()
	{
		skeletonAnimation.State.ClearTracks();
		skeletonAnimation.Skeleton.SetToSetupPose();
	}

	public void PlayIdleShort(bool loop)
	{
		skeletonAnimation.State.SetAnimation(0, animationIdleShort, loop);
	}

	public void PlayIdleLong()
	{
		skeletonAnimation.State.SetAnimation(0, animationIdleLong, true);
	}

	public void PlayIdleSequence()
	{
		PlayIdleShort(false);
		skeletonAnimation.State.AddAnimation(0, animationIdleLong, true, 0f);
	}

	public void PlayWave(bool loop)
	{
		skeletonAnimation.State.SetAnimation(0, animationWave, loop);
		if (!loop)
		{
			skeletonAnimation.State.AddAnimation(0, animationIdleLong, true, 0f);
		}
	}
	#endregion

	#region Abilities
	public string IconAbility(AbilitiesType ability)
	{
		return "icon_ability_" + ability.ToString().ToLower();
	}

	public string NameAbility(AbilitiesType ability)
	{
		return LocalisationManager.LocalizedStringOrSource("ui.shop.name." + ability.ToString().ToLower());
	}

	public string DescriptionAbility(AbilitiesType ability)
	{
		return LocalisationManager.LocalizedStringOrSource("ui.shop.description." + ability.ToString().ToLower());
	}
	#endregion
}
