using UnityEngine;

// A number label that counts up or down to the value it is given, over `duration` unscaled seconds.
public class GUIDynamicCounter : MonoBehaviour
{
	#region Variables
	[SerializeField] private tk2dTextMesh label;
	[SerializeField] private float duration = 0.5f;

	private string prefix = string.Empty;
	private float from;
	private int value;
	private float time;
	#endregion

	#region Methods
	public void SetValue(int newValue, bool immediately = false, string newPrefix = null)
	{
		if (newPrefix != null)
		{
			prefix = newPrefix;
		}
		from = immediately ? newValue : Current;
		value = newValue;
		time = immediately ? duration : 0f;
		Apply();
	}

	private float Current
	{
		get { return duration > 0f && time < duration ? Mathf.Lerp(from, value, time / duration) : value; }
	}

	private void Update()
	{
		if (time < duration)
		{
			time += Time.unscaledDeltaTime;
			Apply();
		}
	}

	private void Apply()
	{
		label.text = prefix + Mathf.RoundToInt(Current);
	}
	#endregion
}
