using UnityEngine;

// The rect a GUILayoutCell received (in its parent layouter's space) and the anchor its handlers align to.
public struct LayoutCellInfo
{
	public AnchorType anchor;
	public Rect cellRect;
}
