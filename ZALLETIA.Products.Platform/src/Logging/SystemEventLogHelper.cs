using System;
using System.Collections.Generic;
using System.Diagnostics;

namespace ZALLETIA.Products.Platform.Logging
{
    /// <summary>
    /// Class to allow logging of messages to the Windows Event Log (Application). 
    /// </summary>
    public static class SystemEventLogHelper
    {
        private const string EventLogMachineName = ".";
        private const string EventLogNameApplication = "Application";
        /// <summary>
        /// Counts are keyed first by the object's hash code and then by the message key. Two
        /// objects with the same hash code share counts, and the dictionaries are not synchronised
        /// between threads.
        /// </summary>
        static Dictionary<int, Dictionary<string, int>> m_ApplicationLogCounts = new Dictionary<int, Dictionary<string, int>>();

        /// <summary>
        /// Writes a uniquely keyed message to the Application EventLog.
        /// </summary>
        /// <param name="raisingObject"></param>
        /// <param name="key"></param>
        /// <param name="message"></param>
        /// <returns>true when message written succesfully</returns>
        public static bool LogErrorOnce(object raisingObject, string key, string message)
        {
            bool result = false;
            // Only the first message for each object and key is written. Later calls return false
            // until the process restarts, since the counts are held only in memory.
            if (GetLogCount(raisingObject.GetHashCode(), key) < 1)
            {
                string name;
                // When a Type is passed, its own name is used as the event source instead of the
                // name "RuntimeType".
                if (raisingObject is Type)
                {
                    name = (raisingObject as Type).Name;
                }
                else
                {
                    name = raisingObject.GetType().Name;
                }
                WriteApplicationLog(name, message, EventLogEntryType.Error);
                // The count is raised even when the write failed, because WriteApplicationLog
                // swallows errors; true is still returned after such a failure.
                IncrementLogCount(raisingObject.GetHashCode(), key);
                result = true;
            }

            return result;
        }

        /// <summary>
        /// Writes a uniquely keyed message to the Application EventLog.
        /// </summary>
        /// <param name="type">Type requiring the logging</param>
        /// <param name="key"></param>
        /// <param name="message"></param>
        /// <returns>true when message written succesfully</returns>
        public static bool LogErrorOnce(Type type, string key, string message)
        {
            return LogErrorOnce((object)type, key, message);
        }

        /// <summary>
        /// Writes a uniquely keyed Exception details to the Application EventLog.
        /// </summary>
        /// <param name="type">Type requiring the logging</param>
        /// <param name="key"></param>
        /// <param name="ex">the exception being reported</param>
        /// <returns>true when message written succesfully</returns>
        public static bool LogExceptionOnce(Type type, string key, Exception ex)
        {
            return LogExceptionOnce((object)type, key, ex, null);
        }

        /// <summary>
        /// Writes a uniquely keyed Exception details to the Application EventLog.
        /// </summary>
        /// <param name="raisingObject">object of interest</param>
        /// <param name="key"></param>
        /// <param name="ex">the exception being reported</param>
        /// <returns>true when message written succesfully</returns>
        public static bool LogExceptionOnce(object raisingObject, string key, Exception ex)
        {
            return LogExceptionOnce(raisingObject, key, ex, null);
        }

        /// <summary>
        /// Writes a uniquely keyed Exception details to the Application EventLog.
        /// </summary>
        /// <param name="type">Type requiring the logging</param>
        /// <param name="key"></param>
        /// <param name="ex">the exception being reported</param>
        /// <param name="message">Additional information describing the exception</param>
        /// <returns>true when message written succesfully</returns>
        public static bool LogExceptionOnce(Type type, string key, Exception ex, string message)
        {
            return LogExceptionOnce((object)type, key, ex, message);
        }

        /// <summary>
        /// Writes a uniquely keyed Exception details to the Application EventLog.
        /// </summary>
        /// <param name="raisingObject">Class instance requiring the logging</param>
        /// <param name="key"></param>
        /// <param name="ex">the exception being reported</param>
        /// <param name="message">Additional information describing the exception</param>
        /// <returns>true when message written succesfully</returns>
        public static bool LogExceptionOnce(object raisingObject, string key, Exception ex, string message)
        {
            bool result = false;
            // A null raisingObject or ex throws NullReferenceException here or when the log line
            // is built.
            if (GetLogCount(raisingObject.GetHashCode(), key) < 1)
            {
                string name;
                if (raisingObject is Type)
                {
                    name = (raisingObject as Type).Name;
                }
                else
                {
                    name = raisingObject.GetType().Name;
                }
                string logLine;
                if (String.IsNullOrEmpty(message))
                {
                    // The line uses \r\n breaks so that each field shows on its own line in Event
                    // Viewer.
                    logLine = String.Format("Exception in {0}\r\nException Key: {1}\r\nException Message: {2}\r\nException Target: {3}\r\nException TraceStack: {4}",
                        raisingObject.ToString(), key, ex.Message, ex.TargetSite, ex.StackTrace);
                }
                else
                {
                    logLine = String.Format("{0}\r\nException in {1}\r\nException Key: {2}\r\nException Message: {3}\r\nException Target: {4}\r\nException TraceStack: {5}",
                        message, raisingObject.ToString(), key, ex.Message, ex.TargetSite, ex.StackTrace);
                }
                WriteApplicationLog(name, logLine, EventLogEntryType.Error);
                IncrementLogCount(raisingObject.GetHashCode(), key);
                result = true;
            }

            return result;
        }

