/*
 * Reads a signed XML licence file, checks its XML signature, and fills the licence details from
 * its SoftwareLicence element, then derives a single State and, from that, whether the product is
 * licensed. The constructor resolves the file path, either as given or through ProductLicenceStore
 * by short name, and loads once. After that, IsLicenced re-checks the file at most once per
 * RefreshFrequency seconds and reloads through Refresh when the file vanishes or its creation time
 * changes. A reload clears cached values, reloads the document and hands the element to the base
 * class's Deserialize, with the Deserialize(XmlNode) override parsing the elements that need it;
 * State is set last, and its setter computes the licensed flag. Several derived answers are cached
 * in nullable fields and worked out again only after a reload.
 */
#region Using Directives
using System;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography.Xml;
using System.Xml;
using ZALLETIA.Products.Platform.Xml;
using System.Text.RegularExpressions;
using System.Globalization;
#endregion

namespace ZALLETIA.Products.Platform
{
    /// <summary>
    /// Loads and maintains a Product Licence Xml file. 
    /// </summary>
    public class ProductLicence : CustomDeserializingObject
    {
        #region Constants
        /// <summary>
        /// Seconds between the file checks made by RefreshAsRequired; RefreshFrequency starts at
        /// this value.
        /// </summary>
        const double DefaultRefreshFrequency = 10;
        /// <summary>
        /// Entry in ComputersLicenced that grants the licence to every machine and user; entries
        /// are upper-cased on load, so the file may write it in any case.
        /// </summary>
        const string SiteLicence = "SITE";
        #endregion

        #region Fields

        /// <summary>
        /// Set during LoadXml when the Signature element is missing or fails its check; Deserialize
        /// then forces LicenceInvalid whatever the other fields say.
        /// </summary>
        bool m_HasBeenTamperedWith;
        string m_IssuedTo;
        string m_IssuedBy;
        string m_LicenceFor;
        /// <summary>
        /// Null until an ExpiryDate element is parsed; the text none becomes DateTime.MaxValue.
        /// </summary>
        DateTime? m_ExpiryDate;
        bool m_EvaluationCopy;

        ProductLicenceType m_LicenceType;
        string m_UserName;
        string m_Password;

        /// <summary>
        /// Set only by the constructor when the given path exists; when empty, LicenceFilePath
        /// falls back to a store lookup by LicenceFile.
        /// </summary>
        string m_LicenceFilePath;
        DateTime m_LicenceFileCreationTime;
        /// <summary>
        /// Written only by the State setter, which derives it from the state and the expiry rules.
        /// </summary>
        bool m_IsLicenced;
        /// <summary>
        /// Null means not yet worked out; this cache and those for site licence, expiry and
        /// agreement viewing are reset to null by ClearCachedProperties, while the expiry-warning
        /// cache below is not.
        /// </summary>
        bool? m_IsComputerUserLicenced;
        bool? m_IsSiteLicence;
        /// <summary>
        /// Filled by DeserializeComputersLicenced, which appends, so ClearCachedProperties swaps in
        /// a new list before each reload.
        /// </summary>
        List<string> m_ComputersLicenced = new List<string>();
        bool? m_HasExpired;
        Exception m_LoadException;
        /// <summary>
        /// Short file name used for store lookups and as the target name when
        /// ProductLicenceStore.AddLicence copies the file.
        /// </summary>
        string m_LicenceFile;

        bool m_FixedPeriod;

        bool? m_HasLicenceAgreementBeenViewed;
        string m_LicenceAgreement;

        ProductLicenceState m_State;

        List<string> m_FeaturesLicenced = new List<string>();

        string m_SignatureValue;

        /// <summary>
        /// MinValue makes the first RefreshAsRequired call run its file check, because MinValue
        /// plus the frequency is always in the past.
        /// </summary>
        DateTime m_LastRefreshTime = DateTime.MinValue;
        double m_RefreshFrequency = DefaultRefreshFrequency;

        bool? m_SuppressExpiryWarning = null;

        #endregion

