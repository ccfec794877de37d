using System.Collections.Generic;
using UnityEngine;

public class LayerBackground : MonoBehaviour
{
	#region Variables
	[SerializeField]
	private Transform tile;
	[SerializeField]
	private float tileWidth = 10f;
	[SerializeField]
	private Vector3 shiftCoeff;
	[SerializeField]
	private float leftShiftBetweenTile;
	[SerializeField]
	private float rightShiftBetweenTile;
	[SerializeField]
	private float speed;

	private readonly List<Transform> tiles = new List<Transform>();
	private Transform cachedTransform;
	private bool isMoving;
	private float offset;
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

	public Vector3 ShiftCoeff
	{
		get { return shiftCoeff; }
		set { shiftCoeff = value; }
	}

	public float LeftShiftBetweenTile
	{
		get { return leftShiftBetweenTile; }
		set { leftShiftBetweenTile = value; }
	}

	public float RightShiftBetweenTile
	{
		get { return rightShiftBetweenTile; }
		set { rightShiftBetweenTile = value; }
	}

	private float TileStep
	{
		get { return Mathf.Max(0.01f, tileWidth + leftShiftBetweenTile + rightShiftBetweenTile); }
	}
	#endregion

	#region Public functions
	public void InitLayer(float levelWidth)
	{
		offset = 0f;
		ResizeLayer(levelWidth);
	}

	public void ResizeLayer(float levelWidth)
	{
		if (tile == null)
		{
			return;
		}
		int count = Mathf.CeilToInt(levelWidth / TileStep) + 2;
		if (tiles.Count == 0)
		{
			tiles.Add(tile);
		}
		while (tiles.Count < count)
		{
			tiles.Add(Instantiate(tile, CachedTransform));
		}
		while (tiles.Count > count)
		{
			Destroy(tiles[tiles.Count - 1].gameObject);
			tiles.RemoveAt(tiles.Count - 1);
		}
		PlaceTiles();
	}

	public void StartLayer()
	{
		isMoving = true;
	}

	public void UpdateLayer(float deltaTime)
	{
		if (isMoving && speed != 0f)
		{
			offset = Mathf.Repeat(offset + speed * deltaTime, TileStep);
			PlaceTiles();
		}
	}

	public void LateUpdateLayer(Rect cameraRect)
	{
		float halfWidth = tileWidth * 0.5f;
		foreach (Transform layerTile in tiles)
		{
			float x = layerTile.position.x;
			layerTile.gameObject.SetActive(x + halfWidth >= cameraRect.xMin && x - halfWidth <= cameraRect.xMax);
		}
	}

	public void StopLayer()
	{
		isMoving = false;
	}

	public void DeinitLayer()
	{
		for (int i = 1; i < tiles.Count; i++)
		{
			Destroy(tiles[i].gameObject);
		}
		tiles.Clear();
		isMoving = false;
	}
	#endregion

	#region Private functions
	private void PlaceTiles()
	{
		for (int i = 0; i < tiles.Count; i++)
		{
			Vector3 position = tiles[i].localPosition;
			position.x = leftShiftBetweenTile + (i - 1) * TileStep + offset;
			tiles[i].localPosition = position;
		}
	}
	#endregion
}
