using System;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;
using System.Security.Cryptography.Xml;
using System.Xml;

namespace ZALLETIA.Products.Platform
{
    /// <summary>
    /// Provides Licence file generation for Software to which encrypt licence keys have been generated.
    /// </summary>
    public class ProductLicenceGenerator
    {
        #region Fields
        private bool m_EvaluationCopy;
        private DateTime m_ExpiryDate;
        private string m_IssuedBy;
        private string m_IssuedTo;
        private string m_LicenceAgreementFile;
        private string m_LicenceFileName;
        private string m_LicenceFor;
        private ProductLicenceType m_LicenceType;
        private string m_UserName;
        private string m_Password;
        /// <summary>
        /// Both lists start empty, so the licence always gets FeaturesLicenced and
        /// ComputersLicenced elements, even when they are empty. Setting either to null makes the
        /// foreach in GenerateTempLicence throw.
        /// </summary>
        private List<string> m_ComputerList = new List<string>();
        private List<string> m_FeatureList = new List<string>();
        private string m_LicenceCreationFolder;
        private string m_FileName;
        private string m_FilePath;
        private string m_SignatureKeyFile;
        #endregion Fields

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="ProductLicenceGenerator"/> class.
        /// </summary>
        /// <param name="fileName">Name of the file.</param>
        /// <param name="licenceCreationFolder">The licence creation folder.</param>
        public ProductLicenceGenerator(string fileName, string licenceCreationFolder) : this(fileName, licenceCreationFolder, null)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ProductLicenceGenerator"/> class.
        /// </summary>
        /// <param name="fileName">Name of the file.</param>
        /// <param name="licenceCreationFolder">The licence creation folder.</param>
        /// <param name="signatureKeyFile">The signature key file.</param>
        public ProductLicenceGenerator(string fileName, string licenceCreationFolder, string signatureKeyFile)
        {
            // Only raw values are stored here; the file path, extension and key file defaults are
            // resolved lazily on first read.
            FileName = fileName;
            LicenceCreationFolder = licenceCreationFolder;
            SignatureKeyFile = signatureKeyFile;
        }

        #endregion Constructors

        #region Public properties

        /// <summary>
        /// Gets or sets the computer list.
        /// </summary>
        /// <value>The computer list.</value>
        public List<string> ComputerList
        {
            get { return m_ComputerList; }
            set { m_ComputerList = value; }
        }

        /// <summary>
        /// Gets or sets a value indicating whether this licence is an evaluation copy.
        /// </summary>
        /// <value>
        /// <c>true</c> if this instance is an evaluation copy; otherwise, <c>false</c>.
        /// </value>
        public bool EvaluationCopy
        {
            get { return m_EvaluationCopy; }
            set { m_EvaluationCopy = value; }
        }

        /// <summary>
        /// Gets or sets the expiry date.
        /// </summary>
        /// <value>The expiry date
        /// <remarks>Use <c>DateTime.MaxValue</c> for permanent non–evaluation licences</remarks>
        /// </value>
        public DateTime ExpiryDate
        {
            get { return m_ExpiryDate; }
            set { m_ExpiryDate = value; }
        }

        /// <summary>
        /// Gets or sets the list of features licenced.
        /// </summary>
        /// <value>The feature list.</value>
        public List<string> FeatureList
        {
            get { return m_FeatureList; }
            set { m_FeatureList = value; }
        }

        /// <summary>
        /// Gets or sets the name of the organization issuing this licence.
        /// </summary>
        /// <value>The issued by.</value>
        public string IssuedBy
        {
            get { return m_IssuedBy; }
            set { m_IssuedBy = value; }
        }

        /// <summary>
        /// Gets or sets the issued recepient.
        /// </summary>
        /// <value>A free text field often used to store the recepient of the licence.</value>
        public string IssuedTo
        {
            get { return m_IssuedTo; }
            set { m_IssuedTo = value; }
        }

