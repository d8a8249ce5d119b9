using System;
using System.IO;
using System.Xml;

namespace ZALLETIA.Products.Platform.OsMasterMap.Osgml
{
    /// <summary>
    /// A source of OS MasterMap GML members. A subclass opens the file and positions the
    /// <see cref="XmlReader"/> below the root element; <see cref="ReadNextMember"/> then hands each
    /// member node to the <see cref="OsgmlMemberFactory"/>.
    /// </summary>
    public abstract class OsgmlSource
    {
        private string m_FilePath;
        private OsgmlMemberFactory m_MemberFactory;
        private XmlReader m_XmlReader;
        private FileStream m_FileStream;

        protected OsgmlSource(string filePath, OsgmlMemberFactory memberFactory)
        {
            if (string.IsNullOrEmpty(filePath))
            {
                throw new ArgumentNullException("filePath");
            }
            if (memberFactory == null)
            {
                throw new ArgumentNullException("memberFactory");
            }
            if (!ValidateFileExtension(filePath))
            {
                throw new ArgumentException("The file extension of " + filePath + " is not valid for " + GetType().Name, "filePath");
            }

            m_FilePath = filePath;
            m_MemberFactory = memberFactory;
        }

        public string FilePath
        {
            get { return m_FilePath; }
        }

        public OsgmlMemberFactory MemberFactory
        {
            get { return m_MemberFactory; }
        }

        protected XmlReader XmlReader
        {
            get { return m_XmlReader; }
            set { m_XmlReader = value; }
        }

        protected FileStream FileStream
        {
            get { return m_FileStream; }
            set { m_FileStream = value; }
        }

        public abstract void Open();

        public abstract void Close();

        protected virtual bool ValidateFileExtension(string filePath)
        {
            return true;
        }

        /// <summary>
        /// Reads on to the next member element (a child of the root) that the factory accepts.
        /// </summary>
        /// <returns>The member, or null at the end of the file.</returns>
        public virtual OsgmlMember ReadNextMember()
        {
            if (XmlReader == null)
            {
                throw new InvalidOperationException("Call to ReadNextMember when the source is not open.");
            }

            while (!XmlReader.EOF)
            {
                if (XmlReader.NodeType == XmlNodeType.Element && XmlReader.Depth == 1)
                {
                    string name = XmlReader.Name;
                    // ReadOuterXml moves the reader past the member.
                    OsgmlMember member = MemberFactory.Create(name, XmlReader.ReadOuterXml());
                    if (member != null)
                    {
                        return member;
                    }
                }
                else
                {
                    XmlReader.Read();
                }
            }
            return null;
        }
    }
}
