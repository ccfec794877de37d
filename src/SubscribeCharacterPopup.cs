using System;
using UnityEngine;

// Offers a character for following the game on a social network (PopupType.Subscribe): Subscribe opens the page and
// gives the character, then OnSubscribe tells the shop.
public class SubscribeCharacterPopup : GUIPopup
{
	#region Variables
	public static Action<GUICharacter> OnSubscribe;

	[SerializeField] private Transform animationTransform;
	[SerializeField] private tk2dTextMesh nameLabel;
	[SerializeField] private tk2dTextMesh messageLabel;
	[SerializeField] private tk2dUIItem subscribeButton;

	private SubscribeType subscribeType;
	#endregion

	#region Mono
	protected override void OnEnable()
	{
		base.OnEnable();
		subscribeButton.OnClick += SubscribeButton_OnClick;
	}

	protected override void OnDisable()
	{
		base.OnDisable();
		subscribeButton.OnClick -= SubscribeButton_OnClick;
	}
	#endregion

	#region Methods
	public void SetSubscribeType(SubscribeType type)
	{
		subscribeType = type;
		messageLabel.text = LocalisationManager.LocalizedStringOrSource("ui.popup.subscribe." + type.ToString().ToLower());
		StoreItemCharacter character = SingletonMonoBehaviour<ShopManager>.Instance.StoreItemsCharacters.Find(obj => obj.SubscribeType == type);
		GUICharacter prefab = character != null ? GUIManager.GUICharacters.Find(obj => obj.CharacterID == character.CharacterID) : null;
		if (prefab != null)
		{
			GUICharacter guiCharacter = Instantiate(prefab, animationTransform);
			guiCharacter.CachedTransform.localPosition = Vector3.zero;
			guiCharacter.Sortinglayer = "GUI_Popup_Elements";
			guiCharacter.PlayIdleSequence();
			nameLabel.text = guiCharacter.CharacterName;
		}
	}

	private void SubscribeButton_OnClick()
	{
		SingletonMonoBehaviour<AudioManager>.Instance.PlaySingleAudioWithKey("ButtonPress2");
		SingletonMonoBehaviour<SubscribeManager>.Instance.SubscribeForCharacter(subscribeType, character =>
		{
			GUICharacter guiCharacter = character != null ? GUIManager.GUICharacters.Find(obj => obj.CharacterID == character.CharacterID) : null;
			if (guiCharacter != null && OnSubscribe != null)
			{
				OnSubscribe(guiCharacter);
			}
			Hide();
		});
	}
	#endregion
}
