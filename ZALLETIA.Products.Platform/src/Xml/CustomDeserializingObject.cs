using System;
using System.IO;
using System.Reflection;
using System.Xml;

namespace ZALLETIA.Products.Platform.Xml
{
    /// <summary>
    /// Represents an serializable object that provide custom deserialization of XML data.
    /// </summary>
    public abstract class CustomDeserializingObject
    {
        #region Class Constructor

        /// <summary>
        /// Initializes a new instance of the CustomDeserializingObject class.
        /// </summary>
        protected CustomDeserializingObject()
        {
            // With DeserializeNever, Deserialize() does nothing even if an XmlNode is set later.
            this.DeserializingMode = CustomDeserializingMode.DeserializeNever;
        }

        /// <summary>
        /// Initializes a new instance of the CustomDeserializingObject class with the specified deserializing mode.
        /// </summary>
        /// <param name="deserializingMode">The deserializing mode.</param>
        protected CustomDeserializingObject(CustomDeserializingMode deserializingMode)
        {
            this.DeserializingMode = deserializingMode;
        }

        /// <summary>
        /// Initializes a new instance of the CustomDeserializingObject class with the specified XmlNode and deserializing mode.
        /// </summary>
        /// <param name="xmlNode">The XmlNode to deserialize.</param>
        /// <param name="deserializingMode">The deserializing mode.</param>
        protected CustomDeserializingObject(XmlNode xmlNode, CustomDeserializingMode deserializingMode)
        {
            if (xmlNode == null)
            {
                throw new System.ArgumentNullException("xmlNode", "xmlNode is a null reference");
            }

            this.XmlNode = xmlNode;
            this.DeserializingMode = deserializingMode;

            // DeserializeOnCreate runs Deserialize from the base constructor, before derived
            // constructors run, so derived fields set there are not yet initialised.
            if (this.DeserializingMode == CustomDeserializingMode.DeserializeOnCreate) { this.Deserialize(); }
        }

        /// <summary>
        /// Initializes a new instance of the CustomDeserializingObject class with the specified filepath and deserializing mode.
        /// </summary>
        /// <param name="filePath">The source can be either a physical filename or a network URL.</param>
        /// <param name="deserializingMode">The deserializing mode.</param>
        protected CustomDeserializingObject(string filePath, CustomDeserializingMode deserializingMode)
        {
            if (string.IsNullOrEmpty(filePath))
            {
                throw new System.ArgumentNullException("filePath", "filePath is empty or a null reference");
            }

            this.DeserializingMode = deserializingMode;

            // The document is loaded before the mode check so XmlNode is set whatever the mode.
            this.LoadXml(filePath);
            if (this.DeserializingMode == CustomDeserializingMode.DeserializeOnCreate) { this.Deserialize(); }
        }
        #endregion

        #region Variables Declaration

        private bool m_HasDeserialized;
        private System.Xml.XmlNode m_XmlNode;
        
        private CustomDeserializingMode m_DeserializingMode;
        private System.Collections.Generic.Dictionary<string, System.Reflection.PropertyInfo> m_SerializingIndex;
        #endregion

        public bool HasDeserialized
        {
            get { return this.m_HasDeserialized; }
            protected set { this.m_HasDeserialized = value; }
        }

        /// <summary>
        /// The powered XML node of this object.
        /// </summary>
        protected XmlNode XmlNode
        {
            get { return this.m_XmlNode; }
            set { this.m_XmlNode = value; }
        }
        /// <summary>
        /// Specifies the CustomDeserializingMode of this object.
        /// </summary>
        protected CustomDeserializingMode DeserializingMode
        {
            get { return this.m_DeserializingMode; }
            private set { this.m_DeserializingMode = value; }
        }
        /// <summary>
        /// Specifies the CustomSerializeProperty index built up from the object's properties.
        /// </summary>
        protected virtual System.Collections.Generic.Dictionary<string, System.Reflection.PropertyInfo> SerializingIndex
        {
            get
            {
                if (this.m_SerializingIndex == null)
                {
                    this.m_SerializingIndex = this.BuildSerializingIndex();
                }
                return this.m_SerializingIndex;
            }
        }

