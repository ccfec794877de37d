/*
 * Tracks the store's three premium chest offers and the pool of rewards a premium chest can still
 * grant. The chest items are found in ShopManager's offer list on first access and cached, and the
 * offer flags read CanBuyOffer from them. GetRewardsCount rebuilds the shared rewards dictionary
 * from ShopManager's characters and StatisticsManager's upgrade levels. IsCornerProposalEnable
 * calls it on every read, while AvailableRewards calls it only when the dictionary is empty.
 */
using System.Collections.Generic;
using UnityEngine;

public class StoreItemPremiumChest
{
    StoreItemPremiumChestItem premiumChest_x1;
    StoreItemPremiumChestItem premiumChest_x5;
    StoreItemPremiumChestItem premiumChest_x10;

    /// <summary>
    /// Maps a character ID to UpgradeCharacter or PremiumCharacter; each rebuild clears it before
    /// filling it.
    /// </summary>
    Dictionary<string, RouletteRewardType> availableRewards = new Dictionary<string, RouletteRewardType>();
    /// <summary>
    /// AvailableRewards stores a count here; GetRewardsCount zeroes it but returns its own local
    /// total.
    /// </summary>
    int rewardsCount;

    public bool IsPremiumChestOfferAvailable
    {
        get
        {
            bool value = false;
            // Stays false unless all three offers were found, even if one found offer is buyable.
            if (this.CahedPremiumChest_x1 != null && this.CachedPremiumChest_x5 != null && this.CachedPremiumChest_x10 != null)
            {
                value = this.CahedPremiumChest_x1.CanBuyOffer || this.CachedPremiumChest_x5.CanBuyOffer || this.CachedPremiumChest_x10.CanBuyOffer;
            }

            return value;
        }
    }

    public bool IsCornerProposalEnable
    {
        get
        {
            // Requires a chest in stock and at least one remaining reward; reading this also
            // rebuilds availableRewards as a side effect.
            int premiumStock = StatisticsManager.PremiumChestCount;
            int rewardsCount = GetRewardsCount();

            return premiumStock > 0 && rewardsCount > 0;
        }
    }
    public bool IsPremiumChestOfferX1Available
    {
        get
        {
            return this.CahedPremiumChest_x1.CanBuyOffer;
        }
    }
    public bool IsPremiumChestOfferX5Available
    {
        get
        {
            return this.CachedPremiumChest_x5.CanBuyOffer;
        }
    }
    public bool IsPremiumChestOfferX10Available
    {
        get
        {
            return this.CachedPremiumChest_x10.CanBuyOffer;
        }
    }

    public StoreItemPremiumChestItem CahedPremiumChest_x1
    {
        get
        {
            // The field is set only when a match is found, so a failed lookup (no match, or a
            // match that is not a StoreItemPremiumChestItem) is retried on the next access.
            if (premiumChest_x1 == null)
            {
                this.premiumChest_x1 = ShopManager.Instance.StoreItemsOffers.Find((item) => item.TypeOffer == OfferType.PremiumChest_x1) as StoreItemPremiumChestItem;
            }
            return this.premiumChest_x1;
        }
    }
    public StoreItemPremiumChestItem CachedPremiumChest_x5
    {
        get
        {
            if (premiumChest_x5 == null)
            {
                this.premiumChest_x5 = ShopManager.Instance.StoreItemsOffers.Find((item) => item.TypeOffer == OfferType.PremiumChest_x5) as StoreItemPremiumChestItem;
            }
            return this.premiumChest_x5;
        }
    }
    public StoreItemPremiumChestItem CachedPremiumChest_x10
    {
        get
        {
            if (premiumChest_x10 == null)
            {
                this.premiumChest_x10 = ShopManager.Instance.StoreItemsOffers.Find((item) => item.TypeOffer == OfferType.PremiumChest_x10) as StoreItemPremiumChestItem;
            }
            return this.premiumChest_x10;
        }
    }


    public Dictionary<string, RouletteRewardType> AvailableRewards
    {
        get
        {
            // Once filled, later reads return the stored entries without rechecking levels until
            // GetRewardsCount runs again; an empty pool is rebuilt on every read.
            if (this.availableRewards.Count == 0)
            {
                this.rewardsCount = GetRewardsCount();
            }

            return this.availableRewards;
        }
    }

    public int GetRewardsCount()
    {
        int rewardsCount = 0;
        this.rewardsCount = 0;
        this.availableRewards.Clear();
        List<StoreItemCharacter> characters = ShopManager.Instance.StoreItemsCharacters;
        // Each missing upgrade level counts as one reward. An owned character at level 2 with max
        // 5 adds 3 (levels 2, 3, 4) and an UpgradeCharacter entry; an eligible unowned character
        // at level 0 with max 3 adds 1 + 3 = 4 and a PremiumCharacter entry.
        for (int i = 0, count = characters.Count; i < count; i++)
        {
            StoreItemCharacter character = characters[i];
            if (character != null)
            {
                if (character.CanChoose)
                {
                    // Owned special-challenge characters contribute nothing.
                    if (!character.IsSpecialChallenge)
                    {
                        int currentLevel = StatisticsManager.Instance.GetCharacterUpgradeLevel(character.CharacterID);
                        for (int j = currentLevel; j < character.MaxCharacterUpgradeLevel; j++)
                        {
                            rewardsCount++;
                        }

                        // A character already at max level adds no entry and no count.
                        if (currentLevel < character.MaxCharacterUpgradeLevel)
                        {
                            this.availableRewards.Add(character.CharacterID, RouletteRewardType.UpgradeCharacter);
                        }
                    }
                }
                else
                {
                    // An unowned character qualifies only if it can be won in the roulette and is
                    // not tied to a challenge, secret, daily special, invite or subscription.
                    if (character.CanWinInPremiumRoulette
                        && !character.IsSpecialChallenge
                        && !character.IsSecretCharacter
                        && character.SpecialDailyType == SpecialDailyType.NoSpecial
                        && !character.IsSpecialInvite
                        && !character.IsSpecialSubscribe
                        && character.SubscribeOrInviteType == SubscriptionType.NoSubscribe)
                    {
                        this.availableRewards.Add(character.CharacterID, RouletteRewardType.PremiumCharacter);
                        rewardsCount++;

                        int currentLevel = StatisticsManager.Instance.GetCharacterUpgradeLevel(character.CharacterID);
                        for (int j = currentLevel; j < character.MaxCharacterUpgradeLevel; j++)
                        {
                            rewardsCount++;
                        }
                    }
                }
            }
        }

        CustomDebug.Log(string.Format("Available premium rewards count = {0}", rewardsCount.ToString()));

        // The local total is returned; the field zeroed above keeps that zero unless
        // AvailableRewards assigns it.
        return rewardsCount;
    }
}
