namespace ET9300Utilities
{
    /// <summary>
    /// The kind of a log message; LogMessage prints it in brackets, e.g. "(Info)".
    /// </summary>
    public enum LogLevel
    {
        Info,
        Error
    }
}
