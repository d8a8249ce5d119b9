/*
 * Holds the application's default settings and stores them as XML in a per-user config file. These
 * settings include candidate field names, date and time formats, colour-ramp and classification
 * options, the spatial reference and display symbols. Most setters mark appSettingsChanged only
 * when the value really differs, and SaveAppSettings writes the file only when that flag is set.
 * LoadAppSettings looks for the file in the roaming or local profile, or in a given folder,
 * deserializes a second instance and copies its values into this one. If no file is found it fills
 * in defaults and saves them straight away. Symbols are kept as ArcObjects XML strings so
 * XmlSerializer can store them, with ISymbol views that convert on each access.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using System.IO;
using System.Xml.Serialization;
using ESRI.ArcGIS.Display;
using ESRI.ArcGIS.Geodatabase;
using ESRI.ArcGIS.Geometry;
using ESRI.ArcGIS.esriSystem;


namespace ZALLETIA.CrimeAnalyst.Core
{
	/// <summary>
	/// CAApplicationSettings type used to save and load default settings for the CA App.
	/// </summary>
	[ComVisible(false)]
	public class CAApplicationSettings
	{
		/// <summary>
		/// SaveAppSettings reads this flag to decide whether to write. It is a private field with
		/// no property, so XmlSerializer never writes it to the file.
		/// </summary>
		bool appSettingsChanged = false;
		string m_defaultDirectory;
		string m_standardQueryDirectory;
		string m_userQueryDirectory;
		/// <summary>
		/// Each list holds candidate field names as strings. After a default load, for example, the
		/// X list is {"Easting", "X", "X_Coord"}.
		/// </summary>
		ArrayList m_defaultFromDateFields;
		ArrayList m_defaultFromTimeFields;
		ArrayList m_defaultToDateFields;
		ArrayList m_defaultToTimeFields;
		ArrayList m_defaultXCoordFields;
		ArrayList m_defaultYCoordFields;
		ArrayList m_defaultJoinFields;
		ArrayList m_defaultCrimeNoFields;
		/// <summary>
		/// These hold .NET custom format strings such as "dd/MM/yyyy". Their defaults are assigned
		/// in LoadAppSettings.
		/// </summary>
		ArrayList m_dateFormats;
		ArrayList m_timeFormats;
		ArrayList m_dateTimeFormats;
		ArrayList m_defaultWeightFields;
		bool m_useSDE;
		string m_defaultSDEConnection;
		ArrayList m_defaultClassificationFields;
		ArrayList m_defaultLabelFields;
		string m_defaultRasterLocation;
		bool m_layerAlphaOrder;
		bool m_fieldAlphaOrder;
		bool m_useAliasNames;
		/// <summary>
		/// The initializers give the values of a newly constructed instance. LoadAppSettings
		/// assigns its own defaults when no file exists, and a few of those differ: DCInverted and
		/// CCInverted become false, and CCClasses becomes 4 instead of 6.
		/// </summary>
		string m_HSColourRamp = "Spectrum-Full Bright";
		bool m_HSInverted = true;
		byte m_HSTransparancy;
		string m_DCColourRamp = "Slope";
		bool m_DCInverted = true;
		byte m_DCClasses = 6;
		string m_CCColourRamp = "Slope";
		bool m_CCInverted = true;
		byte m_CCClasses = 6;
		string m_CCMethod = "Standard Deviation";
		bool m_dateFormatStamp = true;
		bool m_dateRecordingSingle = true;
		ArrayList m_defaultLayers;
		short m_highwayPriority = 75;
		bool m_HSStretched = true;
		byte m_HSClasses = 9;
		int m_spatialReference;
		/// <summary>
		/// These are the same domain values that LoadAppSettings assigns when it builds defaults.
		/// </summary>
		XYDomain m_xYDomain = new XYDomain(-400000.0, 1747483.645, -400000.0, 1747483.645);
		string m_PRJFilePath = "";
		string m_CurrLanguage = "";
		string m_SDEConfigurationKeyword = "";
		int m_dcZeroColour;
		int m_hsZeroColour;
		int m_ccZeroColour;
		int m_rvSizeFrom = 4;
		int m_rvSizeTo = 20;
		int m_rvClasses = 5;
		/// <summary>
		/// Each string holds an ArcObjects XML form of an ISymbol. An empty string means no symbol
		/// has been made yet, and the matching string getter then generates a default.
		/// </summary>
		string m_jtcSymbolString = "";
		string m_seqSingleSymbolString = "";
        string m_seqGroupSymbolString = "";
        string m_rvTemplateSymbolString = "";

		/// <summary>
		/// This one shared resource manager supplies the config file name and every message text
		/// shown here.
		/// </summary>
		CAResourceManager _resourceManager = CAResourceManager.Instance;

		/// <summary>
		/// This string is saved and loaded like the others. When the loaded PRJFilePath points to
		/// an existing file, LoadAppSettings replaces it with a string exported from that file.
		/// </summary>
		string _alternateSpatialReferenceString = "";

		/// <summary>
		/// Both save and load append this fragment to a profile folder. The config file inside it
		/// is named after the same "Name" resource.
		/// </summary>
		string m_userpath;

		/// <summary>
		/// True selects LocalApplicationData for SaveAppSettings and false selects ApplicationData.
		/// LoadAppSettings sets it from where the file was found or, when none is found, from
		/// CAUtility.UsingLocalProfile. A load from an explicit folder leaves it as it was.
		/// </summary>
		private bool m_local = true;

        /// <summary>
        /// Builds the profile-relative part of the config path, for example "\ZALLETIA\" plus the
        /// "Name" resource. GetFolderPath returns no trailing backslash, so this is appended
        /// straight after it.
        /// </summary>
        public CAApplicationSettings()
        {
            m_userpath = "\\ZALLETIA\\" + _resourceManager.GetResource("CrimeAnalyst", "Name");
        }

        /// <summary>
        /// Like most properties below, the setter compares with != and marks a change only when the
        /// value differs. Assigning an equal value leaves appSettingsChanged as it was.
        /// </summary>
        public string DefaultDirectory
        {
            get{ return m_defaultDirectory;}
            set
            {
                if(value != m_defaultDirectory) 
                {
                    m_defaultDirectory = value;
                    appSettingsChanged = true;
                }
            }
        }

		public string StandardQueryDirectory
		{
			get{ return m_standardQueryDirectory;}
			set
			{
				if(value != m_standardQueryDirectory) 
				{
					m_standardQueryDirectory = value;
					appSettingsChanged = true;
				}
			}
		}

		public string UserQueryDirectory
		{
			get{ return m_userQueryDirectory;}
			set
			{
				if(value != m_userQueryDirectory) 
				{
					m_userQueryDirectory = value;
					appSettingsChanged = true;
				}
			}
		}

		public string DefaultRasterLocation
		{
			get{ return m_defaultRasterLocation;}
			set
			{
				if(value != m_defaultRasterLocation) 
				{
					m_defaultRasterLocation = value;
					appSettingsChanged = true;
				}
			}
		}

		/// <summary>
		/// For ArrayList properties, != compares references. Adding items to the list returned by
		/// the getter changes what is saved but does not set appSettingsChanged; only assigning a
		/// different list object does.
		/// </summary>
		public ArrayList DefaultFromDateFields
		{
			get{ return m_defaultFromDateFields;}
			set
			{
				if(value != m_defaultFromDateFields) 
				{
					m_defaultFromDateFields = value;
					appSettingsChanged = true;
				}
			}
		}

		public ArrayList DefaultFromTimeFields
		{
			get{ return m_defaultFromTimeFields;}
			set
			{
				if(value != m_defaultFromTimeFields) 
				{
					m_defaultFromTimeFields = value;
					appSettingsChanged = true;
				}
			}
		}

		public ArrayList DefaultToDateFields
		{
			get{ return m_defaultToDateFields;}
			set
			{
				if(value != m_defaultToDateFields) 
				{
					m_defaultToDateFields = value;
					appSettingsChanged = true;
				}
			}
		}

		public ArrayList DefaultToTimeFields
		{
			get{ return m_defaultToTimeFields;}
			set
			{
				if(value != m_defaultToTimeFields) 
				{
					m_defaultToTimeFields = value;
					appSettingsChanged = true;
				}
			}
		}

		public ArrayList DefaultXCoordFields
		{
			get{ return m_defaultXCoordFields;}
			set
			{
				if(value != m_defaultXCoordFields) 
				{
					m_defaultXCoordFields = value;
					appSettingsChanged = true;
				}
			}
		}

		public ArrayList DefaultYCoordFields
		{
			get{ return m_defaultYCoordFields;}
			set
			{
				if(value != m_defaultYCoordFields) 
				{
					m_defaultYCoordFields = value;
					appSettingsChanged = true;
				}
			}
		}

		public ArrayList DefaultWeightFields
		{
			get{ return m_defaultWeightFields;}
			set
			{
				if(value != m_defaultWeightFields) 
				{
					m_defaultWeightFields = value;
					appSettingsChanged = true;
				}
			}
		}

		public ArrayList DefaultClassificationFields
		{
			get{ return m_defaultClassificationFields;}
			set
			{
				if(value != m_defaultClassificationFields) 
				{
					m_defaultClassificationFields = value;
					appSettingsChanged = true;
				}
			}
		}

		public ArrayList DefaultLabelFields
		{
			get{ return m_defaultLabelFields;}
			set
			{
				if(value != m_defaultLabelFields) 
				{
					m_defaultLabelFields = value;
					appSettingsChanged = true;
				}
			}
		}

		public ArrayList DefaultJoinFields
		{
			get{ return m_defaultJoinFields;}
			set
			{
				if(value != m_defaultJoinFields) 
				{
					m_defaultJoinFields = value;
					appSettingsChanged = true;
				}
			}
		}

		public ArrayList DefaultCrimeNoFields
		{
			get{ return m_defaultCrimeNoFields;}
			set
			{
				if(value != m_defaultCrimeNoFields) 
				{
					m_defaultCrimeNoFields = value;
					appSettingsChanged = true;
				}
			}
		}

		public ArrayList DateFormats
		{
			get{ return m_dateFormats;}
			set
			{
				if(value != m_dateFormats) 
				{
					m_dateFormats = value;
					appSettingsChanged = true;
				}
			}
		}

		public ArrayList TimeFormats
		{
			get{ return m_timeFormats;}
			set
			{
				if(value != m_timeFormats) 
				{
					m_timeFormats = value;
					appSettingsChanged = true;
				}
			}
		}

		public ArrayList DateTimeFormats
		{
			get{ return m_dateTimeFormats;}
			set
			{
				if(value != m_dateTimeFormats) 
				{
					m_dateTimeFormats = value;
					appSettingsChanged = true;
				}
			}
		}

		public bool UseSDE
		{
			get{ return m_useSDE;}
			set
			{
				if(value != m_useSDE) 
				{
					m_useSDE = value;
					appSettingsChanged = true;
				}
			}
		}

		public string DefaultSDEConnection
		{
			get{ return m_defaultSDEConnection;}
			set
			{
				if(value != m_defaultSDEConnection) 
				{
					m_defaultSDEConnection = value;
					appSettingsChanged = true;
				}
			}
		}

		public bool LayerAlphaOrder
		{
			get{ return m_layerAlphaOrder;}
			set
			{
				if(value != m_layerAlphaOrder) 
				{
					m_layerAlphaOrder = value;
					appSettingsChanged = true;
				}
			}
		}

		public bool FieldAlphaOrder
		{
			get{ return m_fieldAlphaOrder;}
			set
			{
				if(value != m_fieldAlphaOrder) 
				{
					m_fieldAlphaOrder = value;
					appSettingsChanged = true;
				}
			}
		}

		public bool UseAliasNames
		{
			get{ return m_useAliasNames;}
			set
			{
				if(value != m_useAliasNames) 
				{
					m_useAliasNames = value;
					appSettingsChanged = true;
				}
			}
		}

		public string HSColourRamp
		{
			get{ return m_HSColourRamp;}
			set
			{
				if(value != m_HSColourRamp) 
				{
					m_HSColourRamp = value;
					appSettingsChanged = true;
				}
			}
		}

		public bool HSInverted
		{
			get{ return m_HSInverted;}
			set
			{
				if(value != m_HSInverted) 
				{
					m_HSInverted = value;
					appSettingsChanged = true;
				}
			}
		}

		/// <summary>
		/// A byte, so values range from 0 to 255. LoadAppSettings sets it to 0 when it builds
		/// defaults.
		/// </summary>
		public byte HSTransparancy
		{
			get{ return m_HSTransparancy;}
			set
			{
				if(value != m_HSTransparancy) 
				{
					m_HSTransparancy = value;
					appSettingsChanged = true;
				}
			}
		}

		public string DCColourRamp
		{
			get{ return m_DCColourRamp;}
			set
			{
				if(value != m_DCColourRamp) 
				{
					m_DCColourRamp = value;
					appSettingsChanged = true;
				}
			}
		}

		public bool DCInverted
		{
			get{ return m_DCInverted;}
			set
			{
				if(value != m_DCInverted) 
				{
					m_DCInverted = value;
					appSettingsChanged = true;
				}
			}
		}

		/// <summary>
		/// This class count is a byte, like CCClasses and HSClasses. Its default is 6 both here and
		/// in LoadAppSettings.
		/// </summary>
		public byte DCClasses
		{
			get{ return m_DCClasses;}
			set
			{
				if(value != m_DCClasses) 
				{
					m_DCClasses = value;
					appSettingsChanged = true;
				}
			}
		}

		public string CCColourRamp
		{
			get{ return m_CCColourRamp;}
			set
			{
				if(value != m_CCColourRamp) 
				{
					m_CCColourRamp = value;
					appSettingsChanged = true;
				}
			}
		}

		public bool CCInverted
		{
			get{ return m_CCInverted;}
			set
			{
				if(value != m_CCInverted) 
				{
					m_CCInverted = value;
					appSettingsChanged = true;
				}
			}
		}

		public byte CCClasses
		{
			get{ return m_CCClasses;}
			set
			{
				if(value != m_CCClasses) 
				{
					m_CCClasses = value;
					appSettingsChanged = true;
				}
			}
		}

		public string CCMethod
		{
			get{ return m_CCMethod;}
			set
			{
				if(value != m_CCMethod) 
				{
					m_CCMethod = value;
					appSettingsChanged = true;
				}
			}
		}

		public bool DateFormatStamp
		{
			get{ return m_dateFormatStamp;}
			set
			{
				if(value != m_dateFormatStamp) 
				{
					m_dateFormatStamp = value;
					appSettingsChanged = true;
				}
			}
		}

		public bool DateRecordingSingle
		{
			get{ return m_dateRecordingSingle;}
			set
			{
				if(value != m_dateRecordingSingle) 
				{
					m_dateRecordingSingle = value;
					appSettingsChanged = true;
				}
			}
		}

		public ArrayList DefaultLayers
		{
			get{ return m_defaultLayers;}
			set
			{
				if(value != m_defaultLayers) 
				{
					m_defaultLayers = value;
					appSettingsChanged = true;
				}
			}
		}

		/// <summary>
		/// A short whose default is 75, both in the initializer and in LoadAppSettings.
		/// </summary>
		public short HighwayPriority
		{
			get{ return m_highwayPriority;}
			set
			{
				if(value != m_highwayPriority) 
				{
					m_highwayPriority = value;
					appSettingsChanged = true;
				}
			}
		}

		public bool HSStretched
		{
			get{ return m_HSStretched;}
			set
			{
				if(value != m_HSStretched) 
				{
					m_HSStretched = value;
					appSettingsChanged = true;
				}
			}
		}

		public byte HSClasses
		{
			get{ return m_HSClasses;}
			set
			{
				if(value != m_HSClasses) 
				{
					m_HSClasses = value;
					appSettingsChanged = true;
				}
			}
		}

		/// <summary>
		/// Unlike the other setters, this one sets appSettingsChanged even when the new value
		/// equals the stored one.
		/// </summary>
		public int SpatialReference
		{
			get{ return m_spatialReference;}
			set
			{
				m_spatialReference = value;
				appSettingsChanged = true;
			}
		}

		/// <summary>
		/// This setter never sets appSettingsChanged. A new domain is therefore written only when
		/// some other change makes SaveAppSettings write.
		/// </summary>
		public XYDomain XYDomain
		{
			get{ return m_xYDomain;}
			set{ m_xYDomain = value;}
		}

		public string PRJFilePath
		{
			get{ return m_PRJFilePath;}
			set
			{
				if(value != m_PRJFilePath) 
				{
					m_PRJFilePath = value;
					appSettingsChanged = true;
				}
			}
		}

		public string AlternateSpatialReferenceString
		{
			get{ return _alternateSpatialReferenceString;}
			set
			{
				if(value != _alternateSpatialReferenceString) 
				{
					_alternateSpatialReferenceString = value;
					appSettingsChanged = true;
				}
			}
		}

		/// <summary>
		/// LoadAppSettings assigns this through the setter. Loading any language other than the
		/// initial "" therefore marks the instance as changed.
		/// </summary>
		public string CurrLanguage
		{
			get{ return m_CurrLanguage;}
			set
			{
				if(value != m_CurrLanguage) 
				{
					m_CurrLanguage = value;
					appSettingsChanged = true;
				}
			}
		}

		public string DefaultSDEConfigurationKeyword
		{
			get{ return m_SDEConfigurationKeyword;}
			set
			{
				if(value != m_SDEConfigurationKeyword) 
				{
					m_SDEConfigurationKeyword = value;
					appSettingsChanged = true;
				}
			}
		}

		public int DCZeroColour
		{
			get{ return m_dcZeroColour;}
			set
			{
				if(value != m_dcZeroColour) 
				{
					m_dcZeroColour = value;
					appSettingsChanged = true;
				}
			}
		}

		public int HSZeroColour
		{
			get{ return m_hsZeroColour;}
			set
			{
				if(value != m_hsZeroColour) 
				{
					m_hsZeroColour = value;
					appSettingsChanged = true;
				}
			}
		}

		public int CCZeroColour
		{
			get{ return m_ccZeroColour;}
			set
			{
				if(value != m_ccZeroColour) 
				{
					m_ccZeroColour = value;
					appSettingsChanged = true;
				}
			}
		}

		/// <summary>
		/// The default range is 4 to 20 with 5 classes, both in the initializers and in
		/// LoadAppSettings.
		/// </summary>
		public int RVSizeFrom
		{
			get{ return m_rvSizeFrom;}
			set
			{
				if(value != m_rvSizeFrom) 
				{
					m_rvSizeFrom = value;
					appSettingsChanged = true;
				}
			}
		}

		public int RVSizeTo
		{
			get{ return m_rvSizeTo;}
			set
			{
				if(value != m_rvSizeTo) 
				{
					m_rvSizeTo = value;
					appSettingsChanged = true;
				}
			}
		}

		public int RVClasses
		{
			get{ return m_rvClasses;}
			set
			{
				if(value != m_rvClasses) 
				{
					m_rvClasses = value;
					appSettingsChanged = true;
				}
			}
		}

		/// <summary>
		/// XmlSerializer reads and writes this string, not the ISymbol view. When the string is
		/// empty, the getter builds the default symbol and stores it through JTCSymbol. It then
		/// sets appSettingsChanged back to false, so making a default on read does not by itself
		/// cause a save.
		/// </summary>
		public string JTCSymbolString 
		{
			get
			{
				if(String.IsNullOrEmpty(m_jtcSymbolString))
				{
					this.JTCSymbol = this.CreateDefaultJourneyToCrimeSymbol();
					appSettingsChanged = false;
				}
				return m_jtcSymbolString;
			}
			// XmlSerializer uses this setter while reading the file. Unlike most setters, it does
			// not set appSettingsChanged.
			set
			{
				if(value != m_jtcSymbolString) 
				{
					m_jtcSymbolString = value;
				}
			}
		}
		/// <summary>
		/// [XmlIgnore] keeps the COM symbol out of the XML. The getter reads m_jtcSymbolString
		/// directly, so it does not fill in a default first. It rebuilds a new ISymbol on each
		/// call, and edits to the returned object are kept only if it is assigned back.
		/// </summary>
		[XmlIgnore]
		public ISymbol JTCSymbol 
		{
			get
			{
				IXMLSerializer ser = new XMLSerializerClass();
				Object symObj = ser.LoadFromString(m_jtcSymbolString, null, null);
				IXMLPersistedObject persisted = symObj as IXMLPersistedObject;
				ISymbol sym = persisted.Object as ISymbol;
				return sym;
			}
			// The symbol is wrapped in an XMLPersistedObject and serialized to a string, which
			// replaces the stored one and marks the settings changed.
			set
			{
				IXMLPersistedObject persisted = new XMLPersistedObjectClass();
				persisted.Object = value;

				IXMLSerializer ser = new XMLSerializerClass();
				m_jtcSymbolString = ser.SaveToString(persisted, null, null);
				appSettingsChanged = true;
			}
		}

		public string SeqSingleSymbolString 
		{
			get
			{
				if(String.IsNullOrEmpty(m_seqSingleSymbolString))
				{
					// This is the same fill-on-empty step as for JTCSymbolString, using the
					// default sequencer symbol.
					this.SeqSingleSymbol = this.CreateDefaultSequencerSymbol();
					appSettingsChanged = false;
				}
				return m_seqSingleSymbolString;
			}
			set
			{
				if(value != m_seqSingleSymbolString) 
				{
					m_seqSingleSymbolString = value;
				}
			}
		}
		[XmlIgnore]
		public ISymbol SeqSingleSymbol 
		{
			get
			{
				IXMLSerializer ser = new XMLSerializerClass();
				// This getter reads through SeqSingleSymbolString rather than the field, so an
				// empty string is first replaced by the default sequencer symbol.
				Object symObj = ser.LoadFromString(this.SeqSingleSymbolString, null, null);
				IXMLPersistedObject persisted = symObj as IXMLPersistedObject;
				ISymbol sym = persisted.Object as ISymbol;
				return sym;
			}
			set
			{
				IXMLPersistedObject persisted = new XMLPersistedObjectClass();
				persisted.Object = value;

				IXMLSerializer ser = new XMLSerializerClass();
				m_seqSingleSymbolString = ser.SaveToString(persisted, null, null);
				appSettingsChanged = true;
			}
		}

		public string SeqGroupSymbolString 
		{
			get
			{
				if(String.IsNullOrEmpty(m_seqGroupSymbolString))
				{
					// The group symbol starts from the same default as the single symbol: a black
					// line with an arrow.
					this.SeqGroupSymbol = this.CreateDefaultSequencerSymbol();
					appSettingsChanged = false;
				}
				return m_seqGroupSymbolString;
			}
			set
			{
				if(value != m_seqGroupSymbolString) 
				{
					m_seqGroupSymbolString = value;
				}
			}
		}
		[XmlIgnore]
		public ISymbol SeqGroupSymbol 
		{
			get
			{
				IXMLSerializer ser = new XMLSerializerClass();
				// Reading through the string property fills in the default when the stored string
				// is empty.
				Object symObj = ser.LoadFromString(this.SeqGroupSymbolString, null, null);
				IXMLPersistedObject persisted = symObj as IXMLPersistedObject;
				ISymbol sym = persisted.Object as ISymbol;
				return sym;
			}
			set
			{
				IXMLPersistedObject persisted = new XMLPersistedObjectClass();
				persisted.Object = value;

				IXMLSerializer ser = new XMLSerializerClass();
				m_seqGroupSymbolString = ser.SaveToString(persisted, null, null);
				appSettingsChanged = true;
			}
		}

		public string RVTemplateSymbolString 
		{
			get
			{
				if(String.IsNullOrEmpty(m_rvTemplateSymbolString))
				{
					// The default is the black circle marker from CreateDefaultRVSymbol.
					this.RVTemplateSymbol = this.CreateDefaultRVSymbol();
					appSettingsChanged = false;
				}
				return m_rvTemplateSymbolString;
			}
			set
			{
				if(value != m_rvTemplateSymbolString) 
				{
					m_rvTemplateSymbolString = value;
				}
			}
		}
		[XmlIgnore]
		public ISymbol RVTemplateSymbol 
		{
			get
			{
				IXMLSerializer ser = new XMLSerializerClass();
				// Reading through RVTemplateSymbolString fills in the default marker before
				// parsing when the stored string is empty.
				Object symObj = ser.LoadFromString(this.RVTemplateSymbolString, null, null);
				IXMLPersistedObject persisted = symObj as IXMLPersistedObject;
				ISymbol sym = persisted.Object as ISymbol;
				return sym;
			}
			set
			{
				IXMLPersistedObject persisted = new XMLPersistedObjectClass();
				persisted.Object = value;

				IXMLSerializer ser = new XMLSerializerClass();
				m_rvTemplateSymbolString = ser.SaveToString(persisted, null, null);
				appSettingsChanged = true;
			}
		}

		/// <summary>
		/// Writes this instance to "&lt;profile&gt;\ZALLETIA\&lt;Name&gt;\&lt;Name&gt;.config". The
		/// profile is LocalApplicationData or ApplicationData, chosen by m_local. The file is
		/// overwritten, not appended. Nothing happens if no change was recorded.
		/// </summary>
		public void SaveAppSettings()
		{
			// Nothing in this method sets appSettingsChanged back to false, so every later call
			// writes the file again.
			if(appSettingsChanged)
			{
				StreamWriter sw = null;
				try
				{
					// The serializer writes the public read/write properties. The ISymbol views
					// are skipped through XmlIgnore, and the string forms are written in their
					// place.
					XmlSerializer s = new XmlSerializer(typeof(CAApplicationSettings));
					string saveLocation;
					if(m_local)
					{
						saveLocation = System.Environment.GetFolderPath(System.Environment.SpecialFolder.LocalApplicationData) + m_userpath;
					}
					else
					{
						saveLocation = System.Environment.GetFolderPath(System.Environment.SpecialFolder.ApplicationData) + m_userpath;
					}
					// CreateDirectory makes every missing folder in the path, including the
					// ZALLETIA parent.
					if(!(Directory.Exists(saveLocation)))
					{
						Directory.CreateDirectory(saveLocation);
					}
					sw = new StreamWriter(saveLocation + "\\" + _resourceManager.GetResource("CrimeAnalyst", "Name") + ".config", false);
					// The inner catch reports a failure of serialization itself. The outer catch
					// reports errors from building the path, the folder or the file, and includes
					// the full exception text.
					try
					{
						// Serialization calls the symbol string getters, so any empty symbol
						// string is replaced by its default before it is written.
						s.Serialize(sw, this);
					}
					catch(Exception)
					{
						MessageBox.Show(_resourceManager.GetResource("CrimeAnalyst2", "CldNotWriteConfigFile"), _resourceManager.GetResource("CrimeAnalyst2", "Config"));
					}
				}
				catch(Exception e)
				{
					MessageBox.Show(_resourceManager.GetResource("CrimeAnalyst", "ErrorMessage") + _resourceManager.GetResource("CrimeAnalyst", "ShortTitle") + ".\n" + e.ToString(), _resourceManager.GetResource("CrimeAnalyst", "ShortTitle"));
				}
				finally
				{
					// The writer is closed on success and on failure. It is still null if the
					// error came before the file was opened.
					if(sw != null)
					{
						sw.Close();
					}
				}
			}
		}

		/// <summary>
		/// Returns false only when fromLocation names a folder with no config file. Exceptions from
		/// deserializing or from reading a PRJ file are not caught here and reach the caller, but
		/// the stream is still closed by the finally block.
		/// </summary>
		public bool LoadAppSettings(string fromLocation)
		{
			XmlSerializer s = null;
			FileStream fs = null;
			try
			{
				s = new XmlSerializer(typeof(CAApplicationSettings));

				FileInfo fi;
				// With no folder given, the roaming profile is tried first, then the local one. If
				// only LocalApplicationData holds the file, m_local becomes true and later saves
				// go back there.
				if(String.IsNullOrEmpty(fromLocation))
				{
					s = new XmlSerializer(typeof(CAApplicationSettings));
					fi = new FileInfo(System.Environment.GetFolderPath(System.Environment.SpecialFolder.ApplicationData) + this.m_userpath + "\\" + _resourceManager.GetResource("CrimeAnalyst", "Name") + ".config");
					if(!(fi.Exists))
					{
						fi = new FileInfo(System.Environment.GetFolderPath(System.Environment.SpecialFolder.LocalApplicationData) + this.m_userpath + "\\" + _resourceManager.GetResource("CrimeAnalyst", "Name") + ".config");
						// m_local is set to true here even when the local file is missing too. In
						// that case the default branch below replaces the value.
						m_local = true;
					}
					else
					{
						m_local = false;
					}
				}
				else
				{
					// The file name is the same as in the profile folders, joined to fromLocation
					// with a backslash. m_local is not touched on this path.
					fi = new FileInfo(fromLocation + "\\" + _resourceManager.GetResource("CrimeAnalyst", "Name") + ".config");
					if(!(fi.Exists))
					{
						MessageBox.Show(_resourceManager.GetResource("CrimeAnalyst2", "CouldNotFindConfig1") + " " + fi.FullName + ". " + _resourceManager.GetResource("CrimeAnalyst2", "CouldNotFindConfig2"), _resourceManager.GetResource("CrimeAnalyst", "ShortTitle"));
						return false;
					}
				}
				// A missing file reaches this test only from the profile search. The default
				// branch therefore runs only when neither profile holds a config.
				if(fi.Exists)
				{
					fs = fi.OpenRead();
					// The deserializer builds a separate instance through the public constructor
					// and setters. Copying into fields keeps this instance's appSettingsChanged
					// unset, except where a value goes through CurrLanguage.
					CAApplicationSettings obj = (CAApplicationSettings)s.Deserialize(fs);
					m_defaultDirectory = obj.DefaultDirectory;
					m_standardQueryDirectory = obj.StandardQueryDirectory;
					m_userQueryDirectory = obj.UserQueryDirectory;
					m_defaultFromDateFields = obj.DefaultFromDateFields;
					m_defaultFromTimeFields = obj.DefaultFromTimeFields;
					m_defaultToDateFields = obj.DefaultToDateFields;
					m_defaultToTimeFields = obj.DefaultToTimeFields;
					m_defaultXCoordFields = obj.DefaultXCoordFields;
					m_defaultYCoordFields = obj.DefaultYCoordFields;
					m_defaultJoinFields = obj.DefaultJoinFields;
					m_defaultCrimeNoFields = obj.DefaultCrimeNoFields;
					m_dateFormats = obj.DateFormats;
					m_timeFormats = obj.TimeFormats;
					m_dateTimeFormats = obj.DateTimeFormats;
					m_defaultWeightFields = obj.DefaultWeightFields;
					m_useSDE = obj.UseSDE;
					m_defaultSDEConnection = obj.DefaultSDEConnection;
					m_defaultClassificationFields = obj.DefaultClassificationFields;
					m_defaultLabelFields = obj.DefaultLabelFields;
					m_defaultRasterLocation = obj.DefaultRasterLocation;
					m_layerAlphaOrder = obj.LayerAlphaOrder;
					m_fieldAlphaOrder = obj.FieldAlphaOrder;
					m_useAliasNames = obj.UseAliasNames;
					m_HSColourRamp = obj.HSColourRamp;
					// These two values are read from obj's private fields directly. This is
					// allowed inside the same class and gives the same values as the properties.
					m_HSInverted = obj.m_HSInverted;
					m_HSTransparancy = obj.m_HSTransparancy;
					m_DCColourRamp = obj.DCColourRamp;
					m_DCInverted = obj.DCInverted;
					m_DCClasses = obj.DCClasses;
					m_CCColourRamp = obj.CCColourRamp;
					m_CCInverted = obj.CCInverted;
					m_CCClasses = obj.CCClasses;
					m_CCMethod = obj.CCMethod;
					m_dateFormatStamp = obj.DateFormatStamp;
					m_dateRecordingSingle = obj.DateRecordingSingle;
					m_defaultLayers = obj.DefaultLayers;
					m_highwayPriority = obj.HighwayPriority;
					m_HSStretched = obj.HSStretched;
					m_HSClasses = obj.HSClasses;
					m_spatialReference = obj.SpatialReference;
					m_PRJFilePath = obj.PRJFilePath;
					// Both values are assigned through properties. XYDomain never marks a change,
					// while CurrLanguage does when the language differs from the current one.
					this.XYDomain = obj.XYDomain;
					this.CurrLanguage = obj.CurrLanguage;
					m_SDEConfigurationKeyword = obj.DefaultSDEConfigurationKeyword;
					m_dcZeroColour = obj.DCZeroColour;
					m_hsZeroColour = obj.HSZeroColour;
					m_ccZeroColour = obj.CCZeroColour;
					m_rvSizeFrom = obj.RVSizeFrom;
					m_rvSizeTo = obj.RVSizeTo;
					m_rvClasses = obj.RVClasses;
					// Reading these getters on obj fills in a default for any symbol missing from
					// the file. This instance therefore receives a default string rather than an
					// empty one.
					m_jtcSymbolString = obj.JTCSymbolString;
					m_seqSingleSymbolString = obj.SeqSingleSymbolString;
                    m_seqGroupSymbolString = obj.SeqGroupSymbolString;
                    m_rvTemplateSymbolString = obj.RVTemplateSymbolString;
					_alternateSpatialReferenceString = obj.AlternateSpatialReferenceString;

					// If there's a PRJ Path try to create a Alt spatial reference from it and assign the results to the alt string avaible from the getter.

					if(!string.IsNullOrEmpty(obj.PRJFilePath) &&
						obj.PRJFilePath != "ESRI Coordinate System Folder")
					{
						// A PRJ path that is empty, equal to that literal text, or naming a
						// missing file leaves the loaded alternate string in place.
						if(System.IO.File.Exists(obj.PRJFilePath))
						{
							// SpatialReferenceEnvironment builds an ISpatialReference from the
							// contents of the PRJ file.
							ISpatialReferenceFactory spatialRefFactory = new SpatialReferenceEnvironmentClass();
							ISpatialReference newSpatialRef = spatialRefFactory.CreateESRISpatialReferenceFromPRJFile(obj.PRJFilePath);

							//Get the export strings

							IESRISpatialReferenceGEN espatialRefGEN = (IESRISpatialReferenceGEN)newSpatialRef;
							string exportString = "";
							int wkid;

							espatialRefGEN.ExportToESRISpatialReference(out exportString, out wkid);

							// The string exported from the PRJ file replaces whatever
							// AlternateSpatialReferenceString the config file held.
							_alternateSpatialReferenceString = exportString;

						}
					}
				}
				else
				{
					// This branch runs when no config file exists in either profile. It picks the
					// profile to use, builds a complete set of defaults and saves them.
					m_local = CAUtility.UsingLocalProfile(m_userpath);
					// Persional folder equivalent to ~My Documents
					m_defaultDirectory = System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal);
					string userPath;
					if(m_local)
					{
						userPath = System.Environment.GetFolderPath(System.Environment.SpecialFolder.LocalApplicationData);
					}
					else
					{
						userPath = System.Environment.GetFolderPath(System.Environment.SpecialFolder.ApplicationData);
					}
					// For example, this gives <LocalApplicationData>\ZALLETIA\<Name>\User when the
					// local profile is chosen.
					m_userQueryDirectory = userPath + m_userpath + "\\User";
					try
					{
						// CreateDirectory also makes missing parent folders. A failure only shows
						// a message, and loading continues with the path still assigned.
						Directory.CreateDirectory(m_userQueryDirectory);
					}
					catch(Exception)
					{
						MessageBox.Show(_resourceManager.GetResource("CrimeAnalyst2", "CouldNotCreateUserDir") + " " + userPath + m_userpath, _resourceManager.GetResource("CrimeAnalyst", "ShortTitle"));
					}
					string standardQueryPath = CAUtility.GetInstallPath();
					standardQueryPath = CAUtility.EnsureBackSlash(standardQueryPath);
					// Standard queries are looked up under the install folder, while user queries
					// go in the profile folder set above.
					m_standardQueryDirectory = standardQueryPath + "Standard";
					m_defaultFromDateFields = new ArrayList(new string[]{"From_Date"});
					m_defaultToDateFields = new ArrayList(new string[]{"To_Date"});
					m_defaultFromTimeFields = new ArrayList(new string[]{"From_Time"});
					m_defaultToTimeFields = new ArrayList(new string[]{"To_Time"});
					// The X and Y lists each give three candidate names, where the other lists
					// give one.
					m_defaultXCoordFields = new ArrayList(new string[]{"Easting", "X", "X_Coord"});
					m_defaultYCoordFields = new ArrayList(new string[]{"Northing", "Y", "Y_Coord"});
					m_defaultJoinFields = new ArrayList(new string[]{"CR_NO"});
					m_defaultCrimeNoFields = new ArrayList(new string[]{"CR_NO"});
					m_defaultWeightFields = new ArrayList(new string[]{"Weight"});
					m_defaultClassificationFields = new ArrayList(new string[]{"HOCode"});
					m_defaultLabelFields = new ArrayList(new string[]{"ID"});
					m_dateFormats = new ArrayList(new string[]{"dd/MM/yyyy"});
					m_timeFormats = new ArrayList(new string[]{"HH:mm", "HH:mm:ss"});
					// The second date-time format uses "s", which in .NET custom formats matches
					// seconds written without a leading zero.
					m_dateTimeFormats = new ArrayList(new string[]{"dd/MM/yyyy HH:mm:ss", "dd/MM/yyyy HH:mm:s"});
					m_useSDE = false;
					m_defaultSDEConnection = "";
					m_defaultRasterLocation = "";
					m_layerAlphaOrder = false;
                    m_fieldAlphaOrder = true;
					m_HSColourRamp = "Spectrum-Full Bright";
					m_HSInverted = true;
					m_HSTransparancy = 0;
					m_DCColourRamp = "Slope";
					// These three values differ from the field initializers: DCInverted and
					// CCInverted become false, and CCClasses becomes 4.
					m_DCInverted = false;
					m_DCClasses = 6;
					m_CCColourRamp = "Slope";
					m_CCInverted = false;
					m_CCClasses = 4;
					m_CCMethod = "Standard Deviation";
					m_dateFormatStamp = true;
					m_dateRecordingSingle = true;
					m_defaultLayers = new ArrayList(new string[]{"CrimeData"});
					m_highwayPriority = 75;
					m_HSStretched = true;
					m_HSClasses = 9;
					// This is the default spatial reference code, kept as a plain int.
					m_spatialReference = 27700;
					this.m_xYDomain = new XYDomain(-400000.0, 1747483.645, -400000.0, 1747483.645);
					this.m_PRJFilePath = "";
					m_SDEConfigurationKeyword = "";
					m_dcZeroColour = 0;
					m_hsZeroColour = 0;
					m_ccZeroColour = 0;
					m_rvSizeFrom = 4;
					m_rvSizeTo = 20;
					m_rvClasses = 5;
					// The symbols are set through their ISymbol setters, which store the XML
					// strings.
					this.JTCSymbol = this.CreateDefaultJourneyToCrimeSymbol();
					this.SeqSingleSymbol = this.CreateDefaultSequencerSymbol();
					this.SeqGroupSymbol = this.CreateDefaultSequencerSymbol();
                    this.RVTemplateSymbol = this.CreateDefaultRVSymbol();
					_alternateSpatialReferenceString = "";
					// The flag is forced to true so SaveAppSettings writes the new defaults. The
					// next load then finds the file in the chosen profile.
					appSettingsChanged = true;
					this.SaveAppSettings();
					// CAUtility.m_configExists is set once the save has been attempted.
					CAUtility.m_configExists = true;
				}
			}
			finally
			{
				if(fs != null)
				{
					fs.Close();
				}
			}
			// Returns true both after a file was read and after defaults were built and saved.
			return true;
		}

		public bool LoadAppSettings()
		{
			// Passing null selects the search through the roaming and then the local profile.
			return this.LoadAppSettings(null);
		}

		private ESRI.ArcGIS.Display.ISymbol CreateDefaultJourneyToCrimeSymbol()
		{
			ESRI.ArcGIS.Display.ISymbol symbol;
			ESRI.ArcGIS.Display.ICartographicLineSymbol lineSymbol;
			ESRI.ArcGIS.Display.IRgbColor color = new ESRI.ArcGIS.Display.RgbColorClass();
			symbol = new ESRI.ArcGIS.Display.CartographicLineSymbolClass();
			lineSymbol = (ESRI.ArcGIS.Display.ICartographicLineSymbol)symbol;
			color.Red = 0;
			color.Blue = 0;
			color.Green = 0;
			lineSymbol.Color = color;
			lineSymbol.Width = 2;

			//Add arrow to the display
			ESRI.ArcGIS.Display.ILineDecoration lineDecoration = new ESRI.ArcGIS.Display.LineDecorationClass();
			ESRI.ArcGIS.Display.ISimpleLineDecorationElement decorationElement = new ESRI.ArcGIS.Display.SimpleLineDecorationElementClass();
			ESRI.ArcGIS.Display.ILineProperties lineProperties;
			ESRI.ArcGIS.Display.IMarkerSymbol markerSymbol = new ESRI.ArcGIS.Display.ArrowMarkerSymbolClass();
			markerSymbol.Color = color;
			markerSymbol.Size = 13;
			decorationElement.MarkerSymbol = markerSymbol;
			// Position 1.0 is the end of the line along its length (0.0 would be the start), so
			// the arrow points at the line's last vertex.
			decorationElement.AddPosition(1.0);
			lineDecoration.AddElement(decorationElement);
			lineProperties = (ESRI.ArcGIS.Display.ILineProperties)lineSymbol;
			lineProperties.LineDecoration = lineDecoration;
			return symbol;
		}

		/// <summary>
		/// The result matches the journey-to-crime default: a black line of width 2 with a size-13
		/// arrow at the end. Size and colour are set in the opposite order, which does not change
		/// the symbol.
		/// </summary>
		private ESRI.ArcGIS.Display.ISymbol CreateDefaultSequencerSymbol()
		{
			ESRI.ArcGIS.Display.ISymbol symbol;
			ESRI.ArcGIS.Display.ICartographicLineSymbol lineSymbol;
			ESRI.ArcGIS.Display.IRgbColor color = new ESRI.ArcGIS.Display.RgbColorClass();
			symbol = new ESRI.ArcGIS.Display.CartographicLineSymbolClass();
			lineSymbol = (ESRI.ArcGIS.Display.ICartographicLineSymbol)symbol;
			color.Red = 0;
			color.Blue = 0;
			color.Green = 0;
			lineSymbol.Color = color;
			lineSymbol.Width = 2;

			//Add arrow to the display
			ESRI.ArcGIS.Display.ILineDecoration lineDecoration = new ESRI.ArcGIS.Display.LineDecorationClass();
			ESRI.ArcGIS.Display.ISimpleLineDecorationElement decorationElement = new ESRI.ArcGIS.Display.SimpleLineDecorationElementClass();
			ESRI.ArcGIS.Display.ILineProperties lineProperties;
			ESRI.ArcGIS.Display.IMarkerSymbol markerSymbol = new ESRI.ArcGIS.Display.ArrowMarkerSymbolClass();
			markerSymbol.Size = 13;
			markerSymbol.Color = color;
			decorationElement.MarkerSymbol = markerSymbol;
			decorationElement.AddPosition(1.0);
			lineDecoration.AddElement(decorationElement);
			lineProperties = (ESRI.ArcGIS.Display.ILineProperties)lineSymbol;
			lineProperties.LineDecoration = lineDecoration;
			return symbol;
		}

        /// <summary>
        /// Builds a black circle marker of size 10. The separate range in RVSizeFrom and RVSizeTo,
        /// 4 to 20 by default, is not applied here.
        /// </summary>
        private ESRI.ArcGIS.Display.ISymbol CreateDefaultRVSymbol()
        {

            ESRI.ArcGIS.Display.IRgbColor color = new ESRI.ArcGIS.Display.RgbColorClass();
            color.Blue = 0;
            color.Red = 0;
            color.Green = 0;
            ESRI.ArcGIS.Display.ISimpleMarkerSymbol symbol = new ESRI.ArcGIS.Display.SimpleMarkerSymbolClass();
            symbol.Color = color;
            symbol.Size=10;
            symbol.Style = ESRI.ArcGIS.Display.esriSimpleMarkerStyle.esriSMSCircle;
            return (ESRI.ArcGIS.Display.ISymbol)symbol;
        
        }


	}
}
