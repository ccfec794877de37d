public enum CharacterFaceAnimationGroupType
{
	Idle,
	Pain,
	Fear,
	Burn,
	Dead
}
