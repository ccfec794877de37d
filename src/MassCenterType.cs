public enum MassCenterType
{
	Ground,
	Air
}
