using System;
using System.IO;
using System.Xml;
using System.Xml.Serialization;

namespace ZALLETIA.Products.Platform
{
	/// <summary>
	/// This class manages the State of the user's application usage with respect to the current product's licence file. 
	/// </summary>
	[XmlRoot(ElementName="licenceHistory")]
	public class ProductLicenceUserHistory
	{
		/// <summary>
		/// This is the file extension used for Licence History files.
		/// </summary>
		private const string HistoryFileExtension = ".history";

		#region private member variables
		/// <summary>
		/// This is the warning message that was last displayed in UI. It is marked as 0..1 but it is more of a 0..* in Practice.
		/// </summary>
		private ProductLicenceUserHistory.LicenceHistoryItem m_ExpiryWarning;

		/// <summary>
		/// This is the fully qualified expected path to the current user's licence history
		/// </summary>
		private string m_FilePath;

		/// <summary>
		/// This is whether the object's members have deviated from the containing file since it was last read or written.
		/// </summary>
		private bool m_IsDirty;

		/// <summary>
		/// This is the date that a licence agreement was last accepted by the user.
		/// </summary>
		private ProductLicenceUserHistory.LicenceHistoryItem m_LicenceAgreement;

		/// <summary>
		/// This is a generated value that will ensure that the history matches the current licence that the user is using. This is to support the audit and restore functionality.
		/// </summary>
		private string m_SignatureValue;

		#endregion

		#region constructor
		/// <summary>
		/// The default constructor for <see cref="ProductLicenceUserHistory"/>
		/// </summary>
		public ProductLicenceUserHistory()
		{
		}
		#endregion

		#region public properties

		/// <summary>
		/// <para>Gets/Sets the last expiry warning string used as part of the licence expiry mechanism.</para>
		/// <para>The encapsulating <see cref="ProductLicenceUserHistory"/> is set to dirty when assignment occurs.</para>
		/// </summary>
		[XmlElement(ElementName = "expiryWarning")]
		public ProductLicenceUserHistory.LicenceHistoryItem ExpiryWarning
		{
			get
			{
				return m_ExpiryWarning;
			}
			set
			{
				m_ExpiryWarning = value;
				// Any assignment marks the history dirty, even of the same value. XmlSerializer
				// also goes through this setter while loading.
				IsDirty = true;
			}
		}

		/// <summary>
		/// <para>Gets/Sets a boolean value indicating whether the user has viewed an expiry warning.</para>
		/// <para>Setting this value will update one of these two properties appropriately</para>
		/// <seealso cref="ExpiryWarning"/>
		/// </summary>
		[XmlIgnore]
		public bool HasViewedExpiryWarning
		{
			get
			{
				// This is derived from ExpiryWarning and is not serialised itself.
				return (ExpiryWarning != null);
			}
			set
			{
				if (value && ExpiryWarning == null)
				{
					// Only the first viewing is stamped, so setting true again keeps the earlier
					// date.
					ExpiryWarning = new LicenceHistoryItem(DateTime.Now);
				}
				else if (!value)
				{
					// Setting false clears the item and marks the history dirty even if it was
					// already null.
					ExpiryWarning = null;
				}
			}
		}

		/// <summary>
		/// Get property returning the fully qualified expected path to the current user's licence history
		/// </summary>
		[XmlIgnore]
		public string FilePath
		{
			get
			{
				return m_FilePath;
			}
			private set
			{
				m_FilePath = value;
			}
		}

		/// <summary>
		/// Gets whether the object's members have deviated from the containing file since it was last read or written.
		/// </summary>
		[XmlIgnore]
		public bool IsDirty
		{
			get
			{
				return m_IsDirty;
			}
			internal set
			{
				m_IsDirty = value;
			}
		}

		/// <summary>
		/// <para>Gets/Sets the last licence agreement date string used as part of the licence expiry mechanism.</para>
		/// <para>The encapsulating <see cref="ProductLicenceUserHistory"/> is set to dirty when assignment occurs.</para>
		/// </summary>
		[XmlElement(ElementName = "licenceAgreement")]
		public ProductLicenceUserHistory.LicenceHistoryItem LicenceAgreement
		{
			get
			{
				return m_LicenceAgreement;
			}
			set
			{
				m_LicenceAgreement = value;
				IsDirty = true;
			}
		}

