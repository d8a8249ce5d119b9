/*
 * Appends each formatted message to Settings.LogFilePath, opening and closing the file for every
 * message. Before this instance's first successful write it deletes an existing file unless
 * AppendToFile is set, so a run without appending starts with an empty file. Any exception is
 * swallowed.
 */
using System.IO;

namespace ZALLETIA.Products.Platform.Logging
{
    class FileLogAppender : LogBase
    {
        public FileLogAppender( LogSettings settings )
            : base( settings )
        {
        }

        protected override void LogMessage(string message, LogLevel severity, string loggerName)
        {
            try
            {
                // HasWritten is set only after a successful write, so if the first write fails the
                // deletion is tried again on the next message.
                if (!HasWritten && !Settings.AppendToFile && File.Exists(Settings.LogFilePath))
                {
                    File.Delete(Settings.LogFilePath);
                }

                // The directory is created on demand. A bare file name gives an empty directory
                // name, and the file is then written relative to the current directory.
                string directory = Path.GetDirectoryName(Settings.LogFilePath);
                if (!string.IsNullOrEmpty(directory) && !Directory.Exists(directory))
                {
                    Directory.CreateDirectory(directory);
                }

                // The second argument opens the file in append mode and creates it if it does not
                // exist.
                StreamWriter sw = new StreamWriter(Settings.LogFilePath, true);
                sw.Write(FormatMessage(message, severity, loggerName));
                sw.Close();

                HasWritten = true;
            }
            catch
            {
            }
        }

        private bool HasWritten
        {
            get { return m_HasWritten; }
            set { m_HasWritten = value; }
        }

        private bool m_HasWritten;
    }
}
