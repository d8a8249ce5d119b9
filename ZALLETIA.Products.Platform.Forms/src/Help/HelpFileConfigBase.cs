using System.Xml;

namespace ZALLETIA.Products.Platform.Forms.Help
{
    /// <summary>
    /// Base of a product's help configuration: an XML file whose elements carry a "name" attribute
    /// and the help attributes read by <see cref="HelpResourceItem"/>, and the folder holding the
    /// help files.
    /// </summary>
    public abstract class HelpFileConfigBase
    {
        private XmlDocument m_ConfigDocument;
        private string m_HelpFolder;

        protected HelpFileConfigBase(string configFilePath, string helpFolder)
        {
            m_HelpFolder = helpFolder;
            m_ConfigDocument = new XmlDocument();
            m_ConfigDocument.XmlResolver = null;
            m_ConfigDocument.Load(configFilePath);
        }

        /// <summary>
        /// The folder that holds the help files named in the configuration.
        /// </summary>
        public string HelpFolder
        {
            get { return m_HelpFolder; }
        }

        /// <summary>
        /// Returns the help item for the first element whose name attribute is the given name, or
        /// null when there is none.
        /// </summary>
        public HelpResourceItem GetHelpResourceItem(string name)
        {
            foreach (XmlNode node in m_ConfigDocument.SelectNodes("//*[@name]"))
            {
                if (node.Attributes["name"].Value == name)
                {
                    return new HelpResourceItem(this, node);
                }
            }
            return null;
        }
    }
}
