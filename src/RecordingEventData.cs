using System.Runtime.InteropServices;

[StructLayout(LayoutKind.Sequential, Pack = 1)]
public class RecordingEventData
{
	[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 64)]
	public string objectIdentifier;

	public float eventTime;
}
