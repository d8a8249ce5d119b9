using System.Xml;

namespace ZALLETIA.Products.Platform.Xml
{
    /// <summary>
    /// Helpers for reading XmlNodes.
    /// </summary>
    public static class XmlNodeHelper
    {
        /// <summary>
        /// Returns the named attribute of the node, or null when the node has no such attribute.
        /// </summary>
        public static XmlAttribute GetXmlAttribute(XmlNode node, string attributeName)
        {
            if (node == null || node.Attributes == null)
            {
                return null;
            }
            return node.Attributes[attributeName];
        }
    }
}
