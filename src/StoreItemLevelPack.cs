using UnityEngine;

public class StoreItemLevelPack : StoreItem
{
	[SerializeField, Enum(typeof(LevelPackID))]
	private string packID;

	private LevelsPack cachedLevelPack;

	public LevelsPack CachedLevelPack
	{
		get
		{
			if (cachedLevelPack == null)
			{
				cachedLevelPack = SingletonMonoBehaviour<LevelManager>.Instance.Packs.Find((pack) => pack.PackId == packID);
			}
			return cachedLevelPack;
		}
	}

	public override void OpenShopItem()
	{
		base.OpenShopItem();
		if (CachedLevelPack != null)
		{
			CachedLevelPack.IsStarsOpenPack = true;
		}
	}
}
