using System.Collections;
using UnityEngine;

// Tweens a value of Target between its begin state (0) and end state (1) over duration seconds of unscaled time,
// after Delay seconds; an inactive tweener jumps to the state at once.
public abstract class Tweener : MonoBehaviour
{
	#region Variables
	public float duration = 0.25f;

	[SerializeField] private float delay;
	[SerializeField] private GameObject target;

	private float factor;
	private Coroutine running;
	#endregion

	#region Properties
	public float Delay { get { return delay; } set { delay = value; } }

	public GameObject Target { get { return target != null ? target : gameObject; } set { target = value; } }
	#endregion

	#region Methods
	public void Play(bool forward)
	{
		Run(forward ? 1f : 0f, delay);
	}

	public void SetBeginState(float delay = 0f)
	{
		Run(0f, delay);
	}

	public void SetEndState(float delay = 0f)
	{
		Run(1f, delay);
	}

	public void SetBeginStateImmediately()
	{
		Run(0f, -1f);
	}

	public void SetEndStateImmediately()
	{
		Run(1f, -1f);
	}

	protected abstract void Apply(float t);

	// wait < 0: at once
	private void Run(float to, float wait)
	{
		if (running != null)
		{
			StopCoroutine(running);
			running = null;
		}
		if (wait < 0f || !gameObject.activeInHierarchy)
		{
			Apply(factor = to);
		}
		else
		{
			running = StartCoroutine(Tween(to, wait));
		}
	}

	private IEnumerator Tween(float to, float wait)
	{
		for (float t = 0f; t < wait; t += Time.unscaledDeltaTime)
		{
			yield return null;
		}
		float from = factor;
		for (float t = 0f; t < duration; t += Time.unscaledDeltaTime)
		{
			Apply(factor = Mathf.Lerp(from, to, t / duration));
			yield return null;
		}
		Apply(factor = to);
		running = null;
	}
	#endregion
}
