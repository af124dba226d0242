/// <summary>The first island is the cafe's island (another name of MAP_TYPE.FIRST_MAP; see MapType).</summary>
public static class EMapType
{
	public const MAP_TYPE Cafe = MAP_TYPE.FIRST_MAP;
}
