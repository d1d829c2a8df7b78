// Stand-in for Unity's Debug, Logger, log types and exceptions: messages go to the console and Application.logMessageReceived.
using System;
using System.Diagnostics;
using UnityStandIn;

namespace UnityEngine
{
	public enum LogType { Error = 0, Assert = 1, Warning = 2, Log = 3, Exception = 4 }

	public interface ILogHandler
	{
		void LogFormat(LogType logType, Object context, string format, params object[] args);
		void LogException(Exception exception, Object context);
	}

	public interface ILogger : ILogHandler
	{
		ILogHandler logHandler { get; set; }
		bool logEnabled { get; set; }
		LogType filterLogType { get; set; }
		bool IsLogTypeAllowed(LogType logType);
		void Log(LogType logType, object message);
		void Log(object message);
		void Log(string tag, object message);
		void LogWarning(string tag, object message);
		void LogError(string tag, object message);
		void LogFormat(LogType logType, string format, params object[] args);
		void LogException(Exception exception);
	}

	sealed class ConsoleLogHandler : ILogHandler
	{
		public void LogFormat(LogType logType, Object context, string format, params object[] args) => Debug.Write(logType, args == null || args.Length == 0 ? format : string.Format(format, args));
		public void LogException(Exception exception, Object context) => Debug.Write(LogType.Exception, exception.GetType().Name + ": " + exception.Message, exception.StackTrace);
	}

	public class Logger : ILogger
	{
		public Logger(ILogHandler logHandler) { this.logHandler = logHandler; }

		public ILogHandler logHandler { get; set; }
		public bool logEnabled { get; set; } = true;
		public LogType filterLogType { get; set; } = LogType.Log;

		/// <summary>
		/// With filterLogType set to Exception, every type passes here, because Exception is the
		/// highest value; Unity then lets only exceptions through.
		/// </summary>
		public bool IsLogTypeAllowed(LogType logType) => logEnabled && (logType == LogType.Exception || logType <= filterLogType);
		static string Text(object o) => o == null ? "Null" : o.ToString();

		public void Log(LogType logType, object message) { if (IsLogTypeAllowed(logType)) logHandler.LogFormat(logType, null, "{0}", Text(message)); }
		public void Log(LogType logType, object message, Object context) { if (IsLogTypeAllowed(logType)) logHandler.LogFormat(logType, context, "{0}", Text(message)); }
		public void Log(LogType logType, string tag, object message) { if (IsLogTypeAllowed(logType)) logHandler.LogFormat(logType, null, "{0}: {1}", tag, Text(message)); }
		public void Log(object message) => Log(LogType.Log, message);
		public void Log(string tag, object message) => Log(LogType.Log, tag, message);
		/// <summary>
		/// The context is dropped here, as in the other overloads below that take one; Unity's
		/// logger hands it on to the log handler.
		/// </summary>
		public void Log(string tag, object message, Object context) => Log(LogType.Log, tag, message);
		public void LogWarning(string tag, object message) => Log(LogType.Warning, tag, message);
		public void LogWarning(string tag, object message, Object context) => Log(LogType.Warning, tag, message);
		public void LogError(string tag, object message) => Log(LogType.Error, tag, message);
		public void LogError(string tag, object message, Object context) => Log(LogType.Error, tag, message);
		public void LogFormat(LogType logType, string format, params object[] args) { if (IsLogTypeAllowed(logType)) logHandler.LogFormat(logType, null, format, args); }
		public void LogFormat(LogType logType, Object context, string format, params object[] args) { if (IsLogTypeAllowed(logType)) logHandler.LogFormat(logType, context, format, args); }
		public void LogException(Exception exception) { if (logEnabled) logHandler.LogException(exception, null); }
		public void LogException(Exception exception, Object context) { if (logEnabled) logHandler.LogException(exception, context); }
	}

	public class Debug
	{
		static readonly ILogger s_Logger = new Logger(new ConsoleLogHandler());
		public static ILogger unityLogger => s_Logger;
		[Obsolete] public static ILogger logger => s_Logger;
		/// <summary>
		/// Fixed at false in this stub; Unity returns true in the Editor and in development
		/// players.
		/// </summary>
		public static bool isDebugBuild => false;
		public static bool developerConsoleVisible { get; set; }

		internal static void Write(LogType type, string message, string stackTrace = null)
		{
			if (Engine.LogToConsole)
			{
				if (type == LogType.Log) Console.WriteLine(message);
				else Console.Error.WriteLine("[" + type.ToString().ToLowerInvariant() + "] " + message + (stackTrace != null ? Environment.NewLine + stackTrace : ""));
			}
			Application.RaiseLog(message, stackTrace ?? "", type);
		}

		static string Text(object o) => o == null ? "Null" : o.ToString();

