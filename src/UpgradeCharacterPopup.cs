using UnityEngine;

// Tells of a character won or upgraded (roulette, pack reward): the character with its upgrade level; Choose makes it
// the current character.
public class UpgradeCharacterPopup : GUIPopup
{
	#region Variables
	[SerializeField] private Transform animationTransform;
	[SerializeField] private tk2dTextMesh titleLabel;
	[SerializeField] private tk2dTextMesh nameLabel;
	[SerializeField] private GUIUpgradeRate upgradeRate;
	[SerializeField] private tk2dUIItem chooseButton;

	private string characterID;
	private GUICharacter currentGUICharacter;
	#endregion

	#region Mono
	protected override void OnEnable()
	{
		base.OnEnable();
		chooseButton.OnClick += ChooseButton_OnClick;
	}

	protected override void OnDisable()
	{
		base.OnDisable();
		chooseButton.OnClick -= ChooseButton_OnClick;
	}
	#endregion

	#region Methods
	public static void ShowPopup(string characterID, RewardType rewardType)
	{
		GUIManager.ShowPopup(PopupType.UpgradeCharacter, null, popup => ((UpgradeCharacterPopup)popup).Initialize(characterID, rewardType));
	}

	private void Initialize(string id, RewardType rewardType)
	{
		characterID = id;
		titleLabel.text = LocalisationManager.LocalizedStringOrSource(rewardType == RewardType.Upgrade ? "ui.popup.upgrade.character.title" : "ui.popup.new.character.title");
		upgradeRate.Initialize(id, false);
		GUICharacter prefab = GUIManager.GUICharacters.Find(obj => obj.CharacterID == id);
		if (prefab != null)
		{
			currentGUICharacter = Instantiate(prefab, animationTransform);
			currentGUICharacter.CachedTransform.localPosition = Vector3.zero;
			currentGUICharacter.Sortinglayer = "GUI_Popup_Elements";
			currentGUICharacter.SortingOrder = 10;
			currentGUICharacter.PlayIdleSequence();
			nameLabel.text = currentGUICharacter.CharacterName;
		}
	}

	private void ChooseButton_OnClick()
	{
		SingletonMonoBehaviour<AudioManager>.Instance.PlaySingleAudioWithKey("ButtonPress2");
		SingletonMonoBehaviour<CharacterManager>.Instance.CurrentCharacterID = characterID;
		Hide();
	}
	#endregion
}
