/*
 * A two-step wizard that builds a data clock from a feature layer's date and time fields. Step one
 * picks the layer, whether to use only the selected records, how dates are stored and recorded,
 * and which fields to read. Step two picks the clock style, the number of classes and a title.
 * Finish resolves the field indexes on the UI thread, then shows a progress dialog whose Shown
 * event starts a background worker that feeds a cursor through CADataClockCreator. The worker's
 * completion handler runs on the UI thread: it builds the clock table, layers and renderer, opens
 * frmCADataClockShow and closes the wizard, whose Closed handler writes the user's choices into
 * the shared defaults object.
 */
using System;
using System.Drawing;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;
using ESRI.ArcGIS.Carto;
using ESRI.ArcGIS.Framework;
using ESRI.ArcGIS.Geometry;
using ESRI.ArcGIS.ArcMapUI;
using ESRI.ArcGIS.Geodatabase;
using ZALLETIA.CrimeAnalyst.Tools;
using ZALLETIA.CrimeAnalyst.Tools.DataClock;
using ZALLETIA.CrimeAnalyst.Core;
using ESRI.ArcGIS.Display;
using ZALLETIA.CrimeAnalyst.Core.UI;
using CAProgressDialog = ZALLETIA.CrimeAnalyst.Core.UI.CAProgressDialog;
using ZALLETIA.CrimeAnalyst.Desktop.ArcGISIntegration.Dataclock;




namespace ZALLETIA.CrimeAnalyst.Desktop.UI.DataClock
{
    /// <summary>
    /// A Data Clock tool, steps users through the process of turning their selected data layer into a 24-hour clock which can show peaks and troughs in their data, 
    /// dependent on the hours of the day that they are interested in.
    /// </summary>
    public class frmCADataClock : Form
    {
        #region Private Constants
        /// <summary>
        /// Resource set name used for this tool's strings, bitmaps, icon, tooltips and help page,
        /// as opposed to the shared "CrimeAnalyst" set.
        /// </summary>
        private const string c_resources = "DataClock";
        /// <summary>
        /// Alias of the count field in the generated clock table; the completion handler looks it
        /// up with FindFieldByAlias to choose the field the class-breaks renderer classifies on.
        /// </summary>
        private const string c_incidentsField = "Incidents";
        #endregion Private Constants

        /// <summary>
        /// Singleton resource manager; every caption, message and image on the form is fetched
        /// through it at run time.
        /// </summary>
        CAResourceManager _resourceManager = CAResourceManager.Instance;
        #region Members

        /// <summary>
        /// Application hook used to find layers by name and to read the style gallery; the
        /// finalizer clears it.
        /// </summary>
        private IApplication m_app;                                         // Current Application
        private CAApplicationSettings m_AppSettings;                        // Application settings for the current document
        /// <summary>
        /// Wizard step: 0 shows pnlInputData, 1 shows pnlStyle. btnOK_Click and btnBack_Click move
        /// it, and EnableNextFinish switches on it to set the caption and buttons.
        /// </summary>
        private int m_curStep;                                              // Current Step in the wizard
        private CAProgressDialog m_progDlg;                                 // Progress Dialog to display
        /// <summary>
        /// Recorded in frmCADataClock_Load before help can widen the form, and restored when help
        /// is hidden again.
        /// </summary>
        private int m_formSizeWidth;                                        // Width of the form with help
        private int m_formSizeHeight;                                       // Height of the form with help
        /// <summary>
        /// Object passed in by the caller; Load reads it to restore the last run's choices, the
        /// Closed handler writes the current choices into it, and the Defaults property returns it.
        /// </summary>
        private DataClockDefaults m_DCDefaults;                             // Default values used in the form and needed for persisting between currently open documents
        /// <summary>
        /// Set by backgroundWorker_DoWork from the layer's display selection and read again by the
        /// completion handler when the "use selected" option applies.
        /// </summary>
        private ISelectionSet m_selSet;                                     // Selection Set used to create data clock
        private IFeatureLayer m_fLayer;                                     // Data Layer to make data clock from
        /// <summary>
        /// Filled by GetFieldIndexesAndTypes before the worker starts; an index of -1 marks a field
        /// that is not in use.
        /// </summary>
        private DateFieldIndexes m_dateFieldIndexes;                        // Indices of the date fields in the data layer
        private DateFieldTypes m_dateFieldTypes;                            // Types of the Date fields in the data layer
        /// <summary>
        /// Both counts are out values from CADataClockCreator.Create and are passed on to the
        /// result form for its caption.
        /// </summary>
        private int m_processedRecordsCount;                                // Count of records processed for use in data clock caption
        private int m_excludedRecordsCount;                                 // Count of records which were not in the data clock records used for use in data clock caption
        #endregion Members

        #region Controls
        private System.Windows.Forms.Panel pnlButtons;
        private System.Windows.Forms.Button btnBack;
        private System.Windows.Forms.Button btnShowHelp;
        private System.Windows.Forms.Button btnOK;
        private System.Windows.Forms.Button btnCancel;
        private System.Windows.Forms.Panel pnlInputData;
        private System.Windows.Forms.CheckBox chkSelection;
        private System.Windows.Forms.GroupBox grpFields;
        private System.Windows.Forms.ComboBox cboToDateFld;
        private System.Windows.Forms.ComboBox cboFromDateFld;
        private System.Windows.Forms.ComboBox cboLayer;
        private System.Windows.Forms.Label lblLayer;
        private System.Windows.Forms.Panel pnlStyle;
        private System.Windows.Forms.NumericUpDown NUDLegend;
        private System.Windows.Forms.Label lblLegend;
        private System.Windows.Forms.GroupBox grpClockView;
        private System.Windows.Forms.RadioButton rad24Hour;
        private System.Windows.Forms.RadioButton radRect;
        private System.Windows.Forms.GroupBox grpRecordedAs;
        private System.Windows.Forms.Label lblSepDateTime;
        private System.Windows.Forms.Label lblSingleEvent;
        private System.Windows.Forms.RadioButton radSepDateTime;
        private System.Windows.Forms.RadioButton radSingleEvent;
        private System.Windows.Forms.GroupBox grpStoredAs;
        private System.Windows.Forms.Label lblStartEnd;
        private System.Windows.Forms.Label lblSingleDate;
        private System.Windows.Forms.RadioButton radSingleDate;
        private System.Windows.Forms.RadioButton radStartEnd;
        private System.Windows.Forms.ComboBox cboFromTimeFld;
        private System.Windows.Forms.ComboBox cboToTimeFld;
        private System.Windows.Forms.Label lblToDateFld;
        private System.Windows.Forms.Label lblFromDateFld;
        private System.Windows.Forms.Label lblFromTimeFld;
        private System.Windows.Forms.Label lblToTimeFld;
        private System.Windows.Forms.PictureBox pbx24Hour;
        private System.Windows.Forms.PictureBox pbxRect;
        private System.Windows.Forms.Label lblTitle;
        private System.Windows.Forms.TextBox txtTitle;
        private System.Windows.Forms.Panel panel1;
        private System.Windows.Forms.Splitter splitter1;
        private System.Windows.Forms.PictureBox picBranding;
        private System.Windows.Forms.ToolTip toolTip;
        /// <summary>
        /// Help browser docked beside the wizard panel; it stays hidden until btnShowHelp is
        /// pressed.
        /// </summary>
        private ZALLETIA.AxSHDocVw.AxWebBrowser axWebBrowser;
        /// <summary>
        /// Reports progress and supports cancellation; its three handlers are wired in
        /// InitializeComponent.
        /// </summary>
        private System.ComponentModel.BackgroundWorker backgroundWorker;
        private System.Windows.Forms.RadioButton radByYear;
        private System.Windows.Forms.PictureBox pbxByYear;
        private System.ComponentModel.IContainer components;
        #endregion Controls

