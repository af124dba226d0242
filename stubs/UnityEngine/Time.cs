// Part of the plain stand-in for the Unity engine (stubs/UnityEngine): the frame clock. It advances only with the
// frame loop (EngineHost.Step), by EngineHost.FrameTime per frame; deltaTime and time are scaled by timeScale.
namespace UnityEngine
{
	public class Time
	{
		internal static float s_Time;
		internal static float s_DeltaTime;
		internal static float s_UnscaledTime;
		internal static float s_UnscaledDeltaTime;
		internal static float s_FixedTime;
		internal static float s_FixedDeltaTime = 0.02f;
		internal static float s_TimeScale = 1f;
		internal static int s_FrameCount;
		internal static bool s_InFixed;

		public static float time { get { return s_InFixed ? s_FixedTime : s_Time; } }
		public static float deltaTime { get { return s_InFixed ? s_FixedDeltaTime : s_DeltaTime; } }
		public static float realtimeSinceStartup { get { return s_UnscaledTime; } }
		public static float fixedTime { get { return s_FixedTime; } }
		public static int frameCount { get { return s_FrameCount; } }

		public static float fixedDeltaTime
		{
			get { return s_FixedDeltaTime; }
			set { s_FixedDeltaTime = value > 0.0001f ? value : 0.0001f; }
		}

		public static float timeScale
		{
			get { return s_TimeScale; }
			set { s_TimeScale = value < 0f ? 0f : value; }
		}

		internal static void BeginFrame(float frameTime)
		{
			s_FrameCount++;
			s_UnscaledDeltaTime = frameTime;
			s_UnscaledTime += frameTime;
			s_DeltaTime = frameTime * s_TimeScale;
			s_Time += s_DeltaTime;
		}

		internal static void Reset()
		{
			s_Time = 0f;
			s_DeltaTime = 0f;
			s_UnscaledTime = 0f;
			s_UnscaledDeltaTime = 0f;
			s_FixedTime = 0f;
			s_FixedDeltaTime = 0.02f;
			s_TimeScale = 1f;
			s_FrameCount = 0;
			s_InFixed = false;
		}
	}
}