        #region Constructors
        /// <summary>
        /// Records the short name, keeps the full path only if that file exists, and loads at once;
        /// LastRefreshTime stays at MinValue, so this load does not count as a refresh.
        /// </summary>
        public ProductLicence(string licenceFile)
            : base(CustomDeserializingMode.DeserializeOnDemand)
        {

            m_LicenceFile = Path.GetFileName(licenceFile);

            if (File.Exists(licenceFile))
            {
                m_LicenceFilePath = licenceFile;
            }

            // LicenceFilePath can be null here when the file is neither on disk nor in either
            // store; LoadXml then does nothing and State keeps its default value.
            LoadXml(this.LicenceFilePath);
           
            // After loading, a LicenceFor value matching one of the two patterns replaces the
            // short name with a fixed file name, so copies into the store use that name whatever
            // the source file was called; if both match, the second assignment wins.
            if (!string.IsNullOrEmpty(LicenceFor) && System.Text.RegularExpressions.Regex.IsMatch(LicenceFor.ToUpper(), @"\W*CRIME\W*ANAL\W*"))
            {
                m_LicenceFile = "CrimeAnalystLicence.xml";
            }
            if (!string.IsNullOrEmpty(LicenceFor) && System.Text.RegularExpressions.Regex.IsMatch(LicenceFor.ToUpper(), @"\W*PRODUCTIVITY\WSUIT\W*"))
            {
                m_LicenceFile = "PSLicence.xml";
            }
        }

        #endregion

        #region Properties
        /// <summary>
        /// Gets a value indicating whether this <see cref="ProductLicence"/> is licensed.
        /// </summary>
        /// <value><c>true</c> if licensed; otherwise, <c>false</c>.</value>
        public virtual bool IsLicenced
        {
            get
            {
                // Only this getter triggers the timed file check; other properties return values
                // from the last load without looking at the file.
                RefreshAsRequired();
                return m_IsLicenced;
            }
        }

        public virtual bool IsSiteLicence
        {
            get
            {
                if (!m_IsSiteLicence.HasValue)
                {
                    // Cached after first use; the exact Contains works because names were
                    // upper-cased on load.
                    m_IsSiteLicence = ComputersLicenced.Contains(SiteLicence);
                }

                return m_IsSiteLicence.Value;
            }
        }

        public virtual bool IsComputerUserLicenced
        {
            get
            {
                if (!m_IsComputerUserLicenced.HasValue)
                {
                    // Matches the site entry, the upper-cased machine name or the upper-cased user
                    // name; the result is cached until ClearCachedProperties runs.
                    if (this.IsSiteLicence || this.ComputersLicenced.Contains(Environment.MachineName.ToUpper()) || this.ComputersLicenced.Contains(Environment.UserName.ToUpper()))
                    {
                        m_IsComputerUserLicenced = true;
                    }
                    else
                    {
                        m_IsComputerUserLicenced = false;
                    }
                }

                return m_IsComputerUserLicenced.Value;
            }
        }

        /// <summary>
        /// Gets or sets the frequency, in seconds, that the <see cref="ProductLicence"/>. Default is every ten seconds.
        /// </summary>
        /// <value>The refresh frequency.</value>
        public System.Double RefreshFrequency
        {
            get { return m_RefreshFrequency; }
            protected set
            {
                // Zero or less is refused with ArgumentException; with such a value every
                // IsLicenced read would pass the time test in RefreshAsRequired.
                if (value <= 0)
                    throw new ArgumentException("Atempt to set the Refresh Frequencey to a value less than or equal to 0");
                m_RefreshFrequency = value;
            }
        }

        /// <summary>
        /// Gets the time of the last attempt to refresh the licence.
        /// </summary>
        public System.DateTime LastRefreshTime
        {
            get { return m_LastRefreshTime; }
            private set { this.m_LastRefreshTime = value; }
        }

        [CustomSerializeProperty()]
        public string LicenceFile
        {
            get { return m_LicenceFile; }
            protected set { m_LicenceFile = value; }
        }

        public DateTime LicenceFileCreationTime
        {
            get { return m_LicenceFileCreationTime; }
            private set { m_LicenceFileCreationTime = value; }
        }

        public string LicenceFilePath
        {
            get
            {
                string licenceFilePath = null;
                // An explicit path from the constructor wins; otherwise ProductLicenceStore looks
                // in the user store, then the all-users store, and returns null when neither has
                // the file.
                if (!String.IsNullOrEmpty(this.m_LicenceFilePath))
                {
                    licenceFilePath = m_LicenceFilePath;
                }
                else
                {
                    licenceFilePath = ProductLicenceStore.GetLicenceFilePath(this.LicenceFile);
                }
                return licenceFilePath;
            }
        }

        public List<string> ComputersLicenced 
        { 
            get { return m_ComputersLicenced; } 
        }

