// Part of the plain stand-in for the Unity engine (stubs/UnityEngine): the one small entry for the host program
// and the tests. It plays the engine's own part: scenes are builders (no scene files exist), frames are stepped
// with a fixed time, and touches are queued.
//
// - Reset(): destroys every object (DontDestroyOnLoad ones too, with OnDisable/OnDestroy), drops coroutines,
//   Invokes, pending destroys and loads, clears input and Application.logMessageReceived, sets Time back to 0,
//   empties PlayerPrefs in memory (read again from PrefsFolder at next use) and the Resources cache. Registered
//   scenes stay.
// - RegisterScene(name, build): the first registered scene is level 0, the next 1, ...
// - LoadScene(name): what Application.LoadLevel does: every object not kept by DontDestroyOnLoad goes, then the
//   builder runs. While a builder runs, Awake/OnEnable wait: when it returns, every object built wakes (Awake,
//   OnEnable), as when a scene file loads, so a builder may set fields first. Called inside a frame, it loads at
//   the end of that frame.
// - Step(frames): runs frames; see Engine.cs for the order within one frame.
// - QueueTouch(pos, phase): one queued touch per frame, in order (Input.touchCount/GetTouch/touches, and mouse
//   button 0 with Input.mousePosition). Tap(pos): Began on the next frame, Ended on the one after. Hold(pos, n):
//   Began, n frames Stationary, Ended. Drag(from, to, n): Began at from, n frames Moved on the way to to, Ended.
// - Quit(): what the engine does when the application quits: OnApplicationQuit to every enabled behaviour of an
//   active object.
// - RegisterPrefab(path, template): Resources.Load(path) (untyped, as a GameObject or one of its components) gives
//   this object, a template the builder made under an inactive object of its scene, while it lives (a prefab that
//   holds parts the scene can't give a blank asset). Reset forgets it.
// - PrefsFolder: where PlayerPrefs.Save writes PlayerPrefs.json and where the first use after Reset (or start)
//   reads it from (null: memory only). Set it before the game first touches PlayerPrefs.
using System;

namespace UnityEngine
{
	public static class EngineHost
	{
		public static float FrameTime
		{
			get { return Engine.s_FrameTime; }
			set { Engine.s_FrameTime = value; }
		}

		public static string PrefsFolder
		{
			get { return PlayerPrefs.s_Folder; }
			set { PlayerPrefs.s_Folder = value; }
		}

		public static void Reset()
		{
			Application.ResetLogHandlers();
			Engine.Reset();
			Input.Reset();
			Time.Reset();
			PlayerPrefs.ResetMemory();
			Resources.ResetCache();
		}

		public static void RegisterScene(string name, Action build)
		{
			Engine.RegisterScene(name, build);
		}

		public static void LoadScene(string name)
		{
			Engine.LoadLevel(name);
		}

		public static void RegisterPrefab(string path, GameObject template)
		{
			Resources.RegisterPrefab(path, template);
		}

		public static void Step(int frames = 1)
		{
			for (int i = 0; i < frames; i++)
			{
				Engine.Step();
			}
		}

		public static void QueueTouch(Vector2 screenPos, TouchPhase phase)
		{
			Input.Queue(screenPos, phase);
		}

		/// <summary>Gives the open touch keyboard its text and closes it; false when none is open.</summary>
		public static bool Type(string text)
		{
			return TouchScreenKeyboard.Type(text);
		}

		public static void Quit()
		{
			Engine.SendQuit();
		}

		public static void Tap(Vector2 screenPos)
		{
			Input.Queue(screenPos, TouchPhase.Began);
			Input.Queue(screenPos, TouchPhase.Ended);
		}

		/// <summary>A long press: Began, then the finger stays for frames frames, then Ended.</summary>
		public static void Hold(Vector2 screenPos, int frames)
		{
			Input.Queue(screenPos, TouchPhase.Began);
			for (int i = 0; i < frames; i++)
			{
				Input.Queue(screenPos, TouchPhase.Stationary);
			}
			Input.Queue(screenPos, TouchPhase.Ended);
		}

		/// <summary>A drag: Began at from, moved to to in frames even steps, then Ended there.</summary>
		public static void Drag(Vector2 from, Vector2 to, int frames)
		{
			Input.Queue(from, TouchPhase.Began);
			for (int i = 1; i <= frames; i++)
			{
				Input.Queue(Vector2.Lerp(from, to, (float)i / frames), TouchPhase.Moved);
			}
			Input.Queue(to, TouchPhase.Ended);
		}
	}
}