        /// <summary>
        /// Loads settings and resources into the controls and puts the wizard on step 0; any
        /// failure is shown in a message box instead of being thrown to the caller.
        /// </summary>
        public frmCADataClock(IApplication pApplication, DataClockDefaults dataClockDefaults)
        {
            // Must run first, because everything below reads or writes controls it creates.
            InitializeComponent();
            // Switches the cursor code to 2 for the setup; the finally block sets it back to 0 on
            // every path.
            IMouseCursor pMouseCursor = new MouseCursorClass();
            try
            {
                #region Initialise Resources and settings
                m_DCDefaults = dataClockDefaults;
                pMouseCursor.SetCursor(2);
                //Assign the hook object to the object passed in constructor
                m_app = pApplication;
                m_AppSettings = new CAApplicationSettings();
                // Settings are loaded once here and reused for sorting, default field names, class
                // count, colour ramp and the clock options.
                m_AppSettings.LoadAppSettings();
                // Sorted is set before any items are added, so the combos fill in the order the
                // settings ask for.
                cboLayer.Sorted = m_AppSettings.LayerAlphaOrder;
                cboFromDateFld.Sorted = m_AppSettings.FieldAlphaOrder;
                cboToDateFld.Sorted = m_AppSettings.FieldAlphaOrder;
                cboFromTimeFld.Sorted = m_AppSettings.FieldAlphaOrder;
                cboToTimeFld.Sorted = m_AppSettings.FieldAlphaOrder;
                btnOK.Text = (string)_resourceManager.GetResource("CrimeAnalyst", "OK");
                btnCancel.Text = (string)_resourceManager.GetResource("CrimeAnalyst", "Cancel");
                btnBack.Text = (string)_resourceManager.GetResource("CrimeAnalyst", "Back");
                this.Text = (string)_resourceManager.GetResource("CrimeAnalyst", "DataClock_FormName1");
                Bitmap pic24Hour = null;
                pic24Hour = (Bitmap)_resourceManager.GetResource(c_resources, "pbx24Hour");
                // The colour of each bitmap's top-left pixel is made transparent, so that
                // background colour drops out wherever it appears in the picture.
                pic24Hour.MakeTransparent(pic24Hour.GetPixel(0, 0));
                this.pbx24Hour.Image = pic24Hour;
                pic24Hour = (Bitmap)_resourceManager.GetResource(c_resources, "pbxRect");
                pic24Hour.MakeTransparent(pic24Hour.GetPixel(0, 0));
                this.pbxRect.Image = pic24Hour;
                pic24Hour = (Bitmap)_resourceManager.GetResource(c_resources, "pbxByYear");
                pic24Hour.MakeTransparent(pic24Hour.GetPixel(0, 0));
                this.pbxByYear.Image = pic24Hour;
                this.txtTitle.Text = (string)_resourceManager.GetResource(c_resources, "txtTitle");
                this.Icon = (Icon)_resourceManager.GetResource(c_resources, "FunctionIcon");
                //Set labels and tips
                Form frm = this;
                // The form is passed by reference through a local because a ref argument cannot be
                // 'this'.
                CAUtility.SetToolTipAndCaptions(c_resources, ref frm, ref toolTip);
                #endregion Initialise Resources and settings

                // The wizard always opens on the input step with the style panel hidden.
                m_curStep = 0;
                pnlInputData.Visible = true;
                pnlStyle.Visible = false;

                #region Add Branding
                picBranding.Image = (Image)_resourceManager.GetBranding();
                #endregion Add Branding

                btnBack.Enabled = false;
                // On step 0 the OK button acts as Next; EnableNextFinish switches it to Finish on
                // step 1.
                btnOK.Text = (string)_resourceManager.GetResource("CrimeAnalyst", "Next");
                // Load records this width as the no-help size that btnShowHelp_Click returns to.
                this.Width = 504;
                // NUDLegend accepts 1 to 20; a stored value outside that range makes the setter
                // throw, which the catch below reports.
                NUDLegend.Value = m_AppSettings.DCClasses;
                // Fills cboLayer with feature layers of any geometry type; no layer is selected
                // yet, so the field combos stay empty until Load picks one.
                CAUtility.PopulateComboWithFLayers(this.cboLayer, m_app, esriGeometryType.esriGeometryAny, true);

                this.axWebBrowser.Visible = false;
                this.btnShowHelp.Text = (string)_resourceManager.GetResource("CrimeAnalyst", "ShowHelp");
                // Settings give the first radio defaults; Load overrides them with the last run's
                // values when the defaults object holds a layer.
                if (m_AppSettings.DateFormatStamp)
                {
                    this.radSingleDate.Checked = true;
                }
                else
                {
                    this.radStartEnd.Checked = true;
                }
                if (m_AppSettings.DateRecordingSingle)
                {
                    this.radSingleEvent.Checked = true;
                }
                else
                {
                    this.radSepDateTime.Checked = true;
                }
                // Called directly because setting Checked on a radio that is already checked
                // raises no CheckedChanged, and InitializeComponent already checks radSingleEvent
                // and radSingleDate, so the field enabling would otherwise not be applied.
                this.radFields_CheckedChanged(null, null);
                // No layer is selected yet, so this sets the checkbox to its plain caption and
                // disables it.
                this.EnableLayerSelection(ref this.cboLayer, ref this.chkSelection);
                this.EnableNextFinish();
            }
            catch (System.Exception ex)
            {
                // The cursor is reset before the message box so the box is not shown under the
                // busy cursor.
                pMouseCursor.SetCursor(0);
                System.Windows.Forms.MessageBox.Show((string)_resourceManager.GetResource("CrimeAnalyst", "ErrorMessage") + " " + (string)_resourceManager.GetResource("CrimeAnalyst", "ShortTitle") + ".\n" + ex.ToString(), (string)_resourceManager.GetResource("CrimeAnalyst", "ShortTitle"));
            }
            finally
            {
                pMouseCursor.SetCursor(0);
                pMouseCursor = null;
            }
        }

