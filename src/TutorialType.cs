public enum TutorialType
{
	None,
	FadeIn,
	FadeOut,
	TimeSlow,
	NormalSpeed,
	CheckAngle,
	Move,
	MoveBack,
	Rotate,
	ControlType
}
