/*
 * Defines the geoprocessing data type for a picture output parameter. The tool framework asks it
 * for its names, its help file, the UI control to show, and for new or checked values. Values of
 * this type are CAGPPictureValue instances built from a text path, so CreateValue, ValidateValue
 * and CreateOutputDataElement all pass the text through CAGPPictureValue.SetAsText, which picks an
 * exporter by file extension. Display strings come from the shared CAResourceManager, and the type
 * name is resolved through CAGPDataTypeFact using the same "PictureType_Name" resource text that
 * Name returns. Most members catch exceptions, show a message box with the localized error text,
 * short title and exception details, and then return null, an empty string or false.
 */
using System;
using System.Runtime.InteropServices;
using ESRI.ArcGIS.esriSystem;
using ESRI.ArcGIS.Geodatabase;
using ESRI.ArcGIS.Geoprocessing;
using ESRI.ArcGIS.Geometry;
using System.Windows.Forms;

using ZALLETIA.CrimeAnalyst.Configuration;
using ZALLETIA.CrimeAnalyst.Core;
using ZALLETIA.CrimeAnalyst.Tools;
using ZALLETIA.CrimeAnalyst.Geoprocessing.GeoprocessingFactory;

namespace ZALLETIA.CrimeAnalyst.Geoprocessing.DataTypes
{
    /// <summary>
    /// COM-visible so the geoprocessing framework can create it by ProgId or GUID. Its only fields
    /// are the control UID and the name object, both built in the constructor.
    /// </summary>
    [
    ComVisible(true), ClassInterface(ClassInterfaceType.None),
    Guid("97017082-F463-4751-BC29-9EDA1455D92B"),
    ProgId("CrimeAnalyst.GPPictureType")
    ]
    public class CAGPPictureType : ESRI.ArcGIS.Geodatabase.IGPDataType, IClone, IDataElementType
    {

        #region Private Member Variables

        /// <summary>
        /// Resource section for this type's names and metadata keys; the error-box strings come
        /// from the "CrimeAnalyst" section instead.
        /// </summary>
        private const string c_resources = "Geoprocessing";
        /// <summary>
        /// UID of the control the framework shows for parameters of this type; ControlCLSID returns
        /// it.
        /// </summary>
        private UID m_picturePickerUID = null;
        /// <summary>
        /// Name object obtained from the data type factory at construction.
        /// </summary>
        private IName m_fullName = null;
        //Provides access to strings, toolbar and command bar definitions
        private CAResourceManager _resourceManager = CAResourceManager.Instance;

        #endregion

        #region Constructor/Destructor

        public CAGPPictureType()
        {
            try
            {
                // The UID is assigned before the factory lookup, so if the lookup throws,
                // ControlCLSID still has its value while m_fullName stays null.
                m_picturePickerUID = new UIDClass();
                m_picturePickerUID.Value = "CrimeAnalyst.CAGPOutputLocation";

                IGPDataTypeFactory pGPt = new CAGPDataTypeFact();
                // The lookup key is the localized resource text, the same string the Name property
                // returns.
                m_fullName = pGPt.GetDataTypeName  (_resourceManager.GetResource(c_resources, "PictureType_Name")) as IName;
                pGPt = null;
            }
            catch (Exception exc)
            {
                System.Windows.Forms.MessageBox.Show(_resourceManager.GetResource("CrimeAnalyst", "ErrorMessage") + " " + _resourceManager.GetResource("CrimeAnalyst", "ShortTitle") + ".\n" + exc.ToString(), _resourceManager.GetResource("CrimeAnalyst", "ShortTitle"));
            }
        }

        ~CAGPPictureType()
        {
            if (m_fullName != null)
                m_fullName = null;

            if (m_picturePickerUID != null)
                m_picturePickerUID = null;
        }

        #endregion

        #region IGPDataType Members

        public UID ControlCLSID
        {
            get
            {
                try
                {
                    return m_picturePickerUID;
                }
                catch (Exception exc)
                {
                    System.Windows.Forms.MessageBox.Show(_resourceManager.GetResource("CrimeAnalyst", "ErrorMessage") + " " + _resourceManager.GetResource("CrimeAnalyst", "ShortTitle") + ".\n" + exc.ToString(), _resourceManager.GetResource("CrimeAnalyst", "ShortTitle"));
                    return null;
                }
            }
        }

