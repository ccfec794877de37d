public enum RotateDirection
{
	None,
	Forward,
	Back
}
