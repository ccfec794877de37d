using System;
using System.Collections;
using UnityEngine;

// A UI element shown and hidden with an animation of `duration` seconds of unscaled game time; hidden means inactive.
public class GUIControl : MonoBehaviour
{
	#region Variables
	[SerializeField] private float duration = 0.25f;

	private Transform cachedTransform;
	private Coroutine running;
	private MonoBehaviour runningHost;
	private bool isHidden;
	#endregion

	#region Properties
	public Transform CachedTransform
	{
		get
		{
			if (cachedTransform == null)
			{
				cachedTransform = transform;
			}
			return cachedTransform;
		}
	}

	public bool IsHidden { get { return isHidden; } }

	public bool IsShown { get { return !isHidden; } }
	#endregion

	#region Show & Hide
	public void Show()
	{
		Show(null, false, 0f, true);
	}

	public void Show(Action<GUIControl> onFinished)
	{
		Show(onFinished, false, 0f, true);
	}

	public void ShowImmediately()
	{
		Show(null, true, 0f, true);
	}

	public void Hide()
	{
		Hide(null, false, 0f, true);
	}

	public void Hide(Action<GUIControl> onFinished)
	{
		Hide(onFinished, false, 0f, true);
	}

	public void HideImmediately()
	{
		Hide(null, true, 0f, true);
	}

	// after the delay (unscaled seconds) hands on to the three-argument form, which does the animation
	public virtual void Show(Action<GUIControl> onFinished, bool immediately, float delay, bool callInvokes = true)
	{
		if (!Delay(delay, () => Show(onFinished, immediately, callInvokes)))
		{
			Show(onFinished, immediately, callInvokes);
		}
	}

	public virtual void Hide(Action<GUIControl> onFinished, bool immediately, float delay, bool callInvokes = true)
	{
		if (!Delay(delay, () => Hide(onFinished, immediately, callInvokes)))
		{
			Hide(onFinished, immediately, callInvokes);
		}
	}

	public virtual void Show(Action<GUIControl> onFinished, bool immediately, bool callInvokes = true)
	{
		Stop();
		isHidden = false;
		gameObject.SetActive(true);
		Play(true, onFinished, immediately, callInvokes);
	}

	public virtual void Hide(Action<GUIControl> onFinished, bool immediately, bool callInvokes = true)
	{
		Stop();
		isHidden = true;
		Play(false, onFinished, immediately, callInvokes);
	}

	// the end of an animation: a hidden control goes inactive, then onFinished(this) when callInvokes
	protected virtual void AnimationFinished(bool shown, Action<GUIControl> onFinished, bool callInvokes)
	{
		if (!shown)
		{
			gameObject.SetActive(false);
		}
		if (callInvokes && onFinished != null)
		{
			onFinished(this);
		}
	}
	#endregion

	#region Animation
	// a hidden (inactive) control waits on the GUI root
	private bool Delay(float delay, Action action)
	{
		MonoBehaviour host = gameObject.activeInHierarchy ? this : (MonoBehaviour)GUIManager.Instance;
		if (delay <= 0f || host == null || !host.gameObject.activeInHierarchy)
		{
			return false;
		}
		Stop();
		runningHost = host;
		running = host.StartCoroutine(Wait(delay, action));
		return true;
	}

	private void Play(bool show, Action<GUIControl> onFinished, bool immediately, bool callInvokes)
	{
		if (immediately || duration <= 0f || !gameObject.activeInHierarchy)
		{
			AnimationFinished(show, onFinished, callInvokes);
		}
		else
		{
			runningHost = this;
			running = StartCoroutine(Wait(duration, () => AnimationFinished(show, onFinished, callInvokes)));
		}
	}

	private IEnumerator Wait(float time, Action action)
	{
		for (float t = 0f; t < time; t += Time.unscaledDeltaTime)
		{
			yield return null;
		}
		running = null;
		if (this != null)
		{
			action();
		}
	}

	private void Stop()
	{
		if (running != null)
		{
			if (runningHost != null)
			{
				runningHost.StopCoroutine(running);
			}
			running = null;
		}
	}
	#endregion
}
