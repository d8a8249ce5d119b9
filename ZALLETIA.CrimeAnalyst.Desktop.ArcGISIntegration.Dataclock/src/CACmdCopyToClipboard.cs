/*
 * Renders the data clock page layout to a temporary BMP and puts that image on the Windows
 * clipboard, as an ArcGIS command. OnCreate must run first, because it stores the
 * AxPageLayoutControl hook that OnClick reads through CopyToClipboard. CopyToClipboard sizes a
 * pixel rectangle from the view extent and has ArcObjects draw the view into an ExportBMP file. It
 * then loads that file with System.Drawing, copies the image to the clipboard and deletes the
 * file. Captions, tooltips and messages are looked up in the shared CAResourceManager.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.IO;
using System.Runtime.InteropServices;
using ESRI.ArcGIS.ADF.CATIDs;
using ESRI.ArcGIS.SystemUI;
using ESRI.ArcGIS.Carto;
using ESRI.ArcGIS.Geometry;
using ESRI.ArcGIS.Display;
using ESRI.ArcGIS.Controls;
using ESRI.ArcGIS.Output;
using ESRI.ArcGIS.esriSystem;
using ZALLETIA.CrimeAnalyst.Core;
using ZALLETIA.CrimeAnalyst.Tools.DataClock;

namespace ZALLETIA.CrimeAnalyst.Desktop.ArcGISIntegration.Dataclock
{
    /// <summary>
    /// A command to copy the data clock to the Windows clipboard
    /// </summary>
    [ClassInterface(ClassInterfaceType.None), 
        Guid("cb26fcb5-addc-4c5d-a77c-5f2c67220232")]
    public class CACmdCopyToClipboard : ICommand
    {
        #region Private Constants
        /// <summary>
        /// Resource set name used for this command's own strings; shared strings such as titles
        /// come from the "CrimeAnalyst" set instead.
        /// </summary>
        private const string c_resources = "DataClock";
        #endregion
        #region Private Variables
        /// <summary>
        /// Set only by OnCreate when the hook is a page layout control; until then it is null and
        /// CopyToClipboard would throw inside its try block.
        /// </summary>
        private AxPageLayoutControl m_pageLayout;
        private CAResourceManager _resourceManager = CAResourceManager.Instance;
        #endregion
        #region Constructors
        public CACmdCopyToClipboard()
        { }
        #endregion
        #region Destructors
        ~CACmdCopyToClipboard()
        {
            m_pageLayout = null;
        }
        #endregion
        #region Main Methods
        /// <summary>
        /// Copy the data clock to an image file and then load the image to the Windows Clipboard
        /// </summary>
        private void CopyToClipboard()
        {
            IExport export = null;
            IEnvelope recEnv = null;
            ITrackCancel trkCancel = null;
            IActiveView activeView = null;
            try
            {
                if (m_pageLayout.ActiveView.FocusMap.LayerCount == 0)
                {
                    MessageBox.Show((string)_resourceManager.GetResource(c_resources, "DataRemovedMessage"),
                        (string)_resourceManager.GetResource("CrimeAnalyst", "ShortTitle"));
                    return;
                }

                //Create a temporary file name for the BMP
                string filename = Path.GetTempFileName();
                // GetTempFileName creates an empty file to reserve a unique name; deleting it
                // leaves only the name, so the BMP exporter writes a fresh file there.
                File.Delete(filename);

                activeView = m_pageLayout.ActiveView;
                // Screen DPI of the display, truncated to an int, becomes the output resolution.
                int resolution = (int)activeView.ScreenDisplay.DisplayTransformation.Resolution;

                //Export the data clock to BMP
                export = new ExportBMPClass();
                export.ExportFileName = filename;

                // All four fields are overwritten below, so the rectangle becomes the extent size
                // in pixels anchored at 0,0.
                tagRECT exportRECT = activeView.ScreenDisplay.DisplayTransformation.DeviceFrame;
                exportRECT.top = 0;
                exportRECT.left = 0;
                // For example, if the extent converts to 400 by 300 pixels, the rectangle is left
                // 0, top 0, right 400, bottom 300.
                exportRECT.right = (int)(CAUtility.ConvertMapUnitsToPixels(activeView, activeView.Extent.Width));
                exportRECT.bottom = (int)(CAUtility.ConvertMapUnitsToPixels(activeView, activeView.Extent.Height));
                recEnv = new EnvelopeClass();
                // With the 400 by 300 example the envelope gets xmin 0, ymin 300, xmax 400, ymax
                // 0, giving the exporter the same pixel bounds as the rectangle.
                recEnv.PutCoords(exportRECT.left, exportRECT.bottom, exportRECT.right, exportRECT.top);
                export.PixelBounds = recEnv;

                trkCancel = new CancelTrackerClass();
                // StartExporting yields the device context that Output draws into; the order
                // StartExporting, Output, FinishExporting, Cleanup completes the BMP before it is
                // read back.
                activeView.Output(export.StartExporting(), resolution, ref exportRECT, activeView.Extent, trkCancel);
                export.FinishExporting();
                export.Cleanup();

                //Copy the bmp to the clipboard
                System.Drawing.Image img = System.Drawing.Image.FromFile(filename);
                // Passing true asks Windows to keep the image on the clipboard after this
                // application exits.
                Clipboard.SetDataObject(img, true);
                // Image.FromFile holds a lock on the file until disposed, so this must precede the
                // delete below.
                img.Dispose();

                File.Delete(filename);
            }
            catch (Exception exc)
            {
                // Any failure, including a missing hook, ends here and shows the full exception
                // text under the product title.
                MessageBox.Show(_resourceManager.GetResource("CrimeAnalyst", "ErrorMessage") + " " 
                    + _resourceManager.GetResource("CrimeAnalyst", "ShortTitle") + ".\n" + 
                    exc.ToString(), (string)_resourceManager.GetResource("CrimeAnalyst", "ShortTitle"));
            }
            finally
            {
                // Clears the local references to the ArcObjects instances on every exit path,
                // including the early return.
                export = null;
                recEnv = null;
                trkCancel = null;
                activeView = null;
            }
        }
        #endregion
        #region Overridden Class Methods
        public int Bitmap
        {
            // Zero means the command supplies no bitmap handle.
            get { return 0; }
        }
        public string Caption
        {
            get { return (string)_resourceManager.GetResource(c_resources, "Clipboard_Caption"); }
        }
        public string Category
        {
            get { return (string)_resourceManager.GetResource("CrimeAnalyst", "Ext_Category"); }
        }
        public bool Checked
        {
            get { return false; }
        }
        public bool Enabled
        {
            // Always enabled; CopyToClipboard makes its own empty-map check when clicked.
            get { return true; }
        }
        public int HelpContextID
        {
            get { return 0; }
        }
        public string HelpFile
        {
            get { return (string)_resourceManager.GetResource("CrimeAnalyst", "Helpfile"); }
        }
        public string Message
        {
            get { return (string)_resourceManager.GetResource(c_resources, "Clipboard_Message"); }
        }
        public string Name
        {
            get { return (string)_resourceManager.GetResource(c_resources, "Clipboard_Name"); }
        }
        public string Tooltip
        {
            get { return (string)_resourceManager.GetResource(c_resources, "Clipboard_Tooltip"); }
        }
        public void OnCreate(object hook)
        {
            // Any other hook type leaves m_pageLayout null and only shows a notice.
            if (hook is AxPageLayoutControl)
                m_pageLayout = (AxPageLayoutControl)hook;
            else
                MessageBox.Show((string)_resourceManager.GetResource(c_resources, "Clipboard_Available"), 
                    (string)_resourceManager.GetResource("CrimeAnalyst", "ShortTitle"));
        }
        public void OnClick()
        {
            CopyToClipboard();
        }
        #endregion
        #region COM Register / Unregister
        /// <summary>
        /// Required method for ArcGIS Component Category registration - 
        /// Do not modify the contents of this method with the code editor.
        /// </summary>
        [ComRegisterFunction()]
        private static void Reg(string regKey)
        {
            // Registers the class in the ArcMap command category when the assembly is registered
            // for COM.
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
    }
}
