// Stand-in for Unity's immediate-mode GUI (GUI, GUILayout): nothing is drawn; OnGUI runs each frame, labels are recorded and the host can press a button by its text.
using System;
using System.Collections.Generic;
using UnityStandIn;

namespace UnityEngine
{
	public class GUIContent
	{
		public static GUIContent none => new GUIContent("");
		public GUIContent() : this("") { }
		public GUIContent(string text) : this(text, (string)null) { }
		public GUIContent(string text, string tooltip) { this.text = text; this.tooltip = tooltip ?? ""; }
		public GUIContent(Texture image) : this("") { this.image = image; }
		public GUIContent(string text, Texture image) : this(text) { this.image = image; }
		public GUIContent(GUIContent src) : this(src.text, src.tooltip) { image = src.image; }
		public string text { get; set; }
		public string tooltip { get; set; }
		public Texture image { get; set; }
	}

	public class GUIStyleState
	{
		public Texture2D background { get; set; }
		public Color textColor { get; set; } = Color.black;
	}

	public class GUIStyle
	{
		public GUIStyle() { }
		/// <summary>
		/// Only the name, font size, font style, alignment and word wrap are copied. The state
		/// colours and backgrounds, padding, margin, border, overflow, font, rich text, fixed sizes
		/// and stretch flags keep their defaults. Unity's copy constructor copies the whole style.
		/// </summary>
		public GUIStyle(GUIStyle other) { name = other.name; fontSize = other.fontSize; fontStyle = other.fontStyle; alignment = other.alignment; wordWrap = other.wordWrap; }
		public static GUIStyle none => new GUIStyle();
		/// <summary>
		/// A string gives a new blank style that carries only that name. Unity looks the name up
		/// among the current skin's styles instead.
		/// </summary>
		public static implicit operator GUIStyle(string str) => new GUIStyle { name = str };
		public string name { get; set; } = "";
		public GUIStyleState normal { get; set; } = new GUIStyleState();
		public GUIStyleState hover { get; set; } = new GUIStyleState();
		public GUIStyleState active { get; set; } = new GUIStyleState();
		public GUIStyleState focused { get; set; } = new GUIStyleState();
		public GUIStyleState onNormal { get; set; } = new GUIStyleState();
		public GUIStyleState onHover { get; set; } = new GUIStyleState();
		public GUIStyleState onActive { get; set; } = new GUIStyleState();
		public GUIStyleState onFocused { get; set; } = new GUIStyleState();
		public RectOffset padding { get; set; } = new RectOffset();
		public RectOffset margin { get; set; } = new RectOffset();
		public RectOffset border { get; set; } = new RectOffset();
		public RectOffset overflow { get; set; } = new RectOffset();
		public Font font { get; set; }
		public int fontSize { get; set; }
		public FontStyle fontStyle { get; set; }
		public TextAnchor alignment { get; set; }
		public bool wordWrap { get; set; }
		public bool richText { get; set; } = true;
		public float fixedWidth { get; set; }
		public float fixedHeight { get; set; }
		public bool stretchWidth { get; set; } = true;
		public bool stretchHeight { get; set; }
	}

	public sealed class GUILayoutOption { }

	public class GUIUtility
	{
		public static int hotControl { get; set; }
		public static int keyboardControl { get; set; }
	}

	public class GUI
	{
		public delegate void WindowFunction(int id);

		public static Color color { get; set; } = Color.white;
		public static Color backgroundColor { get; set; } = Color.white;
		public static Color contentColor { get; set; } = Color.white;
		/// <summary>
		/// Setting this to false does not stop a button, toggle, selection grid or text field here
		/// from taking a press or typed text queued by the host. In Unity, disabled controls ignore
		/// input.
		/// </summary>
		public static bool enabled { get; set; } = true;
		/// <summary>
		/// No control in this stub sets this flag, so it stays false unless the caller sets it.
		/// Unity sets it to true when a toggle, field or selection grid changes its value.
		/// </summary>
		public static bool changed { get; set; }
		public static int depth { get; set; }

