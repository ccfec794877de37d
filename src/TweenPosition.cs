using UnityEngine;

// Tweens Target's position (world, or local when isLocal).
public class TweenPosition : Tweener
{
	public Vector3 beginPosition;
	public Vector3 endPosition;
	public bool isLocal = true;

	protected override void Apply(float t)
	{
		Vector3 position = Vector3.Lerp(beginPosition, endPosition, t);
		if (isLocal)
		{
			Target.transform.localPosition = position;
		}
		else
		{
			Target.transform.position = position;
		}
	}
}
