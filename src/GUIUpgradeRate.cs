using UnityEngine;

// The upgrade level of a character as a row of marks (one per possible upgrade); in the roulette the coming level shows.
public class GUIUpgradeRate : MonoBehaviour
{
	#region Variables
	[SerializeField] private tk2dBaseSprite[] marks;
	[SerializeField] private string activeSpriteName;
	[SerializeField] private string inactiveSpriteName;
	#endregion

	#region Methods
	public void Initialize(string characterID, bool isRoulette)
	{
		StoreItemCharacter character = SingletonMonoBehaviour<ShopManager>.Instance.StoreItemsCharacters.Find(obj => obj.CharacterID == characterID);
		int max = character != null ? character.MaxCharacterUpgradeLevel : 0;
		int level = SingletonMonoBehaviour<StatisticsManager>.Instance.GetCharacterUpgradeLevel(characterID) + (isRoulette ? 1 : 0);
		gameObject.SetActive(max > 0);
		for (int i = 0; i < marks.Length; i++)
		{
			marks[i].gameObject.SetActive(i < max);
			marks[i].SetSprite(i < level ? activeSpriteName : inactiveSpriteName);
		}
	}
	#endregion
}
