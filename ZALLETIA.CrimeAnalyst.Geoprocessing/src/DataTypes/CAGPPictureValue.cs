/*
 * Holds a picture output parameter value as an ArcGIS exporter object whose ExportFileName is the
 * value's text. SetAsText turns a path into an exporter by choosing the exporter class from the
 * file extension, restoring registry defaults and setting fixed pixel bounds; XML deserialization
 * and variant-stream loading both go through it. The text, catalog and file-name accessors read
 * m_export.ExportFileName and return an empty string or null when there is no exporter. The value
 * is persisted as just the file name, both in XML under the PictureValueString tag and as one
 * string in a variant stream.
 */
using System;
using System.Resources;
using System.Runtime.InteropServices;
using ESRI.ArcGIS.esriSystem;
using ESRI.ArcGIS.Output;
using ESRI.ArcGIS.Geodatabase;
using ESRI.ArcGIS.Geometry;
using ESRI.ArcGIS.Geoprocessing;
using System.Windows.Forms;

using ZALLETIA.CrimeAnalyst.Core;
using ZALLETIA.CrimeAnalyst.Geoprocessing.GeoprocessingFactory;

namespace ZALLETIA.CrimeAnalyst.Geoprocessing.DataTypes
{
    /// <summary>
    /// COM-visible value class. Its Guid is also the class ID that the IPersistVariant ID property
    /// returns.
    /// </summary>
    [
    ComVisible(true), ClassInterface(ClassInterfaceType.None),
    Guid("172E34CE-603C-458e-B9E8-1116E580B51D"),
    ProgId("CrimeAnalyst.GPPictureValue")
    ]
    public class CAGPPictureValue : ESRI.ArcGIS.Geodatabase.IGPValue, IClone, IDataElement, IXMLSerialize, IGPDescribe, IPersistVariant
    {
        #region Member Variables
        //Containers.
        private IExport m_export = null;

        private CAResourceManager _resourceManager = CAResourceManager.Instance;
        #endregion

        #region Constructor/Destructor

        /// <summary>
        /// A new value starts empty: m_export stays null until SetAsText, Export, Assign or a load
        /// fills it.
        /// </summary>
        public CAGPPictureValue() { }

        ~CAGPPictureValue()
        {
            if (m_export != null)
                m_export = null;
        }

        #endregion

        #region Constants
        /// <summary>
        /// Used as the XML element name, as the Describe key for the file name, and as the value
        /// the Name property returns.
        /// </summary>
        private const string c_NameTag = "PictureValueString";
        /// <summary>
        /// Type name and namespace that Serialize writes into the XML.
        /// </summary>
        private const string c_XMLType = "PictureValueXMLType";
        private const string c_XMLNameSpace = "PictureNameSpace";

        private const string c_resources = "Geoprocessing";
        #endregion

        #region Public Properties
        /// <summary>
        /// Exposes the exporter object itself. Setting it bypasses SetAsText, so no extension
        /// check, registry defaults or pixel bounds are applied.
        /// </summary>
        public IExport Export
        {
            get { return m_export; }
            set { m_export = value; }
        }
        #endregion

        #region IGPValue Members

        /// <summary>
        /// Resolves the data type through the factory by the PictureType_Name resource text, the
        /// same key CAGPPictureType uses for its Name. Describe("DataType") reads the Name of the
        /// result.
        /// </summary>
        public ESRI.ArcGIS.Geodatabase.IGPDataType DataType
        {
            get
            {
                IGPDataTypeFactory pGPt;
                try
                {
                    pGPt = new CAGPDataTypeFact();
                    return pGPt.GetDataType(CAResourceManager.Instance.GetResource(c_resources, "PictureType_Name"));
                }
                catch (Exception exc)
                {
                    System.Windows.Forms.MessageBox.Show(CAResourceManager.Instance.GetResource("CrimeAnalyst", "ErrorMessage") + " " + CAResourceManager.Instance.GetResource("CrimeAnalyst", "ShortTitle") + ".\n" + exc.ToString(), CAResourceManager.Instance.GetResource("CrimeAnalyst", "ShortTitle"));
                    return null;
                }
                finally
                {
                    pGPt = null;
                }
            }
        }

        /// <summary>
        /// Drops the exporter, so GetAsText and CatalogPath then return an empty string and IsEmpty
        /// returns true.
        /// </summary>
        public void Empty()
        {
            m_export = null;
        }

        public string GetAsText()
        {
            // return empty string if no export
            if ((m_export != null) && (m_export.ExportFileName != null))
                return m_export.ExportFileName;
            else
                return "";
        }

