/*
 * Exports the data clock layer of the page layout to a new feature class, as an ArcGIS command.
 * OnCreate stores the AxPageLayoutControl hook, and the control's parent must be the
 * frmCADataClockShow form, which supplies the settings and the selected data clock style. ExportFC
 * opens either the default SDE connection or the default geodatabase directory to propose a
 * dataset name. It then shows a save browser and passes the chosen location, data type and name to
 * CADataClockCreator.ExportDataClock. Cancelled or failed steps return quietly, and exceptions are
 * shown in a message box.
 */
using System;
using System.Windows.Forms;
using ESRI.ArcGIS.Controls;
using ESRI.ArcGIS.Carto;
using ESRI.ArcGIS.SystemUI;
using ESRI.ArcGIS.ADF.CATIDs;
using ESRI.ArcGIS.Geometry;
using ESRI.ArcGIS.Display;
using ESRI.ArcGIS.Output;
using ESRI.ArcGIS.OutputUI;
using ESRI.ArcGIS.Geodatabase;
using System.Runtime.InteropServices;
using ESRI.ArcGIS.esriSystem;
using ZALLETIA.CrimeAnalyst.Core;
using ZALLETIA.CrimeAnalyst.Tools.DataClock;

namespace ZALLETIA.CrimeAnalyst.Desktop.ArcGISIntegration.Dataclock
{
    /// <summary>
    /// No class interface is generated and the Guid stays fixed, keeping the command's COM identity
    /// stable across registrations.
    /// </summary>
    [ClassInterface(ClassInterfaceType.None),
        Guid("6d5a7f22-b7cf-4f9f-9c82-ec3b9474e35c")]
    public class CACmdExportDataclockFC : ICommand
    {
        #region Private Constants
        private const string c_resources = "DataClock";
        private const string c_timeField = "Time_ID";
        private const string c_incidentsField = "Incidents";
        private const string c_dayField = "Day_Label";
        private const string c_timeLabelField = "Time_Label";
        private const string c_fcName24 = "Areas24";
        private const string c_fcName12 = "Areas12";
        #endregion
        #region Private Variables
        /// <summary>
        /// Set by OnCreate only when the hook is a page layout control; its Parent is cast to the
        /// data clock form in ExportFC.
        /// </summary>
        private AxPageLayoutControl m_pageLayout;
        private CAResourceManager _resourceManager = CAResourceManager.Instance;
        #endregion
        #region Constructors
        public CACmdExportDataclockFC()
        { }
        #endregion
        #region Destructors
        ~CACmdExportDataclockFC()
        {
            m_pageLayout = null;
        }
        #endregion
        #region Main Methods
        /// <summary>
        /// Export the data clock as an feature class
        /// </summary>
        private void ExportFC()
        {
            IFeatureLayer fLayer = null;
            IWorkspace rptWorkspace = null;
            IDataset rptDataset = null;
            try
            {
                // This cast comes before the empty-map check, so a null hook or a different parent
                // throws and is reported by the catch block.
                frmCADataClockShow frmParent = (frmCADataClockShow)this.m_pageLayout.Parent;
                CAApplicationSettings cSettings = frmParent.AppSettings;

                //Check if there is data within the layout
                if (m_pageLayout.ActiveView.FocusMap.LayerCount == 0)
                {
                    // No layers means the data clock was removed, so the export stops after this
                    // notice.
                    MessageBox.Show((string)_resourceManager.GetResource(c_resources, "DataRemovedMessage"),
                        (string)_resourceManager.GetResource("CrimeAnalyst", "ShortTitle"));
                    return;
                }

                // The first layer of the focus map is taken as the data clock and must be a
                // feature layer, or the cast throws.
                fLayer = (IFeatureLayer)m_pageLayout.ActiveView.FocusMap.get_Layer(0);

                //Choose the location and change the name of the FC
                string datasetName = (string)_resourceManager.GetResource(c_resources, "ExportFC_FileName");
                string initialPath;
                bool isFGDB;
                // The SDE keyword is fetched up front and passed unchanged to ExportDataClock.
                string extractSDE = CAUtility.GetSDEKeyword();
                CAUtility.CADataTypes cType;
                // The SDE branch runs only when both the edit check and the UseSDE setting are
                // true; otherwise the default directory is opened as a geodatabase.
                if (CAUtility.CheckEditSDE() && cSettings.UseSDE)
                {
                    rptWorkspace = CAUtility.OpenWorkspace(cSettings.DefaultSDEConnection, CAUtility.CADataTypes.SDE, out rptDataset);
                    // A workspace that cannot be opened ends the export without a message.
                    if (rptWorkspace == null)
                        return;
                    // IncrementDataset, given the opened workspace, produces the name proposed in
                    // the save browser; the workspace serves no other purpose here.
                    datasetName = CAUtility.IncrementDataset(rptWorkspace, datasetName);
                    initialPath = cSettings.DefaultSDEConnection;
                    cType = CAUtility.CADataTypes.SDE;
                }
                else
                {
                    // Same steps as the SDE branch, but against the default directory as a
                    // geodatabase.
                    rptWorkspace = CAUtility.OpenWorkspace(cSettings.DefaultDirectory, CAUtility.CADataTypes.GeoDatabase, out rptDataset);
                    if (rptWorkspace == null)
                        return;
                    datasetName = CAUtility.IncrementDataset(rptWorkspace, datasetName);
                    initialPath = cSettings.DefaultDirectory;
                    cType = CAUtility.CADataTypes.GeoDatabase;
                }
                bool isSDE = false;
                // The browser may change initialPath and datasetName through ref and overwrites
                // cType; its return value is the name shown in the finish message.
                string saveName = CAUtility.BrowseToSaveFeatureClass(frmParent.Handle.ToInt32(), datasetName, ref initialPath, ref datasetName,
                    out isFGDB, out cType, false, out isSDE);
                // Only a true value in the isSDE out flag lets the export continue; otherwise it
                // returns silently.
                if (!isSDE)
                    return;

                // isSDE is reused to hold the export result; the values set by the browser decide
                // where the feature class is written.
                isSDE = CADataClockCreator.ExportDataClock(fLayer, frmParent.SelectedDCStyle, initialPath, cType, datasetName, extractSDE);
                // A false result ends the method without the completion message.
                if (!isSDE)
                    return;

                MessageBox.Show((string)_resourceManager.GetResource(c_resources, "FinishedExport") + "\n" + saveName,
                    (string)_resourceManager.GetResource("CrimeAnalyst", "ShortTitle"));
            }
            catch (Exception exc)
            {
                // All exceptions, including failed casts, end here with the full exception text.
                MessageBox.Show(_resourceManager.GetResource("CrimeAnalyst", "ErrorMessage") + " "
                    + _resourceManager.GetResource("CrimeAnalyst", "ShortTitle") + ".\n"
                    + exc.ToString(), (string)_resourceManager.GetResource("CrimeAnalyst", "ShortTitle"));
            }
            finally
            {
                // Clears the local references on every exit path.
                fLayer = null;
                rptWorkspace = null;
                rptDataset = null;
            }
        }
        #endregion
        #region COM Registration Function(s)
        #region ArcGIS Component Category Registrar generated code
        /// <summary>
        /// Required method for ArcGIS Component Category registration - 
        /// Do not modify the contents of this method with the code editor.
        /// </summary>
        [ComRegisterFunction()]
        private static void Reg(string regKey)
        {
            // Adds the class to the ArcMap command category during COM registration.
            MxCommands.Register(regKey);
        }

