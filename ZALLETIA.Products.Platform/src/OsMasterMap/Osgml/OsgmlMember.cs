using System.Xml;

namespace ZALLETIA.Products.Platform.OsMasterMap.Osgml
{
    /// <summary>
    /// A record for an OS Master Map GML member node's name and outer XML.
    /// <para>
    /// See <see cref="OsgmlMemberType"/> for more details
    /// </para>
    /// </summary>
    public class OsgmlMember
    {
        public const string TagNameAddressPointMember = "osgb:addressPointMember";
        public const string TagNameBoundaryMember = "osgb:boundaryMember";
        public const string TagNameCartographicMember = "osgb:cartographicMember";
        public const string TagNameNetworkMember = "osgb:networkMember";
        public const string TagNameRoadMember = "osgb:roadMember";
        public const string TagNameRoadInformationMember = "osgb:roadInformationMember";
        public const string TagNameTopographicMember = "osgb:topographicMember";

        private string m_OuterXml;
        private string m_Name;
        private OsgmlMemberType m_MemberType;
        private XmlNode m_XmlNode;

        /// <summary>
        /// Only the factory in this assembly creates members, so each type always comes from a
        /// recognised tag name.
        /// </summary>
        internal OsgmlMember(string name, string outerXml, OsgmlMemberType memberType)
        {
            m_Name = name;
            m_OuterXml = outerXml;
            m_MemberType = memberType;
        }

        /// <summary>
        /// The name of the member
        /// </summary>
        public string Name
        {
            get
            {
                return m_Name;
            }
        }

        /// <summary>
        /// The interpreted type of the member
        /// </summary>
        public OsgmlMemberType MemberType
        {
            get
            {
                return m_MemberType;
            }
        }

        /// <summary>
        /// The xml as defined in the OS GML xsd.
        /// </summary>
        public string OuterXml
        {
            get
            {
                return m_OuterXml;
            }
        }

        /// <summary>
        /// An XmlNode that has been initialized with the OuterXml string.
        /// </summary>
        public XmlNode XmlNode
        {
            get
            {
                if (m_XmlNode == null)
                {
                    // Create a new XmlDocument
                    XmlDocument xDoc = new XmlDocument();
                    // A null resolver stops external entities and DTDs from being fetched while
                    // the fragment is loaded.
                    xDoc.XmlResolver = null;

                    // Load the memeber into the XmlDocument
                    xDoc.LoadXml(this.OuterXml);

                    // Set the Xml Node
                    m_XmlNode = xDoc.FirstChild;
                }
                return m_XmlNode;
            }
        }
    }
}
