using System;
using System.IO;
using System.Xml;
using ZALLETIA.Products.Platform.Xml;
using ZALLETIA.Products.Platform.IO;

namespace ZALLETIA.Products.Platform.Logging
{
    /// <summary>
    /// LogSettings are used to describe various methods that logs can be written to.
    /// </summary>
    /// <remarks >
    /// The collection of LogSettings are stored outside of dorvaraLogManager and are shared between dorvaraLogManager instances, allowing log pooling and sharing of logging resources.
    /// </remarks>
    public class LogSettings : CustomDeserializingObject
    {
        // XML Nodes/Attributes/Attributes Values
        private const string AttributeNameName                 = "name";
        private const string AttributeNameType                 = "type";
        private const string NodeNameLayout                    = "layout";
        private const string NodeNameConversionPattern         = "conversionPattern";
        private const string NodeNameParam                     = "param";
        private const string AttributeNameValue                = "value";
        private const string AttributeValueFile                = "File";
        private const string AttributeValueAppendToFile        = "AppendToFile";
        private const string TypeConsoleAppender               = "log4net.Appender.ConsoleAppender";
        private const string TypeEventLogAppender              = "log4net.Appender.EventLogAppender";
        private const string TypeFileAppender                  = "log4net.Appender.FileAppender";
        private const string AttributeParamNameConversionPattern = "ConversionPattern";
        private const string AttributeParamNameAppendToFile    = "AppendToFile";
        private const string AttributeParamNameFile            = "File";
        private const string AttributeParamNameSeverity        = "MaximumSeverity";

        /// <summary>
        /// Constructs an instance of LogSettings from the supplied XmlNode and seeds the settings from settings within that node
        /// </summary>        
        /// <param name="xmlNode">XmlNode that contains log settings</param>
        public LogSettings( XmlNode xmlNode ) : base( xmlNode, CustomDeserializingMode.DeserializeOnCreate ) 
        {
        }

        /// <summary>
        /// Resolves a log file path that begins with "..\" against the folder of the configuration
        /// file. Any other relative path is left relative to the process working directory.
        /// </summary>
        public LogSettings( XmlNode xmlNode, string configFilePath ) : base( xmlNode, CustomDeserializingMode.DeserializeOnCreate ) 
        {
            ResolveFilePath( configFilePath );
        }

