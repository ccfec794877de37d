public enum GUILayoutCellType
{
	Relative,
	FixedSize
}
