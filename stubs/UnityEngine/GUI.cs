// Part of the plain stand-in for the Unity engine (stubs/UnityEngine): the immediate-mode GUI of the debug screens.
// Nothing is drawn and no button is ever pressed; styles hold what the code sets.
namespace UnityEngine
{
	public class GUIStyleState
	{
		public Color textColor = Color.black;
	}

	public class GUIStyle
	{
		public GUIStyleState normal = new GUIStyleState();
		public int fontSize;

		public GUIStyle()
		{
		}

		public GUIStyle(GUIStyle other)
		{
			if (other == null)
			{
				return;
			}
			normal = new GUIStyleState();
			normal.textColor = other.normal.textColor;
			fontSize = other.fontSize;
		}
	}

	public sealed class GUISkin : Object
	{
		public GUIStyle box = new GUIStyle();
		public GUIStyle button = new GUIStyle();
		public GUIStyle label = new GUIStyle();

		public GUIStyle GetStyle(string styleName)
		{
			switch (styleName == null ? string.Empty : styleName.ToLowerInvariant())
			{
			case "box": return box;
			case "button": return button;
			case "label": return label;
			// An unknown name gives a new default style here, while Unity logs a warning and
			// returns the skin's error style; names match in any letter case in both, but only
			// box, button and label exist here.
			default: return new GUIStyle();
			}
		}
	}

	public sealed class GUILayoutOption
	{
		internal GUILayoutOption()
		{
		}
	}

	public class GUI
	{
		private static GUISkin s_Skin = new GUISkin();

		public static GUISkin skin
		{
			get { return s_Skin; }
			set { s_Skin = value ?? new GUISkin(); }
		}

		public static void Box(Rect position, string text) { }
		public static void Box(Rect position, string text, GUIStyle style) { }
		public static void Label(Rect position, string text) { }
		public static void Label(Rect position, string text, GUIStyle style) { }
		public static bool Button(Rect position, string text) { return false; }
		public static bool Button(Rect position, string text, GUIStyle style) { return false; }
	}

	public class GUILayout
	{
		public static GUILayoutOption Width(float width) { return new GUILayoutOption(); }
		public static GUILayoutOption Height(float height) { return new GUILayoutOption(); }
		public static void Space(float pixels) { }
		public static void Label(string text, params GUILayoutOption[] options) { }
		public static void Label(string text, GUIStyle style, params GUILayoutOption[] options) { }
		public static bool Button(string text, params GUILayoutOption[] options) { return false; }
		public static bool Button(string text, GUIStyle style, params GUILayoutOption[] options) { return false; }
		public static Vector2 BeginScrollView(Vector2 scrollPosition, params GUILayoutOption[] options) { return scrollPosition; }
		public static Vector2 BeginScrollView(Vector2 scrollPosition, GUIStyle style, params GUILayoutOption[] options) { return scrollPosition; }
		public static void EndScrollView() { }
		public static void BeginVertical(params GUILayoutOption[] options) { }
		public static void BeginVertical(GUIStyle style, params GUILayoutOption[] options) { }
		public static void EndVertical() { }
	}
}