		public static void Label(Rect position, string text) => Engine.GuiText(text);
		public static void Label(Rect position, string text, GUIStyle style) => Engine.GuiText(text);
		public static void Label(Rect position, GUIContent content) => Engine.GuiText(content?.text);
		public static void Label(Rect position, GUIContent content, GUIStyle style) => Engine.GuiText(content?.text);
		public static void Box(Rect position, string text) => Engine.GuiText(text);
		public static void Box(Rect position, string text, GUIStyle style) => Engine.GuiText(text);
		public static void Box(Rect position, GUIContent content) => Engine.GuiText(content?.text);
		public static void Box(Rect position, GUIContent content, GUIStyle style) => Engine.GuiText(content?.text);
		public static bool Button(Rect position, string text) => Engine.GuiButton(text);
		public static bool Button(Rect position, string text, GUIStyle style) => Engine.GuiButton(text);
		public static bool Button(Rect position, GUIContent content) => Engine.GuiButton(content?.text);
		public static bool Button(Rect position, GUIContent content, GUIStyle style) => Engine.GuiButton(content?.text);
		public static bool Toggle(Rect position, bool value, string text) => Engine.GuiButton(text) ? !value : value;
		public static string TextField(Rect position, string text) => Engine.GuiField(text);
		/// <summary>
		/// maxLength is ignored, so typed text of any length is returned whole. Unity's field
		/// limits the text to maxLength characters.
		/// </summary>
		public static string TextField(Rect position, string text, int maxLength) => Engine.GuiField(text);
		public static int SelectionGrid(Rect position, int selected, string[] texts, int xCount) => Engine.GuiSelect(selected, texts);
		public static int SelectionGrid(Rect position, int selected, string[] texts, int xCount, GUIStyle style) => Engine.GuiSelect(selected, texts);
		public static int SelectionGrid(Rect position, int selected, GUIContent[] content, int xCount) => Engine.GuiSelect(selected, Array.ConvertAll(content, c => c?.text));
		public static int SelectionGrid(Rect position, int selected, GUIContent[] content, int xCount, GUIStyle style) => Engine.GuiSelect(selected, Array.ConvertAll(content, c => c?.text));
		/// <summary>
		/// The scroll position is always returned unchanged because nothing scrolls here. In Unity
		/// it moves with scroll bars and the mouse wheel.
		/// </summary>
		public static Vector2 BeginScrollView(Rect position, Vector2 scrollPosition, Rect viewRect) => scrollPosition;
		public static Vector2 BeginScrollView(Rect position, Vector2 scrollPosition, Rect viewRect, bool alwaysShowHorizontal, bool alwaysShowVertical) => scrollPosition;
		public static void EndScrollView() { }
		public static void EndScrollView(bool handleScrollWheel) { }
		/// <summary>
		/// The window function is called at once, inside this call, and the rect comes back
		/// unchanged because DragWindow does nothing. Unity runs window functions after the rest of
		/// OnGUI and returns the rect as moved by dragging.
		/// </summary>
		public static Rect Window(int id, Rect clientRect, WindowFunction func, string text) { Engine.GuiText(text); func(id); return clientRect; }
		public static void DragWindow() { }
		public static void DragWindow(Rect position) { }
		public static void FocusWindow(int windowID) { }
	}

