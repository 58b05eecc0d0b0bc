/*
 * Severity of a debug message: plain log, warning or error.
 */
namespace Logic
{
    public enum DebugType
    {
        Log,
        Warning,
        Error
    }
}
