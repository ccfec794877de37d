using System.Collections.Generic;
using UnityEngine;

// A cell of a GUILayouter: placed at the centre of the rect it receives, which it hands to its handler objects.
public class GUILayoutCell : MonoBehaviour
{
	#region Variables
	[SerializeField] private GUILayoutCellType type = GUILayoutCellType.Relative;
	[SerializeField] private float sizeValue = 1f;
	[SerializeField] private AnchorType anchor = AnchorType.Center;
	[SerializeField] private List<GameObject> layoutHandlerObjects = new List<GameObject>();

	private Transform cachedTransform;
	private Rect recievedRect;
	#endregion

	#region Properties
	public GUILayoutCellType Type { get { return type; } set { type = value; } }

	public float SizeValue { get { return sizeValue; } set { sizeValue = value; } }

	public List<GameObject> LayoutHandlerObjects { get { return layoutHandlerObjects; } }

	public Rect RecievedRect { get { return recievedRect; } }

	public Transform CachedTransform
	{
		get
		{
			if (cachedTransform == null)
			{
				cachedTransform = transform;
			}
			return cachedTransform;
		}
	}
	#endregion

	#region Methods
	public void Reposition(Rect rect)
	{
		recievedRect = rect;
		CachedTransform.localPosition = new Vector3(rect.center.x, rect.center.y, CachedTransform.localPosition.z);
		LayoutCellInfo info = new LayoutCellInfo { anchor = anchor, cellRect = rect };
		foreach (GameObject handlerObject in layoutHandlerObjects)
		{
			if (handlerObject != null)
			{
				foreach (ILayoutCellHandler handler in handlerObject.GetComponents<ILayoutCellHandler>())
				{
					handler.RepositionForCell(info);
				}
				tk2dTextMesh label = handlerObject.GetComponent<tk2dTextMesh>();
				if (label != null)
				{
					label.RepositionForCell(info);
				}
			}
		}
	}
	#endregion
}
