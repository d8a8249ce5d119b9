/*
 * Registers as a COM geoprocessing data type factory and publishes exactly one data type. Its
 * name, category, description and display name are read from the "Geoprocessing" resources under
 * the PictureType keys. The constructor builds that single IGPName once. GetDataTypeName returns
 * that same object, GetDataType creates a fresh CAGPPictureType, and GetDataTypeNames wraps the
 * name in an enumeration. Exceptions are caught and shown in a message box, and the interface
 * methods then return null.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using ESRI.ArcGIS.ADF.CATIDs;
using ESRI.ArcGIS.esriSystem;
using ESRI.ArcGIS.Geodatabase;
using ESRI.ArcGIS.Geoprocessing;
using ZALLETIA.CrimeAnalyst.Core;
using ZALLETIA.CrimeAnalyst.Geoprocessing.DataTypes;



namespace ZALLETIA.CrimeAnalyst.Geoprocessing.GeoprocessingFactory
{
    [ProgId("CrimeAnalyst.GPDataTypeFact")]
    [Guid("4C95CFBA-3407-43e4-9D6E-22B6643D8A8C")]
    [ClassInterface(ClassInterfaceType.None)]
    public class CAGPDataTypeFact : ESRI.ArcGIS.Geodatabase.IGPDataTypeFactory
    {
        #region COM Registration Function(s)
        [ComRegisterFunction()]
        static void Reg(string regKey)
        {
            // Runs during COM registration and adds this class to the geoprocessing data type
            // factory category; Unreg removes it again.
            GPDataTypeFactories.Register(regKey);
        }

        [ComUnregisterFunction()]
        static void Unreg(string regKey) 
        { 
            GPDataTypeFactories.Unregister(regKey);
        }
        #endregion
        private const string c_resources = "Geoprocessing";


        private CAResourceManager _resourceManager = CAResourceManager.Instance;
        private UID m_clsid = null;
        /// <summary>
        /// Holds the only type name this factory serves. It stays null if the constructor throws
        /// before assigning it, and the lookups below then fail inside their try blocks and return
        /// null.
        /// </summary>
        private IGPName m_gpDataClockName = null;
        public CAGPDataTypeFact()
        {
            try
            {
                m_gpDataClockName = new GPDataTypeNameClass();
                m_gpDataClockName.Name = _resourceManager.GetResource(c_resources, "PictureType_Name");
                m_gpDataClockName.Category = _resourceManager.GetResource(c_resources, "PictureType_Category");
                m_gpDataClockName.Description = _resourceManager.GetResource(c_resources, "PictureType_Description");
                m_gpDataClockName.DisplayName = _resourceManager.GetResource(c_resources, "PictureType_DisplayName");
                m_gpDataClockName.Factory = this;

                m_clsid = new UIDClass();
                // need to set to the GUID of the data factory
                m_clsid.Value = "{4C95CFBA-3407-43e4-9D6E-22B6643D8A8C}";
            }
            catch (Exception ex)
            {
                MessageBox.Show(_resourceManager.GetResource("CrimeAnalyst", "ErrorMessage") + " " + _resourceManager.GetResource("CrimeAnalyst", "ShortTitle") + ".\n" + ex.ToString(), _resourceManager.GetResource("CrimeAnalyst", "ShortTitle"));
            }

        }

        /// <summary>
        /// Only drops the references; neither COM object is released here.
        /// </summary>
        ~CAGPDataTypeFact()
        {
            m_clsid = null;
            m_gpDataClockName = null;
        }

        #region IGPDataTypeFactory Members

        public UID CLSID
        {
            get { return m_clsid; }
        }

        public IGPDataType GetDataType(string Name)
        {
            try
            {
                // Uses an exact, case-sensitive comparison, so if the resource name is "Pic", a
                // request for "pic" gets null.
                if (m_gpDataClockName.Name == Name)
                    return new CAGPPictureType() ;
                return null;
            }
            catch (Exception ex)
            {
                MessageBox.Show(_resourceManager.GetResource("CrimeAnalyst", "ErrorMessage") + " " + _resourceManager.GetResource("CrimeAnalyst", "ShortTitle") + ".\n" + ex.ToString(), _resourceManager.GetResource("CrimeAnalyst", "ShortTitle"));                
                return null;
            }
        }

        public IGPName GetDataTypeName(string Name)
        {
            try
            {
                // Hands out the shared instance rather than a new one, so a caller that edits its
                // properties also changes later lookups and GetDataTypeNames.
                if (m_gpDataClockName.Name == Name)
                    return m_gpDataClockName;
                return null;
            }
            catch (Exception ex)
            {
                MessageBox.Show(_resourceManager.GetResource("CrimeAnalyst", "ErrorMessage") + " " + _resourceManager.GetResource("CrimeAnalyst", "ShortTitle") + ".\n" + ex.ToString(), _resourceManager.GetResource("CrimeAnalyst", "ShortTitle"));
                return null;
            }
        }


        public IEnumGPName GetDataTypeNames()
        {
            try
            {
                IEnumGPName pEnumGpName = new EnumGPNameClass();
                // The new enumeration is filled through its IArray interface.
                IArray pNameArray = (IArray)pEnumGpName;

                // Passes the stored name back into GetDataTypeName, which always matches it, so
                // the one element added is the stored IGPName itself.
                pNameArray.Add(this.GetDataTypeName(m_gpDataClockName.Name));
                return pEnumGpName;
            }
            catch (Exception ex)
            {
                MessageBox.Show(_resourceManager.GetResource("CrimeAnalyst", "ErrorMessage") + " " + _resourceManager.GetResource("CrimeAnalyst", "ShortTitle") + ".\n" + ex.ToString(), _resourceManager.GetResource("CrimeAnalyst", "ShortTitle"));
                return null;
            }
        }

        #endregion
    }
}
