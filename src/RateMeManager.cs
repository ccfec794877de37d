using UnityEngine;

public class RateMeManager : SingletonMonoBehaviour<RateMeManager>
{
	#region Constants
	private const string IS_RATED_KEY = "Is_Rate_Itunes_Done";
	#endregion

	#region Variables
	[SerializeField]
	private string rateUrl = "market://details?id=com.happyracing";
	#endregion

	#region Properties
	public bool IsRateItunesAvalaible
	{
		get { return !CustomPlayerPrefs.GetBool(IS_RATED_KEY); }
	}
	#endregion

	#region Public functions
	public void RateItunes()
	{
		CustomPlayerPrefs.SetBool(IS_RATED_KEY, true);
		Application.OpenURL(rateUrl);
	}
	#endregion
}
