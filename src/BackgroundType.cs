public enum BackgroundType
{
	Brooklyn = 1,
	Chinatown = 2,
	Junkyard = 3
}