        public List<string> FeaturesLicenced
        {
            get { return m_FeaturesLicenced; }
        }

        public bool HasBeenTamperedWith
        {
            get { return m_HasBeenTamperedWith; }
            private set { this.m_HasBeenTamperedWith = value; }
        }

        public bool HasExpired
        {
            get
            {
                if (!m_HasExpired.HasValue)
                {
                    if (ExpiryDate.HasValue)
                    {
                        // Compares with today's date at midnight, so a date-only expiry equal to
                        // today still counts as unexpired and expires from the next day; a licence
                        // with no date counts as expired.
                        m_HasExpired = ExpiryDate < (DateTime.Now.Date);
                    }
                    else
                    {
                        m_HasExpired = true;
                    }
                }
                return m_HasExpired.Value;
            }
        }

        /// <summary>
        /// Gets a value indicating whether this object has licence agreement been viewed.
        /// </summary>
        /// <value>
        /// 	<c>true</c> if this object has licence agreement been viewed; otherwise, <c>false</c>.
        /// </value>
        /// <remarks>
        /// If no licence agreement information is supplied in a licence file then this returns false.
        /// This property makes use of cached information stored in the Licence Store.
        /// If the cache is not available or cannot be read from then it also returns false.
        /// </remarks>
        public bool HasLicenceAgreementBeenViewed
        {
            get
            {
                if (!m_HasLicenceAgreementBeenViewed.HasValue)
                {
                    // Starts as false and stays false when the licence has no agreement text or no
                    // user history is returned; the answer is cached until the next reload.
                    m_HasLicenceAgreementBeenViewed = false;
                    if (!String.IsNullOrEmpty(this.LicenceAgreement))
                    {
                        ProductLicenceUserHistory userHistory = ProductLicenceUserHistory.GetUserHistory(this);
                        if (userHistory != null)
                        {
                            m_HasLicenceAgreementBeenViewed = userHistory.HasViewedLicenceAgreement;
                        }

                    }
                }
                return m_HasLicenceAgreementBeenViewed.Value;
            }
        }

        [CustomSerializeProperty()]
        public string UserName
        {
            get { return m_UserName; }
            set { m_UserName = value; }
        }

        [CustomSerializeProperty()]
        public string Password
        {
            get { return m_Password; }
            protected set { m_Password = value; }
        }

        [CustomSerializeProperty()]
        public ProductLicenceType LicenceType
        {
            get { return m_LicenceType; }
            protected set { m_LicenceType = value; }
        }

        public DateTime? ExpiryDate
        {
            get { return m_ExpiryDate; }
            protected set { m_ExpiryDate = value; }
        }
        [CustomSerializeProperty()]
        public bool FixedPeriod
        {
            get { return m_FixedPeriod; }
            protected set { m_FixedPeriod = value; }
        }
        [CustomSerializeProperty()]
        public bool EvaluationCopy
        {
            get { return m_EvaluationCopy; }
            protected set { m_EvaluationCopy = value; }
        }

        [CustomSerializeProperty()]
        public string IssuedTo
        {
            get { return m_IssuedTo; }
            protected set { m_IssuedTo = value; }
        }

        [CustomSerializeProperty()]
        public string IssuedBy
        {
            get { return m_IssuedBy; }
            protected set { m_IssuedBy = value; }
        }

        [CustomSerializeProperty()]
        public string LicenceFor
        {
            get { return m_LicenceFor; }
            protected set { m_LicenceFor = value; }
        }

        [CustomSerializeProperty]
        public string LicenceAgreement
        {
            get { return m_LicenceAgreement; }
            protected set { m_LicenceAgreement = value; }
        }

