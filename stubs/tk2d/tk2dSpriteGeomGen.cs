// Stand-in for 2D Toolkit (tk2d): geometry of sprites and tiled sprites (positions, uvs, indices, colours) from a sprite
// definition. Not 2D Toolkit's code; written from the game's calls.
using System;
using UnityEngine;

public static class tk2dSpriteGeomGen
{
	public static void GetSpriteGeomDesc(out int numVertices, out int numIndices, tk2dSpriteDefinition spriteDef)
	{
		numVertices = spriteDef.positions.Length;
		numIndices = spriteDef.indices.Length;
	}

	public static void SetSpriteGeom(Vector3[] pos, Vector2[] uv, Vector3[] norm, Vector4[] tang, int offset, tk2dSpriteDefinition spriteDef, Vector3 scale)
	{
		for (int i = 0; i < spriteDef.positions.Length; i++)
		{
			pos[offset + i] = Vector3.Scale(spriteDef.positions[i], scale);
			uv[offset + i] = spriteDef.uvs[i];
			if (norm != null)
				norm[offset + i] = new Vector3(0f, 0f, -1f);
			if (tang != null)
				tang[offset + i] = new Vector4(1f, 0f, 0f, 1f);
		}
	}

	public static void SetSpriteIndices(int[] indices, int offset, int vStart, tk2dSpriteDefinition spriteDef)
	{
		for (int i = 0; i < spriteDef.indices.Length; i++)
			indices[offset + i] = vStart + spriteDef.indices[i];
	}

	public static void SetSpriteColors(Color32[] dest, int offset, int numVertices, Color c, bool premulAlpha)
	{
		if (premulAlpha)
			c = new Color(c.r * c.a, c.g * c.a, c.b * c.a, c.a);
		Color32 c32 = c;
		for (int i = 0; i < numVertices; i++)
			dest[offset + i] = c32;
	}

	// the sprite repeated over dimensions (pixels), the last row and column cut to fit
	static void Tiles(tk2dSpriteDefinition d, Vector2 dimensions, out int nx, out int ny, out Vector2 size, out Vector2 tile)
	{
		size = new Vector2(dimensions.x * d.texelSize.x, dimensions.y * d.texelSize.y);
		tile = d.untrimmedBoundsData[1];
		nx = tile.x > 0f ? (int)Math.Ceiling(size.x / tile.x - 1e-4f) : 0;
		ny = tile.y > 0f ? (int)Math.Ceiling(size.y / tile.y - 1e-4f) : 0;
		if (nx < 0 || ny < 0)
			nx = ny = 0;
	}

	public static void GetTiledSpriteGeomDesc(out int numVertices, out int numIndices, tk2dSpriteDefinition spriteDef, Vector2 dimensions)
	{
		int nx, ny;
		Vector2 size, tile;
		Tiles(spriteDef, dimensions, out nx, out ny, out size, out tile);
		numVertices = nx * ny * 4;
		numIndices = nx * ny * 6;
	}

	public static void SetTiledSpriteGeom(Vector3[] pos, Vector2[] uv, int offset, out Vector3 boundsCenter, out Vector3 boundsExtents, tk2dSpriteDefinition spriteDef, Vector3 scale, Vector2 dimensions, tk2dBaseSprite.Anchor anchor, float colliderOffsetZ, float colliderExtentZ)
	{
		int nx, ny;
		Vector2 size, tile;
		Tiles(spriteDef, dimensions, out nx, out ny, out size, out tile);
		Vector2 origin = tk2dBaseSprite.LowerLeft(anchor, size);
		Vector2 uv0 = spriteDef.uvs[0], uv3 = spriteDef.uvs[3];
		int v = offset;
		for (int y = 0; y < ny; y++)
			for (int x = 0; x < nx; x++)
			{
				float fx = Math.Min(1f, size.x / tile.x - x), fy = Math.Min(1f, size.y / tile.y - y);
				float x0 = origin.x + x * tile.x, y0 = origin.y + y * tile.y;
				for (int c = 0; c < 4; c++)
				{
					float kx = (c & 1) * fx, ky = (c >> 1) * fy;
					pos[v] = Vector3.Scale(new Vector3(x0 + kx * tile.x, y0 + ky * tile.y, 0f), scale);
					uv[v++] = new Vector2(uv0.x + (uv3.x - uv0.x) * kx, uv0.y + (uv3.y - uv0.y) * ky);
				}
			}
		boundsCenter = Vector3.Scale(new Vector3(origin.x + size.x * 0.5f, origin.y + size.y * 0.5f, colliderOffsetZ), scale);
		boundsExtents = Vector3.Scale(new Vector3(size.x * 0.5f, size.y * 0.5f, colliderExtentZ), scale);
	}

	public static void SetTiledSpriteIndices(int[] indices, int offset, int vStart, tk2dSpriteDefinition spriteDef, Vector2 dimensions)
	{
		int nx, ny;
		Vector2 size, tile;
		Tiles(spriteDef, dimensions, out nx, out ny, out size, out tile);
		int[] quad = { 0, 3, 1, 2, 3, 0 };
		for (int t = 0; t < nx * ny; t++)
			for (int i = 0; i < 6; i++)
				indices[offset + t * 6 + i] = vStart + t * 4 + quad[i];
	}
}
