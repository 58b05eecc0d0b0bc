/*
 * Filters messages by level before passing them to a Unity logger; each method logs only when the
 * configured level is at or below its own.
 */
using System;

namespace Torrotor.Framework.AssetBundle
{
    using ILogger = UnityEngine.ILogger;

    public sealed class Logger
    {
        /// <summary>
        /// The order matters: Trace logs both kinds, Info logs only Info, and None logs nothing.
        /// </summary>
        public enum LogLevel { Trace, Info, None }

        private readonly ILogger  logger;
        private readonly LogLevel logLevel;

        public Logger(ILogger logger, LogLevel logLevel)
        {
            this.logger   = logger;
            this.logLevel = logLevel;
        }

        public void Trace(Log log)
        {
            if (logLevel <= LogLevel.Trace) logger.Log(log.ToString());
        }

        public void Info(Log log)
        {
            if (logLevel <= LogLevel.Info) logger.Log(log.ToString());
        }
    }

    // A message built only when its level is logged.
    public sealed class Log
    {
        private readonly Func<string> message;

        public Log(Func<string> message)
        {
            this.message = message;
        }

        /// <summary>
        /// The delegate runs on every call, so the message is rebuilt each time it is logged.
        /// </summary>
        public override string ToString() => message();
    }
}
