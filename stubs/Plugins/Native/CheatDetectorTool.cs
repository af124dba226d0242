// Stand-in for the native cheat-detector plug-in, which lists the packages installed on the
// phone so the game can look for known cheat tools. No other app is installed here.
public static class CheatDetectorTool
{
	public static string[] GetInstalledPackages()
	{
		return new string[0];
	}
}
