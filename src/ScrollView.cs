using System;
using UnityEngine;

// A scrolled list of contentLength along one axis. With an itemStep the children of contentContainer are cards placed one
// step apart, snapped to one at a time; the previous/next buttons stand for a swipe.
public class ScrollView : MonoBehaviour
{
	#region Variables
	public event Action<int> OnContentIndexChange;

	public Transform contentContainer;
	public float contentLength;

	[SerializeField] private bool isVertical;
	[SerializeField] private float itemStep;
	[SerializeField] private Transform snapTransform;
	[SerializeField] private tk2dUIItem backgroundButton;
	[SerializeField] private tk2dUIItem buttonPrevious;
	[SerializeField] private tk2dUIItem buttonNext;

	private int contentIndex;
	#endregion

	#region Properties
	public Transform SnapTransform { get { return snapTransform != null ? snapTransform : transform; } }

	public bool BackgroundBtnEnabled
	{
		get { return backgroundButton != null && backgroundButton.enabled; }
		set
		{
			if (backgroundButton != null)
			{
				backgroundButton.enabled = value;
			}
		}
	}

	private Vector3 Axis { get { return isVertical ? Vector3.up : -Vector3.right; } }
	#endregion

	#region Mono
	private void OnEnable()
	{
		if (buttonPrevious != null)
		{
			buttonPrevious.OnClick += ButtonPrevious_OnClick;
		}
		if (buttonNext != null)
		{
			buttonNext.OnClick += ButtonNext_OnClick;
		}
	}

	private void OnDisable()
	{
		if (buttonPrevious != null)
		{
			buttonPrevious.OnClick -= ButtonPrevious_OnClick;
		}
		if (buttonNext != null)
		{
			buttonNext.OnClick -= ButtonNext_OnClick;
		}
	}
	#endregion

	#region Methods
	// back to the start; cards are laid out again
	public void ResetContainer()
	{
		if (contentContainer == null)
		{
			return;
		}
		if (itemStep > 0f)
		{
			for (int i = 0; i < contentContainer.childCount; i++)
			{
				contentContainer.GetChild(i).localPosition = -Axis * itemStep * i;
			}
		}
		contentIndex = 0;
		contentContainer.localPosition = SnapTransform.localPosition;
	}

	public void SelectIndex(int index)
	{
		if (contentContainer == null)
		{
			return;
		}
		contentIndex = Mathf.Clamp(index, 0, itemStep > 0f ? Mathf.Max(0, contentContainer.childCount - 1) : 0);
		contentContainer.localPosition = SnapTransform.localPosition + Axis * itemStep * contentIndex;
	}

	private void Scroll(int delta)
	{
		int old = contentIndex;
		SelectIndex(contentIndex + delta);
		if (contentIndex != old && OnContentIndexChange != null)
		{
			OnContentIndexChange(contentIndex);
		}
	}

	private void ButtonPrevious_OnClick()
	{
		Scroll(-1);
	}

	private void ButtonNext_OnClick()
	{
		Scroll(1);
	}
	#endregion
}