        /// <summary>
        /// Opens an XML document at the specified file.
        /// </summary>
        /// <param name="filePath">The source can be either a physical filename or a network URL.</param>
        /// <exception cref="System.Xml.XmlException">An exception occurred while parsing the document.</exception>
        /// <exception cref="System.IO.FileNotFoundException">The specified file cannot be found.</exception>
        protected virtual void LoadXml(string filePath)
        {
            XmlDocument document = new XmlDocument();
            // A null resolver stops external entities and DTDs from being fetched while loading.
            document.XmlResolver = null;
            document.Load(filePath);

            this.XmlNode = document.DocumentElement;
        }

        /// <summary>
        /// Initialise the Deserialization of the XmlNode.
        /// </summary>
        protected virtual void Deserialize()
        {
            // Runs only once; HasDeserialized stops repeated calls from applying the node again.
            if (this.XmlNode != null && !this.HasDeserialized && this.DeserializingMode != CustomDeserializingMode.DeserializeNever)
            {
                // Attributes are handled before child nodes, so a child node mapped to the same
                // property as an attribute wins.
                if (this.XmlNode.Attributes != null)
                {
                    foreach (XmlAttribute attribute in this.XmlNode.Attributes)
                    {
                        this.Deserialize(attribute);
                    }
                }

                if (this.XmlNode.ChildNodes != null)
                {
                    foreach (XmlNode childNode in this.XmlNode.ChildNodes)
                    {
                        this.Deserialize(childNode);
                    }
                }

                this.HasDeserialized = true;
            }
        }

        /// <summary>
        /// Deserialize a var XML attribute to be used in the instance properties.
        /// </summary>
        /// <param name="xmlAttribute">The XmlAttribure to Deserialize</param>
        protected virtual void Deserialize(XmlAttribute xmlAttribute)
        { }

