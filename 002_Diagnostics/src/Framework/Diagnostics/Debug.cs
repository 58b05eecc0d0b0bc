/*
 * Routes every log call to a list of Unity ILogger instances, so a message written once reaches
 * the Unity console and any logger added later. The static facade maps each call onto a LogType
 * and hands it to a private InternalLogger. That logger keeps the registered loggers without
 * duplicates and forwards each call to them in the order they were added. The static constructor
 * registers Unity's default logger first, so output still appears in the console until
 * RemoveLogger takes it out. The Logger property exposes the same fan-out object for code that
 * expects an ILogger.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityDebug = UnityEngine.Debug;

namespace Torrotor.Framework.Diagnostics
{
    public static class Debug
    {
        /// <summary>
        /// Implements ILogger by forwarding: each interface method wraps its arguments in a lambda
        /// and passes it to Do, which runs it on every registered logger.
        /// </summary>
        private class InternalLogger : ILogger, ILogHandler
        {
            private List<UnityEngine.ILogger> loggers;

            public InternalLogger()
            {
                loggers = new List<ILogger>();
            }

            public void Add(ILogger logger)
            {
                // Contains uses the logger's equality, so adding the same instance twice keeps one
                // entry and it is not called twice per message.
                if (!loggers.Contains(logger)) {
                    loggers.Add(logger);
                }
            }

            public void Remove(ILogger logger)
            {
                // Removing a logger that was never added does nothing.
                loggers.Remove(logger);
            }

            /// <summary>
            /// Loggers are called in list order; if one throws, the loggers after it are skipped
            /// for that call and the exception reaches the caller. Adding or removing loggers from
            /// inside a logger callback would change the list during the foreach and throw
            /// InvalidOperationException.
            /// </summary>
            private void Do(Action<ILogger> action)
            {
                foreach (var logger in loggers) {
                    action(logger);
                }
            }

            #region ILogger Interface

            public LogType filterLogType { get; set; }

            public bool logEnabled { get; set; }

            public ILogHandler logHandler { get; set; }

            public bool IsLogTypeAllowed(LogType logType)
            {
                // True when at least one registered logger allows the type; with no loggers
                // registered it returns false.
                return loggers.Exists(logger => logger.IsLogTypeAllowed(logType));
            }

            public void Log(object message)
            {
                Do(a => a.Log(message));
            }

            public void Log(string tag, object message)
            {
                Do(a => a.Log(tag, message));
            }

            public void Log(LogType logType, object message)
            {
                Do(a => a.Log(logType, message));
            }

            public void Log(LogType logType, string tag, object message)
            {
                Do(a => a.Log(logType, tag, message));
            }

            public void Log(string tag, object message, UnityEngine.Object context)
            {
                Do(a => a.Log(tag, message, context));
            }

            public void Log(LogType logType, object message, UnityEngine.Object context)
            {
                Do(a => a.Log(logType, message, context));
            }

            public void Log(LogType logType, string tag, object message, UnityEngine.Object context)
            {
                Do(a => a.Log(logType, tag, message, context));
            }

            public void LogError(string tag, object message)
            {
                Do(a => a.LogError(tag, message));
            }

            public void LogError(string tag, object message, UnityEngine.Object context)
            {
                Do(a => a.LogError(tag, message, context));
            }

            public void LogException(Exception exception)
            {
                Do(a => a.LogException(exception));
            }

            public void LogException(Exception exception, UnityEngine.Object context)
            {
                Do(a => a.LogException(exception, context));
            }

            public void LogFormat(LogType logType, string format, params object[] args)
            {
                Do(a => a.LogFormat(logType, format, args));
            }

            public void LogFormat(LogType logType, UnityEngine.Object context, string format, params object[] args)
            {
                Do(a => a.LogFormat(logType, context, format, args));
            }

            public void LogWarning(string tag, object message)
            {
                Do(a => a.LogWarning(tag, message));
            }

            public void LogWarning(string tag, object message, UnityEngine.Object context)
            {
                Do(a => a.LogWarning(tag, message, context));
            }
            #endregion
        }

        private static InternalLogger internalLogger;
        /// <summary>
        /// Returns the fan-out logger itself, so calls made on it reach every registered logger
        /// just like the static methods.
        /// </summary>
        public static UnityEngine.ILogger Logger
        {
            get { return internalLogger; }
        }

        static Debug()
        {
            internalLogger = new InternalLogger();
            AddLogger(UnityDebug.unityLogger);
        }
        
        public static void AddLogger(UnityEngine.ILogger logger)
        {
            internalLogger.Add(logger);
        }

        public static void RemoveLogger(UnityEngine.ILogger logger)
        {
            internalLogger.Remove(logger);
        }

        public static void Log(string message)
        {
            internalLogger.Log(LogType.Log, message);
        }

        public static void Log(string message, UnityEngine.Object context)
        {
            // The cast to object selects Log(LogType, object, Object); a plain string argument
            // would also match Log(LogType, string, object), which takes it as a tag.
            internalLogger.Log(LogType.Log, (object)message, context);
        }

        public static void LogFormat(string message, params object[] args)
        {
            internalLogger.LogFormat(LogType.Log, message, args);
        }

        public static void LogFormat(string message, UnityEngine.Object context, params object[] args)
        {
            // The internal overload takes the context before the format string, so the arguments
            // are reordered here, as in every context overload of the Format methods.
            internalLogger.LogFormat(LogType.Log, context, message, args);
        }

        public static void LogWarning(string message)
        {
            internalLogger.Log(LogType.Warning, message);
        }

        public static void LogWarning(string message, UnityEngine.Object context)
        {
            internalLogger.Log(LogType.Warning, (object)message, context);
        }

        public static void LogWarningFormat(string message, params object[] args)
        {
            internalLogger.LogFormat(LogType.Warning, message, args);
        }

        public static void LogWarningFormat(string message, UnityEngine.Object context, params object[] args)
        {
            internalLogger.LogFormat(LogType.Warning, context, message, args);
        }

        public static void LogError(string message)
        {
            internalLogger.Log(LogType.Error, message);
        }

        public static void LogError(string message, UnityEngine.Object context)
        {
            internalLogger.Log(LogType.Error, (object)message, context);
        }

        public static void LogErrorFormat(string message, params object[] args)
        {
            internalLogger.LogFormat(LogType.Error, message, args);
        }

        public static void LogErrorFormat(string message, UnityEngine.Object context, params object[] args)
        {
            internalLogger.LogFormat(LogType.Error, context, message, args);
        }

        public static void LogException(Exception exception)
        {
            internalLogger.LogException(exception);
        }

        public static void LogException(Exception exception, UnityEngine.Object context)
        {
            internalLogger.LogException(exception, context);
        }

        public static void LogExceptionFormat(string message, params object[] args)
        {
            // Logs formatted text at LogType.Exception without an Exception object, unlike
            // LogException, which forwards the exception itself.
            internalLogger.LogFormat(LogType.Exception, message, args);
        }

        public static void LogExceptionFormat(string message, UnityEngine.Object context, params object[] args)
        {
            internalLogger.LogFormat(LogType.Exception, context, message, args);
        }
    }
}
