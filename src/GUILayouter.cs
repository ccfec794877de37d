using System.Collections.Generic;
using UnityEngine;

// Lays out its GUILayoutCell children in a row (or a column) across its size: fixed cells take their SizeValue,
// relative cells share what is left by their SizeValue. A layouter in a cell takes the cell's size.
public class GUILayouter : MonoBehaviour, ILayoutCellHandler
{
	#region Variables
	[SerializeField] private bool isVertical;
	[SerializeField] private Vector2 size = new Vector2(100f, 100f);

	private readonly List<GUILayoutCell> cells = new List<GUILayoutCell>();
	private Transform cachedTransform;
	#endregion

	#region Properties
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

	#region Mono
	protected virtual void Awake()
	{
		Initialize();
	}

	protected virtual void OnEnable()
	{
		UpdateLayout();
	}

	protected virtual void OnDestroy()
	{
		ResetLayouter();
	}
	#endregion

	#region Methods
	public void Initialize()
	{
		cells.Clear();
		foreach (Transform child in CachedTransform)
		{
			GUILayoutCell cell = child.GetComponent<GUILayoutCell>();
			if (cell != null)
			{
				cells.Add(cell);
			}
		}
		UpdateLayout();
	}

	public void ResetLayouter()
	{
		cells.Clear();
	}

	public void RepositionForCell(LayoutCellInfo info)
	{
		size = info.cellRect.size;
		UpdateLayout();
	}

	public void UpdateLayout()
	{
		float length = isVertical ? size.y : size.x;
		float fixedSize = 0f;
		float weights = 0f;
		cells.RemoveAll(cell => cell == null);
		foreach (GUILayoutCell cell in cells)
		{
			if (cell.gameObject.activeSelf)
			{
				if (cell.Type == GUILayoutCellType.FixedSize)
				{
					fixedSize += cell.SizeValue;
				}
				else
				{
					weights += cell.SizeValue;
				}
			}
		}
		float free = Mathf.Max(0f, length - fixedSize);
		float offset = -length * 0.5f;
		foreach (GUILayoutCell cell in cells)
		{
			if (cell.gameObject.activeSelf)
			{
				float cellLength = cell.Type == GUILayoutCellType.FixedSize ? cell.SizeValue : (weights > 0f ? free * cell.SizeValue / weights : 0f);
				cell.Reposition(isVertical
					? new Rect(-size.x * 0.5f, -offset - cellLength, size.x, cellLength)
					: new Rect(offset, -size.y * 0.5f, cellLength, size.y));
				offset += cellLength;
			}
		}
	}
	#endregion
}