        /// <summary>
        /// Deserialize a child XML node of the instance XML node to be used in the instance properties.
        /// </summary>
        /// <param name="childNode">The child XmlNode to Deserialize.</param>
        /// <exception cref="System.FormatException">The type of the mapped property is not recognised.</exception>
        protected virtual void Deserialize(XmlNode childNode)
        {
            System.Reflection.PropertyInfo propertyInfo = null;
            // A child element with no matching property is skipped.
            this.SerializingIndex.TryGetValue(childNode.Name, out propertyInfo);

            if (propertyInfo != null)
            {
                if (propertyInfo.PropertyType == typeof(string))
                {
                    // Text is trimmed for every type except enums, which are parsed as-is and
                    // case-insensitively.
                    propertyInfo.SetValue(this, childNode.InnerText.Trim(), null);
                }
                else if (propertyInfo.PropertyType == typeof(bool))
                {
                    propertyInfo.SetValue(this, Convert.ToBoolean(childNode.InnerText.Trim()), null);
                }
                else if (propertyInfo.PropertyType == typeof(byte))
                {
                    propertyInfo.SetValue(this, XmlConvert.ToByte(childNode.InnerText.Trim()), null);
                }
                else if (propertyInfo.PropertyType == typeof(char))
                {
                    propertyInfo.SetValue(this, XmlConvert.ToChar(childNode.InnerText.Trim()), null);
                }
                else if (propertyInfo.PropertyType == typeof(System.DateTime))
                {
                    // Dates are converted to local time, so a value with a UTC offset is shifted
                    // to the machine's time zone.
                    propertyInfo.SetValue(this, XmlConvert.ToDateTime(childNode.InnerText.Trim(), XmlDateTimeSerializationMode.Local), null);
                }
                else if (propertyInfo.PropertyType == typeof(decimal))
                {
                    propertyInfo.SetValue(this, XmlConvert.ToDecimal(childNode.InnerText.Trim()), null);
                }
                else if (propertyInfo.PropertyType == typeof(double))
                {
                    propertyInfo.SetValue(this, XmlConvert.ToDouble(childNode.InnerText.Trim()), null);
                }
                else if (propertyInfo.PropertyType == typeof(System.Guid))
                {
                    propertyInfo.SetValue(this, System.Xml.XmlConvert.ToGuid(childNode.InnerText.Trim()), null);
                }
                else if (propertyInfo.PropertyType == typeof(short))
                {
                    propertyInfo.SetValue(this, XmlConvert.ToInt16(childNode.InnerText.Trim()), null);
                }
                else if (propertyInfo.PropertyType == typeof(int))
                {
                    propertyInfo.SetValue(this, XmlConvert.ToInt32(childNode.InnerText.Trim()), null);
                }
                else if (propertyInfo.PropertyType == typeof(long))
                {
                    propertyInfo.SetValue(this, XmlConvert.ToInt64(childNode.InnerText.Trim()), null);
                }
                else if (propertyInfo.PropertyType == typeof(sbyte))
                {
                    propertyInfo.SetValue(this, XmlConvert.ToSByte(childNode.InnerText.Trim()), null);
                }
                else if (propertyInfo.PropertyType == typeof(float))
                {
                    propertyInfo.SetValue(this, XmlConvert.ToSingle(childNode.InnerText.Trim()), null);
                }
                else if (propertyInfo.PropertyType == typeof(System.TimeSpan))
                {
                    propertyInfo.SetValue(this, XmlConvert.ToTimeSpan(childNode.InnerText.Trim()), null);
                }
                else if (propertyInfo.PropertyType == typeof(ushort))
                {
                    propertyInfo.SetValue(this, XmlConvert.ToUInt16(childNode.InnerText.Trim()), null);
                }
                else if (propertyInfo.PropertyType == typeof(uint))
                {
                    propertyInfo.SetValue(this, XmlConvert.ToUInt32(childNode.InnerText.Trim()), null);
                }
                else if (propertyInfo.PropertyType == typeof(ulong))
                {
                    propertyInfo.SetValue(this, XmlConvert.ToUInt64(childNode.InnerText.Trim()), null);
                }
                else if (propertyInfo.PropertyType.IsEnum)
                {
                    // Enum.Parse also accepts numeric text and comma-separated flag names.
                    propertyInfo.SetValue(this, Enum.Parse(propertyInfo.PropertyType, childNode.InnerText, true), null);
                }
                else
                {
                    // Properties of any type not listed above throw as soon as a matching element
                    // is found.
                    throw new System.FormatException("Unable to cast into property: " + propertyInfo.Name + " type not recognised");
                }
            }
        }

        /// <summary>
        /// Uses the CustomSerialiseAttribute to build an index of automatically deserializeable properties.
        /// </summary>
        /// <returns>A dictionary containing all deserializeable properties.</returns>
        private System.Collections.Generic.Dictionary<string, System.Reflection.PropertyInfo> BuildSerializingIndex()
        {
            System.Collections.Generic.Dictionary<string, System.Reflection.PropertyInfo> propertiesToSerialise = new System.Collections.Generic.Dictionary<string, System.Reflection.PropertyInfo>();

            // Only public instance properties are indexed, since GetProperties is called with no
            // binding flags.
            foreach (PropertyInfo propertyInfo in this.GetType().GetProperties())
            {
                object[] attributes = propertyInfo.GetCustomAttributes(typeof(CustomSerializePropertyAttribute), true);

                if (attributes != null && attributes.GetLength(0) > 0)
                {
                    foreach (object attribute in attributes)
                    {
                        CustomSerializePropertyAttribute customSerializeAttribute = attribute as CustomSerializePropertyAttribute;

                        if (customSerializeAttribute != null)
                        {
                            if (string.IsNullOrEmpty(customSerializeAttribute.XmlNodeName))
                            {
                                // The element name defaults to the property name; lookups are
                                // case-sensitive.
                                propertiesToSerialise.Add(propertyInfo.Name, propertyInfo);
                            }
                            else
                            {
                                // Two properties mapped to the same element name make Add throw
                                // ArgumentException while the index is built.
                                propertiesToSerialise.Add(customSerializeAttribute.XmlNodeName, propertyInfo);
                            }
                        }
                    }
                }
            }

            return propertiesToSerialise;
        }
    }
}