        /// <summary>
        /// Empty means no exporter; an exporter whose file name is null or empty still counts as
        /// non-empty.
        /// </summary>
        public bool IsEmpty()
        {
            if (m_export == null)
                return true;
            else
                return false;
        }

        /// <summary>
        /// Returns a message with no error set on success; errors use code 2. Null or empty text
        /// clears the value. Text equal to the current file name leaves the existing exporter and
        /// its settings untouched.
        /// </summary>
        public ESRI.ArcGIS.Geodatabase.IGPMessage SetAsText(string text)
        {
            IGPMessage pGPM = new GPMessageClass();
            IEnvelope pEnv = null;
            ISettingsInRegistry pSIR;
            try
            {
                if (!String.IsNullOrEmpty(text))
                {
                    if ((m_export == null) || (m_export.ExportFileName != text))
                    {
                        // determine file format from extension.
                        string ext = System.IO.Path.GetExtension(text).ToLower();
                        // Only the lower-cased extension is matched, so "Map.PNG" selects the PNG
                        // exporter. ".jpeg" and ".tiff" are not listed and fall to the default
                        // branch.
                        switch (ext)
                        {
                            case ".bmp":
                                m_export = new ExportBMPClass();
                                break;
                            case ".jpg":
                                m_export = new ExportJPEGClass();
                                break;
                            case ".ai":
                                m_export = new ExportAIClass();
                                break;
                            case ".emf":
                                m_export = new ExportEMFClass();
                                break;
                            case ".gif":
                                m_export = new ExportGIFClass();
                                break;
                            case ".pdf":
                                m_export = new ExportPDFClass();
                                break;
                            case ".png":
                                m_export = new ExportPNGClass();
                                break;
                            // .ps and .eps share the PostScript exporter.
                            case ".ps": // windows
                            case ".eps": // mac
                                m_export = new ExportPSClass();
                                break;
                            case ".svg":
                                m_export = new ExportSVGClass();
                                break;
                            case ".tif":
                                m_export = new ExportTIFFClass();
                                break;
                            // An unknown extension reports an error but still continues with a
                            // JPEG exporter, so the value is not left empty. For "report.txt", the
                            // value holds a JPEG exporter named "report.txt" alongside the error
                            // message.
                            default:
                                pGPM.Type = esriGPMessageType.esriGPMessageTypeError;
                                pGPM.ErrorCode = 2;
                                pGPM.Description = _resourceManager.GetResource("CrimeAnalyst2", "FilNamNotValid");
                                m_export = new ExportJPEGClass();
                                break;
                        }

                        // do this if it is an Output.ISettingsInRegistry
                        // sets export settings to defaults.
                        if (m_export is ISettingsInRegistry)
                        {
                            // Loads the current user's saved export options from the registry into
                            // the new exporter. This runs before the file name and pixel bounds
                            // are set, so those two assignments take precedence over anything
                            // restored.
                            pSIR = (ISettingsInRegistry)m_export;
                            pSIR.RestoreForCurrentUser("Software\\ESRI\\Export\\ExportObjectsParams");
                        }

                        m_export.ExportFileName = text;
                        
                        pEnv = new EnvelopeClass();
                        // The pixel bounds are always the same envelope from (0,0) to (472,472),
                        // whatever the format.
                        pEnv.PutCoords(0, 0, 472, 472);
                        m_export.PixelBounds = pEnv;
                                               
                    }
                }
                else
                    m_export = null;
            }
            catch (Exception exc)
            {
                // Any exception during the rebuild is returned as the same code 2 error rather
                // than shown in a message box. m_export may already point to the newly created
                // exporter at that point.
                pGPM.Type = esriGPMessageType.esriGPMessageTypeError;
                pGPM.ErrorCode = 2;
                pGPM.Description = "File name not valid.";
            }
            finally
            {
                pEnv = null;
                pSIR = null;
            }
            return pGPM;
        }

        #endregion

        #region IClone Members

        /// <summary>
        /// Shares the source's exporter object instead of building a new one, so both values then
        /// refer to the same IExport, and a change made through one is seen by the other. A src
        /// that is not a CAGPPictureValue becomes null after the as cast and ends in the message
        /// box, leaving this value unchanged.
        /// </summary>
        public void Assign(IClone src)
        {
            try
            {
                CAGPPictureValue pictureValue = src as CAGPPictureValue;
                if (!pictureValue.IsEmpty())
                    Export = pictureValue.Export;
                else
                    Empty();
            }
            catch (Exception exc)
            {
                System.Windows.Forms.MessageBox.Show(CAResourceManager.Instance.GetResource("CrimeAnalyst", "ErrorMessage") + " " + CAResourceManager.Instance.GetResource("CrimeAnalyst", "ShortTitle") + ".\n" + exc.ToString(), CAResourceManager.Instance.GetResource("CrimeAnalyst", "ShortTitle"));
            }
        }

