using UnityEngine;

// Lets a TweenColor tint a Spine skeleton: the SetColor message colours the skeleton's mesh material.
public class SkeletonColor : MonoBehaviour
{
	private void SetColor(Color color)
	{
		MeshRenderer meshRenderer = GetComponent<MeshRenderer>();
		if (meshRenderer != null)
		{
			meshRenderer.material.color = color;
		}
	}
}
