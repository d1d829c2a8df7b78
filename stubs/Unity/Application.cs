// Stand-in for Unity's Application and Screen: paths under Engine.DataPath, a settable screen size, quit and log events.
using System;
using System.IO;
using UnityStandIn;

namespace UnityEngine
{
	public enum RuntimePlatform
	{
		OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11,
		LinuxPlayer = 13, LinuxEditor = 16, WebGLPlayer = 17
	}
	public enum NetworkReachability { NotReachable = 0, ReachableViaCarrierDataNetwork = 1, ReachableViaLocalAreaNetwork = 2 }
	public enum SystemLanguage { English = 10, French = 14, German = 15, Italian = 21, Portuguese = 28, Russian = 30, Spanish = 34, Unknown = 42 }
	public enum ThreadPriority { Low = 0, BelowNormal = 1, Normal = 2, High = 4 }

	public class Application
	{
		internal static bool s_Quitting;

		public delegate void LogCallback(string condition, string stackTrace, LogType type);
		public static event LogCallback logMessageReceived;
		public static event LogCallback logMessageReceivedThreaded;
		public static event Action quitting;
		/// <summary>
		/// Never raised here, and isFocused is always true, whereas Unity reports focus changes.
		/// </summary>
		public static event Action<bool> focusChanged;

		internal static void RaiseLog(string condition, string stackTrace, LogType type)
		{
			logMessageReceived?.Invoke(condition, stackTrace, type);
			logMessageReceivedThreaded?.Invoke(condition, stackTrace, type);
		}

		public static string persistentDataPath { get { Directory.CreateDirectory(Engine.DataPath); return Engine.DataPath; } }
		public static string dataPath => Path.Combine(Engine.DataPath, "Data");
		public static string streamingAssetsPath => Path.Combine(Engine.ResourcesRoot, "StreamingAssets");
		public static string temporaryCachePath => Path.Combine(Engine.DataPath, "Cache");
		public static RuntimePlatform platform => Engine.Platform;
		public static bool isPlaying => true;
		public static bool isEditor => false;
		public static bool isMobilePlatform => Engine.Platform == RuntimePlatform.Android || Engine.Platform == RuntimePlatform.IPhonePlayer;
		public static bool isFocused => true;
		public static string version { get; set; } = "1.0";
		public static string bundleVersion => version;
		public static string identifier => "com.standin.game";
		public static string productName => "Game";
		public static string companyName => "StandIn";
		public static string unityVersion => "2018.4.0f1";
		/// <summary>
		/// Language and reachability are fixed here, whereas Unity reads them from the device.
		/// </summary>
		public static SystemLanguage systemLanguage => SystemLanguage.English;
		public static NetworkReachability internetReachability => NetworkReachability.ReachableViaLocalAreaNetwork;
		public static int targetFrameRate { get; set; } = -1;
		public static bool runInBackground { get; set; }
		public static ThreadPriority backgroundLoadingPriority { get; set; } = ThreadPriority.Normal;
		public static bool isQuitting => s_Quitting;

		// Calls OnApplicationQuit and the quitting event; the host decides when to stop running frames.
		public static void Quit()
		{
			if (s_Quitting) return;
			s_Quitting = true;
			Engine.CallOnAll(h => h.OnApplicationQuit, null);
			quitting?.Invoke();
			PlayerPrefs.Save();
			Debug.Log("Application.Quit");
		}
		/// <summary>
		/// The exit code is ignored, whereas Unity passes it on when the process ends.
		/// </summary>
		public static void Quit(int exitCode) => Quit();
		/// <summary>
		/// Only logs the URL, whereas Unity opens it.
		/// </summary>
		public static void OpenURL(string url) => Debug.Log("Application.OpenURL: " + url);
	}

	public enum ScreenOrientation { Unknown = 0, Portrait = 1, PortraitUpsideDown = 2, LandscapeLeft = 3, LandscapeRight = 4, AutoRotation = 5, Landscape = 3 }

	public struct Resolution
	{
		public int width { get; set; }
		public int height { get; set; }
		public int refreshRate { get; set; }
	}

	public sealed class Screen
	{
		public static int width { get; private set; } = 1920;
		public static int height { get; private set; } = 1080;
		public static float dpi { get; set; } = 160f;
		public static bool fullScreen { get; set; } = true;
		public static ScreenOrientation orientation { get; set; } = ScreenOrientation.LandscapeLeft;
		public static int sleepTimeout { get; set; }
		public static bool autorotateToPortrait { get; set; }
		public static bool autorotateToPortraitUpsideDown { get; set; }
		public static bool autorotateToLandscapeLeft { get; set; } = true;
		public static bool autorotateToLandscapeRight { get; set; } = true;
		public static Resolution currentResolution => new Resolution { width = width, height = height, refreshRate = 60 };
		/// <summary>
		/// Always the whole screen, whereas Unity leaves out the device's insets such as a notch.
		/// </summary>
		public static Rect safeArea => new Rect(0, 0, width, height);

		// The host sets the screen size with this.
		public static void SetResolution(int width, int height, bool fullscreen) { Screen.width = width; Screen.height = height; fullScreen = fullscreen; }
		public static void SetResolution(int width, int height, bool fullscreen, int preferredRefreshRate) => SetResolution(width, height, fullscreen);
	}
}
