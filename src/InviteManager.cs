using System.Collections.Generic;
using UnityEngine;

public class InviteManager : SingletonMonoBehaviour<InviteManager>
{
	#region Types
	public enum InviteType
	{
		None,
		PSubscribe,
		DSSubscribe
	}
	#endregion

	#region Inspector
	[SerializeField]
	private string inviteLink;
	[SerializeField]
	private int friendsToInvite = 3;
	#endregion

	#region Variables
	private Dictionary<InviteType, StoreItemCharacter> cachedInviteCharacters = new Dictionary<InviteType, StoreItemCharacter>();
	#endregion

	#region Properties
	public Dictionary<InviteType, StoreItemCharacter> CachedInviteCharacters
	{
		get { return cachedInviteCharacters; }
	}

	public InviteType CurrentInviteType { get; set; }

	public StoreItemCharacter CurrentInviteCharacter
	{
		get
		{
			StoreItemCharacter character;
			cachedInviteCharacters.TryGetValue(CurrentInviteType, out character);
			return character;
		}
	}

	public bool IsInviteCharacterAvailable
	{
		get { return NextInviteType() != InviteType.None; }
	}

	public int FriendsToInvite
	{
		get { return friendsToInvite; }
	}

	public int FriendsInvited
	{
		get { return CustomPlayerPrefs.GetInt("Invited_friends_" + CurrentInviteType); }
	}
	#endregion

	#region Unity lifecycle
	private void Start()
	{
		foreach (StoreItemCharacter character in SingletonMonoBehaviour<ShopManager>.Instance.StoreItemsCharacters)
		{
			if (character != null && character.SpecialInviteType != InviteType.None && !cachedInviteCharacters.ContainsKey(character.SpecialInviteType))
			{
				cachedInviteCharacters.Add(character.SpecialInviteType, character);
			}
		}
	}
	#endregion

	#region Methods
	public void ShowPopup()
	{
		CurrentInviteType = NextInviteType();
		if (CurrentInviteType != InviteType.None)
		{
			GUIManager.ShowPopup(PopupType.InviteCharacter);
		}
	}

	public void InviteMultiplayer()
	{
		LLSharingManager.OpenService(inviteLink);
	}

	// Sends an invite for the current invite character; the character is given once enough friends are invited.
	public bool InviteFriend()
	{
		StoreItemCharacter character = CurrentInviteCharacter;
		if (character == null || character.CanChoose)
		{
			return false;
		}
		LLSharingManager.OpenService(inviteLink);
		int invited = FriendsInvited + 1;
		CustomPlayerPrefs.SetInt("Invited_friends_" + CurrentInviteType, invited, true);
		if (invited >= friendsToInvite)
		{
			character.OpenShopItem();
			return true;
		}
		return false;
	}

	private InviteType NextInviteType()
	{
		foreach (KeyValuePair<InviteType, StoreItemCharacter> pair in cachedInviteCharacters)
		{
			if (!pair.Value.CanChoose)
			{
				return pair.Key;
			}
		}
		return InviteType.None;
	}
	#endregion
}
