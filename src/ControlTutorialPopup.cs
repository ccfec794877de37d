/*
 * Tutorial popup holding three serialized Spine skeleton animations for a phone and two hands. Its
 * lifecycle and show/hide overrides only forward to GUIPopup, and no code here drives the
 * animations.
 */
using UnityEngine;

public class ControlTutorialPopup : GUIPopup
{
	#region ================= SERIALIZED FIELDS

    [SerializeField] private Spine.Unity.SkeletonAnimation iphoneAnimation;
    [SerializeField] private Spine.Unity.SkeletonAnimation rightHandAnimation;
    [SerializeField] private Spine.Unity.SkeletonAnimation leftHandAnimation;

	#endregion
	#region ================= NON-SERIALIZED FIELDS

	#endregion
	#region ================= PROPERTIES


	#endregion
	#region ================= METHODS

	protected override void OnEnable()
	{
        base.OnEnable();

	}

	protected override void OnDisable()
	{
        base.OnDisable();

	}

	/// <summary>
	/// Show and Hide pass every argument through unchanged, so they add no behaviour beyond
	/// GUIPopup.
	/// </summary>
	public override void Show(System.Action<GUIControl> onFinished, bool immediately, float delay, bool callInvokes)
	{
		base.Show(onFinished, immediately, delay, callInvokes);
    }

	public override void Hide(System.Action<GUIControl> onFinished, bool immediately, float delay, bool callInvokes)
	{
		base.Hide(onFinished, immediately, delay, callInvokes);
	}

	#endregion
}
