/*
 * Parses one log line into a severity and message by checking for a leading "Error ", "Info " or
 * "Warning " prefix, compared ordinally so case must match exactly. The prefix and its trailing
 * space are stripped from the message; any other line keeps its full text and is marked Unknown.
 */
using System;

namespace ZALLETIA.Products.Platform.Forms
{
    public class logItem
    {
        public enum LogStyleType
        {
            Unknown,
            Error,
            Info,
            Warning,
        }
        private string logMessage;
        private logItem.LogStyleType logType;

        public string LogMessage
        {
            get { return logMessage; }
        }
        public logItem.LogStyleType LogType
        {
            get { return logType; }
        }

        public logItem(string stringLine) 
        {
            // For example "Error disk full" gives Error with message "disk full", while a bare
            // "Error" lacks the space and falls through to Unknown.
            if (stringLine.StartsWith("Error ", StringComparison.Ordinal))
            {
                logType = LogStyleType.Error;
                logMessage = stringLine.Substring("Error ".Length, stringLine.Length - "Error ".Length);
                return;
            }
            if (stringLine.StartsWith("Info ", StringComparison.Ordinal))
            {
                logType = LogStyleType.Info;
                logMessage = stringLine.Substring("Info ".Length, stringLine.Length - "Info ".Length);
                return;
            }
            if (stringLine.StartsWith("Warning ", StringComparison.Ordinal))
            {
                logType = LogStyleType.Warning;
                logMessage = stringLine.Substring("Warning ".Length, stringLine.Length - "Warning ".Length);
                return;
            }
            logType = LogStyleType.Unknown;
            logMessage = stringLine;
        }
    }
}
