// The body part names that obstacles compare with CharacterPart.PartType.
public static class BodyPartType
{
	public const CharacterPartType Body = CharacterPartType.Body;
}
