public enum RagdollEventType
{
	None,
	RotateLeft,
	RotateRight
}