        /// <summary>
        /// Builds a new picture value from text. The message returned by SetAsText is not checked,
        /// so an unsupported extension such as "map.jpeg" still yields a value backed by a JPEG
        /// exporter. Null is returned only when an exception reaches the catch.
        /// </summary>
        public IGPValue CreateValue(string text)
        {
            IGPValue pGPV;
            try
            {
                pGPV = new CAGPPictureValue();
                pGPV.SetAsText(text);
                return pGPV;
            }
            catch (Exception exc)
            {
                System.Windows.Forms.MessageBox.Show(_resourceManager.GetResource("CrimeAnalyst", "ErrorMessage") + " " + _resourceManager.GetResource("CrimeAnalyst", "ShortTitle") + ".\n" + exc.ToString(), _resourceManager.GetResource("CrimeAnalyst", "ShortTitle"));
                return null;
            }
            finally
            {
                // Clearing the local in finally does not change the reference already chosen for
                // return.
                pGPV = null;
            }
        }

        public string DisplayName
        {
            get
            {
                try
                {
                    return _resourceManager.GetResource(c_resources, "PictureType_DisplayName");
                }
                catch (Exception exc)
                {
                    System.Windows.Forms.MessageBox.Show(_resourceManager.GetResource("CrimeAnalyst", "ErrorMessage") + " " + _resourceManager.GetResource("CrimeAnalyst", "ShortTitle") + ".\n" + exc.ToString(), _resourceManager.GetResource("CrimeAnalyst", "ShortTitle"));
                    return "";
                }
            }
        }

        /// <summary>
        /// Asks a new CAGPDataTypeFact for the name on every read, with the same resource key as
        /// Name.
        /// </summary>
        public IName FullName
        {
            get
            {
                IGPDataTypeFactory pGPt = null;
                try
                {
                    pGPt = new CAGPDataTypeFact();
                    return pGPt.GetDataTypeName(_resourceManager.GetResource(c_resources, "PictureType_Name")) as IName;
                }
                catch (Exception exc)
                {
                    System.Windows.Forms.MessageBox.Show(_resourceManager.GetResource("CrimeAnalyst", "ErrorMessage") + " " + _resourceManager.GetResource("CrimeAnalyst", "ShortTitle") + ".\n" + exc.ToString(), _resourceManager.GetResource("CrimeAnalyst", "ShortTitle"));
                    return null;
                }
                finally
                {
                    pGPt = null;
                }
            }
        }

        public int HelpContext
        {
            get
            {
                return 2065;
            }
        }

        public string HelpFile
        {
            get
            {
                return _resourceManager.GetResource("CrimeAnalyst", "Helpfile");
            }
        }

        public string MetadataFile
        {
            get
            {
                return _resourceManager.GetResource(c_resources, "Dataclock_MetaData");
            }
        }

        public string Name
        {
            get
            {
                try
                {
                    return _resourceManager.GetResource(c_resources, "PictureType_Name");
                }
                catch (Exception exc)
                {
                    System.Windows.Forms.MessageBox.Show(_resourceManager.GetResource("CrimeAnalyst", "ErrorMessage") + " " + _resourceManager.GetResource("CrimeAnalyst", "ShortTitle") + ".\n" + exc.ToString(), _resourceManager.GetResource("CrimeAnalyst", "ShortTitle"));
                    return "";
                }
            }
        }

        /// <summary>
        /// Returns a fresh message that carries no error unless Type is not a CAGPPictureType. A
        /// null Type also fails the is test and is reported as an error. The description comes from
        /// the "CrimeAnalyst2" resource section.
        /// </summary>
        public IGPMessage ValidateDataType(ESRI.ArcGIS.Geodatabase.IGPDataType Type)
        {
            IGPMessage pGPM = new GPMessageClass();
            try
            {
                if (!(Type is CAGPPictureType))
                {
                    pGPM.Type = esriGPMessageType.esriGPMessageTypeError;
                    pGPM.ErrorCode = -1;
                    pGPM.Description = _resourceManager.GetResource("CrimeAnalyst2", "DatTypNotValid");
                }
            }
            catch (Exception exc)
            {
                System.Windows.Forms.MessageBox.Show(_resourceManager.GetResource("CrimeAnalyst", "ErrorMessage") + " " + _resourceManager.GetResource("CrimeAnalyst", "ShortTitle") + ".\n" + exc.ToString(), _resourceManager.GetResource("CrimeAnalyst", "ShortTitle"));
            }
            return pGPM;
        }

