// Cast from the character upgrade level (0..2).
public enum TrailKeys
{
	None,
	FirstUpgrade,
	SecondUpgrade
}