		/// <summary>
		/// <para>Gets/Sets a boolean value indicating whether the user has viewed the licence agreement.</para>
		/// <para>Setting this value will update one of these two properties appropriately</para>
		/// <seealso cref="LicenceAgreement"/>
		/// </summary>
		[XmlIgnore]
		public bool HasViewedLicenceAgreement
		{
			get
			{
				return (LicenceAgreement != null);
			}
			set
			{
				// As with HasViewedExpiryWarning, the first acceptance date is kept and false
				// clears it.
				if (value && LicenceAgreement == null)
				{
					LicenceAgreement = new LicenceHistoryItem(DateTime.Now);
				}
				else if (!value)
				{
					LicenceAgreement = null;
				}
			}
		}

		/// <summary>
		/// <para>Gets/Sets a generated signature field used as part of the backup and restore mechanism to ensure that the history matches the current licence.</para> 
		/// </summary>
		[XmlElement(ElementName="signatureValue")]
		public string SignatureValue
		{
			get
			{
				return m_SignatureValue;
			}
			set
			{
				// Unlike the item setters, this does not mark the history dirty.
				m_SignatureValue = value;
			}
		}
		#endregion

		#region public methods

		/// <summary>
		/// Saves the current state of this object in a file appropriaite to current user and product licence.
		/// </summary>
		/// <remarks>If the user store cannot be made available, no action is taken and the method returns false.</remarks> 
		/// <returns>Returns true if the library has appropriate privilages to write the file.</returns>
		public bool Save()
		{
			bool isSaved = false;

			// Get the file path
			if (ProductLicenceStore.EnsureUserStoreExists())
			{
				// Write the file
				FileStream fileStream = null;
				try
				{
					// FilePath is set only by GetUserHistory, so a history built with the public
					// constructor has none. FileMode.Create overwrites any existing file, and
					// IsDirty is cleared only after serialising succeeds.
					fileStream = new FileStream(this.FilePath, FileMode.Create);
					XmlSerializer serializer = new XmlSerializer(typeof(ProductLicenceUserHistory));
					serializer.Serialize(fileStream, this);
					this.IsDirty = false;
				}
				finally
				{
					if (null != fileStream)
					{
						fileStream.Close();
					}
				}

				// False is returned only when the user store is unavailable; write or
				// serialisation failures throw instead.
				isSaved = true;
			}

			return isSaved;
		}

		/// <summary>
        /// Archives any existing history file.
        /// </summary>
        /// <param name="licenceFileName">The file name of the licence file.</param>
        public static void RemoveExistingUserHistory(string licenceFileName)
        {
            string historyPath = GetExpectedFilePath(licenceFileName);
            if (File.Exists(historyPath))
            {
                // Archives take the first unused suffix counting up from 00001, e.g.
                // licence.xml.history.00003.archive when 00001 and 00002 exist. Past 99999 the
                // suffix grows to six digits.
                string archivePath = String.Format("{0}.00001.archive", historyPath);
                int seed = 1;

                while (File.Exists(archivePath))
                {
                    archivePath = String.Format("{0}.{1}.archive", historyPath, seed.ToString("00000"));
                    seed++;
                }

                // Moving rather than deleting keeps earlier histories beside the new one.
                File.Move(historyPath, archivePath);
            }
        }
		
		/// <summary>
		/// Gets the <see cref="ProductLicenceUserHistory"/> object appropriate to the current user and product licence for the specified <see cref="ProductLicence"/>.
		/// </summary>
		/// <param name="productLicence">the <see cref="ProductLicence"/></param>
		/// <returns>Returns the instantiated <see cref="ProductLicenceUserHistory"/> Object</returns>
		/// <exception cref="System.ArgumentNullException">Thrown when <paramref name="productLicence"/> is null</exception>
		public static ProductLicenceUserHistory GetUserHistory(ProductLicence productLicence)
		{
			if (null == productLicence)
			{
				throw new ArgumentNullException("productLicence", "productLicence must not be null");
			}

			return GetUserHistory(productLicence.LicenceFile, productLicence.SignatureValue);

		}

		/// <summary>
		/// Instantiates te current object from the history file appropriate to the current user and product licence.
		/// </summary>
		/// <param name="licenceFileName">The file name of the licence file</param>
		/// <returns>Returns the instantiated <see cref="ProductLicenceUserHistory"/> Object</returns>
		public static ProductLicenceUserHistory GetUserHistory(string licenceFileName)
		{
			return GetUserHistory(licenceFileName, null);
		}

