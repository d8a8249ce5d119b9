/*
 * Reads a gzip-compressed OsGml file. Open chains a read-only file stream, a decompressing gzip
 * stream and an XmlTextReader, then advances the reader past the root element. Close shuts the
 * three in reverse order and clears them so Open can run again.
 */
using System;
using System.IO;
using System.Xml;
using ZALLETIA.Products.Platform.OsMasterMap.Osgml;
using System.IO.Compression;

namespace ZALLETIA.Products.Platform.OsMasterMap.Osgml
{
    /// <summary>
    /// Processes an OsGml file with a Gz file path by opening a GZipStream and XmlTextReader.
    /// </summary>
    public class OsgmlSourceGzip : OsgmlSource
    {
        private GZipStream m_GzipStream;

        public OsgmlSourceGzip(string filePath, OsgmlMemberFactory memberFactory) : base(filePath, memberFactory) { }

        public override void Open()
        {
            //Check if the reader is already open
            if ((this.XmlReader != null) || (this.GZipStream != null) || (this.FileStream != null))
            {
                throw new InvalidOperationException("Call to GmlSourceGz.Open when GmlSourceGz is already open.");
            }

            this.FileStream = new FileStream(FilePath, FileMode.Open, FileAccess.Read, FileShare.Read);
            this.GZipStream = new GZipStream(this.FileStream, CompressionMode.Decompress);
            XmlTextReader textReader = new XmlTextReader(this.GZipStream);
            // With no resolver, the reader does not fetch external DTDs or entities.
            textReader.XmlResolver = null;
            this.XmlReader = textReader;

            this.XmlReader.MoveToContent();

            // The loop ends once a read lands at depth one or deeper, or when the stream ends.
            while ((this.XmlReader.Read()) && (this.XmlReader.Depth < 1))
            {
                this.XmlReader.Read();
            }
        }

        public override void Close()
        {
            this.XmlReader.Close();
            this.XmlReader = null;

            this.GZipStream.Close();
            this.GZipStream = null;

            this.FileStream.Close();
            this.FileStream = null;
        }

        protected GZipStream GZipStream
        {
            get { return m_GzipStream; }
            set { m_GzipStream = value; }
        }

        protected override bool ValidateFileExtension(string filePath)
        {
            // Upper-casing first lets both ".gz" and ".GZ" pass.
            return Path.GetExtension(filePath).ToUpper().EndsWith("GZ");
        }
    }
}
