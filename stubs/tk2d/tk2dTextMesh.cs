// Stand-in for 2D Toolkit (tk2d): the text mesh. It keeps its text and colour (the start prints the text); its mesh bounds
// are estimated from a nominal 16x32 pixel glyph. Not 2D Toolkit's code; written from the game's calls.
using System;
using UnityEngine;

public class tk2dTextMesh : tk2dBaseMesh
{
	const float GlyphWidth = 16f, LineHeight = 32f;

	[SerializeField] string _text = "";
	[SerializeField] Color _color = Color.white;

	public string text
	{
		get { return _text; }
		set { _text = value; }
	}

	public Color color
	{
		get { return _color; }
		set { _color = value; }
	}

	public Bounds CurrentMeshBounds
	{
		get
		{
			string[] lines = (_text ?? "").Split('\n');
			int width = 0;
			foreach (string line in lines)
				width = Math.Max(width, line.Length);
			return new Bounds(Vector3.zero, new Vector3(width * GlyphWidth, lines.Length * LineHeight, 0f));
		}
	}
}
