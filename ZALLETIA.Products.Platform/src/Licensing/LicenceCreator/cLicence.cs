using System;
using System.Xml;
using ZALLETIA.Products.Platform.Configuration;
using System.Security;

using System.IO;
using System.Security.Cryptography.Xml;
using System.Xml.Serialization;
using System.Security.Cryptography;
using ZALLETIA.Products.Platform.Xml;

namespace ZALLETIA.Products.Platform.Licensing.LicenceCreator
{
    /// <summary>
    /// This class is only kept for backwards compatibility.
    /// It will be removed in future builds.
    /// </summary>
    [Obsolete("This class has been replaced by ProductLicenceWriter")]
    public class cLicence
    {
        #region "Declare Variables"
                
        private string signedPath;
        private string signedName;
        
        private string issuedTo;
        private string issuedBy;
        private string licenceFor;
        private string featureList;
        
        private cConfigManager xmlReader;
        
        private string expiryDate;
        private string evaluationCopy;
        private string computerList;
        private string licenceType;
        private string userName;
        private string password;
        
        private string m_SignatureKeyFile = null;
        private string m_LicenceFile = null;
        /// <summary>
        /// This will either hold the text of the licence agreement or
        /// could point to the location of the file.
        /// </summary>
        private string m_LicenceAgreement = null;

        #endregion

        /// <summary>
        /// Instantiate a new <see cref="cLicence"/> class based on a licence
        /// definition file.
        /// </summary>
        /// <param name="fileName"></param>
        /// <param name="path"></param>
        public cLicence(string fileName, string path)
        {
            // The definition file path is built by joining path and fileName with a backslash,
            // while generateLicenseFile joins signedPath and signedName with nothing between them,
            // so path is expected to end with a separator there.
            xmlReader = new cConfigManager(path + "\\" + fileName);
            signedName = fileName;
            signedPath = path;

            issuedTo        = xmlReader.GetXMLString("SoftwareLicence", "IssuedTo","");
            issuedBy        = xmlReader.GetXMLString("SoftwareLicence", "IssuedBy","");
            licenceFor      = xmlReader.GetXMLString("SoftwareLicence", "LicenceFor","");
            expiryDate      = xmlReader.GetXMLString("SoftwareLicence", "ExpiryDate","");
            evaluationCopy  = xmlReader.GetXMLString("SoftwareLicence", "EvaluationCopy","");
            licenceType     = xmlReader.GetXMLString("SoftwareLicence", "LicenceType","");
            userName        = xmlReader.GetXMLString("SoftwareLicence", "UserName","");
            password        = xmlReader.GetXMLString("SoftwareLicence", "Password","");
            // Assigned through the property, so a name without an .xml extension is replaced by
            // its bare name plus ".xml" and an empty value becomes null.
            LicenceFile     = xmlReader.GetXMLString("SoftwareLicence", "LicenceFile", "");

            // Features and computer names are read after the scalar fields; each becomes one
            // comma-separated string, or an empty string if reading fails.
            GetFeatures();
            GetComputerNames();
        }

        /// <summary>
        /// Returns null when no agreement name is given; otherwise reads the whole file under
        /// rootFolder\LicenceTemplates\LicenceAgreements, and a missing file throws.
        /// </summary>
        private string ReadLicenceAgreement(string licenceAgreementFileName, string rootFolder)
        {
            string result = null;
            if (string.IsNullOrEmpty(licenceAgreementFileName))
            {
                return result;
            }

            // Path.Combine returns licenceAgreementFileName unchanged when it is an absolute path,
            // so a full path bypasses the templates folder.
            string filePath = System.IO.Path.Combine(System.IO.Path.Combine(rootFolder, "LicenceTemplates\\LicenceAgreements"), licenceAgreementFileName);
            
            StreamReader lReader = new StreamReader(filePath);
            result = lReader.ReadToEnd();
            lReader.Close();
            
            return result;
        }

        #region "Public Properties"
        /// <summary>
        /// This is the UserName of the licence. This needs to be unique 
        /// as this domain name is placed into the federation servers Global.asax 
        /// file to determine whether a connection to the server is allowed.
        /// </summary>
        public string UserName
        {
            get { return userName; }
            set { userName = value; }
        }
        /// <summary>
        /// This is the Password to be used for authorisation of access to the federation server.
        /// </summary>
        public string Password
        {
            get { return password; }
            set { password = value; }
        }
        /// <summary>
        /// This can be either "Network" or "Standalone". This is important as the Network
        /// licence requires a name be assigned to it. This licence will be placed in a 
        /// different register to standard licences, so that the server can act in "Server"
        /// mode. 
        /// </summary>
        public string LicenceType
        {
            get { return licenceType; }
            set { licenceType = value; }
        }
        /// <summary>
        /// If the licence type is Network then a named licence can be enabled
        /// on a named computer.
        /// </summary>
        public string ComputerList
        {
            get { return computerList; }
            set { computerList = value; }
        }

