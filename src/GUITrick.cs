using UnityEngine;

// The trick banner of the game screen: the trick's name and reward; an interval trick (a timed one) shows a bar that
// runs down over its duration.
public class GUITrick : MonoBehaviour
{
	#region Variables
	[SerializeField] private tk2dTextMesh nameLabel;
	[SerializeField] private tk2dTextMesh rewardLabel;
	[SerializeField] private tk2dProgressBar progressBar;

	private Trick trick;
	private float time;
	#endregion

	#region Properties
	public TrickIdentifier CurTrickIdentifier { get { return trick != null ? trick.identifier : (TrickIdentifier)(-1); } }

	public bool IsProgressTrick { get { return trick is TrickInterval; } }

	public float TrickDuration { get { return IsProgressTrick ? ((TrickInterval)trick).Duration : 0f; } }
	#endregion

	#region Methods
	public bool TrySetTrick(Trick newTrick)
	{
		if (newTrick == null)
		{
			return false;
		}
		trick = newTrick;
		nameLabel.text = LocalisationManager.LocalizedStringOrSource("ui.trick." + newTrick.identifier.ToString().ToLower());
		int reward = Mathf.RoundToInt(newTrick.Reward);
		rewardLabel.text = reward > 0 ? "+" + reward : string.Empty;
		return true;
	}

	public void ShowAnimation()
	{
		time = 0f;
		progressBar.gameObject.SetActive(IsProgressTrick);
		progressBar.fillAmount = 1f;
	}

	private void Update()
	{
		if (IsProgressTrick && TrickDuration > 0f)
		{
			time += Time.deltaTime;
			progressBar.fillAmount = 1f - time / TrickDuration;
		}
	}
	#endregion
}
