using UnityEngine;

// The combo coins counter over the race: completed tricks add their reward, torn limbs flash their name. On the result
// screen its coin flies (TweenerPosition) from the HUD to the level's reward.
public class GUIComboCounterScreen : MonoBehaviour
{
	#region Variables
	[SerializeField] private GUIControl control;
	[SerializeField] private tk2dTextMesh rewardLabel;
	[SerializeField] private tk2dTextMesh partLabel;
	[SerializeField] private GameObject coin;
	[SerializeField] private Transform hudEffectTransform;
	[SerializeField] private TweenPosition tweenerPosition;

	private int totalReward;
	#endregion

	#region Properties
	public int TotalReward { get { return totalReward; } }

	public Transform HUDEffectTransform { get { return hudEffectTransform; } }

	public TweenPosition TweenerPosition { get { return tweenerPosition; } }
	#endregion

	#region Mono
	private void OnEnable()
	{
		TrickManager.OnTrickCompleted += TrickManager_OnTrickCompleted;
		GameManager.OnGameStart += SetBeginState;
		GameManager.OnGameRestart += SetBeginState;
	}

	private void OnDisable()
	{
		TrickManager.OnTrickCompleted -= TrickManager_OnTrickCompleted;
		GameManager.OnGameStart -= SetBeginState;
		GameManager.OnGameRestart -= SetBeginState;
	}
	#endregion

	#region Methods
	public void SetTrickReward(DestroyPartType part)
	{
		partLabel.text = LocalisationManager.LocalizedStringOrSource("ui.combo." + part);
		control.Show();
		PLayFlashEffect(hudEffectTransform);
	}

	public void PLayFlashEffect(Transform parent)
	{
		SingletonMonoBehaviour<ParticleSystemManager>.Instance.PlaySystemOnce("FX_HUD_Combo_flash", Vector3.zero, Quaternion.identity, parent, TransformMode.Local);
	}

	public void SetEffectPositionTweener(Transform target)
	{
		tweenerPosition.Target = coin;
		tweenerPosition.isLocal = false;
		tweenerPosition.beginPosition = coin.transform.position;
		tweenerPosition.endPosition = target.position;
		tweenerPosition.Play(true);
	}

	public void Reset(bool hide = true)
	{
		totalReward = 0;
		rewardLabel.text = string.Empty;
		partLabel.text = string.Empty;
		if (hide)
		{
			control.HideImmediately();
		}
	}

	public void HideCoin()
	{
		coin.SetActive(false);
	}

	public void SetBeginState()
	{
		tweenerPosition.SetBeginStateImmediately();
		coin.SetActive(true);
		Reset();
	}

	private void TrickManager_OnTrickCompleted(Trick trick)
	{
		totalReward += Mathf.RoundToInt(trick.Reward);
		rewardLabel.text = "+" + totalReward;
		control.Show();
	}
	#endregion
}
