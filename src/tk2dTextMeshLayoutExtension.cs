using UnityEngine;

// Aligns a text mesh to the anchor side of the cell it is a handler of.
public static class tk2dTextMeshLayoutExtension
{
	public static void RepositionForCell(this tk2dTextMesh label, LayoutCellInfo info)
	{
		Transform t = label.CachedTransform;
		Vector3 position = t.localPosition;
		switch (info.anchor)
		{
			case AnchorType.Center:
				position = new Vector3(0f, 0f, position.z);
				break;
			case AnchorType.Left:
				position.x = -info.cellRect.width * 0.5f;
				break;
			case AnchorType.Right:
				position.x = info.cellRect.width * 0.5f;
				break;
			case AnchorType.Bottom:
				position.y = -info.cellRect.height * 0.5f;
				break;
			case AnchorType.Top:
				position.y = info.cellRect.height * 0.5f;
				break;
		}
		t.localPosition = position;
	}
}
