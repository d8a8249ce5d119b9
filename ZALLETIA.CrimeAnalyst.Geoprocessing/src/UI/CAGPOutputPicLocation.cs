using System;
using System.ComponentModel;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows.Forms;

using ESRI.ArcGIS.Carto;
using ESRI.ArcGIS.Controls;
using ESRI.ArcGIS.Display;
using ESRI.ArcGIS.esriSystem;
using ESRI.ArcGIS.Framework;
using ESRI.ArcGIS.Geodatabase;
using ESRI.ArcGIS.Geometry;
using ESRI.ArcGIS.Geoprocessing;
using ESRI.ArcGIS.GeoprocessingUI;
using ESRI.ArcGIS.Output;
using ESRI.ArcGIS.OutputUI;

using ZALLETIA.CrimeAnalyst.Core;
using ZALLETIA.CrimeAnalyst.Geoprocessing.DataTypes;
using ZALLETIA.CrimeAnalyst.Tools.DataClock;

namespace ZALLETIA.CrimeAnalyst.Geoprocessing.UI {
    [Guid("81F03DF6-1FA7-4c1a-A05D-D0AB5436BCEC")]
    [ClassInterface(System.Runtime.InteropServices.ClassInterfaceType.None)]
    [ProgId("CrimeAnalyst.CAGPOutputLocation")]
    public partial class CAGPOutputPicLocation : System.Windows.Forms.UserControl, ESRI.ArcGIS.GeoprocessingUI.IMdElementCtrl, ESRI.ArcGIS.GeoprocessingUI.IMdElementCtrl2 {
        /// <summary>
        /// Resource set holding the default document name offered by the export dialog.
        /// </summary>
        private const string c_resources = "DataClock";

        private IMdElementEditor m_editor;
        private CAGPPictureValue m_value;
        private string m_paramName;
        private bool restoringControlParameters_;
        private Font thisFont_;
        private int thisHeight_;
        private CAResourceManager _resourceManager = CAResourceManager.Instance;

        public CAGPOutputPicLocation() {
            InitializeComponent();

            // Set icon for Output file selection button
            System.Drawing.Bitmap btnSaveAsIcon = (System.Drawing.Bitmap)_resourceManager.GetResource("CrimeAnalyst", "OpenFolder");
            // The pixel at (1,1) is taken as the background colour and made transparent across the
            // whole icon.
            btnSaveAsIcon.MakeTransparent(btnSaveAsIcon.GetPixel(1, 1));
            btnSaveAs.Image = btnSaveAsIcon;

            // Instantiate output file container object
            m_value = new CAGPPictureValue();

            // Store Label fonts to enable us to return to the original
            // values if anything changes
            thisFont_ = this.Font;
            // Store Control height to enable us to return to the original
            // values if anything changes
            thisHeight_ = this.Height;
            // Subscribed only after thisHeight_ is stored, so a restore never uses an unset
            // height.
            SizeChanged += new System.EventHandler(CAGPOutputPicLocation_SizeChanged);
        }

        ~CAGPOutputPicLocation() {
            m_editor = null;
            m_value = null;
        }

        #region "Local callback methods"
        private void CAGPOutputPicLocation_FontChanged(object sender, System.EventArgs e) {
            if (!restoringControlParameters_) {
                restoringControlParameters_ = true;
                Font = thisFont_;
                restoringControlParameters_ = false;
            }
        }
        private void CAGPOutputPicLocation_SizeChanged(object sender, System.EventArgs e) {
            if (!restoringControlParameters_) {
                // Only a collapsed height (zero or less) is undone. The flag makes the SizeChanged
                // raised by the assignment below return at once instead of re-entering.
                if (Height <= 0) {
                    restoringControlParameters_ = true; // Avoid this callback
                    Height = thisHeight_;
                    restoringControlParameters_ = false;
                }
            }
        }
        #endregion

        #region "IMdElementCtrl Interface Methods"
        public void Initialize(IMdElementEditor editor, string propname, string dependencies) {
            IGPUtilities pGPUtil = null;

            try {
                // set a reference to the property editor
                m_editor = editor;

                // Save the property name
                m_paramName = propname;

                // Get the property value ... unpack the GP Value if required
                pGPUtil = new GPUtilitiesClass();
                // The cast throws if the parameter holds any other value type; the catch below
                // reports it and the control keeps the empty value set by the constructor.
                m_value = (CAGPPictureValue)pGPUtil.UnpackGPValue(m_editor.GetValue(propname));

                // Initialize value if empty. 
                // This only occurs when last used value is empty.
                // ex. ArcCatalog 9.3 would pass a non-null. Empty CAGPPictureValue first time.
                // ex. ArcMap empty editor context string.
                if (m_value == null || m_value.IsEmpty()) // No object defined
                {
                    // An empty or missing value is replaced and written back, so the editor always
                    // holds a non-null value and Apply can call GetAsText on m_value.
                    m_value = new CAGPPictureValue();
                    m_editor.SetValue(propname, m_value);
                } else {
                    txtSaveAs.Text = m_value.GetAsText();
                }
            } catch (Exception ex) {
                // Initialize failures are shown in a message box and not rethrown, so the control
                // still loads.
                System.Windows.Forms.MessageBox.Show(_resourceManager.GetResource("CrimeAnalyst", "ErrorMessage")
                                                    + " " + _resourceManager.GetResource("CrimeAnalyst", "ShortTitle") + ".\n" + ex.ToString(),
                                                    (string)_resourceManager.GetResource("CrimeAnalyst", "ShortTitle"));
            } finally {
                pGPUtil = null;
            }
        }

