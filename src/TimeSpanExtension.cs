using System;

// Time left as the proposal corner shows it: hours:minutes:seconds.
public static class TimeSpanExtension
{
	public static string ToHHMMSS(this TimeSpan time)
	{
		return string.Format("{0:00}:{1:00}:{2:00}", (int)time.TotalHours, time.Minutes, time.Seconds);
	}
}
