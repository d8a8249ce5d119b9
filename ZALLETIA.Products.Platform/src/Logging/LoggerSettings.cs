using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Xml;
using ZALLETIA.Products.Platform.Xml;

namespace ZALLETIA.Products.Platform.Logging
{
    /// <summary>
    /// A custom deserializable class providing settings for a named Logger (class defined by name), can be
    /// created by an existing Xml node or created via the constructors.
    /// </summary>
    public class LoggerSettings : CustomDeserializingObject
    {
        private const string AttributeNameName = "name";
        private const string NodeNameLevel = "level";
        private const string AttributeNameValue = "value";
        private const string NodeNameLog = "dorvaraLog";
        private const string AttributeNameRef = "ref";
        private const string AttributeValueLevelAll = "ALL";
        private const string AttributeValueLevelDebug = "DEBUG";
        private const string AttributeValueLevelInfo = "INFO";
        private const string AttributeValueLevelWarn = "WARN";
        private const string AttributeValueLevelError = "ERROR";
        private const string AttributeValueLevelFatal = "FATAL";

        private LogLevel m_Level;
        private string m_Name;
        private ReadOnlyCollection<string> m_NamedLogs;
        private List<string> m_EditableNamedLogs = new List<string>();

        /// <summary>
        /// Default constructor to load the configuration settings from the Xml node provided.
        /// </summary>
        /// <param name="xmlNode">The initialized XmlNode to pass to the CustomDeserializingObject base class</param>
        public LoggerSettings(XmlNode xmlNode)
            : base(xmlNode, CustomDeserializingMode.DeserializeOnCreate)
        {
        }

        /// <summary>
        /// Constructs a settings object from the parameters provided
        /// </summary>
        /// <param name="name">The name of the Assembly to use these settings and thus LogSettings (output) for</param>
        /// <param name="level">The minimum level for output of messages</param>
        /// <param name="namedLogs">A List of LogSettings names to output messages to.</param>
        public LoggerSettings(string name, LogLevel level, List<string> namedLogs)
        {
            // The list and params constructors copy the names into the editable list, so later
            // changes to the caller's list have no effect.
            m_Name = name;
            m_Level = level;
            // A null list makes AddRange throw ArgumentNullException.
            m_EditableNamedLogs.AddRange(namedLogs);
        }

        /// <summary>
        /// Constructs a settings object from the parameters provided
        /// </summary>
        /// <param name="name">The name of the Assembly to use these settings and thus LogSettings (output) for</param>
        /// <param name="level">The minimum level for output of messages</param>
        /// <param name="namedLogsParams">LogSettings names to output messages to.</param>
        public LoggerSettings(string name, LogLevel level, params string[] namedLogsParams)
        {
            m_Name = name;
            m_Level = level;
            m_EditableNamedLogs.AddRange(namedLogsParams);
        }

        /// <summary>
        /// The minimum logging level to report
        /// </summary>
        public LogLevel Level
        {
            get { return m_Level; }
            set { m_Level = value; }
        }

        /// <summary>
        /// The class specifier these settings relate to. This can be any string and would generally be
        /// implemented as the name of the class using the logging via System.Reflection calls.  This will be
        /// used for filtering messages reported to log destinations.
        /// </summary>
        public string Name
        {
            get { return m_Name; }
            set { m_Name = value; }
        }

        /// <summary>
        /// A collection of string defining LogSettings entries to output messages to.
        /// See <see cref="LogSettings.Name"/> for more details.
        /// </summary>
        public ReadOnlyCollection<string> NamedLogs
        {
            get
            {
                if (m_NamedLogs == null)
                {
                    // The read-only wrapper is a view over the editable list, so names added
                    // afterwards during deserialization still appear through it.
                    m_NamedLogs = new ReadOnlyCollection<string>(m_EditableNamedLogs);
                }

                return m_NamedLogs;
            }
        }

        /// <summary>
        /// Protected implementation called by the CustomDeserializingObject Deserialize function.
        /// </summary>
        /// <param name="xmlAttribute"></param>
        protected override void Deserialize(XmlAttribute xmlAttribute)
        {
            // Only the "name" attribute is read; other attributes on the logger element are
            // ignored.
            if (xmlAttribute.Name == AttributeNameName)
            {
                Name = xmlAttribute.Value;
            }
        }

        /// <summary>
        /// Protected implementation called by the CustomDeserializingObject Deserialize function.
        /// </summary>
        /// <param name="childNode"></param>
        protected override void Deserialize(XmlNode childNode)
        {
            switch (childNode.Name)
            {
                case NodeNameLevel:
                    {
                        XmlAttribute valueAttribute = XmlNodeHelper.GetXmlAttribute(childNode, AttributeNameValue);
                        if (valueAttribute != null)
                        {
                            // The match ignores case, so "debug" and "Debug" are both accepted.
                            switch (valueAttribute.Value.ToUpper())
                            {
                                // ALL has no level of its own and is treated the same as DEBUG,
                                // the lowest level set here.
                                case AttributeValueLevelAll:
                                case AttributeValueLevelDebug:
                                    {
                                        Level = LogLevel.Debug;
                                        break;
                                    }
                                case AttributeValueLevelInfo:
                                    {
                                        Level = LogLevel.Info;
                                        break;
                                    }
                                case AttributeValueLevelWarn:
                                    {
                                        Level = LogLevel.Warn;
                                        break;
                                    }
                                case AttributeValueLevelError:
                                    {
                                        Level = LogLevel.Error;
                                        break;
                                    }
                                case AttributeValueLevelFatal:
                                    {
                                        Level = LogLevel.Fatal;
                                        break;
                                    }
                                // An unrecognised level value leaves Level at its current value,
                                // which is the enum default when nothing else has set it.
                                default:
                                    {
                                        break;
                                    }
                            }
                        }
                        break;
                    }

                // Each "dorvaraLog" child adds one log reference, so a logger can write to several
                // logs. Duplicate references are kept as they are.
                case NodeNameLog:
                    {
                        XmlAttribute logsAttribute = XmlNodeHelper.GetXmlAttribute(childNode, AttributeNameRef);
                        // A log element without a "ref" attribute is ignored.
                        if (logsAttribute != null)
                        {
                            EditableNamedLogs.Add(logsAttribute.Value);
                        }
                        break;
                    }
            }
        }

        private List<string> EditableNamedLogs
        {
            get { return m_EditableNamedLogs; }
        }
    }
}