        /// <summary>
        /// Writes a uniquely keyed messageto the Application EventLog.
        /// </summary>
        /// <param name="raisingObject">class of interest</param>
        /// <param name="key"></param>
        /// <param name="message"></param>
        /// <returns>true when message written succesfully</returns>
        public static bool LogInfoOnce(object raisingObject, string key, string message)
        {
            bool result = false;
            if (GetLogCount(raisingObject.GetHashCode(), key) < 1)
            {
                string name;
                if (raisingObject is Type)
                {
                    name = (raisingObject as Type).Name;
                }
                else
                {
                    name = raisingObject.GetType().Name;
                }
                WriteApplicationLog(name, message, EventLogEntryType.Information);
                IncrementLogCount(raisingObject.GetHashCode(), key);
                result = true;
            }

            return result;
        }

        /// <summary>
        /// Writes a uniquely keyed messageto the Application EventLog.
        /// </summary>
        /// <param name="type">Type of interest</param>
        /// <param name="key"></param>
        /// <param name="message"></param>
        /// <returns>true when message written succesfully</returns>
        public static bool LogInfoOnce(Type type, string key, string message)
        {
            return LogInfoOnce((object)type, key, message);
        }

        /// <summary>
        /// Writes a uniquely keyed messageto the Application EventLog.
        /// </summary>
        /// <param name="raisingObject"></param>
        /// <param name="key"></param>
        /// <param name="message"></param>
        /// <returns>true when message written succesfully</returns>
        public static bool LogWarningOnce(object raisingObject, string key, string message)
        {
            bool result = false;
            if (GetLogCount(raisingObject.GetHashCode(), key) < 1)
            {
                string name;
                if (raisingObject is Type)
                {
                    name = (raisingObject as Type).Name;
                }
                else
                {
                    name = raisingObject.GetType().Name;
                }
                WriteApplicationLog(name, message, EventLogEntryType.Warning);
                IncrementLogCount(raisingObject.GetHashCode(), key);
                result = true;
            }

            return result;
        }

        /// <summary>
        /// Writes a uniquely keyed messageto the Application EventLog.
        /// </summary>
        /// <param name="type"></param>
        /// <param name="key"></param>
        /// <param name="message"></param>
        /// <returns>true when message written succesfully</returns>
        public static bool LogWarningOnce(Type type, string key, string message)
        {
            return LogWarningOnce((object)type, key, message);
        }

        private static Dictionary<string, int> GetObjectLogCountList(int hashCode)
        {
            Dictionary<string, int> result = null;
            if (m_ApplicationLogCounts.ContainsKey(hashCode))
            {
                result = m_ApplicationLogCounts[hashCode];
            }
            return result;
        }

        private static int GetLogCount(int hashCode, string key)
        {
            int result = 0;
            Dictionary<string, int> list = GetObjectLogCountList(hashCode);
            if (list != null && list.ContainsKey(key))
            {
                result = list[key];
            }
            return result;
        }

        /// <summary>
        /// Returns the new count, for example 1 on the first call for a key; the callers shown
        /// ignore it.
        /// </summary>
        private static int IncrementLogCount(int hashCode, string key)
        {
            int result = 0;
            Dictionary<string, int> list = GetObjectLogCountList(hashCode);
            if (list != null)
            {
                if (list.ContainsKey(key))
                {
                    list[key] += 1;
                    result = list[key];
                }
                else
                {
                    list.Add(key, 1);
                    result = 1;
                }
            }
            else
            {
                list = new Dictionary<string, int>();
                list.Add(key, 1);
                m_ApplicationLogCounts.Add(hashCode, list);
                result = 1;
            }
            return result;
        }

        /// <summary>
        /// Write an event log message to the local system Event Log (Application).
        /// </summary>
        /// <param name="eventSource"></param>
        /// <param name="message"></param>
        /// <param name="entryType"></param>
        private static void WriteApplicationLog(
            string eventSource,
            string message,
            EventLogEntryType entryType)
        {
            try
            {
                // The source name is the short type name, so classes with the same name in
                // different namespaces share one source.
                if (EventLog.SourceExists(eventSource))
                {
                    string eventLogName = EventLog.LogNameFromSourceName(eventSource, EventLogMachineName);
                    if (eventLogName != EventLogNameApplication)
                    {
                        // A source bound to another log is moved to Application before writing.
                        EventLog.DeleteEventSource(eventSource, EventLogMachineName);
                        EventLog.CreateEventSource(eventSource, EventLogNameApplication, EventLogMachineName);
                    }
                }
                else
                {
                    EventLog.CreateEventSource(eventSource, EventLogNameApplication, EventLogMachineName);
                }
                EventLog.WriteEntry(eventSource, message, entryType);
            }
            catch (Exception )
            {
            }
        }
    }
}