        /// <summary>
        /// Gets or sets the licence agreement file.
        /// </summary>
        /// <value>The licence agreement file.</value>
        public string LicenceAgreementFile
        {
            get
            {
                // A relative name is resolved against "LicenceTemplates\LicenceAgreements" beside
                // the creation folder, e.g. folder C:\Lic\Out and "Std.txt" give
                // C:\Lic\LicenceTemplates\LicenceAgreements\Std.txt. The rooted result is stored
                // back into the field. If the creation folder is a drive root, Parent is null and
                // this throws.
                if (!string.IsNullOrEmpty(m_LicenceAgreementFile))
                {
                    if (!Path.IsPathRooted(m_LicenceAgreementFile))
                    {
                        DirectoryInfo ldiSigndir = new DirectoryInfo(LicenceCreationFolder);
                        m_LicenceAgreementFile =
                            Path.Combine(
                                Path.Combine(ldiSigndir.Parent.FullName, "LicenceTemplates\\LicenceAgreements"),
                                m_LicenceAgreementFile);
                    }
                }
                return m_LicenceAgreementFile;
            }
            set { m_LicenceAgreementFile = value; }
        }

        /// <summary>
        /// Gets or sets the name of the licence file.
        /// </summary>
        /// <value>The name of the licence file.</value>
        public string LicenceFileName
        {
            get { return m_LicenceFileName; }
            set { m_LicenceFileName = value; }
        }

        /// <summary>
        /// Gets or sets the licence for.
        /// </summary>
        /// <value>A free text field oftern used to store where the licence will be used, e.g. a campus name.</value>
        public string LicenceFor
        {
            get { return m_LicenceFor; }
            set { m_LicenceFor = value; }
        }

        /// <summary>
        /// Gets or sets the type of the licence.
        /// </summary>
        /// <value>The type of the licence.</value>
        public ProductLicenceType LicenceType
        {
            get { return m_LicenceType; }
            set { m_LicenceType = value; }
        }

        /// <summary>
        /// Gets or sets the name of the user.
        /// </summary>
        /// <value>The name of the user.</value>
        public string UserName
        {
            get { return m_UserName; }
            set { m_UserName = value; }
        }

        /// <summary>
        /// Gets or sets the password.
        /// </summary>
        /// <value>The password.</value>
        public string Password
        {
            get { return m_Password; }
            set { m_Password = value; }
        }

        #endregion Public properties

        #region Internal properties
        /// <summary>
        /// Gets or sets the licence creation folder.
        /// </summary>
        /// <value>The licence creation folder.</value>
        internal string LicenceCreationFolder
        {
            get { return m_LicenceCreationFolder; }
            set { m_LicenceCreationFolder = value; }
        }

        /// <summary>
        /// Gets or sets the name of the file.
        /// </summary>
        /// <value>The name of the file.</value>
        internal string FileName
        {
            get
            {
                // ".xml" is appended and stored only when the name has no extension at all, e.g.
                // "site" becomes "site.xml" while "site.lic" is kept.
                if (!string.IsNullOrEmpty(m_FileName) && string.IsNullOrEmpty(Path.GetExtension(m_FileName)))
                {
                    m_FileName += ".xml";
                }
                return m_FileName;
            }
            set { m_FileName = value; }
            
        }

        /// <summary>
        /// Gets the name of the file path.
        /// </summary>
        /// <value>The name of the file path.</value>
        internal string FilePath
        {
            get
            {
                // Cached on first read, so later changes to LicenceCreationFolder or FileName do
                // not move the output file.
                if (string.IsNullOrEmpty(m_FilePath))
                {
                    m_FilePath = Path.Combine(LicenceCreationFolder, FileName);
                }
                return m_FilePath;
            }
        }

