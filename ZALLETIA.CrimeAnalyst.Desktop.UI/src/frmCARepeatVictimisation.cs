/*
 * Runs a three-step wizard that collects settings for a repeat victimisation analysis on point
 * layers in ArcMap, then hands them to CARepeatVictimisationCreator. m_curStep records the visible
 * step (0 method, 1 fields, 2 output). btnOK_Click and btnBack_Click swap the panels and move the
 * step, and EnableNextFinish relabels and enables the buttons to match. The spatial method jumps
 * from step 0 straight to step 2. The constructor picks the output workspace and default names,
 * Load restores earlier choices from a RepeatDefaults object, and the Closed handler writes them
 * back. On Finish, StartProcess either builds a feature class of dissolved points and can add it
 * as a graduated-symbol layer, or summarises chosen fields into a table and adds it to the map
 * unless the map already holds it.
 */
using System;
using System.Collections;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using ESRI.ArcGIS.ArcMapUI;
using ESRI.ArcGIS.Geodatabase;
using ESRI.ArcGIS.Geometry;
using ESRI.ArcGIS.Display;
using ESRI.ArcGIS.esriSystem;
using ESRI.ArcGIS.Framework;
using ESRI.ArcGIS.Carto;
using ESRI.ArcGIS.CartoUI;
using ZALLETIA.CrimeAnalyst.Core;
using ZALLETIA.CrimeAnalyst.Tools;
using ZALLETIA.CrimeAnalyst.Tools.RepeatVictimisation;
using ZALLETIA.AxSHDocVw;

namespace ZALLETIA.CrimeAnalyst.Desktop.UI
{
	/// <summary>
	/// Repeat victimisation Dialog form for integration into panel
	/// </summary>
    public class frmCARepeatVictimisation : System.Windows.Forms.Form
    {	
		/// <summary>
		/// Resource section used for every dialog-specific string, icon and help page, as opposed
		/// to the shared "CrimeAnalyst" section.
		/// </summary>
		private const string c_resources = "Repeat";
		/// <summary>
		/// c_countField names the field that CreateRenderer symbolises when a spatial result is
		/// added to the map.
		/// </summary>
		private const int c_symbolSizeMultiplier = 4;private const string c_countField = "Tot_Count";
		#region Variable Declaration

        /// <summary>The Step currently on</summary>
		private int m_curStep;

        /// <summary>Work Space Path for tables</summary>
		private string m_workSpacePathTab;

        /// <summary>The output name for tables</summary>
        private string m_outNameTabSingle;

        /// <summary>The output name for tables</summary>
        private string m_outNameTabMulti;

		/// <summary>Config keyword (for SDE)</summary>
		private string m_configKeyword;

		/// <summary>Is this replacing the output object</summary>
		private bool m_replacingObject;

        /// <summary>The data base type of the output feature class</summary>
        private CAUtility.CADataTypes m_DBTypeFC;

        /// <summary>The data base type of the output table</summary>
		private CAUtility.CADataTypes m_DBTypeTab;

        /// <summary>The work space for the feature class</summary>
		private string m_workSpacePathFC;

		/// <summary>The output name for the feature class</summary>
		private string m_outNameFC;

		#endregion

        #region Properties...
		/// <summary>
		/// Default Settings for this dialog
		/// </summary>
		public RepeatDefaults Defaults
		{
			// Returns the defaults object whose fields the Closed handler overwrites with the
			// user's last choices, so read it after the form has closed.
			get{return m_repeatDefaults;}
		}
		#endregion

		#region ESRI Variables

		/// <summary>The ArcMap Application</summary>
		IApplication m_app;

		#endregion

		#region CrimeAnalyst Variables

		/// <summary>Application settings</summary>
		CAApplicationSettings m_AppSettings = null;
		/// <summary>Progress Dialog</summary>
		CAProgressDialog m_progDlg = null;

		#endregion

		#region Windows Form Declarations
		private Label lblStageName1;
		private RadioButton radSingle;
		private RadioButton radMultiple;
		private RadioButton radSpatial;
		private Label lblSingle;
		private Label lblMultiple;
		private Label lblSpatial;
		private GroupBox grpSingleField;
		private ComboBox cboLayer;
		private Label lblLayer;
		private ComboBox cboSingleField;
		private Label lblSingleField;
		private GroupBox grpMultipleFields;
		private ComboBox cboMultpleField1;
		private Label lblMultipleField1;
		private ComboBox cboMultpleField2;
		private Label lblMultipleField2;
		private ComboBox cboMultpleField3;
		private Label lblMultipleField3;
		private Label lblStageName2;
		private Panel pnlLayer;
		private Button btnBack;
		private Button btnShowHelp;
		private Button btnOK;
		private Button btnCancel;
		/// <summary>
		/// Step 1 panel holding the layer picker and either the single-field or the multiple-field
		/// group.
		/// </summary>
		private Panel pnlFindRepeats;
		/// <summary>
		/// Step 0 panel where the analysis method is chosen with radSingle, radMultiple or
		/// radSpatial.
		/// </summary>
		private Panel pnlFunction;
		private Panel panel1;
		private Splitter splitter1;
		private PictureBox pictureBox1;
		private PictureBox picBranding;
		private ToolTip toolTip;
		private CheckBox chkSelection;
		private CheckBox chkNull1;
		private CheckBox chkNull2;
		private CheckBox chkNull3;
		/// <summary>
		/// Step 2 panel with the save location, plus either the report-size options or the spatial
		/// rounding options.
		/// </summary>
		private Panel pnlOutput;
		private Label lblOutput;
		private GroupBox grpSpatialSettings;
		private CheckBox chkInclude;
		private CheckBox chkAddLayer;
		private GroupBox grpOutput;
		private RadioButton radFullReport;
		private Label lblTopPercent;
		private NumericUpDown nudTopPercent;
		private RadioButton radTopPercent;
		private Label lblTopRecords;
		private NumericUpDown nudTopRecords;
		private RadioButton radTopRecords;
		private GroupBox grpSaveAs;
		private Button btnSaveAs;
		private TextBox txtSaveAs;
		private Label lblExcludeNulls;
		private RadioButton radUseExact;
		private RadioButton radRound;
		private ComboBox cboRounding;
		/// <summary>
		/// Shown only for the spatial method, because that method reads its layer from cboGeoLayer
		/// instead of cboLayer.
		/// </summary>
		private Panel pnlGeoLayer;
		private ComboBox cboGeoLayer;
		private Label lblGeoLayer;
		private CheckBox chkGeoSelection;
		/// <summary>
		/// Help pane that btnShowHelp_Click reveals by widening the form and fills through
		/// ShowHelp.
		/// </summary>
		private AxWebBrowser axWebBrowser;
		private CheckBox chkNullSingle;
		private System.ComponentModel.IContainer components;

		/// <summary>
		/// Shared resource manager instance that supplies all captions, file names and images used
		/// below.
		/// </summary>
		private CAResourceManager _resourceManager = CAResourceManager.Instance;

		#endregion

		/// <summary>The height and width of the form</summary>
		private int m_formSizeWidth;
		/// <summary>
		/// Width and height are captured in the Load handler and restored when the help pane is
		/// hidden.
		/// </summary>
		private int m_formSizeHeight;

		/// <summary>
		/// Choices from an earlier run; Load copies them into the controls and the Closed handler
		/// copies the controls back.
		/// </summary>
		private RepeatDefaults m_repeatDefaults;

		#region Constructor/Destructor
		
