using System.Runtime.InteropServices;

[StructLayout(LayoutKind.Sequential, Pack = 1)]
public struct Transform2DData
{
	public float x;

	public float y;

	public float rotation;
}