        /// <summary>
        /// Gets or sets the signature key file.
        /// </summary>
        /// <value>The signature key file.</value>
        internal string SignatureKeyFile
        {
            get
            {
                // Defaults to the Signature folder beside the creation folder, e.g. C:\Lic\Out
                // gives C:\Lic\Signature\SignatureKeyPair.xml.
                if (string.IsNullOrEmpty(m_SignatureKeyFile))
                {
                    DirectoryInfo ldiSigndir = new DirectoryInfo(LicenceCreationFolder);
                    m_SignatureKeyFile = ldiSigndir.Parent.FullName + "\\Signature\\SignatureKeyPair.xml";
                }
                return m_SignatureKeyFile;
            }
            set { m_SignatureKeyFile = value; }
        }
        #endregion  Internal properties

        /// <summary>
        /// Generates the Licence file.
        /// </summary>
        /// <returns><c>true</c> if sucessful; otherwise, <c>false</c>.</returns>
        public bool Generate()
        {
            // Any exception is turned into a false result rather than propagated.
            bool result = false;
            string tempLicencePath = null;
            try
            {
                tempLicencePath = GenerateTempLicence();
                result = SignLicenceFile(tempLicencePath);
            }
            catch
            {
                result = false;
            }
            finally
            {
                // The unsigned temp file is removed whether or not signing succeeded.
                if (!string.IsNullOrEmpty(tempLicencePath) && File.Exists(tempLicencePath))
                    File.Delete(tempLicencePath);
            }
            return result;
        }

        /// <summary>
        /// Signs the licence file.
        /// </summary>
        /// <param name="tempLicencePath">The temp licence path.</param>
        /// <returns><c>true</c> once the signed licence has been written.</returns>
        private bool SignLicenceFile(string tempLicencePath)
        {
            bool result = false;
            DataObject licenceData = GetDataObject(tempLicencePath);
            SignedXml lxmlSignedXml = GetSignedXml(licenceData);
            // Overwrites any existing file. Only the Signature element is written, and the licence
            // data is embedded in it as an Object.
            TextWriter lOutputFile = new StreamWriter(FilePath, false);
            lOutputFile.Write(lxmlSignedXml.GetXml().OuterXml);
            lOutputFile.Close();
            result = true;
            return result;
        }

        /// <summary>
        /// Gets the data object.
        /// </summary>
        /// <param name="tempLicencePath">The temp licence path.</param>
        /// <returns>The licence data object.</returns>
        private DataObject GetDataObject(string tempLicencePath)
        {
            DataObject result = new DataObject();
            XmlDocument lxmlTempLicence = new XmlDocument();
            // With no resolver, external DTDs and entities are not fetched while loading.
            lxmlTempLicence.XmlResolver = null;
            // Reads the temp file by the fixed name in the creation folder, the same path
            // GenerateTempLicence writes to.
            lxmlTempLicence.Load(Path.Combine(LicenceCreationFolder, "Tempxml.xml"));
            result.Data = lxmlTempLicence.ChildNodes;
            // This Id must match the "#SoftwareLicence" reference URI in GetSignedXml; changing
            // only one of them breaks the reference.
            result.Id = "SoftwareLicence";
            return result;
        }

        /// <summary>
        /// Gets the signed XML.
        /// </summary>
        /// <param name="dataObject">The data object.</param>
        /// <returns>The signed XML.</returns>
        private SignedXml GetSignedXml(DataObject dataObject)
        {
            SignedXml result = null;
            //Pull the data from the xml file.
            XmlDocument lxmlDocument = new XmlDocument();
            lxmlDocument.XmlResolver = null;
            lxmlDocument.Load(SignatureKeyFile);
            //Build up the signature.
            SignedXml lxmlSignedXml = new SignedXml();
            DSA ldsaKey = DSA.Create();
            // The key XML must include the private DSA parameters, because ComputeSignature signs
            // with this key.
            ldsaKey.FromXmlString(lxmlDocument.InnerXml);
            lxmlSignedXml.SigningKey = ldsaKey;
            lxmlSignedXml.AddObject(dataObject);
            lxmlSignedXml.AddReference(new Reference("#SoftwareLicence"));
            KeyInfo keyInfo = new KeyInfo();
            // Embeds only the public DSA values, so the signed file carries the key a reader needs
            // to check it.
            keyInfo.AddClause(new DSAKeyValue(ldsaKey));
            lxmlSignedXml.KeyInfo = keyInfo;
            lxmlSignedXml.ComputeSignature();
            result = lxmlSignedXml;
            return result;
        }

