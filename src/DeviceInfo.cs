public static class DeviceInfo
{
	public enum PerformanceClass
	{
		TooLow,
		iPhone4,
		iPhone4S,
		iPad3,
		iPad4,
		iPhone5,
		High
	}

	#region Properties
	public static PerformanceClass CurrentClass
	{
		get { return PerformanceClass.High; }
	}
	#endregion
}
