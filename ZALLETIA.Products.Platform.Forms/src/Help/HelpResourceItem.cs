/*
 * Holds help settings for one UI element (help file, topic, context id, and the panel file, source
 * and title), read from XML attributes. The XML constructor reads the given node first and then
 * each ancestor in turn, filling only fields still unset, so the nearest node wins. The config
 * constructor then stores the config's help folder, which the two full-path properties join onto
 * the file names. An item built from a name alone has no folder, so its full-path properties
 * return the file names unchanged.
 */
using System;
using System.Xml;
using System.Windows.Forms;
using System.IO;

namespace ZALLETIA.Products.Platform.Forms.Help
{
    public class HelpResourceItem
    {
        private string helpFile;

        private string helpTopic;

        private int helpContextId;

        private string name;

        private string panelHelpFile;

        private string panelHelpSource;

        private string panelHelpTitle;

        private string helpFileFolder;

        /// <summary>
        /// Marked obsolete with the error flag set, so any compiled call fails; callers must use
        /// the constructor that takes the config.
        /// </summary>
        [Obsolete("Must use the constructor supplying the Connfig", true)]
        internal HelpResourceItem(XmlNode xmlNode)
        {
            LoadPropertiesFromXmlNode(xmlNode, true);
        }

        internal HelpResourceItem(HelpFileConfigBase helpFileConfig, XmlNode xmlNode)
        {
            LoadPropertiesFromXmlNode(xmlNode, true);
            // Set after loading and never read from the XML; HelpFileFullPath and
            // PanelHelpFileFullPath depend on it.
            helpFileFolder = helpFileConfig.HelpFolder;
        }

        /// <summary>
        /// Leaves every other field null or zero, so both full-path properties return null.
        /// </summary>
        internal HelpResourceItem(string nameInit)
        {
            name = nameInit;
        }

        /// <summary>
        /// Returns false for every instance whatever the XML supplied, as do the three Has
        /// properties that follow.
        /// </summary>
        public bool HasHelpTopic
        {
            get
            {
                return false;
            }
        }

        public bool HasHelpContextId
        {
            get
            {
                return false;
            }
        }

        public bool HasPanelHelpTopic
        {
            get
            {
                return false;
            }
        }

        public bool HasPanelHelpContextId
        {
            get
            {
                return false;
            }
        }

        public string HelpFile
        {
            get
            {
                return helpFile;
            }
        }

        public string HelpFileFullPath
        {
            get
            {
                string file = helpFile;

                // Example: folder C:\Help and file app.chm give C:\Help\app.chm. Path.Combine
                // returns a rooted helpFile as is, and a null folder leaves the bare file name.
                if (helpFileFolder != null && helpFile != null)
                {
                    file = Path.Combine(helpFileFolder, helpFile);
                }

                return file;
            }
        }

        public string HelpTopic
        {
            get
            {
                return helpTopic;
            }
        }

        public int HelpContextId
        {
            get
            {
                return helpContextId;
            }
        }

        public string Name
        {
            get
            {
                return name;
            }

            set
            {
                name = value;
            }
        }

        /// <summary>
        /// Follows the Windows Forms ShouldSerialize-plus-property-name convention; returning true
        /// always asks for Name to be persisted.
        /// </summary>
        public bool ShouldSerializeName()
        {
            return true;
        }

        /// <summary>
        /// Gets or sets the control’s help panel title.
        /// </summary>
        /// <value>
        /// The string displayed on the titlebar of the help panel control’s tooltip
        /// </value>
        public string PanelHelpTitle
        {
            get
            {
                return panelHelpTitle;
            }
            set
            {
                this.panelHelpTitle = value;
            }
        }

        public string PanelHelpFile
        {
            get
            {
                return panelHelpFile;
            }
        }

        public string PanelHelpFileFullPath
        {
            get
            {
                // Starts from the main help file, not the panel file. When the folder or
                // PanelHelpFile is null, the result is HelpFile unchanged; only when both are set
                // is the panel file joined onto the folder.
                string file = helpFile;

                if (helpFileFolder != null && PanelHelpFile != null)
                {
                    file = Path.Combine(helpFileFolder, PanelHelpFile);
                }

                return file;
            }
        }



        public string PanelHelpSource
        {
            get
            {
                return panelHelpSource;
            }
        }

        public override string ToString()
        {
            return Name;
        }

        /// <summary>
        /// Attribute names match case-sensitively. Example: starting at item in &lt;section
        /// helpfile="a.chm"&gt;&lt;item name="x" helpfile="b.chm"/&gt;&lt;/section&gt;, name
        /// becomes x and helpFile becomes b.chm, and section's helpfile is ignored.
        /// </summary>
        private void LoadPropertiesFromXmlNode(XmlNode xmlNode, bool recurseParent)
        {
            if (xmlNode != null && xmlNode.Attributes != null)
            {
                foreach (XmlAttribute xa in xmlNode.Attributes)
                {
                    if (name == null || name.Length < 0)
                    {
                        if (xa.Name == "name")
                        {
                            name = xa.Value;
                        }
                    }

                    if (helpFile == null || helpFile.Length < 0)
                    {
                        if (xa.Name == "helpfile")
                        {
                            helpFile = xa.Value;
                        }
                    }

                    if (helpTopic == null || helpTopic.Length < 0)
                    {
                        if (xa.Name == "helptopic")
                        {
                            helpTopic = xa.Value;
                        }
                    }

                    if (helpContextId < 1)
                    {
                        if (xa.Name == "helpcontextid")
                        {
                            // A value that Int32.Parse rejects is ignored and leaves the id at 0,
                            // so an ancestor may still supply it; a parsed value of zero or below
                            // stays below 1 and can be replaced the same way.
                            try
                            {
                                helpContextId = Int32.Parse(xa.Value);
                            }
                            catch
                            {
                            }
                        }
                    }

                    if (panelHelpFile == null || panelHelpFile.Length < 0)
                    {
                        if (xa.Name == "helppanelfile")
                        {
                            panelHelpFile = xa.Value;
                        }
                    }

                    if (panelHelpSource == null || panelHelpSource.Length < 0)
                    {
                        if (xa.Name == "helppanelsource")
                        {
                            panelHelpSource = xa.Value;
                        }
                    }

                    if (panelHelpTitle == null || panelHelpTitle.Length < 0)
                    {
                        if (xa.Name == "helppaneltitle")
                        {
                            panelHelpTitle = xa.Value;
                        }
                    }
                }
                // The walk ends at a node with no parent or one whose Attributes is null, such as
                // the XmlDocument itself.
                if (xmlNode.ParentNode != null)
                {
                    if (recurseParent)
                    {
                        LoadPropertiesFromXmlNode(xmlNode.ParentNode, true);
                    }
                }
            }
        }
    }
}