        public string SignatureKeyFile 
        {
            get { return m_SignatureKeyFile; }
            set { m_SignatureKeyFile = value; }
        }

        /// <summary>
        /// Gets or sets the path or relative path to the location 
        /// that the licence xml should be saved
        /// </summary>
        public string LicenceFile
        {
            get { return m_LicenceFile; }
            set 
            {
                m_LicenceFile = value; 
                //ensure xml extension has been specified
                if (!string.IsNullOrEmpty(m_LicenceFile) &&
                    !m_LicenceFile.ToLower().EndsWith(".xml"))
                {
                    // GetFileNameWithoutExtension also drops any directory part, so "out\\lic.txt"
                    // becomes "lic.xml".
                    m_LicenceFile = System.IO.Path.GetFileNameWithoutExtension(m_LicenceFile) + ".xml";
                }
                // An empty string is normalised to null, so callers only need to test for null.
                if (m_LicenceFile == string.Empty)
                {
                    m_LicenceFile = null;
                }
            }
        }

        /// <summary>
        /// Licence Agreement can either be the text of the agreement or
        /// it can refer to a file path in the licence creator.
        /// This path needs to exists as is good for server/client scenes
        /// where both have a slightly different licencing agreement.
        /// </summary>
        public string LicenceAgreement 
        { 
          get { return m_LicenceAgreement; }
          set { m_LicenceAgreement = value; }
        }
        /// <summary>
        /// The Expiry Date will be the date on which the licence will no longer work.
        /// </summary>
        public string ExpiryDate
        {
            get { return expiryDate; }
            set { expiryDate = value; }
        }
        /// <summary>
        /// Evaulation copies typically only last for 30 days after activiation. 
        /// This does depend on the security style desired. This licence type
        /// needs to be set to Network and a specific computer name need to be 
        /// assigned.
        /// This is required as Network (named) evaluation licences mean that 
        /// the server can be active for the specified number of days no matter
        /// how many times the server or client is removed or added to different
        /// computers.
        /// </summary>
        public string EvaluationCopy
        {
            get { return evaluationCopy; }
            set { evaluationCopy = value; }
        }
        /// <summary>
        /// The name of the licencee that will be displayed on the About dialog
        /// of the ArcGIS application.
        /// </summary>
        public string IssuedTo
        {
            get { return issuedTo; }
            set { issuedTo = value; }
        }
        /// <summary>
        /// This is the developer creating the licences for a product.
        /// </summary>
        public string IssuedBy
        {
            get { return issuedBy; }
            set { issuedBy = value; }
        }
        /// <summary>
        /// Licences are generally generated for a product as each product will 
        /// have a necessary product codes that needs to be active for the product
        /// to function. Assigning a licence to a specific product means that the product
        /// licence can be stored in a dedicated managing directory and the XSL transform
        /// can be configured to only allow specific features to the product.
        /// </summary>
        public string LicenceFor
        {
            get { return licenceFor; }
            set { licenceFor = value; }
        }
        /// <summary>
        /// This is a comma separated string listing the products features.
        /// </summary>
        public string FeatureList
        {
            get { return featureList; }
            set { featureList = value; }
        }

        #endregion

        #region "Licence Functionality"