		/// <summary>
		/// A dialog form for run the repeat victimisation
		/// </summary>
		public frmCARepeatVictimisation(IApplication app, RepeatDefaults defaults)
        {
			// The controls must exist before anything below sets their Sorted flags, captions or
			// items.
			InitializeComponent();

			IWorkspace workspace = null;
			IDataset dataset = null;

			IMouseCursor pCursor = new MouseCursorClass();

			try
			{
				// Stored first so that Load can read it even if later setup fails and the catch
				// block runs.
				m_repeatDefaults = defaults;

				pCursor.SetCursor(2);
				
				m_app = app;
				
				//load app settings
				m_AppSettings = new CAApplicationSettings();
				// Settings are loaded before use: they drive combo sorting, the SDE choice,
				// default paths and alias-name display.
				m_AppSettings.LoadAppSettings();

				// The designer marks the field combos as sorted, but these lines replace that with
				// the user's layer and field ordering settings.
				cboLayer.Sorted = m_AppSettings.LayerAlphaOrder;
				cboGeoLayer.Sorted = m_AppSettings.LayerAlphaOrder;

				cboSingleField.Sorted = m_AppSettings.FieldAlphaOrder;
				cboMultpleField1.Sorted = m_AppSettings.FieldAlphaOrder;
				cboMultpleField2.Sorted = m_AppSettings.FieldAlphaOrder;
				cboMultpleField3.Sorted = m_AppSettings.FieldAlphaOrder;
		
				//conversion for 9.1 to 9.2 configuration/connection string - Config keyword doesn't change
				//so replace for now
				m_configKeyword = CAUtility.GetSDEKeyword();

				//get and set resource manager strings
				btnOK.Text = _resourceManager.GetResource("CrimeAnalyst","OK").ToString();
				btnCancel.Text = _resourceManager.GetResource("CrimeAnalyst","Cancel").ToString();
				btnBack.Text = _resourceManager.GetResource("CrimeAnalyst","Back").ToString();

				//change text of form
				this.Text = _resourceManager.GetResource("CrimeAnalyst","Repeat_FormName").ToString();
				
				//set icon
				this.Icon = (System.Drawing.Icon)_resourceManager.GetResource(c_resources,"FunctionIcon");

				//set browse directory button icon			
				Bitmap image;
				// The pixel at (1,1) is taken as the background colour and made transparent before
				// the image goes on the browse button.
				image = (System.Drawing.Bitmap)_resourceManager.GetResource("CrimeAnalyst","OpenFolder");				
				image.MakeTransparent(image.GetPixel(1,1));
				btnSaveAs.Image = image;

				//set branding image
				picBranding.Image = _resourceManager.GetBranding();
				
				//set Output filenames
				m_outNameFC = _resourceManager.GetResource("CrimeAnalyst","Repeat_FileNameGeo").ToString();
				m_outNameTabSingle = _resourceManager.GetResource("CrimeAnalyst","Repeat_FileNameSingle").ToString();
				m_outNameTabMulti = _resourceManager.GetResource("CrimeAnalyst","Repeat_FileNameMulti").ToString();

				// SDE is used only when CheckEditSDE passes and the settings ask for SDE;
				// otherwise the default directory is opened as a personal workspace.
				if(CAUtility.CheckEditSDE() && m_AppSettings.UseSDE)
				{
					//open workspace
					workspace = CAUtility.OpenWorkspace(m_AppSettings.DefaultSDEConnection,CAUtility.CADataTypes.SDE,out dataset);
					// When the workspace cannot be opened, the form disposes itself and setup
					// stops; the finally block still resets the cursor.
					if(workspace == null)
					{
						Dispose();
						return;
					}

					// Each default output name from resources is passed through IncrementDataset
					// against the opened workspace before it is shown or stored.
					m_outNameFC = CAUtility.IncrementDataset(workspace, m_outNameFC);
					txtSaveAs.Text = m_AppSettings.DefaultSDEConnection + @"\" + m_outNameFC;

					m_outNameTabSingle = CAUtility.IncrementDataset(workspace, m_outNameTabSingle);
					m_outNameTabMulti = CAUtility.IncrementDataset(workspace, m_outNameTabMulti);
					// Both branches point the feature class and the tables at the same workspace;
					// btnSaveAs_Click can later change the feature class path and the table path
					// independently.
					m_workSpacePathFC = m_AppSettings.DefaultSDEConnection;
					m_workSpacePathTab = m_AppSettings.DefaultSDEConnection;
					m_DBTypeFC = CAUtility.CADataTypes.SDE;
					m_DBTypeTab = CAUtility.CADataTypes.SDE;
				}
				else
				{
					//open workspace
					workspace = CAUtility.OpenWorkspace(m_AppSettings.DefaultDirectory,CAUtility.CADataTypes.Personal,out dataset);
					if(workspace == null)
					{
						Dispose();
						return;
					}

					m_outNameFC = CAUtility.IncrementDataset(workspace, m_outNameFC);
					txtSaveAs.Text = m_AppSettings.DefaultDirectory + @"\" + m_outNameFC;
				
					m_outNameTabSingle = CAUtility.IncrementDataset(workspace, m_outNameTabSingle);
					m_outNameTabMulti = CAUtility.IncrementDataset(workspace, m_outNameTabMulti);
					m_workSpacePathFC = m_AppSettings.DefaultDirectory;
					m_workSpacePathTab = m_AppSettings.DefaultDirectory;
					m_DBTypeFC = CAUtility.CADataTypes.Personal;
					m_DBTypeTab = CAUtility.CADataTypes.Personal;
				}
				// `this` cannot be passed by ref in a class, so a local copy of the reference is
				// passed to SetToolTipAndCaptions instead.
				Form tempForm = (Form)this;

				CAUtility.SetToolTipAndCaptions(c_resources, ref tempForm, ref toolTip);		
				
				// The wizard starts on the method page with Back disabled and OK relabelled as
				// Next.
				m_curStep = 0;

				pnlFunction.Visible = true;
				pnlFindRepeats.Visible = false;
				pnlOutput.Visible = false;
				btnBack.Enabled = false;
				btnOK.Text = _resourceManager.GetResource("CrimeAnalyst","Next").ToString();

				// Rounding items must exist before radRounding_CheckedChanged runs; with
				// radUseExact checked by default, that call leaves cboRounding disabled.
				AddRounding();
				radRounding_CheckedChanged(null, null);

				// Both layer combos list only point layers; choosing from cboLayer also triggers a
				// refill of the field combos.
				CAUtility.PopulateComboWithFLayers(cboLayer, m_app, esriGeometryType.esriGeometryPoint, true);
                CAUtility.PopulateComboWithFLayers(cboGeoLayer, m_app, esriGeometryType.esriGeometryPoint, true);

				//set width to small and hide links
				this.Width = 488;
				
				// The help pane starts hidden; btnShowHelp_Click widens the form when it is
				// revealed.
				axWebBrowser.Visible = false;
				btnShowHelp.Text = _resourceManager.GetResource("CrimeAnalyst","ShowHelp").ToString();

				// Sets the "use selected" captions and enabled state for whichever layers the
				// combos picked up.
				EnableLayerSelection(ref cboLayer, ref chkSelection);
				EnableLayerSelection(ref cboGeoLayer, ref chkGeoSelection);

				// Single-field is the starting method; Load overrides it only when saved defaults
				// name a layer.
				radSingle.Checked = true;

				EnableNextFinish();
			}
			catch(Exception ex)
			{
				pCursor.SetCursor(0);
				
				//inform user of error
				MessageBox.Show(_resourceManager.GetResource("CrimeAnalyst","ErrorMessage").ToString()  + " " +
						_resourceManager.GetResource("CrimeAnalyst","ShortTitle").ToString() + ".\n" +
						ex.ToString(), 
						_resourceManager.GetResource("CrimeAnalyst","ShortTitle").ToString());
			}
			finally
			{
				// Local COM references and the cursor object are released on every path, including
				// the early return after Dispose.
				workspace = null;
				dataset = null;
				
				pCursor.SetCursor(0);
				pCursor = null;
			}
		}
		
		/// <summary>
		/// Clean up any resources being used
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			// Designer components are disposed only on an explicit dispose, but the application
			// and settings references are cleared on both paths.
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}			