	public class GUILayout
	{
		public static void Label(string text, params GUILayoutOption[] options) => Engine.GuiText(text);
		public static void Label(string text, GUIStyle style, params GUILayoutOption[] options) => Engine.GuiText(text);
		public static void Label(GUIContent content, params GUILayoutOption[] options) => Engine.GuiText(content?.text);
		public static void Label(GUIContent content, GUIStyle style, params GUILayoutOption[] options) => Engine.GuiText(content?.text);
		public static void Box(string text, params GUILayoutOption[] options) => Engine.GuiText(text);
		public static void Box(string text, GUIStyle style, params GUILayoutOption[] options) => Engine.GuiText(text);
		public static bool Button(string text, params GUILayoutOption[] options) => Engine.GuiButton(text);
		public static bool Button(string text, GUIStyle style, params GUILayoutOption[] options) => Engine.GuiButton(text);
		public static bool Button(GUIContent content, params GUILayoutOption[] options) => Engine.GuiButton(content?.text);
		public static bool Button(GUIContent content, GUIStyle style, params GUILayoutOption[] options) => Engine.GuiButton(content?.text);
		public static bool Toggle(bool value, string text, GUIStyle style, params GUILayoutOption[] options) => Engine.GuiButton(text) ? !value : value;
		public static bool Toggle(bool value, string text, params GUILayoutOption[] options) => Engine.GuiButton(text) ? !value : value;
		public static bool Toggle(bool value, GUIContent content, params GUILayoutOption[] options) => Engine.GuiButton(content?.text) ? !value : value;
		public static string TextField(string text, params GUILayoutOption[] options) => Engine.GuiField(text);
		public static string TextField(string text, int maxLength, params GUILayoutOption[] options) => Engine.GuiField(text);
		public static string TextArea(string text, params GUILayoutOption[] options) => Engine.GuiField(text);
		public static int SelectionGrid(int selected, string[] texts, int xCount, params GUILayoutOption[] options) => Engine.GuiSelect(selected, texts);
		public static int SelectionGrid(int selected, GUIContent[] content, int xCount, params GUILayoutOption[] options) => Engine.GuiSelect(selected, Array.ConvertAll(content, c => c?.text));
		public static void BeginHorizontal(params GUILayoutOption[] options) { }
		public static void BeginHorizontal(GUIStyle style, params GUILayoutOption[] options) { }
		public static void EndHorizontal() { }
		public static void BeginVertical(params GUILayoutOption[] options) { }
		public static void BeginVertical(GUIStyle style, params GUILayoutOption[] options) { }
		public static void EndVertical() { }
		public static Vector2 BeginScrollView(Vector2 scrollPosition, params GUILayoutOption[] options) => scrollPosition;
		public static Vector2 BeginScrollView(Vector2 scrollPosition, GUIStyle style, params GUILayoutOption[] options) => scrollPosition;
		public static void EndScrollView() { }
		public static void Space(float pixels) { }
		public static void FlexibleSpace() { }
		public static Rect Window(int id, Rect screenRect, GUI.WindowFunction func, string text, params GUILayoutOption[] options) { Engine.GuiText(text); func(id); return screenRect; }
		public static GUILayoutOption Width(float width) => new GUILayoutOption();
		public static GUILayoutOption Height(float height) => new GUILayoutOption();
		public static GUILayoutOption MinWidth(float minWidth) => new GUILayoutOption();
		public static GUILayoutOption MaxWidth(float maxWidth) => new GUILayoutOption();
		public static GUILayoutOption MinHeight(float minHeight) => new GUILayoutOption();
		public static GUILayoutOption MaxHeight(float maxHeight) => new GUILayoutOption();
		public static GUILayoutOption ExpandWidth(bool expand) => new GUILayoutOption();
		public static GUILayoutOption ExpandHeight(bool expand) => new GUILayoutOption();
	}
}

namespace UnityStandIn
{
	public static partial class Engine
	{
		static readonly List<string> s_GuiTexts = new List<string>(), s_GuiFrame = new List<string>();
		static string s_GuiPress, s_GuiPressing, s_GuiType, s_GuiTyping;

		/// <summary>The texts (labels, buttons, fields, window titles) that OnGUI showed in the last frame.</summary>
		public static IReadOnlyList<string> GUITexts => s_GuiTexts;
		/// <summary>Presses the OnGUI button, toggle or selection-grid entry with this text during the next frame.</summary>
		public static void PressGUIButton(string text) { s_GuiPress = text; }
		/// <summary>Replaces the text of the first OnGUI text field during the next frame.</summary>
		public static void TypeGUIText(string text) { s_GuiType = text; }

		internal static void GuiText(string text) { if (text != null) s_GuiFrame.Add(text); }
		internal static bool GuiButton(string text) { GuiText("[" + text + "]"); if (text == null || text != s_GuiPressing) return false; s_GuiPressing = null; return true; }
		internal static string GuiField(string text) { if (s_GuiTyping != null) { text = s_GuiTyping; s_GuiTyping = null; } GuiText("<" + text + ">"); return text; }
		internal static int GuiSelect(int selected, string[] texts)
		{
			for (int i = 0; i < texts.Length; i++) if (GuiButton(texts[i])) selected = i;
			return selected;
		}

		static void RunOnGUI()
		{
			s_GuiPressing = s_GuiPress; s_GuiPress = null;
			s_GuiTyping = s_GuiType; s_GuiType = null;
			s_GuiFrame.Clear();
			CallAll(h => h.OnGUI);
			s_GuiTexts.Clear();
			s_GuiTexts.AddRange(s_GuiFrame);
			s_GuiPressing = s_GuiTyping = null;
		}
	}
}