        /// <summary>
        /// Rejects anything that is not a CAGPPictureValue. It then runs the value's text through
        /// SetAsText on a throwaway value, so the extension check is repeated without changing
        /// Value itself, and that message becomes the result. Domain is not consulted.
        /// </summary>
        public IGPMessage ValidateValue(IGPValue Value, IGPDomain Domain)
        {
            IGPMessage pGPM = new GPMessageClass();
            try
            {
                if (!(Value is CAGPPictureValue))
                {
                    pGPM.Type = esriGPMessageType.esriGPMessageTypeError;
                    pGPM.ErrorCode = -1;
                    pGPM.Description = "The value is not valid.";
                }
                else
                {
                    CAGPPictureValue pGPPT = new CAGPPictureValue();
                    // For example, "out.png" gives a message with no error set, while "out.txt"
                    // gives error code 2. Empty text also passes, because SetAsText then only
                    // clears the export.
                    pGPM = pGPPT.SetAsText(Value.GetAsText());                    
                }
                return pGPM;
            }
            catch (Exception exc)
            {
                System.Windows.Forms.MessageBox.Show(_resourceManager.GetResource("CrimeAnalyst", "ErrorMessage") + " " + _resourceManager.GetResource("CrimeAnalyst", "ShortTitle") + ".\n" + exc.ToString(), _resourceManager.GetResource("CrimeAnalyst", "ShortTitle"));
                return pGPM;
            }
            finally
            {
                pGPM = null;
            }
        }

        #endregion

        #region IClone Members

        /// <summary>
        /// Copies nothing; a new instance already has the control UID and name set by its own
        /// constructor.
        /// </summary>
        public void Assign(IClone src)
        {
        }

        /// <summary>
        /// Cloning relies on the constructor to rebuild the control UID and name, since Assign adds
        /// nothing.
        /// </summary>
        public IClone Clone()
        {
            try
            {
                IClone clone = new CAGPPictureType();
                clone.Assign(this);

                return clone;
            }
            catch (Exception exc)
            {
                System.Windows.Forms.MessageBox.Show(_resourceManager.GetResource("CrimeAnalyst", "ErrorMessage") + " " + _resourceManager.GetResource("CrimeAnalyst", "ShortTitle") + ".\n" + exc.ToString(), _resourceManager.GetResource("CrimeAnalyst", "ShortTitle"));
                return null;
            }
        }

        /// <summary>
        /// Any two objects of exactly the same runtime type count as equal. A null other throws
        /// inside the try and is reported, returning false.
        /// </summary>
        public bool IsEqual(IClone other)
        {
            try
            {
                if (other.GetType() == GetType()) // strongly typed
                    return true;

                return false;
            }
            catch (Exception exc)
            {
                System.Windows.Forms.MessageBox.Show(_resourceManager.GetResource("CrimeAnalyst", "ErrorMessage") + " " + _resourceManager.GetResource("CrimeAnalyst", "ShortTitle") + ".\n" + exc.ToString(), _resourceManager.GetResource("CrimeAnalyst", "ShortTitle"));
                return false;
            }
        }

        /// <summary>
        /// Identity is decided only by comparing the GetHashCode results of the two objects.
        /// </summary>
        public bool IsIdentical(IClone other)
        {
            try
            {
                if (other.GetHashCode() == GetHashCode())
                    return true;

                return false;
            }
            catch (Exception exc)
            {
                System.Windows.Forms.MessageBox.Show(_resourceManager.GetResource("CrimeAnalyst", "ErrorMessage") + " " + _resourceManager.GetResource("CrimeAnalyst", "ShortTitle") + ".\n" + exc.ToString(), _resourceManager.GetResource("CrimeAnalyst", "ShortTitle"));
                return false;
            }
        }

        #endregion

        #region IDataElementType Members

        /// <summary>
        /// Creates the output element directly from CatalogPath; optionalWorkspace is not read. The
        /// SetAsText message is discarded, so the extension rules of CAGPPictureValue apply without
        /// any error being reported.
        /// </summary>
        public IDataElement CreateOutputDataElement(string CatalogPath, string optionalWorkspace)
        {
            CAGPPictureValue pGPV = new CAGPPictureValue();
            pGPV.SetAsText(CatalogPath);
            return pGPV;
        }

        #endregion
    }
}