        /// <summary>
        /// Required method for ArcGIS Component Category unregistration -
        /// Do not modify the contents of this method with the code editor.
        /// </summary>
        [ComUnregisterFunction()]
        private static void Unreg(string regKey)
        {
            MxCommands.Unregister(regKey);
        }
        #endregion
        #endregion
        #region Overriden Class Methods
        public void OnClick()
        {
            ExportFC();
        }
        public string Message
        {
            get { return (string)_resourceManager.GetResource(c_resources, "ExportFC_Message"); }
        }
        public int Bitmap
        {
            get { return 0; }
        }
        public void OnCreate(object hook)
        {
            // Any other hook leaves m_pageLayout null and shows a notice.
            if (hook is AxPageLayoutControl)
                m_pageLayout = (AxPageLayoutControl)hook;
            else
                MessageBox.Show((string)_resourceManager.GetResource(c_resources, "ExportFC_Available"),
                    (string)_resourceManager.GetResource("CrimeAnalyst", "ShortTitle"));
        }
        public string Caption
        {
            get { return (string)_resourceManager.GetResource(c_resources, "ExportFC_Caption"); }
        }
        public string Tooltip
        {
            get { return (string)_resourceManager.GetResource(c_resources, "ExportFC_Tooltip"); }
        }
        public int HelpContextID
        {
            get { return 0; }
        }
        public string Name
        {
            get { return (string)_resourceManager.GetResource(c_resources, "ExportFC_Name"); }
        }
        public bool Checked
        {
            get { return false; }
        }
        public bool Enabled
        {
            // Always enabled; ExportFC checks for an empty map when clicked.
            get { return true; }
        }
        public string HelpFile
        {
            get { return (string)_resourceManager.GetResource("CrimeAnalyst", "Helpfile"); }
        }
        public string Category
        {
            get { return (string)_resourceManager.GetResource("CrimeAnalyst", "Ext_Category"); }
        }
        #endregion
    }
}
