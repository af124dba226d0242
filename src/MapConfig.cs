/// <summary>TYPE.MAIN is the first (main) island (another name of MAP_TYPE.FIRST_MAP; see MapType).</summary>
public static class MapConfig
{
	public static class TYPE
	{
		public const MAP_TYPE MAIN = MAP_TYPE.FIRST_MAP;
	}
}