        /// <summary>
        /// Generates the temp licence file.
        /// </summary>
        /// <returns>The path of the temp licence file.</returns>
        private string GenerateTempLicence()
        {
            string result = string.Empty;
            String lstrTempLicencePath = Path.Combine(LicenceCreationFolder, "Tempxml.xml");
            // Always overwrites Tempxml.xml in the creation folder, so two generators using the
            // same folder share this one file.
            XmlTextWriter lxmlWriter = new XmlTextWriter(new StreamWriter(lstrTempLicencePath, false));
            try
            {
                lxmlWriter.WriteStartElement("SoftwareLicence");
                lxmlWriter.WriteElementString("IssuedBy", IssuedBy);
                lxmlWriter.WriteElementString("LicenceFor", LicenceFor);
                lxmlWriter.WriteElementString("IssuedTo", IssuedTo);
                // In a custom format, '/' is replaced by the current culture's date separator, so
                // the text can differ between machines.
                lxmlWriter.WriteElementString("ExpiryDate", ExpiryDate.ToString("dd/MM/yyyy"));
                // Written as "True" or "False".
                lxmlWriter.WriteElementString("EvaluationCopy", EvaluationCopy.ToString());
                // Written as the enum member name for defined values, not as a number.
                lxmlWriter.WriteElementString("LicenceType", LicenceType.ToString());
                lxmlWriter.WriteElementString("LicenceFile", LicenceFileName);
                // The credentials are written, as plain text, only when both are non-empty;
                // supplying just one of them writes neither.
                if (!string.IsNullOrEmpty(UserName) && !string.IsNullOrEmpty(Password))
                {
                    lxmlWriter.WriteElementString("UserName", UserName);
                    lxmlWriter.WriteElementString("Password", Password);
                }
                lxmlWriter.WriteStartElement("FeaturesLicenced");
                foreach (String lstrFeatureName in FeatureList)
                {
                    lxmlWriter.WriteElementString("FeatureName", lstrFeatureName);
                }
                lxmlWriter.WriteEndElement();
                lxmlWriter.WriteStartElement("ComputersLicenced");
                foreach (String lstrComputerName in ComputerList)
                {
                    lxmlWriter.WriteElementString("ComputerName", lstrComputerName);
                }
                lxmlWriter.WriteEndElement();
                // Reading LicenceAgreementFile here also resolves a relative name to its rooted
                // path.
                if (!string.IsNullOrEmpty(LicenceAgreementFile))
                {
                    lxmlWriter.WriteStartElement("LicenceAgreement");
                    // The agreement text must not contain "]]>", because WriteCData throws on it
                    // and the licence is not produced.
                    lxmlWriter.WriteCData(ReadLicenceAgreement());
                    lxmlWriter.WriteEndElement();
                }
                lxmlWriter.WriteEndElement();
            }
            finally
            {
                // Closing the writer also closes the underlying StreamWriter, so the file is
                // released even when writing fails.
                lxmlWriter.Close();
            }

            result = lstrTempLicencePath;
            return result;
        }

        /// <summary>
        /// Reads the licence agreement.
        /// </summary>
        /// <returns>The licence agreement text.</returns>
        private string ReadLicenceAgreement()
        {
            string result = null;
            // The encoding is taken from a byte order mark if present, and UTF-8 otherwise.
            StreamReader lOutFile = new StreamReader(LicenceAgreementFile);
            result = lOutFile.ReadToEnd();
            lOutFile.Close();
            return result;
        }
    }
}