		/// <summary>
		/// Instantiates te current object from the history file appropriate to the current user and product licence.
		/// </summary>
		/// <param name="licenceFileName">The file name of the licence file</param>
		/// <param name="signatureValue">The expected signature value for the licence to assure that the history hasn't expired. If null this check is omitted</param>
		/// <returns>Returns the instantiated <see cref="ProductLicenceUserHistory"/> Object</returns>
		/// <exception cref="ArgumentException">Thrown if <paramref name="licenceFileName"/> is null or empty.</exception>
		public static ProductLicenceUserHistory GetUserHistory(string licenceFileName, string signatureValue)
		{
			if (String.IsNullOrEmpty(licenceFileName))
			{
				throw new ArgumentException("licenceFileName must not be null or Empty");
			}

			ProductLicenceUserHistory canidateHistory = null;

			// Get the expected history file name
			string filePath = ProductLicenceUserHistory.GetExpectedFilePath(licenceFileName);
			if (File.Exists(filePath))
			{
				// read the history
				FileStream fileStream = new FileStream(filePath, FileMode.Open);
				XmlSerializer serializer = new XmlSerializer(typeof(ProductLicenceUserHistory));
				canidateHistory = serializer.Deserialize(fileStream) as ProductLicenceUserHistory;
				fileStream.Close();
				// Deserialising runs the property setters, which mark the object dirty, so the
				// flag is reset to reflect the file just read.
				canidateHistory.IsDirty = false;

				// Check that the licence hasn't been updated and therefore unrelated to this history file. 
				if (!(String.IsNullOrEmpty(signatureValue)) && canidateHistory.SignatureValue != signatureValue)
				{
					// A null or empty signatureValue skips this check. On a mismatch the file is
					// archived and a fresh history with the new signature is returned, not yet
					// written to disk.
					canidateHistory = null;
					ProductLicenceUserHistory.RemoveExistingUserHistory(licenceFileName);
				}
			}

			if (canidateHistory == null)
			{
				// Create a new history
				canidateHistory = new ProductLicenceUserHistory();
				// A new history is not dirty even though no file exists yet, so only an explicit
				// Save writes it.
				canidateHistory.SignatureValue = signatureValue;
			}

			// Set the path
			canidateHistory.FilePath = filePath;
			// FilePath, set just above, is not serialised, so it is assigned on both loaded and
			// new histories.
			return canidateHistory;
		}

		/// <summary>
		/// Gets the expected user history file path for given licence file name.
		/// </summary>
		/// <param name="licenceFileName">The fully qualified file name of the licence.</param>
		/// <returns>Returns the file path that the user history is expected to be.</returns>
		public static string GetExpectedFilePath(string licenceFileName)
		{
			// Path.Combine discards the store folder when licenceFileName is rooted, so an
			// absolute licence path gives that path plus .history. For licence.xml the result is
			// licence.xml.history inside the store folder.
			return Path.Combine(ProductLicenceStore.ExpectedUserStoreFolder, licenceFileName) + HistoryFileExtension;
		}
		#endregion

		#region public types

		/// <summary>
		/// This represents a localised event and may optionally contain a message. Such as [date of issue of licence agreement, 'licence agreement accepted];
		/// </summary>
		public class LicenceHistoryItem
		{
			#region private members

			private string m_Date;
			private string m_Message;

			#endregion
			#region Constructors

			/// <summary>
			/// The default constructor for <see cref="LicenceHistoryItem"/>
			/// </summary>
			public LicenceHistoryItem()
			{

			}

			/// <summary>
			/// This constructor initialises the item with the specified date in the CurrentCulture format.
			/// </summary>
			/// <param name="warningDate">A date in system format</param>
			public LicenceHistoryItem(DateTime warningDate)
			{
				// The date is stored as the current culture's short-date string, so its text
				// depends on the culture in use when it was written.
				this.Date = warningDate.ToString("d", System.Globalization.CultureInfo.CurrentCulture);
			}

			/// <summary>
			/// This constructor initialises the item with the specified date in the CurrentCulture format and an associated message.
			/// </summary>
			/// <param name="warningDate">A date in system format</param>
			/// <param name="message">A message string describing the Item</param>
			public LicenceHistoryItem(DateTime warningDate, string message)
			{
				this.Date = warningDate.ToString("d", System.Globalization.CultureInfo.CurrentCulture);
				// Message is a private property, which XmlSerializer skips, so it is neither
				// written to nor read from the history file.
				this.Message = message;
			}

			#endregion

			#region public properties

			/// <summary>
			/// This is an expiry warning date as a localised string.
			/// </summary>
			[XmlAttribute(AttributeName = "date")]
			public string Date
			{
				get
				{
					return m_Date;
				}
				set
				{
					m_Date = value;
				}
			}

			/// <summary>
			/// This is an optional message describing the item. 
			/// </summary>
			[XmlAttribute(AttributeName = "message")]
			private string Message
			{
				get
				{
					return m_Message;
				}
				set
				{
					m_Message = value;
				}
			}
			#endregion
		}
		#endregion
	}
}
