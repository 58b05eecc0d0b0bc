/*
 * Gives engine code a short global Assert that forwards each check and flag call to the
 * framework's diagnostics Assert. Every method carries [Conditional(Condition)], so unless the
 * ASSERT symbol is defined the compiler removes each call site, including the evaluation of its
 * arguments.
 */
using Torrotor.Framework.Diagnostics;
using Object = UnityEngine.Object;
using System.Diagnostics;

internal static class Assert
{
    /// <summary>
    /// Compilation symbol that gates every call below. Removed calls never evaluate their
    /// arguments, so callers must not put side effects they need inside them.
    /// </summary>
    private const string Condition = "ASSERT";

    #region Assert
    [Conditional(Condition)]
    public static void Critical(bool condition, string message, params object[] args)
    {
        Torrotor.Framework.Diagnostics.Assert.CriticalFormat(condition, message, args);
    }

    [Conditional(Condition)]
    public static void DoesntHaveFlag(string flagName, string message)
    {
        Torrotor.Framework.Diagnostics.Assert.DoesntHaveFlag(flagName, message);
    }

    [Conditional(Condition)]
    public static void DoesntHaveFlagFormat(string flagName, string message, params object[] args)
    {
        Torrotor.Framework.Diagnostics.Assert.DoesntHaveFlagFormat(flagName, message, args);
    }

    [Conditional(Condition)]
    public static void HasFlag(string flagName, string message)
    {
        Torrotor.Framework.Diagnostics.Assert.HasFlag(flagName, message);
    }

    [Conditional(Condition)]
    public static void HasFlagFormat(string flagName, string message, params object[] args)
    {
        Torrotor.Framework.Diagnostics.Assert.HasFlag(flagName, message);
    }

    [Conditional(Condition)]
    public static void Minor(bool condition, string message, params object[] args)
    {
        Torrotor.Framework.Diagnostics.Assert.MinorFormat(condition, message, args);
    }

    [Conditional(Condition)]
    public static void SetFlag(string flagName)
    {
        Torrotor.Framework.Diagnostics.Assert.SetFlag(flagName);
    }

    [Conditional(Condition)]
    public static void UnsetFlag(string flagName)
    {
        Torrotor.Framework.Diagnostics.Assert.UnsetFlag(flagName);
    }
    #endregion
}
