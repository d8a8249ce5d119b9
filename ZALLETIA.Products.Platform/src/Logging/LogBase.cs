/*
 * Common base for the appenders: it holds the LogSettings, filters by severity and builds the
 * text, while each subclass only writes the finished string. Log passes a message on only if its
 * severity is at most Settings.MaximumSeverity, then calls the subclass's LogMessage, which in
 * turn calls FormatMessage. FormatMessage uses the settings' conversion pattern when one is set,
 * and otherwise a fixed layout of short date, bracketed long time, severity, logger name, message
 * and CRLF.
 */
using System;

namespace ZALLETIA.Products.Platform.Logging
{
    internal abstract class LogBase
    {
        public LogSettings Settings
        {
            get { return m_Settings; }
        }

        protected LogBase(LogSettings settings)
        {
            m_Settings = settings;
        }

        protected virtual string FormatMessage(string message, LogLevel severity, string loggerName)
        {
            string result = string.Empty;

            if (Settings.HasConversionPattern)
            {
                result = FormatMessage(message, severity, loggerName, Settings.ConversionPattern);
            }
            else
            {
                string datetime_day = DateTime.Now.ToShortDateString();
                string datetime_time = DateTime.Now.ToLongTimeString();

                result = string.Format("{0}[{1}] {2:5} {3} {4} \r\n", datetime_day, datetime_time, severity.ToString(), loggerName, message);
            }

            return result;
        }

        /// <summary>
        /// Expands log4net-style tokens by plain text replacement on a copy of the pattern. A null
        /// format falls back to the settings-based overload, which only comes back here with a
        /// non-empty pattern, so the two overloads do not loop.
        /// </summary>
        protected virtual string FormatMessage(string message, LogLevel severity, string loggerName, string format)
        {
            if (format == null)
            {
                return FormatMessage( message, severity, loggerName );
            }

            string result = format;

            // format date time
            if (result.Contains("%d{"))
            {
                while (result.IndexOf("%d{") != -1)
                {
                    int startPos = result.IndexOf("%d{");
                    int pos = startPos + 3;
                    int finalPos = result.IndexOf('}', pos);
                    if (finalPos != -1)
                    {
                        string toFormat = result.Substring(pos, finalPos - pos);
                        string formattedvalue = string.Format("{0:" + toFormat + "}", DateTime.Now);
                        result = result.Remove(startPos, (finalPos + 1) - startPos);
                        result = result.Insert(startPos, formattedvalue);
                    }
                    else
                    {
                        // With no closing brace a space is inserted after "%d", so "%d{" no longer
                        // matches and the loop ends; the bare %d step below then puts the short
                        // date there, e.g. "%d{HH" becomes "<date> {HH".
                        result = result.Insert(startPos + 2, " ");
                    }
                }
            }

            // %d - now
            if (result.Contains("%d"))
            {
                result = result.Replace("%d", DateTime.Now.ToShortDateString());
            }


            // %t - current thread
            if (result.Contains("%t"))
            {
                // An unnamed thread is shown by its managed thread id.
                if ( System.Threading.Thread.CurrentThread.Name != null )
                {
                    result = result.Replace("%t", System.Threading.Thread.CurrentThread.Name );
                }
                else
                {
                    result = result.Replace("%t", System.Threading.Thread.CurrentThread.ManagedThreadId.ToString() );
                }
            }

            // %p - severity
            if (result.Contains("%p"))
            {
                result = result.Replace("%p", severity.ToString());
            }

            // %-5p - severit 5 length
            if (result.Contains("%-5p"))
            {
                // Left-aligns the severity name in a 5-character field, e.g. "Warn" becomes "Warn
                // ".
                result = result.Replace("%-5p", string.Format( "{0,-5}", severity.ToString()));
            }

            // %m - message
            if (result.Contains("%m"))
            {
                // Replacements run in sequence on the growing text, so a %c or %n inside the
                // message itself is also expanded by the later steps.
                result = result.Replace("%m", message);
            }

            // %c - class
            if (result.Contains("%c"))
            {
                result = result.Replace("%c", loggerName);
            }

            // %n - end of line
            if (result.Contains("%n"))
            {
                result = result.Replace("%n", "\r\n");
            }

            return result;
        }

        /// <summary>
        /// A message passes when its severity is at most MaximumSeverity, which LogSettings sets to
        /// Debug unless configured.
        /// </summary>
        internal void Log(string message, LogLevel severity, string loggerName)
        {
            if ( severity <= Settings.MaximumSeverity )
            {
                LogMessage( message, severity, loggerName );
            }
        }

        /// <summary>
        /// Receives the unformatted message despite the parameter name; each appender calls
        /// FormatMessage itself.
        /// </summary>
        protected abstract void LogMessage(string formattedMessage, LogLevel severity, string loggerName);

        private LogSettings m_Settings;
    }
}
