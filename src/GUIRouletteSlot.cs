using UnityEngine;

// A slot of the roulette: the reward's icon and label. During the spin a character reward shows as a mystery icon;
// the label fades at the spin's end and the slots open with the reward.
public class GUIRouletteSlot : MonoBehaviour
{
	#region Variables
	[SerializeField] private tk2dBaseSprite icon;
	[SerializeField] private tk2dTextMesh label;
	[SerializeField] private GUIControl labelControl;
	[SerializeField] [SpriteName("icon")] private string[] coinsSpriteNames = new string[4];
	[SerializeField] [SpriteName("icon")] private string characterSpriteName;
	[SerializeField] [SpriteName("icon")] private string upgradeSpriteName;
	[SerializeField] [SpriteName("icon")] private string incognitoSpriteName;

	private RouletteReward reward;
	#endregion

	#region Methods
	public void InitSlot(RouletteReward slotReward)
	{
		reward = slotReward;
		gameObject.SetActive(true);
		bool isCharacter = reward.rewardType == RouletteRewardType.PremiumCharacter || reward.rewardType == RouletteRewardType.UpgradeCharacter;
		icon.SetSprite(isCharacter ? incognitoSpriteName : coinsSpriteNames[(int)reward.rewardType]);
		label.text = isCharacter ? "?" : reward.coins.ToString();
		labelControl.ShowImmediately();
	}

	public void DeinitSlot()
	{
		reward = null;
		gameObject.SetActive(false);
	}

	public void PrepareSlot()
	{
		labelControl.Hide();
	}

	public void OpenSlot()
	{
		if (reward == null)
		{
			return;
		}
		switch (reward.rewardType)
		{
			case RouletteRewardType.PremiumCharacter:
				icon.SetSprite(characterSpriteName);
				break;
			case RouletteRewardType.UpgradeCharacter:
				icon.SetSprite(upgradeSpriteName);
				break;
		}
		label.text = reward.WinDescription();
		labelControl.Show();
	}
	#endregion
}
