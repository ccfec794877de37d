using System;
using System.Collections.Generic;
using UnityEngine;

// The campaign's level packs (ScreenType.Packs): one card per LevelManager pack (its button is named "pack_<id>"); an
// open pack chosen is shown alone with its levels (OnLevelsSelected(true)), Back returns to all packs, then to the main
// menu. On show it opens the packs that the stars now unlock, and a pack reward that the result screen left to open.
// A locked pack tapped offers all packs (UnlockAllPacksPopup); once they are bought, the cards show them open.
public class PacksScreen : GUIScreen
{
	#region Variables
	public static event Action<bool> OnLevelsSelected;

	[SerializeField] private GUILevelPackItem packItemPrefab;
	[SerializeField] private Transform packsContent;
	[SerializeField] private tk2dUIItem backButton;

	private readonly List<GUILevelPackItem> packItems = new List<GUILevelPackItem>();
	private bool isLevels;
	#endregion

	#region Mono
	private void OnEnable()
	{
		backButton.OnClick += BackButton_OnClick;
		UnlockAllPacksPopup.OnUnlockPacksBuy += ShowPacks;
	}

	private void OnDisable()
	{
		backButton.OnClick -= BackButton_OnClick;
		UnlockAllPacksPopup.OnUnlockPacksBuy -= ShowPacks;
	}
	#endregion

	#region Show & Hide
	public override void Show(Action<GUIControl> onFinished, bool immediately, float delay, bool callInvokes)
	{
		LevelManager levelManager = SingletonMonoBehaviour<LevelManager>.Instance;
		List<LevelsPack> packs = levelManager.Packs;
		List<bool> wasOpen = packs.ConvertAll(pack => pack.IsStarsOpenPack);
		levelManager.CheckPacks();
		foreach (GUILevelPackItem item in packItems)
		{
			Destroy(item.gameObject);
		}
		packItems.Clear();
		for (int i = 0; i < packs.Count; i++)
		{
			LevelsPack pack = packs[i];
			GUILevelPackItem item = Instantiate(packItemPrefab, packsContent);
			item.InitLevelsPack(pack, i);
			item.OnLockClick += obj => GUIManager.ShowPopup(PopupType.UnlockAllPacks);
			packItems.Add(item);
			tk2dUIItem button = item.GetComponent<tk2dUIItem>();
			if (button != null)
			{
				button.name = "pack_" + pack.PackId;
				button.OnClick += () => SelectPack(pack);
			}
			if (pack.IsStarsOpenPack && !wasOpen[i])
			{
				item.PlayUnlockEffect(obj => obj.CheckLevelsPack());
			}
		}
		LevelsPack current = levelManager.CurrentLevelsPack;
		if (current != null && current.IsStarsOpenPack)
		{
			SelectPack(current);
		}
		else
		{
			ShowPacks();
		}
		base.Show(onFinished, immediately, delay, callInvokes);
		OpenPackReward(current);
	}
	#endregion

	#region Methods
	private void SelectPack(LevelsPack pack)
	{
		if (!pack.IsStarsOpenPack)
		{
			return;
		}
		foreach (GUILevelPackItem item in packItems)
		{
			item.gameObject.SetActive(item.LevelsPack == pack);
		}
		SetLevels(true);
	}

	private void ShowPacks()
	{
		foreach (GUILevelPackItem item in packItems)
		{
			item.gameObject.SetActive(true);
			item.CheckLevelsPack();
		}
		SetLevels(false);
	}

	private void SetLevels(bool levels)
	{
		isLevels = levels;
		if (OnLevelsSelected != null)
		{
			OnLevelsSelected(levels);
		}
	}

	private void OpenPackReward(LevelsPack pack)
	{
		SinglePlayerRewardManager rewardManager = SingletonMonoBehaviour<SinglePlayerRewardManager>.Instance;
		if (!rewardManager.IsNeedOpenReward || pack == null)
		{
			return;
		}
		rewardManager.IsNeedOpenReward = false;
		GUILevelPackItem item = packItems.Find(obj => obj.LevelsPack == pack);
		rewardManager.OpenReward(pack.PackId, info =>
		{
			if (item != null)
			{
				item.PlaySecretChestAnimation();
				item.CheckLevelsPack();
			}
			UpgradeCharacterPopup.ShowPopup(info.characterId, info.rewardType);
		});
	}

	private void BackButton_OnClick()
	{
		SingletonMonoBehaviour<AudioManager>.Instance.PlaySingleAudioWithKey("ButtonPress2");
		if (isLevels)
		{
			ShowPacks();
		}
		else
		{
			GUIManager.ShowNextScreen(ScreenType.Main);
		}
	}
	#endregion
}
