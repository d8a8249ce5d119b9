using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;

using ESRI.ArcGIS.ADF;
using ESRI.ArcGIS.ADF.CATIDs;
using ESRI.ArcGIS.Controls;
using ESRI.ArcGIS.SystemUI;
using ESRI.ArcGIS.Geodatabase;
using ESRI.ArcGIS.Geometry;
using ESRI.ArcGIS.Carto;
using ESRI.ArcGIS.Display;


using ZALLETIA.CrimeAnalyst.Core;
using ZALLETIA.CrimeAnalyst.Tools.DataClock;

namespace ZALLETIA.CrimeAnalyst.Desktop.ArcGISIntegration.Dataclock
{
    /// <summary>
    /// Summary description for Identify.
    /// </summary>
    [ClassInterface(ClassInterfaceType.None),
    Guid("4684521f-160b-41d4-9e61-c3ca52b0395a")]
    public class CAToolIdentify : ICommand, ITool
    {
        private const string c_resources = "DataClock";
        private const string c_incidentsField = "Incidents";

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

        public CAToolIdentify()
        {
        }
        ~CAToolIdentify()
        {
            m_pageLayout = null;
        }

        #region Overridden Class Methods

        /// <summary>
        /// Called when this command is created, retrieves a reference to the map
        /// </summary>
        /// <param name="hook">Object that references the current control
        /// (ie. AxMapControl or AxPageLayoutControl)</param>
        public void OnCreate(object hook)
        {
            // Only a page layout hook is kept; with any other hook m_pageLayout stays null and the
            // tool cannot work.
            if (hook is AxPageLayoutControl)
            {// Get a reference to our Active View from our hook object
                m_pageLayout = (AxPageLayoutControl)hook;
            }
            else
            {
                MessageBox.Show(_resourceManager.GetResource(c_resources, "Identify_Available"), _resourceManager.GetResource("CrimeAnalyst", "ShortTitle"));
            }
        }

        /// <summary>
        /// Occurs when this command is clicked.
        /// </summary>
        public void OnClick()
        {
        }

        // Bitmap
        public int Bitmap
        {
            get
            {
                return 0;
            }
        }

        /// <summary>
        /// Caption
        /// </summary>
        public string Caption
        {
            get
            {
                return _resourceManager.GetResource(c_resources, "Identify_Caption");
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
            // Always reports as disabled to the host.
            get
            {
                return false;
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
        /// Message 
        /// </summary>
        public string Message
        {
            get
            {
                return _resourceManager.GetResource(c_resources, "Identify_Message");
            }

        }

        /// <summary>
        /// Name 
        /// </summary>
        public string Name
        {
            get
            {
                return _resourceManager.GetResource(c_resources, "Identify_Name");
            }

        }

        /// <summary>
        /// Tool Tip
        /// </summary>
        public string Tooltip
        {
            get
            {
                return _resourceManager.GetResource(c_resources, "Identify_Tooltip");
            }
        }

        #endregion

        #region Overriden Class Events

        /// <summary>
        ///  DeActivate
        /// </summary>
        public bool Deactivate()
        {
            return true;
        }

        public bool OnContextMenu(int x, int y)
        {
            return false;
        }

        /// <summary>
        /// OnDbClick
        /// </summary>
        public void OnDblClick()
        {
        }

        public void OnKeyDown(int keyCode, int shift)
        {
        }

        public void OnKeyUp(int keyCode, int shift)
        {
        }

        public void OnMouseMove(int button, int shift, int x, int y)
        {
        }

        public void OnMouseUp(int button, int shift, int x, int y)
        {
        }

        /// <summary>
        /// Refresh
        /// </summary>
        /// <param name="hdc"></param>
        public void Refresh(int hdc)
        {
        }

        #endregion

        /// <summary>
        /// Returns the cursor to use for this command.
        /// </summary>
        public int Cursor
        {
            get
            {
                return System.Windows.Forms.Cursors.Cross.Handle.ToInt32();
            }
        }
        /// <summary>
        /// Shows the incident value of the clicked data clock segment in the status bar.
        /// </summary>
        /// <param name="button"></param>
        /// <param name="shift"></param>
        /// <param name="x"></param>
        /// <param name="y"></param>
        public void OnMouseDown(int button, int shift, int x, int y)
        {
            // Instantiate/declare variables.
            IFeature identDataClock_Feature = null;
            frmCADataClockShow dlg;

            // Any failure, including a hook that was not a page layout control, is reported in a
            // message box rather than raised to the host.
            try
            {
                //Retrieve the full set of records to perform our check on.
                dlg = (frmCADataClockShow)m_pageLayout.Parent;


                // Identify the Clicked feature.
                identDataClock_Feature = CAUtility.IdentifySegementOnDataClock(ref m_pageLayout, x, y, false);
                if (identDataClock_Feature != null)
                {
                    // The incidents field is found by its alias, not its name.
                    int FldIndex_Incidents = CAUtility.FindFieldByAlias(identDataClock_Feature.Fields, c_incidentsField);
                    // The value is shown rounded to two decimals. Example: 3.456 is shown as 3.46.
                    decimal val = Convert.ToDecimal(identDataClock_Feature.get_Value(FldIndex_Incidents));
                    dlg.StatusBar = _resourceManager.GetResource(c_resources, "Identify_SegValue") + " " + decimal.Round(val, 2);
                }
                else
                {
                    // A click outside every segment clears the status bar text.
                    dlg.StatusBar = "";
                }
            }
            catch (System.Exception ex)
            {
                MessageBox.Show(_resourceManager.GetResource("CrimeAnalyst", "ErrorMessage") + " " +
                    _resourceManager.GetResource("CrimeAnalyst", "ShortTitle") + ".\n" + ex.ToString(),
                    _resourceManager.GetResource("CrimeAnalyst", "ShortTitle"));
            }
            finally
            {
                identDataClock_Feature = null;
                dlg = null;
            }
        }

    }
}
