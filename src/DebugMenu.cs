/// <summary>Switches of the development menu: fish name plates are shown only when it turns them on.</summary>
public static class DebugMenu
{
	public static bool IsFishNamePlateEnabled;

	public static void ResetStaticValues()
	{
		IsFishNamePlateEnabled = false;
	}
}
