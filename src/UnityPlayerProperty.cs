/*
 * Reports a fixed Unity version and build target, and both checks compare these fixed values
 * against the constants, so each check returns true.
 */
using UnityEngine;

public static class UnityPlayerProperty
{
	public const string VERSION_UNKNOWN = "0.0.0";
	public const string VERSION_4_5 = "4.5.0";
	public const string VERSION_5_0 = "5.0.0";	
	public const string VERSION_5_2 = "5.2.0";

	public const string TARGET_UNKNOWN = "";
	public const string TARGET_ANDROID = "android";
	public const string TARGET_IOS = "ios";

	public static string GetUnityVersion()
	{
		return VERSION_5_2;
	}

	public static string GetBuildTarget()
	{
		return TARGET_ANDROID;
	}

	public static bool IsUnityBeyond5()
	{
		// Only the 5.0 and 5.2 constants count, so 4.5 and unknown do not.
		return GetUnityVersion() == VERSION_5_0 || GetUnityVersion() == VERSION_5_2;
	}

	public static bool IsBuildTargetAndroid()
	{
		return GetBuildTarget() == TARGET_ANDROID;
	}
}
