// Stand-in for 2D Toolkit (tk2d): the mesh base and the sprites (plain, sliced, tiled, progress bar). Each sprite keeps
// its collection, sprite id, colour and scale, builds its quad mesh and answers bounds from its definition. Not 2D Toolkit's
// code; written from the game's calls.
using UnityEngine;

public abstract class tk2dBaseMesh : MonoBehaviour
{
	// company addition: turns off the half-pixel rounding of positions; the stand-in never rounds
	public static bool globalDisableRoundShift;

	Transform cachedTransform;
	Renderer cachedRenderer;

	public Transform CachedTransform
	{
		get
		{
			if (cachedTransform == null)
				cachedTransform = transform;
			return cachedTransform;
		}
	}

	public Renderer CachedRenderer
	{
		get
		{
			if (cachedRenderer == null)
				cachedRenderer = GetComponent<Renderer>() ?? gameObject.AddComponent<MeshRenderer>();
			return cachedRenderer;
		}
	}
}

[RequireComponent(typeof(MeshRenderer))]
[RequireComponent(typeof(MeshFilter))]
public abstract class tk2dBaseSprite : tk2dBaseMesh
{
	public enum Anchor { LowerLeft, LowerCenter, LowerRight, MiddleLeft, MiddleCenter, MiddleRight, UpperLeft, UpperCenter, UpperRight }

	[SerializeField] tk2dSpriteCollectionData collection;
	[SerializeField] int _spriteId;
	[SerializeField] Color _color = Color.white;
	[SerializeField] protected Vector3 _scale = Vector3.one;
	Mesh mesh;

	// a sprite given no collection draws from the blank one
	public tk2dSpriteCollectionData Collection
	{
		get
		{
			if (collection == null)
				collection = tk2dSpriteCollectionData.Blank;
			return collection;
		}
	}

	public tk2dSpriteDefinition CurrentSprite { get { return Collection.inst.GetDefinition(_spriteId); } }

	public Color color
	{
		get { return _color; }
		set { _color = value; Changed(); }
	}

	public Vector3 scale
	{
		get { return _scale; }
		set { _scale = value; Changed(); }
	}

	public bool SetSprite(string spriteName)
	{
		int id = Collection.GetSpriteIdByName(spriteName);
		if (id < 0)
		{
			Debug.LogError("SetSprite - Sprite not found in collection: " + spriteName);
			return false;
		}
		_spriteId = id;
		Changed();
		return true;
	}

	public Bounds GetBounds()
	{
		return LocalBounds(CurrentSprite.boundsData);
	}

	public Bounds GetUntrimmedBounds()
	{
		return LocalBounds(CurrentSprite.untrimmedBoundsData);
	}

	protected virtual Bounds LocalBounds(Vector3[] data)
	{
		Vector3 size = Vector3.Scale(data[1], _scale);
		return new Bounds(Vector3.Scale(data[0], _scale), new Vector3(Mathf.Abs(size.x), Mathf.Abs(size.y), Mathf.Abs(size.z)));
	}

	// lower left corner of a rect of this size placed by the anchor
	public static Vector2 LowerLeft(Anchor anchor, Vector2 size)
	{
		return new Vector2(-size.x * ((int)anchor % 3) * 0.5f, -size.y * ((int)anchor / 3) * 0.5f);
	}

	void Awake()
	{
		Build();
	}

	protected void Changed()
	{
		if (mesh != null)
			Build();
	}

	public void Build()
	{
		tk2dSpriteDefinition def = CurrentSprite;
		Vector3[] pos;
		Vector2[] uv;
		int[] indices;
		Geometry(def, out pos, out uv, out indices);
		var colors = new Color32[pos.Length];
		tk2dSpriteGeomGen.SetSpriteColors(colors, 0, pos.Length, _color, Collection.inst.premultipliedAlpha);
		if (mesh == null)
		{
			var filter = GetComponent<MeshFilter>() ?? gameObject.AddComponent<MeshFilter>();
			filter.mesh = mesh = new Mesh();
		}
		else
			mesh.Clear();
		mesh.vertices = pos;
		mesh.uv = uv;
		mesh.colors32 = colors;
		mesh.SetTriangles(indices, 0);
		mesh.RecalculateBounds();
		CachedRenderer.sharedMaterials = new[] { def.materialInst };
	}

