using System;
using System.Runtime.InteropServices;

using ESRI.ArcGIS.ADF;
using ESRI.ArcGIS.ADF.CATIDs;
using ESRI.ArcGIS.Controls;
using ESRI.ArcGIS.SystemUI;
using ESRI.ArcGIS.Geodatabase;
using ESRI.ArcGIS.Geometry;
using ESRI.ArcGIS.Carto;
using ESRI.ArcGIS.Display;

using System.Windows.Forms;
using ZALLETIA.CrimeAnalyst.Core;
using ZALLETIA.CrimeAnalyst.Tools.DataClock;

namespace ZALLETIA.CrimeAnalyst.Desktop.ArcGISIntegration.Dataclock
{
    /// <summary>
    /// Summary description for the properties for specific data clock elements
    /// </summary>
    [Guid("BA3C45FB-6232-4e29-A44D-C5CC04B7266B")]
    [ClassInterface(ClassInterfaceType.None)]
    [ProgId("CrimeAnalyst.CACmdDCElementProps")]
    public partial class CACmdDCElementProps : ICommand
    {
        private const string c_resources = "DataClock";
        #region COM Registration Function(s)
        [ComRegisterFunction()]
        private static void Reg(string regKey)
        {
            MxCommands.Register(regKey);
        }
        [ComUnregisterFunction()]
        private static void Unreg(string regKey)
        {
            MxCommands.Unregister(regKey);
        }
        #endregion

        // A reference to our page layout control
        private AxPageLayoutControl m_pageLayout = null;
        private CAResourceManager _resourceManager = CAResourceManager.Instance;

        public CACmdDCElementProps()
        {
        }
        ~CACmdDCElementProps()
        {
            // Clean up for sake
            m_pageLayout = null;
        }

        #region Overidden Class Methods

        /// <summary>
        /// Occurs when this command is clicked, Shows the properties dialog.
        /// </summary>
        public void OnClick()
        {
            // The element properties dialog is opened from the click.
            OpenElementProperties();

        }
       

        /// <summary>
        /// Message 
        /// </summary>
        public string Message
        {
            get
            {
                return _resourceManager.GetResource(c_resources, "DCElementProperties_Message");
            }
        }

        /// <summary>
        /// Bitmap 
        /// </summary>
        public int Bitmap
        {
            get
            {
                return 0;
            }
        }

        /// <summary>
        /// Called when this command is created, retrieves a reference to the map
        /// </summary>
        /// <param name="hook">Object that references the current control
        /// (ie. AxMapControl or AxPageLayoutControl)</param>
        public void OnCreate(object hook)
        {
            // As with the tools, only a page layout hook is stored; any other hook only shows a
            // message.
            if (hook is AxPageLayoutControl)
            {// Get a reference to our Active View from our hook object
                m_pageLayout = (AxPageLayoutControl)hook;
            }
            else
            {
                MessageBox.Show(_resourceManager.GetResource(c_resources, "DCElementProperties_Available"), _resourceManager.GetResource("CrimeAnalyst", "ShortTitle"));
            }
        }

        /// <summary>
        /// Caption
        /// </summary>
        public string Caption
        {
            get
            {
                return _resourceManager.GetResource(c_resources, "DCElementProperties_Caption");
            }

        }

        /// <summary>
        /// Tool Tip
        /// </summary>
        public string Tooltip
        {
            get
            {
                return _resourceManager.GetResource(c_resources, "DCElementProperties_Tooltip");
            }
        }

        /// <summary>
        /// Help context ID
        /// </summary>
        public int HelpContextID
        {
            get
            {
                return 0;
            }
        }

        /// <summary>
        /// Name 
        /// </summary>
        public string Name
        {
            get
            {
                return _resourceManager.GetResource(c_resources, "DCElementProperties_Name");
            }

        }

        /// <summary>
        /// Checked
        /// </summary>
        public bool Checked
        {
            get
            {
                return false;
            }

        }

        /// <summary>
        /// Enabled
        /// </summary>
        public bool Enabled
        {
            // The command always reports as disabled, so the host never offers OnClick.
            get
            {
                return false;
            }

        }

        /// <summary>
        /// Help file
        /// </summary>
        public string HelpFile
        {
            get
            {
                return _resourceManager.GetResource("CrimeAnalyst", "Helpfile");
            }

        }

        /// <summary>
        /// Current category
        /// </summary>
        public string Category
        {
            get
            {
                return _resourceManager.GetResource("CrimeAnalyst", "Ext_Category");
            }
        }
        #endregion

        #region Overriden Class Events

        /// <summary>
        /// Called when properties are applied
        /// </summary>
        private void CACmdDCElementProperties_OnApply()
        {
            // Redraw errors are shown to the user and not passed back to the dialog.
            try
            {
                // Only the graphics and graphic selection phases are redrawn after applying, which
                // covers element changes without redrawing geography.
                m_pageLayout.Refresh(esriViewDrawPhase.esriViewGraphics | esriViewDrawPhase.esriViewGraphicSelection, null, null);
            }
            catch (System.Exception ex)
            {
                MessageBox.Show(_resourceManager.GetResource("CrimeAnalyst", "ErrorMessage") + " " +
                    _resourceManager.GetResource("CrimeAnalyst", "ShortTitle") + ".\n" + ex.ToString(),
                    _resourceManager.GetResource("CrimeAnalyst", "ShortTitle"));
            }
        }
        #endregion

    }
}
