using UnityEngine;

// The level's result bar on the game screen: the fill and the stars reached against the gold, silver and bronze results.
// Inverse results (times) are better when lower; in madness mode the result is a score.
public class GUIProgressBar : MonoBehaviour
{
	#region Variables
	[SerializeField] private tk2dProgressBar bar;
	[SerializeField] private tk2dTextMesh resultLabel;
	[SerializeField] private tk2dBaseSprite[] stars;
	[SerializeField] private string starActiveSpriteName;
	[SerializeField] private string starInactiveSpriteName;
	#endregion

	#region Properties
	public bool IsInverce { get; set; }

	public bool IsMadnessMode { get; set; }
	#endregion

	#region Methods
	public void Reset()
	{
		bar.fillAmount = 0f;
		resultLabel.text = string.Empty;
		SetStars(0);
	}

	public void SetResult(float result, float gold, float silver, float bronze)
	{
		float[] levels = { bronze, silver, gold };
		int count = 0;
		foreach (float level in levels)
		{
			if (IsInverce ? result <= level : result >= level)
			{
				count++;
			}
		}
		SetStars(count);
		bar.fillAmount = IsInverce ? (bronze > 0f ? 1f - result / bronze : 0f) : (gold > 0f ? result / gold : 0f);
		resultLabel.text = IsMadnessMode ? Mathf.RoundToInt(result).ToString() : result.ToString("0.00");
	}

	private void SetStars(int count)
	{
		for (int i = 0; i < stars.Length; i++)
		{
			stars[i].SetSprite(i < count ? starActiveSpriteName : starInactiveSpriteName);
		}
	}
	#endregion
}
