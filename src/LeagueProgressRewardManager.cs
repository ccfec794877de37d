using System.Collections.Generic;
using UnityEngine;

public class LeagueProgressRewardManager : SingletonMonoBehaviour<LeagueProgressRewardManager>
{
	#region Inspector
	[SerializeField]
	private List<LeagueRewardInfo> rewards = new List<LeagueRewardInfo>();
	#endregion

	#region Variables
	private LeagueRewardInfo currentReward;
	private bool isDeltaRewardAvailable;
	#endregion

	#region Properties
	public bool IsDeltaRewardAvailable
	{
		get { return isDeltaRewardAvailable; }
	}
	#endregion

	#region Methods
	// A reward waits when the new rating reaches a rank that has a reward not yet received.
	public bool CheckIfRewardAvailable(int oldRating, int newRating)
	{
		MultiplayerGameManager manager = SingletonMonoBehaviour<MultiplayerGameManager>.Instance;
		int newRank = manager.GetRank(newRating);
		currentReward = null;
		if (newRank > manager.GetRank(oldRating) && !CustomPlayerPrefs.GetBool("League_reward_received_" + newRank))
		{
			currentReward = rewards.Find((info) => info.rank == newRank);
		}
		return currentReward != null;
	}

	// Past the last league every DeltaRating points is a new rank that gives a chest.
	public bool CheckIfDeltaRewardAvailable(int oldRating, int newRating)
	{
		MultiplayerGameManager manager = SingletonMonoBehaviour<MultiplayerGameManager>.Instance;
		int newRank = manager.GetRank(newRating);
		return newRank > manager.GetMaxRank() && newRank > manager.GetRank(oldRating);
	}

	public void AddDeltaRating(int deltaRating)
	{
		NetworkUser user = NetworkUserManager.Instance.CurrentNetworkUser;
		if (user != null && CheckIfDeltaRewardAvailable(user.Rating, user.Rating + deltaRating))
		{
			isDeltaRewardAvailable = true;
		}
	}

	public bool TryGetDeltaReward()
	{
		bool result = isDeltaRewardAvailable;
		isDeltaRewardAvailable = false;
		return result;
	}

	public void OpenReward()
	{
		if (currentReward == null)
		{
			return;
		}
		CustomPlayerPrefs.SetBool("League_reward_received_" + currentReward.rank, true, true);
		GiveReward(currentReward.firstRewardType);
		GiveReward(currentReward.secondRewardType);
		LeagueProgressPopup.ShowPopup(currentReward);
		currentReward = null;
	}

	private void GiveReward(LeagueRewardType type)
	{
		switch (type)
		{
			case LeagueRewardType.Gold:
				SingletonMonoBehaviour<StatisticsManager>.Instance.Coins += currentReward.Gold;
				break;
			case LeagueRewardType.ChallengePack:
				OpenPack(SingletonMonoBehaviour<LevelManager>.Instance.Packs.Find((pack) => pack.PackId == currentReward.challengePackId));
				break;
			case LeagueRewardType.MultiplayerPack:
				OpenPack(SingletonMonoBehaviour<LevelManager>.Instance.MultiplayerPacksList.Find((pack) => pack.PackId == currentReward.multiplayerPackId));
				break;
		}
	}

	private void OpenPack(LevelsPack pack)
	{
		if (pack != null)
		{
			pack.IsAllOpenPack = true;
		}
	}
	#endregion
}