        /// <summary>
        /// The copy is a new value filled by Assign, so it shares the exporter with this one.
        /// </summary>
        public IClone Clone()
        {
            try
            {
                CAGPPictureValue pictureValue = new CAGPPictureValue();
                // fill in settings.
                pictureValue.Assign(this);
                return pictureValue;
            }
            catch (Exception exc)
            {
                System.Windows.Forms.MessageBox.Show(exc.ToString());
                return null;
            }
        }

        public bool IsEqual(IClone other)
        {
            return false;  // dummy code

        }

        public bool IsIdentical(IClone other)
        {
            return false;  // dummy code
        }

        #endregion

        #region IXMLSerialize Members

        /// <summary>
        /// Restores the value from the PictureValueString element. A missing element leaves the
        /// value as it was, and an empty string clears it through SetAsText. The message from
        /// SetAsText is dropped.
        /// </summary>
        public void Deserialize(IXMLSerializeData data)
        {
            try
            {
                int index = data.Find(c_NameTag);
                if (index >= 0)
                    SetAsText(data.GetString(index));

            }
            catch (Exception exc)
            {
                System.Windows.Forms.MessageBox.Show(CAResourceManager.Instance.GetResource("CrimeAnalyst", "ErrorMessage") + " " + CAResourceManager.Instance.GetResource("CrimeAnalyst", "ShortTitle") + ".\n" + exc.ToString(), CAResourceManager.Instance.GetResource("CrimeAnalyst", "ShortTitle"));
            }
        }

        /// <summary>
        /// Writes the XML type name and namespace, then the file name. With no exporter it writes
        /// an empty string, which Deserialize turns back into an empty value.
        /// </summary>
        public void Serialize(IXMLSerializeData data)
        {
            try
            {
                data.TypeName = c_XMLType;
                data.TypeNamespaceURI = c_XMLNameSpace;
                if (m_export != null)
                    data.AddString(c_NameTag, m_export.ExportFileName);
                else
                    data.AddString(c_NameTag, "");

            }
            catch (Exception exc)
            {
                System.Windows.Forms.MessageBox.Show(_resourceManager.GetResource("CrimeAnalyst", "ErrorMessage") + " " + _resourceManager.GetResource("CrimeAnalyst", "ShortTitle") + ".\n" + exc.ToString(), _resourceManager.GetResource("CrimeAnalyst", "ShortTitle"));
            }
        }

        #endregion

        #region IDataElement Members

        /// <summary>
        /// Answers two property names. The tag name gives the file name, or null when there is
        /// none, and "DataType" gives the type's Name through the factory lookup. Any other name
        /// gives null; a null Name throws, is reported in the message box, and also returns null.
        /// </summary>
        public object Describe(string Name)
        {
            IGPDataType pGPDT;
            try
            {
                if (Name.CompareTo(c_NameTag) == 0)
                {
                    if ((m_export != null) && !String.IsNullOrEmpty(m_export.ExportFileName))
                        return m_export.ExportFileName;
                    else
                        return null;
                }
                else if (Name.CompareTo("DataType") == 0)
                {
                    pGPDT = DataType;
                    return pGPDT.Name;
                }
                else
                    return null;
            }
            catch (Exception exc)
            {
                System.Windows.Forms.MessageBox.Show(_resourceManager.GetResource("CrimeAnalyst", "ErrorMessage") + " " + _resourceManager.GetResource("CrimeAnalyst", "ShortTitle") + ".\n" + exc.ToString(), _resourceManager.GetResource("CrimeAnalyst", "ShortTitle"));
                return null;
            }
            finally
            {
                pGPDT = null;
            }
        }

        /// <summary>
        /// Reads the exporter's file name. The setter ignores its value, so the path changes only
        /// through SetAsText, Export, Assign or loading.
        /// </summary>
        public string CatalogPath
        {
            get
            {
                if (m_export != null)
                    return m_export.ExportFileName;
                return "";
            }
            set
            {
            }
        }

        /// <summary>
        /// Each read returns a new empty array, and assignments are ignored.
        /// </summary>
        public IArray Children
        {
            get
            {
                return new ArrayClass();
            }
            set
            {
            }
        }

