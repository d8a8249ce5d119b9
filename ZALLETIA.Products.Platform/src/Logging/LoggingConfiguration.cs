using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using ZALLETIA.Products.Platform.Xml;

namespace ZALLETIA.Products.Platform.Logging
{
    /// <summary>
    /// A custom deserializable Log configuration class, can be created by an existing Xml node or loaded from file,
    /// or created via the constructor.
    /// <para>Includes functionality to retrieve Logger and Log configurations by name</para>
    /// </summary>
    public class LoggingConfiguration : CustomDeserializingObject
    {
        private const string NodeNameLog = "dorvaraLog";
        private const string NodeNameLogger = "logger";
        private string m_ConfigFilePath;
        private Dictionary<string, LogSettings> m_LogSettings = new Dictionary<string, LogSettings>();
        private Dictionary<string, LoggerSettings> m_LoggerSettings = new Dictionary<string, LoggerSettings>();

        /// <summary>
        /// Default constructor to load the configuration settings from the config file provided.
        /// </summary>
        /// <param name="configFilePath"></param>
        /// <exception cref="ArgumentNullException">if the parameter is a null reference</exception>
        public LoggingConfiguration(string configFilePath)
            : base(configFilePath, CustomDeserializingMode.DeserializeOnCreate)
        {
            // The check runs after the base constructor has already deserialized the file, so a
            // null or empty path reaches the base class before this exception is thrown.
            if (String.IsNullOrEmpty(configFilePath))
            {
                throw new ArgumentNullException("configFilePath", "configFilePath is empty or a null reference");
            }

            ConfigFilePath = configFilePath;
        }

        /// <summary>
        /// Added to allow creation of a default memory based configuration.
        /// </summary>
        /// <param name="loggerSettings"></param>
        /// <param name="logSettingsParams"></param>
        public LoggingConfiguration(LoggerSettings loggerSettings, params LogSettings[] logSettingsParams)
        {
            // Duplicate logger or log names throw ArgumentException from Dictionary.Add, and a
            // null name throws ArgumentNullException.
            m_LoggerSettings.Add(loggerSettings.Name, loggerSettings);
            foreach (LogSettings logSettings in logSettingsParams)
            {
                m_LogSettings.Add(logSettings.Name, logSettings);
            }
        }

        /// <summary>
        /// The configuration File path.  Required to resolved named logs relative to a path.
        /// </summary>
        public virtual string ConfigFilePath
        {
            get
            {
                return m_ConfigFilePath;
            }
            protected internal set
            {
                // An empty or null value is accepted without a check, which leaves
                // HasConfigFilePath false.
                if (!String.IsNullOrEmpty(value) && !File.Exists(value))
                {
                    throw new FileNotFoundException("Required Logging Config file not found", value);
                }

                m_ConfigFilePath = value;
            }
        }

        public bool HasConfigFilePath
        {
            get
            {
                bool result = (!String.IsNullOrEmpty(m_ConfigFilePath));
                return result;
            }
        }

        /// <summary>
        /// A function to establish if a LoggerSettings object with the name requested exists.
        /// </summary>
        /// <param name="loggerName">The name of the logger settings that should be found</param>
        /// <returns>true if a LoggerSettings object exists for the name provided</returns>
        /// <exception cref="ArgumentNullException">if the parameter is a null reference or empty</exception>
        public virtual bool ContainsLoggerSettings(string loggerName)
        {
            if (String.IsNullOrEmpty(loggerName))
            {
                throw new ArgumentNullException("loggerName", "required loggerName is null or empty");
            }

            // Lookups are case-sensitive, matching the ordinal key comparison of the default
            // dictionary.
            bool result = LoggerConfigurations.ContainsKey(loggerName);
            return result;
        }

        /// <summary>
        /// A function to establish if a LogSettings object with the name requested exists.
        /// </summary>
        /// <param name="logName">The name of the log settings that should be found</param>
        /// <returns>true if a LogSettings object exists for the name provided</returns>
        /// <exception cref="ArgumentNullException">if the parameter is a null reference or empty</exception>
        public virtual bool ContainsLogSettings(string logName)
        {
            if (String.IsNullOrEmpty(logName))
            {
                throw new ArgumentNullException("logName", "required logName is null or empty");
            }

            bool result = LogConfigurations.ContainsKey(logName);
            return result;
        }

        /// <summary>
        /// Returns the requested LoggerSettings
        /// </summary>
        /// <param name="loggerName">the requested logger's name</param>
        /// <returns>the named LoggerSettings or null</returns>
        /// <exception cref="ArgumentNullException">if the parameter is a null reference or empty</exception>
        public LoggerSettings GetLoggerSettings(string loggerName)
        {
            if (String.IsNullOrEmpty(loggerName))
            {
                throw new ArgumentNullException("loggerName", "required loggerName is null or empty");
            }

            LoggerSettings result = null;
            // The name is checked twice, once here and once inside ContainsLoggerSettings, so a
            // subclass that overrides ContainsLoggerSettings controls what is returned.
            if (ContainsLoggerSettings(loggerName))
            {
                result = m_LoggerSettings[loggerName];
            }
            return result;
        }

        /// <summary>
        /// Returns the requested LogSettings
        /// </summary>
        /// <param name="logName">the requested log's name</param>
        /// <returns>the named LogSettings or null</returns>
        /// <exception cref="ArgumentNullException">if the parameter is a null reference or empty</exception>
        public LogSettings GetLogSettings(string logName)
        {
            if (String.IsNullOrEmpty(logName))
            {
                throw new ArgumentNullException("logName", "required logName is null or empty");
            }

            LogSettings result = null;
            // Returns null rather than throwing when the name is not configured.
            if (ContainsLogSettings(logName))
            {
                result = m_LogSettings[logName];
            }
            return result;
        }

        /// <summary>
        /// Protected implementation called by the CustomDeserializingObject Deserialize method.
        /// </summary>
        /// <param name="childNode"></param>
        protected override void Deserialize(XmlNode childNode)
        {
            switch (childNode.Name)
            {
                case NodeNameLog:
                    {
                        //Store the Configfile path from the received node
                        ConfigFilePath = new Uri(childNode.OwnerDocument.BaseURI).LocalPath;

                        // The config path is passed so that LogSettings can resolve its output
                        // relative to the configuration file.
                        LogSettings logSettings = new LogSettings(childNode, ConfigFilePath);
                        // A repeated log name in the file makes Add throw, which stops
                        // deserialization.
                        LogConfigurations.Add(logSettings.Name, logSettings);
                        break;
                    }
                case NodeNameLogger:
                    {
                        LoggerSettings loggerConfig = new LoggerSettings(childNode);
                        // A repeated logger name throws in the same way as a repeated log name.
                        LoggerConfigurations.Add(loggerConfig.Name, loggerConfig);
                        break;
                    }
            }
        }

        protected Dictionary<string, LogSettings> LogConfigurations
        {
            get { return m_LogSettings; }
        }

        protected Dictionary<string, LoggerSettings> LoggerConfigurations
        {
            get { return m_LoggerSettings; }
        }
    }
}
