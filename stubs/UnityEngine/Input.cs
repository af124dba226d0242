// Part of the plain stand-in for the Unity engine (stubs/UnityEngine): touch and mouse input, fed by the host or a
// test through EngineHost.QueueTouch / Tap (one queued touch per frame, in order; also seen as mouse button 0).
using System.Collections.Generic;

namespace UnityEngine
{
	public enum TouchPhase
	{
		Began = 0,
		Moved = 1,
		Stationary = 2,
		Ended = 3,
		Canceled = 4
	}

	public struct Touch
	{
		private Vector2 m_Position;
		private TouchPhase m_Phase;

		internal Touch(Vector2 position, TouchPhase phase)
		{
			m_Position = position;
			m_Phase = phase;
		}

		public Vector2 position { get { return m_Position; } set { m_Position = value; } }
		public TouchPhase phase { get { return m_Phase; } set { m_Phase = value; } }
	}

	public enum KeyCode
	{
		None = 0,
		Escape = 27
	}

	public class Input
	{
		private struct Queued
		{
			public Vector2 position;
			public TouchPhase phase;
		}

		private static readonly Queue<Queued> s_Queue = new Queue<Queued>();
		private static bool s_HasTouch;
		private static Touch s_Touch;
		private static Vector3 s_MousePosition;

		public static int touchCount { get { return s_HasTouch ? 1 : 0; } }

		public static Touch[] touches
		{
			get { return s_HasTouch ? new Touch[] { s_Touch } : new Touch[0]; }
		}

		public static Touch GetTouch(int index)
		{
			if (!s_HasTouch || index != 0)
			{
				throw new System.ArgumentException("Index out of bounds.");
			}
			return s_Touch;
		}

		public static Vector3 mousePosition { get { return s_MousePosition; } }

		public static bool GetMouseButton(int button)
		{
			return button == 0 && s_HasTouch && (s_Touch.phase == TouchPhase.Began || s_Touch.phase == TouchPhase.Moved || s_Touch.phase == TouchPhase.Stationary);
		}

		public static bool GetMouseButtonDown(int button)
		{
			return button == 0 && s_HasTouch && s_Touch.phase == TouchPhase.Began;
		}

		public static bool GetMouseButtonUp(int button)
		{
			return button == 0 && s_HasTouch && (s_Touch.phase == TouchPhase.Ended || s_Touch.phase == TouchPhase.Canceled);
		}

		// No keyboard or virtual buttons here.
		public static bool GetKeyDown(KeyCode key)
		{
			return false;
		}

		/// <summary>
		/// Any name gives false here, even one that is not set up, while Unity throws an
		/// ArgumentException for a button name that is missing from the input settings.
		/// </summary>
		public static bool GetButton(string buttonName)
		{
			return false;
		}

		public static bool GetButtonUp(string buttonName)
		{
			return false;
		}

		internal static void Queue(Vector2 position, TouchPhase phase)
		{
			Queued q = new Queued();
			q.position = position;
			q.phase = phase;
			s_Queue.Enqueue(q);
		}

		internal static void BeginFrame()
		{
			if (s_Queue.Count == 0)
			{
				s_HasTouch = false;
				return;
			}
			Queued q = s_Queue.Dequeue();
			s_Touch = new Touch(q.position, q.phase);
			s_HasTouch = true;
			s_MousePosition = new Vector3(q.position.x, q.position.y, 0f);
		}

		internal static void Reset()
		{
			s_Queue.Clear();
			s_HasTouch = false;
			s_MousePosition = Vector3.zero;
		}
	}

	public class Screen
	{
		/// <summary>
		/// A fixed 1136 by 640 here, while Unity's Screen.width and height report the real window
		/// or display size.
		/// </summary>
		internal static int s_Width = 1136;
		internal static int s_Height = 640;

		public static int width { get { return s_Width; } }
		public static int height { get { return s_Height; } }
	}

	public enum TouchScreenKeyboardType
	{
		Default = 0
	}

	// The on-screen keyboard: it opens with its text and stays open until the host types into it (EngineHost.Type).
	public class TouchScreenKeyboard
	{
		internal static TouchScreenKeyboard s_Open;

		public string text { get; set; }
		public bool done { get; private set; }

		/// <summary>
		/// The keyboard type, autocorrection, multiline and secure arguments are ignored here,
		/// while Unity passes them to the platform keyboard.
		/// </summary>
		public static TouchScreenKeyboard Open(string text, TouchScreenKeyboardType keyboardType, bool autocorrection, bool multiline, bool secure)
		{
			TouchScreenKeyboard k = new TouchScreenKeyboard();
			k.text = text;
			s_Open = k;
			return k;
		}

		internal static bool Type(string text)
		{
			TouchScreenKeyboard k = s_Open;
			if (k == null)
			{
				return false;
			}
			s_Open = null;
			k.text = text;
			k.done = true;
			return true;
		}
	}
}
