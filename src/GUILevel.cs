using System;
using System.Collections;
using Spine.Unity;
using UnityEngine;

// A level cell of a level pack card: number, stars, lock; a tap on an open cell plays the level. Its button is named
// "level_<number>" so that the start's click command can reach it.
public class GUILevel : MonoBehaviour
{
	#region Variables
	[SerializeField] private tk2dUIItem button;
	[SerializeField] private tk2dTextMesh numberLabel;
	[SerializeField] private GameObject lockObject;
	[SerializeField] private GameObject openObject;
	[SerializeField] private tk2dBaseSprite[] stars;
	[SerializeField] private string starActiveSpriteName;
	[SerializeField] private string starInactiveSpriteName;
	[SerializeField] private SkeletonAnimation unlockAnimation;
	[SerializeField, SpineAnimation("", "unlockAnimation")] private string unlockAnimationName;
	[SerializeField] private float unlockDuration = 1f;
	[SerializeField] private Transform effectTransform;

	private Action<GUILevel> onClick;
	private bool isOpen;
	#endregion

	#region Properties
	public string LevelID { get; private set; }

	public Transform EffectTransform { get { return effectTransform; } }

	public bool IsOpen
	{
		get { return isOpen; }
		set
		{
			isOpen = value;
			lockObject.SetActive(!value);
			openObject.SetActive(value);
		}
	}

	public int CountStars
	{
		set
		{
			for (int i = 0; i < stars.Length; i++)
			{
				stars[i].SetSprite(i < value ? starActiveSpriteName : starInactiveSpriteName);
			}
		}
	}
	#endregion

	#region Mono
	private void OnEnable()
	{
		button.OnClick += Button_OnClick;
	}

	private void OnDisable()
	{
		button.OnClick -= Button_OnClick;
	}
	#endregion

	#region Methods
	public void Init(string id, Action<GUILevel> clickAction, string number)
	{
		LevelID = id;
		onClick = clickAction;
		numberLabel.text = number;
		button.name = "level_" + number;
	}

	public void PlayUnlockEffect(Action<GUILevel> finishAction)
	{
		StartCoroutine(UnlockEffect(finishAction));
	}

	private IEnumerator UnlockEffect(Action<GUILevel> finishAction)
	{
		unlockAnimation.State.SetAnimation(0, unlockAnimationName, false);
		yield return new WaitForSecondsRealtime(unlockDuration);
		IsOpen = true;
		if (finishAction != null)
		{
			finishAction(this);
		}
	}

	private void Button_OnClick()
	{
		if (isOpen && onClick != null)
		{
			onClick(this);
		}
	}
	#endregion
}