		public static void Log(object message) => s_Logger.Log(LogType.Log, message);
		/// <summary>
		/// Here the context never reaches the handler, in this and every Debug overload that takes
		/// one; Unity passes it on so that the message can point at that object.
		/// </summary>
		public static void Log(object message, Object context) => s_Logger.Log(LogType.Log, message);
		public static void LogFormat(string format, params object[] args) => s_Logger.LogFormat(LogType.Log, format, args);
		public static void LogFormat(Object context, string format, params object[] args) => s_Logger.LogFormat(LogType.Log, format, args);
		public static void LogWarning(object message) => s_Logger.Log(LogType.Warning, message);
		public static void LogWarning(object message, Object context) => s_Logger.Log(LogType.Warning, message);
		public static void LogWarningFormat(string format, params object[] args) => s_Logger.LogFormat(LogType.Warning, format, args);
		public static void LogWarningFormat(Object context, string format, params object[] args) => s_Logger.LogFormat(LogType.Warning, format, args);
		public static void LogError(object message) => s_Logger.Log(LogType.Error, message);
		public static void LogError(object message, Object context) => s_Logger.Log(LogType.Error, message);
		public static void LogErrorFormat(string format, params object[] args) => s_Logger.LogFormat(LogType.Error, format, args);
		public static void LogErrorFormat(Object context, string format, params object[] args) => s_Logger.LogFormat(LogType.Error, format, args);
		public static void LogException(Exception exception) => s_Logger.LogException(exception);
		public static void LogException(Exception exception, Object context) => s_Logger.LogException(exception);
		public static void LogAssertion(object message) => s_Logger.Log(LogType.Assert, message);

		public static void Assert(bool condition) { if (!condition) s_Logger.Log(LogType.Assert, "Assertion failed"); }
		public static void Assert(bool condition, object message) { if (!condition) s_Logger.Log(LogType.Assert, message); }
		public static void Assert(bool condition, string message) { if (!condition) s_Logger.Log(LogType.Assert, message); }
		public static void Assert(bool condition, object message, Object context) { if (!condition) s_Logger.Log(LogType.Assert, message); }
		public static void AssertFormat(bool condition, string format, params object[] args) { if (!condition) s_Logger.LogFormat(LogType.Assert, format, args); }

		// Drawing is blank.
		public static void DrawLine(Vector3 start, Vector3 end) { }
		public static void DrawLine(Vector3 start, Vector3 end, Color color) { }
		public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration) { }
		public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration, bool depthTest) { }
		public static void DrawRay(Vector3 start, Vector3 dir) { }
		public static void DrawRay(Vector3 start, Vector3 dir, Color color) { }
		public static void DrawRay(Vector3 start, Vector3 dir, Color color, float duration) { }
		/// <summary>
		/// Unity pauses the Editor on this call; the stub does nothing.
		/// </summary>
		public static void Break() { }
		public static void ClearDeveloperConsole() { }
	}

	public class UnityException : Exception
	{
		public UnityException() : base("A Unity Runtime error occurred!") { }
		public UnityException(string message) : base(message) { }
		public UnityException(string message, Exception innerException) : base(message, innerException) { }
	}

	public class MissingReferenceException : Exception
	{
		public MissingReferenceException() { }
		public MissingReferenceException(string message) : base(message) { }
	}

	public class MissingComponentException : Exception
	{
		public MissingComponentException() { }
		public MissingComponentException(string message) : base(message) { }
	}
}

namespace UnityEngine.Assertions
{
	public class AssertionException : Exception
	{
		public AssertionException(string message, string userMessage) : base(userMessage == null ? message : message + "\n" + userMessage) { }
	}

	// Failed assertions are logged as Unity does in a player without raiseExceptions.
	public static class Assert
	{
		public static bool raiseExceptions = false;

		static void Fail(string message, string userMessage)
		{
			if (raiseExceptions) throw new AssertionException(message, userMessage);
			Debug.LogAssertion(userMessage == null ? message : message + "\n" + userMessage);
		}

		public static void IsTrue(bool condition, string message = null) { if (!condition) Fail("Value was False", message); }
		public static void IsFalse(bool condition, string message = null) { if (condition) Fail("Value was True", message); }
		public static void IsNull<T>(T value, string message = null) where T : class { if (value is Object o ? o != null : value != null) Fail("Value was not Null", message); }
		public static void IsNotNull<T>(T value, string message = null) where T : class { if (value is Object o ? o == null : value == null) Fail("Value was Null", message); }
		public static void AreEqual<T>(T expected, T actual, string message = null) { if (!Equals(expected, actual)) Fail("Values are not equal. Expected: " + expected + " == " + actual, message); }
		public static void AreNotEqual<T>(T expected, T actual, string message = null) { if (Equals(expected, actual)) Fail("Values are equal. Expected: " + expected + " != " + actual, message); }
		public static void AreApproximatelyEqual(float expected, float actual, string message = null) { if (Math.Abs(expected - actual) > 0.00001f) Fail("Values are not close enough. Expected: " + expected + " == " + actual, message); }
	}
}

namespace UnityEngine.CrashLog
{
	// Unity's crash reporting for players: nothing is reported.
	public static class CrashReporting
	{
		public static void Init(string cloudProjectId, string appVersion = "", string userMetadata = "") { }
	}
}