        private void ResolveFilePath(string configFilePath)
        {
            if( !string.IsNullOrEmpty(LogFilePath) && LogFilePath.StartsWith( @"..\" ) )
            {
                LogFilePath = PathHelper.GetAbsolutePath( LogFilePath, Path.GetDirectoryName( configFilePath )  );
            }
        }

        /// <summary>
        /// Constructs an instance of LogSettings that is populated via the name and type
        /// </summary>
        /// <param name="name">Name of the log file</param>
        /// <param name="type">Type of logging ie: console, event log etc</param>
        public LogSettings(string name, LogType type)
        {
            m_Name  = name;
            m_Type  = type;

            //Not valid for LogType.FileAppender
            if( Type == LogType.FileAppender )
            {
                throw new System.ArgumentException( "LogType.FileAppender is invalid for this constructor as it does not take a filepath", AttributeNameType );
            }
        }

        /// <summary>
        /// Constructs an instance of LogSettings that is populated via the name and logFilePath, this is expected to be a file logger
        /// If LogType is required then the alternate constructor should be used instead.
        /// </summary>
        /// <param name="name">Name of the log file</param>
        /// <param name="logFilePath">Full or Relative path to the log file</param>
        public LogSettings( string name, string logFilePath, bool appendToFile )
        {
            m_Name              = name;
            m_Type              = LogType.FileAppender;
            m_LogFilePath       = logFilePath;
            m_AppendToFile      = appendToFile;
        }

        /// <summary>
        /// Name of the log, this is usually represented within a LoggerSettings as a NamedLog
        /// </summary>
        public string Name
        {
            get { return m_Name; }
            set { m_Name = value; }
        }

        public string ConversionPattern
        {
            get
            {
                return m_ConversionPattern;
            }
            set
            {
                m_ConversionPattern = value;
            }
        }

        private string m_ConversionPattern = null;


        public bool HasConversionPattern
        {
            get
            {
                return !String.IsNullOrEmpty( m_ConversionPattern );
            }
        }

        public LogType Type
        {
            get { return m_Type; }
            set { m_Type = value; }
        }

        public string LogFilePath
        {
            get { return m_LogFilePath; }
            set { m_LogFilePath = value; }
        }

        public bool AppendToFile
        {
            get
            {
                return m_AppendToFile;
            }
            set
            {
                m_AppendToFile = value;
            }
        }

        /// <summary>
        /// MaximumSeverity allows a user to supress certian log messages by making them
        /// </summary>
        public LogLevel MaximumSeverity
        {
            get { return m_MaximumSeverity; }
            private set { m_MaximumSeverity = value; }
        }

        /// <summary>
        /// Deserializes the required LogSetting for the specified node and child node/attribute values. (This can be slow)
        /// </summary>
        /// <param name="xmlAttribute">Attribute that contains a configuration setting</param>        
        protected override void Deserialize(XmlAttribute xmlAttribute)
        {                        
            switch( xmlAttribute.Name )
            {
                case AttributeNameName:
                {
                    Name = xmlAttribute.Value;
                    break;
                }
                case AttributeNameType:
                {
                    switch( xmlAttribute.Value )
                    {
                        case TypeConsoleAppender:
                        {
                            Type = LogType.ConsoleAppender;
                            break;
                        }
                        case TypeEventLogAppender:
                        {
                            Type = LogType.EventLogAppender;
                            break;
                        }
                        case TypeFileAppender:
                        {
                            Type = LogType.FileAppender;
                            break;
                        }
                        default:
                        break;
                    }
                    break;
                }
                default:
                break;
            }
        }

        /// <summary>
        /// Handles appender child nodes. A layout node is recursed into, so its conversionPattern
        /// child is read. A param named ConversionPattern, File, AppendToFile or MaximumSeverity
        /// sets the matching property. When both forms appear, whichever comes later wins.
        /// </summary>
        protected override void Deserialize(XmlNode childNode)
        {
            switch( childNode.Name )
            {
                case NodeNameLayout:
                {
                    if( childNode.HasChildNodes )
                    {
                        foreach( XmlNode node in childNode.ChildNodes )
                        {
                            Deserialize( node );
                        }
                    }
                    break;
                }
                case NodeNameConversionPattern:
                {
                    // log4net.Layout.PatternLayout has a node conversionPattern with the attribute value
                    XmlAttribute xmlAttributeValue = XmlNodeHelper.GetXmlAttribute( childNode, AttributeNameValue );
                    if( xmlAttributeValue != null )
                    {
                        ConversionPattern = xmlAttributeValue.Value;
                    }
                    break;
                }
                case NodeNameParam:
                {
                    // All log4net appenders have param nodes so we have to check the attributes supplied

                    XmlAttribute xmlAttributeName   = XmlNodeHelper.GetXmlAttribute( childNode, AttributeNameName );
                    XmlAttribute xmlAttributeValue  = XmlNodeHelper.GetXmlAttribute( childNode, AttributeNameValue );

                    if( xmlAttributeName != null && xmlAttributeValue != null )
                    {
                        switch( xmlAttributeName.Value )
                        {
                            case AttributeParamNameConversionPattern:
                            {
                                ConversionPattern = xmlAttributeValue.Value;
                                break;
                            }                                
                            case AttributeParamNameFile:
                            {
                                LogFilePath = xmlAttributeValue.Value;
                                break;
                            }                                
                            case AttributeParamNameAppendToFile:
                            {
                                // This throws on any value other than true or false, ignoring
                                // case.
                                AppendToFile = Boolean.Parse( xmlAttributeValue.Value );
                                break;
                            }
                            case AttributeParamNameSeverity:
                            {
                                // Enum.Parse is case-sensitive and throws on an unknown level
                                // name.
                                MaximumSeverity = (LogLevel) Enum.Parse( typeof( LogLevel ), xmlAttributeValue.Value );
                                break;
                            }
                            default:
                            break;
                        }
                    }
                    break;
                }
                default:
                break;
            }
        }

        // Backing fields
        private string m_Name;
        private LogType m_Type;
        private string m_LogFilePath;
        private bool m_AppendToFile;
        /// <summary>
        /// Debug is used as the default so that, unless configured otherwise, a log lets everything
        /// through that its logger passes.
        /// </summary>
        private LogLevel m_MaximumSeverity = LogLevel.Debug;
    }
}
