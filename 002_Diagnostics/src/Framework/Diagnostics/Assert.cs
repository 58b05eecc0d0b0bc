/*
 * Checks conditions at runtime: a failed minor check logs an error through Debug, and a failed
 * critical check throws an Exception. In both cases the text is a header, the message and the
 * current stack trace. Named flags kept in a static dictionary let callers assert that a state was
 * entered or left, and all four flag checks go through the critical path. The formatting variants
 * run string.Format first and fall back to a fixed text instead of letting the formatter throw.
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace Torrotor.Framework.Diagnostics
{
    public static class Assert
    {
        private const string MinorMessageHeader = "Assert Warning:";
        private const string CriticalMessageHeader = "Assert Exception";
        private const string StackTraceHeader = "StackTrace:";
        private const string FormatErrorPrefix = "(Couldn't format with provided parameters) ";
        private const string FormatNullStringMessage = "(Base string is empty. Couldn't format with provided parameters)";
        
        /// <summary>
        /// Reused by GetMessage for every message; it is cleared before each use.
        /// </summary>
        private static StringBuilder stringBuilder;
        /// <summary>
        /// Only key presence is checked: stored values are always true, and UnsetFlag removes the
        /// key rather than storing false.
        /// </summary>
        private static Dictionary<string, bool> flags;

        static Assert()
        {
            stringBuilder = new StringBuilder();
            flags = new Dictionary<string, bool>();
        }

        public static void Minor(bool condition, string message)
        {
            if (!condition) {
                Debug.LogError(GetMinorMessage(message));
            }
        }

        public static void MinorFormat(bool condition, string message, params object[] args)
        {
            if (!condition) {
                Debug.LogError(GetMinorMessage(FormatString(message, args)));
            }
        }

        public static void Critical(bool condition, string message)
        {
            if (!condition) {
                throw new Exception(GetCriticalMessage(message));
            }
        }

        public static void CriticalFormat(bool condition, string message, params object[] args)
        {
            if (!condition) {
                throw new Exception(GetCriticalMessage(FormatString(message, args)));
            }
        }

        public static void SetFlag(string flagName)
        {
            // Setting a flag that is already set just overwrites true, and removing an absent flag
            // in UnsetFlag does nothing, so repeated calls are harmless.
            flags[flagName] = true;
        }

        public static void UnsetFlag(string flagName)
        {
            flags.Remove(flagName);
        }

        public static void HasFlag(string flagName, string message)
        {
            Critical(flags.ContainsKey(flagName), message);
        }

        public static void HasFlagFormat(string flagName, string message, params object[] args)
        {
            CriticalFormat(flags.ContainsKey(flagName), message, args);
        }

        public static void DoesntHaveFlag(string flagName, string message)
        {
            Critical(!flags.ContainsKey(flagName), message);
        }

        public static void DoesntHaveFlagFormat(string flagName, string message, params object[] args)
        {
            CriticalFormat(!flags.ContainsKey(flagName), message, args);
        }

        private static string FormatString(string baseString, params object[] args)
        {
            try
            {
                return string.Format(baseString, args);
            }
            catch (FormatException)
            {
                // A placeholder with no matching argument, such as {2} with two args, or a
                // malformed brace ends up here; the raw text is kept after the prefix.
                return FormatErrorPrefix + baseString;
            }
            catch (ArgumentException)
            {
                // A null format string or null args array throws ArgumentNullException, which
                // derives from ArgumentException and is caught here.
                return FormatNullStringMessage;
            }
        }

        private static string GetMinorMessage(string message)
        {
            return GetMessage(MinorMessageHeader, message);
        }

        private static string GetCriticalMessage(string message)
        {
            return GetMessage(CriticalMessageHeader, message);
        }

        private static string GetMessage(string messageHeader, string message)
        {
            // Clearing first stops the previous message from staying in the shared buffer.
            stringBuilder.Length = 0;
            stringBuilder.AppendLine(messageHeader);
            stringBuilder.AppendLine(message);
            stringBuilder.AppendLine(StackTraceHeader);
            // Captured here, so the trace also lists the Assert frames above the caller.
            stringBuilder.AppendLine(Environment.StackTrace);

            return stringBuilder.ToString();
        }
    }
}
