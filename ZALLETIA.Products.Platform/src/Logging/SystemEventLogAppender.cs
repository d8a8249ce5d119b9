/*
 * Sends log messages to the Windows Application event log. LogMessage formats each message, maps
 * its LogLevel to an entry type name and passes it to WriteEventLogMessage. That method makes sure
 * an event source named after the logger is registered to the Application log on the local
 * machine, then writes the entry. Any exception along the way is discarded, so a failed write
 * loses the message and never reaches the caller.
 */
using System;
using System.Diagnostics;

namespace ZALLETIA.Products.Platform.Logging
{
    internal class SystemEventLogAppender : LogBase
    {
        public SystemEventLogAppender(LogSettings settings)
            : base(settings)
        {
        }

        protected override void LogMessage(string message, LogLevel severity, string loggerName)
        {
            try
            {
                string formattedMessage = FormatMessage(message, severity, loggerName);
                // Debug and Info both become Information entries and Fatal becomes an Error entry.
                // The event log cannot tell those levels apart, and a severity outside these five
                // cases writes nothing.
                switch (severity)
                {
                    case LogLevel.Debug:
                        {
                            WriteEventLogMessage("INFORMATION", formattedMessage, loggerName);
                            break;
                        }

                    case LogLevel.Info:
                        {
                            WriteEventLogMessage("INFORMATION", formattedMessage, loggerName);
                            break;
                        }

                    case LogLevel.Warn:
                        {
                            WriteEventLogMessage("WARNING", formattedMessage, loggerName);
                            break;
                        }

                    case LogLevel.Error:
                        {
                            WriteEventLogMessage("ERROR", formattedMessage, loggerName);
                            break;
                        }

                    case LogLevel.Fatal:
                        {
                            WriteEventLogMessage("ERROR", formattedMessage, loggerName);
                            break;
                        }
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Attempt to write the message to the Windows Event Log Application with appropriate Event Level.
        /// </summary>
        /// <param name="LogType"></param>
        /// <param name="LogMessage"></param>
        /// <param name="loggerName"></param>
        private void WriteEventLogMessage(string LogType, string LogMessage, string loggerName)
        {
            string logDestination;

            string machineName = ".";
            logDestination = "Application";
            // The source name is the logger name with a PS prefix; for example, loggerName "Calc"
            // gives source "PSCalc", and a null loggerName gives just "PS".
            string logName = "PS" + loggerName;

            EventSourceCreationData eventSourceCreationData = new EventSourceCreationData(logName, logDestination);
            eventSourceCreationData.MachineName = machineName;

            // A source belongs to one log, so a source already registered to another log is
            // deleted and recreated under Application; otherwise WriteEntry below would write to
            // that other log.
            if (EventLog.SourceExists(logName))
            {
                string target = EventLog.LogNameFromSourceName(logName, machineName);
                if (target != logDestination)
                {
                    EventLog.DeleteEventSource(logName, machineName);
                    EventLog.CreateEventSource(eventSourceCreationData);
                }
            }
            else
            {
                EventLog.CreateEventSource(eventSourceCreationData);
            }


            EventLogEntryType logType;
            // Maps the type name back to an entry type, ignoring case; unknown names fall back to
            // Information. LogMessage passes only INFORMATION, WARNING and ERROR.
            switch (LogType.ToUpper())
            {
                case "INFORMATION":
                    logType = EventLogEntryType.Information;
                    break;
                case "WARNING":
                    logType = EventLogEntryType.Warning;
                    break;
                case "ERROR":
                    logType = EventLogEntryType.Error;
                    break;
                case "SUCCESSAUDIT":
                    logType = EventLogEntryType.SuccessAudit;
                    break;
                case "FAILUREAUDIT":
                    logType = EventLogEntryType.FailureAudit;
                    break;
                default:
                    logType = EventLogEntryType.Information;
                    break;
            }
            EventLog.WriteEntry(logName, LogMessage, logType);
        }
    }
}
