using System;

/// <summary>
/// Marks a field that holds a value of the named enum (such as an ItemListProperty holding an
/// ItemList), so that the editor shows it as that enum's list. It has no effect on the game.
/// </summary>
[AttributeUsage(AttributeTargets.Field)]
public class EnumPropertyAttribute : Attribute
{
	public string EnumName { get; private set; }

	public EnumPropertyAttribute(string enumName)
	{
		EnumName = enumName;
	}
}
