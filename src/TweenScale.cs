using UnityEngine;

// Tweens Target's local scale.
public class TweenScale : Tweener
{
	public Vector3 beginScale = Vector3.zero;
	public Vector3 endScale = Vector3.one;

	protected override void Apply(float t)
	{
		Target.transform.localScale = Vector3.Lerp(beginScale, endScale, t);
	}
}
