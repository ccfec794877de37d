/*
 * Shows a fading loading overlay with a Spine animation and a touch-blocking collider, and hides
 * it again. Show and Hide each take an optional callback, which runs inside the callback they pass
 * to fadeControl.
 */
using System;
using UnityEngine;
using Spine.Unity;

/// <summary>
/// GUI: Loading Screen.
/// </summary>
public class GUILoadingScreen : MonoBehaviour
{
	[SerializeField]
	private SkeletonAnimation loadingAnimation;

	[SerializeField]
	private GUIControl fadeControl;

	[SerializeField]
	private Collider touchBlocker;

	private void Awake()
	{
		this.fadeControl.HideImmediately();
		this.touchBlocker.enabled = false;

		if (this.loadingAnimation != null)
		{
			this.loadingAnimation.gameObject.SetActive(false);
		}
	}

	private void Update()
	{
		if (this.loadingAnimation != null && this.loadingAnimation.gameObject.activeSelf)
		{
			// Unscaled delta time keeps the animation advancing while Time.timeScale is zero.
			this.loadingAnimation.Update(Time.unscaledDeltaTime);
		}
	}

	public void Show(Action callback = null)
	{
		this.fadeControl.Show((GUIControl control) =>
		{
			if (this.loadingAnimation != null)
			{
				this.loadingAnimation.Skeleton.SetToSetupPose();
				this.loadingAnimation.gameObject.SetActive(true);
			}

			if (callback != null)
			{
				callback();
			}
		});

		// The blocker turns on at once, before the fade callback runs, while Hide turns it off
		// only inside its own fade callback.
		this.touchBlocker.enabled = true;
	}

	public void Hide(Action callback = null)
	{
		this.fadeControl.Hide((GUIControl control) =>
		{
			this.touchBlocker.enabled = false;

			if (callback != null)
			{
				callback();
			}
		});

		if (this.loadingAnimation != null)
		{
			this.loadingAnimation.gameObject.SetActive(false);
		}
	}

}
