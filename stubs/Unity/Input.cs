// Stand-in for Unity's Input: touches, mouse, keys and axes that the host sets through UnityStandIn.Engine, advanced per frame.
using System.Collections.Generic;
using UnityStandIn;

namespace UnityEngine
{
	public enum TouchPhase { Began = 0, Moved = 1, Stationary = 2, Ended = 3, Canceled = 4 }
	public enum TouchType { Direct = 0, Indirect = 1, Stylus = 2 }

	public struct Touch
	{
		public int fingerId { get; set; }
		public Vector2 position { get; set; }
		public Vector2 rawPosition { get; set; }
		public Vector2 deltaPosition { get; set; }
		public float deltaTime { get; set; }
		public int tapCount { get; set; }
		public TouchPhase phase { get; set; }
		public TouchType type { get; set; }
		public float pressure { get; set; }
		public float maximumPossiblePressure { get; set; }
		public float radius { get; set; }
	}

	public enum KeyCode
	{
		None = 0, Backspace = 8, Tab = 9, Return = 13, Escape = 27, Space = 32,
		Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
		A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
		Delete = 127, UpArrow = 273, DownArrow = 274, RightArrow = 275, LeftArrow = 276,
		F1 = 282, F2, F3, F4, F5, F6, F7, F8, F9, F10, F11, F12,
		RightShift = 303, LeftShift = 304, RightControl = 305, LeftControl = 306, RightAlt = 307, LeftAlt = 308,
		Mouse0 = 323, Mouse1 = 324, Mouse2 = 325, Menu = 319
	}

	public class Input
	{
		static Touch[] s_Touches = new Touch[0], s_NextTouches;
		static readonly HashSet<KeyCode> s_Keys = new HashSet<KeyCode>(), s_PrevKeys = new HashSet<KeyCode>(), s_NextKeys = new HashSet<KeyCode>();
		static readonly bool[] s_Buttons = new bool[3], s_PrevButtons = new bool[3], s_NextButtons = new bool[3];
		static readonly Dictionary<string, float> s_Axes = new Dictionary<string, float>();
		static Vector3 s_MousePosition, s_NextMousePosition;
		internal static string s_NextInputString = "";

		public static bool touchSupported => true;
		public static bool multiTouchEnabled { get; set; } = true;
		public static bool mousePresent => true;
		public static bool simulateMouseWithTouches { get; set; } = true;
		public static int touchCount => s_Touches.Length;
		public static Touch[] touches => (Touch[])s_Touches.Clone();
		public static Touch GetTouch(int index) => s_Touches[index];
		public static Vector3 mousePosition => s_MousePosition;
		public static Vector2 mouseScrollDelta { get; internal set; }
		public static string inputString { get; private set; } = "";
		/// <summary>
		/// This is always zero, since no accelerometer is simulated and the host cannot set one.
		/// </summary>
		public static Vector3 acceleration => Vector3.zero;
		public static bool anyKey => s_Keys.Count > 0 || s_Buttons[0] || s_Buttons[1] || s_Buttons[2];
		public static bool anyKeyDown { get { foreach (var k in s_Keys) if (!s_PrevKeys.Contains(k)) return true; for (int i = 0; i < 3; i++) if (GetMouseButtonDown(i)) return true; return false; } }

