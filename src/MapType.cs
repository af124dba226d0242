/// <summary>
/// Older names of the island kinds, as some callers compare PlayerController.GetMapType() with
/// them: each is the MAP_TYPE it stands for.
/// </summary>
public static class MapType
{
	public const MAP_TYPE FIRST = MAP_TYPE.FIRST_MAP;
	public const MAP_TYPE SECOND = MAP_TYPE.SECOND_MAP;
}
