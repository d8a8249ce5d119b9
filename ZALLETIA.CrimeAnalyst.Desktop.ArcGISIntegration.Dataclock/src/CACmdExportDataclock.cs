/*
 * Exports the data clock page layout to an image file that the user chooses, as an ArcGIS command.
 * OnCreate stores the AxPageLayoutControl hook, and OnClick runs ExportTiff against it. ExportTiff
 * sizes a pixel envelope from the view extent and shows the ArcGIS export file dialog seeded with
 * it. It then takes the exporter, resolution and pixel bounds the dialog produced and draws the
 * active view into that exporter. The saved path is reported on success, and any exception is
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
using System.Runtime.InteropServices;
using ESRI.ArcGIS.esriSystem;
using ZALLETIA.CrimeAnalyst.Core;

namespace ZALLETIA.CrimeAnalyst.Desktop.ArcGISIntegration.Dataclock
{
    /// <summary>
    /// No class interface is generated and the Guid stays fixed, so the registered COM identity of
    /// the command does not change.
    /// </summary>
    [ClassInterface(ClassInterfaceType.None), 
        Guid("93d5e6db-ffaa-42e2-b0e9-98edfeb3cfd9")]
    public class CACmdExportDataclock : ICommand
    {
        #region Private Constants
        private const string c_resources = "DataClock";
        #endregion
        #region Private Variables
        /// <summary>
        /// Set by OnCreate only when the hook is a page layout control.
        /// </summary>
        private AxPageLayoutControl m_pageLayout;
        private CAResourceManager _resourceManager = CAResourceManager.Instance;
        #endregion
        #region Constructors
        public CACmdExportDataclock()
        { }
        #endregion
        #region Destructors
        ~CACmdExportDataclock()
        {
            m_pageLayout = null;
        }
        #endregion
        #region Main Methods
        /// <summary>
        /// Export the data clock as a Tiff.
        /// </summary>
        private void ExportTiff()
        {
            IExport export = null;
            ITrackCancel trkCancel = null;
            IActiveView activeView = null;
            IExportFileDialog exportDlg = null;
            IEnvelope envelope = null;
            try
            {
                //Initialise the map to export drawing to
                activeView = m_pageLayout.ActiveView;
                // An empty focus map means the data clock was removed, so the user is told and
                // nothing is exported.
                if (m_pageLayout.ActiveView.FocusMap.LayerCount == 0)
                {
                    MessageBox.Show((string)_resourceManager.GetResource(c_resources, "DataRemovedMessage"),
                        (string)_resourceManager.GetResource("CrimeAnalyst", "ShortTitle"));
                    return;
                }

                // Declared without initialisation; assigning all four fields makes it definitely
                // assigned, which the later ref argument to Output requires.
                tagRECT exportRECT;
                exportRECT.top = 0;
                exportRECT.left = 0;
                // The extent converted to pixels gives the initial size, e.g. 400 by 300 pixels
                // for right and bottom.
                exportRECT.right = (int)(CAUtility.ConvertMapUnitsToPixels(activeView, activeView.Extent.Width));
                exportRECT.bottom = (int)(CAUtility.ConvertMapUnitsToPixels(activeView, activeView.Extent.Height));
                envelope = new EnvelopeClass();
                // Coordinates go in as xmin 0, ymin bottom, xmax right, ymax 0, e.g. (0, 300, 400,
                // 0).
                envelope.PutCoords(exportRECT.left, exportRECT.bottom, exportRECT.right, exportRECT.top);

                IExportFileDialog pExportFileDialog = new ExportFileDialogClass();
                // Clipping to the map frame bounds is preselected in the dialog.
                pExportFileDialog.ClipToGraphicsExtentOption = esriClip2GraphExtType.esriClipMapFrameBounds;
                // The default document name shown in the dialog comes from the "Filepath"
                // resource.
                pExportFileDialog.DocumentName = (string)_resourceManager.GetResource(c_resources, "Filepath");
                // The same envelope object serves as both the pixel bounds and the document size
                // passed to the dialog.
                IEnvelope docSizeEnvelope = envelope;

                //Set the document dimensions to the size of the data clock.
                double currentResolution = 96;
                // The dialog starts at the fixed 96 resolution; a false result means the user
                // cancelled, and nothing is written.
                bool ok = pExportFileDialog.DoModal(envelope, docSizeEnvelope, activeView.Extent, currentResolution);
                if (!ok)
                    return;
                
                //The output image data
                export = pExportFileDialog.Export;

                // Resolution chosen in the dialog, truncated to an int for Output.
                int resolution = (int)export.Resolution;

                //Get the bounds
                envelope = export.PixelBounds;
                double dXMin, dYMin, dXMax, dYMax;
                // The dialog's pixel bounds replace the initial rectangle: xmin becomes left, ymin
                // becomes top, e.g. bounds (0, 0, 800, 600) give right 800 and bottom 600.
                envelope.QueryCoords(out dXMin, out dYMin, out dXMax, out dYMax);
                exportRECT.left = (int)dXMin;
                exportRECT.top = (int)dYMin;
                exportRECT.right = (int)dXMax;
                exportRECT.bottom = (int)dYMax;

                // Read before exporting so the finish message can show where the file went.
                string outputFile = export.ExportFileName;

                trkCancel = new CancelTrackerClass();
                // Draws the full view extent into the exporter's device context; FinishExporting
                // and Cleanup must follow to complete the file.
                activeView.Output(export.StartExporting(), resolution, ref exportRECT, activeView.Extent, trkCancel);
                export.FinishExporting();
                export.Cleanup();
                MessageBox.Show((string)_resourceManager.GetResource(c_resources, "FinishedExport") + "\n" + outputFile,
                    (string)_resourceManager.GetResource("CrimeAnalyst", "ShortTitle"));
            }
            catch (Exception exc)
            {
                // Any failure, including a null hook, is reported with the full exception text.
                MessageBox.Show(_resourceManager.GetResource("CrimeAnalyst", "ErrorMessage") + " "
                    + _resourceManager.GetResource("CrimeAnalyst", "ShortTitle") + ".\n"
                    + exc.ToString(), (string)_resourceManager.GetResource("CrimeAnalyst", "ShortTitle"));
            }
            finally
            {
                // Clears local references on every exit path, including cancel and empty map.
                export = null;
                trkCancel = null;
                activeView = null;
                exportDlg = null;
                envelope = null;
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
            // Registers the class in the ArcMap command category during COM registration.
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
            ExportTiff();
        }
        public string Message
        {
            get { return (string)_resourceManager.GetResource(c_resources, "ExportTiff_Message"); }
        }
        public int Bitmap
        {
            get { return 0; }
        }
        public void OnCreate(object hook)
        {
            // Other hook types leave the field null and only show a notice.
            if (hook is AxPageLayoutControl)
                m_pageLayout = (AxPageLayoutControl)hook;
            else
                MessageBox.Show((string)_resourceManager.GetResource(c_resources, "ExportTiff_Available"),
                    (string)_resourceManager.GetResource("CrimeAnalyst", "ShortTitle"));
        }
        public string Caption
        {
            get { return (string)_resourceManager.GetResource(c_resources, "ExportTiff_Caption"); }
        }
        public string Tooltip
        {
            get { return (string)_resourceManager.GetResource(c_resources, "ExportTiff_Tooltip"); }
        }
        public int HelpContextID
        {
            get { return 0; }
        }
        public string Name
        {
            get { return (string)_resourceManager.GetResource(c_resources, "ExportTiff_Name"); }
        }
        public bool Checked
        {
            get { return false; }
        }
        public bool Enabled
        {
            // Always enabled; ExportTiff checks for an empty map when clicked.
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