        /// <summary>
        /// Always reports false and ignores assignments; FullPropsRetrieved and MetadataRetrieved
        /// behave the same way.
        /// </summary>
        public bool ChildrenExpanded
        {
            get
            {
                return false;
            }
            set
            {
            }
        }

        public bool FullPropsRetrieved
        {
            get
            {
                return false;
            }
            set
            {
            }
        }

        /// <summary>
        /// Returns the file name including its extension, for example "out.png" from
        /// "maps\out.png". GetFile returns the same string.
        /// </summary>
        public string GetBaseName()
        {
            if ((m_export != null) && !String.IsNullOrEmpty(m_export.ExportFileName))
                return System.IO.Path.GetFileName(m_export.ExportFileName);
            else
                return "";
        }

        public string GetExtension()
        {
            if ((m_export != null) && !String.IsNullOrEmpty(m_export.ExportFileName))
                return System.IO.Path.GetExtension(m_export.ExportFileName);
            else
                return "";

        }

        public string GetFile()
        {
            if ((m_export != null) && !String.IsNullOrEmpty(m_export.ExportFileName))
                return System.IO.Path.GetFileName(m_export.ExportFileName);
            else
                return "";
        }

        /// <summary>
        /// Path.GetFullPath turns the stored name into an absolute path, so a relative name is
        /// expanded against the process's current directory.
        /// </summary>
        public string GetPath()
        {
            if ((m_export != null) && !String.IsNullOrEmpty(m_export.ExportFileName))
                return System.IO.Path.GetFullPath(m_export.ExportFileName);
            else
                return "";
        }

        public bool MetadataRetrieved
        {
            get
            {
                return false;
            }
            set
            {
            }
        }

        /// <summary>
        /// Always the constant tag name, whatever the file; the setter ignores its value.
        /// </summary>
        public string Name
        {
            get
            {
                return c_NameTag;
            }
            set
            {
            }
        }

        /// <summary>
        /// The lower-cased extension with its dot, for example ".tif", or empty when there is no
        /// file name. Assignments are ignored.
        /// </summary>
        public string Type
        {
            get
            {
                if ((m_export != null) && !String.IsNullOrEmpty(m_export.ExportFileName))
                {
                    string ext = System.IO.Path.GetExtension(m_export.ExportFileName).ToLower();
                    return ext;
                }
                else
                    return "";

            }
            set
            {
            }
        }
        #endregion

        #region IPersistVariant Members

        /// <summary>
        /// Builds a new UID on each read from the same GUID as the class's Guid attribute. It
        /// identifies the class when the value is persisted to a variant stream.
        /// </summary>
        public UID ID
        {
            get
            {
                try
                {
                    UID _classID = new UIDClass();
                    _classID.Value = "{172E34CE-603C-458e-B9E8-1116E580B51D}";

                    return _classID;
                }
                catch (Exception exc)
                {
                    System.Windows.Forms.MessageBox.Show(_resourceManager.GetResource("CrimeAnalyst", "ErrorMessage") + " " + _resourceManager.GetResource("CrimeAnalyst", "ShortTitle") + ".\n" + exc.ToString(), _resourceManager.GetResource("CrimeAnalyst", "ShortTitle"));
                    return null;
                }
            }

        }

        /// <summary>
        /// Reads the single string that Save writes. An empty string leaves the current value in
        /// place rather than clearing it. A non-string item fails the cast and is reported in the
        /// message box.
        /// </summary>
        public void Load(IVariantStream Stream)
        {
            try
            {
                string fileName = (string)Stream.Read();
                if (!String.IsNullOrEmpty(fileName))
                    SetAsText(fileName);

            }
            catch (Exception exc)
            {
                System.Windows.Forms.MessageBox.Show(_resourceManager.GetResource("CrimeAnalyst", "ErrorMessage") + " " + _resourceManager.GetResource("CrimeAnalyst", "ShortTitle") + ".\n" + exc.ToString(), _resourceManager.GetResource("CrimeAnalyst", "ShortTitle"));
            }
        }

        /// <summary>
        /// Writes exactly one string, the file name or an empty string, to match the single Read in
        /// Load. Exceptions here are discarded without any message.
        /// </summary>
        public void Save(IVariantStream Stream)
        {
            try
            {
                if ((m_export != null) && !String.IsNullOrEmpty(m_export.ExportFileName))
                    Stream.Write(m_export.ExportFileName);
                else
                    Stream.Write("");

            }
            catch { }
        }

        #endregion
    }
}
