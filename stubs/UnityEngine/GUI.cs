// A stand-in for the Unity engine: immediate-mode GUI. Each frame's controls are kept for the console's `screen`.
using System.Collections.Generic;

namespace UnityEngine
{
	public enum TextAnchor { MiddleLeft }
	public enum FontStyle { Bold }

	public class GUIStyleState
	{
		public Texture2D background;
		public Color textColor;
	}

	public class GUIStyle
	{
		public GUIStyleState normal = new GUIStyleState(), onNormal = new GUIStyleState(), hover = new GUIStyleState(),
			onHover = new GUIStyleState(), active = new GUIStyleState(), onActive = new GUIStyleState();
		public TextAnchor alignment;
		public int fontSize;
		public FontStyle fontStyle;
	}

	public static class GUI
	{
		internal struct Control
		{
			public string kind, label;
			public Rect rect;
			public bool enabled;
			public override string ToString() => kind + " " + rect + " " + label + (enabled ? "" : " disabled");
		}

		public static bool enabled = true;
		internal static List<Control> drawn = new List<Control>(), shown = new List<Control>();
		// This frame's left click in GUI coordinates (top left origin); the first control under it takes it.
		internal static Vector2? click;
		internal static string typed;
		static Rect? focus;

		static bool Draw(string kind, Rect rect, string label)
		{
			drawn.Add(new Control { kind = kind, rect = rect, label = label, enabled = enabled });
			if (kind == "Label" || kind == "Texture" || !enabled || click == null || !rect.Contains(click.Value))
				return false;
			click = null;
			return true;
		}

		static string Text(string text) => "\"" + text + "\"";
		static string Name(Texture image) => image == null ? "-" : image.name;

		public static void Label(Rect position, string text) => Draw("Label", position, Text(text));
		/// <summary>
		/// The style is ignored here, whereas Unity draws the label with it.
		/// </summary>
		public static void Label(Rect position, string text, GUIStyle style) => Draw("Label", position, Text(text));
		public static void Label(Rect position, Texture image) => Draw("Label", position, Name(image));
		public static void DrawTexture(Rect position, Texture image) => Draw("Texture", position, Name(image));

		/// <summary>
		/// The style only names the button when the text is empty; Unity draws the button with the
		/// style.
		/// </summary>
		public static bool Button(Rect position, string text, GUIStyle style) =>
			Draw("Button", position, text == "" && style != null ? Name(style.normal.background) : Text(text));
		public static bool Button(Rect position, Texture image, GUIStyle style) => Draw("Button", position, Name(image));

		// A clicked field takes the focus; the focused field returns the typed text, cut to its maximum length.
		public static string TextField(Rect position, string text, int maxLength, GUIStyle style)
		{
			if (focus.Equals(position) && typed != null)
			{
				text = typed.Length > maxLength ? typed.Substring(0, maxLength) : typed;
				typed = null;
			}
			if (Draw("TextField", position, Text(text)))
				focus = position;
			return text;
		}

		internal static void EndFrame()
		{
			shown = drawn;
			drawn = new List<Control>();
			click = null;
			typed = null;
			enabled = true;
		}
	}
}
