// Stand-in for Unity's Debug, ILogger, ILogHandler, Logger and LogType: logs go to Host.Logs (and Console.Error when Host.LogToConsole).
using System;
using System.Globalization;

namespace UnityEngine
{
	public enum LogType { Error, Assert, Warning, Log, Exception }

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
		void Log(LogType logType, object message, Object context);
		void Log(LogType logType, string tag, object message);
		void Log(LogType logType, string tag, object message, Object context);
		void Log(object message);
		void Log(string tag, object message);
		void Log(string tag, object message, Object context);
		void LogWarning(string tag, object message);
		void LogWarning(string tag, object message, Object context);
		void LogError(string tag, object message);
		void LogError(string tag, object message, Object context);
		void LogFormat(LogType logType, string format, params object[] args);
		void LogException(Exception exception);
	}

	public class Logger : ILogger
	{
		public Logger(ILogHandler logHandler)
		{
			this.logHandler = logHandler;
			logEnabled = true;
			filterLogType = LogType.Log;
		}

		public ILogHandler logHandler { get; set; }
		public bool logEnabled { get; set; }
		public LogType filterLogType { get; set; }

		public bool IsLogTypeAllowed(LogType logType) => logEnabled && (logType == LogType.Exception || filterLogType != LogType.Exception && logType <= filterLogType);

		static string S(object message) => message == null ? "Null" : message is IFormattable f ? f.ToString(null, CultureInfo.InvariantCulture) : message.ToString();

		public void Log(LogType logType, object message) => Log(logType, message, null);
		public void Log(LogType logType, object message, Object context) { if (IsLogTypeAllowed(logType)) logHandler.LogFormat(logType, context, "{0}", S(message)); }
		public void Log(LogType logType, string tag, object message) => Log(logType, tag, message, null);
		public void Log(LogType logType, string tag, object message, Object context) { if (IsLogTypeAllowed(logType)) logHandler.LogFormat(logType, context, "{0}: {1}", tag, S(message)); }
		public void Log(object message) => Log(LogType.Log, message);
		public void Log(string tag, object message) => Log(LogType.Log, tag, message);
		public void Log(string tag, object message, Object context) => Log(LogType.Log, tag, message, context);
		public void LogWarning(string tag, object message) => Log(LogType.Warning, tag, message);
		public void LogWarning(string tag, object message, Object context) => Log(LogType.Warning, tag, message, context);
		public void LogError(string tag, object message) => Log(LogType.Error, tag, message);
		public void LogError(string tag, object message, Object context) => Log(LogType.Error, tag, message, context);
		public void LogFormat(LogType logType, string format, params object[] args) => LogFormat(logType, null, format, args);
		public void LogFormat(LogType logType, Object context, string format, params object[] args) { if (IsLogTypeAllowed(logType)) logHandler.LogFormat(logType, context, format, args); }
		public void LogException(Exception exception) => LogException(exception, null);
		public void LogException(Exception exception, Object context) { if (logEnabled) logHandler.LogException(exception, context); }
	}

	public partial class Debug
	{
		sealed class Handler : ILogHandler
		{
			static bool busy;

			public void LogFormat(LogType logType, Object context, string format, params object[] args) =>
				Emit(logType, args == null || args.Length == 0 ? format : string.Format(CultureInfo.InvariantCulture, format, args), "");

			public void LogException(Exception exception, Object context) =>
				Emit(LogType.Exception, exception.GetType().Name + ": " + exception.Message, exception.StackTrace ?? "");

			static void Emit(LogType type, string message, string stackTrace)
			{
				Host.AddLog(type, message, stackTrace);
				if (busy) return;
				busy = true;
				try { Application.RaiseLog(message, stackTrace, type); }
				finally { busy = false; }
			}
		}

		static readonly Handler handler = new Handler();
		public static ILogger unityLogger { get; } = new Logger(handler);
		/// <summary>
		/// Fixed at true; Unity gives true only in the editor or in a development build.
		/// </summary>
		public static bool isDebugBuild => true;

		/// <summary>
		/// Not part of Unity's Debug: puts the shared logger back to this handler and to the Logger
		/// constructor's settings.
		/// </summary>
		internal static void Reset()
		{
			unityLogger.logHandler = handler;
			unityLogger.logEnabled = true;
			unityLogger.filterLogType = LogType.Log;
		}

		public static void Log(object message) => unityLogger.Log(LogType.Log, message);
		public static void Log(object message, Object context) => unityLogger.Log(LogType.Log, message, context);
		public static void LogFormat(string format, params object[] args) => unityLogger.LogFormat(LogType.Log, format, args);
		public static void LogFormat(Object context, string format, params object[] args) => unityLogger.LogFormat(LogType.Log, context, format, args);
		public static void LogWarning(object message) => unityLogger.Log(LogType.Warning, message);
		public static void LogWarning(object message, Object context) => unityLogger.Log(LogType.Warning, message, context);
		public static void LogWarningFormat(string format, params object[] args) => unityLogger.LogFormat(LogType.Warning, format, args);
		public static void LogWarningFormat(Object context, string format, params object[] args) => unityLogger.LogFormat(LogType.Warning, context, format, args);
		public static void LogError(object message) => unityLogger.Log(LogType.Error, message);
		public static void LogError(object message, Object context) => unityLogger.Log(LogType.Error, message, context);
		public static void LogErrorFormat(string format, params object[] args) => unityLogger.LogFormat(LogType.Error, format, args);
		public static void LogErrorFormat(Object context, string format, params object[] args) => unityLogger.LogFormat(LogType.Error, context, format, args);
		public static void LogException(Exception exception) => unityLogger.LogException(exception, null);
		public static void LogException(Exception exception, Object context) => unityLogger.LogException(exception, context);
		/// <summary>
		/// These always log here, while Unity marks LogAssertion and Assert with
		/// Conditional("UNITY_ASSERTIONS"), so calls to them are compiled away unless that symbol
		/// is defined.
		/// </summary>
		public static void LogAssertion(object message) => unityLogger.Log(LogType.Assert, message);
		public static void LogAssertion(object message, Object context) => unityLogger.Log(LogType.Assert, message, context);
		public static void LogAssertionFormat(string format, params object[] args) => unityLogger.LogFormat(LogType.Assert, format, args);

		public static void Assert(bool condition) { if (!condition) LogAssertion("Assertion failed"); }
		public static void Assert(bool condition, Object context) { if (!condition) LogAssertion("Assertion failed", context); }
		public static void Assert(bool condition, object message) { if (!condition) LogAssertion(message); }
		public static void Assert(bool condition, object message, Object context) { if (!condition) LogAssertion(message, context); }
		public static void AssertFormat(bool condition, string format, params object[] args) { if (!condition) LogAssertionFormat(format, args); }

		/// <summary>
		/// The Draw methods and Break do nothing here; in Unity they draw in the Scene view and
		/// pause the editor.
		/// </summary>
		public static void DrawLine(Vector3 start, Vector3 end) { }
		public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration = 0f, bool depthTest = true) { }
		public static void DrawRay(Vector3 start, Vector3 dir) { }
		public static void DrawRay(Vector3 start, Vector3 dir, Color color, float duration = 0f, bool depthTest = true) { }
		public static void Break() { }
	}
}
