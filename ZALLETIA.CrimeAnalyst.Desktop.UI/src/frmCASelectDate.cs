/*
 * Shows a dialog over ArcMap that selects features of a chosen layer by date range, time of day
 * and day of the week, then merges the result with the layer's existing selection. The constructor
 * loads stored settings, fills the layer combo and syncs every control by calling the checkbox and
 * radio handlers directly. Picking a layer fills the four field combos with its date and string
 * fields. The "stored as" and "recorded as" radio pairs decide which of those combos are enabled,
 * and EnableApplyOK gates OK and Apply on that state. MakeSelection turns the control values into
 * search structures through SetupSearchConditions, runs DateTimeSelection over the layer's display
 * table and combines the hits using the chosen method. Closing only hides the form, so the same
 * instance is shown again later.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using System.Data;
using System.Drawing;
using ESRI.ArcGIS.ArcMapUI;
using ESRI.ArcGIS.Carto;
using ESRI.ArcGIS.esriSystem;
using ESRI.ArcGIS.Framework;
using ESRI.ArcGIS.Geodatabase;
using ZALLETIA.CrimeAnalyst.Core;
using ZALLETIA.CrimeAnalyst.Core.UI;
using ZALLETIA.CrimeAnalyst.Tools;
using EUKAXWB = ZALLETIA.AxSHDocVw;

namespace ZALLETIA.CrimeAnalyst.Desktop.UI
{
	/// <summary>
	/// Form for selecting features of a layer by date, time and day of the week.
	/// </summary>
	public partial class frmCASelectDate : System.Windows.Forms.Form
	{
        #region Constants

        /// <summary>
        /// Resource set name for this form's captions, tooltips, error texts and help page. The
        /// shared strings come from the "CrimeAnalyst" set instead.
        /// </summary>
        private const string c_resources = "SelectByDate";
        /// <summary>
        /// Default start and finish for both time entry controls, so an untouched time filter
        /// covers the whole day to the minute.
        /// </summary>
        private const string c_startTime = "00:00";
        private const string c_endTime = "23:59";
		#endregion Constants

		#region Class Variables
		/// <summary>
		/// Form width and height captured in Load, before help is ever shown. Hiding help restores
		/// them.
		/// </summary>
		private int m_formSizeWidth;
		private int m_formSizeHeight;
		/// <summary>
		/// Group heights captured in Load while the groups are collapsed. Unchecking a group's
		/// checkbox shrinks it back to this height.
		/// </summary>
		private int m_byDateHeight;
		private int m_byTimeHeight;
		private int m_byDayHeight;
		/// <summary>
		/// Receives the value returned by SetWindowLongA in the constructor and on VisibleChanged.
		/// </summary>
		private long ArcMaphWnd;

        /// <summary>
        /// ArcMap application. Used to find the document, the layers, and the main window handle
        /// for owner and focus handling.
        /// </summary>
        private IApplication m_app;
        /// <summary>
        /// Event source taken from the focus map at construction. Dispose clears it.
        /// </summary>
        private IActiveViewEvents_Event m_mapEvent;
        /// <summary>
        /// Settings that supply the radio defaults, combo sort order, default layers and default
        /// field names. They are reloaded when the configuration changes.
        /// </summary>
        private CAApplicationSettings m_AppSettings;
        /// <summary>
        /// Delegate fields for map and document events. Dispose nulls them.
        /// </summary>
        private IActiveViewEvents_ItemAddedEventHandler dItemAddedE;
        private IActiveViewEvents_ItemDeletedEventHandler dItemDeletedE;
        private IDocumentEvents_ActiveViewChangedEventHandler dActiveViewChangedE;
        private IDocumentEvents_BeforeCloseDocumentEventHandler dBeforeCloseE;
        private IActiveViewEvents_ContentsChangedEventHandler dContentsChangedE; 
        /// <summary>
        /// Shared singleton that returns every localized string, the icon and the branding image.
        /// </summary>
        private CAResourceManager _resourceManager = CAResourceManager.Instance;
        #endregion 

        #region Controls
        private System.Windows.Forms.ComboBox cboLayer;
        private System.Windows.Forms.Label lblLayer;
        private System.Windows.Forms.Button btnShowHelp;
        private System.Windows.Forms.Button btnCancel;
        private System.Windows.Forms.Button btnApply;
        private System.Windows.Forms.Button btnOK;
        private System.Windows.Forms.ComboBox cboSelMethod;
        private System.Windows.Forms.Label lblSelMethod;
        private System.Windows.Forms.DateTimePicker cboStartTime2;
        private System.Windows.Forms.DateTimePicker cboFinishTime2;
        private System.Windows.Forms.TabControl tabControl;
        private System.Windows.Forms.Label lblFinishDate;
        private System.Windows.Forms.Label lblStartDate;
        private System.Windows.Forms.CheckBox chkTimes;
        private System.Windows.Forms.DateTimePicker dtpStartDate;
        private System.Windows.Forms.DateTimePicker dtpFinishDate;
        private System.Windows.Forms.GroupBox grpFields;
        private System.Windows.Forms.TabPage tabPageFields;
        private System.Windows.Forms.TabPage tabPageSelection;
        private System.Windows.Forms.RadioButton radSepDateTime;
        private System.Windows.Forms.RadioButton radStartEnd;
        private System.Windows.Forms.RadioButton radSingleDate;
        private System.Windows.Forms.ComboBox cboToDateFld;
        private System.Windows.Forms.ComboBox cboFromDateFld;
        private System.Windows.Forms.ComboBox cboFromTimeFld;
        private System.Windows.Forms.ComboBox cboToTimeFld;
        private System.Windows.Forms.Label lblToDateFld;
        private System.Windows.Forms.Label lblFromDateFld;
        private System.Windows.Forms.Label lblFromTimeFld;
        private System.Windows.Forms.Label lblToTimeFld;
        private System.Windows.Forms.RadioButton radSingleEvent;
        private System.Windows.Forms.GroupBox grpByDate;
        private System.Windows.Forms.GroupBox grpByTime;
        private System.Windows.Forms.GroupBox grpByWeek;
        private System.Windows.Forms.CheckBox chkByDate;
        private System.Windows.Forms.CheckBox chkByTime;
        private System.Windows.Forms.CheckBox chkByWeek;
        private System.Windows.Forms.GroupBox grpStoredAs;
        private System.Windows.Forms.GroupBox grpRecordedAs;
        private System.Windows.Forms.CheckBox chkRangeDate;
        private System.Windows.Forms.Label lblSingleDate;
        private System.Windows.Forms.Label lblStartEnd;
        private System.Windows.Forms.Label lblSepDateTime;
        private System.Windows.Forms.Label lblSingleEvent;
        private System.Windows.Forms.Panel panel1;
        private System.Windows.Forms.Splitter splitter1;
        private System.Windows.Forms.PictureBox picBranding;
        private System.Windows.Forms.ToolTip toolTip;
        private ZALLETIA.AxSHDocVw.AxWebBrowser axWebBrowser;
        private ZALLETIA.CrimeAnalyst.Core.UI.StartAndEndTimeEntry timeEntryTimeOfDay;
        private ZALLETIA.CrimeAnalyst.Core.UI.StartAndEndTimeEntry timeEntryByDate;
        private ZALLETIA.CrimeAnalyst.Core.UI.SelectByDayOfTheWeek selectByDayOfTheWeek;
        private System.ComponentModel.IContainer components;
        #endregion Controls

		#region Dll Iport SetWindowLongA SetFocus

		/// <summary>
		/// Win32 import used to attach this form to ArcMap's window whenever it is shown or hidden.
		/// </summary>
		[System.Runtime.InteropServices.DllImport("user32", EntryPoint="SetWindowLong")]
		public static extern int SetWindowLongA(int hwnd, int nIndex, int dwNewLong);

		/// <summary>
		/// Win32 import used to return keyboard focus to ArcMap when the form hides.
		/// </summary>
		[System.Runtime.InteropServices.DllImport("user32", EntryPoint="SetFocus")]
		public static extern int SetFocus(int hwnd);

		#endregion Dll Iport SetWindowLongA SetFocus

        #region Constructors

        /// <summary>
        /// Constructor for user control 
        /// </summary>
        /// <param name="app">
        /// ArcMap object
        /// </param>
        public frmCASelectDate(IApplication app)
        {
            // Must run first, because every statement below touches controls that are created
            // here.
            InitializeComponent();
            IMxDocument pMxDoc = null;
            IMouseCursor pMouseCursor = new MouseCursorClass();

            try
            {
                // Wait Cursor
                pMouseCursor.SetCursor(2);

                m_app = app;
                // The cast throws if the application document is not an ArcMap document, and the
                // catch below reports that.
                pMxDoc = (IMxDocument)m_app.Document;   // Explici cast
                m_mapEvent = (IActiveViewEvents_Event)pMxDoc.FocusMap;

                // To allow the form to be top most on the app
                ArcMaphWnd = frmCASelectDate.SetWindowLongA(this.Handle.ToInt32(), -8, m_app.hWnd);

                // Set up the application settings from the registry
                m_AppSettings = new CAApplicationSettings();
                // Settings must be loaded before LoadApplidationSettings and the layer defaults
                // read them further down.
                m_AppSettings.LoadAppSettings();

                // Button captions come from the shared set, while the form icon and title come
                // from this form's own set.
                this.btnOK.Text = (string)_resourceManager.GetResource("CrimeAnalyst", "OK");
                this.btnApply.Text = (string)_resourceManager.GetResource("CrimeAnalyst", "Apply");
                this.btnCancel.Text = (string)_resourceManager.GetResource("CrimeAnalyst", "Cancel");
                this.Icon = (Icon)_resourceManager.GetResource(c_resources, "FunctionIcon");
                this.Text = (string)_resourceManager.GetResource(c_resources, "tabPageSelection");

                Form frmSelDate = this;
                // A local copy of this form is needed because ref cannot take 'this' directly.
                CAUtility.SetToolTipAndCaptions(c_resources, ref frmSelDate, ref toolTip);
                this.picBranding.Image = (Image)_resourceManager.GetBranding();

                //  Add Map layer objects
                CAUtility.PopulateComboWithFLayers(cboLayer, m_app, ESRI.ArcGIS.Geometry.esriGeometryType.esriGeometryAny, false);
                
                // Set up the Selection type combo

                this.AddSelectionMethods();

                // Starts both time ranges at 00:00–23:59, overriding the 16:28 values set by the
                // designer.
                this.timeEntryTimeOfDay.StartTimeText = c_startTime;
                this.timeEntryTimeOfDay.FinishTimeText = c_endTime;
                
                this.timeEntryByDate.StartTimeText = c_startTime;
                this.timeEntryByDate.FinishTimeText = c_endTime;

                // Both date pickers start at today's date with a midnight time part, replacing the
                // fixed designer timestamps.
                this.dtpFinishDate.Value = System.DateTime.Now.Date;
                this.dtpStartDate.Value = System.DateTime.Now.Date;

                // Checking a radio button here fires radFields_CheckedChanged, so the field combos
                // update even before the direct calls below.
                this.LoadApplidationSettings(m_AppSettings);


                // The handlers are called with null arguments because they never read them. The
                // calls bring enabled states, labels and buttons in line with the initial checkbox
                // values.
                this.chkRangeDate_CheckedChanged(null, null);
                this.chkTimes_CheckedChanged(null, null);
                this.radFields_CheckedChanged(null, null);

                // To Resise the form for the pull down of the web page
                this.Width = 384;
                // The help browser starts hidden and the form starts at its narrow width.
                // btnShowHelp_Click widens it by 328 when help opens.
                this.axWebBrowser.Visible = false;
                this.btnShowHelp.Text = (string)_resourceManager.GetResource("CrimeAnalyst", "ShowHelp");

                // Enable disable OK and Apply
                EnableApplyOK();

                //Link to main map events
                SetUpEvents();
                // A static event that holds a reference to this form until Dispose removes the
                // handler. Removal works with a new delegate instance because delegates compare by
                // target and method.
                frmConfig.ConfigurationChanged += new frmConfig.ConfigEventHandler(frmConfig_ConfigurationChanged);
            }
            catch (Exception ex)
            {
                // The cursor is reset before the message box so the user does not see a wait
                // cursor over the error. The finally block resets it again either way.
                pMouseCursor.SetCursor(0);
                System.Windows.Forms.MessageBox.Show(
                    (string)(object)_resourceManager.GetResource("CrimeAnalyst", "ErrorMessage") + 
                    " " +
                    (string)(object)_resourceManager.GetResource("CrimeAnalyst", "ShortTitle") +
                    ".\n" + ex,
                    (string)(object)_resourceManager.GetResource("CrimeAnalyst", "ShortTitle"));
            }
            finally
            {
                // Drops the local references to the COM objects.
                pMxDoc = null;
                pMouseCursor.SetCursor(0);
                pMouseCursor = null;
            }
        }
		#endregion Constructors

		#region Dispose
		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			// Components are disposed only on an explicit Dispose. The static event unsubscription
			// below runs on both paths.
			if (disposing)
			{
				if (components != null)
				{
					components.Dispose();
				}
			}
			// Without this, the static ConfigurationChanged event would keep the disposed form
			// reachable and keep calling into it.
			frmConfig.ConfigurationChanged -= new frmConfig.ConfigEventHandler(frmConfig_ConfigurationChanged);
			// remove map events 
			m_mapEvent = null;
			dItemAddedE = null;
			dItemDeletedE = null;
			dActiveViewChangedE = null;
			dContentsChangedE = null;
			dBeforeCloseE = null;

			// Base disposal runs last, after this form's own references are cleared.
			base.Dispose(disposing);
		}
		#endregion Dispose

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(frmCASelectDate));
            this.cboLayer = new System.Windows.Forms.ComboBox();
            this.lblLayer = new System.Windows.Forms.Label();
            this.btnShowHelp = new System.Windows.Forms.Button();
            this.btnCancel = new System.Windows.Forms.Button();
            this.btnApply = new System.Windows.Forms.Button();
            this.btnOK = new System.Windows.Forms.Button();
            this.cboSelMethod = new System.Windows.Forms.ComboBox();
            this.lblSelMethod = new System.Windows.Forms.Label();
            this.cboStartTime2 = new System.Windows.Forms.DateTimePicker();
            this.cboFinishTime2 = new System.Windows.Forms.DateTimePicker();
            this.tabControl = new System.Windows.Forms.TabControl();
            this.tabPageSelection = new System.Windows.Forms.TabPage();
            this.grpByDate = new System.Windows.Forms.GroupBox();
            this.timeEntryByDate = new ZALLETIA.CrimeAnalyst.Core.UI.StartAndEndTimeEntry();
            this.chkByDate = new System.Windows.Forms.CheckBox();
            this.dtpFinishDate = new System.Windows.Forms.DateTimePicker();
            this.dtpStartDate = new System.Windows.Forms.DateTimePicker();
            this.lblFinishDate = new System.Windows.Forms.Label();
            this.lblStartDate = new System.Windows.Forms.Label();
            this.chkRangeDate = new System.Windows.Forms.CheckBox();
            this.chkTimes = new System.Windows.Forms.CheckBox();
            this.grpByTime = new System.Windows.Forms.GroupBox();
            this.timeEntryTimeOfDay = new ZALLETIA.CrimeAnalyst.Core.UI.StartAndEndTimeEntry();
            this.chkByTime = new System.Windows.Forms.CheckBox();
            this.grpByWeek = new System.Windows.Forms.GroupBox();
            this.selectByDayOfTheWeek = new ZALLETIA.CrimeAnalyst.Core.UI.SelectByDayOfTheWeek();
            this.chkByWeek = new System.Windows.Forms.CheckBox();
            this.tabPageFields = new System.Windows.Forms.TabPage();
            this.grpRecordedAs = new System.Windows.Forms.GroupBox();
            this.lblSepDateTime = new System.Windows.Forms.Label();
            this.lblSingleEvent = new System.Windows.Forms.Label();
            this.radSepDateTime = new System.Windows.Forms.RadioButton();
            this.radSingleEvent = new System.Windows.Forms.RadioButton();
            this.grpFields = new System.Windows.Forms.GroupBox();
            this.cboToDateFld = new System.Windows.Forms.ComboBox();
            this.lblToDateFld = new System.Windows.Forms.Label();
            this.cboFromDateFld = new System.Windows.Forms.ComboBox();
            this.lblFromDateFld = new System.Windows.Forms.Label();
            this.cboFromTimeFld = new System.Windows.Forms.ComboBox();
            this.lblFromTimeFld = new System.Windows.Forms.Label();
            this.cboToTimeFld = new System.Windows.Forms.ComboBox();
            this.lblToTimeFld = new System.Windows.Forms.Label();
            this.grpStoredAs = new System.Windows.Forms.GroupBox();
            this.lblStartEnd = new System.Windows.Forms.Label();
            this.lblSingleDate = new System.Windows.Forms.Label();
            this.radSingleDate = new System.Windows.Forms.RadioButton();
            this.radStartEnd = new System.Windows.Forms.RadioButton();
            this.panel1 = new System.Windows.Forms.Panel();
            this.picBranding = new System.Windows.Forms.PictureBox();
            this.splitter1 = new System.Windows.Forms.Splitter();
            this.toolTip = new System.Windows.Forms.ToolTip(this.components);
            this.axWebBrowser = new ZALLETIA.AxSHDocVw.AxWebBrowser();
            this.tabControl.SuspendLayout();
            this.tabPageSelection.SuspendLayout();
            this.grpByDate.SuspendLayout();
            this.grpByTime.SuspendLayout();
            this.grpByWeek.SuspendLayout();
            this.tabPageFields.SuspendLayout();
            this.grpRecordedAs.SuspendLayout();
            this.grpFields.SuspendLayout();
            this.grpStoredAs.SuspendLayout();
            this.panel1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.picBranding)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.axWebBrowser)).BeginInit();
            this.SuspendLayout();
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
            // btnShowHelp
            // 
            resources.ApplyResources(this.btnShowHelp, "btnShowHelp");
            this.btnShowHelp.Name = "btnShowHelp";
            this.btnShowHelp.Click += new System.EventHandler(this.btnShowHelp_Click);
            // 
            // btnCancel
            // 
            this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            resources.ApplyResources(this.btnCancel, "btnCancel");
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
            // 
            // btnApply
            // 
            resources.ApplyResources(this.btnApply, "btnApply");
            this.btnApply.Name = "btnApply";
            this.btnApply.Click += new System.EventHandler(this.btnApply_Click);
            // 
            // btnOK
            // 
            resources.ApplyResources(this.btnOK, "btnOK");
            this.btnOK.Name = "btnOK";
            this.btnOK.Click += new System.EventHandler(this.btnOK_Click);
            // 
            // cboSelMethod
            // 
            this.cboSelMethod.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            resources.ApplyResources(this.cboSelMethod, "cboSelMethod");
            this.cboSelMethod.Name = "cboSelMethod";
            // 
            // lblSelMethod
            // 
            resources.ApplyResources(this.lblSelMethod, "lblSelMethod");
            this.lblSelMethod.Name = "lblSelMethod";
            // 
            // cboStartTime2
            // 
            resources.ApplyResources(this.cboStartTime2, "cboStartTime2");
            this.cboStartTime2.Format = System.Windows.Forms.DateTimePickerFormat.Custom;
            this.cboStartTime2.Name = "cboStartTime2";
            this.cboStartTime2.ShowUpDown = true;
            this.cboStartTime2.Value = new System.DateTime(2004, 11, 19, 13, 8, 50, 559);
            // 
            // cboFinishTime2
            // 
            resources.ApplyResources(this.cboFinishTime2, "cboFinishTime2");
            this.cboFinishTime2.Format = System.Windows.Forms.DateTimePickerFormat.Custom;
            this.cboFinishTime2.Name = "cboFinishTime2";
            this.cboFinishTime2.ShowUpDown = true;
            this.cboFinishTime2.Value = new System.DateTime(2004, 11, 19, 13, 8, 50, 559);
            // 
            // tabControl
            // 
            this.tabControl.Controls.Add(this.tabPageSelection);
            this.tabControl.Controls.Add(this.tabPageFields);
            resources.ApplyResources(this.tabControl, "tabControl");
            this.tabControl.Name = "tabControl";
            this.tabControl.SelectedIndex = 0;
            // 
            // tabPageSelection
            // 
            this.tabPageSelection.Controls.Add(this.grpByDate);
            this.tabPageSelection.Controls.Add(this.grpByTime);
            this.tabPageSelection.Controls.Add(this.grpByWeek);
            resources.ApplyResources(this.tabPageSelection, "tabPageSelection");
            this.tabPageSelection.Name = "tabPageSelection";
            // 
            // grpByDate
            // 
            this.grpByDate.Controls.Add(this.timeEntryByDate);
            this.grpByDate.Controls.Add(this.chkByDate);
            this.grpByDate.Controls.Add(this.dtpFinishDate);
            this.grpByDate.Controls.Add(this.dtpStartDate);
            this.grpByDate.Controls.Add(this.lblFinishDate);
            this.grpByDate.Controls.Add(this.lblStartDate);
            this.grpByDate.Controls.Add(this.chkRangeDate);
            this.grpByDate.Controls.Add(this.chkTimes);
            resources.ApplyResources(this.grpByDate, "grpByDate");
            this.grpByDate.Name = "grpByDate";
            this.grpByDate.TabStop = false;
            // 
            // timeEntryByDate
            // 
            this.timeEntryByDate.FinishTimeText = "16:28";
            resources.ApplyResources(this.timeEntryByDate, "timeEntryByDate");
            this.timeEntryByDate.Name = "timeEntryByDate";
            this.timeEntryByDate.StartTimeText = "16:28";
            // 
            // chkByDate
            // 
            resources.ApplyResources(this.chkByDate, "chkByDate");
            this.chkByDate.Name = "chkByDate";
            this.chkByDate.CheckedChanged += new System.EventHandler(this.chkByDate_CheckedChanged);
            // 
            // dtpFinishDate
            // 
            resources.ApplyResources(this.dtpFinishDate, "dtpFinishDate");
            this.dtpFinishDate.Name = "dtpFinishDate";
            this.dtpFinishDate.Value = new System.DateTime(2004, 11, 19, 13, 1, 34, 492);
            // 
            // dtpStartDate
            // 
            resources.ApplyResources(this.dtpStartDate, "dtpStartDate");
            this.dtpStartDate.Name = "dtpStartDate";
            this.dtpStartDate.Value = new System.DateTime(2004, 11, 19, 13, 8, 50, 621);
            // 
            // lblFinishDate
            // 
            resources.ApplyResources(this.lblFinishDate, "lblFinishDate");
            this.lblFinishDate.Name = "lblFinishDate";
            // 
            // lblStartDate
            // 
            resources.ApplyResources(this.lblStartDate, "lblStartDate");
            this.lblStartDate.Name = "lblStartDate";
            // 
            // chkRangeDate
            // 
            resources.ApplyResources(this.chkRangeDate, "chkRangeDate");
            this.chkRangeDate.Name = "chkRangeDate";
            this.chkRangeDate.CheckedChanged += new System.EventHandler(this.chkRangeDate_CheckedChanged);
            // 
            // chkTimes
            // 
            resources.ApplyResources(this.chkTimes, "chkTimes");
            this.chkTimes.Name = "chkTimes";
            this.chkTimes.CheckedChanged += new System.EventHandler(this.chkTimes_CheckedChanged);
            // 
            // grpByTime
            // 
            this.grpByTime.Controls.Add(this.timeEntryTimeOfDay);
            this.grpByTime.Controls.Add(this.chkByTime);
            resources.ApplyResources(this.grpByTime, "grpByTime");
            this.grpByTime.Name = "grpByTime";
            this.grpByTime.TabStop = false;
            // 
            // timeEntryTimeOfDay
            // 
            this.timeEntryTimeOfDay.FinishTimeText = "16:28";
            resources.ApplyResources(this.timeEntryTimeOfDay, "timeEntryTimeOfDay");
            this.timeEntryTimeOfDay.Name = "timeEntryTimeOfDay";
            this.timeEntryTimeOfDay.StartTimeText = "16:28";
            // 
            // chkByTime
            // 
            resources.ApplyResources(this.chkByTime, "chkByTime");
            this.chkByTime.Name = "chkByTime";
            this.chkByTime.CheckedChanged += new System.EventHandler(this.chkByTime_CheckedChanged);
            // 
            // grpByWeek
            // 
            this.grpByWeek.Controls.Add(this.selectByDayOfTheWeek);
            this.grpByWeek.Controls.Add(this.chkByWeek);
            resources.ApplyResources(this.grpByWeek, "grpByWeek");
            this.grpByWeek.Name = "grpByWeek";
            this.grpByWeek.TabStop = false;
            // 
            // selectByDayOfTheWeek
            // 
            resources.ApplyResources(this.selectByDayOfTheWeek, "selectByDayOfTheWeek");
            this.selectByDayOfTheWeek.Name = "selectByDayOfTheWeek";
            // 
            // chkByWeek
            // 
            resources.ApplyResources(this.chkByWeek, "chkByWeek");
            this.chkByWeek.Name = "chkByWeek";
            this.chkByWeek.CheckedChanged += new System.EventHandler(this.chkByWeek_CheckedChanged);
            // 
            // tabPageFields
            // 
            this.tabPageFields.Controls.Add(this.grpRecordedAs);
            this.tabPageFields.Controls.Add(this.grpFields);
            this.tabPageFields.Controls.Add(this.grpStoredAs);
            resources.ApplyResources(this.tabPageFields, "tabPageFields");
            this.tabPageFields.Name = "tabPageFields";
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
            // grpFields
            // 
            this.grpFields.Controls.Add(this.cboToDateFld);
            this.grpFields.Controls.Add(this.lblToDateFld);
            this.grpFields.Controls.Add(this.cboFromDateFld);
            this.grpFields.Controls.Add(this.lblFromDateFld);
            this.grpFields.Controls.Add(this.cboFromTimeFld);
            this.grpFields.Controls.Add(this.lblFromTimeFld);
            this.grpFields.Controls.Add(this.cboToTimeFld);
            this.grpFields.Controls.Add(this.lblToTimeFld);
            resources.ApplyResources(this.grpFields, "grpFields");
            this.grpFields.Name = "grpFields";
            this.grpFields.TabStop = false;
            // 
            // cboToDateFld
            // 
            this.cboToDateFld.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            resources.ApplyResources(this.cboToDateFld, "cboToDateFld");
            this.cboToDateFld.Name = "cboToDateFld";
            this.cboToDateFld.Sorted = true;
            this.cboToDateFld.SelectedIndexChanged += new System.EventHandler(this.cboToDateFld_SelectedIndexChanged);
            // 
            // lblToDateFld
            // 
            resources.ApplyResources(this.lblToDateFld, "lblToDateFld");
            this.lblToDateFld.Name = "lblToDateFld";
            // 
            // cboFromDateFld
            // 
            this.cboFromDateFld.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            resources.ApplyResources(this.cboFromDateFld, "cboFromDateFld");
            this.cboFromDateFld.Name = "cboFromDateFld";
            this.cboFromDateFld.Sorted = true;
            this.cboFromDateFld.SelectedIndexChanged += new System.EventHandler(this.cboFromDateFld_SelectedIndexChanged);
            // 
            // lblFromDateFld
            // 
            resources.ApplyResources(this.lblFromDateFld, "lblFromDateFld");
            this.lblFromDateFld.Name = "lblFromDateFld";
            // 
            // cboFromTimeFld
            // 
            this.cboFromTimeFld.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            resources.ApplyResources(this.cboFromTimeFld, "cboFromTimeFld");
            this.cboFromTimeFld.Name = "cboFromTimeFld";
            this.cboFromTimeFld.Sorted = true;
            this.cboFromTimeFld.SelectedIndexChanged += new System.EventHandler(this.cboFromTimeFld_SelectedIndexChanged);
            // 
            // lblFromTimeFld
            // 
            resources.ApplyResources(this.lblFromTimeFld, "lblFromTimeFld");
            this.lblFromTimeFld.Name = "lblFromTimeFld";
            // 
            // cboToTimeFld
            // 
            this.cboToTimeFld.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            resources.ApplyResources(this.cboToTimeFld, "cboToTimeFld");
            this.cboToTimeFld.Name = "cboToTimeFld";
            this.cboToTimeFld.Sorted = true;
            this.cboToTimeFld.SelectedIndexChanged += new System.EventHandler(this.cboToTimeFld_SelectedIndexChanged);
            // 
            // lblToTimeFld
            // 
            resources.ApplyResources(this.lblToTimeFld, "lblToTimeFld");
            this.lblToTimeFld.Name = "lblToTimeFld";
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
            // panel1
            // 
            this.panel1.Controls.Add(this.picBranding);
            this.panel1.Controls.Add(this.btnOK);
            this.panel1.Controls.Add(this.cboSelMethod);
            this.panel1.Controls.Add(this.lblSelMethod);
            this.panel1.Controls.Add(this.tabControl);
            this.panel1.Controls.Add(this.cboLayer);
            this.panel1.Controls.Add(this.lblLayer);
            this.panel1.Controls.Add(this.btnShowHelp);
            this.panel1.Controls.Add(this.btnCancel);
            this.panel1.Controls.Add(this.btnApply);
            resources.ApplyResources(this.panel1, "panel1");
            this.panel1.Name = "panel1";
            // 
            // picBranding
            // 
            this.picBranding.BackColor = System.Drawing.SystemColors.Control;
            resources.ApplyResources(this.picBranding, "picBranding");
            this.picBranding.Name = "picBranding";
            this.picBranding.TabStop = false;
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
            // frmCASelectDate
            // 
            resources.ApplyResources(this, "$this");
            this.Controls.Add(this.axWebBrowser);
            this.Controls.Add(this.splitter1);
            this.Controls.Add(this.panel1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "frmCASelectDate";
            this.ShowInTaskbar = false;
            this.Load += new System.EventHandler(this.frmCASelectDate_Load);
            this.VisibleChanged += new System.EventHandler(this.frmCASelectDate_VisibleChanged);
            this.tabControl.ResumeLayout(false);
            this.tabPageSelection.ResumeLayout(false);
            this.grpByDate.ResumeLayout(false);
            this.grpByTime.ResumeLayout(false);
            this.grpByWeek.ResumeLayout(false);
            this.tabPageFields.ResumeLayout(false);
            this.grpRecordedAs.ResumeLayout(false);
            this.grpFields.ResumeLayout(false);
            this.grpStoredAs.ResumeLayout(false);
            this.panel1.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.picBranding)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.axWebBrowser)).EndInit();
            this.ResumeLayout(false);

		}
		#endregion 
 
        #region Events  
        /// <summary>
        /// Gets called when something in the frmConfig is changed
        /// </summary>
        private void frmConfig_ConfigurationChanged()
        {
            // Reloads settings and remembers the current layer name, because the combo is about to
            // be refilled.
            m_AppSettings.LoadAppSettings();
            string m_layer = this.cboLayer.Text;
            // Reapplies the radio defaults and sort flags. Setting Sorted to true reorders
            // existing items, but setting it to false leaves the current order.
            this.LoadApplidationSettings(m_AppSettings);

            // After the refill, the previous layer is selected again by matching its display text.
            // If no item matches, the loop leaves the combo as the refill left it.
            CAUtility.PopulateComboWithFLayers(cboLayer, m_app, ESRI.ArcGIS.Geometry.esriGeometryType.esriGeometryAny, false);
            for (int i = 0; i <= this.cboLayer.Items.Count - 1; i++)
            {
                if (cboLayer.Items[i].ToString() == m_layer)
                {
                    cboLayer.SelectedIndex = i;
                    break;
                }
            }

            // Re-runs the sync handlers because the radio states may have changed with the new
            // settings.
            this.chkRangeDate_CheckedChanged(null, null);
            this.chkTimes_CheckedChanged(null, null);
            this.radFields_CheckedChanged(null, null);
            EnableApplyOK();
        }

        /// <summary>
        /// Load Application Settings from the registry
        /// </summary>
        /// <param name="appSettings"> CAApplicationSettings Object</param>
        private void LoadApplidationSettings(CAApplicationSettings appSettings)
        {
            // DateFormatStamp true means a single date field (radSingleDate); false means start
            // and end fields (radStartEnd).
            if (appSettings.DateFormatStamp)
            {
                this.radSingleDate.Checked = true;
            }
            else
            {
                this.radStartEnd.Checked = true;
            }
            // DateRecordingSingle true means one date/time field per event; false means separate
            // date and time fields.
            if (appSettings.DateRecordingSingle)
            {
                this.radSingleEvent.Checked = true;
            }
            else
            {
                this.radSepDateTime.Checked = true;
            }

            // Sort order for the layer and field combos comes from settings, overriding the Sorted
            // = true set by the designer on the field combos.
            this.cboLayer.Sorted = m_AppSettings.LayerAlphaOrder;
            this.cboFromDateFld.Sorted = m_AppSettings.FieldAlphaOrder;
            this.cboToDateFld.Sorted = m_AppSettings.FieldAlphaOrder;
            this.cboFromTimeFld.Sorted = m_AppSettings.FieldAlphaOrder;
            this.cboToTimeFld.Sorted = m_AppSettings.FieldAlphaOrder;
        }

        /// <summary>
        /// When unchecked, the search covers a single day: the finish date is disabled,
        /// SetupSearchConditions copies the start date into the end date, and the start label
        /// switches to its alternate resource text.
        /// </summary>
        private void chkRangeDate_CheckedChanged(object sender, System.EventArgs e)
        {
            if (this.chkRangeDate.Checked)
            {
                this.lblFinishDate.Enabled = true;
                this.dtpFinishDate.Enabled = true;
                this.lblStartDate.Text = (string)_resourceManager.GetResource(c_resources, "lblStartDate");
            }
            else
            {
                this.lblFinishDate.Enabled = false;
                this.dtpFinishDate.Enabled = false;
                this.lblStartDate.Text = (string)_resourceManager.GetResource(c_resources, "lblStartDateAlt");
            }
            EnableApplyOK();
        }

        /// <summary>
        /// The tooltip shows the selected field name in full, which helps when the combo is too
        /// narrow. The same pattern repeats for the other three field combos.
        /// </summary>
        private void cboFromDateFld_SelectedIndexChanged(object sender, System.EventArgs e)
        {
            EnableApplyOK();
            this.toolTip.SetToolTip(this.cboFromDateFld, this.cboFromDateFld.Text);
        }

        private void cboFromTimeFld_SelectedIndexChanged(object sender, System.EventArgs e)
        {
            EnableApplyOK();
            this.toolTip.SetToolTip(this.cboFromTimeFld, this.cboFromTimeFld.Text);
        }

        private void cboToDateFld_SelectedIndexChanged(object sender, System.EventArgs e)
        {
            EnableApplyOK();
            this.toolTip.SetToolTip(this.cboToDateFld, this.cboToDateFld.Text);
        }

        private void cboToTimeFld_SelectedIndexChanged(object sender, System.EventArgs e)
        {
            EnableApplyOK();
            this.toolTip.SetToolTip(this.cboToTimeFld, this.cboToTimeFld.Text);
        }

        /// <summary>
        /// Re-attaches the form to ArcMap's window each time it is shown. On hide it also sends
        /// keyboard focus back to ArcMap's window.
        /// </summary>
        private void frmCASelectDate_VisibleChanged(object sender, EventArgs e)
        {
            // To allow the form to be top most on the app
            if (this.Visible == true)
            {
                ArcMaphWnd = SetWindowLongA(this.Handle.ToInt32(), -8, m_app.hWnd); ;
            }
            else
            {
                SetWindowLongA(this.Handle.ToInt32(), -8, m_app.hWnd);
                SetFocus(m_app.hWnd);
            }
        }

        /// <summary>
        /// Runs after the designer resources have set sizes, so the values stored here are the
        /// compact, help-hidden size and the collapsed group heights.
        /// </summary>
        private void frmCASelectDate_Load(object sender, EventArgs e)
        {
            // Store the width/height of the form hide the pulldown inf
            this.m_formSizeHeight = this.Height;
            this.m_formSizeWidth = this.Width;
            this.m_byDateHeight = this.grpByDate.Height;
            this.m_byTimeHeight = this.grpByTime.Height;
            this.m_byDayHeight = this.grpByWeek.Height;

            // Selecting a default layer fires cboLayer_SelectedIndexChanged, which fills and
            // defaults the field combos.
            CAUtility.SetDefaultComboSelection(ref cboLayer, m_AppSettings.DefaultLayers);
        }


        /// <summary>
        /// Disables all optional field combos, then enables them by mode. The from-date combo is
        /// never disabled here. Single date and single event: from date only. Start/end and single
        /// event: adds from time. Separate and single date: adds to date. Separate and start/end:
        /// all four.
        /// </summary>
        private void radFields_CheckedChanged(object sender, System.EventArgs e)
        {
            this.lblFromTimeFld.Enabled = false;
            this.lblToTimeFld.Enabled = false;
            this.cboFromTimeFld.Enabled = false;
            this.cboToTimeFld.Enabled = false;
            this.lblToDateFld.Enabled = false;
            this.cboToDateFld.Enabled = false;

            // Each radio pair always has one member checked, so exactly one of the four
            // combinations applies. The single date plus single event case falls through with
            // nothing extra enabled.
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
            this.EnableApplyOK();
        }

        /// <summary>
        /// Expanding grows the group by the gap between the checkbox bottom and the time entry
        /// bottom. Example: height 40, checkbox top 16 and height 20 (bottom 36), entry top 40 and
        /// height 60 (bottom 100), so the new height is 40 − 36 + 100 = 104.
        /// </summary>
        private void chkByDate_CheckedChanged(object sender, System.EventArgs e)
        {
            if (this.chkByDate.Checked)
            {
                this.grpByDate.Height = this.grpByDate.Height - this.chkByDate.Top - this.chkByDate.Height + this.timeEntryByDate.Top + this.timeEntryByDate.Height;
            }
            else
            {
                this.grpByDate.Height = this.m_byDateHeight;
            }
            // The groups are laid out by hand, so the time and weekday groups are re-stacked
            // directly under the date group after every resize.
            this.grpByTime.Top = grpByDate.Top + grpByDate.Height;
            this.grpByWeek.Top = grpByTime.Top + grpByTime.Height;
            this.EnableApplyOK();
        }

        /// <summary>
        /// Same expand rule as the date group, using the time-of-day entry as the bottom edge. The
        /// weekday group is then re-stacked below.
        /// </summary>
        private void chkByTime_CheckedChanged(object sender, System.EventArgs e)
        {
            if (this.chkByTime.Checked)
            {
                this.grpByTime.Height = this.grpByTime.Height - this.chkByTime.Top - this.chkByTime.Height + this.timeEntryTimeOfDay.Top + this.timeEntryTimeOfDay.Height;
            }
            else
            {
                this.grpByTime.Height = this.m_byTimeHeight;
            }

            this.grpByTime.Top = this.grpByDate.Top + this.grpByDate.Height;
            this.grpByWeek.Top = this.grpByTime.Top + this.grpByTime.Height;
            this.EnableApplyOK();
        }

        /// <summary>
        /// The weekday group is the last one, so resizing it moves nothing else.
        /// </summary>
        private void chkByWeek_CheckedChanged(object sender, System.EventArgs e)
        {
            if (this.chkByWeek.Checked)
            {
                this.grpByWeek.Height = this.grpByWeek.Height - this.chkByWeek.Top - this.chkByWeek.Height + this.selectByDayOfTheWeek.Top + this.selectByDayOfTheWeek.Height;
            }
            else
            {
                this.grpByWeek.Height = this.m_byDayHeight;
            }
            this.EnableApplyOK();
        }

        /// <summary>
        /// The time range inside the date group only takes part when chkTimes is checked.
        /// SetupSearchConditions reads the same checkbox.
        /// </summary>
        private void chkTimes_CheckedChanged(object sender, EventArgs e)
        {
            if (this.chkTimes.Checked)
            {
                this.timeEntryByDate.Enabled = true;
            }
            else
            {
                this.timeEntryByDate.Enabled = false;
            }
            this.EnableApplyOK();
        }

        /// <summary>
        /// Help visibility is kept only in the button caption, found by comparing it with the
        /// ShowHelp resource. The caption must always hold one of the two resource strings.
        /// </summary>
        private void btnShowHelp_Click(object sender, EventArgs e)
        {

            if (this.btnShowHelp.Text == (string)_resourceManager.GetResource("CrimeAnalyst", "ShowHelp"))
            {
                this.btnShowHelp.Text = (string)_resourceManager.GetResource("CrimeAnalyst", "HideHelp");
                this.axWebBrowser.Visible = true;
                // Widens the form by 328 for the browser and makes it resizable. The hide branch
                // restores the saved size and the fixed border.
                this.Width = this.Width + 328;
                this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.Sizable;
                this.ShowHelp(true);
            }
            else
            {
                this.btnShowHelp.Text = (string)_resourceManager.GetResource("CrimeAnalyst", "ShowHelp");
                this.axWebBrowser.Visible = false;
                this.Width = this.m_formSizeWidth;
                this.Height = this.m_formSizeHeight;
                this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
                this.ShowHelp(false);
            }
        }

        /// <summary>
        /// Closes the help pane first, so the form reopens at its compact size.
        /// </summary>
        private void btnCancel_Click(object sender, System.EventArgs e)
        {
            if (this.axWebBrowser.Visible)
            {
                this.btnShowHelp_Click(null, null);
            }
  
            this.Hide();
        }
        
        /// <summary>
        /// The form hides even when MakeSelection reports an error or stops on an invalid date
        /// range.
        /// </summary>
        private void btnOK_Click(object sender, System.EventArgs e)
        {
            this.MakeSelection();
            if (this.axWebBrowser.Visible)
            {
                this.btnShowHelp_Click(null, null);
            }

            this.Hide();
        }

        private void btnApply_Click(object sender, System.EventArgs e)
        {
            MakeSelection();
        }

        /// <summary>
        /// Refills all four field combos from the chosen layer and picks the configured default
        /// fields. An empty layer text skips the refill but still refreshes the buttons and
        /// tooltip.
        /// </summary>
        private void cboLayer_SelectedIndexChanged(object sender, System.EventArgs e)
        {
            IFeatureLayer pLayer;
            ITableFields pFieldsContainer;

            try
            {
                //Must be a layer selected
                if (this.cboLayer.Text != "")
                {
                    // Looks up the layer by the display name shown in the combo. The cast to a
                    // feature layer throws if a different layer type is returned, and the catch
                    // reports it.
                    pLayer = (IFeatureLayer)CAUtility.ReturnLayerFromMap(this.cboLayer.Text, ref m_app);
                    this.cboFromDateFld.Items.Clear();
                    this.cboToDateFld.Items.Clear();
                    this.cboFromTimeFld.Items.Clear();
                    this.cboToTimeFld.Items.Clear();
                    // All four combos are cleared before refilling, so fields from a previously
                    // chosen layer never remain.
                    pFieldsContainer = (ITableFields)pLayer; // Explicit Cast

                    //Get vaid date time fields
                    for (int i = 0; i <= pFieldsContainer.FieldCount - 1; i++)
                    {
                        // Both date and string fields are offered, but SetupSearchConditions flags
                        // only true date fields as date typed.
                        if (pFieldsContainer.get_Field(i).Type == esriFieldType.esriFieldTypeDate | pFieldsContainer.get_Field(i).Type == esriFieldType.esriFieldTypeString)
                        {
                            this.cboFromDateFld.Items.Add(pFieldsContainer.get_Field(i).Name);
                            this.cboToDateFld.Items.Add(pFieldsContainer.get_Field(i).Name);
                            this.cboFromTimeFld.Items.Add(pFieldsContainer.get_Field(i).Name);
                            this.cboToTimeFld.Items.Add(pFieldsContainer.get_Field(i).Name);
                        }
                    }

                    //Set the combo defaults
                    int fromDatePos = CAUtility.ReturnNamedField(this.cboFromDateFld.Items, m_AppSettings.DefaultFromDateFields);
                    // ReturnNamedField returns -1 when no configured default name is in the list.
                    // The first item is then used, if there is one.
                    int toDatePos = CAUtility.ReturnNamedField(this.cboToDateFld.Items, m_AppSettings.DefaultToDateFields);
                    int fromTimePos = CAUtility.ReturnNamedField(this.cboFromTimeFld.Items, m_AppSettings.DefaultFromTimeFields);
                    int toTimePos = CAUtility.ReturnNamedField(this.cboToTimeFld.Items, m_AppSettings.DefaultToTimeFields);

                    if (fromDatePos == -1)
                    {
                        if (this.cboFromDateFld.Items.Count > 0)
                        {
                            this.cboFromDateFld.SelectedIndex = 0;
                        }
                    }
                    else
                    {
                        this.cboFromDateFld.SelectedIndex = fromDatePos;
                    }

                    if (toDatePos == -1)
                    {
                        if (this.cboToDateFld.Items.Count > 0)
                        {
                            this.cboToDateFld.SelectedIndex = 0;
                        }
                    }
                    else
                    {
                        this.cboToDateFld.SelectedIndex = toDatePos;
                    }

                    if (fromTimePos == -1)
                    {
                        if (this.cboFromTimeFld.Items.Count > 0)
                        {
                            this.cboFromTimeFld.SelectedIndex = 0;
                        }
                    }
                    else
                    {
                        this.cboFromTimeFld.SelectedIndex = fromTimePos;
                    }

                    if (fromTimePos == -1)
                    {
                        if (this.cboFromTimeFld.Items.Count > 0)
                        {
                            this.cboFromTimeFld.SelectedIndex = 0;
                        }
                    }
                    else
                    {
                        this.cboFromTimeFld.SelectedIndex = fromTimePos;
                    }

                    if (toTimePos == -1)
                    {
                        if (this.cboToTimeFld.Items.Count > 0)
                        {
                            this.cboToTimeFld.SelectedIndex = 0;
                        }
                    }
                    else
                    {
                        this.cboToTimeFld.SelectedIndex = toTimePos;
                    }

                    //Size of the combos

                    CAUtility.SetDropDownSize(ref cboFromDateFld);
                    // Each drop-down is sized after the combos are filled, so it fits the new
                    // field names.
                    CAUtility.SetDropDownSize(ref cboToDateFld);
                    CAUtility.SetDropDownSize(ref cboFromTimeFld);
                    CAUtility.SetDropDownSize(ref cboToTimeFld);
                }
                // Runs whether or not a layer was chosen, so the buttons always match the new
                // state.
                EnableApplyOK();
                this.toolTip.SetToolTip(this.cboLayer, this.cboLayer.Text);
 
            }
            catch (Exception ex)
            {
                System.Windows.Forms.MessageBox.Show(
                    (string)(object)_resourceManager.GetResource("CrimeAnalyst", "ErrorMessage") + 
                    " " +
                    (string)(object)_resourceManager.GetResource("CrimeAnalyst", "ShortTitle") +
                    ".\n" + ex,
                    (string)(object)_resourceManager.GetResource("CrimeAnalyst", "ShortTitle"));
            }
            finally
            {
                // Drops the COM references even when the lookup threw.
                pLayer = null;
                pFieldsContainer = null;
            }

        }
        #endregion

        #region Functions

        /// <summary>
        /// Show the help page relative to the form
        /// </summary>
        /// <param name="showHelp"> Wether or not to show the help page</param>
        private void ShowHelp(bool showHelp)
        {
            // One null object is passed for all of Navigate's optional by-ref arguments.
            object o1 = null;
            if (showHelp)
            {
                this.axWebBrowser.Navigate(CAUtility.GetPanelHelpPage(c_resources), ref o1, ref o1, ref o1, ref o1);
            }
            else
            {
                // Navigates to an empty address when help closes, so the hidden browser no longer
                // holds the help page.
                this.axWebBrowser.Navigate("", ref o1, ref o1, ref o1, ref o1);
            }
        }

        /// <summary>
        /// Adds the selection methods to the combo
        /// </summary>
        private void AddSelectionMethods()
        {
            // MakeSelection compares the chosen text with these same resource strings, so each
            // item's text must match its resource exactly. Index 0, the new-selection method, is
            // the default.
            this.cboSelMethod.Items.Clear();

            this.cboSelMethod.Items.AddRange(new object[] 
            {
                (string)_resourceManager.GetResource("CrimeAnalyst", "DateSelect_SelMethodNew"),
                (string)_resourceManager.GetResource("CrimeAnalyst", "DateSelect_SelMethodAdd"),
                (string)_resourceManager.GetResource("CrimeAnalyst", "DateSelect_SelMethodRem"),
                (string)_resourceManager.GetResource("CrimeAnalyst", "DateSelect_SelMethodAnd")});

            this.cboSelMethod.SelectedIndex = 0;
        }

        /// <summary>
        ///Make the seletion on the map.
        /// </summary>
        private void MakeSelection()
        {
            // Builds an empty selection set on the layer's table, lets DateTimeSelection add
            // matching rows from a display-table cursor, combines the result with the current
            // selection, then redraws.
            IMxDocument pMxDoc = null;
            IActiveView pActiveView = null;
            ICursor pCursor = null;
            IFeatureLayer pLayer;
            ITableFields pFields;
            ISelectionSet pSelSet, pSelSetNew, pSelSetLayer;
            IDisplayTable pdisplayTable;
            IFeatureSelection pFSelect;
            IQueryFilter pQueryFilter;
            DateFieldIndexes dateFieldIndexes;
            DateFieldTypes dateFieldTypes;
            DateSearchParameters searchParams;
            DateSearchValues searchValues;
            DateTimeSelection dateTime;
            bool validQuery = false;
            IMouseCursor pMouseCursor = new MouseCursorClass();

            try
            {
                // Wait Cursor
                pMouseCursor.SetCursor(2);
                // Get the current view
                pMxDoc = (IMxDocument)m_app.Document;
                // The active view is kept so the selection layer can be redrawn before and after
                // the change.
                pActiveView = pMxDoc.ActiveView;

                // Get the user selected layer
                pLayer = (IFeatureLayer)CAUtility.ReturnLayerFromMap(this.cboLayer.Text, ref m_app);

                // We are searching on the display table so to get all fields
                pdisplayTable = (IDisplayTable)pLayer;

                // Cursor to search the dispaly table
                pCursor = pdisplayTable.SearchDisplayTable(null, true);

                // The featur Selection
                pFSelect = (IFeatureSelection)pLayer;

                // Recover the selection set
                pSelSetLayer = pFSelect.SelectionSet;

                // Create a query that will satify no searches, this means that no features will be selcted
                pQueryFilter = new QueryFilterClass();
                // No row can match this OID condition, so the call returns an empty ID set on the
                // same table as the layer's selection, ready to be filled and combined.
                pQueryFilter.WhereClause = String.Format("{0} = -1", pSelSetLayer.Target.OIDFieldName);
                pSelSet = pSelSetLayer.Select(pQueryFilter, esriSelectionType.esriSelectionTypeIDSet,
                                      esriSelectionOption.esriSelectionOptionEmpty, null);

                //get the fields Collection
                pFields = (ITableFields)pLayer;

                // A false result means a message has already been shown. Returning inside try
                // still runs the finally block, which resets the cursor.
                validQuery = this.SetupSearchConditions(pFields, out dateFieldIndexes, out dateFieldTypes, out searchParams, out searchValues);
                if (!validQuery)
                {
                    return;
                }

                dateTime = new DateTimeSelection(m_AppSettings);
                // The empty set is passed by ref and comes back holding the matching rows.
                dateTime.GetSelectionDateTime(pCursor, ref pSelSet, dateFieldTypes, dateFieldIndexes, searchParams, searchValues);

                //combine selections
                if (this.cboSelMethod.Text == (string)_resourceManager.GetResource("CrimeAnalyst", "DateSelect_SelMethodAdd"))
                {
                    // Add gives the union and New replaces the selection outright. And keeps only
                    // rows found in both. Any other text, which here is the remove method, takes
                    // the difference.
                    pSelSetLayer.Combine(pSelSet, esriSetOperation.esriSetUnion, out pSelSetNew);
                }
                else if (this.cboSelMethod.Text == (string)_resourceManager.GetResource("CrimeAnalyst", "DateSelect_SelMethodNew"))
                {
                    pSelSetNew = pSelSet;
                }
                else if (this.cboSelMethod.Text == (string)_resourceManager.GetResource("CrimeAnalyst", "DateSelect_SelMethodAnd"))
                {
                    pSelSetLayer.Combine(pSelSet, esriSetOperation.esriSetIntersection, out pSelSetNew);
                }
                else
                {
                    pSelSetLayer.Combine(pSelSet, esriSetOperation.esriSetDifference, out pSelSetNew);
                }

                //partial refresh of selected features
                pActiveView.PartialRefresh(esriViewDrawPhase.esriViewGeoSelection, null, null);
                // The first refresh clears the old selection drawing. Assigning the set and
                // calling SelectionChanged then notifies listeners before the second refresh draws
                // the new one.
                pFSelect.SelectionSet = pSelSetNew;
                pFSelect.SelectionChanged();
                pActiveView.PartialRefresh(esriViewDrawPhase.esriViewGeoSelection, null, null);
                // Updates the table of contents, which can show selection counts.
                pMxDoc.UpdateContents();
            }
            catch (CACoreException ex)
            {
                // Exceptions from the core and tools libraries show only their message. Any other
                // exception shows its full text.
                System.Windows.Forms.MessageBox.Show(ex.Message, (string)_resourceManager.GetResource("CrimeAnalyst", "ShortTitle"));
            }
            catch (CAToolsException ex)
            {
                System.Windows.Forms.MessageBox.Show(ex.Message, (string)_resourceManager.GetResource("CrimeAnalyst", "ShortTitle"));
            }
            catch (Exception ex)
            {
                pMouseCursor.SetCursor(0);
                System.Windows.Forms.MessageBox.Show(
                    (string)_resourceManager.GetResource("CrimeAnalyst", "ErrorMessage") +
                    " " +
                    (string)_resourceManager.GetResource("CrimeAnalyst", "ShortTitle") +
                    ".\n" + ex,
                    (string)_resourceManager.GetResource("CrimeAnalyst", "ShortTitle"));
            }
            finally
            {
                pMxDoc = null;
                pActiveView = null;
                pLayer = null;
                pdisplayTable = null;
                pFields = null;
                pCursor = null;
                pSelSet = null;
                pSelSetNew = null;
                pSelSetLayer = null;
                pdisplayTable = null;
                pFSelect = null;
                pMouseCursor.SetCursor(0);
                pMouseCursor = null;
            }
        }

        /// <summary>
        /// Sets up the search conditions based on the parameters from the user
        /// </summary>
        /// <param name="fields"> The ITableFields Interface</param>
        /// <param name="dateFieldIndexes"> A struct containing the field indices </param>
        /// <param name="dateFieldTypes"> A struct containing the field types </param>
        /// <param name="searchParams"> A struct containing the search parameters </param>
        /// <param name="searchValues"> A struct containing the search values </param>
        /// <returns>bool</returns>
        /// <remarks>
        /// NOTE additional 24 hours is added i.e. Jan 15 00:00 -> Jan 15 00:00 + 1 day
        /// = Jan 15 00:00 -> Jan 16 00:00
        /// </remarks> 
        private bool SetupSearchConditions(ITableFields fields, out DateFieldIndexes dateFieldIndexes, out DateFieldTypes dateFieldTypes, 
            out DateSearchParameters searchParams, out DateSearchValues searchValues)
        {
            // Fills the four out structures from the controls. It returns false only when a date
            // range has its start after its finish.
            bool searchDaysExist = false;
            dateFieldIndexes = new DateFieldIndexes();
            dateFieldTypes = new DateFieldTypes();
            searchParams = new DateSearchParameters();
            searchValues = new DateSearchValues();

            dateFieldTypes.dateFieldFD = false;
            dateFieldTypes.dateFieldTD = false;
            dateFieldTypes.dateFieldFT = false;
            dateFieldTypes.dateFieldTT = false;

            // An index of -1 means no field. Fields whose combos are disabled keep -1.
            dateFieldIndexes.fromTimeFieldInd = -1;
            dateFieldIndexes.toTimeFieldInd = -1;
            dateFieldIndexes.toDateFieldInd = -1;

            // The from-date field is always resolved, because its combo is never disabled.
            dateFieldIndexes.fromDateFieldInd = CAUtility.FindFieldByAlias(fields, this.cboFromDateFld.Text);
            if (this.cboToDateFld.Enabled)
            {
                dateFieldIndexes.toDateFieldInd = CAUtility.FindFieldByAlias(fields, this.cboToDateFld.Text);
            }
            else
            {
                dateFieldIndexes.toDateFieldInd = -1;
            }

            //date fields can only be dates at this moment, hence the possible errors
            if (dateFieldIndexes.fromDateFieldInd != -1 && fields.get_Field(dateFieldIndexes.fromDateFieldInd).Type == esriFieldType.esriFieldTypeDate)
            {
                dateFieldTypes.dateFieldFD = true;
            }
            if (dateFieldIndexes.toDateFieldInd != -1 && fields.get_Field(dateFieldIndexes.toDateFieldInd).Type == esriFieldType.esriFieldTypeDate)
            {
                dateFieldTypes.dateFieldTD = true;
            }

            //time fields can only be dates or short days (converted to date) at this moment, hence the possible errors
            if (this.cboFromTimeFld.Enabled)
            {
                dateFieldIndexes.fromTimeFieldInd = CAUtility.FindFieldByAlias(fields, this.cboFromTimeFld.Text);
            }
            else
            {
                dateFieldIndexes.fromTimeFieldInd = -1;
            }
            if (this.cboToTimeFld.Enabled)
            {
                dateFieldIndexes.toTimeFieldInd = CAUtility.FindFieldByAlias(fields, this.cboToTimeFld.Text);
            }
            else
            {
                dateFieldIndexes.toTimeFieldInd = -1;
            }
            if (dateFieldIndexes.fromTimeFieldInd != -1 && fields.get_Field(dateFieldIndexes.fromTimeFieldInd).Type == esriFieldType.esriFieldTypeDate)
            {
                dateFieldTypes.dateFieldFT = true;
            }
            if (dateFieldIndexes.toTimeFieldInd != -1 && fields.get_Field(dateFieldIndexes.toTimeFieldInd).Type == esriFieldType.esriFieldTypeDate)
            {
                dateFieldTypes.dateFieldTT = true;
            }

            //start by date
            if (this.chkByDate.Checked)
            {
                searchValues.searchFromDate = this.dtpStartDate.Value;
                if (this.chkRangeDate.Checked)
                {
                    searchValues.searchToDate = this.dtpFinishDate.Value;
                    //error if from > to
                    if (searchValues.searchFromDate.CompareTo(searchValues.searchToDate) > 0)
                    {
                        System.Windows.Forms.MessageBox.Show(
                            (string)_resourceManager.GetResource(c_resources, "GreaterDateError"),
                            (string)_resourceManager.GetResource("CrimeAnalyst", "ShortTitle"));
                        return false;
                    }
                }
                else
                {
                    // Without a range, the single chosen day serves as both bounds.
                    searchValues.searchToDate = searchValues.searchFromDate;
                }
                if (this.chkTimes.Checked)
                {
                    searchValues.searchFromTime = this.timeEntryByDate.StartTime;
                    searchValues.searchToTime = this.timeEntryByDate.FinishTime;

                    //if dates are same but time start > finish
                    if (searchValues.searchFromDate.Date.CompareTo(searchValues.searchToDate.Date) == 0 & searchValues.searchFromTime.CompareTo(searchValues.searchToTime) >= 1)
                    {
                        searchValues.searchToDate = searchValues.searchToDate.AddDays(1);
                    }

                    //combine date time
                    searchValues.searchFromDateComb = new DateTime(searchValues.searchFromDate.Year, searchValues.searchFromDate.Month, searchValues.searchFromDate.Day, 
                        searchValues.searchFromTime.Hours, searchValues.searchFromTime.Minutes, 0);
                    searchValues.searchToDateComb = new DateTime(searchValues.searchToDate.Year, searchValues.searchToDate.Month, searchValues.searchToDate.Day, 
                        searchValues.searchToTime.Hours, searchValues.searchToTime.Minutes, 0);
                }
                else
                {
                    // Without times, both bounds fall at midnight of their day.
                    searchValues.searchFromDateComb = new DateTime(searchValues.searchFromDate.Year, searchValues.searchFromDate.Month, searchValues.searchFromDate.Day);
                    searchValues.searchToDateComb = new DateTime(searchValues.searchToDate.Year, searchValues.searchToDate.Month, searchValues.searchToDate.Day);
                }
            }

            // next by time
            if (this.chkByTime.Checked)
            {
                // These overwrite the times copied from the date group, but the combined date-time
                // bounds above were already built, so they are not affected.
                searchValues.searchFromTime = this.timeEntryTimeOfDay.StartTime;
                searchValues.searchToTime = this.timeEntryTimeOfDay.FinishTime;
            }

            //next by day
            searchValues.searchDays = new List<DayOfWeek>();
            if (this.chkByWeek.Checked)
            {
                searchValues.searchDays = this.selectByDayOfTheWeek.GetCheckedDays ();
            }

            // The weekday filter is on only when at least one day is ticked. Checking the box with
            // no days ticked means no weekday filter.
            if (searchValues.searchDays.Count > 0)
            {
                searchDaysExist = true;
            }
            else
            {
                searchDaysExist = false;
            }

            //set up structures values
            searchParams.checkByDate = this.chkByDate.Checked;
            searchParams.checkByDateTimes = this.chkTimes.Checked;
            searchParams.checkByTime = this.chkByTime.Checked;
            // Uses the days-exist result instead of the checkbox itself, for the reason just
            // above.
            searchParams.checkByWeek = searchDaysExist;
            searchParams.rangeDate = this.chkRangeDate.Checked;
            // Separate-field mode follows radStartEnd, the start/end storage option, not the
            // radSepDateTime radio.
            searchParams.seperateDateTime = this.radStartEnd.Checked;

            return true;
        }

        /// <summary>
        /// Sets enabled/disabled state for OK and Apply button
        /// </summary>
        private void EnableApplyOK()
        {
            // Starts disabled. The buttons are enabled only if a criterion is checked, a layer and
            // a from-date field are chosen, and every enabled dependent field combo has a value.
            this.btnApply.Enabled = false;
            this.btnOK.Enabled = false;

            if ((this.chkByDate.Checked | this.chkByTime.Checked | this.chkByWeek.Checked) && this.cboLayer.Text != "" && this.cboFromDateFld.Text != "")
            {
                this.btnOK.Enabled = true;
                this.btnApply.Enabled = true;
                if (cboToDateFld.Enabled && this.cboToDateFld.Text == "")
                {
                    this.btnOK.Enabled = false;
                    this.btnApply.Enabled = false;
                }
                if (cboFromTimeFld.Enabled && this.cboFromTimeFld.Text == "")
                {
                    this.btnOK.Enabled = false;
                    this.btnApply.Enabled = false;
                }
                if (cboToTimeFld.Enabled && this.cboToTimeFld.Text == "")
                {
                    this.btnOK.Enabled = false;
                    this.btnApply.Enabled = false;
                }
            }
        }

        /// <summary>
        /// Called when a layer is added or deleted reload the layer combos
        /// </summary>
        private void OnTOCAddDelete(object item)
        {
            // Refills the layer combo and selects the previous layer again by name. The item
            // argument is not read.
            try
            {
                string m_Layers = this.cboLayer.Text;

                CAUtility.PopulateComboWithFLayers(cboLayer, m_app, ESRI.ArcGIS.Geometry.esriGeometryType.esriGeometryAny, false);
                for (int i = 0; i <= this.cboLayer.Items.Count - 1; i++)
                {
                    if (cboLayer.Items[i].ToString() == m_Layers)
                    {
                        cboLayer.SelectedIndex = i;
                        break;
                    }
                }
                EnableApplyOK();

            }
            catch (Exception ex)
            {
                System.Windows.Forms.MessageBox.Show(
                    (string)_resourceManager.GetResource("CrimeAnalyst", "ErrorMessage") +
                    " " +
                    (string)_resourceManager.GetResource("CrimeAnalyst", "ShortTitle") +
                    ".\n" + ex,
                    (string)_resourceManager.GetResource("CrimeAnalyst", "ShortTitle"));
            }
        }

        /// <summary>
        /// Called when the contents of a map have changed refresh all the combos
        /// </summary>
        private void OnContentsChanged()
        {
            // Same refill-and-restore as OnTOCAddDelete, followed by a button refresh.
            try
            {
                string m_Layers = this.cboLayer.Text;

                CAUtility.PopulateComboWithFLayers(cboLayer, m_app, ESRI.ArcGIS.Geometry.esriGeometryType.esriGeometryAny, false);
                for (int i = 0; i <= this.cboLayer.Items.Count - 1; i++)
                {
                    if (cboLayer.Items[i].ToString() == m_Layers)
                    {
                        cboLayer.SelectedIndex = i;
                        break;
                    }
                }

                EnableApplyOK();

            }
            catch (Exception ex)
            {
                System.Windows.Forms.MessageBox.Show(
                    (string)_resourceManager.GetResource("CrimeAnalyst", "ErrorMessage") +
                    " " +
                    (string)_resourceManager.GetResource("CrimeAnalyst", "ShortTitle") +
                    ".\n" + ex,
                    (string)_resourceManager.GetResource("CrimeAnalyst", "ShortTitle"));
            }
        }

        /// <summary>
        /// Onclosing we want to cancel this
        /// </summary>
        /// <param name="e"> arguments</param>
        protected override void OnClosing(CancelEventArgs e)
        {
            // The close is always cancelled and the form only hides, so it keeps its state. Help
            // is collapsed first so the form reopens at its compact size.
            if (this.axWebBrowser.Visible)
            {
                this.btnShowHelp_Click(null, null);
            }

            e.Cancel = true;
            this.Hide();
            base.OnClosing(e);
        }

        protected override bool ProcessKeyPreview(ref Message m)
        {

            // Takes the key code from WParam, with any modifier bits masked off.
            Keys kd2 = (Keys)(int)m.WParam & Keys.KeyCode;
            // 256 is the Win32 WM_KEYDOWN message. A Tab key-down is handled here by moving focus
            // to the next control, always forward.
            if (m.Msg == 256 & kd2 == Keys.Tab)
            {
                return ProcessTabKey(true);
            }

            return base.ProcessKeyPreview(ref m);
        }


        #endregion
    }
}
