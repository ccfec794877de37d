public enum DestroyPartType
{
	hand,
	leg
}
