public enum TransformMode
{
	World,
	Local,
	WorldPosition
}
