public enum CharacterPartType
{
	Body,
	Head,
	Arm,
	Forearm,
	Leg,
	Shin,
	Butt,
	Wheel
}
