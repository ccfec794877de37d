using UnityEngine;

public class SoundsManager : SingletonMonoBehaviour<SoundsManager>
{
	#region Variables
	[SerializeField]
	private Transform audioListener;
	#endregion

	#region Public functions
	public static Transform GetCurrentAudioListener()
	{
		SoundsManager manager = Instance;
		return manager.audioListener != null ? manager.audioListener : manager.transform;
	}
	#endregion
}
