/*
 * Gives engine code a short global Debug that forwards logging to the framework's diagnostics
 * Debug. Each logging method carries [Conditional(Condition)], so without the LOG symbol every
 * call site is compiled out, together with the evaluation of its arguments. The object overloads
 * turn the message into text with ToString before forwarding, and the context overloads pass a
 * UnityEngine.Object along with it.
 */
using Torrotor.Framework.Diagnostics;
using Object = UnityEngine.Object;
using System.Diagnostics;


internal static class Debug
{
	/// <summary>
	/// Compilation symbol that must be defined for any logging call here to reach the framework.
	/// </summary>
	private const string Condition = "LOG";

	/// <summary>
	/// Not conditional, so it stays usable without LOG. It hands out the framework's logger itself,
	/// which lets callers log through it even when the methods below are compiled out.
	/// </summary>
	public static UnityEngine.ILogger Logger
	{
		get { return Torrotor.Framework.Diagnostics.Debug.Logger; }
	}

	#region Debug
	[Conditional(Condition)]
	public static void Log(object message)
	{
		// ToString is called here, so a null message throws NullReferenceException instead of
		// logging.
		Torrotor.Framework.Diagnostics.Debug.Log(message.ToString());
	}

	[Conditional(Condition)]
	public static void Log(object message, Object context)
	{
		Torrotor.Framework.Diagnostics.Debug.Log(message.ToString(), context);
	}
	#endregion

	#region DebugError
	[Conditional(Condition)]
	public static void LogError(object message)
	{
		Torrotor.Framework.Diagnostics.Debug.LogError(message.ToString());
	}

	[Conditional(Condition)]
	public static void LogError(object message, Object context)
	{
		Torrotor.Framework.Diagnostics.Debug.LogError(message.ToString(), context);
	}

	[Conditional(Condition)]
	public static void LogErrorFormat(string message, params object[] args)
	{
		// message is a composite format string filled from args; for example, "{0} of {1}" with
		// args 3 and 5 gives "3 of 5".
		Torrotor.Framework.Diagnostics.Debug.LogErrorFormat(message, args);
	}

	[Conditional(Condition)]
	public static void LogErrorFormat(string message, Object context, params object[] args)
	{
		Torrotor.Framework.Diagnostics.Debug.LogErrorFormat(message, context, args);
	}
	#endregion

	#region DebugException
	[Conditional(Condition)]
	public static void LogException(System.Exception exception)
	{
		Torrotor.Framework.Diagnostics.Debug.LogException(exception);
	}

	[Conditional(Condition)]
	public static void LogException(System.Exception exception, Object context)
	{
		Torrotor.Framework.Diagnostics.Debug.LogException(exception, context);
	}

	[Conditional(Condition)]
	public static void LogExceptionFormat(string message, params object[] args)
	{
		Torrotor.Framework.Diagnostics.Debug.LogFormat(message, args);
	}

	[Conditional(Condition)]
	public static void LogExceptionFormat(string message, Object context, params object[] args)
	{
		Torrotor.Framework.Diagnostics.Debug.LogFormat(message, context, args);
	}
	#endregion

	#region Debug
	[Conditional(Condition)]
	public static void LogFormat(string message, params object[] args)
	{
		Torrotor.Framework.Diagnostics.Debug.LogFormat(message, args);
	}

	[Conditional(Condition)]
	public static void LogFormat(string message, Object context, params object[] args)
	{
		Torrotor.Framework.Diagnostics.Debug.LogFormat(message, context, args);
	}
	#endregion

	#region DebugWarning
	[Conditional(Condition)]
	public static void LogWarning(object message)
	{
		Torrotor.Framework.Diagnostics.Debug.Log(message.ToString());
	}

	[Conditional(Condition)]
	public static void LogWarning(object message, Object context)
	{
		Torrotor.Framework.Diagnostics.Debug.Log(message.ToString(), context);
	}

	[Conditional(Condition)]
	public static void LogWarningFormat(string message, params object[] args)
	{
		Torrotor.Framework.Diagnostics.Debug.LogFormat(message, args);
	}

	[Conditional(Condition)]
	public static void LogWarningFormat(string message, Object context, params object[] args)
	{
		Torrotor.Framework.Diagnostics.Debug.LogFormat(message, context, args);
	}
	#endregion
}
