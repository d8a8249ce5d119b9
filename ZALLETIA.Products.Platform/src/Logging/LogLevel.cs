namespace ZALLETIA.Products.Platform.Logging
{
    /// <summary>
    /// Severity of a log message. A smaller value is more severe, so filters pass a message when
    /// its severity is less than or equal to the configured level.
    /// </summary>
    public enum LogLevel
    {
        Fatal,
        Error,
        Warn,
        Info,
        Debug
    }
}