		public static bool GetMouseButton(int button) => button >= 0 && button < 3 && s_Buttons[button];
		public static bool GetMouseButtonDown(int button) => button >= 0 && button < 3 && s_Buttons[button] && !s_PrevButtons[button];
		public static bool GetMouseButtonUp(int button) => button >= 0 && button < 3 && !s_Buttons[button] && s_PrevButtons[button];
		public static bool GetKey(KeyCode key) => s_Keys.Contains(key);
		public static bool GetKeyDown(KeyCode key) => s_Keys.Contains(key) && !s_PrevKeys.Contains(key);
		public static bool GetKeyUp(KeyCode key) => !s_Keys.Contains(key) && s_PrevKeys.Contains(key);
		/// <summary>
		/// Names are parsed case-insensitively as KeyCode member names, so "LeftShift" works but
		/// Unity names such as "left shift" or "up" do not. An unknown name quietly gives
		/// KeyCode.None and false. Unity throws for an unknown key name.
		/// </summary>
		public static bool GetKey(string name) => GetKey(KeyOf(name));
		public static bool GetKeyDown(string name) => GetKeyDown(KeyOf(name));
		public static bool GetKeyUp(string name) => GetKeyUp(KeyOf(name));
		/// <summary>
		/// A button is read as the host-set axis of the same name being nonzero. GetButtonDown and
		/// GetButtonUp always give false, so they never fire on the press or release frame as they
		/// do in Unity.
		/// </summary>
		public static bool GetButton(string buttonName) => GetAxisRaw(buttonName) != 0f;
		public static bool GetButtonDown(string buttonName) => false;
		public static bool GetButtonUp(string buttonName) => false;
		public static float GetAxis(string axisName) => s_Axes.TryGetValue(axisName, out float v) ? v : 0f;
		/// <summary>
		/// The raw value is the same as GetAxis because there is no smoothing. Unity smooths
		/// GetAxis toward the raw value over several frames.
		/// </summary>
		public static float GetAxisRaw(string axisName) => GetAxis(axisName);
		/// <summary>
		/// This only clears the host-set axes, and they read 0 until set again. Keys, mouse buttons
		/// and touches are left alone. Unity zeroes all axes and buttons for one frame.
		/// </summary>
		public static void ResetInputAxes() { s_Axes.Clear(); }
		static KeyCode KeyOf(string name) => System.Enum.TryParse(name, true, out KeyCode k) ? k : KeyCode.None;

		internal static void SetTouches(Touch[] touches) { s_NextTouches = touches; }
		internal static void SetMouse(Vector3 position) { s_NextMousePosition = position; }
		internal static void SetButton(int button, bool down) { s_NextButtons[button] = down; }
		internal static void SetKey(KeyCode key, bool down) { if (down) s_NextKeys.Add(key); else s_NextKeys.Remove(key); }
		internal static void SetAxis(string name, float value) { s_Axes[name] = value; }

		internal static void BeginFrame()
		{
			s_Touches = s_NextTouches ?? new Touch[0];
			s_NextTouches = null;
			s_MousePosition = s_NextMousePosition;
			for (int i = 0; i < 3; i++) { s_PrevButtons[i] = s_Buttons[i]; s_Buttons[i] = s_NextButtons[i]; }
			s_PrevKeys.Clear(); s_PrevKeys.UnionWith(s_Keys);
			s_Keys.Clear(); s_Keys.UnionWith(s_NextKeys);
			inputString = s_NextInputString;
			s_NextInputString = "";
		}
		internal static void EndFrame() { }

		internal static void Reset()
		{
			s_Touches = new Touch[0]; s_NextTouches = null;
			s_Keys.Clear(); s_PrevKeys.Clear(); s_NextKeys.Clear(); s_Axes.Clear();
			for (int i = 0; i < 3; i++) s_Buttons[i] = s_PrevButtons[i] = s_NextButtons[i] = false;
			s_MousePosition = s_NextMousePosition = Vector3.zero;
			inputString = s_NextInputString = "";
		}
	}
}

namespace UnityStandIn
{
	using UnityEngine;

	public static partial class Engine
	{
		/// <summary>The touches that Input reports during the next frame only.</summary>
		public static void SetTouches(params Touch[] touches) => Input.SetTouches(touches);
		/// <summary>A one-frame touch of finger 0 at a screen point.</summary>
		public static Touch MakeTouch(Vector2 position, TouchPhase phase, int fingerId = 0) =>
			new Touch { fingerId = fingerId, position = position, rawPosition = position, phase = phase, tapCount = 1, deltaTime = Time.deltaTime };
		/// <summary>The mouse position and left button from the next frame on (GetMouseButtonDown/Up fire on the frame it changes).</summary>
		public static void SetMouse(Vector2 position, bool leftButton) { Input.SetMouse(position); Input.SetButton(0, leftButton); }
		public static void SetMouseButton(int button, bool down) => Input.SetButton(button, down);
		/// <summary>A key held from the next frame on (GetKeyDown fires on the first frame).</summary>
		public static void SetKey(KeyCode key, bool down) => Input.SetKey(key, down);
		public static void SetAxis(string axisName, float value) => Input.SetAxis(axisName, value);
		public static void SetInputString(string text) { Input.s_NextInputString = text ?? ""; }
	}
}
