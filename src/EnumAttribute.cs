using System;
using UnityEngine;

// Shows a string field as a choice of the given enum's names (or a const class's values) in the inspector.
public class EnumAttribute : PropertyAttribute
{
	#region Properties
	public Type EnumType { get; private set; }
	#endregion

	public EnumAttribute(Type enumType)
	{
		EnumType = enumType;
	}
}
