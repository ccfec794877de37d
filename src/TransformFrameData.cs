using System.Runtime.InteropServices;

// The pose of a recorded object at a time of the record.
[StructLayout(LayoutKind.Sequential, Pack = 1)]
public class TransformFrameData
{
	public float frameTime;

	public Transform2DData transformData;
}
