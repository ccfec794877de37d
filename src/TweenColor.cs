using UnityEngine;

// Tweens the colour of Target's tk2d sprite or text; other colourable components get it by a SetColor(Color) message.
public class TweenColor : Tweener
{
	public Color beginColor = Color.white;
	public Color endColor = Color.white;

	protected override void Apply(float t)
	{
		Color color = Color.Lerp(beginColor, endColor, t);
		GameObject target = Target;
		tk2dBaseSprite sprite = target.GetComponent<tk2dBaseSprite>();
		if (sprite != null)
		{
			sprite.color = color;
		}
		tk2dTextMesh label = target.GetComponent<tk2dTextMesh>();
		if (label != null)
		{
			label.color = color;
		}
		target.SendMessage("SetColor", color, SendMessageOptions.DontRequireReceiver);
	}
}
