public enum Move
{
	None,
	Left,
	Right
}
