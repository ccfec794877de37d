// Stand-in for 2D Toolkit (tk2d): the UI button (tk2dUIItem) and the UI manager. There is no touch input: the start's
// click/down/up commands call RaiseClick/RaiseDown/RaiseUp. Not 2D Toolkit's code; written from the game's calls.
using System;
using UnityEngine;

public class tk2dUIItem : MonoBehaviour
{
	// delegate fields, not events: the game also assigns them (GUIShopCard's Delegate.Combine)
	[NonSerialized] public Action OnDown, OnUp, OnClick;

	public bool IsPressed { get; private set; }

	// start hooks: each raises its one event, as a touch on the item would; an inactive or disabled item takes no input,
	// nor does any item while the scene's tk2dUIManager has input off
	public bool RaiseDown()
	{
		return Raise(true, OnDown);
	}

	public bool RaiseUp()
	{
		return Raise(false, OnUp);
	}

	public bool RaiseClick()
	{
		return Raise(IsPressed, OnClick);
	}

	bool Raise(bool pressed, Action e)
	{
		tk2dUIManager manager = FindObjectOfType<tk2dUIManager>();
		if (!isActiveAndEnabled || (manager != null && !manager.InputEnabled))
			return false;
		IsPressed = pressed;
		if (e != null)
			e();
		return true;
	}

	// tk2d looks up the parent item that presses bubble to; the stand-in raises on the item alone, so there is none to find
	public void UpdateParent()
	{
	}

	void OnDisable()
	{
		IsPressed = false;
	}
}

public class tk2dUIManager : MonoBehaviour
{
	static tk2dUIManager instance;

	[SerializeField] bool useMultiTouch;

	// the scene's manager; one is made if the scene has none
	public static tk2dUIManager Instance
	{
		get
		{
			if (instance == null)
				instance = FindObjectOfType<tk2dUIManager>() ?? new GameObject("tk2dUIManager").AddComponent<tk2dUIManager>();
			return instance;
		}
	}

	public bool InputEnabled { get; set; } = true;

	public bool UseMultiTouch
	{
		get { return useMultiTouch; }
		set { useMultiTouch = value; }
	}
}
