public enum CardsToSwapType
{
	None,
	Left,
	Right,
	Both
}
