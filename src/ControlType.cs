public enum ControlType
{
	Gyroscope,
	Buttons
}