        /// <summary>
        /// Generate a licence XML file
        /// </summary>
        /// <param name="forceExtension">Whether "Licence" is appended 
        /// to the licence file name.</param>
        public bool generateLicenseFile(bool forceExtension)
        {
            // Names and values are matched by position once both strings are split on commas, so
            // the two lists must keep the same order and count.
            string lNames    = "IssuedBy,LicenceFor,IssuedTo,ExpiryDate,EvaluationCopy,LicenceType,UserName,Password,LicenceFile";
            // Only IssuedTo, UserName and Password are escaped; a comma inside any value would
            // shift every later value onto the wrong element name.
            string lOutPut   = issuedBy + "," + licenceFor + "," + XmlTextHelper.ConvertSpecialCharacters(issuedTo) + "," + expiryDate + "," + evaluationCopy + "," + licenceType + "," + XmlTextHelper.ConvertSpecialCharacters(userName) + "," + XmlTextHelper.ConvertSpecialCharacters(password) + "," + LicenceFile;

            string lNode     = "SoftwareLicence"; //Main fields 
            string lSubNode  = "FeaturesLicenced"; // subfield contains the features
            string lSubNames = "" ;
            string lFileName = "";
            string lCName    = "";

            //If a licence agreement has been specified, 
            //this needs to be added to the document or
            //it is added into the document
            if (!string.IsNullOrEmpty(LicenceAgreement))
            {
                //work out root path
                DirectoryInfo di = new DirectoryInfo(signedPath);
                // The agreement goes last in both lists so the earlier name/value pairs keep their
                // positions.
                lNames = string.Format("{0},LicenceAgreement", lNames);
                // The agreement text is wrapped in CDATA so its markup is stored as text; the root
                // folder is the parent of signedPath.
                lOutPut = string.Format("{0},<![CDATA[{1}]]>", lOutPut, ReadLicenceAgreement(LicenceAgreement, di.Parent.FullName)); 
            }

            // With forceExtension, "Licence" is added to the output name, e.g. signedName "Acme"
            // saves as "AcmeLicence.xml".
            if (forceExtension)
            {
                lFileName = signedPath + signedName + "Licence";
            }
            else
            {
                lFileName = signedPath + signedName;
            }
 
            // Split always returns at least one element, so an empty feature list still produces
            // one "FeatureName" entry with an empty value.
            string[] lFeatures = featureList.Split(',');

            // One "FeatureName" tag is emitted per feature, e.g. "A,B" gives
            // "FeatureName,FeatureName", keeping tags and values the same length.
            for (int i = 0; i <= lFeatures.GetUpperBound(0); i++)
            {
                lSubNames +="FeatureName,";//subfield tag for field that is going to populate subfield
            }
            if (lSubNames.Length > 0)
                lSubNames = lSubNames.Substring(0, lSubNames.Length - 1); //remove the last comma from string


            // As with features, one "ComputerName" tag is built per entry so tags and values pair
            // up by position.
            string[] lCNames = computerList.Split(','); 
            
            for (int i = 0; i <= lCNames.GetUpperBound(0); i++)
            {
                lCName+="ComputerName,";//subfield tag for field that is going to populate subfield
            }
            if (lCName.Length > 0)
                lCName = lCName.Substring(0, lCName.Length - 1); //remove the last comma from string

            // The temporary file is shared per folder and removed before and after signing, so two
            // runs on the same folder at once would clash.
            if (File.Exists(signedPath + "Tempxml.xml"))
                File.Delete(signedPath + "Tempxml.xml");

            if (File.Exists(lFileName + "Licence.xml"))
                File.Delete(lFileName + "Licence.xml");

            DataObject obj = new DataObject();
            // The unsigned licence is first written to Tempxml.xml and then reloaded, so that it
            // can be embedded and signed.
            cConfigManager newConfig = new cConfigManager(signedPath + "Tempxml.xml");
            try
            {
                // Each group must be written before the next one; any failed write returns false
                // without signing.
                if (newConfig.AddXmlElementGroup(lNode, "", lNames, lOutPut))
                {
                    if (newConfig.AddXmlElementGroup(lSubNode, "", lSubNames, featureList))
                    {
                        if (newConfig.AddXmlElementGroup("ComputersLicenced", "", lCName, computerList))
                        {
                            //Load the private key
                            XmlDocument lDoc = new XmlDocument();
                            // A null resolver stops the key file from pulling in external entities
                            // or DTDs.
                            lDoc.XmlResolver = null;
                            string keyFile = string.Empty;
                            // Without an explicit key file, the key pair is read from
                            // Signature\SignatureKeyPair.xml under the parent of signedPath.
                            if (string.IsNullOrEmpty(SignatureKeyFile))
                            {
                                //work out root path
                                DirectoryInfo di = new DirectoryInfo(signedPath);
                                keyFile = di.Parent.FullName + "\\Signature\\" + "SignatureKeyPair.xml";                                
                            }
                            else
                            {
                                keyFile = SignatureKeyFile;
                            }
                            lDoc.Load(keyFile);
                            string strPrivatKey = lDoc.InnerXml;


                            //Create the SignedXml object
                            SignedXml lSignedDoc = new SignedXml();

                            //Load the key into the signature
                            DSA lSignDSA = DSA.Create();
                            // The key file must hold DSA parameters including the private part, or
                            // ComputeSignature cannot sign.
                            lSignDSA.FromXmlString(strPrivatKey);

                            lSignedDoc.SigningKey = lSignDSA;

                            //Generate a signature based on plain XML file
                            XmlDocument lGenDoc = new XmlDocument();
                            lGenDoc.Load(signedPath + "Tempxml.xml");

                            // The licence nodes are embedded in a ds:Object, which makes this an
                            // enveloping signature.
                            obj.Data = lGenDoc.ChildNodes;
                            lGenDoc = null;
                            // The object Id must match the Reference URI below,
                            // "#SoftwareLicence", or the reference cannot be resolved while
                            // signing.
                            obj.Id = "SoftwareLicence";                            
                            lSignedDoc.AddObject(obj);

                            Reference lRef = new Reference();
                            lRef.Uri = "#" + "SoftwareLicence";
                            lSignedDoc.AddReference(lRef);

                            KeyInfo lInfo = new KeyInfo();
                            // The public key is included in KeyInfo so a reader can check the
                            // signature without a separate key file.
                            lInfo.AddClause(new DSAKeyValue(lSignDSA));
                            lSignedDoc.KeyInfo = lInfo;
                            lSignedDoc.ComputeSignature();
                            
                            XmlElement lSignature = lSignedDoc.GetXml();
                            string signedXmlString = lSignature.OuterXml;

                            XmlDocument signedDoc = new XmlDocument();
                            // Whitespace is preserved when reloading the signed XML, because
                            // reformatting the signed content would break verification.
                            signedDoc.PreserveWhitespace = true;
                            signedDoc.LoadXml(signedXmlString);
                            // The signed file is saved as lFileName + ".xml", which differs from
                            // the lFileName + "Licence.xml" deleted earlier unless the names
                            // happen to match.
                            signedDoc.Save(lFileName + ".xml");
                            
                            return true;
                        }
                        else
                            return false;
                    }
                    else
                        return false;
                }
                else
                    return false;
            }
            catch
            {
                // Every exception, including a missing key or agreement file, is turned into
                // false, so the cause is lost.
                return false;
            }
            finally
            {
                // The temporary file is deleted on every path, whether signing succeeded or not.
                if (File.Exists(signedPath + "Tempxml.xml"))
                    File.Delete(signedPath + "Tempxml.xml");
            }
           
        }

