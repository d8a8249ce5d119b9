using System;
using System.IO;
using System.Management;
using System.Security.Principal;

namespace ZALLETIA.Products.Platform.Logging
{
    /// <summary>
    /// The Info Logger creates a logfile in the path given to the constructor
    /// </summary>
    public class InfoLogger
    {
        /// <summary>
        /// A constant error message string
        /// </summary>
        public const string errorStringConstant = "Error ";
        /// <summary>
        /// A constant information message string
        /// </summary>
        public const string infoStringConstant = "Info ";
        /// <summary>
        /// A constant warning message string
        /// </summary>
        public const string warningStringConstant = "Warning ";
        /// <summary>
        /// The Application name
        /// </summary>
        private string applicationName;
        /// <summary>
        /// Directory path where the log file will be written
        /// </summary>
        private string logPath = "";
        /// <summary>
        /// Constructs a logger writing to the directory path given. The filename and other parameters should be set explicitly.
        /// </summary>
        public InfoLogger(string path)
        {
            // Only the directory is stored here; no file is opened until CreateLog runs, so
            // LogError and LogInfo fail if called before it.
            logPath = path;
        }
        /// <summary>
        /// Write an error message to the current log file
        /// </summary>
        /// <param name="errorMessage">The message</param>
        public void LogError(string errorMessage)
        {
            // Each line is flushed at once so that the file holds every message written so far
            // even if CloseLog is never reached.
            streamWriter.WriteLine(errorStringConstant + DateTime.Now + " " + errorMessage);
            streamWriter.Flush();
        }
        /// <summary>
        /// Write an information message to the current log file
        /// </summary>
        /// <param name="infoMessage">The message</param>
        public void LogInfo(string infoMessage)
        {
            streamWriter.WriteLine(infoStringConstant + DateTime.Now + " " + infoMessage);
            streamWriter.Flush();
        }
        /// <summary>
        /// Indicates whether the system information should be written to the log file after the calcuation.
        /// </summary>
        public bool GetSystemInfo
        {
            set
            {
                getSystemInfo = value;
            }
        }
        /// <summary>
        /// Directory path where the log file will be written
        /// </summary>
        public string LogPath
        {
            get
            {
                return logPath;
            }
            set
            {
                logPath = value;
            }
        }
        /// <summary>
        /// Name of the fully qualified log file
        /// </summary>
        public string FullFileName
        {
            get
            {
                return fullFileName;
            }
        }
        /// <summary>
        /// Determines whether the log file name is time stamped e.g. 19.10.200430 Log.txt
        /// </summary>
        public bool UseTimeStampLog
        {
            set
            {
                useTimeStampLog = value;
            }
        }
        /// <summary>
        /// The application name used to create the log filename
        /// </summary>
        public string ApplicationName
        {
            set
            {
                applicationName = value;
            }
        }
        /// <summary>
        /// Determines whether the log file name is time stamped e.g. 19.10.200430 Log.txt
        /// </summary>
        public bool TimeStampLogFileName
        {
            set
            {
                timeStampLogFileName = value;
            }
        }
        /// <summary>
        /// Determines whether, should the existing file name already exist, the existing file will be overwritten
        /// </summary>
        public bool OverwriteExistingLogFile
        {
            set
            {
                overwriteExistingLogFile = value;
            }
        }
        private bool timeStampLogFileName;
        /// <summary>
        /// Determines whether an existing log file is overwritten
        /// </summary>
        private bool overwriteExistingLogFile;
        private bool useTimeStampLog;
        #region "Log methods"
        /// <summary>
        /// Create a log path directory and log file. This should be called before any calls to the logError or logInfo
        /// methods.
        /// </summary>
        public void CreateLog()
        {
            //Create the path if it does not exist
            if (!Directory.Exists(logPath))
            {
                Directory.CreateDirectory(logPath);
            }
            //Create a file to write to.
            FileInfo log;
            if (!useTimeStampLog)
            {
                // Without a time stamp the name holds only the weekday, for example
                // "MondayMyAppLog.txt", so runs on the same weekday reuse one file and CreateText
                // replaces its contents.
                fullFileName = logPath + "\\" + DateTime.Today.DayOfWeek + applicationName + "Log.txt";
                log = new FileInfo(fullFileName);
                streamWriter = log.CreateText();
            }
            else
            {
                // The "hh" format gives a 12-hour clock with no AM/PM mark, so runs twelve hours
                // apart in the same second of the day produce the same name.
                fullFileName = logPath + "\\" + DateTime.Now.ToString("dddd dd-MM-yyyy hh-mm-ss ") + applicationName + "Log.txt";
                log = new FileInfo(fullFileName);
                streamWriter = log.CreateText();
            }
            // This header line is not flushed; it reaches the file on the next LogError, LogInfo
            // or CloseLog.
            streamWriter.WriteLine(System.DateTime.Now + " Log File created.");
        }
        /// <summary>
        /// Close the current log file and write the system information if required to do so
        /// </summary>
        public void CloseLog()
        {
            // The system details are written last, just before closing, so they appear at the end
            // of the log.
            if (getSystemInfo)
            {
                SystemInfo sysInfo = new SystemInfo();
                streamWriter.WriteLine("Computer Name: " + sysInfo.MachineName);
                streamWriter.WriteLine("User Name: " + sysInfo.UserName);
                streamWriter.WriteLine("Admin Rights: " + sysInfo.HasAdminRights);
                streamWriter.WriteLine("Operating System: " + sysInfo.OSName);
                streamWriter.WriteLine("Operating System Version: " + sysInfo.OSVersion);
                streamWriter.WriteLine("Drive Capacity: " + sysInfo.DriveCapacity);
            }
            // Closing the writer leaves the object unusable until CreateLog is called again.
            streamWriter.Close();
        }
        /// <summary>
        /// The name of the full log file name path
        /// </summary>
        private string fullFileName;
        /// <summary>
        /// Indicates whether the system information should be written to the log file after the calcuation.
        /// </summary>
        private bool getSystemInfo;
        /// <summary>
        /// StreamWriter used to write to the Log File
        /// </summary>
        private StreamWriter streamWriter;
        #endregion
    }
}