        public void Uninitialize() { // Do nothing - no handles to anything
        }

        public void Apply() {
            // If the name has become blank or different, fix value 
            // and notify Editor, so various buttons are enabled/disabled correctly
            if (txtSaveAs.Text != m_value.GetAsText()) {
                CAGPPictureValue val = new CAGPPictureValue();
                val.SetAsText(txtSaveAs.Text);
                m_value = val;
                m_editor.SetValue(m_paramName, m_value);
                m_editor.ApplyChanges();
            }
        }
        #endregion

        private void btnSaveAs_Click(object sender, System.EventArgs e) {
            IExportFileDialog outputUI = null;
            IEnvelope defaultExtentMapUnits;
            AxPageLayoutControl pageLayoutCtrl = null;
            IActiveView pActiveView;
            IExport pExport;
            frmCADataClockPL pLayoutForm = null;
            try {
                // Set cursor associated to 'busy' 
                IMouseCursor pMouseCursor = new MouseCursorClass();
                pMouseCursor.SetCursor(2);

                pLayoutForm = new frmCADataClockPL();

                #region Set up the output layout dialog's extent to the size of the page and FILE isn't compressed
                // The layout form's first control must be the page layout control; otherwise the
                // cast throws and the error is shown below.
                pageLayoutCtrl = (AxPageLayoutControl)pLayoutForm.Controls[0];
                pageLayoutCtrl.BorderStyle = esriControlsBorderStyle.esriNoBorder;
                pActiveView = pageLayoutCtrl.ActiveView;
                tagRECT pageRect = new tagRECT();
                pageRect.top = 0;
                pageRect.left = 0;
                // The page extent is converted to pixels, and the dialog gets that envelope as
                // both its full and its visible extent.
                pageRect.right = (int)CAUtility.ConvertMapUnitsToPixels(pActiveView, pActiveView.Extent.Width);
                pageRect.bottom = (int)CAUtility.ConvertMapUnitsToPixels(pActiveView, pActiveView.Extent.Height);
                defaultExtentMapUnits = new EnvelopeClass();
                defaultExtentMapUnits.PutCoords(pageRect.left, pageRect.bottom, pageRect.right, pageRect.top); // MapUnits are pixels for a 96dpi page
                #endregion

                #region Call Export Dialog UI
                outputUI = new ExportFileDialogClass();
                outputUI.ClipToGraphicsExtentOption = esriClip2GraphExtType.esriClip2GraphExtNone;
                outputUI.DocumentName = (string)_resourceManager.GetResource(c_resources, "Filepath");
                // Matches the 96 dpi pixel extent built above, so extent and resolution agree.
                double defaultResolution = 96;
                // The busy cursor is dropped before the modal dialog so the user gets a normal
                // cursor while choosing a file.
                pMouseCursor.SetCursor(0);
                // False when the user cancels; the current value and text box are then left as
                // they were.
                bool ok = outputUI.DoModal(defaultExtentMapUnits, defaultExtentMapUnits, pActiveView.Extent, defaultResolution);
                if (ok) {
                    pExport = outputUI.Export;
                    double pixLengthInPoints = pExport.Resolution;
                    IEnvelope outputExtPixels = pExport.PixelBounds;
                    double destXmin, destYmin, destXmax, destYmax;
                    outputExtPixels.QueryCoords(out destXmin, out destYmin, out destXmax, out destYmax);
                    // dest is of type tagRECT. This avoids having to use a convertPixelsToMapBounds function!
                    pageRect.left = (int)destXmin;
                    pageRect.top = (int)destYmin;
                    pageRect.right = (int)destXmax;
                    pageRect.bottom = (int)destYmax;
                    #endregion
                    string fileName1 = pExport.ExportFileName;
                    // m_value is the object already handed to the editor, changed in place;
                    // SetValue and ApplyChanges below make the editor pick up the change.
                    m_value.Export = pExport;
                    // Set text box content
                    txtSaveAs.Text = fileName1;

                    // Update the value of the editor
                    // the editor will check to see if we are dirty
                    // so this value will be cached when the OK button is pressed
                    m_editor.SetValue(m_paramName, m_value);
                    m_editor.ApplyChanges();
                }
            } catch (Exception ex) {
                // Errors are shown, not rethrown, so the tool dialog stays open with the last
                // value.
                System.Windows.Forms.MessageBox.Show(_resourceManager.GetResource("CrimeAnalyst", "ErrorMessage")
                                                    + " " + _resourceManager.GetResource("CrimeAnalyst", "ShortTitle") + ".\n" + ex.ToString(),
                                                    (string) _resourceManager.GetResource("CrimeAnalyst", "ShortTitle"));
            } finally {
                pLayoutForm = null;
                outputUI = null;
                defaultExtentMapUnits = null;
                pageLayoutCtrl = null;
                pActiveView = null;
                pExport = null;
            }
        }
    }
}
