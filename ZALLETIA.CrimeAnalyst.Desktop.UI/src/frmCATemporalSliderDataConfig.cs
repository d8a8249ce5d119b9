/*
 * A modal dialog that edits a TemporalSliderDefaults object: the map layer and the date and time
 * fields used by the temporal slider. The constructor loads application settings, applies
 * localised captions, fills the layer combo and sets the two radio controls from the defaults. The
 * Load event then writes the stored layer and field names back into the combos. Choosing a layer
 * refills the four field combos from that layer's fields. OK copies the selections into
 * _TSDefaults, which the caller reads through TSDefaults once the dialog closes.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using ZALLETIA.Products.Platform.Forms;
using ESRI.ArcGIS.ArcMapUI;
using ESRI.ArcGIS.Framework;
using ESRI.ArcGIS.Carto;
using ZALLETIA.CrimeAnalyst.Core;
using ZALLETIA.CrimeAnalyst.Core.UI;
using ZALLETIA.CrimeAnalyst.Core.SMRouting;
using ESRI.ArcGIS.esriSystem;
using ESRI.ArcGIS.DisplayUI;
using ESRI.ArcGIS.GeoDatabaseUI;
using ESRI.ArcGIS.Geodatabase;
using ESRI.ArcGIS.Geometry;
using ESRI.ArcGIS.Display;

namespace ZALLETIA.CrimeAnalyst.Desktop.UI
{
    /// <summary>
    /// OK and Cancel get their DialogResult in InitializeComponent, so ShowDialog returns OK or
    /// Cancel and closes the form even though btnCancel_Click is empty.
    /// </summary>
    public class frmCATemporalSliderDataConfig : System.Windows.Forms.Form
    {
        #region Private constants
        /// <summary>
        /// Resource group for this form's title, icon and tooltips; shared strings such as OK,
        /// Cancel and the help captions come from the "CrimeAnalyst" group instead.
        /// </summary>
        private const string c_resources = "TemporalSlider";
        /// <summary>
        /// Topic name passed to CAUtility.GetPanelHelpPage when the help panel is opened.
        /// </summary>
        private const string c_helpTopic = "TS_Data_Config";
        #endregion

        #region private members
        /// <summary>
        /// Captured in the constructor after InitializeComponent has applied the designer size;
        /// hiding help restores both values.
        /// </summary>
        int _formSizeWidth;
        int _formSizeHeight;
        private ESRI.ArcGIS.Framework.IApplication _app;
        private ZALLETIA.CrimeAnalyst.Core.CAApplicationSettings _AppSettings;
        private TemporalSliderDefaults _TSDefaults;
        bool _cancelling;
        CASliderDateTimeSelection _dtSel;
        /// <summary>
        /// Shared singleton used for every caption, icon and error string in the form.
        /// </summary>
        ZALLETIA.CrimeAnalyst.Core.CAResourceManager _resourceManager =
    ZALLETIA.CrimeAnalyst.Core.CAResourceManager.Instance;
        #endregion

        #region Public properties
        /// <summary>
        /// Holds the defaults this dialog edits; btnOK_Click writes into it and nothing else
        /// changes it after construction.
        /// </summary>
        public TemporalSliderDefaults TSDefaults
        {
            get { return _TSDefaults; }
            set { _TSDefaults = value; }
        }
        #endregion
        /// <summary>
        /// InitializeComponent must run first so every control referenced below exists. Any
        /// exception is shown in a message box and the form is still built, so the dialog can open
        /// partly set up.
        /// </summary>
        public frmCATemporalSliderDataConfig(ESRI.ArcGIS.Framework.IApplication pApplication, TemporalSliderDefaults tSDefaults)
        {
            InitializeComponent();
            IMouseCursor pMousePointer = new ESRI.ArcGIS.Framework.MouseCursorClass();

            try
            {
                _TSDefaults = tSDefaults;

                //store the form size so we can return to this after adding and removing help panels
                _formSizeHeight = this.Height;
                _formSizeWidth = this.Width;

                // Sets cursor code 2 while setup runs; the finally block sets code 0 on every exit
                // path.
                pMousePointer.SetCursor(2);

                _app = pApplication;
                _AppSettings = new ZALLETIA.CrimeAnalyst.Core.CAApplicationSettings();
                // Must load before the Sorted flags below are read and before
                // cboLayer_SelectedIndexChanged reads the default field-name lists.
                _AppSettings.LoadAppSettings();
                this.Text = (string)_resourceManager.GetResource(c_resources, "TempSliderDataConfigForm_Name");
                btnOK.Text = (string)_resourceManager.GetResource("CrimeAnalyst", "OK");
                btnCancel.Text = (string)_resourceManager.GetResource("CrimeAnalyst", "Cancel");
                Icon = (Icon)_resourceManager.GetResource(c_resources, "FunctionIcon");
                picBranding.Image = (Image)_resourceManager.GetBranding();

                axWebBrowser.Visible = false;
                btnShowHelp.Text = (string)_resourceManager.GetResource("CrimeAnalyst", "ShowHelp");

                Form frm = this;
                // The form and tooltip are passed by reference so the helper can set captions and
                // tips on the form's controls.
                CAUtility.SetToolTipAndCaptions(c_resources, ref frm, ref toolTip);

                //populate the combobox with feature layers
                CAUtility.PopulateComboWithFLayers(cboLayer, _app, ESRI.ArcGIS.Geometry.esriGeometryType.esriGeometryAny, false);
                // Setting Sorted to true after the combo is filled makes the ComboBox sort the
                // items already added.
                cboLayer.Sorted = _AppSettings.LayerAlphaOrder;

                //set the alpha order as defined in CASettings for the combos
                ccDateTimeFields.cboStartDate1.Sorted = _AppSettings.FieldAlphaOrder;
                // The field combos are sorted before cboLayer_SelectedIndexChanged adds names, so
                // the indices later returned by ReturnNamedField refer to the sorted order.
                ccDateTimeFields.cboEndDate1.Sorted = _AppSettings.FieldAlphaOrder;
                ccDateTimeFields.cboStartTime1.Sorted = _AppSettings.FieldAlphaOrder;
                ccDateTimeFields.cboEndTime1.Sorted = _AppSettings.FieldAlphaOrder;
                //set the Date option, single or Start + End
                if (_TSDefaults.DateFormatStamp)
                    ccDateFormat.radSingleDateChecked = true;
                else
                    ccDateFormat.radStartEndChecked = true;

                if (_TSDefaults.DateRecordingSingle)
                    ccDateRecording.radSingleEventChecked = true;
                else
                    ccDateRecording.radSepDateTimeChecked = true;

                // Called directly with null arguments because the handler ignores sender and e;
                // this makes the enabled field combos match the radios just set.
                radFields_CheckedChanged(null, null);
            }
            catch (Exception ex)
            {
                // The message is the localised error text, the short title and the full exception
                // text, with the short title as caption.
                MessageBox.Show((string)_resourceManager.GetResource("CrimeAnalyst", "ErrorMessage") + " " +
                                  (string)_resourceManager.GetResource("CrimeAnalyst", "ShortTitle") + ".\n" + ex.ToString(),
                                  (string)_resourceManager.GetResource("CrimeAnalyst", "ShortTitle"));
                pMousePointer.SetCursor(0);
            }
            finally
            {
                pMousePointer.SetCursor(0);
            }

        }

        #region Private Events

        #region Help

        /// <summary>
        /// Show or hide the help panel for this form
        /// Resizes the form and stops the user resizing the form
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnShowHelp_Click(object sender, System.EventArgs e)
        {
            // The toggle state is read from the button caption, so both branches must keep the
            // caption in step with the browser's visibility.
            if (btnShowHelp.Text == (string)_resourceManager.GetResource("CrimeAnalyst", "ShowHelp"))
            {
                btnShowHelp.Text = (string)_resourceManager.GetResource("CrimeAnalyst", "HideHelp");
                axWebBrowser.Visible = true;
                // Widens the form by 288 pixels for the browser and allows resizing while help is
                // visible.
                this.Width += 288;
                this.FormBorderStyle = FormBorderStyle.Sizable;
                ShowHelp(true);
            }
            else
            {
                btnShowHelp.Text = (string)_resourceManager.GetResource("CrimeAnalyst", "ShowHelp");
                axWebBrowser.Visible = false;
                // Restores the stored size instead of subtracting 288, which also undoes any
                // resizing the user did while help was shown.
                this.Width = _formSizeWidth;
                this.Height = _formSizeHeight;
                this.FormBorderStyle = FormBorderStyle.FixedDialog;
            }
        }

        #endregion

        #region General

        /// <summary>
        /// Empty on purpose in effect: DialogResult.Cancel closes the form and _TSDefaults is left
        /// untouched.
        /// </summary>
        private void btnCancel_Click(object sender, System.EventArgs e)
        {
        }

        /// <summary>
        /// Copies every selection, including end and time fields that radFields_CheckedChanged may
        /// have disabled.
        /// </summary>
        private void btnOK_Click(object sender, System.EventArgs e)
        {
            _TSDefaults.Layer = cboLayer.Text;
            _TSDefaults.DateFormatStamp = ccDateFormat.radSingleDateChecked;
            _TSDefaults.DateRecordingSingle = ccDateRecording.radSingleEventChecked;
            _TSDefaults.StartDateFld = ccDateTimeFields.cboStartDate1.Text;
            _TSDefaults.FromTimeFld = ccDateTimeFields.cboStartTime1.Text;
            _TSDefaults.EndDateFld = ccDateTimeFields.cboEndDate1.Text;
            _TSDefaults.ToTimeFld = ccDateTimeFields.cboEndTime1.Text;
        }

        /// <summary>
        /// Rebuilds the four field combos for the chosen layer and preselects names from the
        /// application settings; any failure, including a layer that is not a feature layer, is
        /// shown in a message box.
        /// </summary>
        private void cboLayer_SelectedIndexChanged(object sender, System.EventArgs e)
        {
            IMouseCursor pMousePointer = new ESRI.ArcGIS.Framework.MouseCursorClass();

            pMousePointer.SetCursor(2);

            IFeatureLayer pPoints = null;
            ITableFields pFlds = null;

            try
            {
                // An empty layer text does nothing, so the field combos keep their current items.
                if (cboLayer.Text != "")
                {

                    string layer;
                    // If the text is not an item in the combo, the stored layer name from
                    // _TSDefaults is looked up instead.
                    if (checkLayer(cboLayer.Text))
                        layer = cboLayer.Text;
                    else
                        layer = _TSDefaults.Layer;

                    // Both casts throw if the returned layer lacks the interface, and the
                    // exception reaches the catch block.
                    pPoints = (IFeatureLayer)CAUtility.ReturnLayerFromMap(layer, ref _app);
                    pFlds = (ITableFields)pPoints;

                    // Clearing first stops field names from a previous layer piling up when the
                    // user switches layers.
                    ccDateTimeFields.cboStartDate1.Items.Clear();
                    ccDateTimeFields.cboEndDate1.Items.Clear();
                    ccDateTimeFields.cboStartTime1.Items.Clear();
                    ccDateTimeFields.cboEndTime1.Items.Clear();

                    for (int i = 0; i <= pFlds.FieldCount - 1; i++)
                    {
                        // Date and string fields are both offered because dates and times may be
                        // stored as text. For fields OBJECTID (OID), REPORTED (Date) and TIME_TXT
                        // (String), each combo lists REPORTED and TIME_TXT.
                        if (pFlds.get_Field(i).Type == esriFieldType.esriFieldTypeDate | pFlds.get_Field(i).Type == esriFieldType.esriFieldTypeString)
                        {
                            ccDateTimeFields.cboStartDate1.Items.Add(pFlds.get_Field(i).Name);
                            ccDateTimeFields.cboEndDate1.Items.Add(pFlds.get_Field(i).Name);
                            ccDateTimeFields.cboEndTime1.Items.Add(pFlds.get_Field(i).Name);
                            ccDateTimeFields.cboStartTime1.Items.Add(pFlds.get_Field(i).Name);
                        }
                    }

                    ComboBox boxStart = ccDateTimeFields.cboStartDate1;
                    ComboBox boxEnd = ccDateTimeFields.cboEndDate1;
                    ComboBox boxStartTime = ccDateTimeFields.cboStartTime1;
                    ComboBox boxEndTime = ccDateTimeFields.cboEndTime1;

                    // Each combo is passed by reference to have its drop-down sized, then assigned
                    // back.
                    CAUtility.SetDropDownSize(ref boxStart);
                    CAUtility.SetDropDownSize(ref boxEnd);
                    CAUtility.SetDropDownSize(ref boxStartTime);
                    CAUtility.SetDropDownSize(ref boxEndTime);

                    ccDateTimeFields.cboStartDate1 = boxStart;
                    ccDateTimeFields.cboEndDate1 = boxEnd;
                    ccDateTimeFields.cboStartTime1 = boxStartTime;
                    ccDateTimeFields.cboEndTime1 = boxEndTime;


                    // Each call returns the index of the first matching default name in the
                    // combo's items, or -1 when none is found.
                    int StartDateField = CAUtility.ReturnNamedField(ccDateTimeFields.cboStartDate1.Items, _AppSettings.DefaultFromDateFields);
                    int EndDateField = CAUtility.ReturnNamedField(ccDateTimeFields.cboEndDate1.Items, _AppSettings.DefaultToDateFields);
                    int FromTimeField = CAUtility.ReturnNamedField(ccDateTimeFields.cboStartTime1.Items, _AppSettings.DefaultFromTimeFields);
                    int ToTimeField = CAUtility.ReturnNamedField(ccDateTimeFields.cboEndTime1.Items, _AppSettings.DefaultToTimeFields);

                    // A -1 result falls back to the first item; with no date or string fields at
                    // all the combo is left with no selection. For items [REPORTED, TIME_TXT] and
                    // a default list naming TIME_TXT, index 1 is selected.
                    if (StartDateField == -1)
                    {
                        if (ccDateTimeFields.cboStartDate1.Items.Count > 0)
                            ccDateTimeFields.cboStartDate1.SelectedIndex = 0;
                    }
                    else
                        ccDateTimeFields.cboStartDate1.SelectedIndex = StartDateField;

                    if (EndDateField == -1)
                    {
                        if (ccDateTimeFields.cboEndDate1.Items.Count > 0)
                            ccDateTimeFields.cboEndDate1.SelectedIndex = 0;
                    }
                    else
                        ccDateTimeFields.cboEndDate1.SelectedIndex = EndDateField;

                    if (FromTimeField == -1)
                    {
                        if (ccDateTimeFields.cboStartTime1.Items.Count > 0)
                            ccDateTimeFields.cboStartTime1.SelectedIndex = 0;
                    }
                    else
                        ccDateTimeFields.cboStartTime1.SelectedIndex = FromTimeField;

                    if (ToTimeField == -1)
                    {
                        if (ccDateTimeFields.cboEndTime1.Items.Count > 0)
                            ccDateTimeFields.cboEndTime1.SelectedIndex = 0;
                    }
                    else
                        ccDateTimeFields.cboEndTime1.SelectedIndex = ToTimeField;
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show((string)_resourceManager.GetResource("CrimeAnalyst", "ErrorMessage") + " " +
                                  (string)_resourceManager.GetResource("CrimeAnalyst", "ShortTitle") + ".\n" + ex.ToString(),
                                  (string)_resourceManager.GetResource("CrimeAnalyst", "ShortTitle"));

            }
            finally
            {
                // Drops the COM references on every exit path.
                pPoints = null;
                pFlds = null;
            }
        }

        /// <summary>
        /// Sets which field controls are enabled from the two radio choices. The start date label
        /// and combo are never changed here, so they stay enabled. Single date with single event
        /// leaves only start date on; start/end with single event adds start time; separate date
        /// and time with single date adds end date; separate with start/end enables all six.
        /// </summary>
        private void radFields_CheckedChanged(object sender, System.EventArgs e)
        {
            //disable all by default
            ccDateTimeFields.lblStartTime1.Enabled = false;
            ccDateTimeFields.lblEndTime1.Enabled = false;
            ccDateTimeFields.cboStartTime1.Enabled = false;
            ccDateTimeFields.cboEndTime1.Enabled = false;
            ccDateTimeFields.lblEndDate1.Enabled = false;
            ccDateTimeFields.cboEndDate1.Enabled = false;

            // A non-short-circuit & on two bools; both properties are read every time.
            if (ccDateFormat.radStartEndChecked & ccDateRecording.radSingleEventChecked)
            {
                //Only need time fields enabled
                ccDateTimeFields.lblStartTime1.Enabled = true;
                ccDateTimeFields.cboStartTime1.Enabled = true;
            }
            else if (ccDateRecording.radSepDateTimeChecked & ccDateFormat.radSingleDateChecked)
            {
                //only need date fields enabled
                ccDateTimeFields.lblEndDate1.Enabled = true;
                ccDateTimeFields.cboEndDate1.Enabled = true;
            }
            else if (ccDateRecording.radSepDateTimeChecked & ccDateFormat.radStartEndChecked)
            {
                //we need all fields enabled
                ccDateTimeFields.lblStartTime1.Enabled = true;
                ccDateTimeFields.cboStartTime1.Enabled = true;
                ccDateTimeFields.lblEndDate1.Enabled = true;
                ccDateTimeFields.cboEndDate1.Enabled = true;
                ccDateTimeFields.lblEndTime1.Enabled = true;
                ccDateTimeFields.cboEndTime1.Enabled = true;
            }
        }

        #endregion

        #region form initialise

        /// <summary>
        /// Runs when the form is shown, after the constructor. The layer is set first because, with
        /// the drop-down-list style, setting Text selects the matching item and fires
        /// cboLayer_SelectedIndexChanged, which refills the field combos; the stored field names
        /// are then applied over the automatic choices.
        /// </summary>
        private void frmCATemporalSliderDataConfig_Load(object sender, System.EventArgs e)
        {
            try
            {
                cboLayer.Text = _TSDefaults.Layer;
                ccDateFormat.radSingleDateChecked = _TSDefaults.DateFormatStamp;
                ccDateRecording.radSingleEventChecked = _TSDefaults.DateRecordingSingle;
                ccDateTimeFields.cboStartDate1.Text = _TSDefaults.StartDateFld;
                ccDateTimeFields.cboStartTime1.Text = _TSDefaults.FromTimeFld;
                ccDateTimeFields.cboEndDate1.Text = _TSDefaults.EndDateFld;
                ccDateTimeFields.cboEndTime1.Text = _TSDefaults.ToTimeFld;
            }
            catch (Exception ex)
            {
                MessageBox.Show((string)_resourceManager.GetResource("CrimeAnalyst", "ErrorMessage") + " " +
                  (string)_resourceManager.GetResource("CrimeAnalyst", "ShortTitle") + ".\n" + ex.ToString(),
                  (string)_resourceManager.GetResource("CrimeAnalyst", "ShortTitle"));

            }
        }
        #endregion
        #endregion

        #region private methods
        /// <summary>
        /// Points the embedded browser at the help page for c_helpTopic, or at an empty address
        /// when show is false; the one null object is passed for all four optional Navigate
        /// arguments.
        /// </summary>
        private void ShowHelp(bool show)
        {
            object value = null;

            if (show)
                axWebBrowser.Navigate(CAUtility.GetPanelHelpPage(c_helpTopic),
                                        ref value,//TargetFrameName,
                                        ref value,//PostData,
                                        ref value,//Headers,
                                        ref value //Flags
                                        );
            else
                axWebBrowser.Navigate("",
                                        ref value,//TargetFrameName,
                                        ref value,//PostData,
                                        ref value,//Headers,
                                        ref value //Flags
                                        );

        }
        /// <summary>
        /// Ensures that the layer selected exists in the layer combo.
        /// </summary>
        /// <param name="layer"></param>
        /// <returns></returns>
        private bool checkLayer(string layer)
        {
            // Exact, case-sensitive comparison against each item cast to string; returns false for
            // an empty combo.
            for (int i = 0; i < cboLayer.Items.Count; i++)
            {
                if ((string)cboLayer.Items[i] == layer)
                    return true;
            }
            return false;
        }

        #region Disposal

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // Disposes the designer container, which owns the tooltip, before the base form cleans
            // up its controls.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #endregion

        #endregion

        #region Windows Controls

        private System.Windows.Forms.Panel pnlButtons;
        private System.Windows.Forms.PictureBox picBranding;
        private System.Windows.Forms.Button btnShowHelp;
        private System.Windows.Forms.Button btnOK;
        private System.Windows.Forms.Button btnCancel;
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.Label lblLayer;
        private System.Windows.Forms.ComboBox cboLayer;
        private System.Windows.Forms.Splitter splitter1;
        private System.Windows.Forms.ToolTip toolTip;
        /// <summary>
        /// Hidden in the constructor and made visible only while help is shown.
        /// </summary>
        private ZALLETIA.AxSHDocVw.AxWebBrowser axWebBrowser;
        private System.Windows.Forms.Panel panel1;
        private System.Windows.Forms.Panel pnlInputData;

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(frmCATemporalSliderDataConfig));
            this.pnlButtons = new System.Windows.Forms.Panel();
            this.picBranding = new System.Windows.Forms.PictureBox();
            this.btnShowHelp = new System.Windows.Forms.Button();
            this.btnOK = new System.Windows.Forms.Button();
            this.btnCancel = new System.Windows.Forms.Button();
            this.lblLayer = new System.Windows.Forms.Label();
            this.cboLayer = new System.Windows.Forms.ComboBox();
            this.splitter1 = new System.Windows.Forms.Splitter();
            this.toolTip = new System.Windows.Forms.ToolTip(this.components);
            this.backgroundWorker = new System.ComponentModel.BackgroundWorker();
            this.axWebBrowser = new ZALLETIA.AxSHDocVw.AxWebBrowser();
            this.panel1 = new System.Windows.Forms.Panel();
            this.pnlInputData = new System.Windows.Forms.Panel();
            this.ccDateTimeFields = new ZALLETIA.CrimeAnalyst.Core.UI.DateTimeFields();
            this.ccDateRecording = new ZALLETIA.CrimeAnalyst.Core.UI.DateRecording();
            this.ccDateFormat = new ZALLETIA.CrimeAnalyst.Core.UI.DateFormat();
            this.pnlButtons.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.picBranding)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.axWebBrowser)).BeginInit();
            this.panel1.SuspendLayout();
            this.pnlInputData.SuspendLayout();
            this.SuspendLayout();
            // 
            // pnlButtons
            // 
            this.pnlButtons.Controls.Add(this.picBranding);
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
            // btnShowHelp
            // 
            resources.ApplyResources(this.btnShowHelp, "btnShowHelp");
            this.btnShowHelp.Name = "btnShowHelp";
            this.btnShowHelp.Click += new System.EventHandler(this.btnShowHelp_Click);
            // 
            // btnOK
            // 
            resources.ApplyResources(this.btnOK, "btnOK");
            this.btnOK.DialogResult = System.Windows.Forms.DialogResult.OK;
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
            // lblLayer
            // 
            resources.ApplyResources(this.lblLayer, "lblLayer");
            this.lblLayer.Name = "lblLayer";
            // 
            // cboLayer
            // 
            this.cboLayer.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            resources.ApplyResources(this.cboLayer, "cboLayer");
            this.cboLayer.Name = "cboLayer";
            this.cboLayer.SelectedIndexChanged += new System.EventHandler(this.cboLayer_SelectedIndexChanged);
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
            // panel1
            // 
            this.panel1.Controls.Add(this.pnlButtons);
            this.panel1.Controls.Add(this.pnlInputData);
            resources.ApplyResources(this.panel1, "panel1");
            this.panel1.Name = "panel1";
            // 
            // pnlInputData
            // 
            this.pnlInputData.Controls.Add(this.ccDateTimeFields);
            this.pnlInputData.Controls.Add(this.ccDateRecording);
            this.pnlInputData.Controls.Add(this.ccDateFormat);
            this.pnlInputData.Controls.Add(this.cboLayer);
            this.pnlInputData.Controls.Add(this.lblLayer);
            resources.ApplyResources(this.pnlInputData, "pnlInputData");
            this.pnlInputData.Name = "pnlInputData";
            // 
            // ccDateTimeFields
            // 
            resources.ApplyResources(this.ccDateTimeFields, "ccDateTimeFields");
            this.ccDateTimeFields.Name = "ccDateTimeFields";
            // 
            // ccDateRecording
            // 
            resources.ApplyResources(this.ccDateRecording, "ccDateRecording");
            this.ccDateRecording.Name = "ccDateRecording";
            this.ccDateRecording.radSepDateTimeChecked = false;
            this.ccDateRecording.radSingleEventChecked = true;
            this.ccDateRecording.RadCheckedChanged += new System.EventHandler(this.radFields_CheckedChanged);
            // 
            // ccDateFormat
            // 
            resources.ApplyResources(this.ccDateFormat, "ccDateFormat");
            this.ccDateFormat.Name = "ccDateFormat";
            this.ccDateFormat.radSingleDateChecked = true;
            this.ccDateFormat.radStartEndChecked = false;
            this.ccDateFormat.RadCheckedChanged += new System.EventHandler(this.radFields_CheckedChanged);
            // 
            // backgroundWorker
            // 
            this.backgroundWorker.WorkerReportsProgress = true;
            this.backgroundWorker.WorkerSupportsCancellation = true;
            // 
            // frmCATemporalSliderDataConfig
            // 
            this.AcceptButton = this.btnOK;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.btnCancel;
            this.Controls.Add(this.splitter1);
            this.Controls.Add(this.axWebBrowser);
            this.Controls.Add(this.panel1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "frmCATemporalSliderDataConfig";
            this.Load += new System.EventHandler(this.frmCATemporalSliderDataConfig_Load);
            this.pnlButtons.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.picBranding)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.axWebBrowser)).EndInit();
            this.panel1.ResumeLayout(false);
            this.pnlInputData.ResumeLayout(false);
            this.ResumeLayout(false);

        }
        #endregion

        private System.ComponentModel.BackgroundWorker backgroundWorker;

        /// <summary>
        /// Holds the four date and time field combos and their labels that this form fills and
        /// enables.
        /// </summary>
        private ZALLETIA.CrimeAnalyst.Core.UI.DateTimeFields ccDateTimeFields;
        /// <summary>
        /// Radio pair for single event or separate date and time; its RadCheckedChanged is wired to
        /// radFields_CheckedChanged, with single event checked by default.
        /// </summary>
        private ZALLETIA.CrimeAnalyst.Core.UI.DateRecording ccDateRecording;
        /// <summary>
        /// Radio pair for a single date or a start and end date; its RadCheckedChanged also drives
        /// radFields_CheckedChanged, with single date checked by default.
        /// </summary>
        private ZALLETIA.CrimeAnalyst.Core.UI.DateFormat ccDateFormat;
    }
}
