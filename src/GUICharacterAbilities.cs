/*
 * Fills a character info panel with a speed bar and up to three ability slots, or hides the whole
 * panel when given no character. SetAbilities is the only entry point and does all the work in one
 * pass: it sets the speed widgets first, then each ability slot from the third down to the first.
 * Every serialized reference is null-checked before use, so any widget left unassigned in the
 * inspector is skipped and the rest still update.
 */
using UnityEngine;

public class GUICharacterAbilities : MonoBehaviour
{
	[SerializeField]
	private GUILayoutCell abilityCell3;

	[SerializeField]
	private tk2dSprite abilityBackActive3;

	[SerializeField]
	private tk2dSprite abilityBackInActive3;

	[SerializeField]
	private tk2dSprite abilityIcon3;

	[SerializeField]
	private tk2dTextMesh abilityName3;

	[SerializeField]
	private tk2dTextMesh abilityDescription3;

	[SerializeField]
	private GUILayoutCell abilityCell2;

	[SerializeField]
	private tk2dSprite abilityBackActive2;

	[SerializeField]
	private tk2dSprite abilityBackInActive2;

	[SerializeField]
	private tk2dSprite abilityIcon2;

	[SerializeField]
	private tk2dTextMesh abilityName2;

	[SerializeField]
	private tk2dTextMesh abilityDescription2;

	[SerializeField]
	private GUILayoutCell abilityCell1;

	[SerializeField]
	private tk2dSprite abilityBackActive1;

	[SerializeField]
	private tk2dSprite abilityBackInActive1;

	[SerializeField]
	private tk2dSprite abilityIcon1;

	[SerializeField]
	private tk2dTextMesh abilityName1;

	[SerializeField]
	private tk2dTextMesh abilityDescription1;

	/// <summary>
	/// Filled from CharacterSpeed divided by 500, so 500 is the speed that fills the bar.
	/// </summary>
	[SerializeField]
	private tk2dProgressBar speedBar;

	[SerializeField]
	private tk2dTextMesh speedBarValue;

	[SerializeField]
	private tk2dTextMesh speedName;

	[SerializeField]
	private tk2dTextMesh speedDescription;

	/// <summary>
	/// The character must have a non-null CharacterAbilities array, because its Length is read
	/// without a check. Abilities beyond the third are not shown.
	/// </summary>
	public void SetAbilities(GUICharacter character)
	{
		if (character != null)
		{
			base.gameObject.SetActive(true);
			if (speedBar != null)
			{
				// For example, a speed of 250 gives a fill of 250 / 500 = 0.5, half the bar.
				speedBar.fillAmount = (float)character.CharacterSpeed / 500f;
			}
			if (speedBarValue != null)
			{
				speedBarValue.text = character.CharacterSpeed.ToString();
			}
			if (speedName != null)
			{
				speedName.text = LocalisationManager.LocalizedStringOrSource("ui.shop.name.speed");
			}
			if (speedDescription != null)
			{
				speedDescription.text = LocalisationManager.LocalizedStringOrSource("ui.shop.description.speed");
			}
			AbilitiesType[] characterAbilities = character.CharacterAbilities;
			int abilitiesCount = characterAbilities.Length;
			// Slot 3 is used only when there are at least three abilities. With two abilities it
			// is false, so the cell, active back, icon, name and description are hidden and the
			// inactive back is shown.
			bool hasThirdAbility = abilitiesCount > 2;
			if (abilityCell3 != null)
			{
				abilityCell3.gameObject.SetActive(hasThirdAbility);
			}
			if (abilityBackActive3 != null)
			{
				abilityBackActive3.gameObject.SetActive(hasThirdAbility);
			}
			if (abilityBackInActive3 != null)
			{
				// The inactive back is the inverse of the others, so an empty slot still shows a
				// placeholder background.
				abilityBackInActive3.gameObject.SetActive(!hasThirdAbility);
			}
			if (abilityIcon3 != null)
			{
				abilityIcon3.gameObject.SetActive(hasThirdAbility);
				// The icon, name and description are updated only for a used slot, so a hidden
				// slot keeps its old content without reading past the end of the array.
				if (hasThirdAbility)
				{
					// Slot 3 shows the ability at index 2. Its icon, name and description all come
					// from the character's lookups for that ability.
					abilityIcon3.SetSprite(character.IconAbility(characterAbilities[2]));
				}
			}
			if (abilityName3 != null)
			{
				abilityName3.gameObject.SetActive(hasThirdAbility);
				if (hasThirdAbility)
				{
					abilityName3.text = character.NameAbility(characterAbilities[2]);
				}
			}
			if (abilityDescription3 != null)
			{
				abilityDescription3.gameObject.SetActive(hasThirdAbility);
				if (hasThirdAbility)
				{
					abilityDescription3.text = character.DescriptionAbility(characterAbilities[2]);
				}
			}
			// With one ability this is false and slot 2 is hidden. With two or more it shows index
			// 1.
			bool hasSecondAbility = abilitiesCount > 1;
			if (abilityCell2 != null)
			{
				abilityCell2.gameObject.SetActive(hasSecondAbility);
			}
			if (abilityBackActive2 != null)
			{
				abilityBackActive2.gameObject.SetActive(hasSecondAbility);
			}
			if (abilityBackInActive2 != null)
			{
				abilityBackInActive2.gameObject.SetActive(!hasSecondAbility);
			}
			if (abilityIcon2 != null)
			{
				abilityIcon2.gameObject.SetActive(hasSecondAbility);
				if (hasSecondAbility)
				{
					abilityIcon2.SetSprite(character.IconAbility(characterAbilities[1]));
				}
			}
			if (abilityName2 != null)
			{
				abilityName2.gameObject.SetActive(hasSecondAbility);
				if (hasSecondAbility)
				{
					abilityName2.text = character.NameAbility(characterAbilities[1]);
				}
			}
			if (abilityDescription2 != null)
			{
				abilityDescription2.gameObject.SetActive(hasSecondAbility);
				if (hasSecondAbility)
				{
					abilityDescription2.text = character.DescriptionAbility(characterAbilities[1]);
				}
			}
			// Only an empty ability array hides slot 1. Any non-empty array shows index 0 here.
			bool hasFirstAbility = abilitiesCount > 0;
			if (abilityCell1 != null)
			{
				abilityCell1.gameObject.SetActive(hasFirstAbility);
			}
			if (abilityBackActive1 != null)
			{
				abilityBackActive1.gameObject.SetActive(hasFirstAbility);
			}
			if (abilityBackInActive1 != null)
			{
				abilityBackInActive1.gameObject.SetActive(!hasFirstAbility);
			}
			if (abilityIcon1 != null)
			{
				abilityIcon1.gameObject.SetActive(hasFirstAbility);
				if (hasFirstAbility)
				{
					abilityIcon1.SetSprite(character.IconAbility(characterAbilities[0]));
				}
			}
			if (abilityName1 != null)
			{
				abilityName1.gameObject.SetActive(hasFirstAbility);
				if (hasFirstAbility)
				{
					abilityName1.text = character.NameAbility(characterAbilities[0]);
				}
			}
			if (abilityDescription1 != null)
			{
				abilityDescription1.gameObject.SetActive(hasFirstAbility);
				if (hasFirstAbility)
				{
					abilityDescription1.text = character.DescriptionAbility(characterAbilities[0]);
				}
			}
		}
		else
		{
			base.gameObject.SetActive(false);
		}
	}
}
