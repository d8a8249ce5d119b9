using System;
using System.Windows.Forms;
using ESRI.ArcGIS.CatalogUI;
using ESRI.ArcGIS.Display;
using ESRI.ArcGIS.DisplayUI;
using ESRI.ArcGIS.esriSystem;
using ESRI.ArcGIS.Framework;
using ESRI.ArcGIS.Geometry;
using ZALLETIA.CrimeAnalyst.Core;
using ZALLETIA.Products.Platform;
using ZALLETIA.Products.Platform.Forms;

namespace ZALLETIA.CrimeAnalyst.Desktop.UI
{
	/// <summary>Summary description for frmConfig.</summary>
	public partial class frmConfig : System.Windows.Forms.Form
	{
    #region Public Events
    /// <summary>Configeration changed event delegate, used to upset related areas.</summary>
    public delegate void ConfigEventHandler();

    /// <summary>Parameterless event delegate.</summary>
    public delegate void EventHandler();
    #endregion

    #region Public Fields
    /// <summary>Configuration changed event.</summary>
    public static event ConfigEventHandler ConfigurationChanged;
    #endregion

    #region Private Constant Fields
    private const string c_resources = "Configuration";
    private const string c_configName = "CAConfig";
    private const string c_licenceName = "CrimeAnalyst";
    #endregion

    #region Private Fields
    private string m_installLocation = "";
    private bool m_closeForm = true;
    private CAApplicationSettings m_appSettings;
    private IApplication m_app;
    private ISpatialReference m_spatRef;
    private int m_formSizeWidth;
    private int m_formSizeHeight;
    private string _alternateSpatialRefString;
    private ISymbol _JTCSymbol;
    private ISymbol _seqSingleSymbol;
    private ISymbol _seqGroupSymbol;
    private ISymbol _rvTemplateSymbol;
    private CAResourceManager _resourceManager = CAResourceManager.Instance;
    #endregion

    #region Windows.Forms Controls Fields
    private System.Windows.Forms.Label lblDirectory;
    private System.Windows.Forms.TextBox txtDirectory;
    private System.Windows.Forms.TextBox txtStandard;
    private System.Windows.Forms.Label lblStandard;
    private System.Windows.Forms.Label lblFromDate;
    private System.Windows.Forms.TextBox txtFromDate;
    private System.Windows.Forms.TextBox txtFromTime;
    private System.Windows.Forms.Label lblFromTime;
    private System.Windows.Forms.TextBox txtToDate;
    private System.Windows.Forms.Label lblToDate;
    private System.Windows.Forms.TextBox txtToTime;
    private System.Windows.Forms.Label lblToTime;
    private System.Windows.Forms.TextBox txtXCoord;
    private System.Windows.Forms.Label lblXCoord;
    private System.Windows.Forms.TextBox txtYCoord;
    private System.Windows.Forms.Label lblYCoord;
    private System.Windows.Forms.CheckBox chkSDE;
    private System.Windows.Forms.TextBox txtSDE;
    private System.Windows.Forms.Label lblSDE;
    private System.Windows.Forms.Button btnSave;
    private System.Windows.Forms.TextBox txtClassification;
    private System.Windows.Forms.Label lblClassification;
    private System.Windows.Forms.TextBox txtLabel;
    private System.Windows.Forms.Label lblLabel;
    private System.Windows.Forms.TextBox txtUser;
    private System.Windows.Forms.TextBox txtRaster;
    private System.Windows.Forms.Label lblRaster;
    private System.Windows.Forms.GroupBox grpLayerOrdering;
    private System.Windows.Forms.RadioButton radTOCLayer;
    private System.Windows.Forms.RadioButton radAlphaLayer;
    private System.Windows.Forms.GroupBox grpFieldOrdering;
    private System.Windows.Forms.RadioButton radAlphaField;
    private System.Windows.Forms.RadioButton radTableField;
    private System.Windows.Forms.GroupBox grpAnalysis;
    private System.Windows.Forms.ToolTip toolTip;
    private RampSelector rampHotspots;
    private System.Windows.Forms.GroupBox grpHotspots;
    private System.Windows.Forms.Label lblHSColourRamp;
    private System.Windows.Forms.Label lblHSTransparancy;
    private System.Windows.Forms.NumericUpDown nudHSTransparancy;
    private System.Windows.Forms.GroupBox grpDataclocks;
    private System.Windows.Forms.NumericUpDown nudDCClasses;
    private System.Windows.Forms.Label lblDCClasses;
    private System.Windows.Forms.Label lblDCColourRamp;
    private RampSelector rampDataClock;
    private System.Windows.Forms.GroupBox grpCrimeCounts;
    private System.Windows.Forms.NumericUpDown nudCCClasses;
    private System.Windows.Forms.Label lblCCClasses;
    private System.Windows.Forms.Label lblCCColourRamp;
    private RampSelector rampCrimeCounts;
    private System.Windows.Forms.CheckBox chkHSInverted;
    private System.Windows.Forms.CheckBox chkDCInverted;
    private System.Windows.Forms.CheckBox chkCCInverted;
    private System.Windows.Forms.TabControl tabControl;
    private System.Windows.Forms.GroupBox grpQueryDir;
    private System.Windows.Forms.Button btnUserSave;
    private System.Windows.Forms.Button btnStandardSave;
    private System.Windows.Forms.Button btnArcSDESave;
    private System.Windows.Forms.Button btnRasterSave;
    private System.Windows.Forms.Button btnDefaultSave;
    private System.Windows.Forms.TabPage tabDateFields;
    private System.Windows.Forms.GroupBox grpDefaultDateFields;
    private System.Windows.Forms.TabPage tabFieldNames;
    private System.Windows.Forms.TabPage tabSymbology;
    private System.Windows.Forms.TabPage tabMisc;
    private System.Windows.Forms.TabPage tabDirectories;
    private System.Windows.Forms.FolderBrowserDialog folderBrowserDialog;
    private System.Windows.Forms.Label lblLayerNames;
    private System.Windows.Forms.TextBox txtLayerNames;
    private System.Windows.Forms.TabPage tabLicence;
    private System.Windows.Forms.GroupBox grpLicence;
    private System.Windows.Forms.Label lblLicence;
    private System.Windows.Forms.Button btnLicence;
    private System.Windows.Forms.Label lblLicenceText;
    private System.Windows.Forms.Label lblUser;
    private System.Windows.Forms.Splitter splitter1;
    private System.Windows.Forms.Panel panel1;
    private System.Windows.Forms.Button btnShowHelp;
    private System.Windows.Forms.GroupBox grpStreetmap;
    private System.Windows.Forms.Label lblHighways;
    private System.Windows.Forms.NumericUpDown nudHighways;
    private ZALLETIA.AxSHDocVw.AxWebBrowser axWebBrowser;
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
    private System.Windows.Forms.Label lblDate;
    private System.Windows.Forms.TextBox txtDate;
    private System.Windows.Forms.Label lblDateTime;
    private System.Windows.Forms.TextBox txtDateTime;
    private System.Windows.Forms.TextBox txtTime;
    private System.Windows.Forms.Label lblTime;
    private System.Windows.Forms.GroupBox grpFormats;
    private System.Windows.Forms.RadioButton radHSStretched;
    private System.Windows.Forms.RadioButton radHSClassified;
    private System.Windows.Forms.NumericUpDown nudHSClasses;
    private System.Windows.Forms.Label lblHSClasses;
    private System.Windows.Forms.Button btnCancel;
    private System.Windows.Forms.Button btnEditSpatRef;
    private System.Windows.Forms.GroupBox grpCoordSys;
    private System.Windows.Forms.TextBox txtSpatRef;
    private System.Windows.Forms.Label lblSDEConfigKeyword;
    private System.Windows.Forms.TextBox txtSDEConfigKeyword;
    private System.Windows.Forms.Panel pnlSymbology;
    private System.Windows.Forms.GroupBox grpRepeatVictGeog;
    private System.Windows.Forms.GroupBox grpSequencer;
    private System.Windows.Forms.GroupBox grpJourneyToCrime;
    private System.Windows.Forms.Button btnJourneySymbol;
    private System.Windows.Forms.Label lblJourneySymbol;
    private System.Windows.Forms.Button btnSequencerGrouping;
    private System.Windows.Forms.Button btnSequencerSingle;
    private System.Windows.Forms.Label lblSequencerGrouping;
    private System.Windows.Forms.Label lblSequencerSingle;
    private System.Windows.Forms.Label lblRVSymbol;
    private System.Windows.Forms.Button btnRVSymbol;
    private System.Windows.Forms.Label lblRVClassNumber;
    private System.Windows.Forms.Label lblRVSizeTo;
    private System.Windows.Forms.Label lblRVSizeFrom;
    private System.Windows.Forms.Label lblHSZeroColour;
    private System.Windows.Forms.Button btnHSZeroColour;
    private System.Windows.Forms.Label lblCCZeroColour;
    private System.Windows.Forms.Button btnCCZeroColour;
    private System.Windows.Forms.Label lblDCZeroColour;
    private System.Windows.Forms.Button btnDCZeroColour;
    private System.ComponentModel.IContainer components;
    private System.Windows.Forms.NumericUpDown nudRVSizeTo;
    private System.Windows.Forms.NumericUpDown nudRVSizeFrom;
    private System.Windows.Forms.NumericUpDown nudRVClasses;
    private System.Windows.Forms.ColorDialog colorPicker;
    #endregion

    #region Constructor
    /// <summary>Constructor, builds form and gets settings from store and populates form.</summary>
    public frmConfig(ref IApplication app)
    {
      InitializeComponent();
      try
      {
        m_app = app;
        
        // Set captions and tooltips fromt resource file.
        btnSave.Text = (string)_resourceManager.GetResource(c_licenceName, "Save");
        btnCancel.Text = (string)_resourceManager.GetResource(c_licenceName, "Close");
        this.Text = (string)_resourceManager.GetResource(c_resources, "FormName");
        this.Icon = (System.Drawing.Icon)_resourceManager.GetResource(c_resources, "FunctionIcon");

        // Set folder icons in text boxes and hook up select SDE button
        System.Drawing.Bitmap browseIcon = (System.Drawing.Bitmap)_resourceManager.GetResource(c_licenceName, "OpenFolder");
        browseIcon.MakeTransparent(browseIcon.GetPixel(1,1));
        btnDefaultSave.Image = browseIcon;
        btnArcSDESave.Image = browseIcon;
        btnRasterSave.Image = browseIcon;
        btnStandardSave.Image = browseIcon;
        btnUserSave.Image = browseIcon;

        System.Drawing.Bitmap editSpatRefIcon = (System.Drawing.Bitmap)_resourceManager.GetResource(c_resources, "EditSpatRef");
        editSpatRefIcon.MakeTransparent(editSpatRefIcon.GetPixel(1,1));
        btnEditSpatRef.Image = editSpatRefIcon;
        Form form = this;
        CAUtility.SetToolTipAndCaptions(c_resources, ref form, ref toolTip);

        // Determine install location - resize form.
        string installpath = CAUtility.GetInstallPath();
        m_installLocation = CAUtility.EnsureBackSlash(installpath);
        this.Width = 500;
        axWebBrowser.Visible = false;
        btnShowHelp.Text = (string)_resourceManager.GetResource(c_licenceName, "ShowHelp");

        DisplayLicenceStatus();
      }
      catch(System.Exception ex)
      {
        System.Windows.Forms.MessageBox.Show((string)_resourceManager.GetResource(c_licenceName, "ErrorMessage") + " " + (string)_resourceManager.GetResource(c_licenceName, "ShortTitle") + ".\n" + ex.ToString(), (string)_resourceManager.GetResource(c_licenceName, "ShortTitle"));
      }
    }
    #endregion