        #endregion

        #region "Public static functions"

        /// <summary>
        /// Function that can be used to read the filen path and return the list of licence files 
        /// contained within text file that is separated by commas.
        /// </summary>
        public static string FindLicenseFiles(string path)
        {
            string lResult;
            lResult = "";

            try
            {
                // Lists every file in the folder, whatever its extension, and returns the names
                // comma-joined; an empty string means none found or an error.
                DirectoryInfo lDir = new DirectoryInfo(path);

                foreach (System.IO.FileInfo File in lDir.GetFiles("*.*"))
                {
                    // The last four characters are dropped as if every name ended in a
                    // three-letter extension like ".xml"; a name shorter than four characters
                    // throws and the whole result becomes "".
                    lResult = lResult + File.Name.Substring(0, File.Name.Length - 4).ToString() + ",";
                }

                if (lResult.Length > 0)
                    lResult = lResult.Substring(0, lResult.Length - 1);
                
                return lResult;
            }
            catch
            {
                return "";
            }
        }

        #endregion

        #region "Private functions"

        /// <summary>
        /// This function fills out the global variable for features list. It gets the features from the xml definitions file.
        /// </summary>
        private void GetFeatures()
        {
            try
            {
                // A missing or unreadable element list makes the catch reset featureList to "".
                XmlNodeList FeatureList = xmlReader.GetXMLList("FeatureName", "");
                for (int i = 0; i < FeatureList.Count; i++)
                {
                    // featureList starts as null, and concatenating null gives "" in C#, so the
                    // first item needs no special case.
                    featureList = featureList + FeatureList[i].InnerXml.ToString() + ",";
                }
                if (featureList.Length > 0)
                    featureList = featureList.Substring(0, featureList.Length - 1);

            }
            catch
            {
                featureList = "";
            }
        }
       /// <summary>
        /// This function fills out the global variable for computer names. It gets the computer names from the xml definitions file.
        /// </summary>
        private void GetComputerNames()
        {
            try
            {
                XmlNodeList ComputerNameList = xmlReader.GetXMLList("ComputerName", "");
                for (int i = 0; i < ComputerNameList.Count; i++)
                {
                    // As with features, a null computerList concatenates as "", so the first name
                    // needs no special case.
                    computerList = computerList + ComputerNameList[i].InnerXml.ToString() + ",";
                }
                if (computerList.Length > 0)
                    computerList = computerList.Substring(0, computerList.Length - 1);

            }
            catch
            {
                computerList = "";
            }
        }

        #endregion		
		
		
    }
}