			m_app = null;
			m_AppSettings = null;			
			
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(frmCARepeatVictimisation));
			this.lblSpatial = new System.Windows.Forms.Label();
			this.lblMultiple = new System.Windows.Forms.Label();
			this.lblSingle = new System.Windows.Forms.Label();
			this.radSpatial = new System.Windows.Forms.RadioButton();
			this.radMultiple = new System.Windows.Forms.RadioButton();
			this.radSingle = new System.Windows.Forms.RadioButton();
			this.lblStageName1 = new System.Windows.Forms.Label();
			this.lblStageName2 = new System.Windows.Forms.Label();
			this.pnlLayer = new System.Windows.Forms.Panel();
			this.cboLayer = new System.Windows.Forms.ComboBox();
			this.lblLayer = new System.Windows.Forms.Label();
			this.chkSelection = new System.Windows.Forms.CheckBox();
			this.grpMultipleFields = new System.Windows.Forms.GroupBox();
			this.lblExcludeNulls = new System.Windows.Forms.Label();
			this.chkNull3 = new System.Windows.Forms.CheckBox();
			this.chkNull2 = new System.Windows.Forms.CheckBox();
			this.chkNull1 = new System.Windows.Forms.CheckBox();
			this.cboMultpleField3 = new System.Windows.Forms.ComboBox();
			this.lblMultipleField3 = new System.Windows.Forms.Label();
			this.cboMultpleField2 = new System.Windows.Forms.ComboBox();
			this.lblMultipleField2 = new System.Windows.Forms.Label();
			this.cboMultpleField1 = new System.Windows.Forms.ComboBox();
			this.lblMultipleField1 = new System.Windows.Forms.Label();
			this.grpSingleField = new System.Windows.Forms.GroupBox();
			this.chkNullSingle = new System.Windows.Forms.CheckBox();
			this.cboSingleField = new System.Windows.Forms.ComboBox();
			this.lblSingleField = new System.Windows.Forms.Label();
			this.btnBack = new System.Windows.Forms.Button();
			this.btnShowHelp = new System.Windows.Forms.Button();
			this.btnOK = new System.Windows.Forms.Button();
			this.btnCancel = new System.Windows.Forms.Button();
			this.pnlFindRepeats = new System.Windows.Forms.Panel();
			this.pnlFunction = new System.Windows.Forms.Panel();
			this.pictureBox1 = new System.Windows.Forms.PictureBox();
			this.panel1 = new System.Windows.Forms.Panel();
			this.picBranding = new System.Windows.Forms.PictureBox();
			this.pnlOutput = new System.Windows.Forms.Panel();
			this.pnlGeoLayer = new System.Windows.Forms.Panel();
			this.cboGeoLayer = new System.Windows.Forms.ComboBox();
			this.lblGeoLayer = new System.Windows.Forms.Label();
			this.chkGeoSelection = new System.Windows.Forms.CheckBox();
			this.grpSaveAs = new System.Windows.Forms.GroupBox();
			this.btnSaveAs = new System.Windows.Forms.Button();
			this.txtSaveAs = new System.Windows.Forms.TextBox();
			this.lblOutput = new System.Windows.Forms.Label();
			this.grpSpatialSettings = new System.Windows.Forms.GroupBox();
			this.cboRounding = new System.Windows.Forms.ComboBox();
			this.radRound = new System.Windows.Forms.RadioButton();
			this.chkInclude = new System.Windows.Forms.CheckBox();
			this.chkAddLayer = new System.Windows.Forms.CheckBox();
			this.radUseExact = new System.Windows.Forms.RadioButton();
			this.grpOutput = new System.Windows.Forms.GroupBox();
			this.radFullReport = new System.Windows.Forms.RadioButton();
			this.lblTopPercent = new System.Windows.Forms.Label();
			this.nudTopPercent = new System.Windows.Forms.NumericUpDown();
			this.radTopPercent = new System.Windows.Forms.RadioButton();
			this.lblTopRecords = new System.Windows.Forms.Label();
			this.nudTopRecords = new System.Windows.Forms.NumericUpDown();
			this.radTopRecords = new System.Windows.Forms.RadioButton();
			this.splitter1 = new System.Windows.Forms.Splitter();
			this.toolTip = new System.Windows.Forms.ToolTip(this.components);
			this.axWebBrowser = new ZALLETIA.AxSHDocVw.AxWebBrowser();
			this.pnlLayer.SuspendLayout();
			this.grpMultipleFields.SuspendLayout();
			this.grpSingleField.SuspendLayout();
			this.pnlFindRepeats.SuspendLayout();
			this.pnlFunction.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).BeginInit();
			this.panel1.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.picBranding)).BeginInit();
			this.pnlOutput.SuspendLayout();
			this.pnlGeoLayer.SuspendLayout();
			this.grpSaveAs.SuspendLayout();
			this.grpSpatialSettings.SuspendLayout();
			this.grpOutput.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.nudTopPercent)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.nudTopRecords)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.axWebBrowser)).BeginInit();
			this.SuspendLayout();
			// 
			// lblSpatial
			// 
			resources.ApplyResources(this.lblSpatial, "lblSpatial");
			this.lblSpatial.Name = "lblSpatial";
			// 
			// lblMultiple
			// 
			resources.ApplyResources(this.lblMultiple, "lblMultiple");
			this.lblMultiple.Name = "lblMultiple";
			// 
			// lblSingle
			// 
			resources.ApplyResources(this.lblSingle, "lblSingle");
			this.lblSingle.Name = "lblSingle";
			// 
			// radSpatial
			// 
			resources.ApplyResources(this.radSpatial, "radSpatial");
			this.radSpatial.Name = "radSpatial";
			// 
			// radMultiple
			// 
			resources.ApplyResources(this.radMultiple, "radMultiple");
			this.radMultiple.Name = "radMultiple";
			// 
			// radSingle
			// 
			this.radSingle.Checked = true;
			resources.ApplyResources(this.radSingle, "radSingle");
			this.radSingle.Name = "radSingle";
			this.radSingle.TabStop = true;
			// 
			// lblStageName1
			// 
			resources.ApplyResources(this.lblStageName1, "lblStageName1");
			this.lblStageName1.Name = "lblStageName1";
			// 
			// lblStageName2
			// 
			resources.ApplyResources(this.lblStageName2, "lblStageName2");
			this.lblStageName2.Name = "lblStageName2";
			// 
			// pnlLayer
			// 
			this.pnlLayer.Controls.Add(this.cboLayer);
			this.pnlLayer.Controls.Add(this.lblLayer);
			this.pnlLayer.Controls.Add(this.chkSelection);
			resources.ApplyResources(this.pnlLayer, "pnlLayer");
			this.pnlLayer.Name = "pnlLayer";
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
			// chkSelection
			// 
			resources.ApplyResources(this.chkSelection, "chkSelection");
			this.chkSelection.Name = "chkSelection";
			// 
			// grpMultipleFields
			// 
			this.grpMultipleFields.Controls.Add(this.lblExcludeNulls);
			this.grpMultipleFields.Controls.Add(this.chkNull3);
			this.grpMultipleFields.Controls.Add(this.chkNull2);
			this.grpMultipleFields.Controls.Add(this.chkNull1);
			this.grpMultipleFields.Controls.Add(this.cboMultpleField3);
			this.grpMultipleFields.Controls.Add(this.lblMultipleField3);
			this.grpMultipleFields.Controls.Add(this.cboMultpleField2);
			this.grpMultipleFields.Controls.Add(this.lblMultipleField2);
			this.grpMultipleFields.Controls.Add(this.cboMultpleField1);
			this.grpMultipleFields.Controls.Add(this.lblMultipleField1);
			resources.ApplyResources(this.grpMultipleFields, "grpMultipleFields");
			this.grpMultipleFields.Name = "grpMultipleFields";
			this.grpMultipleFields.TabStop = false;
			// 
			// lblExcludeNulls
			// 
			resources.ApplyResources(this.lblExcludeNulls, "lblExcludeNulls");
			this.lblExcludeNulls.Name = "lblExcludeNulls";
			// 
			// chkNull3
			// 
			resources.ApplyResources(this.chkNull3, "chkNull3");
			this.chkNull3.Name = "chkNull3";
			// 
			// chkNull2
			// 
			resources.ApplyResources(this.chkNull2, "chkNull2");
			this.chkNull2.Name = "chkNull2";
			// 
			// chkNull1
			// 
			resources.ApplyResources(this.chkNull1, "chkNull1");
			this.chkNull1.Name = "chkNull1";
			// 
			// cboMultpleField3
			// 
			this.cboMultpleField3.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			resources.ApplyResources(this.cboMultpleField3, "cboMultpleField3");
			this.cboMultpleField3.Name = "cboMultpleField3";
			this.cboMultpleField3.Sorted = true;
			this.cboMultpleField3.SelectedIndexChanged += new System.EventHandler(this.cboMultpleField3_SelectedIndexChanged);
			// 
			// lblMultipleField3
			// 
			resources.ApplyResources(this.lblMultipleField3, "lblMultipleField3");
			this.lblMultipleField3.Name = "lblMultipleField3";
			// 
			// cboMultpleField2
			// 
			this.cboMultpleField2.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			resources.ApplyResources(this.cboMultpleField2, "cboMultpleField2");
			this.cboMultpleField2.Name = "cboMultpleField2";
			this.cboMultpleField2.Sorted = true;
			this.cboMultpleField2.SelectedIndexChanged += new System.EventHandler(this.cboMultpleField2_SelectedIndexChanged);
			// 
			// lblMultipleField2
			// 
			resources.ApplyResources(this.lblMultipleField2, "lblMultipleField2");
			this.lblMultipleField2.Name = "lblMultipleField2";
			// 
			// cboMultpleField1
			// 
			this.cboMultpleField1.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			resources.ApplyResources(this.cboMultpleField1, "cboMultpleField1");
			this.cboMultpleField1.Name = "cboMultpleField1";
			this.cboMultpleField1.Sorted = true;
			this.cboMultpleField1.SelectedIndexChanged += new System.EventHandler(this.cboMultpleField1_SelectedIndexChanged);
			// 
			// lblMultipleField1
			// 
			resources.ApplyResources(this.lblMultipleField1, "lblMultipleField1");
			this.lblMultipleField1.Name = "lblMultipleField1";
			// 
			// grpSingleField
			// 
			this.grpSingleField.Controls.Add(this.chkNullSingle);
			this.grpSingleField.Controls.Add(this.cboSingleField);
			this.grpSingleField.Controls.Add(this.lblSingleField);
			resources.ApplyResources(this.grpSingleField, "grpSingleField");
			this.grpSingleField.Name = "grpSingleField";
			this.grpSingleField.TabStop = false;
			// 
			// chkNullSingle
			// 
			resources.ApplyResources(this.chkNullSingle, "chkNullSingle");
			this.chkNullSingle.Name = "chkNullSingle";
			// 
			// cboSingleField
			// 
			this.cboSingleField.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			resources.ApplyResources(this.cboSingleField, "cboSingleField");
			this.cboSingleField.Name = "cboSingleField";
			this.cboSingleField.Sorted = true;
			this.cboSingleField.SelectedIndexChanged += new System.EventHandler(this.cboSingleField_SelectedIndexChanged);
			// 
			// lblSingleField
			// 
			resources.ApplyResources(this.lblSingleField, "lblSingleField");
			this.lblSingleField.Name = "lblSingleField";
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
			this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			resources.ApplyResources(this.btnCancel, "btnCancel");
			this.btnCancel.Name = "btnCancel";
			this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
			// 
			// pnlFindRepeats
			// 
			this.pnlFindRepeats.Controls.Add(this.lblStageName2);
			this.pnlFindRepeats.Controls.Add(this.pnlLayer);
			this.pnlFindRepeats.Controls.Add(this.grpMultipleFields);
			this.pnlFindRepeats.Controls.Add(this.grpSingleField);
			resources.ApplyResources(this.pnlFindRepeats, "pnlFindRepeats");
			this.pnlFindRepeats.Name = "pnlFindRepeats";
			// 
			// pnlFunction
			// 
			this.pnlFunction.Controls.Add(this.pictureBox1);
			this.pnlFunction.Controls.Add(this.lblMultiple);
			this.pnlFunction.Controls.Add(this.lblStageName1);
			this.pnlFunction.Controls.Add(this.lblSingle);
			this.pnlFunction.Controls.Add(this.radSpatial);
			this.pnlFunction.Controls.Add(this.radMultiple);
			this.pnlFunction.Controls.Add(this.radSingle);
			this.pnlFunction.Controls.Add(this.lblSpatial);
			resources.ApplyResources(this.pnlFunction, "pnlFunction");
			this.pnlFunction.Name = "pnlFunction";
			// 
			// pictureBox1
			// 
			this.pictureBox1.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			resources.ApplyResources(this.pictureBox1, "pictureBox1");
			this.pictureBox1.Name = "pictureBox1";
			this.pictureBox1.TabStop = false;
			// 
			// panel1
			// 
			this.panel1.Controls.Add(this.picBranding);
			this.panel1.Controls.Add(this.btnBack);
			this.panel1.Controls.Add(this.btnCancel);
			this.panel1.Controls.Add(this.btnShowHelp);
			this.panel1.Controls.Add(this.btnOK);
			this.panel1.Controls.Add(this.pnlFindRepeats);
			this.panel1.Controls.Add(this.pnlFunction);
			this.panel1.Controls.Add(this.pnlOutput);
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
			// pnlOutput
			// 
			this.pnlOutput.Controls.Add(this.pnlGeoLayer);
			this.pnlOutput.Controls.Add(this.grpSaveAs);
			this.pnlOutput.Controls.Add(this.lblOutput);
			this.pnlOutput.Controls.Add(this.grpSpatialSettings);
			this.pnlOutput.Controls.Add(this.grpOutput);
			resources.ApplyResources(this.pnlOutput, "pnlOutput");
			this.pnlOutput.Name = "pnlOutput";
			// 
			// pnlGeoLayer
			// 
			this.pnlGeoLayer.Controls.Add(this.cboGeoLayer);
			this.pnlGeoLayer.Controls.Add(this.lblGeoLayer);
			this.pnlGeoLayer.Controls.Add(this.chkGeoSelection);
			resources.ApplyResources(this.pnlGeoLayer, "pnlGeoLayer");
			this.pnlGeoLayer.Name = "pnlGeoLayer";
			// 
			// cboGeoLayer
			// 
			this.cboGeoLayer.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			resources.ApplyResources(this.cboGeoLayer, "cboGeoLayer");
			this.cboGeoLayer.Name = "cboGeoLayer";
			this.cboGeoLayer.SelectedIndexChanged += new System.EventHandler(this.cboGeoLayer_SelectedIndexChanged);
			// 
			// lblGeoLayer
			// 
			resources.ApplyResources(this.lblGeoLayer, "lblGeoLayer");
			this.lblGeoLayer.Name = "lblGeoLayer";
			// 
			// chkGeoSelection
			// 
			resources.ApplyResources(this.chkGeoSelection, "chkGeoSelection");
			this.chkGeoSelection.Name = "chkGeoSelection";
			// 
			// grpSaveAs
			// 
			this.grpSaveAs.Controls.Add(this.btnSaveAs);
			this.grpSaveAs.Controls.Add(this.txtSaveAs);
			resources.ApplyResources(this.grpSaveAs, "grpSaveAs");
			this.grpSaveAs.Name = "grpSaveAs";
			this.grpSaveAs.TabStop = false;
			// 
			// btnSaveAs
			// 
			this.btnSaveAs.BackColor = System.Drawing.SystemColors.Control;
			this.btnSaveAs.ForeColor = System.Drawing.SystemColors.ControlText;
			resources.ApplyResources(this.btnSaveAs, "btnSaveAs");
			this.btnSaveAs.Name = "btnSaveAs";
			this.btnSaveAs.UseVisualStyleBackColor = false;
			this.btnSaveAs.Click += new System.EventHandler(this.btnSaveAs_Click);
			// 
			// txtSaveAs
			// 
			resources.ApplyResources(this.txtSaveAs, "txtSaveAs");
			this.txtSaveAs.Name = "txtSaveAs";
			this.txtSaveAs.ReadOnly = true;
			this.txtSaveAs.TextChanged += new System.EventHandler(this.txtSaveAs_TextChanged);
			// 
			// lblOutput
			// 
			resources.ApplyResources(this.lblOutput, "lblOutput");
			this.lblOutput.Name = "lblOutput";
			// 
			// grpSpatialSettings
			// 
			this.grpSpatialSettings.Controls.Add(this.cboRounding);
			this.grpSpatialSettings.Controls.Add(this.radRound);
			this.grpSpatialSettings.Controls.Add(this.chkInclude);
			this.grpSpatialSettings.Controls.Add(this.chkAddLayer);
			this.grpSpatialSettings.Controls.Add(this.radUseExact);
			resources.ApplyResources(this.grpSpatialSettings, "grpSpatialSettings");
			this.grpSpatialSettings.Name = "grpSpatialSettings";
			this.grpSpatialSettings.TabStop = false;
			// 
			// cboRounding
			// 
			this.cboRounding.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			resources.ApplyResources(this.cboRounding, "cboRounding");
			this.cboRounding.Name = "cboRounding";
			// 
			// radRound
			// 
			resources.ApplyResources(this.radRound, "radRound");
			this.radRound.Name = "radRound";
			this.radRound.CheckedChanged += new System.EventHandler(this.radRounding_CheckedChanged);
			// 
			// chkInclude
			// 
			resources.ApplyResources(this.chkInclude, "chkInclude");
			this.chkInclude.Name = "chkInclude";
			// 
			// chkAddLayer
			// 
			this.chkAddLayer.Checked = true;
			this.chkAddLayer.CheckState = System.Windows.Forms.CheckState.Checked;
			resources.ApplyResources(this.chkAddLayer, "chkAddLayer");
			this.chkAddLayer.Name = "chkAddLayer";
			// 
			// radUseExact
			// 
			this.radUseExact.Checked = true;
			resources.ApplyResources(this.radUseExact, "radUseExact");
			this.radUseExact.Name = "radUseExact";
			this.radUseExact.TabStop = true;
			this.radUseExact.CheckedChanged += new System.EventHandler(this.radRounding_CheckedChanged);
			// 
			// grpOutput
			// 
			this.grpOutput.Controls.Add(this.radFullReport);
			this.grpOutput.Controls.Add(this.lblTopPercent);
			this.grpOutput.Controls.Add(this.nudTopPercent);
			this.grpOutput.Controls.Add(this.radTopPercent);
			this.grpOutput.Controls.Add(this.lblTopRecords);
			this.grpOutput.Controls.Add(this.nudTopRecords);
			this.grpOutput.Controls.Add(this.radTopRecords);
			resources.ApplyResources(this.grpOutput, "grpOutput");
			this.grpOutput.Name = "grpOutput";
			this.grpOutput.TabStop = false;
			// 
			// radFullReport
			// 
			resources.ApplyResources(this.radFullReport, "radFullReport");
			this.radFullReport.Name = "radFullReport";
			this.radFullReport.CheckedChanged += new System.EventHandler(this.radOutput_CheckedChanged);
			// 
			// lblTopPercent
			// 
			resources.ApplyResources(this.lblTopPercent, "lblTopPercent");
			this.lblTopPercent.Name = "lblTopPercent";
			// 
			// nudTopPercent
			// 
			this.nudTopPercent.DecimalPlaces = 2;
			resources.ApplyResources(this.nudTopPercent, "nudTopPercent");
			this.nudTopPercent.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            131072});
			this.nudTopPercent.Name = "nudTopPercent";
			this.nudTopPercent.Value = new decimal(new int[] {
            10,
            0,
            0,
            0});
			// 
			// radTopPercent
			// 
			resources.ApplyResources(this.radTopPercent, "radTopPercent");
			this.radTopPercent.Name = "radTopPercent";
			this.radTopPercent.CheckedChanged += new System.EventHandler(this.radOutput_CheckedChanged);
			// 
			// lblTopRecords
			// 
			resources.ApplyResources(this.lblTopRecords, "lblTopRecords");
			this.lblTopRecords.Name = "lblTopRecords";
			// 
			// nudTopRecords
			// 
			resources.ApplyResources(this.nudTopRecords, "nudTopRecords");
			this.nudTopRecords.Maximum = new decimal(new int[] {
            10000,
            0,
            0,
            0});
			this.nudTopRecords.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            0});
			this.nudTopRecords.Name = "nudTopRecords";
			this.nudTopRecords.Value = new decimal(new int[] {
            10,
            0,
            0,
            0});
			// 
			// radTopRecords
			// 
			this.radTopRecords.Checked = true;
			resources.ApplyResources(this.radTopRecords, "radTopRecords");
			this.radTopRecords.Name = "radTopRecords";
			this.radTopRecords.TabStop = true;
			this.radTopRecords.CheckedChanged += new System.EventHandler(this.radOutput_CheckedChanged);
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
			// frmCARepeatVictimisation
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
			this.Name = "frmCARepeatVictimisation";
			this.Load += new System.EventHandler(this.frmCARepeatVictimisation_Load);
			this.Closed += new System.EventHandler(this.frmCARepeatVictimisation_Closed);
			this.pnlLayer.ResumeLayout(false);
			this.grpMultipleFields.ResumeLayout(false);
			this.grpSingleField.ResumeLayout(false);
			this.pnlFindRepeats.ResumeLayout(false);
			this.pnlFunction.ResumeLayout(false);
			this.pnlFunction.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).EndInit();
			this.panel1.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.picBranding)).EndInit();
			this.pnlOutput.ResumeLayout(false);
			this.pnlGeoLayer.ResumeLayout(false);
			this.grpSaveAs.ResumeLayout(false);
			this.grpSaveAs.PerformLayout();
			this.grpSpatialSettings.ResumeLayout(false);
			this.grpOutput.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.nudTopPercent)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.nudTopRecords)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.axWebBrowser)).EndInit();
			this.ResumeLayout(false);

		}
		#endregion
		#endregion
		#region Events
		/// <summary>
		/// Shared by radUseExact and radRound, and also called directly from the constructor with
		/// null arguments.
		/// </summary>
		private void radRounding_CheckedChanged(object sender, System.EventArgs e)
		{
			try
			{
				// The rounding choice is usable only when rounding, rather than exact coordinates,
				// is selected.
				if(radUseExact.Checked)
					cboRounding.Enabled = false;
				else
					cboRounding.Enabled = true;
			}
			catch(Exception ex)
			{
				//inform user of error
				MessageBox.Show(_resourceManager.GetResource("CrimeAnalyst","ErrorMessage").ToString()  + " " +
								_resourceManager.GetResource("CrimeAnalyst","ShortTitle").ToString() + ".\n" +
								ex.ToString(), 
								_resourceManager.GetResource("CrimeAnalyst","ShortTitle").ToString());
			}
		}
		
		/// <summary>
		/// Runs when the spatial layer changes; an empty selection only refreshes the tooltip.
		/// </summary>
		private void cboGeoLayer_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			try
			{
				//enable next/finish accordingly
				if(cboGeoLayer.Text != "")
				{
					EnableNextFinish();
					
					EnableLayerSelection(ref cboGeoLayer, ref chkGeoSelection);

					// The chosen layer is assumed to be a geodataset so that its spatial reference
					// can be checked.
					ILayer pLayer = CAUtility.ReturnLayerFromMap(cboGeoLayer.Text, ref m_app);
					IGeoDataset pGeoDs = (IGeoDataset)pLayer;
					// Rounding is offered only for projected coordinate systems; for any other
					// spatial reference, exact coordinates are forced and the rounding option is
					// disabled.
					if(!(pGeoDs.SpatialReference is ProjectedCoordinateSystem))
					{
						radUseExact.Checked = true;
						radRound.Enabled = false;
					}
					else
						radRound.Enabled = true;
				}
				
				toolTip.SetToolTip(cboGeoLayer,cboGeoLayer.Text);	
			}
			catch(Exception ex)
			{
				//inform user of error
				MessageBox.Show(_resourceManager.GetResource("CrimeAnalyst","ErrorMessage").ToString()  + " " +
								_resourceManager.GetResource("CrimeAnalyst","ShortTitle").ToString() + ".\n" +
								ex.ToString(), 
								_resourceManager.GetResource("CrimeAnalyst","ShortTitle").ToString());
			}
		}
		
		/// <summary>
		/// Copies every control's state into m_repeatDefaults, including controls that the chosen
		/// method never showed.
		/// </summary>
		private void frmCARepeatVictimisation_Closed(object sender, System.EventArgs e)
		{
			try
			{
				// Method codes: 1 single field, 2 multiple fields, 3 spatial; Load uses the same
				// mapping.
				if(radSingle.Checked)
					m_repeatDefaults.method = 1;
				else if(radMultiple.Checked)
					m_repeatDefaults.method = 2;
				else 
					m_repeatDefaults.method = 3;

				m_repeatDefaults.layer = cboLayer.Text;
				m_repeatDefaults.geoLayer = cboGeoLayer.Text;

				m_repeatDefaults.singleField = cboSingleField.Text;
				m_repeatDefaults.singleExclude = chkNullSingle.Checked;
	
				m_repeatDefaults.multipleField1 = cboMultpleField1.Text;
				m_repeatDefaults.multiExclude1 = chkNull1.Checked;
				m_repeatDefaults.multipleField2 = cboMultpleField2.Text;
				m_repeatDefaults.multiExclude2 = chkNull2.Checked;
				m_repeatDefaults.multipleField3 = cboMultpleField3.Text;
				m_repeatDefaults.multiExclude3 = chkNull3.Checked;

				// Output codes: 1 top records, 2 top percent, 3 full report.
				if(radTopRecords.Checked)
					m_repeatDefaults.selMethod = 1;
				else if(radTopPercent.Checked)
					m_repeatDefaults.selMethod = 2;
				else
					m_repeatDefaults.selMethod = 3;

				m_repeatDefaults.records = nudTopRecords.Value;
				m_repeatDefaults.percent = nudTopPercent.Value;
				m_repeatDefaults.addLayer = chkAddLayer.Checked;
				m_repeatDefaults.include = chkInclude.Checked;

				// "None" marks exact coordinates; any other value holds the rounding combo's text,
				// which Load writes back into cboRounding.
				if(radUseExact.Checked)
					m_repeatDefaults.rounding = "None";
				else
					m_repeatDefaults.rounding = cboRounding.Text;
			}
			catch(Exception ex)
			{
				//inform user of error
				MessageBox.Show(_resourceManager.GetResource("CrimeAnalyst","ErrorMessage").ToString()  + " " +
								_resourceManager.GetResource("CrimeAnalyst","ShortTitle").ToString() + ".\n" +
								ex.ToString(), 
								_resourceManager.GetResource("CrimeAnalyst","ShortTitle").ToString());
			}
		}
		
		/// <summary>
		/// Restores the last run's choices, but only for the groups whose saved layer name is not
		/// null.
		/// </summary>
		private void frmCARepeatVictimisation_Load(object sender, System.EventArgs e)
		{
			try
			{
				// These are the size after the constructor set the narrow width, and hiding help
				// returns to exactly this size.
				m_formSizeHeight = this.Height;
				m_formSizeWidth = this.Width;

				//populate combos
				ArrayList pLayerList = m_AppSettings.DefaultLayers;
				// The saved layer name goes to the front of the default list, so
				// SetDefaultComboSelection tries it before the general defaults.
				if(m_repeatDefaults.layer != null)
					pLayerList.Insert(0, m_repeatDefaults.layer);
				CAUtility.SetDefaultComboSelection(ref cboLayer, pLayerList);

				// cboLayer's selection handler refills the field combos, so the saved field texts
				// are applied only after the layer selection has been set.
				if(m_repeatDefaults.layer != null)
				{ 
					// Any saved method other than 1 or 2 selects the spatial method.
					if(m_repeatDefaults.method == 1)
						radSingle.Checked = true;
					else if(m_repeatDefaults.method == 2)
						radMultiple.Checked = true;
					else
						radSpatial.Checked = true;

					cboSingleField.Text = m_repeatDefaults.singleField;
					chkNullSingle.Checked = m_repeatDefaults.singleExclude;

					cboMultpleField1.Text = m_repeatDefaults.multipleField1;
					chkNull1.Checked = m_repeatDefaults.multiExclude1;
					cboMultpleField2.Text = m_repeatDefaults.multipleField2;
					chkNull2.Checked = m_repeatDefaults.multiExclude2;
					cboMultpleField3.Text = m_repeatDefaults.multipleField3;
					chkNull3.Checked = m_repeatDefaults.multiExclude3;

					if(m_repeatDefaults.selMethod == 1)
						radTopRecords.Checked = true;
					else if(m_repeatDefaults.selMethod == 2)
						radTopPercent.Checked = true;
					else
						radFullReport.Checked = true;

					// NumericUpDown throws if a saved value lies outside its Minimum and Maximum;
					// the catch then shows the error and the geo-layer restore below is skipped.
					nudTopRecords.Value = m_repeatDefaults.records;
					nudTopPercent.Value = m_repeatDefaults.percent;
				}

				// The same list is reused, so after this insert the saved geo layer comes first
				// and the saved layer second; for example [geo, layer, defaults…].
				if(m_repeatDefaults.geoLayer != null)
					pLayerList.Insert(0, m_repeatDefaults.geoLayer);
				CAUtility.SetDefaultComboSelection(ref cboGeoLayer, pLayerList);

				if(m_repeatDefaults.geoLayer != null)
				{
					chkInclude.Checked = m_repeatDefaults.include;
					chkAddLayer.Checked = m_repeatDefaults.addLayer;
					// An empty saved rounding leaves the designer defaults untouched, which means
					// exact coordinates with rounding disabled.
					if(m_repeatDefaults.rounding == "None")
						radUseExact.Checked = true;
					else if(m_repeatDefaults.rounding != "")
					{
						radRound.Checked = true;
						cboRounding.Text = m_repeatDefaults.rounding;
					}
				}
			
			}
			catch(Exception ex)
			{
				//inform user of error
				MessageBox.Show(_resourceManager.GetResource("CrimeAnalyst","ErrorMessage").ToString()  + " " +
								_resourceManager.GetResource("CrimeAnalyst","ShortTitle").ToString() + ".\n" +
								ex.ToString(), 
								_resourceManager.GetResource("CrimeAnalyst","ShortTitle").ToString());
			}
		}

		/// <summary>
		/// The tooltip mirrors the selected field so that a name cut off by the combo width can
		/// still be read.
		/// </summary>
		private void cboSingleField_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			try
			{
				toolTip.SetToolTip(cboSingleField,cboSingleField.Text);	
			}
			catch(Exception ex)
			{
				//inform user of error
				MessageBox.Show(_resourceManager.GetResource("CrimeAnalyst","ErrorMessage").ToString()  + " " +
								_resourceManager.GetResource("CrimeAnalyst","ShortTitle").ToString() + ".\n" +
								ex.ToString(), 
								_resourceManager.GetResource("CrimeAnalyst","ShortTitle").ToString());
			}
		}

		private void cboMultpleField1_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			try
			{
				toolTip.SetToolTip(cboMultpleField1,cboMultpleField1.Text);	
			}
			catch(Exception ex)
			{
				//inform user of error
				MessageBox.Show(_resourceManager.GetResource("CrimeAnalyst","ErrorMessage").ToString()  + " " +
								_resourceManager.GetResource("CrimeAnalyst","ShortTitle").ToString() + ".\n" +
								ex.ToString(), 
								_resourceManager.GetResource("CrimeAnalyst","ShortTitle").ToString());
			}
		}

		private void cboMultpleField2_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			try
			{
				toolTip.SetToolTip(cboMultpleField2,cboMultpleField2.Text);	
			}
			catch(Exception ex)
			{
				//inform user of error
				MessageBox.Show(_resourceManager.GetResource("CrimeAnalyst","ErrorMessage").ToString()  + " " +
								_resourceManager.GetResource("CrimeAnalyst","ShortTitle").ToString() + ".\n" +
								ex.ToString(), 
								_resourceManager.GetResource("CrimeAnalyst","ShortTitle").ToString());
			}
		}

		/// <summary>
		/// Besides the tooltip, this turns the third null-exclusion checkbox off when "do not use"
		/// is chosen.
		/// </summary>
		private void cboMultpleField3_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			try
			{
				toolTip.SetToolTip(cboMultpleField3,cboMultpleField3.Text);	
				EnableDisable3rdNull();
			}
			catch(Exception ex)
			{
				//inform user of error
				MessageBox.Show(_resourceManager.GetResource("CrimeAnalyst","ErrorMessage").ToString()  + " " +
								_resourceManager.GetResource("CrimeAnalyst","ShortTitle").ToString() + ".\n" +
								ex.ToString(), 
								_resourceManager.GetResource("CrimeAnalyst","ShortTitle").ToString());
			}
		}

		private void txtSaveAs_TextChanged(object sender, System.EventArgs e)
		{
			try
			{
				toolTip.SetToolTip(txtSaveAs,txtSaveAs.Text);	
			}
			catch(Exception ex)
			{
				//inform user of error
				MessageBox.Show(_resourceManager.GetResource("CrimeAnalyst","ErrorMessage").ToString()  + " " +
								_resourceManager.GetResource("CrimeAnalyst","ShortTitle").ToString() + ".\n" +
								ex.ToString(), 
								_resourceManager.GetResource("CrimeAnalyst","ShortTitle").ToString());
			}
		}

		/// <summary>
		/// Reverses btnOK_Click; Back is disabled on step 0, so this runs only from step 1 or 2.
		/// </summary>
		private void btnBack_Click(object sender, System.EventArgs e)
		{
			try
			{
				
				// The spatial method went forward from step 0 to step 2 directly, so from step 2
				// it steps back by two to the method page; the others go back to the field page.
				if(m_curStep == 2)
				{
					pnlOutput.Visible = false;
					if(radSpatial.Checked)
					{
						m_curStep -=2;
						pnlFunction.Visible = true;
					}
					else
					{
						m_curStep--;
						pnlFindRepeats.Visible = true;
					}
				}
				else
				{
					pnlFindRepeats.Visible = false;
					m_curStep--;
					pnlFunction.Visible = true;
				}	

				EnableNextFinish();
			}
			catch(Exception ex)
			{
				//inform user of error
				MessageBox.Show(_resourceManager.GetResource("CrimeAnalyst","ErrorMessage").ToString()  + " " +
								_resourceManager.GetResource("CrimeAnalyst","ShortTitle").ToString() + ".\n" +
								ex.ToString(), 
								_resourceManager.GetResource("CrimeAnalyst","ShortTitle").ToString());
			}
		}

		private void btnCancel_Click(object sender, System.EventArgs e)
		{
		}

		/// <summary>
		/// Next on steps 0 and 1 changes panels; on step 2 the button reads Finish and runs the
		/// analysis.
		/// </summary>
		private void btnOK_Click(object sender, System.EventArgs e)
		{
			try
			{
				if(m_curStep == 0)
				{
					pnlFunction.Visible = false;
					// Single and multiple both go to step 1, show the matching field group, and
					// set the save path to the table workspace with that method's default table
					// name.
					if(radSingle.Checked)
					{
						m_curStep ++;
						pnlFindRepeats.Visible = true;
						grpSingleField.Visible = true;
						grpMultipleFields.Visible = false;
						grpSpatialSettings.Visible = false;
						grpOutput.Visible = true;
						pnlLayer.Left = 108;
						lblStageName2.Text = _resourceManager.GetResource(c_resources,"lblStageName2").ToString();
						// This overwrites whatever path was browsed before, so going back and
						// forward again restores the stored workspace and name.
						txtSaveAs.Text = m_workSpacePathTab + @"\" + m_outNameTabSingle; 
					}
					else if(radMultiple.Checked)
					{
						m_curStep ++;
						pnlFindRepeats.Visible = true;
						grpSingleField.Visible = false;
						grpMultipleFields.Visible = true;
						grpSpatialSettings.Visible = false;
						grpOutput.Visible = true;
						pnlLayer.Left = 108;
						lblStageName2.Text = _resourceManager.GetResource(c_resources,"lblStageName2Alt1").ToString();
						txtSaveAs.Text = m_workSpacePathTab + @"\" + m_outNameTabMulti; 
					}
					else
					{
						// Spatial skips the field page, shows the rounding settings instead of the
						// report-size options, and targets the feature-class path.
						m_curStep += 2;
						pnlOutput.Visible = true;
						grpSpatialSettings.Visible = true;
						grpOutput.Visible = false;
						pnlGeoLayer.Visible = true;
						lblStageName2.Text = _resourceManager.GetResource(c_resources,"lblStageName2Alt2").ToString();
						txtSaveAs.Text = m_workSpacePathFC + @"\" + m_outNameFC; 
					}

					
					EnableNextFinish();
				}
				else if(m_curStep == 1)
				{
					// Moving from the field page to the output page hides the geo-layer picker,
					// since these methods use cboLayer.
					pnlFindRepeats.Visible = false;
					m_curStep++;
					pnlOutput.Visible = true;
					pnlGeoLayer.Visible = false;
					EnableNextFinish();
				}
				else
				{
					// StartProcess handles its own errors, so Close runs even when the analysis
					// fails, and the Closed handler then saves the defaults.
					StartProcess();					
					Close();
				}				
			}
			catch(Exception ex)
			{
				//inform user of error
				MessageBox.Show(_resourceManager.GetResource("CrimeAnalyst","ErrorMessage").ToString()  + " " +
								_resourceManager.GetResource("CrimeAnalyst","ShortTitle").ToString() + ".\n" +
								ex.ToString(), 
								_resourceManager.GetResource("CrimeAnalyst","ShortTitle").ToString());
			}
		}
		
		private void btnShowHelp_Click(object sender, System.EventArgs e)
		{
			try
			{
                // The button's caption is the toggle state: when it matches the "ShowHelp" string,
                // the help pane is currently hidden.
                if (btnShowHelp.Text == _resourceManager.GetResource("CrimeAnalyst", "ShowHelp").ToString())
                {
                    btnShowHelp.Text = _resourceManager.GetResource("CrimeAnalyst", "HideHelp").ToString();
                    axWebBrowser.Visible = true;
                    // The form is widened to make room for the help pane and becomes resizable
                    // while help is shown.
                    this.Width += 278;
                    this.FormBorderStyle = FormBorderStyle.Sizable;
                    this.ShowHelp(true);
                }
                else
                {
                    btnShowHelp.Text = _resourceManager.GetResource("CrimeAnalyst", "ShowHelp").ToString();
                    axWebBrowser.Visible = false;
                    // Hiding help returns to the size captured in Load and to a fixed dialog
                    // border.
                    this.Width = m_formSizeWidth;
                    this.Height = m_formSizeHeight;				
                    this.FormBorderStyle = FormBorderStyle.FixedDialog;
                }
			}
			catch(Exception ex)
			{
				//inform user of error
				MessageBox.Show(_resourceManager.GetResource("CrimeAnalyst","ErrorMessage").ToString()  + " " +
								_resourceManager.GetResource("CrimeAnalyst","ShortTitle").ToString() + ".\n" +
								ex.ToString(), 
								_resourceManager.GetResource("CrimeAnalyst","ShortTitle").ToString());
			}
		}
		
		/// <summary>
		/// Shared by all three report-size radio buttons; only the number box for the checked
		/// option stays enabled.
		/// </summary>
		private void radOutput_CheckedChanged(object sender, System.EventArgs e)
		{
			try
			{
				if(radTopRecords.Checked)
				{
					nudTopRecords.Enabled = true;
					nudTopPercent.Enabled = false;
				}
				else if(radTopPercent.Checked)
				{
					nudTopRecords.Enabled = false;
					nudTopPercent.Enabled = true;
				}
				else
				{
					nudTopRecords.Enabled = false;
					nudTopPercent.Enabled = false;
				}
			}
			catch(Exception ex)
			{
				//inform user of error
				MessageBox.Show(_resourceManager.GetResource("CrimeAnalyst","ErrorMessage").ToString()  + " " +
								_resourceManager.GetResource("CrimeAnalyst","ShortTitle").ToString() + ".\n" +
								ex.ToString(), 
								_resourceManager.GetResource("CrimeAnalyst","ShortTitle").ToString());
			}
		}
		
		/// <summary>
		/// Rebuilds the field lists whenever the analysis layer changes; if the layer cannot be
		/// found in the map, the handler returns early and the old lists remain.
		/// </summary>
		private void cboLayer_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			 IFeatureLayer pFLayer = null;
			ITableFields pTabFields = null;
			try
			{
				//enable next/finish accordingly
				if(cboLayer.Text != "")
				{
					pFLayer = (IFeatureLayer)CAUtility.ReturnLayerFromMap(cboLayer.Text, ref m_app);
					if(pFLayer == null) return;
					
					//clear out layer fields
					cboSingleField.Items.Clear();
					cboMultpleField1.Items.Clear();
					cboMultpleField2.Items.Clear();
					cboMultpleField3.Items.Clear();
					// The third multiple field is optional, so its list gets a "do not use" entry
					// that StartProcess and EnableDisable3rdNull compare against.
					cboMultpleField3.Items.Add(_resourceManager.GetResource(c_resources,"DoNotUse").ToString());

					pTabFields = (ITableFields)pFLayer;
					// Blob and geometry fields cannot be grouped on, so they are left out; every
					// other field goes into all four lists.
					for(int intCount = 0;intCount<=pTabFields.FieldCount-1; intCount++)
					{
						if(pTabFields.get_Field(intCount).Type != ESRI.ArcGIS.Geodatabase.esriFieldType.esriFieldTypeBlob &&
							pTabFields.get_Field(intCount).Type != ESRI.ArcGIS.Geodatabase.esriFieldType.esriFieldTypeGeometry)
						{
							// Alias names or real names are listed according to the settings;
							// StartProcess maps the shown text back to a field with
							// FindFieldByAlias.
							if(m_AppSettings.UseAliasNames)
							{
								cboSingleField.Items.Add(pTabFields.get_Field(intCount).AliasName);
								cboMultpleField1.Items.Add(pTabFields.get_Field(intCount).AliasName);
								cboMultpleField2.Items.Add(pTabFields.get_Field(intCount).AliasName);
								cboMultpleField3.Items.Add(pTabFields.get_Field(intCount).AliasName);
							}
							else
							{
								cboSingleField.Items.Add(pTabFields.get_Field(intCount).Name);
								cboMultpleField1.Items.Add(pTabFields.get_Field(intCount).Name);
								cboMultpleField2.Items.Add(pTabFields.get_Field(intCount).Name);
								cboMultpleField3.Items.Add(pTabFields.get_Field(intCount).Name);
							}
						}
					}

					// With sorting on, index 0 is the alphabetically first entry, so the "do not
					// use" entry is not necessarily the one selected in the third list.
					if(cboSingleField.Items.Count>0)
						cboSingleField.SelectedIndex = 0;
					if(cboMultpleField1.Items.Count>0)
						cboMultpleField1.SelectedIndex = 0;
					if(cboMultpleField2.Items.Count>0)
						cboMultpleField2.SelectedIndex = 0;
					if(cboMultpleField3.Items.Count>0)
						cboMultpleField3.SelectedIndex = 0;
					
					EnableNextFinish();

					CAUtility.SetDropDownSize(ref cboSingleField);
					CAUtility.SetDropDownSize(ref cboMultpleField1);
					CAUtility.SetDropDownSize(ref cboMultpleField2);
					CAUtility.SetDropDownSize(ref cboMultpleField3);
					EnableLayerSelection(ref cboLayer, ref chkSelection);
					EnableDisable3rdNull();
				}
				
				toolTip.SetToolTip(cboLayer,cboLayer.Text);	
			}
			catch(Exception ex)
			{
				//inform user of error
				MessageBox.Show(_resourceManager.GetResource("CrimeAnalyst","ErrorMessage").ToString()  + " " +
								_resourceManager.GetResource("CrimeAnalyst","ShortTitle").ToString() + ".\n" +
								ex.ToString(), 
								_resourceManager.GetResource("CrimeAnalyst","ShortTitle").ToString());
			}
			finally
			{
				pFLayer = null;
				pTabFields = null;
			}
		}

		/// <summary>
		/// Opens the browser that matches the method: a feature-class target for spatial, otherwise
		/// a table target that updates the name for single or for multiple.
		/// </summary>
		private void btnSaveAs_Click(object sender, System.EventArgs e)
		{
			try
			{
				if(radSpatial.Checked)
					txtSaveAs.Text = CAUtility.BrowseToSaveFeatureClass(this.Handle.ToInt32(), m_outNameFC, ref m_workSpacePathFC, ref m_outNameFC, out m_replacingObject, out m_DBTypeFC, m_AppSettings.UseSDE);
				else if(radSingle.Checked)
					txtSaveAs.Text = CAUtility.BrowseToSaveTable(this.Handle.ToInt32(), m_outNameTabSingle, ref m_workSpacePathTab, ref m_outNameTabSingle, out m_replacingObject, out m_DBTypeTab, m_AppSettings.UseSDE);
				else
					txtSaveAs.Text = CAUtility.BrowseToSaveTable(this.Handle.ToInt32(), m_outNameTabMulti, ref m_workSpacePathTab, ref m_outNameTabMulti, out m_replacingObject, out m_DBTypeTab, m_AppSettings.UseSDE);
			}
			catch(Exception ex)
			{
				//inform user of error
				MessageBox.Show(_resourceManager.GetResource("CrimeAnalyst","ErrorMessage").ToString()  + " " +
								_resourceManager.GetResource("CrimeAnalyst","ShortTitle").ToString() + ".\n" +
								ex.ToString(), 
								_resourceManager.GetResource("CrimeAnalyst","ShortTitle").ToString());
			}
		}
		#endregion

		#region Private Functions...
		
		// method for enabling next/finish buttons
		private void EnableNextFinish()
		{			
			// Keeps the buttons in line with m_curStep after every step change or layer change.
			switch(m_curStep)
			{
				case 0:
					{
						btnBack.Enabled = false;
						btnOK.Enabled = true;
						btnOK.Text = _resourceManager.GetResource("CrimeAnalyst","Next").ToString();
						break;
					}
				case 1:
					{
						btnBack.Enabled = true;
						btnOK.Enabled = true;
						btnOK.Text = _resourceManager.GetResource("CrimeAnalyst","Next").ToString();
						break;
					}
				// On the last step, Finish stays disabled until cboLayer has text and the chosen
				// method's field combos have text; the spatial method needs no field.
				case 2:
					{
						btnOK.Text = _resourceManager.GetResource("CrimeAnalyst","Finish").ToString();
						btnBack.Enabled = true;
						btnOK.Enabled = false;
						if(cboLayer.Text != "")
						{
							if(radSingle.Checked)
							{
								if(cboSingleField.Text != "")
									btnOK.Enabled = true;
							}
							else if(radMultiple.Checked)
							{
								if(cboMultpleField1.Text != "" & cboMultpleField2.Text != "" & cboMultpleField2.Text != "")
									btnOK.Enabled = true;
							}
							else
								btnOK.Enabled = true;
						}

						break;
					}
			}
		}
		// begin repeat victimisation
		private void StartProcess()
		{
			// COM references are declared up front so that the finally block can release all of
			// them whatever path is taken.
			IFeatureLayer		pFLayer = null;
			IFeatureClass 		pFeatClass = null;
			ITable				pMyTable = null;
			IDataset			pDS = null;
			IMxDocument			pMxDoc = null;
			IStandaloneTableCollection pTabs = null;
			IStandaloneTable	pTab = null;
			IDataset			pTabDataset = null;
			IFeatureLayer		pLayer = null;
			IGeoFeatureLayer	pGeoLayer = null;
			IActiveView			pAV = null; 
			IRendererPropertyPage pRendPrepPage = null;
			IFeatureSelection	pFSel = null;
			IMouseCursor		pCursor = new MouseCursorClass();
			ITableFields		pFeatFields = null;
			IGeoFeatureLayer	pGeoFLayer;

			ArrayList			pFields = new ArrayList(3);
			ArrayList			pNullExclude = new ArrayList(3);
			
			try
			{
				// The progress dialog is created first so that both the start message and the
				// finishing message in the finally block have somewhere to go.
				m_progDlg = new CAProgressDialog(_resourceManager.GetResource("CrimeAnalyst","ShortTitle").ToString(),1,this);

				pCursor.SetCursor(2);

				m_progDlg.UpdateProgressBarMessage(_resourceManager.GetResource(c_resources,"Prog_Initialising").ToString(),false);
				pMxDoc = (IMxDocument)m_app.Document;
				pAV = pMxDoc.ActiveView;

				//get feature layer and geodataset				
				if(!radSpatial.Checked)
					pFLayer = (IFeatureLayer)CAUtility.ReturnLayerFromMap(cboLayer.Text, ref m_app);
				else	
					pFLayer = (IFeatureLayer)CAUtility.ReturnLayerFromMap(cboGeoLayer.Text, ref m_app);
				pFeatFields = (ITableFields)pFLayer;
				pFeatClass = pFLayer.FeatureClass;
				IFields pfields = pFeatClass.Fields;
				pFSel = (IFeatureSelection)pFLayer;
				
				if(radSpatial.Checked)
				{
					XYDomain pDomain = new XYDomain();
					double dXMin, dXMax, dYMin, dYMax;

					IGeoDataset pGeoDs =  (IGeoDataset)pFLayer;
					pGeoDs.SpatialReference.GetDomain(out dXMin, out dXMax, out dYMin, out dYMax);

					pDomain.XMax = dXMax;
					pDomain.XMin = dXMin;
					pDomain.YMax = dYMax;
					pDomain.YMin = dYMin;					

					//call spatial dissolve			
					CARepeatVictimisationCreator pRepeat = new CARepeatVictimisationCreator(txtSaveAs.Text.Substring(0, txtSaveAs.Text.LastIndexOf(@"\")), txtSaveAs.Text.Substring(txtSaveAs.Text.LastIndexOf(@"\")+1), m_DBTypeFC, m_configKeyword, pFLayer, m_AppSettings, true);
					pRepeat.CreateOutputClass();
					// The second argument asks for exact coordinates when rounding is not
					// selected; the rounding text, the include flag and the geo-layer "use
					// selected" flag are passed along.
					pRepeat.SpatialDissolve(ref pFSel, !radRound.Checked, cboRounding.Text, pGeoDs.SpatialReference, chkInclude.Checked,chkGeoSelection.Checked);
						
					// A layer is added only when the creator produced a feature class and the
					// add-layer option is checked.
					if(pRepeat.OutFeatureClass != null && chkAddLayer.Checked)
					{	
						//add to map/arcscene/globescene
						pLayer = new FeatureLayerClass();
						pLayer.FeatureClass = pRepeat.OutFeatureClass;
						pLayer.Name = _resourceManager.GetResource(c_resources,"LayerName").ToString();

						//create renderer using count field
						pGeoLayer = (IGeoFeatureLayer)pLayer;						
						pGeoLayer.Renderer = (IFeatureRenderer)CARepeatVictimisationCreator.CreateRenderer(c_countField, (ITable)pGeoLayer.DisplayFeatureClass, m_AppSettings);
						// Setting the property page class ID makes the layer's symbology page open
						// as graduated symbols, to match the renderer.
						pRendPrepPage = new GraduatedSymbolPropertyPage();
                        pGeoLayer.RendererPropertyPageClassID = pRendPrepPage.ClassID;
						//hide count field
						pFeatFields = (ITableFields)pLayer;
						// The first field in the new layer's field info is hidden from view.
						pFeatFields.get_FieldInfo(0).Visible = false;

						pMxDoc.FocusMap.AddLayer(pLayer);
						pMxDoc.UpdateContents();
					}
				}
				else
				{
					XYDomain pDomain = new XYDomain();
					double dXMin, dXMax, dYMin, dYMax;
					
					IGeoDataset pGeoDs =  (IGeoDataset)pFLayer;
					pGeoDs.SpatialReference.GetDomain(out dXMin, out dXMax, out dYMin, out dYMax);
					
					pDomain.XMax = dXMax;
					pDomain.XMin = dXMin;
					pDomain.YMax = dYMax;
					pDomain.YMin = dYMin;										
					
					//build ArrayLists
					if(radSingle.Checked)
					{				
						// Only the chosen field texts are passed on; FindFieldByAlias turns each
						// one back into a field of the layer.
						pFields.Add(CAUtility.FindFieldByAlias(pFeatFields, cboSingleField.Text));
						pNullExclude.Add(chkNullSingle.Checked);
					}
					else
					{
						pFields.Add(CAUtility.FindFieldByAlias(pFeatFields, cboMultpleField1.Text));
						pFields.Add(CAUtility.FindFieldByAlias(pFeatFields, cboMultpleField2.Text));
						// The third field is added only when it is not the "do not use" entry, so
						// pFields holds two or three fields.
						if(cboMultpleField3.Text != _resourceManager.GetResource(c_resources,"DoNotUse").ToString())
							pFields.Add(CAUtility.FindFieldByAlias(pFeatFields, cboMultpleField3.Text));
						
						// The null-exclusion flags are added in field order, and the third flag is
						// added even when only two fields are used.
						pNullExclude.Add(chkNull1.Checked);
						pNullExclude.Add(chkNull2.Checked);
						pNullExclude.Add(chkNull3.Checked);
					}					
					
					IFeatureClass pFC;

					if(pFLayer is IGeoFeatureLayer)
					{
						IGeoFeatureLayer pGeoFL = (IGeoFeatureLayer)pFLayer;
						pFC = pGeoFL.DisplayFeatureClass;
					}
					else
						pFC = pFLayer.FeatureClass;

					CARepeatVictimisationCreator pRepeat = new CARepeatVictimisationCreator(txtSaveAs.Text.Substring(0, txtSaveAs.Text.LastIndexOf(@"\")), txtSaveAs.Text.Substring(txtSaveAs.Text.LastIndexOf(@"\")+1), m_DBTypeTab, m_configKeyword, pFLayer, m_AppSettings, false);

					//calculate report type and numberOfRecords
					CARepeatVictimisationCreator.ReportType eReportType = CARepeatVictimisationCreator.ReportType.Full;
					int iNumberOfRecords = 0;
					// Turns the report radio buttons into a report type and a count; for example,
					// a top-records value of 10 gives Records with 10.
					this.EvaluateReportType(out eReportType, out iNumberOfRecords);
					
					//Create output tables and fields
					pRepeat.CreateOutputTable(pFields);
					// The output table and its fields are created before the summary fills them,
					// for either the selected features or the whole layer.
					pRepeat.FieldSummarise(pFields,pNullExclude, eReportType, iNumberOfRecords, ref pFSel, chkSelection.Checked);
					
					pMyTable = pRepeat.OutTable;

					// With no output table, the method returns without adding anything; the
					// finally block still closes out progress and releases references.
					if(pMyTable == null) return;

					pTab = null;
					pDS = (IDataset)pMyTable;
					pMxDoc = (IMxDocument)m_app.Document;
					pTabs = (IStandaloneTableCollection)pMxDoc.FocusMap;
					bool exists = false;

					// Searches the map's standalone tables for one that has the same workspace
					// path and browse name as the new output, to avoid adding a duplicate.
					for(int intCount = 0;intCount<=pTabs.StandaloneTableCount-1; intCount++)
					{
						pTab = pTabs.get_StandaloneTable(intCount);
						// Entries with a null table cannot be compared, so they are skipped.
						if(pTab.Table == null)continue;
						
						pTabDataset = (IDataset)pTab.Table;						

						if(pTabDataset.Workspace.PathName == pDS.Workspace.PathName && pTabDataset.BrowseName == pDS.BrowseName)
						{
							exists = true;
							break;
						}
					}

					if(!exists)
					{
						// The table name shown in the map is the stored default for the method,
						// not the name parsed from the save path.
						if(radSingle.Checked)
							pTab = CAUtility.AddStandaloneTable(pMyTable, m_app, m_outNameTabSingle, true);
						else
							pTab = CAUtility.AddStandaloneTable(pMyTable, m_app, m_outNameTabMulti, true);
					}
					else
					{
						//update index
						CAUtility.UpdateTable(null,pTab, null);
					}					
				}

				// The view is redrawn so that a newly added layer or a changed selection shows up.
				pAV.Refresh();
			}
			catch(CACoreException caex)
			{				
				// Errors raised by the core and tools libraries show only their message; any other
				// exception also shows its full text.
				MessageBox.Show(caex.Message, _resourceManager.GetResource("CrimeAnalyst","ShortTitle").ToString());
			}
			catch(CAToolsException catex)
			{
				//inform user of error
				MessageBox.Show(catex.Message, _resourceManager.GetResource("CrimeAnalyst","ShortTitle").ToString());
			}
			catch(Exception ex)
			{
				//inform user of error
				MessageBox.Show(_resourceManager.GetResource("CrimeAnalyst","ErrorMessage").ToString()  + " " +
								_resourceManager.GetResource("CrimeAnalyst","ShortTitle").ToString() + ".\n" +
								ex.ToString(), 
								_resourceManager.GetResource("CrimeAnalyst","ShortTitle").ToString());
			}
			finally
			{
				// Runs after success, an early return or any error, so the progress dialog always
				// receives its finishing message and the cursor is reset.
				m_progDlg.UpdateProgressBarMessage(_resourceManager.GetResource(c_resources,"Prog_Finishing").ToString(),true);
                      
				pCursor.SetCursor(0);
				m_progDlg = null;
				pCursor = null;

				pFLayer = null;
				pFeatClass = null;
				pMyTable = null;
				pDS = null;
				pMxDoc = null; 
				pTabs  = null; 
				pTab = null;
				pTabDataset = null;
				pLayer = null;
				pGeoLayer = null;
				pAV = null; 
				pRendPrepPage = null;
				pFSel = null; 
				pFeatFields = null; 
			}
		}

		// show or hide help files
		private void ShowHelp(bool show)
		{
			// The browser's Navigate takes its optional arguments by ref, so one null local is
			// passed in every optional slot.
			object Empty = null;
			if(show)
				axWebBrowser.Navigate(CAUtility.GetPanelHelpPage(c_resources), ref Empty, ref Empty, ref Empty, ref Empty);
			else
				axWebBrowser.Navigate("",ref Empty, ref Empty, ref Empty, ref Empty);
		}
		// adds rounding options
		private void AddRounding()
		{
			// Five rounding steps are listed, from the "10Kilo" entry down to the "Metre" entry;
			// the combo is not sorted, so list order equals insertion order.
			cboRounding.Items.Add(_resourceManager.GetResource(c_resources,"10Kilo").ToString());
			cboRounding.Items.Add(_resourceManager.GetResource(c_resources,"Kilo").ToString());
			cboRounding.Items.Add(_resourceManager.GetResource(c_resources,"100Metre").ToString());
			cboRounding.Items.Add(_resourceManager.GetResource(c_resources,"10Metre").ToString());			
			cboRounding.Items.Add(_resourceManager.GetResource(c_resources,"Metre").ToString());			
			// Index 4 is the last item added, the "Metre" entry, which is the default rounding.
			cboRounding.SelectedIndex = 4;
		}

		//enable/disable "Do not use" checkbox according to combo
		private void EnableDisable3rdNull()
		{
			// The null-exclusion checkbox for the third field has no meaning while that field is
			// set to "do not use".
			if(cboMultpleField3.Text == _resourceManager.GetResource(c_resources,"DoNotUse").ToString())
				chkNull3.Enabled = false;
			else
				chkNull3.Enabled = true;
		}
		// method for enabling/disabling layer selection check boxes
		private void EnableLayerSelection(ref ComboBox combo, ref CheckBox checkBox)
		{
			// Works on either layer/checkbox pair; ref is used only to pass the controls in.
			ILayer pLayer = null;
			IFeatureSelection pFSel = null;
			ITableCapabilities pTabCap = null;
			IFeatureLayer pFLayer = null;
			try
			{
                // With no layer chosen, the checkbox shows the plain caption and is disabled.
                if (combo.Text != "")
                {
                    pLayer = CAUtility.ReturnLayerFromMap(combo.Text, ref m_app);
                    pFLayer = (IFeatureLayer)pLayer;
                    pTabCap = (ITableCapabilities)pFLayer.FeatureClass;

                    // The selection count is read only when the feature class supports selection;
                    // otherwise the option is disabled.
                    if (pTabCap.CanSelect)
                    {
                        pFSel = (IFeatureSelection)pLayer;
                        int iRecords = pFSel.SelectionSet.Count;
                        // The caption shows the current selection size, for example "UseSelected
                        // (5 UseSelected2)" with the resource texts filled in, and the box is
                        // enabled only when at least one feature is selected.
                        checkBox.Text = _resourceManager.GetResource(c_resources, "UseSelected").ToString() + " (" + iRecords + " " + _resourceManager.GetResource(c_resources, "UseSelected2").ToString() + ")";
                        if (iRecords > 0)
                            checkBox.Enabled = true;
                        else
                            checkBox.Enabled = false;
                    }
                    else
                    {
                        checkBox.Text = _resourceManager.GetResource(c_resources, "UseSelected").ToString();
                        checkBox.Enabled = false;
                    }
                }
                else
                {
                    checkBox.Text = _resourceManager.GetResource(c_resources, "UseSelected").ToString();
                    checkBox.Enabled = false;
                }
			}
			catch(Exception ex)
			{
				//inform user of error
				MessageBox.Show(_resourceManager.GetResource("CrimeAnalyst","ErrorMessage").ToString()  + " " +
								_resourceManager.GetResource("CrimeAnalyst","ShortTitle").ToString() + ".\n" +
								ex.ToString(), 
								_resourceManager.GetResource("CrimeAnalyst","ShortTitle").ToString());
			}
			finally
			{
				pLayer = null;
				pFSel = null;
				pTabCap = null;
				pFLayer = null;
			}
		}
		//evaluate the reporting type selected and convert the number of records to an integer
		private void EvaluateReportType(out CARepeatVictimisationCreator.ReportType reportType, out int numberOfRecords)
		{
			// The outputs get values before any branch, so an unchecked set of radio buttons
			// yields Full with 0.
			reportType = CARepeatVictimisationCreator.ReportType.Full;
			numberOfRecords = 0;
			if(this.radFullReport.Checked)
			{
				reportType = CARepeatVictimisationCreator.ReportType.Full;
				// A full report uses -1 as its record count.
				numberOfRecords = -1;
			}
			else if(this.radTopPercent.Checked)
			{
				reportType = CARepeatVictimisationCreator.ReportType.Percent;
				// Decimal.Round with no mode rounds halves to even, so a percent of 12.5 becomes
				// 12, 13.5 becomes 14 and 10.25 becomes 10.
				numberOfRecords = (int)Decimal.Round(this.nudTopPercent.Value);
			}
			else if(this.radTopRecords.Checked)
			{
				reportType = CARepeatVictimisationCreator.ReportType.Records;
				numberOfRecords = (int)Decimal.Round(this.nudTopRecords.Value);
			}
		}
		#endregion
	}
}
