// Stand-in for the engine's immediate-mode GUI (GUI, GUILayout, GUISkin, GUIStyle): what OnGUI draws
// in a frame is kept as text lines for the screen, and a button answers true on the frame the host
// clicks its text.
using System.Collections.Generic;

namespace UnityEngine {

	public class GUIStyle {
		public float fixedWidth;

		public GUIStyle() { }
		public GUIStyle(GUIStyle other) {
			fixedWidth = other.fixedWidth;
		}
	}

	public class GUISkin : ScriptableObject {
		public GUIStyle verticalScrollbar = new GUIStyle();
		public GUIStyle verticalScrollbarThumb = new GUIStyle();
		public GUIStyle button = new GUIStyle();
		public GUIStyle label = new GUIStyle();
	}

	public sealed class GUILayoutOption {
		internal GUILayoutOption() { }
	}

	public static class GUI {
		static GUISkin m_skin;
		static readonly List<string> frameLines = new List<string>();
		static string click;
		static int scrollDepth;
		static bool scrolledDown;

		public static GUISkin skin {
			get { return m_skin ?? (m_skin = new GUISkin { name = "default" }); }
			set { m_skin = value; }
		}

		// What OnGUI drew in the last frame.
		public static string[] Lines { get; private set; } = new string[0];

		// The host clicks the button with this text in the next frame (null takes a click back).
		public static void Click(string text) {
			click = text;
		}
		public static bool ClickPending {
			get { return click != null; }
		}

		internal static void BeginFrame() {
			frameLines.Clear();
			scrollDepth = 0;
		}
		internal static void EndFrame() {
			Lines = frameLines.ToArray();
		}
		internal static void Draw(string kind, string text) {
			// In a scroll view held at the bottom, a long text shows its last lines.
			string mark = scrollDepth > 0 && scrolledDown ? " (end)" : "";
			frameLines.Add("gui " + kind + mark + ": " + text);
		}
		internal static bool Pressed(string text) {
			Draw("button", text);
			if (click != null && click == text) {
				click = null;
				return true;
			}
			return false;
		}
		internal static void Scroll(bool begin, Vector2 pos) {
			scrollDepth += begin ? 1 : -1;
			scrolledDown = begin && pos.y > 0;
		}

		public static bool Button(Rect position, string text) {
			return Pressed(text);
		}
		public static void Box(Rect position, string text) {
			if (!string.IsNullOrEmpty(text)) {
				Draw("box", text);
			}
		}
		public static void Label(Rect position, string text) {
			Draw("label", text);
		}
	}

	public static class GUILayout {
		public static bool Button(string text, params GUILayoutOption[] options) {
			return GUI.Pressed(text);
		}
		public static void Label(string text, params GUILayoutOption[] options) {
			GUI.Draw("label", text);
		}
		public static void Space(float pixels) { }
		public static void BeginArea(Rect screenRect) { }
		public static void EndArea() { }
		public static void BeginHorizontal(params GUILayoutOption[] options) { }
		public static void EndHorizontal() { }
		public static void BeginVertical(params GUILayoutOption[] options) { }
		public static void EndVertical() { }
		public static Vector2 BeginScrollView(Vector2 scrollPosition, params GUILayoutOption[] options) {
			GUI.Scroll(true, scrollPosition);
			return scrollPosition;
		}
		public static Vector2 BeginScrollView(Vector2 scrollPosition, bool alwaysShowHorizontal, bool alwaysShowVertical, params GUILayoutOption[] options) {
			return BeginScrollView(scrollPosition, options);
		}
		public static void EndScrollView() {
			GUI.Scroll(false, Vector2.zero);
		}
		public static GUILayoutOption Width(float width) { return new GUILayoutOption(); }
		public static GUILayoutOption Height(float height) { return new GUILayoutOption(); }
	}
}