        /// <summary>
        /// The finalizer only drops the application reference.
        /// </summary>
        ~frmCADataClock()
        {
            m_app = null;
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code
        /// <summary>
        /// Creates the controls, applies their localized layout from the form's resources and wires
        /// the events: all four format radios share radFields_CheckedChanged, each field combo
        /// refreshes its tooltip and the Next/Finish state, cboLayer repopulates the fields, and
        /// the worker's DoWork, ProgressChanged and RunWorkerCompleted go to the handlers below.
        /// The three style radios have no handlers, and NUDLegend runs from 1 to 20 with a start
        /// value of 6.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(frmCADataClock));
            this.pnlButtons = new System.Windows.Forms.Panel();
            this.picBranding = new System.Windows.Forms.PictureBox();
            this.btnBack = new System.Windows.Forms.Button();
            this.btnShowHelp = new System.Windows.Forms.Button();
            this.btnOK = new System.Windows.Forms.Button();
            this.btnCancel = new System.Windows.Forms.Button();
            this.pnlInputData = new System.Windows.Forms.Panel();
            this.grpRecordedAs = new System.Windows.Forms.GroupBox();
            this.lblSepDateTime = new System.Windows.Forms.Label();
            this.lblSingleEvent = new System.Windows.Forms.Label();
            this.radSepDateTime = new System.Windows.Forms.RadioButton();
            this.radSingleEvent = new System.Windows.Forms.RadioButton();
            this.grpStoredAs = new System.Windows.Forms.GroupBox();
            this.lblStartEnd = new System.Windows.Forms.Label();
            this.lblSingleDate = new System.Windows.Forms.Label();
            this.radSingleDate = new System.Windows.Forms.RadioButton();
            this.radStartEnd = new System.Windows.Forms.RadioButton();
            this.grpFields = new System.Windows.Forms.GroupBox();
            this.lblToDateFld = new System.Windows.Forms.Label();
            this.lblFromDateFld = new System.Windows.Forms.Label();
            this.lblFromTimeFld = new System.Windows.Forms.Label();
            this.lblToTimeFld = new System.Windows.Forms.Label();
            this.cboToDateFld = new System.Windows.Forms.ComboBox();
            this.cboFromDateFld = new System.Windows.Forms.ComboBox();
            this.cboFromTimeFld = new System.Windows.Forms.ComboBox();
            this.cboToTimeFld = new System.Windows.Forms.ComboBox();
            this.chkSelection = new System.Windows.Forms.CheckBox();
            this.cboLayer = new System.Windows.Forms.ComboBox();
            this.lblLayer = new System.Windows.Forms.Label();
            this.pnlStyle = new System.Windows.Forms.Panel();
            this.txtTitle = new System.Windows.Forms.TextBox();
            this.lblTitle = new System.Windows.Forms.Label();
            this.grpClockView = new System.Windows.Forms.GroupBox();
            this.radByYear = new System.Windows.Forms.RadioButton();
            this.pbxByYear = new System.Windows.Forms.PictureBox();
            this.pbxRect = new System.Windows.Forms.PictureBox();
            this.pbx24Hour = new System.Windows.Forms.PictureBox();
            this.rad24Hour = new System.Windows.Forms.RadioButton();
            this.radRect = new System.Windows.Forms.RadioButton();
            this.NUDLegend = new System.Windows.Forms.NumericUpDown();
            this.lblLegend = new System.Windows.Forms.Label();
            this.panel1 = new System.Windows.Forms.Panel();
            this.splitter1 = new System.Windows.Forms.Splitter();
            this.toolTip = new System.Windows.Forms.ToolTip(this.components);
            this.axWebBrowser = new ZALLETIA.AxSHDocVw.AxWebBrowser();
            this.backgroundWorker = new System.ComponentModel.BackgroundWorker();
            this.pnlButtons.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.picBranding)).BeginInit();
            this.pnlInputData.SuspendLayout();
            this.grpRecordedAs.SuspendLayout();
            this.grpStoredAs.SuspendLayout();
            this.grpFields.SuspendLayout();
            this.pnlStyle.SuspendLayout();
            this.grpClockView.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pbxByYear)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pbxRect)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pbx24Hour)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.NUDLegend)).BeginInit();
            this.panel1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.axWebBrowser)).BeginInit();
            this.SuspendLayout();
            // 
            // pnlButtons
            // 
            this.pnlButtons.Controls.Add(this.picBranding);
            this.pnlButtons.Controls.Add(this.btnBack);
            this.pnlButtons.Controls.Add(this.btnShowHelp);
            this.pnlButtons.Controls.Add(this.btnOK);
            this.pnlButtons.Controls.Add(this.btnCancel);
            resources.ApplyResources(this.pnlButtons, "pnlButtons");
            this.pnlButtons.Name = "pnlButtons";
            // 
            // picBranding
            // 
            this.picBranding.BackColor = System.Drawing.SystemColors.Control;
            resources.ApplyResources(this.picBranding, "picBranding");
            this.picBranding.Name = "picBranding";
            this.picBranding.TabStop = false;
            // 
            // btnBack
            // 
            resources.ApplyResources(this.btnBack, "btnBack");
            this.btnBack.Name = "btnBack";
            this.btnBack.Click += new System.EventHandler(this.btnBack_Click);
            // 
            // btnShowHelp
            // 
            resources.ApplyResources(this.btnShowHelp, "btnShowHelp");
            this.btnShowHelp.Name = "btnShowHelp";
            this.btnShowHelp.Click += new System.EventHandler(this.btnShowHelp_Click);
            // 
            // btnOK
            // 
            resources.ApplyResources(this.btnOK, "btnOK");
            this.btnOK.Name = "btnOK";
            this.btnOK.Click += new System.EventHandler(this.btnOK_Click);
            // 
            // btnCancel
            // 
            resources.ApplyResources(this.btnCancel, "btnCancel");
            this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
            // 
            // pnlInputData
            // 
            this.pnlInputData.Controls.Add(this.grpRecordedAs);
            this.pnlInputData.Controls.Add(this.grpStoredAs);
            this.pnlInputData.Controls.Add(this.grpFields);
            this.pnlInputData.Controls.Add(this.chkSelection);
            this.pnlInputData.Controls.Add(this.cboLayer);
            this.pnlInputData.Controls.Add(this.lblLayer);
            resources.ApplyResources(this.pnlInputData, "pnlInputData");
            this.pnlInputData.Name = "pnlInputData";
            // 
            // grpRecordedAs
            // 
            this.grpRecordedAs.Controls.Add(this.lblSepDateTime);
            this.grpRecordedAs.Controls.Add(this.lblSingleEvent);
            this.grpRecordedAs.Controls.Add(this.radSepDateTime);
            this.grpRecordedAs.Controls.Add(this.radSingleEvent);
            resources.ApplyResources(this.grpRecordedAs, "grpRecordedAs");
            this.grpRecordedAs.Name = "grpRecordedAs";
            this.grpRecordedAs.TabStop = false;
            // 
            // lblSepDateTime
            // 
            resources.ApplyResources(this.lblSepDateTime, "lblSepDateTime");
            this.lblSepDateTime.Name = "lblSepDateTime";
            // 
            // lblSingleEvent
            // 
            resources.ApplyResources(this.lblSingleEvent, "lblSingleEvent");
            this.lblSingleEvent.Name = "lblSingleEvent";
            // 
            // radSepDateTime
            // 
            resources.ApplyResources(this.radSepDateTime, "radSepDateTime");
            this.radSepDateTime.Name = "radSepDateTime";
            this.radSepDateTime.CheckedChanged += new System.EventHandler(this.radFields_CheckedChanged);
            // 
            // radSingleEvent
            // 
            this.radSingleEvent.Checked = true;
            resources.ApplyResources(this.radSingleEvent, "radSingleEvent");
            this.radSingleEvent.Name = "radSingleEvent";
            this.radSingleEvent.TabStop = true;
            this.radSingleEvent.CheckedChanged += new System.EventHandler(this.radFields_CheckedChanged);
            // 
            // grpStoredAs
            // 
            this.grpStoredAs.Controls.Add(this.lblStartEnd);
            this.grpStoredAs.Controls.Add(this.lblSingleDate);
            this.grpStoredAs.Controls.Add(this.radSingleDate);
            this.grpStoredAs.Controls.Add(this.radStartEnd);
            resources.ApplyResources(this.grpStoredAs, "grpStoredAs");
            this.grpStoredAs.Name = "grpStoredAs";
            this.grpStoredAs.TabStop = false;
            // 
            // lblStartEnd
            // 
            resources.ApplyResources(this.lblStartEnd, "lblStartEnd");
            this.lblStartEnd.Name = "lblStartEnd";
            // 
            // lblSingleDate
            // 
            resources.ApplyResources(this.lblSingleDate, "lblSingleDate");
            this.lblSingleDate.Name = "lblSingleDate";
            // 
            // radSingleDate
            // 
            this.radSingleDate.Checked = true;
            resources.ApplyResources(this.radSingleDate, "radSingleDate");
            this.radSingleDate.Name = "radSingleDate";
            this.radSingleDate.TabStop = true;
            this.radSingleDate.CheckedChanged += new System.EventHandler(this.radFields_CheckedChanged);
            // 
            // radStartEnd
            // 
            resources.ApplyResources(this.radStartEnd, "radStartEnd");
            this.radStartEnd.Name = "radStartEnd";
            this.radStartEnd.CheckedChanged += new System.EventHandler(this.radFields_CheckedChanged);
            // 
            // grpFields
            // 
            this.grpFields.Controls.Add(this.lblToDateFld);
            this.grpFields.Controls.Add(this.lblFromDateFld);
            this.grpFields.Controls.Add(this.lblFromTimeFld);
            this.grpFields.Controls.Add(this.lblToTimeFld);
            this.grpFields.Controls.Add(this.cboToDateFld);
            this.grpFields.Controls.Add(this.cboFromDateFld);
            this.grpFields.Controls.Add(this.cboFromTimeFld);
            this.grpFields.Controls.Add(this.cboToTimeFld);
            resources.ApplyResources(this.grpFields, "grpFields");
            this.grpFields.Name = "grpFields";
            this.grpFields.TabStop = false;
            // 
            // lblToDateFld
            // 
            resources.ApplyResources(this.lblToDateFld, "lblToDateFld");
            this.lblToDateFld.Name = "lblToDateFld";
            // 
            // lblFromDateFld
            // 
            resources.ApplyResources(this.lblFromDateFld, "lblFromDateFld");
            this.lblFromDateFld.Name = "lblFromDateFld";
            // 
            // lblFromTimeFld
            // 
            resources.ApplyResources(this.lblFromTimeFld, "lblFromTimeFld");
            this.lblFromTimeFld.Name = "lblFromTimeFld";
            // 
            // lblToTimeFld
            // 
            resources.ApplyResources(this.lblToTimeFld, "lblToTimeFld");
            this.lblToTimeFld.Name = "lblToTimeFld";
            // 
            // cboToDateFld
            // 
            this.cboToDateFld.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            resources.ApplyResources(this.cboToDateFld, "cboToDateFld");
            this.cboToDateFld.Name = "cboToDateFld";
            this.cboToDateFld.Sorted = true;
            this.cboToDateFld.SelectedIndexChanged += new System.EventHandler(this.cboToDateFld_SelectedIndexChanged);
            // 
            // cboFromDateFld
            // 
            this.cboFromDateFld.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            resources.ApplyResources(this.cboFromDateFld, "cboFromDateFld");
            this.cboFromDateFld.Name = "cboFromDateFld";
            this.cboFromDateFld.Sorted = true;
            this.cboFromDateFld.SelectedIndexChanged += new System.EventHandler(this.cboFromDateFld_SelectedIndexChanged);
            // 
            // cboFromTimeFld
            // 
            this.cboFromTimeFld.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            resources.ApplyResources(this.cboFromTimeFld, "cboFromTimeFld");
            this.cboFromTimeFld.Name = "cboFromTimeFld";
            this.cboFromTimeFld.Sorted = true;
            this.cboFromTimeFld.SelectedIndexChanged += new System.EventHandler(this.cboFromTimeFld_SelectedIndexChanged);
            // 
            // cboToTimeFld
            // 
            this.cboToTimeFld.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            resources.ApplyResources(this.cboToTimeFld, "cboToTimeFld");
            this.cboToTimeFld.Name = "cboToTimeFld";
            this.cboToTimeFld.Sorted = true;
            this.cboToTimeFld.SelectedIndexChanged += new System.EventHandler(this.cboToTimeFld_SelectedIndexChanged);
            // 
            // chkSelection
            // 
            resources.ApplyResources(this.chkSelection, "chkSelection");
            this.chkSelection.Name = "chkSelection";
            // 
            // cboLayer
            // 
            this.cboLayer.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            resources.ApplyResources(this.cboLayer, "cboLayer");
            this.cboLayer.Name = "cboLayer";
            this.cboLayer.SelectedIndexChanged += new System.EventHandler(this.cboLayer_SelectedIndexChanged);
            // 
            // lblLayer
            // 
            resources.ApplyResources(this.lblLayer, "lblLayer");
            this.lblLayer.Name = "lblLayer";
            // 
            // pnlStyle
            // 
            this.pnlStyle.Controls.Add(this.txtTitle);
            this.pnlStyle.Controls.Add(this.lblTitle);
            this.pnlStyle.Controls.Add(this.grpClockView);
            this.pnlStyle.Controls.Add(this.NUDLegend);
            this.pnlStyle.Controls.Add(this.lblLegend);
            resources.ApplyResources(this.pnlStyle, "pnlStyle");
            this.pnlStyle.Name = "pnlStyle";
            // 
            // txtTitle
            // 
            resources.ApplyResources(this.txtTitle, "txtTitle");
            this.txtTitle.Name = "txtTitle";
            this.txtTitle.TextChanged += new System.EventHandler(this.txtTitle_TextChanged);
            // 
            // lblTitle
            // 
            resources.ApplyResources(this.lblTitle, "lblTitle");
            this.lblTitle.Name = "lblTitle";
            // 
            // grpClockView
            // 
            this.grpClockView.Controls.Add(this.radByYear);
            this.grpClockView.Controls.Add(this.pbxByYear);
            this.grpClockView.Controls.Add(this.pbxRect);
            this.grpClockView.Controls.Add(this.pbx24Hour);
            this.grpClockView.Controls.Add(this.rad24Hour);
            this.grpClockView.Controls.Add(this.radRect);
            resources.ApplyResources(this.grpClockView, "grpClockView");
            this.grpClockView.Name = "grpClockView";
            this.grpClockView.TabStop = false;
            // 
            // radByYear
            // 
            resources.ApplyResources(this.radByYear, "radByYear");
            this.radByYear.Name = "radByYear";
            // 
            // pbxByYear
            // 
            resources.ApplyResources(this.pbxByYear, "pbxByYear");
            this.pbxByYear.Name = "pbxByYear";
            this.pbxByYear.TabStop = false;
            // 
            // pbxRect
            // 
            resources.ApplyResources(this.pbxRect, "pbxRect");
            this.pbxRect.Name = "pbxRect";
            this.pbxRect.TabStop = false;
            // 
            // pbx24Hour
            // 
            resources.ApplyResources(this.pbx24Hour, "pbx24Hour");
            this.pbx24Hour.Name = "pbx24Hour";
            this.pbx24Hour.TabStop = false;
            // 
            // rad24Hour
            // 
            resources.ApplyResources(this.rad24Hour, "rad24Hour");
            this.rad24Hour.Checked = true;
            this.rad24Hour.Name = "rad24Hour";
            this.rad24Hour.TabStop = true;
            // 
            // radRect
            // 
            resources.ApplyResources(this.radRect, "radRect");
            this.radRect.Name = "radRect";
            // 
            // NUDLegend
            // 
            resources.ApplyResources(this.NUDLegend, "NUDLegend");
            this.NUDLegend.Maximum = new decimal(new int[] { 20, 0, 0, 0 });
            this.NUDLegend.Minimum = new decimal(new int[] { 1, 0, 0, 0 });
            this.NUDLegend.Name = "NUDLegend";
            this.NUDLegend.Value = new decimal(new int[] { 6, 0, 0, 0 });
            // 
            // lblLegend
            // 
            resources.ApplyResources(this.lblLegend, "lblLegend");
            this.lblLegend.Name = "lblLegend";
            // 
            // panel1
            // 
            this.panel1.Controls.Add(this.pnlStyle);
            this.panel1.Controls.Add(this.pnlButtons);
            this.panel1.Controls.Add(this.pnlInputData);
            resources.ApplyResources(this.panel1, "panel1");
            this.panel1.Name = "panel1";
            // 
            // splitter1
            // 
            resources.ApplyResources(this.splitter1, "splitter1");
            this.splitter1.Name = "splitter1";
            this.splitter1.TabStop = false;
            // 
            // toolTip
            // 
            this.toolTip.ShowAlways = true;
            // 
            // axWebBrowser
            // 
            resources.ApplyResources(this.axWebBrowser, "axWebBrowser");
            this.axWebBrowser.OcxState = ((System.Windows.Forms.AxHost.State)(resources.GetObject("axWebBrowser.OcxState")));
            // 
            // backgroundWorker
            // 
            this.backgroundWorker.WorkerReportsProgress = true;
            this.backgroundWorker.WorkerSupportsCancellation = true;
            this.backgroundWorker.DoWork += new System.ComponentModel.DoWorkEventHandler(this.backgroundWorker_DoWork);
            this.backgroundWorker.RunWorkerCompleted += new System.ComponentModel.RunWorkerCompletedEventHandler(this.backgroundWorker_RunWorkerCompleted);
            this.backgroundWorker.ProgressChanged += new System.ComponentModel.ProgressChangedEventHandler(this.backgroundWorker_ProgressChanged);
            // 
            // frmCADataClock
            // 
            this.AcceptButton = this.btnOK;
            resources.ApplyResources(this, "$this");
            this.CancelButton = this.btnCancel;
            this.Controls.Add(this.axWebBrowser);
            this.Controls.Add(this.splitter1);
            this.Controls.Add(this.panel1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "frmCADataClock";
            this.Load += new System.EventHandler(this.frmCADataClock_Load);
            this.Closed += new System.EventHandler(this.frmCADataClock_Closed);
            this.pnlButtons.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.picBranding)).EndInit();
            this.pnlInputData.ResumeLayout(false);
            this.grpRecordedAs.ResumeLayout(false);
            this.grpStoredAs.ResumeLayout(false);
            this.grpFields.ResumeLayout(false);
            this.pnlStyle.ResumeLayout(false);
            this.pnlStyle.PerformLayout();
            this.grpClockView.ResumeLayout(false);
            this.grpClockView.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pbxByYear)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pbxRect)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pbx24Hour)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.NUDLegend)).EndInit();
            this.panel1.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.axWebBrowser)).EndInit();
            this.ResumeLayout(false);
        }
        #endregion Windows Form Designer generated code

        /// <summary>
        /// Save values to default parameter structure to be reused
        /// </summary>
        private void frmCADataClock_Closed(object sender, EventArgs e)
        {
            // Runs whenever the form closes, including after a successful Finish, so the next
            // wizard built from the same defaults object starts from these choices.
            m_DCDefaults.layer = cboLayer.Text;
            m_DCDefaults.dateFormatStamp = this.radSingleDate.Checked;
            m_DCDefaults.dateRecordingSingle = this.radSingleEvent.Checked;
            m_DCDefaults.startDate = cboFromDateFld.Text;
            m_DCDefaults.endDate = cboToDateFld.Text;
            m_DCDefaults.fromTime = cboFromTimeFld.Text;
            m_DCDefaults.toTime = cboToTimeFld.Text;
            m_DCDefaults.classes = NUDLegend.Value;
            // The saved title is the resource caption, not the text typed into txtTitle, and Load
            // resets txtTitle from resources anyway.
            m_DCDefaults.title = (string)_resourceManager.GetResource("CrimeAnalyst", "DataClock_Caption");
            // Only one of the three style radios can be checked; Load tests Hour24 first, then
            // Rect, and falls back to ByYear.
            m_DCDefaults.Hour24 = rad24Hour.Checked;
            m_DCDefaults.Rect = radRect.Checked;
            m_DCDefaults.ByYear = radByYear.Checked;

        }

        #region Event Handlers
        /// <summary>
        /// The button's own text is the toggle state: if it reads ShowHelp, help is opened,
        /// otherwise it is closed.
        /// </summary>
        private void btnShowHelp_Click(object sender, EventArgs e)
        {
            if (this.btnShowHelp.Text == (string)_resourceManager.GetResource("CrimeAnalyst", "ShowHelp"))
            {
                this.btnShowHelp.Text = (string)_resourceManager.GetResource("CrimeAnalyst", "HideHelp");
                axWebBrowser.Visible = true;
                // Adds 288 pixels for the browser and makes the form sizable while help is open.
                this.Width = this.Width + 288;
                this.FormBorderStyle = FormBorderStyle.Sizable;
                // Loads this tool's help page into the browser.
                this.ShowHelp(true);
            }
            else
            {
                this.btnShowHelp.Text = (string)_resourceManager.GetResource("CrimeAnalyst", "ShowHelp");
                axWebBrowser.Visible = false;
                // Puts back the size recorded in Load and the fixed dialog border, which also
                // discards any resizing done while help was open.
                this.Width = m_formSizeWidth;
                this.Height = m_formSizeHeight;
                this.FormBorderStyle = FormBorderStyle.FixedDialog;
            }
        }

        private void btnCancel_Click(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// btnOK is also the form's AcceptButton, so Enter behaves the same: Next on step 0, Finish
        /// on step 1.
        /// </summary>
        private void btnOK_Click(object sender, EventArgs e)
        {
            if (m_curStep == 0) //if on first step
            {
                // Moves to the style panel; field choices are not re-validated after this, because
                // EnableNextFinish on step 1 always enables Finish.
                this.pnlInputData.Visible = false;
                m_curStep++;
                this.pnlStyle.Visible = true;
                EnableNextFinish();
            }
            else
            {
                // Everything else, including closing the form on success, happens in the worker's
                // completion handler.
                CreateDataClock();
               
            }
        }

        /// <summary>
        /// Rebuilds the four field lists for the chosen layer, then preselects a configured default
        /// name in each, or else the first entry.
        /// </summary>
        private void cboLayer_SelectedIndexChanged(object sender, EventArgs e)
        {

            try
            {
                // An empty layer name skips straight to the tooltip update, leaving the field
                // lists unchanged.
                if (this.cboLayer.Text != "")
                {
                    // currently selected feature layer in the map
                    IFeatureLayer pFeatureLayer = (IFeatureLayer)CAUtility.ReturnLayerFromMap(this.cboLayer.Text, ref m_app);
                    // retrieves the fields in the layer
                    ITableFields pFields = (ITableFields)pFeatureLayer;
                    // Clearing the lists also clears their selection, so a layer without suitable
                    // fields leaves them empty and EnableNextFinish keeps Next disabled.
                    this.cboFromDateFld.Items.Clear();
                    this.cboToDateFld.Items.Clear();
                    this.cboFromTimeFld.Items.Clear();
                    this.cboToTimeFld.Items.Clear();

                    for (int j = 0; j <= pFields.FieldCount - 1; j++)
                    {
                        // Only string and date fields are offered, and all four lists get the same
                        // names in the same order, so an index found in one list is valid in the
                        // others.
                        if (pFields.get_Field(j).Type == esriFieldType.esriFieldTypeString || pFields.get_Field(j).Type == esriFieldType.esriFieldTypeDate)
                        {
                            cboFromDateFld.Items.Add(pFields.get_Field(j).Name);
                            cboToDateFld.Items.Add(pFields.get_Field(j).Name);
                            cboToTimeFld.Items.Add(pFields.get_Field(j).Name);
                            cboFromTimeFld.Items.Add(pFields.get_Field(j).Name);
                        }
                    }
                    CAUtility.SetDropDownSize(ref cboFromDateFld);
                    CAUtility.SetDropDownSize(ref cboToDateFld);
                    CAUtility.SetDropDownSize(ref cboToTimeFld);
                    CAUtility.SetDropDownSize(ref cboFromTimeFld);
                    // ReturnNamedField returns -1 when none of the configured default names is in
                    // the list; that case is handled below.
                    int i = CAUtility.ReturnNamedField(cboFromDateFld.Items, m_AppSettings.DefaultFromDateFields);
                    int j_ = CAUtility.ReturnNamedField(cboToDateFld.Items, m_AppSettings.DefaultToDateFields);
                    int m = CAUtility.ReturnNamedField(cboFromTimeFld.Items, m_AppSettings.DefaultFromTimeFields);
                    int n = CAUtility.ReturnNamedField(cboToTimeFld.Items, m_AppSettings.DefaultToTimeFields);

                    // Each SelectedIndex assignment raises that combo's SelectedIndexChanged,
                    // which refreshes its tooltip and calls EnableNextFinish.
                    if (i == -1)
                    {
                        // The Count check avoids setting index 0 on an empty list, which would
                        // throw.
                        if (cboFromDateFld.Items.Count > 0) cboFromDateFld.SelectedIndex = 0;
                    }
                    else
                    {
                        cboFromDateFld.SelectedIndex = i;
                    }
                    if (j_ == -1)
                    {
                        if (cboToDateFld.Items.Count > 0) cboToDateFld.SelectedIndex = 0;
                    }
                    else
                    {
                        cboToDateFld.SelectedIndex = j_;
                    }
                    if (m == -1)
                    {
                        if (cboFromTimeFld.Items.Count > 0) cboFromTimeFld.SelectedIndex = 0;
                    }
                    else
                    {
                        cboFromTimeFld.SelectedIndex = m;
                    }
                    if (n == -1)
                    {
                        if (cboToTimeFld.Items.Count > 0) cboToTimeFld.SelectedIndex = 0;
                    }
                    else
                    {
                        cboToTimeFld.SelectedIndex = n;
                    }

                    // Refreshes the "use selected" checkbox and its count for the newly chosen
                    // layer.
                    this.EnableLayerSelection(ref this.cboLayer, ref this.chkSelection);
                }//end if


                toolTip.SetToolTip(cboLayer, cboLayer.Text);
            }

            catch (System.Exception ex)
            {
                System.Windows.Forms.MessageBox.Show((string)_resourceManager.GetResource("CrimeAnalyst", "ErrorMessage") + " " + (string)_resourceManager.GetResource("CrimeAnalyst", "ShortTitle") + ".\n" + ex.ToString(), (string)_resourceManager.GetResource("CrimeAnalyst", "ShortTitle"));
            }
        }

        /// <summary>
        /// Enables field combos from the two radio groups: single date with single event uses the
        /// from-date field alone; start/end with single event adds the from-time field; separate
        /// date/time with single date adds the to-date field; separate date/time with start/end
        /// enables all four. The from-date combo is never disabled here.
        /// </summary>
        private void radFields_CheckedChanged(object sender, EventArgs e)
        {
            // Everything optional is switched off first, so each branch below only needs to turn
            // its own fields on.
            this.lblFromTimeFld.Enabled = false;
            this.lblToTimeFld.Enabled = false;
            this.cboFromTimeFld.Enabled = false;
            this.cboToTimeFld.Enabled = false;
            this.lblToDateFld.Enabled = false;
            this.cboToDateFld.Enabled = false;
            if (this.radStartEnd.Checked & this.radSingleEvent.Checked)
            {
                this.lblFromTimeFld.Enabled = true;
                this.cboFromTimeFld.Enabled = true;
            }
            else if (this.radSepDateTime.Checked & this.radSingleDate.Checked)
            {
                this.lblToDateFld.Enabled = true;
                this.cboToDateFld.Enabled = true;
            }
            else if (this.radSepDateTime.Checked & this.radStartEnd.Checked)
            {
                this.lblFromTimeFld.Enabled = true;
                this.cboFromTimeFld.Enabled = true;
                this.lblToDateFld.Enabled = true;
                this.cboToDateFld.Enabled = true;
                this.lblToTimeFld.Enabled = true;
                this.cboToTimeFld.Enabled = true;
            }
            // The set of enabled combos changed, and EnableNextFinish only checks enabled combos
            // for empty text.
            EnableNextFinish();
        }

        /// <summary>
        /// Returns to the input panel; the field choices made there are still in place.
        /// </summary>
        private void btnBack_Click(object sender, EventArgs e)
        {
            this.pnlStyle.Visible = false;
            m_curStep -= 1;
            this.pnlInputData.Visible = true;
            EnableNextFinish();
        }

        /// <summary>
        /// Restores the last run's choices once the form exists, after the constructor has applied
        /// the settings defaults.
        /// </summary>
        private void frmCADataClock_Load(object sender, EventArgs e)
        {
            // Captured before help can change the size; this is the size btnShowHelp_Click
            // restores.
            m_formSizeHeight = this.Height;
            m_formSizeWidth = this.Width;
            System.Collections.ArrayList pLayers = m_AppSettings.DefaultLayers;
            // A null layer means the defaults object has not been filled by an earlier close;
            // otherwise the saved layer is tried ahead of the configured default layers.
            if (m_DCDefaults.layer != null) pLayers.Insert(0, m_DCDefaults.layer);
            // Selecting a layer fires cboLayer_SelectedIndexChanged, which fills the field lists
            // that the field restores below then choose from.
            CAUtility.SetDefaultComboSelection(ref this.cboLayer, pLayers);

            //retrieve & set default parameters
            if (m_DCDefaults.layer != null)
            {
                // The radios are restored before the field combos, because each change re-runs
                // radFields_CheckedChanged and changes which combos are enabled.
                if (m_DCDefaults.dateFormatStamp)
                {
                    this.radSingleDate.Checked = true;
                }
                else
                {
                    this.radStartEnd.Checked = true;
                }
                if (m_DCDefaults.dateRecordingSingle)
                {
                    this.radSingleEvent.Checked = true;
                }
                else
                {
                    this.radSepDateTime.Checked = true;
                }
                System.Collections.ArrayList pfromDateFld = m_AppSettings.DefaultFromDateFields;
                // The field saved last time is put at the front of the candidate names, so it wins
                // over the configured defaults when it exists in the list.
                pfromDateFld.Insert(0, this.m_DCDefaults.startDate);
                CAUtility.SetDefaultComboSelection(ref this.cboFromDateFld, pfromDateFld);
                System.Collections.ArrayList pToDateFld = m_AppSettings.DefaultToDateFields;
                pToDateFld.Insert(0, this.m_DCDefaults.endDate);
                CAUtility.SetDefaultComboSelection(ref this.cboToDateFld, pToDateFld);
                System.Collections.ArrayList pFromTimeFld = m_AppSettings.DefaultFromTimeFields;
                pFromTimeFld.Insert(0, this.m_DCDefaults.fromTime);
                CAUtility.SetDefaultComboSelection(ref this.cboFromTimeFld, pFromTimeFld);
                System.Collections.ArrayList pToTimeFld = m_AppSettings.DefaultToTimeFields;
                pToTimeFld.Insert(0, this.m_DCDefaults.toTime);
                CAUtility.SetDefaultComboSelection(ref this.cboToTimeFld, pToTimeFld);
                // The class count saved in the Closed handler; it came from NUDLegend, so it
                // already lies within the 1 to 20 range.
                NUDLegend.Value = m_DCDefaults.classes;
                // The title always returns to the resource default and is not taken from the saved
                // defaults.
                this.txtTitle.Text = (string)_resourceManager.GetResource(c_resources, "txtTitle");
                if (m_DCDefaults.Hour24)
                {
                    // The three radios share one group box, so checking one already clears the
                    // others; the explicit false values keep the intended state visible.
                    this.rad24Hour.Checked = true;
                    this.radRect.Checked = false;
                    this.radByYear.Checked = false;
                }
                else if (m_DCDefaults.Rect)
                {
                    this.rad24Hour.Checked = false;
                    this.radRect.Checked = true;
                    this.radByYear.Checked = false;
                }
                else
                {
                    this.rad24Hour.Checked = false;
                    this.radRect.Checked = false;
                    this.radByYear.Checked = true;
                }

            }
        }
        #endregion Event Handlers

        /// <summary>
        /// Each field combo shows its full selected name as a tooltip, because a long name can be
        /// cut off in the box.
        /// </summary>
        private void cboFromDateFld_SelectedIndexChanged(object sender, EventArgs e)
        {
            toolTip.SetToolTip(cboFromDateFld, cboFromDateFld.Text);
            EnableNextFinish();
        }

        private void cboFromTimeFld_SelectedIndexChanged(object sender, EventArgs e)
        {
            toolTip.SetToolTip(cboFromTimeFld, cboFromTimeFld.Text);
            EnableNextFinish();
        }

        private void cboToDateFld_SelectedIndexChanged(object sender, EventArgs e)
        {
            toolTip.SetToolTip(cboToDateFld, cboToDateFld.Text);
            EnableNextFinish();
        }

        private void cboToTimeFld_SelectedIndexChanged(object sender, EventArgs e)
        {
            toolTip.SetToolTip(cboToTimeFld, cboToTimeFld.Text);
            EnableNextFinish();
        }

        private void txtTitle_TextChanged(object sender, EventArgs e)
        {
            toolTip.SetToolTip(txtTitle, txtTitle.Text);
        }

        /// <summary>
        /// Sets the OK button's state, caption and the form title for the current step. On step 0
        /// Next needs a layer and a from-date field, and each other field combo that is enabled
        /// must also have a value. For example, with start/end and single event checked, an empty
        /// from-time list keeps Next disabled.
        /// </summary>
        private void EnableNextFinish()
        {
            // Starts from disabled so that every path that fails a check below leaves the button
            // off.
            btnOK.Enabled = false;
            //enable next/finish button
            if (cboLayer.Text != "" && cboFromDateFld.Text != "")
            {
                btnOK.Enabled = true;
                if (cboToDateFld.Enabled && cboToDateFld.Text == "") btnOK.Enabled = false;
                if (cboFromTimeFld.Enabled && cboFromTimeFld.Text == "") btnOK.Enabled = false;
                if (cboToTimeFld.Enabled && cboToTimeFld.Text == "") btnOK.Enabled = false;
            }

            // Only steps 0 and 1 exist; any other value would leave the caption and buttons
            // unchanged.
            switch (m_curStep)
            {
                case 0:
                    #region STEP 1
                    this.Text = (string)_resourceManager.GetResource("CrimeAnalyst", "DataClock_FormName1");
                    btnBack.Enabled = false;
                    btnOK.Text = (string)_resourceManager.GetResource("CrimeAnalyst", "Next");
                    if (btnOK.Enabled)
                    {
                        btnOK.Enabled = true;
                    }
                    else
                    {
                        btnOK.Enabled = false;
                    }
                    break;
                #endregion STEP 1
                case 1:
                    #region STEP 2
                    this.Text = (string)_resourceManager.GetResource("CrimeAnalyst", "DataClock_FormName2");
                    btnOK.Text = (string)_resourceManager.GetResource("CrimeAnalyst", "Finish");
                    // On the style step Finish is always enabled, because the remaining inputs
                    // (radios, a bounded number and free text) cannot be invalid.
                    btnOK.Enabled = true;
                    btnBack.Enabled = true;
                    break;
                    #endregion STEP 2
            }
        }

        /// <summary>
        /// This function is called when the Finish button is clicked
        /// The main function that controls the majority of the tool
        /// It will create the data clock from the data input and will create new data using queries and selection sets as neccessary
        /// </summary>
        private void CreateDataClock()
        {
            // Starts the data clock build: it opens the progress dialog and starts the background
            // worker, and the results are handled in RunWorkerCompleted.
            IMouseCursor pMouseCursor = new MouseCursorClass();
            ITableFields pFields = null;
            try
            {
                pMouseCursor.SetCursor(2);
                // The range of 1000 is a start value only; DoWork replaces it with the real record
                // count.
                m_progDlg = new CAProgressDialog((string)_resourceManager.GetResource("CrimeAnalyst", "ShortTitle"), 1000, this);
                m_progDlg.UpdateProgressBarMessage((string)_resourceManager.GetResource(c_resources, "Prog_CreatingDataclock"), false);

                // The layer is looked up by name again, so a layer removed from the map since step
                // 1 ends in the catch below.
                m_fLayer = (IFeatureLayer)CAUtility.ReturnLayerFromMap(this.cboLayer.Text, ref this.m_app);
                pFields = (ITableFields)m_fLayer;
                // Field indexes are resolved here on the UI thread from the combo texts and
                // enabled states, before the worker starts.
                GetFieldIndexesAndTypes(pFields, out m_dateFieldIndexes, out m_dateFieldTypes);
                // The worker is started once the progress dialog is shown, because ShowDialog does
                // not return until the dialog closes and the worker sets the progress range through
                // Invoke, which needs the dialog's window. While it is open, its message loop
                // delivers ProgressChanged and RunWorkerCompleted to this thread.
                m_progDlg.Shown += (s, e) => backgroundWorker.RunWorkerAsync();
                m_progDlg.ShowDialog(this);
             }
            catch (System.Exception ex)
            {
                System.Windows.Forms.MessageBox.Show((string)_resourceManager.GetResource("CrimeAnalyst", "ErrorMessage") + " " + (string)_resourceManager.GetResource("CrimeAnalyst", "ShortTitle") + ".\n" + ex.ToString(), (string)_resourceManager.GetResource("CrimeAnalyst", "ShortTitle"));
                // Closes the progress dialog with the same final message that the completion
                // handler uses.
                m_progDlg.UpdateProgressBarMessage((string)_resourceManager.GetResource(c_resources, "Prog_Finishing"), true);
            }
            finally
            {
                // Only local references are released; the progress dialog stays in m_progDlg for
                // the worker handlers.
                pMouseCursor = null;
                pFields = null;
            }
        }

        /// <summary>
        /// Helper function that returns the correct field types and indices for later use.
        /// </summary>
        private void GetFieldIndexesAndTypes(ITableFields tabFields, out DateFieldIndexes dateFieldIndexes, out DateFieldTypes dateFieldTypes)
        {
            // Initialise out params
            dateFieldIndexes = new DateFieldIndexes();
            // Every type flag starts false and every optional index starts at -1, so a combo that
            // is disabled or not found reads as an unused field.
            dateFieldTypes = new DateFieldTypes();
            dateFieldTypes.dateFieldFD = false;
            dateFieldTypes.dateFieldTD = false;
            dateFieldTypes.dateFieldFT = false;
            dateFieldTypes.dateFieldTT = false;
            dateFieldIndexes.fromTimeFieldInd = -1;
            dateFieldIndexes.toTimeFieldInd = -1;
            dateFieldIndexes.toDateFieldInd = -1;

            // Determine field index of the from date field
            dateFieldIndexes.fromDateFieldInd = CAUtility.FindFieldByAlias(tabFields, cboFromDateFld.Text);

            // Determine if dates are in a DATE field (just to check)
            if (dateFieldIndexes.fromDateFieldInd != -1 && tabFields.get_Field(dateFieldIndexes.fromDateFieldInd).Type == esriFieldType.esriFieldTypeDate)
            {
                // The flag is true only for a genuine date field; a string field, the other type
                // offered, leaves it false.
                dateFieldTypes.dateFieldFD = true;
            }
            //If the To field exists, do the same as above
            if (cboToDateFld.Enabled)
            {
                // The to-date field is looked up only when its combo is enabled by the chosen
                // format, otherwise it stays at -1.
                dateFieldIndexes.toDateFieldInd = CAUtility.FindFieldByAlias(tabFields, cboToDateFld.Text);
            }
            // This test sits outside the if above but is still safe, because the index stays at -1
            // when the combo was disabled.
            if (dateFieldIndexes.toDateFieldInd != -1 && tabFields.get_Field(dateFieldIndexes.toDateFieldInd).Type == esriFieldType.esriFieldTypeDate)
            {
                dateFieldTypes.dateFieldTD = true;
            }

            //If there is a time field, do the same as above
            if (cboFromTimeFld.Enabled)
            {
                // The time fields follow the same rule, with their type checks nested inside the
                // enabled test.
                dateFieldIndexes.fromTimeFieldInd = CAUtility.FindFieldByAlias(tabFields, cboFromTimeFld.Text);
                if (dateFieldIndexes.fromTimeFieldInd != -1 && tabFields.get_Field(dateFieldIndexes.fromTimeFieldInd).Type == esriFieldType.esriFieldTypeDate)
                {
                    dateFieldTypes.dateFieldFT = true;
                }
            }
            if (cboToTimeFld.Enabled)
            {
                dateFieldIndexes.toTimeFieldInd = CAUtility.FindFieldByAlias(tabFields, cboToTimeFld.Text);
                if (dateFieldIndexes.toTimeFieldInd != -1 && tabFields.get_Field(dateFieldIndexes.toTimeFieldInd).Type == esriFieldType.esriFieldTypeDate)
                {
                    dateFieldTypes.dateFieldTT = true;
                }
            }
        }

        /// <summary>
        /// Checks if selection is possible on a layer and shows message when checking the select option
        /// </summary>
        /// <param name="combo">The combobox to use to check for selection</param>
        /// <param name="checkBox">The checkbox used to select between all and selected records</param>
        private void EnableLayerSelection(ref ComboBox combo, ref CheckBox checkBox)
        {
            // Sets the "use selected" checkbox for the layer named in the combo: its caption shows
            // the current selection count, and it is enabled and checked only when that count is
            // above zero.
            ILayer pLayer = null;
            IFeatureSelection pSel = null;
            ITableCapabilities pTabCaps = null;
            IFeatureLayer pFeatLayer = null;
            try
            {
                // An empty combo gives the plain caption and a disabled checkbox, as in the else
                // branch at the end.
                if (combo.Text != "")
                {
                    pLayer = CAUtility.ReturnLayerFromMap(combo.Text, ref m_app);
                    // The named layer is cast to a feature layer, and its feature class is then
                    // asked whether selection is supported.
                    pFeatLayer = (IFeatureLayer)pLayer;
                    //Cast to table capabilities to check if the layer allows selecting
                    pTabCaps = (ITableCapabilities)pFeatLayer.FeatureClass;
                    // Only a class that supports selection has its layer's selection set queried.
                    if (pTabCaps.CanSelect)
                    {
                        pSel = (IFeatureSelection)pLayer;
                        int selCount = pSel.SelectionSet.Count;
                        // Builds the caption from two resource strings around the count, e.g. a
                        // selection of 12 features gives the first string followed by " (12 " plus
                        // the second string and ")".
                        checkBox.Text = (string)_resourceManager.GetResource("CrimeAnalyst", "DataClock_UseSelected") + " (" + selCount.ToString() + " " + (string)_resourceManager.GetResource("CrimeAnalyst", "DataClock_UseSelected2") + ")";
                        // A non-empty selection switches the option on by default; zero selected
                        // disables it, so the whole layer is used.
                        if (selCount > 0)
                        {
                            checkBox.Enabled = true;
                            checkBox.Checked = true;
                        }
                        else
                        {
                            checkBox.Enabled = false;
                            checkBox.Checked = false;
                        }
                    }
                    else
                    {
                        // For a layer that cannot select, Checked is left as it was, but DoWork
                        // and the completion handler test Enabled first, so a disabled box is
                        // ignored.
                        checkBox.Text = (string)_resourceManager.GetResource("CrimeAnalyst", "DataClock_UseSelected");
                        checkBox.Enabled = false;
                    }
                }//endif
                else
                {
                    checkBox.Text = (string)_resourceManager.GetResource("CrimeAnalyst", "DataClock_UseSelected");
                    checkBox.Enabled = false;
                }//end else
            }
            catch (System.Exception ex)
            {
                System.Windows.Forms.MessageBox.Show((string)_resourceManager.GetResource("CrimeAnalyst", "ErrorMessage") + " " + (string)_resourceManager.GetResource("CrimeAnalyst", "ShortTitle") + ".\n" + ex.ToString(), (string)_resourceManager.GetResource("CrimeAnalyst", "ShortTitle"));
            }
            finally
            {
                pLayer = null;
                pSel = null;
                pTabCaps = null;
                pFeatLayer = null;
            }
        }

        /// <summary>
        /// Shows a page in the webbrowser control within the form
        /// </summary>
        /// <param name="show">Boolean var on whether help should be shown or hidden</param>
        private void ShowHelp(bool show)
        {
            // The browser's Navigate takes its optional arguments by reference, so one null object
            // is passed for all four.
            object _nothing = null;
            if (show)
            {
                this.axWebBrowser.Navigate(CAUtility.GetPanelHelpPage(c_resources), ref _nothing, ref _nothing, ref _nothing, ref _nothing);
            }
            else
            {
                // Navigating to an empty address is the hide branch; btnShowHelp_Click only ever
                // calls the show branch.
                this.axWebBrowser.Navigate("", ref _nothing, ref _nothing, ref _nothing, ref _nothing);
            }
        }

        /// <summary>
        /// Lets the caller read the defaults object after the form closes.
        /// </summary>
        public DataClockDefaults Defaults
        {
            get
            {
                return m_DCDefaults;
            }
        }

        #region Data Clock Processing
        /// <summary>
        /// Created by DoWork on the worker thread and used again by RunWorkerCompleted to build the
        /// clock table from the records it read.
        /// </summary>
        CADataClockCreator _dcCreator;

        /// <summary>
        /// Runs on the worker thread: it opens a cursor over the selected or all records, sets the
        /// progress range, and lets CADataClockCreator read them. It has no catch, so an exception
        /// reaches RunWorkerCompleted as e.Error, with the finally still releasing the references.
        /// </summary>
        private void backgroundWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            ICursor pCursor = null;
            IDisplayTable pDTable = null;
            try
            {

                //Get all the selected features from the input
                pDTable = (IDisplayTable)m_fLayer;
                // The selection set is saved in a field so that the completion handler can pass
                // the same selection to the result form.
                m_selSet = pDTable.DisplaySelectionSet;
                // Passed to Create as a flag; the branches below choose the matching cursor and
                // progress range.
                bool useSelected = this.chkSelection.Enabled && this.chkSelection.Checked;
                IFields tabFields = pDTable.DisplayTable.Fields;
                IQueryFilter pQf = null;
                if (chkSelection.Enabled == true)
                {
                    if (chkSelection.Checked == true)
                    {
                        // With "use selected" on, the range is the selection size and the cursor
                        // walks only the selected records.
                        m_progDlg.ProgressorMaxRange = m_selSet.Count;
                        m_selSet.Search(null, true, out pCursor);
                    }
                    else
                    {
                        // A null query filter means the row count and the cursor cover every
                        // record in the display table.
                        m_progDlg.ProgressorMaxRange = CAUtility.GetRowCount(m_fLayer, pQf);
                        pCursor = pDTable.SearchDisplayTable(pQf, true);
                    }
                }
                else
                {
                    m_progDlg.ProgressorMaxRange = CAUtility.GetRowCount(m_fLayer, pQf);
                    pCursor = pDTable.SearchDisplayTable(pQf, true); //Get the cursor
                }

                DateFormatting _dateFormat;
                // Only the stored-as choice (start/end or single) decides the date format; the
                // recorded-as choice works only through which field indexes are set.
                if (this.radStartEnd.Checked)
                    _dateFormat = DateFormatting.StartEnd;
                else
                    _dateFormat = DateFormatting.Single;

                DataClockStyle _dcStyle;
                // Same three-way choice as in the completion handler, which works the style out
                // again from the same radios.
                if (this.rad24Hour.Checked==true)
                    _dcStyle = DataClockStyle.Hour24;
                else if(this.radRect.Checked == true)
                    _dcStyle = DataClockStyle.HourRect;
                else
                    _dcStyle = DataClockStyle.Year;

                // The worker is passed in so that the creator can report progress through it.
                _dcCreator = new CADataClockCreator(pCursor, m_AppSettings, _dateFormat, _dcStyle, m_dateFieldIndexes,m_dateFieldTypes, backgroundWorker);
                m_processedRecordsCount = 0;
                m_excludedRecordsCount = 0;
                // Create fills both counts for the result form; its return value goes to e.Result.
                e.Result = _dcCreator.Create(out m_processedRecordsCount, out m_excludedRecordsCount, useSelected);
                // A cancel request still lets Create return, but marking e.Cancel makes the
                // completion handler stop before building any layers.
                if (backgroundWorker.CancellationPending)
                    e.Cancel = true;
            }
            finally
            {
                // tidy up
                pCursor = null;
                pDTable = null;
            }
        }

        /// <summary>
        /// Runs on the UI thread: it shows the message passed as UserState and asks for
        /// cancellation when the dialog's CheckCancel returns false.
        /// </summary>
        private void backgroundWorker_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            // UserState must not be null, because ToString is called on it directly.
            m_progDlg.UpdateProgressBarMessage(e.UserState.ToString(), false);
            if (!m_progDlg.CheckCancel()) backgroundWorker.CancelAsync();
        }

        /// <summary>
        /// Runs on the UI thread after DoWork ends. It stops if the run was cancelled, reports any
        /// error, and otherwise builds the clock layers, renderer and selection symbol, then opens
        /// the result form.
        /// </summary>
        private void backgroundWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // Set before any return, so the progress dialog knows the run is ending whatever the
            // outcome.
            m_progDlg.IsCompleting = true;
            // On cancel nothing is shown and the wizard stays open on step 1.
            if (e.Cancelled) return;

            if (e.Error != null)
            {
                // A CAToolsException shows only its message; any other error shows the full
                // exception text.
                if (e.Error is CAToolsException)
                {
                    System.Windows.Forms.MessageBox.Show(e.Error.Message, (string)_resourceManager.GetResource("CrimeAnalyst", "ShortTitle")); 
                }
                else
                {
                    System.Windows.Forms.MessageBox.Show((string)_resourceManager.GetResource("CrimeAnalyst", "ErrorMessage") + " " + (string)_resourceManager.GetResource("CrimeAnalyst", "ShortTitle") + ".\n" + e.Error.ToString(), (string)_resourceManager.GetResource("CrimeAnalyst", "ShortTitle"));
                }
                // After an error the progress dialog is closed off but the wizard stays open, so
                // the user can change inputs and try again.
                m_progDlg.UpdateProgressBarMessage((string)_resourceManager.GetResource(c_resources, "Prog_Finishing"), true);
                return;
            }

            ITable pClockTable = null;
            IFeatureLayer pClockFLayer = null, pOuterLayer = null;
            IGeoFeatureLayer pGeoFLayer = null;
            IColorRamp colRamp = null;
            IFeatureSelection pFeatSel = null;
            ESRI.ArcGIS.Display.ISimpleFillSymbol pSymbol = null;
            ESRI.ArcGIS.Display.ILineSymbol pLineSymbol = null;
            IAnnotationLayer pAnFLayer = null;
            IAnnotationLayer pAnFOuterLayer = null;
            frmCADataClockShow tmp = null;
            try
            {
                // The style is read again from the radios; they cannot change while the modal
                // progress dialog is open.
                DataClockStyle _dcStyle;
                if (this.rad24Hour.Checked == true)
                    _dcStyle = DataClockStyle.Hour24;
                else if (this.radRect.Checked == true)
                    _dcStyle = DataClockStyle.HourRect;
                else
                    _dcStyle = DataClockStyle.Year;

                // The table is built from the records _dcCreator collected in DoWork.
                pClockTable = _dcCreator.CreateClockTable();

                //progress step 3
                m_progDlg.UpdateProgressBarMessage((string)_resourceManager.GetResource(c_resources, "Prog_Joining"), false);

                // create clock layers
                CADataClockCreator.CreateClockFLayer(pClockTable, _dcStyle, out pClockFLayer, out pOuterLayer);
                // CreateClockFLayer returns the main clock layer and an outer layer; only the main
                // layer gets the renderer and selection symbol here.
                pGeoFLayer = (IGeoFeatureLayer)pClockFLayer;

                // get a color ramp
                colRamp = RampSelector.GetColorRampFromStyleGallery(m_AppSettings.DCColourRamp, ref m_app);

                // create a class breaks graduated color renderer
                int _pIncidentField = CAUtility.FindFieldByAlias(pGeoFLayer.DisplayFeatureClass.Fields, c_incidentsField);
                // The incidents field is found by alias and then converted to its real name, which
                // is what the renderer needs.
                string pNameFieldClock = pGeoFLayer.DisplayFeatureClass.Fields.get_Field(_pIncidentField).Name;
                // The number of classes comes from NUDLegend (1 to 20); the colour ramp, its
                // inversion and the zero-count colour come from the settings.
                pGeoFLayer.Renderer = (IFeatureRenderer)CADataClockCreator.CreateRenderer(pNameFieldClock, (ITable)pGeoFLayer.DisplayFeatureClass, Convert.ToInt32(this.NUDLegend.Value), colRamp, m_AppSettings.DCInverted, m_AppSettings.DCColourRamp,m_AppSettings.DCZeroColour);

                //Set Selection symbology for clock layer to be a wider line
                pFeatSel = (IFeatureSelection)pClockFLayer;
                // The clock layer's selection symbol is a fill symbol whose outline width is set
                // to 4, so selected clock cells stand out.
                pSymbol = (ISimpleFillSymbol)pFeatSel.SelectionSymbol;
                pLineSymbol = (ILineSymbol)pSymbol.Outline;
                pLineSymbol.Width = 4;
                pSymbol.Outline = pLineSymbol;
                pFeatSel.SelectionSymbol = (ISymbol)pSymbol;
                // Without this flag the layer would ignore the custom selection symbol set above.
                pFeatSel.SetSelectionSymbol = true;

                //if select only option is used, then pass the selected records through
                ISelectionSet selSet = null;
                // The result form gets the selection only when the clock was built from it, and
                // null otherwise.
                if (chkSelection.Enabled == true && chkSelection.Checked == true)
                {
                    selSet = m_selSet;
                }
                CADataClockCreator.GetAnnotationFClasses(_dcStyle, out pAnFLayer, out pAnFOuterLayer);
                // The result form gets the clock and annotation layers, the source layer, the
                // field indexes and types, the date format and the record counts.
                tmp = new frmCADataClockShow(m_app,_dcStyle, pClockFLayer, pOuterLayer, pAnFLayer, pAnFOuterLayer, this.txtTitle.Text, m_fLayer, selSet, m_dateFieldIndexes,m_dateFieldTypes, radStartEnd.Checked,m_AppSettings,m_processedRecordsCount, m_excludedRecordsCount);
                tmp.Text = (string)_resourceManager.GetResource("CrimeAnalyst", "DataClock_FormName");
                tmp.Icon = (Icon)_resourceManager.GetResource(c_resources, "FunctionIcon");
                selSet = null;

                m_progDlg.UpdateProgressBarMessage((string)_resourceManager.GetResource(c_resources, "Prog_Finishing"), true);
                // Closing first runs the Closed handler, which saves the choices to the defaults
                // object before the result form appears.
                Close();
                // The result form is shown modelessly, so this handler returns right away.
                tmp.Show();
            }
            catch (System.Exception ex)
            {
                System.Windows.Forms.MessageBox.Show((string)_resourceManager.GetResource("CrimeAnalyst", "ErrorMessage") + " " + (string)_resourceManager.GetResource("CrimeAnalyst", "ShortTitle") + ".\n" + ex.ToString(), (string)_resourceManager.GetResource("CrimeAnalyst", "ShortTitle"));
            }
            finally
            {
                // tidy up
                pClockFLayer = null;
                // Only local references are released; the layers stay alive through the result
                // form.
                pClockTable = null;
                pFeatSel = null;
                pSymbol = null;
                pLineSymbol = null;
                tmp = null;          
                pAnFLayer = null;
                pAnFOuterLayer = null; 
                pGeoFLayer = null;
                colRamp = null;
            }
        }
        #endregion Data Clock Processing
    }
}
