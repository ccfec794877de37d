public static class LocationStatus
{
	public const int CLOSED = 0;
	public const int AVAILABLE_BUT_NOT_VISITED = 1;
	public const int VISITED = 2;
}
