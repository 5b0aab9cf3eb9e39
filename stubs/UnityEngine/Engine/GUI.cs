// Stand-in for the Unity engine: immediate-mode GUI (GUI, GUIContent, GUIStyle, GUISkin). Nothing is drawn and
// no GUI button is ever pressed; the calls return what an untouched GUI returns.
namespace UnityEngine
{
	public class GUIContent
	{
		public string text = "";
		public Texture image;
		public string tooltip = "";
		public GUIContent() { }
		public GUIContent(string text) { this.text = text ?? ""; }
		public GUIContent(Texture image) { this.image = image; }
		public GUIContent(string text, Texture image) { this.text = text ?? ""; this.image = image; }
		public GUIContent(string text, string tooltip) { this.text = text ?? ""; this.tooltip = tooltip ?? ""; }
		/// <summary>
		/// Each read builds a new GUIContent, where Unity hands out one shared instance, so
		/// reference comparisons against none differ.
		/// </summary>
		public static GUIContent none => new GUIContent("");
	}

	public class GUIStyleState
	{
		public Texture2D background { get; set; }
	}

	public class GUIStyle
	{
		public GUIStyle() { }
		/// <summary>
		/// Copies only name, fontSize, font and wordWrap, and the copy gets fresh normal, hover and
		/// active states; Unity's copy constructor copies the whole style, state backgrounds
		/// included.
		/// </summary>
		public GUIStyle(GUIStyle other) { if (other != null) { name = other.name; fontSize = other.fontSize; font = other.font; wordWrap = other.wordWrap; } }
		public string name { get; set; } = "";
		public GUIStyleState normal { get; set; } = new GUIStyleState();
		public GUIStyleState hover { get; set; } = new GUIStyleState();
		public GUIStyleState active { get; set; } = new GUIStyleState();
		public int fontSize { get; set; }
		public Font font { get; set; }
		public bool wordWrap { get; set; }
		public static GUIStyle none => new GUIStyle { name = "none" };
	}

	public class GUISkin : ScriptableObject
	{
		public GUISkin() { }
		public Font font { get; set; }
		public GUIStyle box { get; set; } = new GUIStyle { name = "box" };
		public GUIStyle button { get; set; } = new GUIStyle { name = "button" };
		public GUIStyle label { get; set; } = new GUIStyle { name = "label" };
		public GUIStyle toggle { get; set; } = new GUIStyle { name = "toggle" };
		public GUIStyle window { get; set; } = new GUIStyle { name = "window" };
	}

	public static class GUI
	{
		static GUISkin _skin;

		public static GUISkin skin { get => _skin ?? (_skin = new GUISkin { name = "GameSkin" }); set => _skin = value; }
		public static Color color { get; set; } = Color.white;
		public static Color backgroundColor { get; set; } = Color.white;
		public static Color contentColor { get; set; } = Color.white;
		public static bool enabled { get; set; } = true;
		public static int depth { get; set; }
		public static bool changed { get; set; }

		public static void Label(Rect position, string text) { }
		public static void Label(Rect position, string text, GUIStyle style) { }
		public static void Label(Rect position, GUIContent content) { }
		public static void Box(Rect position, string text) { }
		public static void Box(Rect position, GUIContent content) { }
		public static void Box(Rect position, GUIContent content, GUIStyle style) { }
		public static bool Button(Rect position, string text) => false;
		public static bool Button(Rect position, string text, GUIStyle style) => false;
		public static bool Button(Rect position, GUIContent content) => false;
		public static bool Toggle(Rect position, bool value, string text) => value;
		public static Vector2 BeginScrollView(Rect position, Vector2 scrollPosition, Rect viewRect) => scrollPosition;
		public static void EndScrollView() { }
	}
}