        public ProductLicenceState State
        {
            get { return m_State; }
            private set
            {
                // The setter derives m_IsLicenced from the evaluation, fixed-period and expiry
                // fields, so it must run after they are loaded; Deserialize sets State last for
                // that reason.
                m_State = value;
                if (m_State == ProductLicenceState.LicenceValid)
                {
                    this.m_IsLicenced = true;
                }
                else
                {
                    // Every state other than LicenceValid and LicenceExpired leaves the product
                    // unlicensed; an expired licence starts as licensed and is then narrowed
                    // below.
                    m_IsLicenced = (m_State == ProductLicenceState.LicenceExpired);
                    // Some licences can be expired and still be valid
                    if (m_State == ProductLicenceState.LicenceExpired)
                    {
                        // Evaluation copies lose the licence as soon as they expire.
                        if (this.m_EvaluationCopy)
                        {
                            m_IsLicenced = false;
                        }
                        // Fixed-period licences keep working for 30 days past expiry. Example: an
                        // expiry of midnight on day D plus 30 days is midnight of day D+30, so the
                        // licence holds through day D+29 and is lost once day D+30 begins. Expired
                        // licences that are neither evaluation copies nor fixed-period stay
                        // licensed.
                        if (FixedPeriod && m_ExpiryDate.HasValue)
                        {
                            DateTime? expiryDate = m_ExpiryDate;
                            if (expiryDate.HasValue)
                            {

                                double daysToLicence = 30;
                                // This means that if the licence has expired 30 days ago then we no longer consider it as licenced.
                                if (DateTime.Now > expiryDate.Value.AddDays(daysToLicence))
                                {
                                    m_IsLicenced = false;
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether to suppress expiry warning in a product that uses the Product Platform.
        /// </summary>
        /// <value>
        /// <c>true</c> if the product must suppress the expiry warning; otherwise, <c>false</c>.
        /// </value>
        /// <remarks>
        /// If the <see cref="ProductLicence"/> does not know where thelicence file is then nothing happens.
        /// If the product has been suppressed then no value may be set. Therefore <seealso cref="SuppressExpiryWarning"/> will
        /// always return <c>true</c> for the rest of the <see cref="ProductLicence"/>'s life.
        /// </remarks>
        public bool SuppressExpiryWarning
        {
            get
            {
                if (!m_SuppressExpiryWarning.HasValue)
                {
                    // Suppressed when a history file sits beside the licence file; ChangeExtension
                    // replaces the last extension, so A.xml pairs with A.xml.history in the same
                    // folder.
                    m_SuppressExpiryWarning =
                        (!string.IsNullOrEmpty(this.LicenceFilePath) &&
                        File.Exists(this.LicenceFilePath) &&
                        File.Exists(Path.ChangeExtension(LicenceFilePath, ".xml.history")));
                }
                return m_SuppressExpiryWarning.Value;
            }
            set
            {
                // A history file is written only when turning suppression on while it is off, and
                // it records today's date in the current culture's short format. Setting false
                // only changes this instance's cached value and leaves any history file in place,
                // so a new instance reads true again.
                if (value && !this.SuppressExpiryWarning)
                {
                    if (!string.IsNullOrEmpty(LicenceFilePath) && File.Exists(LicenceFilePath))
                    {
                        string historyFileName = Path.ChangeExtension(LicenceFilePath, ".xml.history");
                        // Creating the writer with a file name overwrites any existing history
                        // file.
                        XmlTextWriter xmlTextWriter = new XmlTextWriter(historyFileName, System.Text.Encoding.Default);
                        xmlTextWriter.Formatting = Formatting.Indented;

                        // build the XML file
                        // <licenceHistory>
                        // <expiryWarning date="01/01/1999" />
                        // </licenceHistory>
                        xmlTextWriter.WriteStartElement("licenceHistory");
                        xmlTextWriter.WriteStartElement("expiryWarning");
                        xmlTextWriter.WriteAttributeString("date", DateTime.Today.ToShortDateString());
                        xmlTextWriter.WriteEndElement();
                        xmlTextWriter.WriteEndElement();

                        // close the history file, and let the file handle be released so that any other processes can
                        // read the licence file.
                        xmlTextWriter.Close();
                    }
                }
                m_SuppressExpiryWarning = value;
            }
        }


        public Exception LoadException
        {
            get { return m_LoadException; }
            private set { m_LoadException = value; }
        }

        internal string SignatureValue
        {
            get { return m_SignatureValue; }
            private set { m_SignatureValue = value; }
        }
        #endregion

        #region Protected Methods
        private void ClearCachedProperties()
        {
            // Going through the setter also clears m_IsLicenced, since FileNotFound is neither
            // valid nor expired.
            State = ProductLicenceState.FileNotFound;
            HasBeenTamperedWith = false;
            LoadException = null;
            m_LicenceFileCreationTime = DateTime.MinValue;
            m_EvaluationCopy = false;
            m_ExpiryDate = null;
            // New lists are assigned rather than cleared, so a list a caller got earlier from
            // FeaturesLicenced or ComputersLicenced keeps the old entries.
            m_FeaturesLicenced = new List<string>();
            m_UserName = null;
            m_Password = null;
            m_LicenceType = ProductLicenceType.Unknown;
            m_LicenceFor = null;
            m_LoadException = null;
            m_IssuedBy = null;
            m_IssuedTo = null;
            m_IsSiteLicence = null;
            m_IsComputerUserLicenced = null;
            m_HasExpired = null;
            m_ComputersLicenced = new List<string>();
            // FixedPeriod, LicenceAgreement, SignatureValue and the expiry-warning cache are not
            // reset here, so they keep their values across a refresh unless the reloaded file sets
            // them.
            m_HasLicenceAgreementBeenViewed = null;
        }

        #endregion

        public virtual bool IsFeatureLicenced(string featureName)
        {
            bool isLicenced = false;
            // Requires a current licence, which may trigger a timed reload, and an exact,
            // case-sensitive feature name; feature names are trimmed on load but not upper-cased,
            // unlike computer names.
            if (IsLicenced && FeaturesLicenced.Contains(featureName))
            {
                isLicenced = true;
            }
            return isLicenced;
        }

        public virtual void Refresh()
        {
            // Caches and state are cleared first so the reload starts from FileNotFound, and
            // LastRefreshTime is stamped afterwards even when the load failed.
            ClearCachedProperties();
            LoadXml(LicenceFilePath);
            LastRefreshTime = DateTime.Now;
        }

        protected override void LoadXml(string filePath)
        {
            try
            {
                // A null, empty or missing path leaves State as it was, which after
                // ClearCachedProperties is FileNotFound.
                if (!String.IsNullOrEmpty(filePath) && File.Exists(filePath))
                {
                    // Marks the file as found but not yet accepted; only Deserialize moves it on
                    // to LicenceInvalid, LicenceExpired or LicenceValid.
                    State = ProductLicenceState.FileNotLoaded;
                    // RefreshAsRequired later compares this creation time to decide whether the
                    // file was replaced.
                    LicenceFileCreationTime = File.GetCreationTime(filePath);

                    XmlDocument licenceDocument = new XmlDocument();
                    // A null resolver stops the document from fetching external DTDs or entities
                    // while it loads.
                    licenceDocument.XmlResolver = null;
                    licenceDocument.Load(filePath);

                    SignedXml signedXML = new SignedXml();


                    // Only the first element named Signature is checked; a file with none is
                    // marked as tampered with but is still parsed, and Deserialize turns that into
                    // LicenceInvalid.
                    XmlNodeList signatureNodeList = licenceDocument.GetElementsByTagName("Signature");
                    if (signatureNodeList != null && signatureNodeList.Count > 0)
                    {
                        signedXML.LoadXml((XmlElement)signatureNodeList[0]);
                        try
                        {
                            // In an XML signature the second child of Signature is normally
                            // SignatureValue; any failure to read it is ignored and leaves
                            // SignatureValue unchanged.
                            SignatureValue = signatureNodeList[0].ChildNodes[1].InnerText;
                        }
                        catch
                        {
                            // totally ignore any failures
                        }


                        // A failed check marks the licence as tampered with, and loading carries
                        // on.
                        if (!signedXML.CheckSignature())
                        {
                            HasBeenTamperedWith = true;
                        }
                    }
                    else
                    {
                        HasBeenTamperedWith = true;
                    }

                    // The descendant axis finds the first SoftwareLicence element at any depth
                    // below the document root.
                    XmlNode softwareLicenceNode = licenceDocument.SelectSingleNode("descendant::SoftwareLicence");
                    if (softwareLicenceNode == null)
                    {
                        State = ProductLicenceState.FileNotLoaded;
                        LoadException = new ProductLicenceFileException("Licence file was invalid. Did not contain a SoftwareLicence.");
                    }
                    else
                    {
                        // XmlNode and Deserialize come from the base class; the element is handed
                        // over and deserialized straight away.
                        XmlNode = softwareLicenceNode;
                        Deserialize();
                    }
                }
            }
            catch (Exception ex)
            {
                // Licence exceptions raised while loading are kept as they are; anything else is
                // wrapped in a ProductLicenceFileException, with the original as the inner
                // exception.
                if (ex is ProductLicenceException)
                {
                    LoadException = ex;
                }
                else
                {
                    LoadException = new ProductLicenceFileException("Unable to load licence file due to: " + ex.Message, ex);
                }

                // ProductLicenceStore.GetLicences skips licences left in this state.
                State = ProductLicenceState.FileNotLoaded;
            }
        }

        protected override void Deserialize()
        {
            if (XmlNode != null)
            {
                HasDeserialized = false;
                base.Deserialize();

                // State is chosen in priority order: tampering or no match for this computer or
                // user gives LicenceInvalid even when the licence has expired; otherwise an
                // expired date gives LicenceExpired; otherwise LicenceValid.
                // IsComputerUserLicenced and HasExpired compute and cache their answers here from
                // the freshly loaded fields.
                if (HasBeenTamperedWith || !IsComputerUserLicenced)
                {
                    State = ProductLicenceState.LicenceInvalid;
                }
                else if (HasExpired)
                {
                    State = ProductLicenceState.LicenceExpired;
                }
                else
                {
                    State = ProductLicenceState.LicenceValid;
                }
            }
        }

        protected override void Deserialize(XmlNode childNode)
        {
            // Elements that need custom parsing are routed by exact, case-sensitive name; every
            // other element goes to the base class.
            switch (childNode.Name)
            {
                case "ComputersLicenced":
                    this.DeserializeComputersLicenced(childNode);
                    break;
                case "FeaturesLicenced":
                    this.DeserializeFeaturesLicenced(childNode);
                    break;
                case "ExpiryDate":
                    this.DeserializeExpiryDate(childNode);
                    break;
                case "LicenceType":
                    this.DeserializeLicenceType(childNode);
                    break;
                case "LicenceAgreement":
                    this.DeserializeLicenceAggreement(childNode);
                    break;
                default:
                    base.Deserialize(childNode);
                    break;
            }
        }

        private void DeserializeComputersLicenced(XmlNode childNode)
        {
            foreach (XmlNode computerNameNode in childNode.ChildNodes)
            {
                // Names are trimmed and upper-cased so they compare with the upper-cased machine
                // and user names in IsComputerUserLicenced.
                ComputersLicenced.Add(computerNameNode.InnerText.Trim().ToUpper());
            }
        }

        private void DeserializeFeaturesLicenced(XmlNode childNode)
        {
            foreach (XmlNode featureNode in childNode.ChildNodes)
            {
                FeaturesLicenced.Add(featureNode.InnerText.Trim());
            }
        }

        private void DeserializeExpiryDate(XmlNode childNode)
        {
            m_ExpiryDate = null;
            DateTime parsedDate = DateTime.MinValue;
            // The en-GB format reads day before month whatever the machine's culture; the text
            // none in any letter case means no expiry, and anything else throws FormatException
            // rather than leaving the date unset.
            if (DateTime.TryParse(childNode.InnerText.Trim(), CultureInfo.GetCultureInfo("en-GB").DateTimeFormat, DateTimeStyles.None, out parsedDate))
            {
                m_ExpiryDate = parsedDate;
            }
            else if (childNode.InnerText.Trim().ToLower() == "none")
            {
                // MaxValue is never earlier than today, so HasExpired stays false.
                m_ExpiryDate = DateTime.MaxValue;
            }
            else
            {
                throw new FormatException("Unable to parse childNode.InnerText to datetime for ExpiryDate");
            }
        }

        private void DeserializeLicenceType(XmlNode childNode)
        {
            // replacing remove any spaces
            LicenceType = (ProductLicenceType)Enum.Parse(typeof(ProductLicenceType), childNode.InnerText.Replace(" ", ""), true);
        }

        private void DeserializeLicenceAggreement(XmlNode childNode)
        {
            // Licence Agreement will be written with <LicenceAgreement><PRODUCT_NAME><![CDATA[HTML]]></PRODUCTNAME></LicenceAgreement>
            // To decode, we need the first child of the LicenceAgreement node to be an XmlCDataSection and through the data attribute get the HTML.
            LicenceAgreement = (childNode.FirstChild as XmlCDataSection).Data;
        }

        protected virtual void RefreshAsRequired()
        {
            // Example: with the default 10 seconds and a last refresh at time t, a call at t+5
            // does nothing and a call at t+12 checks the file.
            if (LastRefreshTime.AddSeconds(RefreshFrequency) < DateTime.Now)
            {
                // Reloads when the file is gone, which includes a null path, or when its creation
                // time differs from the one recorded at load; an unchanged file only restamps
                // LastRefreshTime, so the next check waits another full interval.
                if (!File.Exists(LicenceFilePath) || File.GetCreationTime(LicenceFilePath) != this.LicenceFileCreationTime)
                {
                    Refresh();
                }
                else
                {
                    LastRefreshTime = DateTime.Now;
                }

            }

        }
    }

}
