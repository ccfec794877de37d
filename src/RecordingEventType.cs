public enum RecordingEventType
{
	PlayParticleSystem,
	StopParticleSystem,
	PlaySound,
	StopSound,
	BreakJoint,
	Character,
	Respawn,
	CheckpointPass,
	SetFire,
	StopFire
}
