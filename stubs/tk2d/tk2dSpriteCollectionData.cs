// Stand-in for 2D Toolkit (tk2d): sprite collections and sprite definitions. Every sprite name asked for exists: a blank
// 32x32 placeholder definition is made on first ask. Not 2D Toolkit's code; written from the game's calls.
using System;
using UnityEngine;

namespace tk2dRuntime
{
	public interface ISpriteCollectionForceBuild
	{
		bool UsesSpriteCollection(tk2dSpriteCollectionData spriteCollection);
		void ForceBuild();
	}
}

[Serializable]
public class tk2dSpriteDefinition
{
	public string name;
	// corners in local units: 0 lower left, 1 lower right, 2 upper left, 3 upper right
	public Vector3[] positions;
	public Vector2[] uvs;
	public int[] indices;
	// [0] centre, [1] size
	public Vector3[] boundsData;
	public Vector3[] untrimmedBoundsData;
	public Vector2 texelSize;
	public Material materialInst;

	public static tk2dSpriteDefinition Blank(string name, Material material)
	{
		const float h = 16f;
		var size = new Vector3(2 * h, 2 * h, 0f);
		return new tk2dSpriteDefinition {
			name = name,
			positions = new[] { new Vector3(-h, -h, 0f), new Vector3(h, -h, 0f), new Vector3(-h, h, 0f), new Vector3(h, h, 0f) },
			uvs = new[] { new Vector2(0f, 0f), new Vector2(1f, 0f), new Vector2(0f, 1f), new Vector2(1f, 1f) },
			indices = new[] { 0, 3, 1, 2, 3, 0 },
			boundsData = new[] { Vector3.zero, size },
			untrimmedBoundsData = new[] { Vector3.zero, size },
			texelSize = new Vector2(1f, 1f),
			materialInst = material,
		};
	}
}

public class tk2dSpriteCollectionData : MonoBehaviour
{
	public tk2dSpriteDefinition[] spriteDefinitions = new tk2dSpriteDefinition[0];
	public bool premultipliedAlpha;
	[SerializeField] Material material;
	static tk2dSpriteCollectionData blank;

	// no platform-specific copies in the stand-in
	public tk2dSpriteCollectionData inst { get { return this; } }

	// the collection of sprites that were given none
	public static tk2dSpriteCollectionData Blank
	{
		get
		{
			if (blank == null)
				blank = EngineHost.CreatePrefab("tk2dBlankCollection").AddComponent<tk2dSpriteCollectionData>();
			return blank;
		}
	}

	public int GetSpriteIdByName(string name)
	{
		if (string.IsNullOrEmpty(name))
			return -1;
		int id = Array.FindIndex(spriteDefinitions, d => d != null && d.name == name);
		return id >= 0 ? id : Add(name, spriteDefinitions.Length);
	}

	public tk2dSpriteDefinition GetDefinition(int id)
	{
		if (id < 0)
			return null;
		if (id >= spriteDefinitions.Length || spriteDefinitions[id] == null)
			Add("sprite" + id, id);
		return spriteDefinitions[id];
	}

	int Add(string name, int id)
	{
		if (id >= spriteDefinitions.Length)
			Array.Resize(ref spriteDefinitions, id + 1);
		if (material == null)
			material = new Material(Shader.Find("tk2d/BlendVertexColor"));
		spriteDefinitions[id] = tk2dSpriteDefinition.Blank(name, material);
		return id;
	}

	// frees the platform textures in tk2d; the stand-in holds none
	public void ResetPlatformData()
	{
	}
}

// company addition: slice borders of a sliced sprite, as fractions of the sprite
[Serializable]
public class tk2dSliceBorders
{
	public float borderTop = 0.5f, borderBottom = 0.5f, borderLeft = 0.5f, borderRight = 0.5f;
}
