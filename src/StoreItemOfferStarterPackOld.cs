/*
 * An earlier starter offer that grants coins and one character, the first item flagged
 * IsSpecialStarterPack. Opening it also sets the No_ADS preference, and a successful purchase
 * marks the character purchase tutorial completed.
 */
using System;
using UnityEngine;

public class StoreItemOfferStarterPackOld : StoreItemOffer
{
	#region Fields

	[SerializeField]
	private int coinsAddPack = 0;

	private StoreItemCharacter cachedStoreCharacter = null;

	#endregion

	#region Properties

	public StoreItemCharacter CachedStoreCharacter
	{
		get
		{
			if (cachedStoreCharacter == null)
			{
				for (int i = 0; i < SingletonMonoBehaviour<ShopManager>.Instance.StoreItemsCharacters.Count; i++)
				{
					StoreItemCharacter obj = SingletonMonoBehaviour<ShopManager>.Instance.StoreItemsCharacters[i];
					
					if (obj != null && obj.IsSpecialStarterPack)
					{
						cachedStoreCharacter = obj;
						break;
					}
				}
			}
			
			return cachedStoreCharacter;
		}
	}

	public override OfferType TypeOffer
	{
		get
		{
			return OfferType.Starter;
		}
	}

	/// <summary>
	/// Buyable until bought; the new starter offer's CanBuyOffer also depends on this value.
	/// </summary>
	public override bool CanBuyOffer
	{
		get
		{
			bool result = !Bought;
			return result;
		}
	}

	public string CoinsAddPack
	{
		get
		{
			return coinsAddPack.ToString();
		}
	}

	#endregion

	#region Methods

	public override void OpenShopItem()
	{
		base.OpenShopItem();
		
		CustomPlayerPrefs.SetBool("No_ADS", true, true);
		// Coins double under IsDoubleCoins, as in the new pack; the character must resolve, since
		// it is dereferenced.
		SingletonMonoBehaviour<StatisticsManager>.Instance.Coins += coinsAddPack * (SingletonMonoBehaviour<StatisticsManager>.Instance.IsDoubleCoins ? 2 : 1);
		CachedStoreCharacter.OpenShopItem();
	}

	public override void Buy(Action<bool> callback)
	{
		Action<bool> onBuy = (obj) =>
		{
			// Only a successful purchase sets the tutorial flag; the result is forwarded either
			// way.
			if (obj == true)
			{
				SingletonMonoBehaviour<StatisticsManager>.Instance.CharacterPurchaseTutorialCompleted = true;
			}

			if (callback != null)
			{
				callback(obj);
			}
		};
		
		base.Buy(onBuy);
	}

	#endregion
}
