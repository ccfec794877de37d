using UnityEngine;

// A glow over a button that pulses once or until stopped.
public class GUIButtonGlow : MonoBehaviour
{
	#region Variables
	[SerializeField] private tk2dBaseSprite glow;
	[SerializeField] private float period = 1f;

	private bool isPlaying;
	private bool isLoop;
	private float time;
	#endregion

	#region Methods
	private void Awake()
	{
		glow.gameObject.SetActive(false);
	}

	public void Play(bool loop)
	{
		isPlaying = true;
		isLoop = loop;
		time = 0f;
		glow.gameObject.SetActive(true);
	}

	public void Stop()
	{
		isPlaying = false;
		glow.gameObject.SetActive(false);
	}

	private void Update()
	{
		if (!isPlaying)
		{
			return;
		}
		time += Time.unscaledDeltaTime;
		if (!isLoop && time >= period)
		{
			Stop();
			return;
		}
		Color color = glow.color;
		color.a = 0.5f - 0.5f * Mathf.Cos(time / period * 2f * Mathf.PI);
		glow.color = color;
	}
	#endregion
}
