/*
 * Describes the starter pack shop offer: a coin amount plus three character items. Two items are
 * chosen by configured IDs, and the third is the first character flagged IsSpecialStarterPack. The
 * character items and the related old starter offer are looked up lazily from ShopManager and
 * cached once found. The offer is buyable only while neither it nor the old starter offer has been
 * bought, and opening it adds coins and opens all three character items.
 */
using System;
using UnityEngine;

/// <summary>
/// Предложение о покупке Стартового пака в магазине
/// </summary>
public class StoreItemOfferStarterPack : StoreItemOffer
{
	#region Fields

	/// <summary>
	/// Количество монет сколько даст пак
	/// </summary>
	[SerializeField]
	private int coinsAddPack = 0;

	/// <summary>
	/// Левый персонаж из пака
	/// </summary>
	[SerializeField, Enum(typeof(CharacterID))]
	private string middleLeftCharacterID;

	/// <summary>
	/// Правый персонаж из пака
	/// </summary>
	[SerializeField, Enum(typeof(CharacterID))]
	private string middleRightCharacterID;

	/// <summary>
	/// Секретный персонаж из пака
	/// </summary>
	private StoreItemCharacter cachedSecretStoreCharacter = null;

	private StoreItemCharacter cachedMiddleLeftStoreCharacter = null;
	private StoreItemCharacter cachedMiddleRightStoreCharacter = null;
	
	private StoreItemOfferStarterPackOld cachedStoreItemOfferStarterPackOld = null;

	#endregion

	#region Properties

	/// <summary>
	/// Возвращает предложение старого пака
	/// </summary>
	/// <value>Старое предложение</value>
	private StoreItemOfferStarterPackOld CachedOfferStarterPackOld
	{
		get
		{
			// Searches only when ShopManager has an old-offers list. A missing list or match
			// leaves the cache null, which makes CanBuyOffer false.
			if (cachedStoreItemOfferStarterPackOld == null && SingletonMonoBehaviour<ShopManager>.Instance.StoreItemsOffersOld != null)
			{
				cachedStoreItemOfferStarterPackOld = SingletonMonoBehaviour<ShopManager>.Instance.StoreItemsOffersOld.Find((offer) => offer.TypeOffer == OfferType.Starter)
					as StoreItemOfferStarterPackOld;
			}

			return cachedStoreItemOfferStarterPackOld;
		}
	}

	public StoreItemCharacter CachedMiddleLeftStoreCharacter
	{
		get
		{
			// Linear scan of the shop's character items for the first one whose CharacterID equals
			// middleLeftCharacterID. If none matches, null is returned and the scan repeats next
			// time.
			if (cachedMiddleLeftStoreCharacter == null)
			{
				int length = SingletonMonoBehaviour<ShopManager>.Instance.StoreItemsCharacters.Count;
					
				for (int i = 0; i < length; i++)
				{
					StoreItemCharacter obj = SingletonMonoBehaviour<ShopManager>.Instance.StoreItemsCharacters[i];
						
					if (obj != null && obj.CharacterID == middleLeftCharacterID)
					{
						cachedMiddleLeftStoreCharacter = obj;
						break;
					}
				}
			}
			
			return cachedMiddleLeftStoreCharacter;
		}
	}
	
	public StoreItemCharacter CachedMiddleRightStoreCharacter
	{
		get
		{
			// Same lookup, keyed by middleRightCharacterID.
			if (cachedMiddleRightStoreCharacter == null)
			{
				int length = SingletonMonoBehaviour<ShopManager>.Instance.StoreItemsCharacters.Count;
					
				for (int i = 0; i < length; i++)
				{
					StoreItemCharacter obj = SingletonMonoBehaviour<ShopManager>.Instance.StoreItemsCharacters[i];
						
					if (obj != null && obj.CharacterID == middleRightCharacterID)
					{
						cachedMiddleRightStoreCharacter = obj;
						break;
					}
				}
			}
			
			return cachedMiddleRightStoreCharacter;
		}
	}
	
