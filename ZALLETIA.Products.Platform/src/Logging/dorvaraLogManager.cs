/*
 * Named, process-wide loggers that fan each message out to one or more appenders. GetSharedLogger
 * builds a logger on first request for a name, from a config file, a LoggingConfiguration or a
 * single file path, and stores it in a static logger pool; later requests for that name return the
 * same instance. Appenders (LogBase) are kept in a second static pool keyed by log name, so
 * loggers that name the same log write through one appender object. The Log* methods add optional
 * stack-trace text, filter by the logger's level and hand the message to every attached appender,
 * which filters again by its own maximum severity. Shutdown detaches a logger, removes it from the
 * logger pool and drops pooled appenders that no remaining logger uses.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Diagnostics;
using System.IO;
using ZALLETIA.Products.Platform.Logging;

namespace ZALLETIA.Products.Platform.Logging
{
    public sealed class dorvaraLogManager
    {
        #region Constructor(s)

        /// <summary>
        /// Creates an instance of a dorvaraLogManager ( This constructor is made private in favour of GetSharedLogger implementation )
        /// </summary>
        private dorvaraLogManager()
        {
        }

        /// <summary>
        /// Builds the appender list: each log named in the logger settings is reused from the
        /// static pool if present, otherwise created from that log's LogSettings. A name that
        /// resolves to neither only produces a warning, and the logger is still built with the
        /// remaining logs, possibly none.
        /// </summary>
        private dorvaraLogManager( string loggerName, LoggingConfiguration configuration )
        {
            Name = loggerName;
            // The loop below reads Settings.NamedLogs with no null check, so the configuration
            // must hold settings for loggerName.
            m_Settings = configuration.GetLoggerSettings( loggerName );

            foreach ( string logName in Settings.NamedLogs )
            {
                // A pool hit means another logger already created this appender; both loggers then
                // write through the same object and share its settings.
                LogBase log = GetLogFromPool( logName );
                if ( log == null )
                {
                    LogSettings logSettings = configuration.GetLogSettings( logName );
                    if ( logSettings != null )
                    {
                        // CreateNewLog also registers the new appender in the static pool, under
                        // its LogSettings.Name.
                        log = CreateNewLog( logSettings );
                    }
                }

                if ( log != null )
                {
                    // A log name listed twice in NamedLogs is attached once, because AddLog
                    // ignores the later entry.
                    AddLog(logName, log);
                }
                else
                {
                    SystemEventLogHelper.LogWarningOnce( this, 
                                                         String.Format( "dorvaraLogManager(string,LoggingConfiguration):Logger({0}):LogNoFound({1})", loggerName, logName ), 
                                                         String.Format( "Unable to find requested log ({0}) required by logger({1})", logName, loggerName)
                                                       );
                }
            }
        }
        #endregion

        #region Log Pool Methods

        /// <summary>
        /// True once at least one appender is attached.
        /// </summary>
        private bool HasLogs
        {
            get
            {
                bool rVal = false;
                if ( Logs.Count > 0 )
                {
                    rVal = true;
                }
                return rVal;
            }
        }

        /// <summary>
        /// Created on first access, so callers get an empty dictionary rather than null. Keys are
        /// log names; values may be appender objects shared with other loggers through the pool.
        /// </summary>
        private Dictionary<string, LogBase> Logs
        { 
            get      
            {
                if ( m_Logs == null )
                {
                    m_Logs = new Dictionary<string, LogBase>();
                }
                return m_Logs;
            } 
        }

        #endregion
        #region Logger Pool Methods

        /// <summary>
        /// Returns false and keeps the existing entry when logName is already attached.
        /// </summary>
        private bool AddLog(string logName, LogBase log)
        {
            bool rVal = false;
            if (!Logs.ContainsKey(logName))
            {
                Logs.Add( logName, log );
                rVal = true;
            }
            return rVal;
        }

        /// <summary>
        /// Two filters apply: the message passes here only if its severity is at most this logger's
        /// Level, and each appender then applies its own MaximumSeverity in LogBase.Log.
        /// </summary>
        private void Log(string message, LogLevel severity)
        {
            if ( severity <= Settings.Level )
            {
                try
                {
                    // With no appenders the message is dropped and only a warning goes to the
                    // system event log; this is also the state after Shutdown, which clears Logs.
                    if ( Logs == null || Logs.Count < 1 )
                    {
                        SystemEventLogHelper.LogWarningOnce( this, 
                                                             "Log(string,LogLevel)",
                                                             String.Format ( "Logger ({0}) does not have any logs attached to it.", Settings.Name )
                                                           );
                    }
                    else
                    {
                        // Each appender receives this logger's Name as the logger name, which is
                        // what %c expands to in a conversion pattern.
                        foreach ( LogBase log in Logs.Values )
                        {
                            // The per-appender try keeps one failing appender from stopping
                            // delivery to the others.
                            try
                            {
                                log.Log(message, severity, this.Name);
                            }
                            catch (Exception execLog)
                            {
                                SystemEventLogHelper.LogExceptionOnce(this, "Log(string,LogLevel)", execLog, "Exception writting to log: " + log.Settings.Name + " from logger: " + Settings.Name);
                            }
                        }
                    }
                }
                catch (Exception resLogs)
                {
                    SystemEventLogHelper.LogExceptionOnce(this, "Log(string,LogLevel)", resLogs);
                }
            }
        }

        #endregion

        private static bool IsLogInPool(string logName)
        {
            bool rVal = LogPool.ContainsKey(logName);
            return rVal;
        }

        /// <summary>
        /// Returns null when no pooled appender has that name.
        /// </summary>
        private static LogBase GetLogFromPool(string logName)
        {
            LogBase rVal = null;
            if (IsLogInPool(logName))
            {
                rVal = LogPool[logName];
            }
            return rVal;
        }

        /// <summary>
        /// The first registration for a name wins; a second appender with the same name is not
        /// stored and false is returned, although CreateNewLog still hands that appender back to
        /// its caller.
        /// </summary>
        private static bool AddLogToPool(string name, LogBase log)
        {
            bool rVal = false;
            if (!IsLogInPool(name))
            {
                LogPool.Add(name, log);
                rVal = true;
            }
            return rVal;
        }

        /// <summary>
        /// Maps LogSettings.Type to an appender class; Unknown, or any type not listed, yields
        /// null, which the constructor reports as a missing log.
        /// </summary>
        private static LogBase CreateNewLog(LogSettings logSettings)
        {
            LogBase rVal = null;
            switch (logSettings.Type)
            {
                case LogType.ConsoleAppender:
                    rVal = new ConsoleLogAppender(logSettings);
                    break;
                case LogType.EventLogAppender:
                    rVal = new SystemEventLogAppender(logSettings);
                    break;
                case LogType.FileAppender:
                    rVal = new FileLogAppender(logSettings);
                    break;
                case LogType.Unknown:
                    break;
            }

            if (rVal != null)
            {
                // The pool key is the settings' Name, which the constructor's next pool lookup
                // must match to reuse this appender.
                AddLogToPool(rVal.Settings.Name, rVal);
            }
            return rVal;
        }

        /// <summary>
        /// Keeps only pooled appenders whose names are still attached to some logger in the logger
        /// pool and removes the rest. Shutdown calls this after clearing its own Logs and leaving
        /// the logger pool, so that logger's references no longer keep an appender in the pool.
        /// </summary>
        private static void CleanupLogPool()
        {
            // Starts with every pooled name as a candidate for removal and strikes out each name
            // found in any remaining logger's Logs.
            List<string> unusedLogNames = new List<string>(m_LogPool.Keys);
            foreach (dorvaraLogManager logger in m_LoggerPool.Values)
            {
                foreach (string logName in logger.Logs.Keys)
                {
                    if (unusedLogNames.Contains(logName))
                    {
                        unusedLogNames.Remove(logName);
                    }
                }
            }

            foreach (string logName in unusedLogNames)
            {
                LogPool.Remove(logName);
            }
        }

        /// <summary>
        /// Resolves a relative path by stripping one leading segment per ".." and climbing as many
        /// directory levels from RelativeDir. E.g. "..\..\logs\a.log" with "C:\app\bin\cfg": two
        /// ".." leave "logs\a.log", RelativeDir climbs to "C:\app", giving "C:\app\logs\a.log".
        /// </summary>
        private static string ReturnAbsolutePath(string inFile, string RelativeDir)
        {
            // A colon as the second character, as in "C:\...", marks the path as already absolute,
            // and it is returned unchanged.
            if (inFile.Substring(1, 1) == ":")
            {
                return inFile;
            }

            const string DIR_SEP = "\\";
            string strFile = inFile;
            string strAbsolutePath = "";
            int i = 0;
            int pos = strFile.IndexOf("..");
            // Count how many steps back from the relative directory
            while (pos >= 0)
            {
                i = i + 1;
                // Drops the ".." and the separator after it, three characters in all.
                strFile = strFile.Substring(pos + 3);
                pos = strFile.IndexOf("..");
            }

            string strPath = RelativeDir;
            for (int j = 0; j < i; j++)
            {
                // Each step cuts RelativeDir at its last backslash, removing one directory level.
                strPath = strPath.Substring(0, strPath.LastIndexOf(DIR_SEP));
            }
            strAbsolutePath = strPath + DIR_SEP + strFile;

            return strAbsolutePath;
        }

        private string GetDateTimeNow()
        {
            DateTime sDate;
            sDate = new DateTime();
            sDate = DateTime.Now;
            return sDate.Date.ToString() + ":" + sDate.TimeOfDay.ToString();
        }

        /// <summary>
        /// Writes to the local machine's event log under the fixed source "dorvaraLogManager". An
        /// unknown target log name falls back to Application, and an unknown entry type falls back
        /// to Information.
        /// </summary>
        private void WriteEventLogMessage(string TargetEventLog, string LogType, string LogMessage)
        {
            // Any exception, including failure to register the source or write the entry, is
            // swallowed and the method simply returns.
            try
            {
                string strEventLogType;
                // The target log name is matched case-insensitively.
                switch (TargetEventLog.ToUpper())
                {
                    case "APPLICATION":
                        strEventLogType = "Application";
                        break;
                    case "SECURITY":
                        strEventLogType = "Security";
                        break;
                    case "SYSTEM":
                        strEventLogType = "System";
                        break;
                    default:
                        strEventLogType = "Application";
                        break;
                }

                string strSourceName = "dorvaraLogManager";
                string strLogName;
                string strMachineName = ".";
                // An event source belongs to one log; if this source is registered under a
                // different log it is deleted and recreated under the requested one, so the entry
                // lands in that log.
                if (EventLog.SourceExists(strSourceName))
                {
                    strLogName = EventLog.LogNameFromSourceName(strSourceName, strMachineName);
                    if (strLogName != strEventLogType)
                    {
                        EventLog.DeleteEventSource(strSourceName, strMachineName);
                        EventLog.CreateEventSource(strSourceName, strEventLogType, strMachineName);
                    }
                }
                else
                {
                    EventLog.CreateEventSource(strSourceName, strEventLogType, strMachineName);
                }

                //Log the message
                EventLogEntryType my_le_type;
                // The entry type is matched case-insensitively as well.
                switch (LogType.ToUpper())
                {
                    case "INFORMATION":
                        my_le_type = EventLogEntryType.Information;
                        break;
                    case "WARNING":
                        my_le_type = EventLogEntryType.Warning;
                        break;
                    case "ERROR":
                        my_le_type = EventLogEntryType.Error;
                        break;
                    case "SUCCESSAUDIT":
                        my_le_type = EventLogEntryType.SuccessAudit;
                        break;
                    case "FAILUREAUDIT":
                        my_le_type = EventLogEntryType.FailureAudit;
                        break;
                    default:
                        my_le_type = EventLogEntryType.Information;
                        break;
                }
                EventLog.WriteEntry(strSourceName, LogMessage, my_le_type);
            }
            catch
            {
                return;
            }
        }

        private string ReturnStackTrace(string inMode)
        {
            return ReturnStackTrace(inMode, "");
        }

        /// <summary>
        /// Builds text from the current call stack. Modes FULL and ALL return every kept frame,
        /// each on a new line with growing indentation; THIS returns only the frame that called
        /// CallingMethod; any other mode returns an empty string. A non-empty mLogStacktrace
        /// replaces the mode passed in.
        /// </summary>
        private string ReturnStackTrace(string inMode, string CallingMethod)
        {
            try
            {
                string tmpMode;
                tmpMode = inMode;

                // inMode can be either
                // "FULL" - Returns all the methods called in this thread
                // "THIS" - Returns just the method that made the called.

                if (!String.IsNullOrEmpty(mLogStacktrace))
                {
                    tmpMode = mLogStacktrace;
                }
                // This check is case-sensitive, so only upper-case mode names get past it.
                if (tmpMode != "FULL" & tmpMode != "THIS" & tmpMode != "ALL")
                {
                    return "";
                }
                string rVal = "";
                // ------------------------------------------------------------------------
                //  Get Stacktrace Details
                // ------------------------------------------------------------------------
                StackTrace stackTrace = new StackTrace(true);
                string tabSpacer = "  ";
                string strFilename = "";
                string strLastMethodName = "";
                string strCallingMethod = "";
                string strMethodName = "";
                int lineNumber = 0;
                string strStacktrace = "";
                string strStackThis = "";
                // Frame 0 is this method itself, and higher indices move outward toward the
                // original caller.
                for (int i = 0; i < stackTrace.FrameCount; i++)
                {
                    StackFrame sFrame = stackTrace.GetFrame(i);
                    strFilename = sFrame.GetFileName();
                    strMethodName = sFrame.GetMethod().Name;
                    lineNumber = sFrame.GetFileLineNumber();
                    // 	Don't record the LogProgress Calls and just this programs filename
                    // and also omit lines which are not methods. ie. they are initialisation code
                    if (strMethodName != "" & strFilename != "" & lineNumber != 0 && strFilename.ToUpper().IndexOf("\\EUKLOGMANAGER.CS") < 0 | tmpMode == "ALL")
                    {
                        strStackThis = "\r\n" + tabSpacer + "Method: " + strMethodName + "  ";
                        strStackThis = strStackThis + "File: " + strFilename + "  ";
                        strStackThis = strStackThis + "Line Number: " + lineNumber.ToString();
                        // strLastMethodName holds the next-inner frame, so a frame whose inner
                        // neighbour is CallingMethod, and which is not CallingMethod itself, is
                        // that method's caller. For LogWarn(msg) to LogWarn(msg, "THIS") to here,
                        // the frame after the outer LogWarn is the application method; a later
                        // match overwrites an earlier one.
                        if (strLastMethodName == CallingMethod & strMethodName != CallingMethod)
                        {
                            strCallingMethod = strStackThis;
                        }
                        if (tmpMode.ToUpper() == "FULL" | tmpMode.ToUpper() == "ALL")
                        {
                            strStacktrace += strStackThis;
                            // Each kept frame is indented two spaces deeper than the one before.
                            tabSpacer += "  ";
                        }
                    }
                    // Updated for every frame, including frames the filter skipped, so the caller
                    // test above still sees library frames that were not recorded.
                    strLastMethodName = strMethodName;
                }

                if (tmpMode.ToUpper() == "THIS")
                {
                    strStacktrace = strCallingMethod;
                }
                // ------------------------------------------------------------------------
                //  End of getting Stacktrace Details
                // ------------------------------------------------------------------------

                return strStacktrace;

            }
            catch (Exception e)
            {
                // Let a standard error handler take care of this
                throw e;
            }
        }

        /// <summary>
        /// The true flag on Obsolete makes any call a compile error, so this overload cannot be
        /// used; the body only returns null.
        /// </summary>
        [Obsolete( "Method marked obsolete durring beta use GetSharedLogger(string,string,LogLevel)", true)]
        public static dorvaraLogManager GetSharedLogger(string loggerName, string logFilePath, LogLevel severity, dorvaraLogAction logAction)
        {
            return null;
        }

        /// <summary>
        /// Delegates with appendToFile false, so FileLogAppender deletes an existing file at that
        /// path before its first write.
        /// </summary>
        public static dorvaraLogManager GetSharedLogger(string loggerName, string logFilePath, LogLevel severity)
        {
            return GetSharedLogger(loggerName, logFilePath, false, severity);
        }

        public static dorvaraLogManager GetSharedLogger(string loggerName, string logFilePath, bool appendToFile, LogLevel severity)
        {
            if (String.IsNullOrEmpty(loggerName))
            {
                throw new ArgumentNullException("loggerName", "Required argument loggerName is null or empty");
            }
            if (String.IsNullOrEmpty(logFilePath))
            {
                throw new ArgumentNullException("logFilePath", "Required argument logFilePath is null");
            }

            // An existing logger with this name is returned unchanged, and the path, append flag
            // and severity passed here are then ignored.
            dorvaraLogManager rVal = GetSharedLogger(loggerName);

            if ( rVal == null )
            {
                // The file path doubles as the log's name, so loggers created through this
                // overload with the same path share one pooled FileLogAppender.
                LoggerSettings  loggerSettings  = new LoggerSettings (loggerName, severity, new string[] { logFilePath });
                LogSettings     logSettings     = new LogSettings(logFilePath, logFilePath, appendToFile);
                LoggingConfiguration config     = new LoggingConfiguration(loggerSettings, new LogSettings[] { logSettings });
                // The LoggingConfiguration overload builds the logger and registers it in the
                // logger pool.
                rVal = GetSharedLogger(loggerName, config);
            }
            return rVal;
        }

        [Obsolete( "Method marked obsolete durring beta use GetSharedLogger(string,string)", true)]
        public static dorvaraLogManager GetSharedLogger(string loggerName, string loggingConfigFilePath, dorvaraLogAction logAction)
        {
            return null;
        }
        /// <summary>
        /// The configuration file is read only when no logger of this name exists yet; otherwise
        /// the pooled instance is returned and the file is not touched.
        /// </summary>
        public static dorvaraLogManager GetSharedLogger(string loggerName, string loggingConfigFilePath)
        {
            if (String.IsNullOrEmpty(loggerName))
            {
                throw new ArgumentNullException("loggerName", "Required argument loggerName is null or empty");
            }
            if (String.IsNullOrEmpty(loggingConfigFilePath))
            {
                throw new ArgumentNullException("loggingConfigFilePath", "Required argument loggingConfigFilePath is null");
            }

            dorvaraLogManager rVal = GetSharedLogger(loggerName);

            if ( rVal == null )
            {
                LoggingConfiguration configuration = new LoggingConfiguration(loggingConfigFilePath);
                rVal = new dorvaraLogManager( loggerName, configuration );
                // Registering makes later GetSharedLogger(loggerName) calls return this same
                // instance until Shutdown removes it.
                LoggerPool.Add(loggerName, rVal);
            }
            return rVal;
        }

        [Obsolete("Method marked obsolete durring beta use GetSharedLogger(string,LoggingConfiguration)", true)]
        public static dorvaraLogManager GetSharedLogger(string loggerName, LoggingConfiguration configuration, dorvaraLogAction logAction)
        {
            return null;
        }

        /// <summary>
        /// Same check-then-create pattern as the file-based overloads, using a configuration the
        /// caller has already built.
        /// </summary>
        public static dorvaraLogManager GetSharedLogger(string loggerName, LoggingConfiguration configuration)
        {
            if ( String.IsNullOrEmpty(loggerName))
            {
                throw new ArgumentNullException("loggerName", "Required argument loggerName is null or empty");
            }
            if (configuration == null)
            {
                throw new ArgumentNullException("configuration", "Required argument configuration is null");
            }

            dorvaraLogManager rVal = GetSharedLogger(loggerName);

            if (rVal == null)
            {
                rVal = new dorvaraLogManager(loggerName, configuration);
                LoggerPool.Add(loggerName, rVal);
            }
            return rVal;
        }

        /// <summary>
        /// Static, so every caller in the process shares one logger-per-name table; created on
        /// first access.
        /// </summary>
        private static Dictionary<string, dorvaraLogManager> LoggerPool
        {
            get
            {
                if (m_LoggerPool == null)
                {
                    m_LoggerPool = new Dictionary<string, dorvaraLogManager>();
                }
                return m_LoggerPool;
            }
        }

        /// <summary>
        /// Static table of appenders keyed by LogSettings.Name, shared by all loggers and created
        /// on first access.
        /// </summary>
        private static Dictionary<string, LogBase> LogPool
        {
            get
            {
                if (m_LogPool == null)
                {
                    m_LogPool = new Dictionary<string, LogBase>();
                }
                return m_LogPool;
            }
        }

        /// <summary>
        /// Returns null when no logger of that name has been created, or after it was shut down. A
        /// null loggerName makes the dictionary lookup throw ArgumentNullException, which is why
        /// the public overloads check the name first.
        /// </summary>
        public static dorvaraLogManager GetSharedLogger(string loggerName)
        {
            dorvaraLogManager eLogMgr = null;

            if (LoggerPool.ContainsKey(loggerName))
            {
                eLogMgr = LoggerPool[loggerName];
            }

            return eLogMgr;
        }

        /// <summary>
        /// Counts pooled appenders; the number drops only when Shutdown's cleanup finds appenders
        /// no remaining logger uses.
        /// </summary>
        public static int LogPoolCount
        {
            get
            {
                return LogPool.Count;
            }
        }

        public static int SharedLoggerCount
        {
            get
            {
                return LoggerPool.Count;
            }
        }

        /// <summary>
        /// The close action returns null and does nothing else; any other action is not passed on,
        /// and the logger comes from the config file as in GetSharedLogger(string, string).
        /// </summary>
        [Obsolete("This method is obsolete and will be depricated at some time post 1.1.0, use GetSharedLogger", false)]
        public static dorvaraLogManager getSharedLog(string logName, dorvaraLogAction logAction, string configFilePath)
        {
            dorvaraLogManager eLogMgr = null;

            if (logAction == dorvaraLogAction.dorvaraLogActionClose)
            {
                return eLogMgr;
            }

            if (String.IsNullOrEmpty(configFilePath))
            {
                throw new ArgumentNullException("configFilePath", "configFilePath is a null reference");
            }

            eLogMgr = GetSharedLogger(logName, configFilePath);

            return eLogMgr;
        }

        [Obsolete("ConfigFilePath must be passed on getting a shaired log", true)]
        public static dorvaraLogManager getSharedLog(string LogName, dorvaraLogAction LogAction)
        {
            return null;
        }

        [Obsolete("Marked obsolete at 1.1.0", true)]
        private int FindLogInList(string LogName)
        {
            try
            {

                if (mLogFileRefs.ContainsKey(LogName) == true)
                {
                    return 0;
                }
                return -1;
            }
            catch (Exception ex)
            {
                SystemEventLogHelper.LogExceptionOnce(this, "FindLogInList(string)", ex);
            }
            return -1;
        }

        /// <summary>
        /// Forwards to Shutdown and reports any exception to the system event log instead of
        /// throwing it.
        /// </summary>
        [Obsolete( "Use Shutdown()", false)]
        public void ShutdownAllLogs()
        {
            try
            {
                Shutdown();
            }
            catch (Exception exception)
            {
                SystemEventLogHelper.LogExceptionOnce(this, "ShutdownAllLogs()", exception);
            }
        }

        [Obsolete("Use LogException()", true)]
        public void MailException(Exception exception)
        {
            if (exception == null)
            {
                throw new ArgumentNullException("exception");
            }
            try
            {
                Log(exception.ToString(), LogLevel.Error);
            }
            catch (Exception exDORVARA)
            {
                SystemEventLogHelper.LogExceptionOnce(this, "MailException(Exception)", exDORVARA);
            }
        }

        /// <summary>
        /// Order matters: clearing Logs and leaving LoggerPool first means CleanupLogPool no longer
        /// counts this logger's appenders as in use. The instance itself stays callable but has no
        /// appenders, so later Log* calls only produce the no-logs warning, and GetSharedLogger
        /// with the same name creates a fresh logger.
        /// </summary>
        public void Shutdown()
        {
            try
            {
                Logs.Clear();
                LoggerPool.Remove(Name);
                CleanupLogPool();
            }
            catch ( Exception exception )
            {
                SystemEventLogHelper.LogExceptionOnce(this, "Shutdown()", exception);
            }
        }

        /// <summary>
        /// Returns the LogFilePath of the first file appender in dictionary enumeration order, or
        /// an empty string when none is attached.
        /// </summary>
        public string LogFilePathName
        {
            get
            {
                string logFilePathName = String.Empty;
                if ( Logs == null )
                {
                    return logFilePathName;
                }

                foreach ( KeyValuePair<string, LogBase> pair in Logs )
                {
                    LogBase log = pair.Value;
                    
                    if ( log.Settings.Type == LogType.FileAppender )
                    {
                        // We only return the first log file we find. It should be relatively safe to 
                        // assume that only the first log file will be used. This however is no guaranteed.
                        logFilePathName = log.Settings.LogFilePath;
                        break;
                    }
                }
                return logFilePathName;
            }
        }

        /// <summary>
        /// Logs at Info with mode "THIS", which appends the location of the method that called
        /// LogProgress.
        /// </summary>
        public void LogProgress(string logMessage)
        {
            LogProgress(logMessage, "THIS");
        }
        /// <summary>
        /// "OFF", matched exactly, sends the message alone; any other mode goes through
        /// ReturnStackTrace, where an unrecognised mode adds nothing. The name "LogProgress" tells
        /// ReturnStackTrace whose caller to report.
        /// </summary>
        public void LogProgress(string logMessage, string stackTraceMode)
        {
            try
            {
                if (stackTraceMode == "OFF")
                {
                    Log(logMessage, LogLevel.Info);
                }
                else
                {
                    Log(logMessage + this.ReturnStackTrace(stackTraceMode, "LogProgress"), LogLevel.Info);
                }
            }
            catch (Exception exDORVARA)
            {
                SystemEventLogHelper.LogExceptionOnce(this, "LogProgress(string,string)", exDORVARA);
            }
        }

        /// <summary>
        /// A null exception throws to the caller before the try; otherwise exception.ToString(),
        /// which includes type, message and stack trace, is logged at Error with no extra stack
        /// text.
        /// </summary>
        public void LogException(Exception exception)
        {
            if (exception == null)
            {
                throw new ArgumentNullException("exception");
            }
            try
            {
                Log(exception.ToString(), LogLevel.Error);
            }
            catch (Exception exDORVARA)
            {
                SystemEventLogHelper.LogExceptionOnce(this, "LogException(exception)", exDORVARA);
            }
        }

        /// <summary>
        /// Logs at Debug with mode "THIS".
        /// </summary>
        public void LogTrace(string traceMessage)
        {
            LogTrace(traceMessage, "THIS");
        }
        /// <summary>
        /// Same pattern as LogProgress at Debug level, with "LogTrace" as the frame whose caller is
        /// reported.
        /// </summary>
        public void LogTrace(string traceMessage, string stackTraceMode)
        {
            try
            {
                if (stackTraceMode == "OFF")
                {
                    Log(traceMessage, LogLevel.Debug);
                }
                else
                {
                    Log(traceMessage + this.ReturnStackTrace(stackTraceMode, "LogTrace"), LogLevel.Debug);
                }
            }
            catch (Exception exDORVARA)
            {
                SystemEventLogHelper.LogExceptionOnce(this, "LogTrace(string,string)", exDORVARA);
            }
        }

        /// <summary>
        /// Logs at Warn with mode "THIS".
        /// </summary>
        public void LogWarn(string warnMessage)
        {
            LogWarn(warnMessage, "THIS");
        }
        /// <summary>
        /// Same pattern at Warn level, with "LogWarn" as the frame whose caller is reported.
        /// </summary>
        public void LogWarn(string warnMessage, string stackTraceMode)
        {
            try
            {
                if (stackTraceMode == "OFF")
                {
                    Log(warnMessage, LogLevel.Warn);
                }
                else
                {
                    Log(warnMessage + ReturnStackTrace(stackTraceMode, "LogWarn"), LogLevel.Warn);
                }
            }
            catch (Exception exDORVARA)
            {
                SystemEventLogHelper.LogExceptionOnce(this, "LogWarn(string,string)", exDORVARA);
            }
        }

        /// <summary>
        /// Logs at Error with mode "THIS".
        /// </summary>
        public void LogError(string errorMessage)
        {
            LogError(errorMessage, "THIS");
        }
        /// <summary>
        /// Same pattern at Error level, with "LogError" as the frame whose caller is reported.
        /// </summary>
        public void LogError(string errorMessage, string stackTraceMode)
        {
            try
            {
                if (stackTraceMode == "OFF")
                {
                    Log(errorMessage, LogLevel.Error);
                }
                else
                {
                    Log(errorMessage + this.ReturnStackTrace(stackTraceMode, "LogError"), LogLevel.Error);
                }
            }
            catch (Exception exDORVARA)
            {
                SystemEventLogHelper.LogExceptionOnce(this, "LogError(string,string)", exDORVARA);
            }
        }

        /// <summary>
        /// Logs at Fatal with mode "THIS".
        /// </summary>
        public void LogFatal(string fatalMessage)
        {
            LogFatal(fatalMessage, "THIS");
        }
        /// <summary>
        /// Same pattern at Fatal level, with "LogFatal" as the frame whose caller is reported.
        /// </summary>
        public void LogFatal(string fatalMessage, string stackTraceMode)
        {
            try
            {
                if (stackTraceMode == "OFF")
                {
                    Log(fatalMessage, LogLevel.Fatal);
                }
                else
                {
                    Log(fatalMessage + this.ReturnStackTrace(stackTraceMode, "LogFatal"), LogLevel.Fatal);
                }
            }
            catch (Exception exDORVARA)
            {
                SystemEventLogHelper.LogExceptionOnce(this, "LogFatal(string,string)", exDORVARA);
            }
        }

        /// <summary>
        /// Set once by the constructor; it is also the key in LoggerPool, which Shutdown uses to
        /// remove this instance, and the logger name passed to each appender.
        /// </summary>
        public string Name
        {
            get { return m_Name; }
            private set { m_Name = value; }
        }

        /// <summary>
        /// Read-only after construction; its Level filters messages in Log and its NamedLogs chose
        /// the attached appenders.
        /// </summary>
        public LoggerSettings Settings
        {
            get
            {
                return m_Settings;
            }
        }

        [Obsolete("Method has been depricated as part of shift to Platform 1.1.0", true)]
        private string GetLogConfig()
        {
            return null;
        }
        private string GetValueFromDllConfig(string sName)
        {
            return null;
        }
        private string GetFilepathFromDllConfig(string sName)
        {
            return null;
        }
        [Obsolete("Method has been depricated as part of shift to Platform 1.1.0", true)]
        private string GetLogStackTrace()
        {
            return null;
        }
        private string ShutdownLog(string sLogName)
        {
            return null;
        }
        public string GetLogSetting(string settingName)
        {
            return null;
        }
        [Obsolete("Method has been depricated as part of shift to Platform 1.1.0", true)]
        private string GetLogLevel()
        {
            return null;
        }
        private dorvaraLogManager InitialiseLogManager(string LogName, dorvaraLogAction LogAction, string configFilePath)
        {
            return null;
        }

        /// <summary>
        /// Returns the filepath for the log manager configuration
        /// </summary>
        [Obsolete("Method has been depricated as part of shift to Platform 1.1.0", true)]
        public string GetDORVARAConfig()
        {
            try
            {
                return this.mDORVARALogMgrConfigFilepath;
            }
            catch
            {
                return "";
            }
        }
        [Obsolete("Method has been depricated as part of shift to Platform 1.1.0", true)]
        internal string TEST_ListNamesInPool()
        {
            return null;
        }
        [Obsolete("Provisional: Method has been depricated as part of shift to Platform 1.1.0", true)]
        public void RefreshConfig()
        {
            try
            {
                if (this.m_Name == "")
                {
                    return;
                }
            }
            catch (Exception exception)
            {
                SystemEventLogHelper.LogExceptionOnce(this, "RefreshConfig()", exception);
            }
        }
        [Obsolete("Provisional: Method has been depricated as part of shift to Platform 1.1.0", true)]
        private void DisplayLogReport()
        {
            int iNumberOfLines = 16;
            DisplayLogReport(iNumberOfLines);
        }
        public void DisplayLogReport(int iNumberOfLines)
        {
        }

        /// <summary>
        /// Of these actions only dorvaraLogActionClose changes behaviour, in getSharedLog.
        /// </summary>
        public enum dorvaraLogAction : int
        {
            UnKnown = 0,

            dorvaraLogActionAppend = 1,

            dorvaraLogActionOverwrite = 2,

            dorvaraLogActionClose = 3
        }

        private static Hashtable mLogFileRefs;

        /// <summary>
        /// Per-instance appenders keyed by log name; the values can be the same objects held in the
        /// static pool and by other loggers.
        /// </summary>
        private Dictionary<string, LogBase> m_Logs;
        private dorvaraLogAction m_LogAction;
        private LoggerSettings m_Settings;
        private string m_Name;

        /// <summary>
        /// When non-empty, overrides the stack-trace mode of every Log* call on this instance.
        /// </summary>
        private string mLogStacktrace;
        private string mDORVARALogMgrConfigFilepath;
        /// <summary>
        /// Static pools shared by all instances; CleanupLogPool reads these fields directly, while
        /// other code goes through the lazily creating properties.
        /// </summary>
        private static Dictionary<string, dorvaraLogManager> m_LoggerPool;
        private static Dictionary<string, LogBase> m_LogPool;
    }
}