    #region Dispose Method
    /// <summary>Tidy up code created by windows.</summary>
    protected override void Dispose( bool disposing )
    {
      if( disposing )
      {
        if (components != null) 
        {
          components.Dispose();
        }
      }
      m_app = null;
      m_appSettings = null;
      base.Dispose( disposing );
    }
    #endregion
		#region Windows Form Designer generated code
    /// <summary>Method that build the form and creates the controls and event hooks</summary>
    private void InitializeComponent()
    {
      this.components = new System.ComponentModel.Container();
      System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(frmConfig));
      this.lblDirectory = new System.Windows.Forms.Label();
      this.txtDirectory = new System.Windows.Forms.TextBox();
      this.txtStandard = new System.Windows.Forms.TextBox();
      this.lblStandard = new System.Windows.Forms.Label();
      this.lblFromDate = new System.Windows.Forms.Label();
      this.txtFromDate = new System.Windows.Forms.TextBox();
      this.txtFromTime = new System.Windows.Forms.TextBox();
      this.lblFromTime = new System.Windows.Forms.Label();
      this.txtToDate = new System.Windows.Forms.TextBox();
      this.lblToDate = new System.Windows.Forms.Label();
      this.txtToTime = new System.Windows.Forms.TextBox();
      this.lblToTime = new System.Windows.Forms.Label();
      this.txtXCoord = new System.Windows.Forms.TextBox();
      this.lblXCoord = new System.Windows.Forms.Label();
      this.txtYCoord = new System.Windows.Forms.TextBox();
      this.lblYCoord = new System.Windows.Forms.Label();
      this.chkSDE = new System.Windows.Forms.CheckBox();
      this.txtSDE = new System.Windows.Forms.TextBox();
      this.lblSDE = new System.Windows.Forms.Label();
      this.btnSave = new System.Windows.Forms.Button();
      this.txtClassification = new System.Windows.Forms.TextBox();
      this.lblClassification = new System.Windows.Forms.Label();
      this.txtLabel = new System.Windows.Forms.TextBox();
      this.lblLabel = new System.Windows.Forms.Label();
      this.txtUser = new System.Windows.Forms.TextBox();
      this.lblUser = new System.Windows.Forms.Label();
      this.txtRaster = new System.Windows.Forms.TextBox();
      this.lblRaster = new System.Windows.Forms.Label();
      this.grpLayerOrdering = new System.Windows.Forms.GroupBox();
      this.radAlphaLayer = new System.Windows.Forms.RadioButton();
      this.radTOCLayer = new System.Windows.Forms.RadioButton();
      this.grpFieldOrdering = new System.Windows.Forms.GroupBox();
      this.radAlphaField = new System.Windows.Forms.RadioButton();
      this.radTableField = new System.Windows.Forms.RadioButton();
      this.tabControl = new System.Windows.Forms.TabControl();
      this.tabDirectories = new System.Windows.Forms.TabPage();
      this.grpQueryDir = new System.Windows.Forms.GroupBox();
      this.btnUserSave = new System.Windows.Forms.Button();
      this.btnStandardSave = new System.Windows.Forms.Button();
      this.grpAnalysis = new System.Windows.Forms.GroupBox();
      this.lblSDEConfigKeyword = new System.Windows.Forms.Label();
      this.txtSDEConfigKeyword = new System.Windows.Forms.TextBox();
      this.btnArcSDESave = new System.Windows.Forms.Button();
      this.btnRasterSave = new System.Windows.Forms.Button();
      this.btnDefaultSave = new System.Windows.Forms.Button();
      this.tabSymbology = new System.Windows.Forms.TabPage();
      this.pnlSymbology = new System.Windows.Forms.Panel();
      this.grpRepeatVictGeog = new System.Windows.Forms.GroupBox();
      this.nudRVSizeTo = new System.Windows.Forms.NumericUpDown();
      this.nudRVSizeFrom = new System.Windows.Forms.NumericUpDown();
      this.nudRVClasses = new System.Windows.Forms.NumericUpDown();
      this.lblRVClassNumber = new System.Windows.Forms.Label();
      this.lblRVSizeTo = new System.Windows.Forms.Label();
      this.lblRVSizeFrom = new System.Windows.Forms.Label();
      this.lblRVSymbol = new System.Windows.Forms.Label();
      this.btnRVSymbol = new System.Windows.Forms.Button();
      this.grpSequencer = new System.Windows.Forms.GroupBox();
      this.btnSequencerGrouping = new System.Windows.Forms.Button();
      this.btnSequencerSingle = new System.Windows.Forms.Button();
      this.lblSequencerGrouping = new System.Windows.Forms.Label();
      this.lblSequencerSingle = new System.Windows.Forms.Label();
      this.grpJourneyToCrime = new System.Windows.Forms.GroupBox();
      this.lblJourneySymbol = new System.Windows.Forms.Label();
      this.btnJourneySymbol = new System.Windows.Forms.Button();
      this.grpCrimeCounts = new System.Windows.Forms.GroupBox();
      this.lblCCZeroColour = new System.Windows.Forms.Label();
      this.btnCCZeroColour = new System.Windows.Forms.Button();
      this.chkCCInverted = new System.Windows.Forms.CheckBox();
      this.nudCCClasses = new System.Windows.Forms.NumericUpDown();
      this.lblCCClasses = new System.Windows.Forms.Label();
      this.lblCCColourRamp = new System.Windows.Forms.Label();
      this.rampCrimeCounts = new ZALLETIA.CrimeAnalyst.Core.RampSelector();
      this.grpDataclocks = new System.Windows.Forms.GroupBox();
      this.lblDCZeroColour = new System.Windows.Forms.Label();
      this.btnDCZeroColour = new System.Windows.Forms.Button();
      this.chkDCInverted = new System.Windows.Forms.CheckBox();
      this.nudDCClasses = new System.Windows.Forms.NumericUpDown();
      this.lblDCClasses = new System.Windows.Forms.Label();
      this.lblDCColourRamp = new System.Windows.Forms.Label();
      this.rampDataClock = new ZALLETIA.CrimeAnalyst.Core.RampSelector();
      this.grpHotspots = new System.Windows.Forms.GroupBox();
      this.lblHSZeroColour = new System.Windows.Forms.Label();
      this.btnHSZeroColour = new System.Windows.Forms.Button();
      this.nudHSClasses = new System.Windows.Forms.NumericUpDown();
      this.lblHSClasses = new System.Windows.Forms.Label();
      this.radHSClassified = new System.Windows.Forms.RadioButton();
      this.radHSStretched = new System.Windows.Forms.RadioButton();
      this.chkHSInverted = new System.Windows.Forms.CheckBox();
      this.nudHSTransparancy = new System.Windows.Forms.NumericUpDown();
      this.lblHSTransparancy = new System.Windows.Forms.Label();
      this.lblHSColourRamp = new System.Windows.Forms.Label();
      this.rampHotspots = new ZALLETIA.CrimeAnalyst.Core.RampSelector();
      this.tabDateFields = new System.Windows.Forms.TabPage();
      this.grpFormats = new System.Windows.Forms.GroupBox();
      this.lblDateTime = new System.Windows.Forms.Label();
      this.txtDateTime = new System.Windows.Forms.TextBox();
      this.txtTime = new System.Windows.Forms.TextBox();
      this.lblTime = new System.Windows.Forms.Label();
      this.lblDate = new System.Windows.Forms.Label();
      this.txtDate = new System.Windows.Forms.TextBox();
      this.grpDefaultDateFields = new System.Windows.Forms.GroupBox();
      this.tabFieldNames = new System.Windows.Forms.TabPage();
      this.lblLayerNames = new System.Windows.Forms.Label();
      this.txtLayerNames = new System.Windows.Forms.TextBox();
      this.tabMisc = new System.Windows.Forms.TabPage();
      this.grpCoordSys = new System.Windows.Forms.GroupBox();
      this.btnEditSpatRef = new System.Windows.Forms.Button();
      this.txtSpatRef = new System.Windows.Forms.TextBox();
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
      this.grpStreetmap = new System.Windows.Forms.GroupBox();
      this.nudHighways = new System.Windows.Forms.NumericUpDown();
      this.lblHighways = new System.Windows.Forms.Label();
      this.tabLicence = new System.Windows.Forms.TabPage();
      this.grpLicence = new System.Windows.Forms.GroupBox();
      this.lblLicenceText = new System.Windows.Forms.Label();
      this.btnLicence = new System.Windows.Forms.Button();
      this.lblLicence = new System.Windows.Forms.Label();
      this.toolTip = new System.Windows.Forms.ToolTip(this.components);
      this.btnCancel = new System.Windows.Forms.Button();
      this.splitter1 = new System.Windows.Forms.Splitter();
      this.panel1 = new System.Windows.Forms.Panel();
      this.btnShowHelp = new System.Windows.Forms.Button();
      this.axWebBrowser = new ZALLETIA.AxSHDocVw.AxWebBrowser();
      this.folderBrowserDialog = new System.Windows.Forms.FolderBrowserDialog();
      this.colorPicker = new System.Windows.Forms.ColorDialog();
      this.grpLayerOrdering.SuspendLayout();
      this.grpFieldOrdering.SuspendLayout();
      this.tabControl.SuspendLayout();
      this.tabDirectories.SuspendLayout();
      this.grpQueryDir.SuspendLayout();
      this.grpAnalysis.SuspendLayout();
      this.tabSymbology.SuspendLayout();
      this.pnlSymbology.SuspendLayout();
      this.grpRepeatVictGeog.SuspendLayout();
      ((System.ComponentModel.ISupportInitialize)(this.nudRVSizeTo)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.nudRVSizeFrom)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.nudRVClasses)).BeginInit();
      this.grpSequencer.SuspendLayout();
      this.grpJourneyToCrime.SuspendLayout();
      this.grpCrimeCounts.SuspendLayout();
      ((System.ComponentModel.ISupportInitialize)(this.nudCCClasses)).BeginInit();
      this.grpDataclocks.SuspendLayout();
      ((System.ComponentModel.ISupportInitialize)(this.nudDCClasses)).BeginInit();
      this.grpHotspots.SuspendLayout();
      ((System.ComponentModel.ISupportInitialize)(this.nudHSClasses)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.nudHSTransparancy)).BeginInit();
      this.tabDateFields.SuspendLayout();
      this.grpFormats.SuspendLayout();
      this.grpDefaultDateFields.SuspendLayout();
      this.tabFieldNames.SuspendLayout();
      this.tabMisc.SuspendLayout();
      this.grpCoordSys.SuspendLayout();
      this.grpRecordedAs.SuspendLayout();
      this.grpStoredAs.SuspendLayout();
      this.grpStreetmap.SuspendLayout();
      ((System.ComponentModel.ISupportInitialize)(this.nudHighways)).BeginInit();
      this.tabLicence.SuspendLayout();
      this.grpLicence.SuspendLayout();
      this.panel1.SuspendLayout();
      ((System.ComponentModel.ISupportInitialize)(this.axWebBrowser)).BeginInit();
      this.SuspendLayout();
      // 
      // lblDirectory
      // 
      resources.ApplyResources(this.lblDirectory, "lblDirectory");
      this.lblDirectory.Name = "lblDirectory";
      // 
      // txtDirectory
      // 
      resources.ApplyResources(this.txtDirectory, "txtDirectory");
      this.txtDirectory.Name = "txtDirectory";
      this.txtDirectory.ReadOnly = true;
      // 
      // txtStandard
      // 
      resources.ApplyResources(this.txtStandard, "txtStandard");
      this.txtStandard.Name = "txtStandard";
      this.txtStandard.ReadOnly = true;
      // 
      // lblStandard
      // 
      resources.ApplyResources(this.lblStandard, "lblStandard");
      this.lblStandard.Name = "lblStandard";
      // 
      // lblFromDate
      // 
      resources.ApplyResources(this.lblFromDate, "lblFromDate");
      this.lblFromDate.Name = "lblFromDate";
      // 
      // txtFromDate
      // 
      resources.ApplyResources(this.txtFromDate, "txtFromDate");
      this.txtFromDate.Name = "txtFromDate";
      this.txtFromDate.TextChanged += new System.EventHandler(this.txt_TextChanged);
      this.txtFromDate.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.txt_KeyPress);
      // 
      // txtFromTime
      // 
      resources.ApplyResources(this.txtFromTime, "txtFromTime");
      this.txtFromTime.Name = "txtFromTime";
      this.txtFromTime.TextChanged += new System.EventHandler(this.txt_TextChanged);
      this.txtFromTime.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.txt_KeyPress);
      // 
      // lblFromTime
      // 
      resources.ApplyResources(this.lblFromTime, "lblFromTime");
      this.lblFromTime.Name = "lblFromTime";
      // 
      // txtToDate
      // 
      resources.ApplyResources(this.txtToDate, "txtToDate");
      this.txtToDate.Name = "txtToDate";
      this.txtToDate.TextChanged += new System.EventHandler(this.txt_TextChanged);
      this.txtToDate.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.txt_KeyPress);
      // 
      // lblToDate
      // 
      resources.ApplyResources(this.lblToDate, "lblToDate");
      this.lblToDate.Name = "lblToDate";
      // 
      // txtToTime
      // 
      resources.ApplyResources(this.txtToTime, "txtToTime");
      this.txtToTime.Name = "txtToTime";
      this.txtToTime.TextChanged += new System.EventHandler(this.txt_TextChanged);
      this.txtToTime.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.txt_KeyPress);
      // 
      // lblToTime
      // 
      resources.ApplyResources(this.lblToTime, "lblToTime");
      this.lblToTime.Name = "lblToTime";
      // 
      // txtXCoord
      // 
      resources.ApplyResources(this.txtXCoord, "txtXCoord");
      this.txtXCoord.Name = "txtXCoord";
      this.txtXCoord.TextChanged += new System.EventHandler(this.txt_TextChanged);
      this.txtXCoord.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.txt_KeyPress);
      // 
      // lblXCoord
      // 
      resources.ApplyResources(this.lblXCoord, "lblXCoord");
      this.lblXCoord.Name = "lblXCoord";
      // 
      // txtYCoord
      // 
      resources.ApplyResources(this.txtYCoord, "txtYCoord");
      this.txtYCoord.Name = "txtYCoord";
      this.txtYCoord.TextChanged += new System.EventHandler(this.txt_TextChanged);
      this.txtYCoord.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.txt_KeyPress);
      // 
      // lblYCoord
      // 
      resources.ApplyResources(this.lblYCoord, "lblYCoord");
      this.lblYCoord.Name = "lblYCoord";
      // 
      // chkSDE
      // 
      resources.ApplyResources(this.chkSDE, "chkSDE");
      this.chkSDE.Name = "chkSDE";
      this.chkSDE.CheckedChanged += new System.EventHandler(this.chkSDE_CheckedChanged);
      // 
      // txtSDE
      // 
      resources.ApplyResources(this.txtSDE, "txtSDE");
      this.txtSDE.Name = "txtSDE";
      this.txtSDE.ReadOnly = true;
      // 
      // lblSDE
      // 
      resources.ApplyResources(this.lblSDE, "lblSDE");
      this.lblSDE.Name = "lblSDE";
      // 
      // btnSave
      // 
      resources.ApplyResources(this.btnSave, "btnSave");
      this.btnSave.Name = "btnSave";
      this.btnSave.Click += new System.EventHandler(this.btnSave_Click);
      // 
      // txtClassification
      // 
      resources.ApplyResources(this.txtClassification, "txtClassification");
      this.txtClassification.Name = "txtClassification";
      this.txtClassification.TextChanged += new System.EventHandler(this.txt_TextChanged);
      this.txtClassification.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.txt_KeyPress);
      // 
      // lblClassification
      // 
      resources.ApplyResources(this.lblClassification, "lblClassification");
      this.lblClassification.Name = "lblClassification";
      // 
      // txtLabel
      // 
      resources.ApplyResources(this.txtLabel, "txtLabel");
      this.txtLabel.Name = "txtLabel";
      this.txtLabel.TextChanged += new System.EventHandler(this.txt_TextChanged);
      this.txtLabel.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.txt_KeyPress);
      // 
      // lblLabel
      // 
      resources.ApplyResources(this.lblLabel, "lblLabel");
      this.lblLabel.Name = "lblLabel";
      // 
      // txtUser
      // 
      resources.ApplyResources(this.txtUser, "txtUser");
      this.txtUser.Name = "txtUser";
      this.txtUser.ReadOnly = true;
      // 
      // lblUser
      // 
      resources.ApplyResources(this.lblUser, "lblUser");
      this.lblUser.Name = "lblUser";
      // 
      // txtRaster
      // 
      resources.ApplyResources(this.txtRaster, "txtRaster");
      this.txtRaster.Name = "txtRaster";
      this.txtRaster.ReadOnly = true;
      // 
      // lblRaster
      // 
      resources.ApplyResources(this.lblRaster, "lblRaster");
      this.lblRaster.Name = "lblRaster";
      // 
      // grpLayerOrdering
      // 
      this.grpLayerOrdering.Controls.Add(this.radAlphaLayer);
      this.grpLayerOrdering.Controls.Add(this.radTOCLayer);
      resources.ApplyResources(this.grpLayerOrdering, "grpLayerOrdering");
      this.grpLayerOrdering.Name = "grpLayerOrdering";
      this.grpLayerOrdering.TabStop = false;
      // 
      // radAlphaLayer
      // 
      resources.ApplyResources(this.radAlphaLayer, "radAlphaLayer");
      this.radAlphaLayer.Name = "radAlphaLayer";
      this.radAlphaLayer.CheckedChanged += new System.EventHandler(this.rad_CheckedChanged);
      // 
      // radTOCLayer
      // 
      resources.ApplyResources(this.radTOCLayer, "radTOCLayer");
      this.radTOCLayer.Name = "radTOCLayer";
      this.radTOCLayer.CheckedChanged += new System.EventHandler(this.rad_CheckedChanged);
      // 
      // grpFieldOrdering
      // 
      this.grpFieldOrdering.Controls.Add(this.radAlphaField);
      this.grpFieldOrdering.Controls.Add(this.radTableField);
      resources.ApplyResources(this.grpFieldOrdering, "grpFieldOrdering");
      this.grpFieldOrdering.Name = "grpFieldOrdering";
      this.grpFieldOrdering.TabStop = false;
      // 
      // radAlphaField
      // 
      resources.ApplyResources(this.radAlphaField, "radAlphaField");
      this.radAlphaField.Name = "radAlphaField";
      this.radAlphaField.CheckedChanged += new System.EventHandler(this.rad_CheckedChanged);
      // 
      // radTableField
      // 
      resources.ApplyResources(this.radTableField, "radTableField");
      this.radTableField.Name = "radTableField";
      this.radTableField.CheckedChanged += new System.EventHandler(this.rad_CheckedChanged);
      // 
      // tabControl
      // 
      this.tabControl.Controls.Add(this.tabDirectories);
      this.tabControl.Controls.Add(this.tabSymbology);
      this.tabControl.Controls.Add(this.tabDateFields);
      this.tabControl.Controls.Add(this.tabFieldNames);
      this.tabControl.Controls.Add(this.tabMisc);
      this.tabControl.Controls.Add(this.tabLicence);
      resources.ApplyResources(this.tabControl, "tabControl");
      this.tabControl.Name = "tabControl";
      this.tabControl.SelectedIndex = 0;
      this.tabControl.SelectedIndexChanged += new System.EventHandler(this.tabControl_SelectedIndexChanged);
      // 
      // tabDirectories
      // 
      this.tabDirectories.Controls.Add(this.grpQueryDir);
      this.tabDirectories.Controls.Add(this.grpAnalysis);
      resources.ApplyResources(this.tabDirectories, "tabDirectories");
      this.tabDirectories.Name = "tabDirectories";
      // 
      // grpQueryDir
      // 
      this.grpQueryDir.Controls.Add(this.btnUserSave);
      this.grpQueryDir.Controls.Add(this.btnStandardSave);
      this.grpQueryDir.Controls.Add(this.txtStandard);
      this.grpQueryDir.Controls.Add(this.lblStandard);
      this.grpQueryDir.Controls.Add(this.txtUser);
      this.grpQueryDir.Controls.Add(this.lblUser);
      resources.ApplyResources(this.grpQueryDir, "grpQueryDir");
      this.grpQueryDir.Name = "grpQueryDir";
      this.grpQueryDir.TabStop = false;
      // 
      // btnUserSave
      // 
      this.btnUserSave.BackColor = System.Drawing.SystemColors.Control;
      this.btnUserSave.ForeColor = System.Drawing.SystemColors.ControlText;
      resources.ApplyResources(this.btnUserSave, "btnUserSave");
      this.btnUserSave.Name = "btnUserSave";
      this.btnUserSave.UseVisualStyleBackColor = false;
      this.btnUserSave.Click += new System.EventHandler(this.btnUserSave_Click);
      // 
      // btnStandardSave
      // 
      this.btnStandardSave.BackColor = System.Drawing.SystemColors.Control;
      this.btnStandardSave.ForeColor = System.Drawing.SystemColors.ControlText;
      resources.ApplyResources(this.btnStandardSave, "btnStandardSave");
      this.btnStandardSave.Name = "btnStandardSave";
      this.btnStandardSave.UseVisualStyleBackColor = false;
      this.btnStandardSave.Click += new System.EventHandler(this.btnStandardSave_Click);
      // 
      // grpAnalysis
      // 
      this.grpAnalysis.BackColor = System.Drawing.SystemColors.Control;
      this.grpAnalysis.Controls.Add(this.lblSDEConfigKeyword);
      this.grpAnalysis.Controls.Add(this.txtSDEConfigKeyword);
      this.grpAnalysis.Controls.Add(this.btnArcSDESave);
      this.grpAnalysis.Controls.Add(this.btnRasterSave);
      this.grpAnalysis.Controls.Add(this.btnDefaultSave);
      this.grpAnalysis.Controls.Add(this.lblDirectory);
      this.grpAnalysis.Controls.Add(this.txtDirectory);
      this.grpAnalysis.Controls.Add(this.txtRaster);
      this.grpAnalysis.Controls.Add(this.lblRaster);
      this.grpAnalysis.Controls.Add(this.chkSDE);
      this.grpAnalysis.Controls.Add(this.txtSDE);
      this.grpAnalysis.Controls.Add(this.lblSDE);
      resources.ApplyResources(this.grpAnalysis, "grpAnalysis");
      this.grpAnalysis.ForeColor = System.Drawing.SystemColors.ControlText;
      this.grpAnalysis.Name = "grpAnalysis";
      this.grpAnalysis.TabStop = false;
      // 
      // lblSDEConfigKeyword
      // 
      resources.ApplyResources(this.lblSDEConfigKeyword, "lblSDEConfigKeyword");
      this.lblSDEConfigKeyword.Name = "lblSDEConfigKeyword";
      // 
      // txtSDEConfigKeyword
      // 
      resources.ApplyResources(this.txtSDEConfigKeyword, "txtSDEConfigKeyword");
      this.txtSDEConfigKeyword.Name = "txtSDEConfigKeyword";
      this.txtSDEConfigKeyword.TextChanged += new System.EventHandler(this.txt_TextChanged);
      // 
      // btnArcSDESave
      // 
      this.btnArcSDESave.BackColor = System.Drawing.SystemColors.Control;
      this.btnArcSDESave.ForeColor = System.Drawing.SystemColors.ControlText;
      resources.ApplyResources(this.btnArcSDESave, "btnArcSDESave");
      this.btnArcSDESave.Name = "btnArcSDESave";
      this.btnArcSDESave.UseVisualStyleBackColor = false;
      this.btnArcSDESave.Click += new System.EventHandler(this.btnArcSDESave_Click);
      // 
      // btnRasterSave
      // 
      this.btnRasterSave.BackColor = System.Drawing.SystemColors.Control;
      this.btnRasterSave.ForeColor = System.Drawing.SystemColors.ControlText;
      resources.ApplyResources(this.btnRasterSave, "btnRasterSave");
      this.btnRasterSave.Name = "btnRasterSave";
      this.btnRasterSave.UseVisualStyleBackColor = false;
      this.btnRasterSave.Click += new System.EventHandler(this.btnRasterSave_Click);
      // 
      // btnDefaultSave
      // 
      this.btnDefaultSave.BackColor = System.Drawing.SystemColors.Control;
      this.btnDefaultSave.ForeColor = System.Drawing.SystemColors.ControlText;
      resources.ApplyResources(this.btnDefaultSave, "btnDefaultSave");
      this.btnDefaultSave.Name = "btnDefaultSave";
      this.btnDefaultSave.UseVisualStyleBackColor = false;
      this.btnDefaultSave.Click += new System.EventHandler(this.btnDefaultSave_Click);
      // 
      // tabSymbology
      // 
      this.tabSymbology.Controls.Add(this.pnlSymbology);
      resources.ApplyResources(this.tabSymbology, "tabSymbology");
      this.tabSymbology.Name = "tabSymbology";
      // 
      // pnlSymbology
      // 
      resources.ApplyResources(this.pnlSymbology, "pnlSymbology");
      this.pnlSymbology.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
      this.pnlSymbology.Controls.Add(this.grpRepeatVictGeog);
      this.pnlSymbology.Controls.Add(this.grpSequencer);
      this.pnlSymbology.Controls.Add(this.grpJourneyToCrime);
      this.pnlSymbology.Controls.Add(this.grpCrimeCounts);
      this.pnlSymbology.Controls.Add(this.grpDataclocks);
      this.pnlSymbology.Controls.Add(this.grpHotspots);
      this.pnlSymbology.Name = "pnlSymbology";
      // 
      // grpRepeatVictGeog
      // 
      this.grpRepeatVictGeog.Controls.Add(this.nudRVSizeTo);
      this.grpRepeatVictGeog.Controls.Add(this.nudRVSizeFrom);
      this.grpRepeatVictGeog.Controls.Add(this.nudRVClasses);
      this.grpRepeatVictGeog.Controls.Add(this.lblRVClassNumber);
      this.grpRepeatVictGeog.Controls.Add(this.lblRVSizeTo);
      this.grpRepeatVictGeog.Controls.Add(this.lblRVSizeFrom);
      this.grpRepeatVictGeog.Controls.Add(this.lblRVSymbol);
      this.grpRepeatVictGeog.Controls.Add(this.btnRVSymbol);
      resources.ApplyResources(this.grpRepeatVictGeog, "grpRepeatVictGeog");
      this.grpRepeatVictGeog.Name = "grpRepeatVictGeog";
      this.grpRepeatVictGeog.TabStop = false;
      // 
      // nudRVSizeTo
      // 
      resources.ApplyResources(this.nudRVSizeTo, "nudRVSizeTo");
      this.nudRVSizeTo.Minimum = new decimal(new int[] {
                                                         10,
                                                         0,
                                                         0,
                                                         0});
      this.nudRVSizeTo.Name = "nudRVSizeTo";
      this.nudRVSizeTo.Value = new decimal(new int[] {
                                                       10,
                                                       0,
                                                       0,
                                                       0});
      this.nudRVSizeTo.ValueChanged += new System.EventHandler(this.nudRVSizeTo_ValueChanged);
      this.nudRVSizeTo.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.nudCCClasses_KeyPress);
      // 
      // nudRVSizeFrom
      // 
      resources.ApplyResources(this.nudRVSizeFrom, "nudRVSizeFrom");
      this.nudRVSizeFrom.Maximum = new decimal(new int[] {
                                                           10,
                                                           0,
                                                           0,
                                                           0});
      this.nudRVSizeFrom.Minimum = new decimal(new int[] {
                                                           1,
                                                           0,
                                                           0,
                                                           0});
      this.nudRVSizeFrom.Name = "nudRVSizeFrom";
      this.nudRVSizeFrom.Value = new decimal(new int[] {
                                                         1,
                                                         0,
                                                         0,
                                                         0});
      this.nudRVSizeFrom.ValueChanged += new System.EventHandler(this.nudRVSizeFrom_ValueChanged);
      this.nudRVSizeFrom.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.nudCCClasses_KeyPress);
      // 
      // nudRVClasses
      // 
      resources.ApplyResources(this.nudRVClasses, "nudRVClasses");
      this.nudRVClasses.Maximum = new decimal(new int[] {
                                                          10,
                                                          0,
                                                          0,
                                                          0});
      this.nudRVClasses.Minimum = new decimal(new int[] {
                                                          1,
                                                          0,
                                                          0,
                                                          0});
      this.nudRVClasses.Name = "nudRVClasses";
      this.nudRVClasses.Value = new decimal(new int[] {
                                                        1,
                                                        0,
                                                        0,
                                                        0});
      this.nudRVClasses.ValueChanged += new System.EventHandler(this.nudRVClasses_ValueChanged);
      this.nudRVClasses.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.nudCCClasses_KeyPress);
      // 
      // lblRVClassNumber
      // 
      resources.ApplyResources(this.lblRVClassNumber, "lblRVClassNumber");
      this.lblRVClassNumber.Name = "lblRVClassNumber";
      // 
      // lblRVSizeTo
      // 
      resources.ApplyResources(this.lblRVSizeTo, "lblRVSizeTo");
      this.lblRVSizeTo.Name = "lblRVSizeTo";
      // 
      // lblRVSizeFrom
      // 
      resources.ApplyResources(this.lblRVSizeFrom, "lblRVSizeFrom");
      this.lblRVSizeFrom.Name = "lblRVSizeFrom";
      // 
      // lblRVSymbol
      // 
      resources.ApplyResources(this.lblRVSymbol, "lblRVSymbol");
      this.lblRVSymbol.Name = "lblRVSymbol";
      // 
      // btnRVSymbol
      // 
      resources.ApplyResources(this.btnRVSymbol, "btnRVSymbol");
      this.btnRVSymbol.Name = "btnRVSymbol";
      this.btnRVSymbol.UseVisualStyleBackColor = true;
      this.btnRVSymbol.Click += new System.EventHandler(this.btnRVSymbol_Click);
      // 
      // grpSequencer
      // 
      this.grpSequencer.Controls.Add(this.btnSequencerGrouping);
      this.grpSequencer.Controls.Add(this.btnSequencerSingle);
      this.grpSequencer.Controls.Add(this.lblSequencerGrouping);
      this.grpSequencer.Controls.Add(this.lblSequencerSingle);
      resources.ApplyResources(this.grpSequencer, "grpSequencer");
      this.grpSequencer.Name = "grpSequencer";
      this.grpSequencer.TabStop = false;
      // 
      // btnSequencerGrouping
      // 
      resources.ApplyResources(this.btnSequencerGrouping, "btnSequencerGrouping");
      this.btnSequencerGrouping.Name = "btnSequencerGrouping";
      this.btnSequencerGrouping.UseVisualStyleBackColor = true;
      this.btnSequencerGrouping.Click += new System.EventHandler(this.btnSequencerGrouping_Click);
      // 
      // btnSequencerSingle
      // 
      resources.ApplyResources(this.btnSequencerSingle, "btnSequencerSingle");
      this.btnSequencerSingle.Name = "btnSequencerSingle";
      this.btnSequencerSingle.UseVisualStyleBackColor = true;
      this.btnSequencerSingle.Click += new System.EventHandler(this.btnSequencerSingle_Click);
      // 
      // lblSequencerGrouping
      // 
      resources.ApplyResources(this.lblSequencerGrouping, "lblSequencerGrouping");
      this.lblSequencerGrouping.Name = "lblSequencerGrouping";
      // 
      // lblSequencerSingle
      // 
      resources.ApplyResources(this.lblSequencerSingle, "lblSequencerSingle");
      this.lblSequencerSingle.Name = "lblSequencerSingle";
      // 
      // grpJourneyToCrime
      // 
      this.grpJourneyToCrime.Controls.Add(this.lblJourneySymbol);
      this.grpJourneyToCrime.Controls.Add(this.btnJourneySymbol);
      resources.ApplyResources(this.grpJourneyToCrime, "grpJourneyToCrime");
      this.grpJourneyToCrime.Name = "grpJourneyToCrime";
      this.grpJourneyToCrime.TabStop = false;
      // 
      // lblJourneySymbol
      // 
      resources.ApplyResources(this.lblJourneySymbol, "lblJourneySymbol");
      this.lblJourneySymbol.Name = "lblJourneySymbol";
      // 
      // btnJourneySymbol
      // 
      resources.ApplyResources(this.btnJourneySymbol, "btnJourneySymbol");
      this.btnJourneySymbol.Name = "btnJourneySymbol";
      this.btnJourneySymbol.UseVisualStyleBackColor = true;
      this.btnJourneySymbol.Click += new System.EventHandler(this.btnJourneySymbol_Click);
      // 
      // grpCrimeCounts
      // 
      this.grpCrimeCounts.Controls.Add(this.lblCCZeroColour);
      this.grpCrimeCounts.Controls.Add(this.btnCCZeroColour);
      this.grpCrimeCounts.Controls.Add(this.chkCCInverted);
      this.grpCrimeCounts.Controls.Add(this.nudCCClasses);
      this.grpCrimeCounts.Controls.Add(this.lblCCClasses);
      this.grpCrimeCounts.Controls.Add(this.lblCCColourRamp);
      this.grpCrimeCounts.Controls.Add(this.rampCrimeCounts);
      resources.ApplyResources(this.grpCrimeCounts, "grpCrimeCounts");
      this.grpCrimeCounts.Name = "grpCrimeCounts";
      this.grpCrimeCounts.TabStop = false;
      // 
      // lblCCZeroColour
      // 
      resources.ApplyResources(this.lblCCZeroColour, "lblCCZeroColour");
      this.lblCCZeroColour.Name = "lblCCZeroColour";
      // 
      // btnCCZeroColour
      // 
      resources.ApplyResources(this.btnCCZeroColour, "btnCCZeroColour");
      this.btnCCZeroColour.Name = "btnCCZeroColour";
      this.btnCCZeroColour.UseVisualStyleBackColor = true;
      this.btnCCZeroColour.Click += new System.EventHandler(this.btnCCZeroColour_Click);
      // 
      // chkCCInverted
      // 
      resources.ApplyResources(this.chkCCInverted, "chkCCInverted");
      this.chkCCInverted.Name = "chkCCInverted";
      this.chkCCInverted.CheckedChanged += new System.EventHandler(this.chkCCInverted_CheckedChanged);
      // 
      // nudCCClasses
      // 
      resources.ApplyResources(this.nudCCClasses, "nudCCClasses");
      this.nudCCClasses.Maximum = new decimal(new int[] {
                                                          10,
                                                          0,
                                                          0,
                                                          0});
      this.nudCCClasses.Minimum = new decimal(new int[] {
                                                          1,
                                                          0,
                                                          0,
                                                          0});
      this.nudCCClasses.Name = "nudCCClasses";
      this.nudCCClasses.Value = new decimal(new int[] {
                                                        1,
                                                        0,
                                                        0,
                                                        0});
      this.nudCCClasses.ValueChanged += new System.EventHandler(this.nudCCClasses_ValueChanged);
      this.nudCCClasses.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.nudCCClasses_KeyPress);
      // 
      // lblCCClasses
      // 
      resources.ApplyResources(this.lblCCClasses, "lblCCClasses");
      this.lblCCClasses.Name = "lblCCClasses";
      // 
      // lblCCColourRamp
      // 
      resources.ApplyResources(this.lblCCColourRamp, "lblCCColourRamp");
      this.lblCCColourRamp.Name = "lblCCColourRamp";
      // 
      // rampCrimeCounts
      // 
      this.rampCrimeCounts.DrawMode = System.Windows.Forms.DrawMode.OwnerDrawVariable;
      this.rampCrimeCounts.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
      this.rampCrimeCounts.DropDownWidth = 221;
      resources.ApplyResources(this.rampCrimeCounts, "rampCrimeCounts");
      this.rampCrimeCounts.Name = "rampCrimeCounts";
      this.rampCrimeCounts.SelectedIndexChanged += new System.EventHandler(this.rampCrimeCounts_SelectedIndexChanged);
      // 
      // grpDataclocks
      // 
      this.grpDataclocks.Controls.Add(this.lblDCZeroColour);
      this.grpDataclocks.Controls.Add(this.btnDCZeroColour);
      this.grpDataclocks.Controls.Add(this.chkDCInverted);
      this.grpDataclocks.Controls.Add(this.nudDCClasses);
      this.grpDataclocks.Controls.Add(this.lblDCClasses);
      this.grpDataclocks.Controls.Add(this.lblDCColourRamp);
      this.grpDataclocks.Controls.Add(this.rampDataClock);
      resources.ApplyResources(this.grpDataclocks, "grpDataclocks");
      this.grpDataclocks.Name = "grpDataclocks";
      this.grpDataclocks.TabStop = false;
      // 
      // lblDCZeroColour
      // 
      resources.ApplyResources(this.lblDCZeroColour, "lblDCZeroColour");
      this.lblDCZeroColour.Name = "lblDCZeroColour";
      // 
      // btnDCZeroColour
      // 
      resources.ApplyResources(this.btnDCZeroColour, "btnDCZeroColour");
      this.btnDCZeroColour.Name = "btnDCZeroColour";
      this.btnDCZeroColour.UseVisualStyleBackColor = true;
      this.btnDCZeroColour.Click += new System.EventHandler(this.btnDCZeroColour_Click);
      // 
      // chkDCInverted
      // 
      resources.ApplyResources(this.chkDCInverted, "chkDCInverted");
      this.chkDCInverted.Name = "chkDCInverted";
      this.chkDCInverted.CheckedChanged += new System.EventHandler(this.chkDCInverted_CheckedChanged);
      // 
      // nudDCClasses
      // 
      resources.ApplyResources(this.nudDCClasses, "nudDCClasses");
      this.nudDCClasses.Maximum = new decimal(new int[] {
                                                          10,
                                                          0,
                                                          0,
                                                          0});
      this.nudDCClasses.Minimum = new decimal(new int[] {
                                                          3,
                                                          0,
                                                          0,
                                                          0});
      this.nudDCClasses.Name = "nudDCClasses";
      this.nudDCClasses.Value = new decimal(new int[] {
                                                        3,
                                                        0,
                                                        0,
                                                        0});
      this.nudDCClasses.ValueChanged += new System.EventHandler(this.nudDCClasses_ValueChanged);
      this.nudDCClasses.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.nudDCClasses_KeyPress);
      // 
      // lblDCClasses
      // 
      resources.ApplyResources(this.lblDCClasses, "lblDCClasses");
      this.lblDCClasses.Name = "lblDCClasses";
      // 
      // lblDCColourRamp
      // 
      resources.ApplyResources(this.lblDCColourRamp, "lblDCColourRamp");
      this.lblDCColourRamp.Name = "lblDCColourRamp";
      // 
      // rampDataClock
      // 
      this.rampDataClock.DrawMode = System.Windows.Forms.DrawMode.OwnerDrawVariable;
      this.rampDataClock.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
      this.rampDataClock.DropDownWidth = 221;
      resources.ApplyResources(this.rampDataClock, "rampDataClock");
      this.rampDataClock.Name = "rampDataClock";
      this.rampDataClock.SelectedIndexChanged += new System.EventHandler(this.rampDataClock_SelectedIndexChanged);
      // 
      // grpHotspots
      // 
      this.grpHotspots.Controls.Add(this.lblHSZeroColour);
      this.grpHotspots.Controls.Add(this.btnHSZeroColour);
      this.grpHotspots.Controls.Add(this.nudHSClasses);
      this.grpHotspots.Controls.Add(this.lblHSClasses);
      this.grpHotspots.Controls.Add(this.radHSClassified);
      this.grpHotspots.Controls.Add(this.radHSStretched);
      this.grpHotspots.Controls.Add(this.chkHSInverted);
      this.grpHotspots.Controls.Add(this.nudHSTransparancy);
      this.grpHotspots.Controls.Add(this.lblHSTransparancy);
      this.grpHotspots.Controls.Add(this.lblHSColourRamp);
      this.grpHotspots.Controls.Add(this.rampHotspots);
      resources.ApplyResources(this.grpHotspots, "grpHotspots");
      this.grpHotspots.Name = "grpHotspots";
      this.grpHotspots.TabStop = false;
      // 
      // lblHSZeroColour
      // 
      resources.ApplyResources(this.lblHSZeroColour, "lblHSZeroColour");
      this.lblHSZeroColour.Name = "lblHSZeroColour";
      // 
      // btnHSZeroColour
      // 
      resources.ApplyResources(this.btnHSZeroColour, "btnHSZeroColour");
      this.btnHSZeroColour.Name = "btnHSZeroColour";
      this.btnHSZeroColour.UseVisualStyleBackColor = true;
      this.btnHSZeroColour.Click += new System.EventHandler(this.btnHSZeroColour_Click);
      // 
      // nudHSClasses
      // 
      resources.ApplyResources(this.nudHSClasses, "nudHSClasses");
      this.nudHSClasses.Maximum = new decimal(new int[] {
                                                          10,
                                                          0,
                                                          0,
                                                          0});
      this.nudHSClasses.Minimum = new decimal(new int[] {
                                                          3,
                                                          0,
                                                          0,
                                                          0});
      this.nudHSClasses.Name = "nudHSClasses";
      this.nudHSClasses.Value = new decimal(new int[] {
                                                        3,
                                                        0,
                                                        0,
                                                        0});
      this.nudHSClasses.ValueChanged += new System.EventHandler(this.nudHSClasses_ValueChanged);
      this.nudHSClasses.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.nudHSClasses_KeyPress);
      // 
      // lblHSClasses
      // 
      resources.ApplyResources(this.lblHSClasses, "lblHSClasses");
      this.lblHSClasses.Name = "lblHSClasses";
      // 
      // radHSClassified
      // 
      resources.ApplyResources(this.radHSClassified, "radHSClassified");
      this.radHSClassified.Name = "radHSClassified";
      this.radHSClassified.CheckedChanged += new System.EventHandler(this.radHS_CheckedChanged);
      // 
      // radHSStretched
      // 
      this.radHSStretched.Checked = true;
      resources.ApplyResources(this.radHSStretched, "radHSStretched");
      this.radHSStretched.Name = "radHSStretched";
      this.radHSStretched.TabStop = true;
      this.radHSStretched.CheckedChanged += new System.EventHandler(this.radHS_CheckedChanged);
      // 
      // chkHSInverted
      // 
      resources.ApplyResources(this.chkHSInverted, "chkHSInverted");
      this.chkHSInverted.Name = "chkHSInverted";
      this.chkHSInverted.CheckedChanged += new System.EventHandler(this.chkHSInverted_CheckedChanged);
      // 
      // nudHSTransparancy
      // 
      resources.ApplyResources(this.nudHSTransparancy, "nudHSTransparancy");
      this.nudHSTransparancy.Name = "nudHSTransparancy";
      this.nudHSTransparancy.ValueChanged += new System.EventHandler(this.nudHSTransparancy_ValueChanged);
      this.nudHSTransparancy.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.nudHSTransparancy_KeyPress);
      // 
      // lblHSTransparancy
      // 
      resources.ApplyResources(this.lblHSTransparancy, "lblHSTransparancy");
      this.lblHSTransparancy.Name = "lblHSTransparancy";
      // 
      // lblHSColourRamp
      // 
      resources.ApplyResources(this.lblHSColourRamp, "lblHSColourRamp");
      this.lblHSColourRamp.Name = "lblHSColourRamp";
      // 
      // rampHotspots
      // 
      this.rampHotspots.DrawMode = System.Windows.Forms.DrawMode.OwnerDrawVariable;
      this.rampHotspots.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
      this.rampHotspots.DropDownWidth = 221;
      resources.ApplyResources(this.rampHotspots, "rampHotspots");
      this.rampHotspots.Name = "rampHotspots";
      this.rampHotspots.SelectedIndexChanged += new System.EventHandler(this.rampHotspots_SelectedIndexChanged);
      // 
      // tabDateFields
      // 
      this.tabDateFields.Controls.Add(this.grpFormats);
      this.tabDateFields.Controls.Add(this.grpDefaultDateFields);
      resources.ApplyResources(this.tabDateFields, "tabDateFields");
      this.tabDateFields.Name = "tabDateFields";
      // 
      // grpFormats
      // 
      this.grpFormats.Controls.Add(this.lblDateTime);
      this.grpFormats.Controls.Add(this.txtDateTime);
      this.grpFormats.Controls.Add(this.txtTime);
      this.grpFormats.Controls.Add(this.lblTime);
      this.grpFormats.Controls.Add(this.lblDate);
      this.grpFormats.Controls.Add(this.txtDate);
      resources.ApplyResources(this.grpFormats, "grpFormats");
      this.grpFormats.Name = "grpFormats";
      this.grpFormats.TabStop = false;
      // 
      // lblDateTime
      // 
      resources.ApplyResources(this.lblDateTime, "lblDateTime");
      this.lblDateTime.Name = "lblDateTime";
      // 
      // txtDateTime
      // 
      resources.ApplyResources(this.txtDateTime, "txtDateTime");
      this.txtDateTime.Name = "txtDateTime";
      this.txtDateTime.TextChanged += new System.EventHandler(this.txt_TextChanged);
      this.txtDateTime.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.txt_KeyPress);
      // 
      // txtTime
      // 
      resources.ApplyResources(this.txtTime, "txtTime");
      this.txtTime.Name = "txtTime";
      this.txtTime.TextChanged += new System.EventHandler(this.txt_TextChanged);
      this.txtTime.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.txt_KeyPress);
      // 
      // lblTime
      // 
      resources.ApplyResources(this.lblTime, "lblTime");
      this.lblTime.Name = "lblTime";
      // 
      // lblDate
      // 
      resources.ApplyResources(this.lblDate, "lblDate");
      this.lblDate.Name = "lblDate";
      // 
      // txtDate
      // 
      resources.ApplyResources(this.txtDate, "txtDate");
      this.txtDate.Name = "txtDate";
      this.txtDate.TextChanged += new System.EventHandler(this.txt_TextChanged);
      this.txtDate.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.txt_KeyPress);
      // 
      // grpDefaultDateFields
      // 
      this.grpDefaultDateFields.Controls.Add(this.lblFromDate);
      this.grpDefaultDateFields.Controls.Add(this.txtFromDate);
      this.grpDefaultDateFields.Controls.Add(this.txtToDate);
      this.grpDefaultDateFields.Controls.Add(this.lblToDate);
      this.grpDefaultDateFields.Controls.Add(this.lblFromTime);
      this.grpDefaultDateFields.Controls.Add(this.txtFromTime);
      this.grpDefaultDateFields.Controls.Add(this.txtToTime);
      this.grpDefaultDateFields.Controls.Add(this.lblToTime);
      resources.ApplyResources(this.grpDefaultDateFields, "grpDefaultDateFields");
      this.grpDefaultDateFields.Name = "grpDefaultDateFields";
      this.grpDefaultDateFields.TabStop = false;
      // 
      // tabFieldNames
      // 
      this.tabFieldNames.Controls.Add(this.lblLayerNames);
      this.tabFieldNames.Controls.Add(this.lblXCoord);
      this.tabFieldNames.Controls.Add(this.txtYCoord);
      this.tabFieldNames.Controls.Add(this.lblYCoord);
      this.tabFieldNames.Controls.Add(this.txtLabel);
      this.tabFieldNames.Controls.Add(this.txtClassification);
      this.tabFieldNames.Controls.Add(this.lblLabel);
      this.tabFieldNames.Controls.Add(this.lblClassification);
      this.tabFieldNames.Controls.Add(this.txtXCoord);
      this.tabFieldNames.Controls.Add(this.txtLayerNames);
      resources.ApplyResources(this.tabFieldNames, "tabFieldNames");
      this.tabFieldNames.Name = "tabFieldNames";
      // 
      // lblLayerNames
      // 
      resources.ApplyResources(this.lblLayerNames, "lblLayerNames");
      this.lblLayerNames.Name = "lblLayerNames";
      // 
      // txtLayerNames
      // 
      resources.ApplyResources(this.txtLayerNames, "txtLayerNames");
      this.txtLayerNames.Name = "txtLayerNames";
      this.txtLayerNames.TextChanged += new System.EventHandler(this.txt_TextChanged);
      this.txtLayerNames.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.txt_KeyPress);
      // 
      // tabMisc
      // 
      this.tabMisc.Controls.Add(this.grpCoordSys);
      this.tabMisc.Controls.Add(this.grpRecordedAs);
      this.tabMisc.Controls.Add(this.grpStoredAs);
      this.tabMisc.Controls.Add(this.grpStreetmap);
      this.tabMisc.Controls.Add(this.grpLayerOrdering);
      this.tabMisc.Controls.Add(this.grpFieldOrdering);
      resources.ApplyResources(this.tabMisc, "tabMisc");
      this.tabMisc.Name = "tabMisc";
      // 
      // grpCoordSys
      // 
      this.grpCoordSys.Controls.Add(this.btnEditSpatRef);
      this.grpCoordSys.Controls.Add(this.txtSpatRef);
      resources.ApplyResources(this.grpCoordSys, "grpCoordSys");
      this.grpCoordSys.Name = "grpCoordSys";
      this.grpCoordSys.TabStop = false;
      // 
      // btnEditSpatRef
      // 
      resources.ApplyResources(this.btnEditSpatRef, "btnEditSpatRef");
      this.btnEditSpatRef.Name = "btnEditSpatRef";
      this.btnEditSpatRef.UseVisualStyleBackColor = true;
      this.btnEditSpatRef.Click += new System.EventHandler(this.btnEditSpatRef_Click);
      // 
      // txtSpatRef
      // 
      resources.ApplyResources(this.txtSpatRef, "txtSpatRef");
      this.txtSpatRef.Name = "txtSpatRef";
      this.txtSpatRef.ReadOnly = true;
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
      this.radSepDateTime.CheckedChanged += new System.EventHandler(this.rad_CheckedChanged);
      // 
      // radSingleEvent
      // 
      this.radSingleEvent.Checked = true;
      resources.ApplyResources(this.radSingleEvent, "radSingleEvent");
      this.radSingleEvent.Name = "radSingleEvent";
      this.radSingleEvent.TabStop = true;
      this.radSingleEvent.CheckedChanged += new System.EventHandler(this.rad_CheckedChanged);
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
      this.radSingleDate.CheckedChanged += new System.EventHandler(this.rad_CheckedChanged);
      // 
      // radStartEnd
      // 
      resources.ApplyResources(this.radStartEnd, "radStartEnd");
      this.radStartEnd.Name = "radStartEnd";
      this.radStartEnd.CheckedChanged += new System.EventHandler(this.rad_CheckedChanged);
      // 
      // grpStreetmap
      // 
      this.grpStreetmap.Controls.Add(this.nudHighways);
      this.grpStreetmap.Controls.Add(this.lblHighways);
      resources.ApplyResources(this.grpStreetmap, "grpStreetmap");
      this.grpStreetmap.Name = "grpStreetmap";
      this.grpStreetmap.TabStop = false;
      // 
      // nudHighways
      // 
      resources.ApplyResources(this.nudHighways, "nudHighways");
      this.nudHighways.Name = "nudHighways";
      this.nudHighways.ValueChanged += new System.EventHandler(this.nudHighways_ValueChanged);
      this.nudHighways.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.nudHighways_KeyPress);
      // 
      // lblHighways
      // 
      resources.ApplyResources(this.lblHighways, "lblHighways");
      this.lblHighways.Name = "lblHighways";
      // 
      // tabLicence
      // 
      this.tabLicence.Controls.Add(this.grpLicence);
      resources.ApplyResources(this.tabLicence, "tabLicence");
      this.tabLicence.Name = "tabLicence";
      // 
      // grpLicence
      // 
      this.grpLicence.Controls.Add(this.lblLicenceText);
      this.grpLicence.Controls.Add(this.btnLicence);
      this.grpLicence.Controls.Add(this.lblLicence);
      resources.ApplyResources(this.grpLicence, "grpLicence");
      this.grpLicence.Name = "grpLicence";
      this.grpLicence.TabStop = false;
      // 
      // lblLicenceText
      // 
      resources.ApplyResources(this.lblLicenceText, "lblLicenceText");
      this.lblLicenceText.Name = "lblLicenceText";
      // 
      // btnLicence
      // 
      resources.ApplyResources(this.btnLicence, "btnLicence");
      this.btnLicence.Name = "btnLicence";
      this.btnLicence.Click += new System.EventHandler(this.btnLicence_Click);
      // 
      // lblLicence
      // 
      resources.ApplyResources(this.lblLicence, "lblLicence");
      this.lblLicence.Name = "lblLicence";
      // 
      // btnCancel
      // 
      this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
      resources.ApplyResources(this.btnCancel, "btnCancel");
      this.btnCancel.Name = "btnCancel";
      this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
      // 
      // splitter1
      // 
      resources.ApplyResources(this.splitter1, "splitter1");
      this.splitter1.Name = "splitter1";
      this.splitter1.TabStop = false;
      // 
      // panel1
      // 
      this.panel1.Controls.Add(this.btnShowHelp);
      this.panel1.Controls.Add(this.tabControl);
      this.panel1.Controls.Add(this.btnCancel);
      this.panel1.Controls.Add(this.btnSave);
      resources.ApplyResources(this.panel1, "panel1");
      this.panel1.Name = "panel1";
      // 
      // btnShowHelp
      // 
      resources.ApplyResources(this.btnShowHelp, "btnShowHelp");
      this.btnShowHelp.Name = "btnShowHelp";
      this.btnShowHelp.Click += new System.EventHandler(this.btnShowHelp_Click);
      // 
      // axWebBrowser
      // 
      resources.ApplyResources(this.axWebBrowser, "axWebBrowser");
      this.axWebBrowser.OcxState = ((System.Windows.Forms.AxHost.State)(resources.GetObject("axWebBrowser.OcxState")));
      // 
      // frmConfig
      // 
      resources.ApplyResources(this, "$this");
      this.CancelButton = this.btnCancel;
      this.Controls.Add(this.axWebBrowser);
      this.Controls.Add(this.splitter1);
      this.Controls.Add(this.panel1);
      this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
      this.MaximizeBox = false;
      this.MinimizeBox = false;
      this.Name = "frmConfig";
      this.Load += new System.EventHandler(this.frmConfig_Load);
      this.Closing += new System.ComponentModel.CancelEventHandler(this.frmConfig_Closing);
      this.grpLayerOrdering.ResumeLayout(false);
      this.grpFieldOrdering.ResumeLayout(false);
      this.tabControl.ResumeLayout(false);
      this.tabDirectories.ResumeLayout(false);
      this.grpQueryDir.ResumeLayout(false);
      this.grpQueryDir.PerformLayout();
      this.grpAnalysis.ResumeLayout(false);
      this.grpAnalysis.PerformLayout();
      this.tabSymbology.ResumeLayout(false);
      this.pnlSymbology.ResumeLayout(false);
      this.grpRepeatVictGeog.ResumeLayout(false);
      this.grpRepeatVictGeog.PerformLayout();
      ((System.ComponentModel.ISupportInitialize)(this.nudRVSizeTo)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.nudRVSizeFrom)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.nudRVClasses)).EndInit();
      this.grpSequencer.ResumeLayout(false);
      this.grpSequencer.PerformLayout();
      this.grpJourneyToCrime.ResumeLayout(false);
      this.grpJourneyToCrime.PerformLayout();
      this.grpCrimeCounts.ResumeLayout(false);
      this.grpCrimeCounts.PerformLayout();
      ((System.ComponentModel.ISupportInitialize)(this.nudCCClasses)).EndInit();
      this.grpDataclocks.ResumeLayout(false);
      this.grpDataclocks.PerformLayout();
      ((System.ComponentModel.ISupportInitialize)(this.nudDCClasses)).EndInit();
      this.grpHotspots.ResumeLayout(false);
      this.grpHotspots.PerformLayout();
      ((System.ComponentModel.ISupportInitialize)(this.nudHSClasses)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.nudHSTransparancy)).EndInit();
      this.tabDateFields.ResumeLayout(false);
      this.grpFormats.ResumeLayout(false);
      this.grpFormats.PerformLayout();
      this.grpDefaultDateFields.ResumeLayout(false);
      this.grpDefaultDateFields.PerformLayout();
      this.tabFieldNames.ResumeLayout(false);
      this.tabFieldNames.PerformLayout();
      this.tabMisc.ResumeLayout(false);
      this.grpCoordSys.ResumeLayout(false);
      this.grpCoordSys.PerformLayout();
      this.grpRecordedAs.ResumeLayout(false);
      this.grpStoredAs.ResumeLayout(false);
      this.grpStreetmap.ResumeLayout(false);
      ((System.ComponentModel.ISupportInitialize)(this.nudHighways)).EndInit();
      this.tabLicence.ResumeLayout(false);
      this.grpLicence.ResumeLayout(false);
      this.panel1.ResumeLayout(false);
      ((System.ComponentModel.ISupportInitialize)(this.axWebBrowser)).EndInit();
      this.ResumeLayout(false);

    }
    #endregion

    #region Windows.Form Event Methods
    /// <summary>Event hook, manage some of the layout issues related to the form.</summary>
    private void radHS_CheckedChanged(object sender, System.EventArgs e)
    {
      if (radHSStretched.Checked)
      {
        lblHSClasses.Enabled = false;
        nudHSClasses.Enabled = false;
      }
      else
      {
        lblHSClasses.Enabled = true;
        nudHSClasses.Enabled = true;
      }
      btnSave.Enabled = true;
    }

    /// <summary>Event hook, changes the helppage depending on the page being viewed.</summary>
    private void tabControl_SelectedIndexChanged(object sender, System.EventArgs e)
    {
      if (axWebBrowser.Visible)
      {
        ShowHelp(true, tabControl.SelectedIndex);
      }
    }

    /// <summary>Event hook, toggles the display of the helppage and resizes the form.</summary>
    private void btnShowHelp_Click(object sender, System.EventArgs e)
    {
      try
      {
        if (btnShowHelp.Text == (string)_resourceManager.GetResource(c_licenceName, "ShowHelp"))
        {
          btnShowHelp.Text = (string)_resourceManager.GetResource(c_licenceName, "HideHelp");
          axWebBrowser.Visible = true;
          this.Width = this.Width + 278;
          this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.Sizable;
          ShowHelp(true, tabControl.SelectedIndex);
        }
        else
        {
          btnShowHelp.Text = (string)_resourceManager.GetResource(c_licenceName, "ShowHelp");
          this.Width = m_formSizeWidth;
          this.Height = m_formSizeHeight;
          this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
          axWebBrowser.Visible = false;
        }
      }
      catch(System.Exception ex)
      {
        System.Windows.Forms.MessageBox.Show((string)_resourceManager.GetResource(c_licenceName, "ErrorMessage") + " " + (string)_resourceManager.GetResource(c_licenceName, "ShortTitle") + ".\n" + ex.ToString(), (string)_resourceManager.GetResource(c_licenceName, "ShortTitle"));
      }
    }

    /// <summary>Event hook, display the licencing dialog.</summary>
    private void btnLicence_Click(object sender, System.EventArgs e)
    {
      LicensingDialog lD = new LicensingDialog();
      lD.ShowDialog();
      DisplayLicenceStatus();
    }

    /// <summary>Event hook, manage setting initial values when the form is loaded.</summary>
    private void frmConfig_Load(object sender, System.EventArgs e)
    {
      try
      {
        m_formSizeHeight = this.Height;
        m_formSizeWidth = this.Width;
        rampHotspots.Application = m_app;
        rampCrimeCounts.Application = m_app;
        rampDataClock.Application = m_app;

        // Get settings (update incase these have changed since the display was built).
        m_appSettings = new CAApplicationSettings();
        m_appSettings.LoadAppSettings();

        if(!CAUtility.CheckEditSDE())
        {
          txtSDE.Text = (string)_resourceManager.GetResource(c_resources, "NoSDEMessage");
          chkSDE.Enabled = false;
          m_appSettings.UseSDE = false;
        }
        else
        {
          txtSDE.Text = m_appSettings.DefaultSDEConnection;
          chkSDE.Checked = m_appSettings.UseSDE;
          m_appSettings.UseSDE = true;
        }
        txtDirectory.Text = m_appSettings.DefaultDirectory;
        txtStandard.Text = m_appSettings.StandardQueryDirectory;
        txtUser.Text = m_appSettings.UserQueryDirectory;
        txtFromDate.Lines = CAUtility.ConvertArraytoString(m_appSettings.DefaultFromDateFields);
        txtFromTime.Lines = CAUtility.ConvertArraytoString(m_appSettings.DefaultFromTimeFields);
        txtToDate.Lines = CAUtility.ConvertArraytoString(m_appSettings.DefaultToDateFields);
        txtToTime.Lines = CAUtility.ConvertArraytoString(m_appSettings.DefaultToTimeFields);
        txtXCoord.Lines = CAUtility.ConvertArraytoString(m_appSettings.DefaultXCoordFields);
        txtYCoord.Lines = CAUtility.ConvertArraytoString(m_appSettings.DefaultYCoordFields);
        txtClassification.Lines = CAUtility.ConvertArraytoString(m_appSettings.DefaultClassificationFields);
        txtLabel.Lines = CAUtility.ConvertArraytoString(m_appSettings.DefaultLabelFields);
        txtDate.Lines = CAUtility.ConvertArraytoString(m_appSettings.DateFormats);
        txtTime.Lines = CAUtility.ConvertArraytoString(m_appSettings.TimeFormats);
        txtDateTime.Lines = CAUtility.ConvertArraytoString(m_appSettings.DateTimeFormats);
        txtRaster.Text = m_appSettings.DefaultRasterLocation;
        radAlphaLayer.Checked = m_appSettings.LayerAlphaOrder;
        radTOCLayer.Checked = !m_appSettings.LayerAlphaOrder;
        radAlphaField.Checked = m_appSettings.FieldAlphaOrder;
        radTableField.Checked = !m_appSettings.FieldAlphaOrder;
        rampHotspots.SetColorRamp(m_appSettings.HSColourRamp);
        chkHSInverted.Checked = m_appSettings.HSInverted;
        nudHSTransparancy.Value = Convert.ToDecimal(m_appSettings.HSTransparancy);
        rampDataClock.SetColorRamp(m_appSettings.DCColourRamp);
        chkDCInverted.Checked = m_appSettings.DCInverted;
        nudDCClasses.Value = Convert.ToDecimal(m_appSettings.DCClasses);
        rampCrimeCounts.SetColorRamp(m_appSettings.CCColourRamp);
        chkCCInverted.Checked = m_appSettings.CCInverted;
        nudCCClasses.Value = Convert.ToDecimal(m_appSettings.CCClasses);

        radSingleDate.Checked = m_appSettings.DateFormatStamp;
        radStartEnd.Checked = !m_appSettings.DateFormatStamp;
        radSingleEvent.Checked = m_appSettings.DateRecordingSingle;
        radSepDateTime.Checked = !m_appSettings.DateRecordingSingle;
        txtLayerNames.Lines = CAUtility.ConvertArraytoString(m_appSettings.DefaultLayers);
        nudHighways.Value = Convert.ToDecimal(m_appSettings.HighwayPriority);
        radHSStretched.Checked = m_appSettings.HSStretched;
        radHSClassified.Checked = !m_appSettings.HSStretched;
        nudHSClasses.Value = Convert.ToDecimal(m_appSettings.HSClasses);
        
        m_spatRef = CAUtility.CreateSpatialRefFromFactoryCode(m_appSettings.SpatialReference, m_appSettings.XYDomain, m_appSettings.AlternateSpatialReferenceString);
        txtSpatRef.Text = m_spatRef.Name;

        txtSDEConfigKeyword.Text = m_appSettings.DefaultSDEConfigurationKeyword;

        // Convert and display zero value colours.
        System.Drawing.Color clrSelectedColor = System.Drawing.Color.FromArgb(m_appSettings.DCZeroColour);
        UpdateSelectColourButtonImage(btnDCZeroColour, clrSelectedColor, true);
        btnDCZeroColour.Tag = clrSelectedColor;

        clrSelectedColor = System.Drawing.Color.FromArgb(m_appSettings.HSZeroColour);
        UpdateSelectColourButtonImage(btnHSZeroColour, clrSelectedColor, true);
        btnHSZeroColour.Tag = clrSelectedColor;

        clrSelectedColor = System.Drawing.Color.FromArgb(m_appSettings.CCZeroColour);
        UpdateSelectColourButtonImage(btnCCZeroColour, clrSelectedColor, true);
        btnCCZeroColour.Tag = clrSelectedColor;

        //set repeat victimisation geography options.
        nudRVSizeFrom.Value = Convert.ToDecimal(m_appSettings.RVSizeFrom);
        nudRVSizeTo.Value = Convert.ToDecimal(m_appSettings.RVSizeTo);
        nudRVClasses.Value = Convert.ToDecimal(m_appSettings.RVClasses);

        //Journey to Crime**
        _JTCSymbol = m_appSettings.JTCSymbol;
        UpdateSelectSymbolButtonImage(btnJourneySymbol, _JTCSymbol, true);
        
        // Sequencer (Single)**
        _seqSingleSymbol = m_appSettings.SeqSingleSymbol;
        UpdateSelectSymbolButtonImage(btnSequencerSingle, _seqSingleSymbol, true);
        
        // Sequencer (Grouping)**
        _seqGroupSymbol = m_appSettings.SeqGroupSymbol;
        UpdateSelectSymbolButtonImage(btnSequencerGrouping, _seqGroupSymbol, true);
        
        // Repeat Victimisation Geography Distribution (grid template)**
        _rvTemplateSymbol = m_appSettings.RVTemplateSymbol;
        UpdateSelectSymbolButtonImage(btnRVSymbol, _rvTemplateSymbol, false);
        
        // Disable save button until something changes.
        btnSave.Enabled = false;
      }
      catch(System.Exception ex)
      {
        System.Windows.Forms.MessageBox.Show((string)_resourceManager.GetResource(c_licenceName, "ErrorMessage") + " " + (string)_resourceManager.GetResource(c_licenceName, "ShortTitle") + ".\n" + ex.ToString(), (string)_resourceManager.GetResource(c_licenceName, "ShortTitle"));
      }
    }

    /// <summary>Event hook, save configuration.</summary>
    private void btnSave_Click(object sender, System.EventArgs e)
    {
      try
      {
        // Set values based form full.
        m_appSettings.DefaultDirectory = txtDirectory.Text;
        m_appSettings.StandardQueryDirectory = txtStandard.Text;
        m_appSettings.UserQueryDirectory = txtUser.Text;
        m_appSettings.DefaultSDEConnection = txtSDE.Text;
        m_appSettings.UseSDE = chkSDE.Checked;
        m_appSettings.DefaultFromDateFields = new System.Collections.ArrayList(txtFromDate.Lines);
        m_appSettings.DefaultFromTimeFields = new System.Collections.ArrayList(txtFromTime.Lines);
        m_appSettings.DefaultToDateFields = new System.Collections.ArrayList(txtToDate.Lines);
        m_appSettings.DefaultToTimeFields = new System.Collections.ArrayList(txtToTime.Lines);
        m_appSettings.DefaultXCoordFields = new System.Collections.ArrayList(txtXCoord.Lines);
        m_appSettings.DefaultYCoordFields = new System.Collections.ArrayList(txtYCoord.Lines);
        m_appSettings.DefaultClassificationFields = new System.Collections.ArrayList(txtClassification.Lines);
        m_appSettings.DefaultLabelFields = new System.Collections.ArrayList(txtLabel.Lines);
        m_appSettings.DateFormats = new System.Collections.ArrayList(txtDate.Lines);
        m_appSettings.TimeFormats = new System.Collections.ArrayList(txtTime.Lines);
        m_appSettings.DateTimeFormats = new System.Collections.ArrayList(txtDateTime.Lines);
        m_appSettings.DefaultRasterLocation = txtRaster.Text;
        m_appSettings.LayerAlphaOrder = radAlphaLayer.Checked;
        m_appSettings.FieldAlphaOrder = radAlphaField.Checked;
        m_appSettings.HSColourRamp = rampHotspots.GetColorRampAsString();
        m_appSettings.HSInverted = chkHSInverted.Checked;
        m_appSettings.HSTransparancy = Convert.ToByte(nudHSTransparancy.Value);
        m_appSettings.DCColourRamp = rampDataClock.GetColorRampAsString();
        m_appSettings.DCInverted = chkDCInverted.Checked;
        m_appSettings.DCClasses = Convert.ToByte(nudDCClasses.Value);
        m_appSettings.CCColourRamp = rampCrimeCounts.GetColorRampAsString();
        m_appSettings.CCInverted = chkCCInverted.Checked;
        m_appSettings.CCClasses = Convert.ToByte(nudCCClasses.Value);
        m_appSettings.DateFormatStamp = radSingleDate.Checked;
        m_appSettings.DateRecordingSingle = radSingleEvent.Checked;
        m_appSettings.DefaultLayers = new System.Collections.ArrayList(txtLayerNames.Lines);
        m_appSettings.HighwayPriority = Convert.ToInt16(nudHighways.Value);
        m_appSettings.HSStretched = radHSStretched.Checked;
        m_appSettings.HSClasses = Convert.ToByte(nudHSClasses.Value);

        if (chkSDE.Checked && txtSDE.Text == "")
        {
          System.Windows.Forms.MessageBox.Show((string)_resourceManager.GetResource(c_resources, "SDELocation"), (string)_resourceManager.GetResource(c_licenceName, "ShortTitle"));
          return;
        }

        m_appSettings.SpatialReference = m_spatRef.FactoryCode;
        double xmin, ymin, xmax, ymax;
        m_spatRef.GetDomain(out xmin, out xmax, out ymin, out ymax);
        m_appSettings.XYDomain = new XYDomain(xmin, xmax, ymin, ymax);

        if(m_appSettings.SpatialReference == 0)
        {
          m_appSettings.AlternateSpatialReferenceString = _alternateSpatialRefString;
        }
        else
        {
          m_appSettings.AlternateSpatialReferenceString = "";
        }

        // Save default sde configuration keyword.
        m_appSettings.DefaultSDEConfigurationKeyword = txtSDEConfigKeyword.Text;

        System.Drawing.Color clrSelectedColor = (System.Drawing.Color)btnDCZeroColour.Tag;
        m_appSettings.DCZeroColour = clrSelectedColor.ToArgb();
        clrSelectedColor = (System.Drawing.Color)btnHSZeroColour.Tag;
        m_appSettings.HSZeroColour = clrSelectedColor.ToArgb();
        clrSelectedColor = (System.Drawing.Color)btnCCZeroColour.Tag;
        m_appSettings.CCZeroColour = clrSelectedColor.ToArgb();

        //sroe the repeat vistimisation geography options
        m_appSettings.RVSizeFrom = Convert.ToByte(nudRVSizeFrom.Value);
        m_appSettings.RVSizeTo = Convert.ToByte(nudRVSizeTo.Value);
        m_appSettings.RVClasses = Convert.ToByte(nudRVClasses.Value);

        //Journey to Crime**
        m_appSettings.JTCSymbol = _JTCSymbol;
        
        // Sequencer (Single)**
        m_appSettings.SeqSingleSymbol = _seqSingleSymbol;
        
        // Sequencer (Grouping)**
        m_appSettings.SeqGroupSymbol = _seqGroupSymbol;

        // Repeat Victimisation Geography Distribution (grid template)**
        m_appSettings.RVTemplateSymbol = _rvTemplateSymbol;

        // Save and Raise Event.
        m_appSettings.SaveAppSettings();
        OnConfigurationChanged();
        System.Windows.Forms.MessageBox.Show((string)_resourceManager.GetResource(c_resources, "SuccessMessage"), (string)_resourceManager.GetResource(c_licenceName, "ShortTitle"));
        btnSave.Enabled = false;
      }
      catch(System.Exception ex)
      {
        System.Windows.Forms.MessageBox.Show((string)_resourceManager.GetResource(c_licenceName, "ErrorMessage") + " " + (string)_resourceManager.GetResource(c_licenceName, "ShortTitle") + ".\n" + ex.ToString(), (string)_resourceManager.GetResource(c_licenceName, "ShortTitle"));
      }
    }

    /// <summary>Event hook, launch SDE connection browse and selection dialog.</summary>
    private void btnArcSDESave_Click(object sender, System.EventArgs e)
    {
      try
      {
        // Store original SDE String
        string instanceOld = txtSDE.Text;
        string serverNew = txtSDE.Text;
        string instanceNew = txtSDE.Text;
        string databaseOld = instanceNew;
        
        // Build new version of div/server/db as seemed required.
        string strSDE = CAUtility.BrowseToSDEDatabase(this.Handle.ToInt32(), databaseOld, ref serverNew, ref instanceNew);
        if(strSDE == "")
        {
          txtSDE.Text = instanceOld;
        }
        else
        {
          txtSDE.Text = strSDE;
          btnSave.Enabled = true;
        }
      }
      catch(System.Exception ex)
      {
        System.Windows.Forms.MessageBox.Show((string)_resourceManager.GetResource(c_licenceName, "ErrorMessage") + " " + (string)_resourceManager.GetResource(c_licenceName, "ShortTitle") + ".\n" + ex.ToString(), (string)_resourceManager.GetResource(c_licenceName, "ShortTitle"));
      }
    }

    /// <summary>Event hook, lauch directory selection dialog for the default data directory.</summary>
    private void btnDefaultSave_Click(object sender, System.EventArgs e)
    {
      try
      {
        folderBrowserDialog.ShowNewFolderButton = true;
        folderBrowserDialog.Description =  (string)_resourceManager.GetResource(c_resources, "DefaultSave");
        folderBrowserDialog.SelectedPath = txtDirectory.Text;
        DialogResult result = folderBrowserDialog.ShowDialog(this);
        if (result != System.Windows.Forms.DialogResult.Cancel)
        {
          txtDirectory.Text = folderBrowserDialog.SelectedPath;
          btnSave.Enabled = true;
        }
      }
      catch(System.Exception ex)
      {
        System.Windows.Forms.MessageBox.Show((string)_resourceManager.GetResource(c_licenceName, "ErrorMessage") + " " + (string)_resourceManager.GetResource(c_licenceName, "ShortTitle") + ".\n" + ex.ToString(), (string)_resourceManager.GetResource(c_licenceName, "ShortTitle"));
      }
    }

    /// <summary>Event hook, lauch the directory select dialog for the raster data directory.</summary>
    private void btnRasterSave_Click(object sender, System.EventArgs e)
    {
      try
      {
        folderBrowserDialog.ShowNewFolderButton = true;
        folderBrowserDialog.Description =  (string)_resourceManager.GetResource(c_resources, "RasterSave");
        folderBrowserDialog.SelectedPath = txtRaster.Text;
        DialogResult result = folderBrowserDialog.ShowDialog(this);
        if (result != System.Windows.Forms.DialogResult.Cancel)
        {
          txtRaster.Text = folderBrowserDialog.SelectedPath;
          btnSave.Enabled = true;
        }
      }
      catch(System.Exception ex)
      {
        System.Windows.Forms.MessageBox.Show((string)_resourceManager.GetResource(c_licenceName, "ErrorMessage") + " " + (string)_resourceManager.GetResource(c_licenceName, "ShortTitle") + ".\n" + ex.ToString(), (string)_resourceManager.GetResource(c_licenceName, "ShortTitle"));
      }
    }

    /// <summary>Event hook, lauch directory select dialog for the standard queries directory.</summary>
    private void btnStandardSave_Click(object sender, System.EventArgs e)
    {
      try
      {
        folderBrowserDialog.ShowNewFolderButton = true;
        folderBrowserDialog.Description =  (string)_resourceManager.GetResource(c_resources, "StandardSave");
        folderBrowserDialog.SelectedPath = txtStandard.Text;
        DialogResult result = folderBrowserDialog.ShowDialog(this);
        if (result != System.Windows.Forms.DialogResult.Cancel)
        {
          txtStandard.Text = folderBrowserDialog.SelectedPath;
          btnSave.Enabled = true;
        }
      }
      catch(System.Exception ex)
      {
        System.Windows.Forms.MessageBox.Show((string)_resourceManager.GetResource(c_licenceName, "ErrorMessage") + " " + (string)_resourceManager.GetResource(c_licenceName, "ShortTitle") + ".\n" + ex.ToString(), (string)_resourceManager.GetResource(c_licenceName, "ShortTitle"));
      }
    }

    /// <summary>Event hook, lauch directory select dialog for the user queries directory.</summary>
    private void btnUserSave_Click(object sender, System.EventArgs e)
    {
      try
      {
        folderBrowserDialog.ShowNewFolderButton = true;
        folderBrowserDialog.Description =  (string)_resourceManager.GetResource(c_resources, "UserSave");
        folderBrowserDialog.SelectedPath = txtUser.Text;
        DialogResult result = folderBrowserDialog.ShowDialog(this);
        if (result != System.Windows.Forms.DialogResult.Cancel)
        {
          txtUser.Text = folderBrowserDialog.SelectedPath;
          btnSave.Enabled = true;
        }
      }
      catch(System.Exception ex)
      {
        System.Windows.Forms.MessageBox.Show((string)_resourceManager.GetResource(c_licenceName, "ErrorMessage") + " " + (string)_resourceManager.GetResource(c_licenceName, "ShortTitle") + ".\n" + ex.ToString(), (string)_resourceManager.GetResource(c_licenceName, "ShortTitle"));
      }
    }

    #region Fire off Save Button enablement

    /// <summary>Event hook, enable save button.</summary>
    private void chkSDE_CheckedChanged(object sender, System.EventArgs e)
    {
      btnSave.Enabled = true;
    }

    /// <summary>Event hook, enable save button.</summary>
    private void nudHSClasses_ValueChanged(object sender, System.EventArgs e)
    {
      btnSave.Enabled = true;
    }

    /// <summary>Event hook, enable save button.</summary>
    private void rampHotspots_SelectedIndexChanged(object sender, System.EventArgs e)
    {
      btnSave.Enabled = true;
    }

    /// <summary>Event hook, enable save button.</summary>
    private void chkHSInverted_CheckedChanged(object sender, System.EventArgs e)
    {
      btnSave.Enabled = true;
    }

    /// <summary>Event hook, enable save button.</summary>
    private void nudHSTransparancy_ValueChanged(object sender, System.EventArgs e)
    {
      btnSave.Enabled = true;
    }

    /// <summary>Event hook, enable save button.</summary>
    private void rampDataClock_SelectedIndexChanged(object sender, System.EventArgs e)
    {
      btnSave.Enabled = true;
    }

    /// <summary>Event hook, enable save button.</summary>
    private void chkDCInverted_CheckedChanged(object sender, System.EventArgs e)
    {
      btnSave.Enabled = true;
    }

    /// <summary>Event hook, enable save button.</summary>
    private void nudDCClasses_ValueChanged(object sender, System.EventArgs e)
    {
      btnSave.Enabled = true;
    }

    /// <summary>Event hook, enable save button.</summary>
    private void nudHSClasses_KeyPress(object sender, System.Windows.Forms.KeyPressEventArgs e)
    {
      btnSave.Enabled = true;
    }

    /// <summary>Event hook, enable save button.</summary>
    private void nudHSTransparancy_KeyPress(object sender, System.Windows.Forms.KeyPressEventArgs e)
    {
      btnSave.Enabled = true;
    }

    /// <summary>Event hook, enable save button.</summary>
    private void nudDCClasses_KeyPress(object sender, System.Windows.Forms.KeyPressEventArgs e)
    {
      btnSave.Enabled = true;
    }

    /// <summary>Event hook, enable save button.</summary>
    private void rampCrimeCounts_SelectedIndexChanged(object sender, System.EventArgs e)
    {
      btnSave.Enabled = true;
    }

    /// <summary>Event hook, enable save button.</summary>
    private void rampSequencer_SelectedIndexChanged(object sender, System.EventArgs e)
    {
      btnSave.Enabled = true;
    }

    /// <summary>Event hook, enable save button.</summary>
    private void chkSInverted_CheckedChanged(object sender, System.EventArgs e)
    {
      btnSave.Enabled = true;
    }

    /// <summary>Event hook, enable save button.</summary>
    private void chkCCInverted_CheckedChanged(object sender, System.EventArgs e)
    {
      btnSave.Enabled = true;
    }

    /// <summary>Event hook, enable save button.</summary>
    private void nudCCClasses_ValueChanged(object sender, System.EventArgs e)
    {
      btnSave.Enabled = true;
    }

    /// <summary>Event hook, enable save button.</summary>
    private void nudCCClasses_KeyPress(object sender, System.Windows.Forms.KeyPressEventArgs e)
    {
      btnSave.Enabled = true;
    }

    /// <summary>Event hook, enable save button.</summary>
    private void txt_TextChanged(object sender, System.EventArgs e)
    {
      btnSave.Enabled = true;
    }

    /// <summary>Event hook, enable save button.</summary>
    private void txt_KeyPress(object sender, System.Windows.Forms.KeyPressEventArgs e)
    {
      btnSave.Enabled = true;
    }

    /// <summary>Event hook, enable save button.</summary>
    private void rad_CheckedChanged(object sender, System.EventArgs e)
    {
      btnSave.Enabled = true;
    }

    /// <summary>Event hook, enable save button.</summary>
    private void nudHighways_ValueChanged(object sender, System.EventArgs e)
    {
      btnSave.Enabled = true;
    }

    /// <summary>Event hook, enable save button.</summary>
    private void nudHighways_KeyPress(object sender, System.Windows.Forms.KeyPressEventArgs e)
    {
      btnSave.Enabled = true;
    }
    #endregion

    /// <summary>Event hook, ask user if they want to save data.</summary>
    private void btnCancel_Click(object sender, System.EventArgs e)
    {
      try
      {
        if(btnSave.Enabled)
        {
          DialogResult result = System.Windows.Forms.MessageBox.Show((string)_resourceManager.GetResource(c_resources, "SaveSettings"), (string)_resourceManager.GetResource(c_licenceName, "ShortTitle"), MessageBoxButtons.YesNoCancel, MessageBoxIcon.Question);
          if(result == DialogResult.Yes)
          {
            btnSave_Click(null, null);
          }
          else if(result == DialogResult.Cancel)
          {
            m_closeForm = false;
          }
        }
      }
      catch(System.Exception ex)
      {
        System.Windows.Forms.MessageBox.Show((string)_resourceManager.GetResource(c_licenceName, "ErrorMessage") + " " + (string)_resourceManager.GetResource(c_licenceName, "ShortTitle") + ".\n" + ex.ToString(), (string)_resourceManager.GetResource(c_licenceName, "ShortTitle"));
      }
    }

    /// <summary>Event hook, stop form closing (if cancel clicked).</summary>
    private void frmConfig_Closing(object sender, System.ComponentModel.CancelEventArgs e)
    {
      if(!m_closeForm)
      {
        e.Cancel = true;
        m_closeForm = true;
      }
    }
    #endregion

    private void nudRVSizeFrom_ValueChanged(object sender, EventArgs e)
    {
      if (nudRVSizeFrom.Value >= nudRVSizeTo.Value && nudRVSizeTo.Value != nudRVSizeTo.Minimum)
      {
        // Alert the user.
        System.Windows.Forms.MessageBox.Show("From size should be smaller than To size - resetting to valid value");
        nudRVSizeFrom.Value = nudRVSizeTo.Value - 1;
        return;
      }
      btnSave.Enabled = true;
    }

    private void nudRVSizeFrom_KeyPress(object sender, System.Windows.Forms.KeyPressEventArgs e)
    {
      if (nudRVSizeFrom.Value >= nudRVSizeTo.Value && nudRVSizeTo.Value != nudRVSizeTo.Minimum)
      {
        // Alert the user.
        System.Windows.Forms.MessageBox.Show("From size should be smaller than To size - resetting to valid value");
        nudRVSizeFrom.Value = nudRVSizeTo.Value - 1;
        return;
      }
      btnSave.Enabled = true;
    }

    private void nudRVSizeTo_ValueChanged(object sender, EventArgs e)
    {
      if (nudRVSizeFrom.Value >= nudRVSizeTo.Value && nudRVSizeFrom.Value != nudRVSizeFrom.Maximum)
      {
        // Alert the user.
        System.Windows.Forms.MessageBox.Show("From size should be smaller than To size - resetting to valid value");
        nudRVSizeTo.Value = nudRVSizeFrom.Value + 1;
        return;
      }
      btnSave.Enabled = true;
    }

    private void nudRVSizeTo_KeyPress(object sender, System.Windows.Forms.KeyPressEventArgs e)
    {
      if (nudRVSizeFrom.Value >= nudRVSizeTo.Value && nudRVSizeFrom.Value != nudRVSizeFrom.Maximum)
      {
        // Alert the user.
        System.Windows.Forms.MessageBox.Show("From size should be smaller than To size - resetting to valid value");
        nudRVSizeTo.Value = nudRVSizeFrom.Value + 1;
        return;
      }
      btnSave.Enabled = true;
    }

    private void nudRVClasses_ValueChanged(object sender, EventArgs e)
    {
      btnSave.Enabled = true;
    }

    private void btnEditSpatRef_Click(object sender, EventArgs e)
    {
      ISpatialReferenceDialog2 spatRefDialog = null;
      try
      {
        spatRefDialog = new SpatialReferenceDialogClass();
        ISpatialReference spatialReferenceNew = spatRefDialog.DoModalEdit(m_spatRef, true, false, false, false, false, true, false, 0);
        if(spatialReferenceNew != null)
        {
          m_spatRef = spatialReferenceNew;
          txtSpatRef.Text = m_spatRef.Name;
          if(m_spatRef.Name != "Unknown")
          {
            if(m_spatRef.FactoryCode == 0)
            {
              IESRISpatialReferenceGEN esriSR = (IESRISpatialReferenceGEN)m_spatRef;
              string sOut = "";
              int iOut;
              esriSR.ExportToESRISpatialReference(out sOut, out iOut);
              _alternateSpatialRefString = sOut;
            }
            else
            {
              _alternateSpatialRefString = "";
            }
          }
          else
          {
            _alternateSpatialRefString = "";
            System.Windows.Forms.MessageBox.Show((string)_resourceManager.GetResource(c_licenceName, "ErrorMessage") + " " + (string)_resourceManager.GetResource(c_licenceName, "ShortTitle") + ".\n" + (string)_resourceManager.GetResource(c_licenceName, "SpatRefUnknown"), (string)_resourceManager.GetResource(c_licenceName, "ShortTitle"));
          }
          btnSave.Enabled = true;
        }
      }
      catch(System.Exception ex)
      {
        System.Windows.Forms.MessageBox.Show((string)_resourceManager.GetResource(c_licenceName, "ErrorMessage") + " " + (string)_resourceManager.GetResource(c_licenceName, "ShortTitle") + ".\n" + ex.ToString(), (string)_resourceManager.GetResource(c_licenceName, "ShortTitle"));
      }
      finally
      {
        spatRefDialog = null;
      }
    }

    private void btnHSZeroColour_Click(object sender, EventArgs e)
    {
      try
      {
        ESRI.ArcGIS.esriSystem.tagRECT RECT = new ESRI.ArcGIS.esriSystem.tagRECT();
        System.Drawing.Rectangle rect = btnHSZeroColour.RectangleToScreen(btnHSZeroColour.ClientRectangle);
        RECT.left = rect.Right;
        RECT.right = rect.Left;
        RECT.bottom = rect.Top;
        RECT.top = rect.Bottom;

        System.Drawing.Color clrSelectedColor = (System.Drawing.Color)btnHSZeroColour.Tag;
        IRgbColor pRgbColour = new RgbColorClass();

        pRgbColour.Red = clrSelectedColor.R;
        pRgbColour.Green = clrSelectedColor.G;
        pRgbColour.Blue = clrSelectedColor.B;
        pRgbColour.Transparency= clrSelectedColor.A;

        IColorPalette colorPalette = new ColorPaletteClass();
        colorPalette.TrackPopupMenu(ref RECT, pRgbColour, true, this.Handle.ToInt32());
        if (colorPalette.Color == null)
          return;
        pRgbColour = (IRgbColor)colorPalette.Color;
        clrSelectedColor = System.Drawing.Color.FromArgb(pRgbColour.Transparency, pRgbColour.Red, pRgbColour.Green, pRgbColour.Blue);
        
        UpdateSelectColourButtonImage(btnHSZeroColour, clrSelectedColor, true);
        btnHSZeroColour.Tag = clrSelectedColor;

        btnSave.Enabled = true;
      }
      catch(System.Exception ex)
      {
        System.Windows.Forms.MessageBox.Show((string)_resourceManager.GetResource(c_licenceName, "ErrorMessage") + " " + (string)_resourceManager.GetResource(c_licenceName, "ShortTitle") + ".\n" + ex.ToString(), (string)_resourceManager.GetResource(c_licenceName, "ShortTitle"));
      }
    }

    private void btnDCZeroColour_Click(object sender, EventArgs e)
    {
      try
      {
        ESRI.ArcGIS.esriSystem.tagRECT RECT = new ESRI.ArcGIS.esriSystem.tagRECT();
        System.Drawing.Rectangle rect = btnDCZeroColour.RectangleToScreen(btnDCZeroColour.ClientRectangle);
        RECT.left = rect.Right;
        RECT.right = rect.Left;
        RECT.bottom = rect.Top;
        RECT.top = rect.Bottom;

        System.Drawing.Color clrSelectedColor = (System.Drawing.Color)btnDCZeroColour.Tag;
        IRgbColor pRgbColour = new RgbColorClass();

        pRgbColour.Red = clrSelectedColor.R;
        pRgbColour.Green = clrSelectedColor.G;
        pRgbColour.Blue = clrSelectedColor.B;
        pRgbColour.Transparency= clrSelectedColor.A;

        IColorPalette colorPalette = new ColorPaletteClass();
        colorPalette.TrackPopupMenu(ref RECT, pRgbColour, true, this.Handle.ToInt32());
        if (colorPalette.Color == null)
          return;
        pRgbColour = (IRgbColor)colorPalette.Color;
        clrSelectedColor = System.Drawing.Color.FromArgb(pRgbColour.Transparency, pRgbColour.Red, pRgbColour.Green, pRgbColour.Blue);
        
        UpdateSelectColourButtonImage(btnDCZeroColour, clrSelectedColor, true);
        btnDCZeroColour.Tag = clrSelectedColor;

        btnSave.Enabled = true;
      }
      catch(System.Exception ex)
      {
        System.Windows.Forms.MessageBox.Show((string)_resourceManager.GetResource(c_licenceName, "ErrorMessage") + " " + (string)_resourceManager.GetResource(c_licenceName, "ShortTitle") + ".\n" + ex.ToString(), (string)_resourceManager.GetResource(c_licenceName, "ShortTitle"));
      }
    }

    private void btnCCZeroColour_Click(object sender, EventArgs e)
    {
      try
      {
        ESRI.ArcGIS.esriSystem.tagRECT RECT = new ESRI.ArcGIS.esriSystem.tagRECT();
        System.Drawing.Rectangle rect = btnCCZeroColour.RectangleToScreen(btnCCZeroColour.ClientRectangle);
        RECT.left = rect.Right;
        RECT.right = rect.Left;
        RECT.bottom = rect.Top;
        RECT.top = rect.Bottom;

        System.Drawing.Color clrSelectedColor = (System.Drawing.Color)btnCCZeroColour.Tag;
        IRgbColor pRgbColour = new RgbColorClass();

        pRgbColour.Red = clrSelectedColor.R;
        pRgbColour.Green = clrSelectedColor.G;
        pRgbColour.Blue = clrSelectedColor.B;
        pRgbColour.Transparency= clrSelectedColor.A;

        IColorPalette colorPalette = new ColorPaletteClass();
        colorPalette.TrackPopupMenu(ref RECT, pRgbColour, true, this.Handle.ToInt32());
        if (colorPalette.Color == null)
          return;
        pRgbColour = (IRgbColor)colorPalette.Color;
        clrSelectedColor = System.Drawing.Color.FromArgb(pRgbColour.Transparency, pRgbColour.Red, pRgbColour.Green, pRgbColour.Blue);
        
        UpdateSelectColourButtonImage(btnCCZeroColour, clrSelectedColor, true);
        btnCCZeroColour.Tag = clrSelectedColor;

        btnSave.Enabled = true;
      }
      catch(System.Exception ex)
      {
        System.Windows.Forms.MessageBox.Show((string)_resourceManager.GetResource(c_licenceName, "ErrorMessage") + " " + (string)_resourceManager.GetResource(c_licenceName, "ShortTitle") + ".\n" + ex.ToString(), (string)_resourceManager.GetResource(c_licenceName, "ShortTitle"));
      }
    }

  	#region Private(to class) Methods

    /// <summary>Method to show helppage and position of latest page visited.</summary>
    private void ShowHelp(bool show, int page)
    {
      try
      {
        string webPageName;
        object nullObject = null;
        if (show)
        {
          switch (page)
          {
            case 0:
              webPageName = "Directories";
              break;
            case 1:
              webPageName = "Symbology";
              break;
            case 2:
              webPageName = "DateTimeFields";
              break;
            case 3:
              webPageName = "LayerFieldNames";
              break;
            case 4:
              webPageName = "Misc";
              break;
            default:
              webPageName = "Licence";
              break;
          }
          axWebBrowser.Navigate(CAUtility.GetPanelHelpPage("Configuration:" + webPageName),ref nullObject, ref nullObject, ref nullObject, ref nullObject);
        }
        else
        {
          axWebBrowser.Navigate("", ref nullObject, ref nullObject, ref nullObject, ref nullObject);
        }
      }
      catch(System.Exception ex)
      {
        System.Windows.Forms.MessageBox.Show((string)_resourceManager.GetResource(c_licenceName, "ErrorMessage") + " " + (string)_resourceManager.GetResource(c_licenceName, "ShortTitle") + ".\n" + ex.ToString(), (string)_resourceManager.GetResource(c_licenceName, "ShortTitle"));
      }
    }

    /// <summary>Method to display the users licence and expiry status.</summary>
    private void DisplayLicenceStatus()
    {
      string status = (string)_resourceManager.GetResource(c_resources, "StatusInvalid");
      string expiry = (string)_resourceManager.GetResource(c_resources, "ExpiryNA");
      try
      {
        // Get Product Licence and display information.
        CALicence licence = new CALicence();
        if (licence.State == ProductLicenceState.plsInvalid | licence.State == ProductLicenceState.plsTampered | licence.State == ProductLicenceState.plsConfuddled)
        {
          status = (string)_resourceManager.GetResource(c_resources, "StatusInvalid");
        }
        else if (licence.IsCALicenced == true)
        {
          status = (string)_resourceManager.GetResource(c_resources, "StatusValid");
        }
        else if (licence.HasExpired == true)
        {
          status = (string)_resourceManager.GetResource(c_resources, "StatusExpired");
        }
        else if (licence.EvaluationCopy == true)
        {
          status = (string)_resourceManager.GetResource(c_resources, "StatusEvaluation");
        }
        else
        {
          status = (string)_resourceManager.GetResource(c_resources, "StatusInvalid");
        }
        if (licence.ExpiryDate == null)
        {
          expiry = (string)_resourceManager.GetResource(c_resources, "ExpiryNA");
        }
        else
        {
          expiry = licence.ExpiryDate.Value.ToShortDateString();
        }
        lblLicence.Text = (string)_resourceManager.GetResource(c_resources, "LicenceInfo") + "\n\n" + (string)_resourceManager.GetResource(c_resources, "LicenceStatus") + " " + status + "\n\n" + (string)_resourceManager.GetResource(c_resources, "LicenceExpires") + " " + expiry;
      }
      catch(System.Exception ex)
      {
        System.Windows.Forms.MessageBox.Show((string)_resourceManager.GetResource(c_licenceName, "ErrorMessage") + " " + (string)_resourceManager.GetResource(c_licenceName, "ShortTitle") + ".\n" + ex.ToString(), (string)_resourceManager.GetResource(c_licenceName, "ShortTitle"));
      }
    }

    protected virtual void OnConfigurationChanged()
    {
      if (ConfigurationChanged != null)
      {
        // An event is being fired, call all the delegate methods.
        ConfigurationChanged();
      }
    }

    private void btnJourneySymbol_Click(object sender, EventArgs e)
    {
      try
      {
        ISymbolSelector pSS = new SymbolSelectorClass();
        if (_JTCSymbol == null)
        {
          ISimpleLineSymbol newLine = new SimpleLineSymbolClass();
          pSS.AddSymbol((ISymbol)newLine);
        }
        else
        {
          pSS.AddSymbol(_JTCSymbol);
        }
        if (pSS.SelectSymbol(0))
        {
          _JTCSymbol = pSS.GetSymbolAt(0);
        }
        btnSave.Enabled = true;
        UpdateSelectSymbolButtonImage(btnJourneySymbol, _JTCSymbol, true);
      }
      catch (System.Exception ex)
      {
        System.Windows.Forms.MessageBox.Show((string)_resourceManager.GetResource(c_licenceName, "ErrorMessage") + " " + (string)_resourceManager.GetResource(c_licenceName, "ShortTitle") + ".\n" + ex.ToString(), (string)_resourceManager.GetResource(c_licenceName, "ShortTitle"));
      }
    }

    private void btnSequencerSingle_Click(object sender, EventArgs e)
    {
      try
      {
        ISymbolSelector pSS = new SymbolSelectorClass();
        if (_seqSingleSymbol == null)
        {
          ISimpleLineSymbol newLine = new SimpleLineSymbolClass();
          pSS.AddSymbol((ISymbol)newLine);
        }
        else
        {
          pSS.AddSymbol(_seqSingleSymbol);
        }
        if (pSS.SelectSymbol(0))
        {
          _seqSingleSymbol = pSS.GetSymbolAt(0);
        }
        btnSave.Enabled = true;
        UpdateSelectSymbolButtonImage(btnSequencerSingle, _seqSingleSymbol, true);
      }
      catch (System.Exception ex)
      {
        System.Windows.Forms.MessageBox.Show((string)_resourceManager.GetResource(c_licenceName, "ErrorMessage") + " " + (string)_resourceManager.GetResource(c_licenceName, "ShortTitle") + ".\n" + ex.ToString(), (string)_resourceManager.GetResource(c_licenceName, "ShortTitle"));
      }
    }

    private void btnSequencerGrouping_Click(object sender, EventArgs e)
    {
      try
      {
        ISymbolSelector pSS = new SymbolSelectorClass();
        if (_seqGroupSymbol == null)
        {
          ISimpleLineSymbol newLine = new SimpleLineSymbolClass();
          pSS.AddSymbol((ISymbol)newLine);
        }
        else
        {
          pSS.AddSymbol(_seqGroupSymbol);
        }
        if (pSS.SelectSymbol(0))
        {
          _seqGroupSymbol = pSS.GetSymbolAt(0);
        }
        btnSave.Enabled = true;
        UpdateSelectSymbolButtonImage(btnSequencerGrouping, _seqGroupSymbol, true);
      }
      catch (System.Exception ex)
      {
        System.Windows.Forms.MessageBox.Show((string)_resourceManager.GetResource(c_licenceName, "ErrorMessage") + " " + (string)_resourceManager.GetResource(c_licenceName, "ShortTitle") + ".\n" + ex.ToString(), (string)_resourceManager.GetResource(c_licenceName, "ShortTitle"));
      }
    }

    private void btnRVSymbol_Click(object sender, EventArgs e)
    {
      try
      {
        ISymbolSelector pSS = new SymbolSelectorClass();
        if (_rvTemplateSymbol == null)
        {
          ISimpleMarkerSymbol newLine = new SimpleMarkerSymbolClass();
          pSS.AddSymbol((ISymbol)newLine);
        }
        else
        {
          pSS.AddSymbol(_rvTemplateSymbol);
        }
        if (pSS.SelectSymbol(0))
        {
          _rvTemplateSymbol = pSS.GetSymbolAt(0);
        }
        btnSave.Enabled = true;
        UpdateSelectSymbolButtonImage(btnRVSymbol, _rvTemplateSymbol, false);
      }
      catch (System.Exception ex)
      {
        System.Windows.Forms.MessageBox.Show((string)_resourceManager.GetResource(c_licenceName, "ErrorMessage") + " " + (string)_resourceManager.GetResource(c_licenceName, "ShortTitle") + ".\n" + ex.ToString(), (string)_resourceManager.GetResource(c_licenceName, "ShortTitle"));
      }
    }

    private void UpdateSelectColourButtonImage(System.Windows.Forms.Button button, System.Drawing.Color selectedColour, bool statusEnabled)
    {
      
      System.Drawing.Graphics g;
      System.Drawing.Bitmap bmp = new System.Drawing.Bitmap(40, 22);
      g = System.Drawing.Graphics.FromImage(bmp);

      // Clear everything back to default button colour.
      g.Clear(button.BackColor);
      
      if (statusEnabled)
      {    
        for (int x = 2; x < 24; x += 2)
        {
	        g.FillRectangle(new System.Drawing.SolidBrush(System.Drawing.Color.Black), x, 1, 1, 1);
	        g.FillRectangle(new System.Drawing.SolidBrush(System.Drawing.Color.Black), x - 1, 18, 1, 1);
        }
        for (int y = 2; y < 20; y += 2)
        {
          g.FillRectangle(new System.Drawing.SolidBrush(System.Drawing.Color.Black), 1, y, 1, 1);
          g.FillRectangle(new System.Drawing.SolidBrush(System.Drawing.Color.Black), 22, y - 1, 1, 1);
        }       
      }
      else
      {
        g.FillRectangle(new System.Drawing.SolidBrush(System.Drawing.Color.DarkGray), 2, 2, 20, 16);
      }
      g.FillRectangle(new System.Drawing.SolidBrush(selectedColour), 3, 3, 18, 14);
      
      g.FillRectangle(new System.Drawing.SolidBrush(System.Drawing.Color.DarkGray), 25, 2, 1, 16);
      g.FillRectangle(new System.Drawing.SolidBrush(System.Drawing.Color.White), 26, 2, 1, 16);

      g.FillRectangle(new System.Drawing.SolidBrush(System.Drawing.Color.Black), 30, 9, 5, 1);
      g.FillRectangle(new System.Drawing.SolidBrush(System.Drawing.Color.Black), 31, 10, 3, 1);
      g.FillRectangle(new System.Drawing.SolidBrush(System.Drawing.Color.Black), 32, 11, 1, 1);

      button.Image = bmp;
      bmp = null;
    }

    #endregion
  }
}
