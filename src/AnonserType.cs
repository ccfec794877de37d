public enum AnonserType
{
	CheckPoint
}