	/// <summary>
	/// Возвращает <see cref="StoreItemCharacter"/> секретного персонажа
	/// </summary>
	/// <value>
	/// <see cref="StoreItemCharacter"/>
	/// </value>
	public StoreItemCharacter CachedSecretStoreCharacter
	{
		get
		{
			// Picks the first character item flagged IsSpecialStarterPack, regardless of ID. The
			// old starter offer resolves its character the same way, so both reach the same item.
			if (cachedSecretStoreCharacter == null)
			{
				int length = SingletonMonoBehaviour<ShopManager>.Instance.StoreItemsCharacters.Count;
				
				for (int i = 0; i < length; i++)
				{
					StoreItemCharacter obj = SingletonMonoBehaviour<ShopManager>.Instance.StoreItemsCharacters[i];
					
					if (obj != null && obj.IsSpecialStarterPack)
					{
						cachedSecretStoreCharacter = obj;
						break;
					}
				}
			}
			
			return cachedSecretStoreCharacter;
		}
	}

	/// <summary>
	/// Тип предложения
	/// </summary>
	/// <value>Тип предложения</value>
	public override OfferType TypeOffer
	{
		get
		{
			return OfferType.Starter;
		}
	}

	/// <summary>
	/// Возвращает значение - может ли игрок купить этот пак
	/// </summary>
	/// <value>Можно купить пак или нельзя</value>
	public override bool CanBuyOffer
	{
		get
		{
			// Buyable only when this offer is not bought, the old starter offer exists and the old
			// offer itself is still buyable. For example, a bought old offer blocks this one.
			bool result = !Bought;
			result &= CachedOfferStarterPackOld != null;
			
			if (result)
			{
				result &= CachedOfferStarterPackOld.CanBuyOffer;
			}
			
			return result;
		}
	}

	/// <summary>
	/// Количество монет в паке
	/// </summary>
	public string CoinsAddPack
	{
		get
		{
			return coinsAddPack.ToString();
		}
	}

	#endregion

	#region Methods

	/// <summary>
	/// Открытие пака
	/// </summary>
	public override void OpenShopItem()
	{
		if (!SingletonMonoBehaviour<GameManager>.Instance.IsPayedVersion)
		{
			base.OpenShopItem();
			
			// Coins double when IsDoubleCoins is set: a pack of 500 adds 1000. All three character
			// items must resolve, since each one is dereferenced.
			SingletonMonoBehaviour<StatisticsManager>.Instance.Coins += coinsAddPack
				* (SingletonMonoBehaviour<StatisticsManager>.Instance.IsDoubleCoins ? 2 : 1);
				
			CachedSecretStoreCharacter.OpenShopItem();
			CachedMiddleLeftStoreCharacter.OpenShopItem();
			CachedMiddleRightStoreCharacter.OpenShopItem();
		}
		else
		{
			base.OpenShopItem();
			
			SingletonMonoBehaviour<StatisticsManager>.Instance.Coins += coinsAddPack
				* (SingletonMonoBehaviour<StatisticsManager>.Instance.IsDoubleCoins ? 2 : 1);
				
			CachedSecretStoreCharacter.OpenShopItem();
			CachedMiddleLeftStoreCharacter.OpenShopItem();
			CachedMiddleRightStoreCharacter.OpenShopItem();
		}
	}

	/// <summary>
	/// Покупаем предложение
	/// </summary>
	/// <param name="callback">Callback</param>
	public override void Buy(Action<bool> callback)
	{
		// Wraps the callback so that a null callback is tolerated; the base purchase result is
		// forwarded unchanged.
		Action<bool> onBuy = (obj) =>
		{
			if (callback != null)
			{
				callback(obj);
			}
		};
		
		base.Buy(onBuy);
	}

	#endregion
}
