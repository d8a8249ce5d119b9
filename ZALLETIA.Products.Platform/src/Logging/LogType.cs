namespace ZALLETIA.Products.Platform.Logging
{
    /// <summary>
    /// The kind of appender a <see cref="LogSettings"/> describes.
    /// </summary>
    public enum LogType
    {
        Unknown,
        ConsoleAppender,
        EventLogAppender,
        FileAppender
    }
}
