/// <summary>
/// Shop shelf look; a layout names its shelf by this enum's member name.
/// </summary>
public enum ShelfType
{
	NONE,
}
