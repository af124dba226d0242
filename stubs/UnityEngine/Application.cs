// Part of the plain stand-in for the Unity engine (stubs/UnityEngine): the running application (scene loading
// through the builders registered with EngineHost, the log event, the device's network state and language).
using System;
using System.IO;

namespace UnityEngine
{
	public enum NetworkReachability
	{
		NotReachable = 0,
		ReachableViaCarrierDataNetwork = 1,
		ReachableViaLocalAreaNetwork = 2
	}

	public enum SystemLanguage
	{
		English = 10,
		Japanese = 22,
		Unknown = 42
	}

	public class Application
	{
		public delegate void LogCallback(string condition, string stackTrace, LogType type);

		public static event LogCallback logMessageReceived;

		private static string s_TemporaryCachePath;

		public static bool isEditor { get { return false; } }
		public static bool isPlaying { get { return true; } }
		public static NetworkReachability internetReachability { get; set; } = NetworkReachability.ReachableViaLocalAreaNetwork;
		public static SystemLanguage systemLanguage { get; set; } = SystemLanguage.English;

		public static string loadedLevelName { get { return Engine.s_LoadedLevelName; } }
		public static int loadedLevel { get { return Engine.s_LoadedLevel; } }

		public static string temporaryCachePath
		{
			get
			{
				if (s_TemporaryCachePath == null)
				{
					s_TemporaryCachePath = Path.Combine(Path.GetTempPath(), "UnityEngineStandIn", "Cache");
					Directory.CreateDirectory(s_TemporaryCachePath);
				}
				return s_TemporaryCachePath;
			}
		}

		// Loads at the end of the current frame (at once when called outside the frame loop).
		public static void LoadLevel(string name)
		{
			Engine.LoadLevel(name);
		}

		public static AsyncOperation LoadLevelAdditiveAsync(string levelName)
		{
			return Engine.LoadLevelAsync(levelName, true);
		}

		// No browser here: the address is only written to the log.
		public static void OpenURL(string url)
		{
			Console.WriteLine("Application.OpenURL: " + url);
		}

		internal static void RaiseLog(string condition, string stackTrace, LogType type)
		{
			LogCallback handler = logMessageReceived;
			if (handler != null)
			{
				handler(condition, stackTrace, type);
			}
		}

		internal static bool HasLogHandler
		{
			get { return logMessageReceived != null; }
		}

		internal static void ResetLogHandlers()
		{
			logMessageReceived = null;
		}
	}
}
