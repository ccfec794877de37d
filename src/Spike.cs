using UnityEngine;

public class Spike : MonoBehaviour
{
	[SerializeField]
	private tk2dSprite spikeSprite;

	public Vector2 Size
	{
		get { return spikeSprite.GetUntrimmedBounds().size; }
	}

	public float Height
	{
		set
		{
			Vector3 scale = spikeSprite.scale;
			if (Size.y > 0.0f)
			{
				scale.y *= value / Size.y;
				spikeSprite.scale = scale;
			}
		}
	}
}
