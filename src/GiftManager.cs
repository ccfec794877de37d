using System;
using UnityEngine;

public class GiftManager : SingletonMonoBehaviour<GiftManager>
{
	#region Constants
	private const string GIFT_LAST_DATE_KEY = "Gift_LastDate";
	private const string FREE_CHEST_LAST_DATE_KEY = "Free_Chest_LastDate";
	#endregion

	#region Variables
	[SerializeField]
	private float freeChestIntervalHours = 4f;
	#endregion

	#region Properties
	public bool IsGiftAvailable
	{
		get { return DateTime.Now.Date > CustomPlayerPrefs.GetDate(GIFT_LAST_DATE_KEY).Date; }
	}

	public TimeSpan FreeChestTimeNeed
	{
		get
		{
			TimeSpan left = CustomPlayerPrefs.GetDate(FREE_CHEST_LAST_DATE_KEY).AddHours(freeChestIntervalHours) - DateTime.Now;
			return left > TimeSpan.Zero ? left : TimeSpan.Zero;
		}
	}

	public bool IsFreeChestAvailable
	{
		get { return FreeChestTimeNeed <= TimeSpan.Zero; }
	}

	public bool IsFirstTutorialChestAvalailaible
	{
		get { return !SingletonMonoBehaviour<StatisticsManager>.Instance.TutorialPassPhase1; }
	}

	public bool IsSecondTutorialChestAvalaible
	{
		get { return SingletonMonoBehaviour<StatisticsManager>.Instance.TutorialPassPhase1 && !SingletonMonoBehaviour<StatisticsManager>.Instance.TutorialPassPhase2; }
	}

	public bool IsThirdTutorialChestAvalaible
	{
		get { return SingletonMonoBehaviour<StatisticsManager>.Instance.TutorialPassPhase2 && !SingletonMonoBehaviour<StatisticsManager>.Instance.TutorialPassPhase3; }
	}
	#endregion

	#region Unity lifecycle
	protected override void Awake()
	{
		base.Awake();
		GUIPopup.OnHide += GUIPopup_OnHide;
	}

	protected override void OnDestroy()
	{
		GUIPopup.OnHide -= GUIPopup_OnHide;
		base.OnDestroy();
	}
	#endregion

	#region Events handlers
	private void GUIPopup_OnHide(GUIPopup popup)
	{
		if (popup.TypePopup == PopupType.Roulette && SingletonMonoBehaviour<RouletteManager>.Instance.ChestType == RouletteChestType.Free)
		{
			CustomPlayerPrefs.SetDate(FREE_CHEST_LAST_DATE_KEY, DateTime.Now);
		}
	}
	#endregion
}
