/// <summary>
/// Three levels for a log message: plain log, error and warning.
/// </summary>
public enum LogType
{
    Log,
    Error,
    Warning
}
