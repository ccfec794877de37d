using System;
using UnityEngine;

// Offers InviteManager's current invite character for inviting friends (PopupType.InviteCharacter): each Invite counts
// a friend; when enough are invited the character is given and OnAllfriendsInvited tells the shop.
public class InviteCharacterPopup : GUIPopup
{
	#region Variables
	public static Action<GUICharacter> OnAllfriendsInvited;

	[SerializeField] private Transform animationTransform;
	[SerializeField] private tk2dTextMesh nameLabel;
	[SerializeField] private tk2dTextMesh countLabel;
	[SerializeField] private tk2dUIItem inviteButton;

	private GUICharacter characterPrefab;
	#endregion

	#region Mono
	protected override void OnEnable()
	{
		base.OnEnable();
		inviteButton.OnClick += InviteButton_OnClick;
	}

	protected override void OnDisable()
	{
		base.OnDisable();
		inviteButton.OnClick -= InviteButton_OnClick;
	}
	#endregion

	#region Methods
	public override void Show(Action<GUIControl> onFinished, bool immediately, float delay, bool callInvokes)
	{
		StoreItemCharacter character = SingletonMonoBehaviour<InviteManager>.Instance.CurrentInviteCharacter;
		characterPrefab = character != null ? GUIManager.GUICharacters.Find(obj => obj.CharacterID == character.CharacterID) : null;
		if (characterPrefab != null && animationTransform.childCount == 0)
		{
			GUICharacter guiCharacter = Instantiate(characterPrefab, animationTransform);
			guiCharacter.CachedTransform.localPosition = Vector3.zero;
			guiCharacter.Sortinglayer = "GUI_Popup_Elements";
			guiCharacter.PlayIdleSequence();
			nameLabel.text = guiCharacter.CharacterName;
		}
		UpdateCount();
		base.Show(onFinished, immediately, delay, callInvokes);
	}

	private void UpdateCount()
	{
		InviteManager manager = SingletonMonoBehaviour<InviteManager>.Instance;
		countLabel.text = manager.FriendsInvited + "/" + manager.FriendsToInvite;
	}

	private void InviteButton_OnClick()
	{
		SingletonMonoBehaviour<AudioManager>.Instance.PlaySingleAudioWithKey("ButtonPress2");
		bool allInvited = SingletonMonoBehaviour<InviteManager>.Instance.InviteFriend();
		UpdateCount();
		if (allInvited)
		{
			if (characterPrefab != null && OnAllfriendsInvited != null)
			{
				OnAllfriendsInvited(characterPrefab);
			}
			Hide();
		}
	}
	#endregion
}
