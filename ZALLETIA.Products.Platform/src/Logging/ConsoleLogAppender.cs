/*
 * Writes each formatted message to standard output and swallows any exception, so a console
 * failure does not reach the caller.
 */
using System;

namespace ZALLETIA.Products.Platform.Logging
{
    class ConsoleLogAppender : LogBase
    {
        public ConsoleLogAppender( LogSettings logSettings )
            : base( logSettings )
        {
        }

        protected override void LogMessage(string message, LogLevel severity, string loggerName)
        {
            try
            {
                Console.Write( FormatMessage( message, severity, loggerName ) );
            }
            catch
            {
            }
        }
    }
}