	protected virtual void Geometry(tk2dSpriteDefinition def, out Vector3[] pos, out Vector2[] uv, out int[] indices)
	{
		int vertices, count;
		tk2dSpriteGeomGen.GetSpriteGeomDesc(out vertices, out count, def);
		pos = new Vector3[vertices];
		uv = new Vector2[vertices];
		indices = new int[count];
		tk2dSpriteGeomGen.SetSpriteGeom(pos, uv, null, null, 0, def, _scale);
		tk2dSpriteGeomGen.SetSpriteIndices(indices, 0, 0, def);
	}
}

public class tk2dSprite : tk2dBaseSprite
{
}

// company addition: a sprite cut from the right to a fill amount
public class tk2dProgressBar : tk2dSprite
{
	[SerializeField] float _fillAmount = 1f;

	public float fillAmount
	{
		get { return _fillAmount; }
		set { _fillAmount = Mathf.Clamp(value, 0f, 1f); Changed(); }
	}

	protected override void Geometry(tk2dSpriteDefinition def, out Vector3[] pos, out Vector2[] uv, out int[] indices)
	{
		base.Geometry(def, out pos, out uv, out indices);
		float x0 = pos[0].x, u0 = uv[0].x;
		for (int i = 0; i < pos.Length; i++)
		{
			pos[i].x = x0 + (pos[i].x - x0) * _fillAmount;
			uv[i].x = u0 + (uv[i].x - u0) * _fillAmount;
		}
	}
}

// the sliced and tiled sprites: sized by dimensions in pixels, placed by an anchor
public abstract class tk2dDimensionedSprite : tk2dBaseSprite
{
	public Anchor anchor;
	[SerializeField] Vector2 _dimensions = new Vector2(32f, 32f);

	public Vector2 dimensions
	{
		get { return _dimensions; }
		set { _dimensions = value; Changed(); }
	}

	protected Vector2 LocalSize(tk2dSpriteDefinition def)
	{
		return new Vector2(_dimensions.x * def.texelSize.x, _dimensions.y * def.texelSize.y);
	}

	protected override Bounds LocalBounds(Vector3[] data)
	{
		Vector2 size = LocalSize(CurrentSprite);
		Vector2 centre = LowerLeft(anchor, size) + size * 0.5f;
		return base.LocalBounds(new[] { new Vector3(centre.x, centre.y, 0f), new Vector3(size.x, size.y, 0f) });
	}
}

// the borders are not sliced: one quad is stretched over the dimensions
public class tk2dSlicedSprite : tk2dDimensionedSprite
{
	protected override void Geometry(tk2dSpriteDefinition def, out Vector3[] pos, out Vector2[] uv, out int[] indices)
	{
		Vector2 size = LocalSize(def), ll = LowerLeft(anchor, size);
		pos = new Vector3[4];
		uv = new Vector2[4];
		for (int c = 0; c < 4; c++)
		{
			pos[c] = Vector3.Scale(new Vector3(ll.x + (c & 1) * size.x, ll.y + (c >> 1) * size.y, 0f), _scale);
			uv[c] = def.uvs[c];
		}
		indices = new[] { 0, 3, 1, 2, 3, 0 };
	}
}

public class tk2dTiledSprite : tk2dDimensionedSprite
{
	protected override void Geometry(tk2dSpriteDefinition def, out Vector3[] pos, out Vector2[] uv, out int[] indices)
	{
		int vertices, count;
		Vector3 centre, extents;
		tk2dSpriteGeomGen.GetTiledSpriteGeomDesc(out vertices, out count, def, dimensions);
		pos = new Vector3[vertices];
		uv = new Vector2[vertices];
		indices = new int[count];
		tk2dSpriteGeomGen.SetTiledSpriteGeom(pos, uv, 0, out centre, out extents, def, _scale, dimensions, anchor, 0f, 0f);
		tk2dSpriteGeomGen.SetTiledSpriteIndices(indices, 0, 0, def, dimensions);
	}
}
