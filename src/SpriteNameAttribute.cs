using UnityEngine;

// Shows a string field as a sprite picker over the collection of the sprite in the named field.
public class SpriteNameAttribute : PropertyAttribute
{
	#region Properties
	public string SpriteFieldName { get; private set; }
	#endregion

	public SpriteNameAttribute(string spriteFieldName)
	{
		SpriteFieldName = spriteFieldName;
	}
}
