public enum AnchorType
{
	Center,
	Left,
	Right,
	Bottom,
	Top
}
