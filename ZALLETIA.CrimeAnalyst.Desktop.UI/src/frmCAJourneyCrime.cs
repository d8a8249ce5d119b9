/*
 * Builds a polyline feature class of journeys between point locations and adds it as a new layer
 * to the ArcMap focus map, through a two-step wizard. Step one picks either a single point layer
 * whose features carry destination X/Y fields, or two point layers linked by join fields; step two
 * picks which attributes to copy, which distance measures to compute and where to save. On Finish,
 * StartProcess has InvokeSingleJourney or InvokeDoubleJourney build the output fields with
 * CreateStandardFields, create the class with CreateSpiderFClass, then walk the input features,
 * writing one straight or routed polyline per pair with attribute values carried through
 * m_FieldMappings. EnableNextFinish runs after each relevant control change to gate the OK button
 * and relabel it for the step held in m_curStep. The caller's JourneyDefaults object is read on
 * Load and written back on Closed, so choices carry over to the next opening.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Globalization;
using System.Runtime.InteropServices;
using System.Windows.Forms;

using ESRI.ArcGIS.Framework;
using ESRI.ArcGIS.Carto;
using ESRI.ArcGIS.CartoUI;
using ESRI.ArcGIS.Display;
using ESRI.ArcGIS.Geometry;
using ESRI.ArcGIS.Geodatabase;
using ESRI.ArcGIS.DataSourcesGDB;
using ESRI.ArcGIS.ArcMapUI;
using ESRI.ArcGIS.esriSystem;

using ZALLETIA.Products.Platform;
using ZALLETIA.CrimeAnalyst.Configuration;
using ZALLETIA.CrimeAnalyst.Core;
using ZALLETIA.CrimeAnalyst.Core.SMRouting;
using ZALLETIA.CrimeAnalyst.Core.UI;
using CAProgressDialog = ZALLETIA.CrimeAnalyst.Core.CAProgressDialog;
using ZALLETIA.CrimeAnalyst.Desktop.ArcGISIntegration.Dataclock;

namespace ZALLETIA.CrimeAnalyst.Desktop.UI
{
	/// <summary>
	/// Wizard form that creates journey lines between crime related locations.
	/// </summary>
	public class frmCAJourneyCrime : System.Windows.Forms.Form
	{
		#region Class Private Members
		/// <summary>
		/// Resource section for this form's captions, icon, messages, progress texts and panel help
		/// page; the shared "CrimeAnalyst" section supplies the common button texts and error
		/// titles.
		/// </summary>
		private const string c_resources = "Journey";

		/// <summary>
		/// Output column for the Manhattan distance; CreateStandardFields adds it only when its
		/// manhattan flag is set, and the Invoke methods look its index up by this name afterwards.
		/// </summary>
		private const string c_manhattan = "Manhattan";

		/// <summary>
		/// Integer output column that receives the input layer's OID value; GetAllFields appends
		/// "2" to it for the destination layer, so both layers' OIDs can sit in one output class.
		/// </summary>
		private const string c_crime_OID = "Crime_OID";
		/// <summary>
		/// Route length column, filled with -1 when no route is found.
		/// </summary>
		private const string c_routeDis = "Route_Dis";
		/// <summary>
		/// Route time column, a 15-character string holding the text of a TimeSpan, or empty when
		/// no route is found.
		/// </summary>
		private const string c_routeTime = "Route_Time";
		/// <summary>
		/// Straight-line length column of the journey.
		/// </summary>
		private const string c_distance = "Distance";

		ESRI.ArcGIS.Framework.IApplication m_app;

		/// <summary>
		/// Type of the output workspace; set in the constructor, overwritten by the save-as browse,
		/// and read both to open the workspace and to apply the shapefile ten-character field name
		/// lookup.
		/// </summary>
		private ZALLETIA.CrimeAnalyst.Core.CAUtility.CADataTypes m_DBType;
		/// <summary>
		/// Connection or folder of the output workspace, paired with m_DBType and m_outName when
		/// the output class is created.
		/// </summary>
		private string m_workSpacePath;
		/// <summary>
		/// Output feature class name; starts from a resource default adjusted against the
		/// workspace, can be replaced by the browse dialog, and loses a trailing ".shp" in
		/// StartProcess.
		/// </summary>
		private string m_outName;
		
		private ZALLETIA.CrimeAnalyst.Core.CAResourceManager _resManager = CAResourceManager.Instance;
		private ZALLETIA.CrimeAnalyst.Core.CAApplicationSettings m_AppSettings;
		/// <summary>
		/// Configuration keyword handed to CAUtility.CreateNewFeatureClass when the output class is
		/// made.
		/// </summary>
		private string m_configKeyword;

		/// <summary>
		/// FieldMapping entries (output name, source layer flag, source field name); each Invoke
		/// method replaces the list before building fields, and every inserted feature is filled by
		/// walking it.
		/// </summary>
		private ArrayList m_FieldMappings = new ArrayList();
		private bool m_replacingObject;
		/// <summary>
		/// Progress dialog owned by one Invoke call; created at its start and set to null in its
		/// finally block.
		/// </summary>
		private CAProgressDialog m_progDlg;

		/// <summary>
		/// Size captured on Load before any help toggling, restored when the help pane is hidden.
		/// </summary>
		private int m_formSizeWidth;
		private int m_formSizeHeight;
		/// <summary>
		/// Wizard page: 0 shows the input panel, 1 the output panel; btnOK_Click and
		/// EnableNextFinish switch on it.
		/// </summary>
		private int m_curStep;

		/// <summary>
		/// Caller-supplied defaults; Load reads them to preset controls and Closed overwrites them,
		/// so the caller can read the latest choices through Defaults.
		/// </summary>
		private JourneyDefaults m_jDefaults;
		#endregion

		private System.ComponentModel.IContainer components;

		private System.Windows.Forms.RadioButton radOneFC;
		private System.Windows.Forms.RadioButton radTwoFC;

		private System.Windows.Forms.GroupBox grpOneFC;
		private System.Windows.Forms.Label lblLayer;
		private System.Windows.Forms.ComboBox cboLayer;
		private System.Windows.Forms.ComboBox cboXField;
		private System.Windows.Forms.Label lblXField;
		private System.Windows.Forms.ComboBox cboYField;
		private System.Windows.Forms.Label lblYField;
		private System.Windows.Forms.GroupBox grpTwoFC;

		private System.Windows.Forms.ComboBox cboToLayer;
		private System.Windows.Forms.Label lblToLayer;
		private System.Windows.Forms.ComboBox cboFromField;
		private System.Windows.Forms.Label lblFromField;
		private System.Windows.Forms.ComboBox cboFromLayer;
		private System.Windows.Forms.Label lblFromLayer;
		private System.Windows.Forms.ComboBox cboToField;
		private System.Windows.Forms.Label lblToField;

		private System.Windows.Forms.GroupBox grpOptions;
		private System.Windows.Forms.RadioButton radKeepAll;
		private System.Windows.Forms.RadioButton radKeepThis;
		private System.Windows.Forms.RadioButton radKeepTo;
		private System.Windows.Forms.ComboBox cboKeepThis;

		private System.Windows.Forms.TextBox txtSaveAs;
		private System.Windows.Forms.Label lblSaveAs;

		private System.Windows.Forms.Button btnShowHelp;
		private System.Windows.Forms.Button btnOK;
		private System.Windows.Forms.Button btnCancel;
		private System.Windows.Forms.Panel panel1;
		private System.Windows.Forms.Splitter splitter1;
		private System.Windows.Forms.PictureBox picBranding;
		private System.Windows.Forms.ToolTip toolTip;
		private System.Windows.Forms.Panel pnlInputData;
		private System.Windows.Forms.PictureBox pictureBox1;
		private System.Windows.Forms.Label lblInput;
		private System.Windows.Forms.PictureBox pictureBox2;
		private System.Windows.Forms.RadioButton radKeepFrom;
		private System.Windows.Forms.Button btnBack;
		private System.Windows.Forms.Panel pnlOutput;
		private System.Windows.Forms.Label lblOutput;
		private System.Windows.Forms.CheckBox chkStraightLine;
		private System.Windows.Forms.CheckBox chkRoute;
		private System.Windows.Forms.GroupBox grpCalcDist;
		private System.Windows.Forms.Label lblTwoFC;
		private System.Windows.Forms.Label lblOneFC;
		private System.Windows.Forms.RadioButton radRouteLength;
		private System.Windows.Forms.RadioButton radRouteTime;
		private ZALLETIA.AxSHDocVw.AxWebBrowser axWebBrowser;
		private System.Windows.Forms.Button btnSaveAs;

		#region Constructor and Destructor
		/// <summary>
		/// Sets up controls, reads settings, chooses the output workspace and a free default name,
		/// and fills the layer combos. If the workspace cannot be opened the form disposes itself
		/// and returns early, leaving the remaining setup undone. Any exception is shown in a
		/// message box rather than thrown to the caller.
		/// </summary>
		public frmCAJourneyCrime(ESRI.ArcGIS.Framework.IApplication app, JourneyDefaults defaults)
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();

			IMouseCursor mouseCursor = new MouseCursorClass();
			IWorkspace workspace;
			IDataset dataset;

			try
			{
				m_jDefaults = defaults;
				// Switches to cursor id 2 while the setup runs; both the catch and the finally
				// blocks set it back to 0.
				mouseCursor.SetCursor(2);
				m_app = app;

				// Read configuration settings
				m_AppSettings = new CAApplicationSettings();
				m_AppSettings.LoadAppSettings();

                // Applies the designer default (one layer mode) to the group boxes before any
                // combo is filled; the nested cboLayer handler does nothing yet because cboLayer
                // is still empty.
                radFC_CheckedChanged(null, null);

				// Read once here and kept for CreateSpiderFClass.
				m_configKeyword = CAUtility.GetSDEKeyword();
				
				this.Text = (string) _resManager.GetResource(c_resources, "FormName1");
				btnOK.Text = (string)_resManager.GetResource("CrimeAnalyst", "OK");
				btnCancel.Text = (string)_resManager.GetResource("CrimeAnalyst", "Cancel");
				btnBack.Text = (string)_resManager.GetResource("CrimeAnalyst", "Back");
				this.Icon  = (System.Drawing.Icon)_resManager.GetResource(c_resources, "FunctionIcon");

				Bitmap smallButtonImage = (Bitmap)_resManager.GetResource("CrimeAnalyst", "OpenFolder");
				// Treats the colour of pixel (1,1) as the background so the folder icon draws
				// without it.
				smallButtonImage.MakeTransparent(smallButtonImage.GetPixel(1,1));
				btnSaveAs.Image = (Image)smallButtonImage;

				m_outName = (string)_resManager.GetResource("CrimeAnalyst", "Journey_FileName");
				// The SDE connection is used only when SDE editing is possible and the settings
				// ask for SDE; otherwise a personal geodatabase in the default directory is used.
				if (CAUtility.CheckEditSDE() && m_AppSettings.UseSDE)
				{
					workspace = CAUtility.OpenWorkspace(m_AppSettings.DefaultSDEConnection, CAUtility.CADataTypes.esriRemoteDatabase, out dataset);
					if(workspace!=null)
					{
						// IncrementDataset adjusts the resource default name against the opened
						// workspace before it is shown in txtSaveAs.
						m_outName = CAUtility.IncrementDataset(workspace, m_outName);
						txtSaveAs.Text = m_AppSettings.DefaultSDEConnection + "\\" + m_outName;
						m_workSpacePath = m_AppSettings.DefaultSDEConnection;
						m_DBType = CAUtility.CADataTypes.esriRemoteDatabase;
					}
					else
					{
						// Without an output workspace the wizard cannot run, so the form is
						// disposed and construction stops here.
						Dispose();
						return;
					}
				}
				else
				{
					workspace = CAUtility.OpenWorkspace(m_AppSettings.DefaultDirectory, CAUtility.CADataTypes.esriPersonalGDB, out dataset);
					if(workspace!=null)
					{
						m_outName = CAUtility.IncrementDataset(workspace, m_outName);
						txtSaveAs.Text = m_AppSettings.DefaultDirectory + "\\" + m_outName;
						m_workSpacePath = m_AppSettings.DefaultDirectory;
						m_DBType = CAUtility.CADataTypes.esriPersonalGDB;
					}
					else
					{
						Dispose();
						return;
					}
				}
				// Set up the logo graphic
				picBranding.Image = CAResourceManager.Instance.GetBranding();
			
				//box used to wrap internet results
				axWebBrowser.Visible = false;
				btnShowHelp.Text = (string)_resManager.GetResource("CrimeAnalyst", "ShowHelp");
				Form temp1 = this;
				// A local copy is needed because SetToolTipAndCaptions takes the form by ref.
				CAUtility.SetToolTipAndCaptions(c_resources, ref temp1, ref toolTip);

				//start at step 1
				m_curStep = 0;
				// The wizard opens on the input page; EnableNextFinish below sets the matching
				// title and buttons.
				pnlInputData.Visible = true;
				pnlOutput.Visible = false;

				// Configure from the settings class.
				cboLayer.Sorted = m_AppSettings.LayerAlphaOrder;
				cboFromLayer.Sorted = m_AppSettings.LayerAlphaOrder;
				cboToLayer.Sorted = m_AppSettings.LayerAlphaOrder;
				cboFromField.Sorted = m_AppSettings.FieldAlphaOrder;
				cboToField.Sorted = m_AppSettings.FieldAlphaOrder;
				cboKeepThis.Sorted = m_AppSettings.FieldAlphaOrder;
				cboXField.Sorted = m_AppSettings.FieldAlphaOrder;
				cboYField.Sorted = m_AppSettings.FieldAlphaOrder;

				// Populate the layer and field from combos with the current layers in the view.
				CAUtility.PopulateComboWithFLayers(cboLayer, m_app, esriGeometryType.esriGeometryPoint, true);
				CAUtility.PopulateComboWithFLayers(cboFromLayer, m_app, esriGeometryType.esriGeometryPoint, true);
				CAUtility.PopulateComboWithFLayers(cboToLayer, m_app, esriGeometryType.esriGeometryPoint, true);

				// Routing is offered only when SMRouter finds a network layer; a disabled route
				// box also stops Load from restoring a previous routing choice.
				if (ZALLETIA.CrimeAnalyst.Core.SMRouting.SMRouter.ReturnFirstSDCLayer(ref m_app) == null)
				{
					chkRoute.Checked = false;
					chkRoute.Enabled = false;
				}

				// Applies the designer default (keep all) to cboKeepThis's enabled state before
				// the OK button is evaluated.
				radKeep_CheckedChanged(null, null);
				EnableNextFinish();

				// The path box is read only and may be wider than the text box, so its full text
				// is shown as a tooltip.
				toolTip.SetToolTip(this.txtSaveAs, txtSaveAs.Text);
			}
			catch (Exception ex)
			{
				// Restores the cursor before the message box so the user is not left with a busy
				// cursor while reading it.
				mouseCursor.SetCursor(0);

				MessageBox.Show(_resManager.GetResource("CrimeAnalyst","ErrorMessage") + " " +	
					_resManager.GetResource("CrimeAnalyst","ShortTitle") + ".\n" + ex.ToString(),
					(string)_resManager.GetResource("CrimeAnalyst","ShortTitle"));		
			}
			finally
			{
				mouseCursor.SetCursor(0);

				workspace = null;
				dataset = null;
				mouseCursor = null;
			}
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			// Only managed components are disposed here; m_app is cleared in every case so the
			// form holds no reference to the host application.
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			m_app = null;
			base.Dispose( disposing );
		}
		#endregion

		#region Windows Form Designer generated code

		/// <summary>
		/// Designer code. Beyond layout it sets the defaults the rest of the form relies on: one
		/// layer mode, keep all fields, route length and straight line distance are checked, and
		/// txtSaveAs is read only so the path changes only through btnSaveAs. Both layer mode
		/// radios share radFC_CheckedChanged and all four keep radios share radKeep_CheckedChanged;
		/// btnCancel carries DialogResult.Cancel.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(frmCAJourneyCrime));
			this.radOneFC = new System.Windows.Forms.RadioButton();
			this.radTwoFC = new System.Windows.Forms.RadioButton();
			this.grpOneFC = new System.Windows.Forms.GroupBox();
			this.cboYField = new System.Windows.Forms.ComboBox();
			this.lblYField = new System.Windows.Forms.Label();
			this.cboXField = new System.Windows.Forms.ComboBox();
			this.lblXField = new System.Windows.Forms.Label();
			this.cboLayer = new System.Windows.Forms.ComboBox();
			this.lblLayer = new System.Windows.Forms.Label();
			this.grpTwoFC = new System.Windows.Forms.GroupBox();
			this.cboToField = new System.Windows.Forms.ComboBox();
			this.lblToField = new System.Windows.Forms.Label();
			this.cboToLayer = new System.Windows.Forms.ComboBox();
			this.lblToLayer = new System.Windows.Forms.Label();
			this.cboFromField = new System.Windows.Forms.ComboBox();
			this.lblFromField = new System.Windows.Forms.Label();
			this.cboFromLayer = new System.Windows.Forms.ComboBox();
			this.lblFromLayer = new System.Windows.Forms.Label();
			this.grpOptions = new System.Windows.Forms.GroupBox();
			this.cboKeepThis = new System.Windows.Forms.ComboBox();
			this.radKeepTo = new System.Windows.Forms.RadioButton();
			this.radKeepFrom = new System.Windows.Forms.RadioButton();
			this.radKeepThis = new System.Windows.Forms.RadioButton();
			this.radKeepAll = new System.Windows.Forms.RadioButton();
			this.btnSaveAs = new System.Windows.Forms.Button();
			this.txtSaveAs = new System.Windows.Forms.TextBox();
			this.lblSaveAs = new System.Windows.Forms.Label();
			this.picBranding = new System.Windows.Forms.PictureBox();
			this.btnShowHelp = new System.Windows.Forms.Button();
			this.btnOK = new System.Windows.Forms.Button();
			this.btnCancel = new System.Windows.Forms.Button();
			this.panel1 = new System.Windows.Forms.Panel();
			this.btnBack = new System.Windows.Forms.Button();
			this.pnlOutput = new System.Windows.Forms.Panel();
			this.grpCalcDist = new System.Windows.Forms.GroupBox();
			this.radRouteTime = new System.Windows.Forms.RadioButton();
			this.radRouteLength = new System.Windows.Forms.RadioButton();
			this.chkRoute = new System.Windows.Forms.CheckBox();
			this.chkStraightLine = new System.Windows.Forms.CheckBox();
			this.pictureBox2 = new System.Windows.Forms.PictureBox();
			this.lblOutput = new System.Windows.Forms.Label();
			this.pnlInputData = new System.Windows.Forms.Panel();
			this.lblTwoFC = new System.Windows.Forms.Label();
			this.lblOneFC = new System.Windows.Forms.Label();
			this.pictureBox1 = new System.Windows.Forms.PictureBox();
			this.lblInput = new System.Windows.Forms.Label();
			this.splitter1 = new System.Windows.Forms.Splitter();
			this.toolTip = new System.Windows.Forms.ToolTip(this.components);
			this.axWebBrowser = new ZALLETIA.AxSHDocVw.AxWebBrowser();
			this.grpOneFC.SuspendLayout();
			this.grpTwoFC.SuspendLayout();
			this.grpOptions.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.picBranding)).BeginInit();
			this.panel1.SuspendLayout();
			this.pnlOutput.SuspendLayout();
			this.grpCalcDist.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.pictureBox2)).BeginInit();
			this.pnlInputData.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.axWebBrowser)).BeginInit();
			this.SuspendLayout();
			// 
			// radOneFC
			// 
			this.radOneFC.Checked = true;
			resources.ApplyResources(this.radOneFC, "radOneFC");
			this.radOneFC.Name = "radOneFC";
			this.radOneFC.TabStop = true;
			this.radOneFC.CheckedChanged += new System.EventHandler(this.radFC_CheckedChanged);
			// 
			// radTwoFC
			// 
			resources.ApplyResources(this.radTwoFC, "radTwoFC");
			this.radTwoFC.Name = "radTwoFC";
			this.radTwoFC.CheckedChanged += new System.EventHandler(this.radFC_CheckedChanged);
			// 
			// grpOneFC
			// 
			this.grpOneFC.Controls.Add(this.cboYField);
			this.grpOneFC.Controls.Add(this.lblYField);
			this.grpOneFC.Controls.Add(this.cboXField);
			this.grpOneFC.Controls.Add(this.lblXField);
			this.grpOneFC.Controls.Add(this.cboLayer);
			this.grpOneFC.Controls.Add(this.lblLayer);
			resources.ApplyResources(this.grpOneFC, "grpOneFC");
			this.grpOneFC.Name = "grpOneFC";
			this.grpOneFC.TabStop = false;
			// 
			// cboYField
			// 
			this.cboYField.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			resources.ApplyResources(this.cboYField, "cboYField");
			this.cboYField.Name = "cboYField";
			this.cboYField.Sorted = true;
			this.cboYField.SelectedIndexChanged += new System.EventHandler(this.cboYField_SelectedIndexChanged);
			// 
			// lblYField
			// 
			resources.ApplyResources(this.lblYField, "lblYField");
			this.lblYField.Name = "lblYField";
			// 
			// cboXField
			// 
			this.cboXField.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			resources.ApplyResources(this.cboXField, "cboXField");
			this.cboXField.Name = "cboXField";
			this.cboXField.Sorted = true;
			this.cboXField.SelectedIndexChanged += new System.EventHandler(this.cboXField_SelectedIndexChanged);
			// 
			// lblXField
			// 
			resources.ApplyResources(this.lblXField, "lblXField");
			this.lblXField.Name = "lblXField";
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
			// grpTwoFC
			// 
			this.grpTwoFC.Controls.Add(this.cboToField);
			this.grpTwoFC.Controls.Add(this.lblToField);
			this.grpTwoFC.Controls.Add(this.cboToLayer);
			this.grpTwoFC.Controls.Add(this.lblToLayer);
			this.grpTwoFC.Controls.Add(this.cboFromField);
			this.grpTwoFC.Controls.Add(this.lblFromField);
			this.grpTwoFC.Controls.Add(this.cboFromLayer);
			this.grpTwoFC.Controls.Add(this.lblFromLayer);
			resources.ApplyResources(this.grpTwoFC, "grpTwoFC");
			this.grpTwoFC.Name = "grpTwoFC";
			this.grpTwoFC.TabStop = false;
			// 
			// cboToField
			// 
			this.cboToField.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			resources.ApplyResources(this.cboToField, "cboToField");
			this.cboToField.Name = "cboToField";
			this.cboToField.Sorted = true;
			this.cboToField.SelectedIndexChanged += new System.EventHandler(this.cboToField_SelectedIndexChanged);
			// 
			// lblToField
			// 
			resources.ApplyResources(this.lblToField, "lblToField");
			this.lblToField.Name = "lblToField";
			// 
			// cboToLayer
			// 
			this.cboToLayer.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			resources.ApplyResources(this.cboToLayer, "cboToLayer");
			this.cboToLayer.Name = "cboToLayer";
			this.cboToLayer.SelectedIndexChanged += new System.EventHandler(this.cboToLayer_SelectedIndexChanged);
			// 
			// lblToLayer
			// 
			resources.ApplyResources(this.lblToLayer, "lblToLayer");
			this.lblToLayer.Name = "lblToLayer";
			// 
			// cboFromField
			// 
			this.cboFromField.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			resources.ApplyResources(this.cboFromField, "cboFromField");
			this.cboFromField.Name = "cboFromField";
			this.cboFromField.Sorted = true;
			this.cboFromField.SelectedIndexChanged += new System.EventHandler(this.cboFromField_SelectedIndexChanged);
			// 
			// lblFromField
			// 
			resources.ApplyResources(this.lblFromField, "lblFromField");
			this.lblFromField.Name = "lblFromField";
			// 
			// cboFromLayer
			// 
			this.cboFromLayer.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			resources.ApplyResources(this.cboFromLayer, "cboFromLayer");
			this.cboFromLayer.Name = "cboFromLayer";
			this.cboFromLayer.SelectedIndexChanged += new System.EventHandler(this.cboFromLayer_SelectedIndexChanged);
			// 
			// lblFromLayer
			// 
			resources.ApplyResources(this.lblFromLayer, "lblFromLayer");
			this.lblFromLayer.Name = "lblFromLayer";
			// 
			// grpOptions
			// 
			this.grpOptions.Controls.Add(this.cboKeepThis);
			this.grpOptions.Controls.Add(this.radKeepTo);
			this.grpOptions.Controls.Add(this.radKeepFrom);
			this.grpOptions.Controls.Add(this.radKeepThis);
			this.grpOptions.Controls.Add(this.radKeepAll);
			resources.ApplyResources(this.grpOptions, "grpOptions");
			this.grpOptions.Name = "grpOptions";
			this.grpOptions.TabStop = false;
			// 
			// cboKeepThis
			// 
			this.cboKeepThis.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			resources.ApplyResources(this.cboKeepThis, "cboKeepThis");
			this.cboKeepThis.Name = "cboKeepThis";
			this.cboKeepThis.Sorted = true;
			this.cboKeepThis.SelectedIndexChanged += new System.EventHandler(this.cboKeepThis_SelectedIndexChanged);
			// 
			// radKeepTo
			// 
			resources.ApplyResources(this.radKeepTo, "radKeepTo");
			this.radKeepTo.Name = "radKeepTo";
			this.radKeepTo.CheckedChanged += new System.EventHandler(this.radKeep_CheckedChanged);
			// 
			// radKeepFrom
			// 
			resources.ApplyResources(this.radKeepFrom, "radKeepFrom");
			this.radKeepFrom.Name = "radKeepFrom";
			this.radKeepFrom.CheckedChanged += new System.EventHandler(this.radKeep_CheckedChanged);
			// 
			// radKeepThis
			// 
			resources.ApplyResources(this.radKeepThis, "radKeepThis");
			this.radKeepThis.Name = "radKeepThis";
			this.radKeepThis.CheckedChanged += new System.EventHandler(this.radKeep_CheckedChanged);
			// 
			// radKeepAll
			// 
			this.radKeepAll.Checked = true;
			resources.ApplyResources(this.radKeepAll, "radKeepAll");
			this.radKeepAll.Name = "radKeepAll";
			this.radKeepAll.TabStop = true;
			this.radKeepAll.CheckedChanged += new System.EventHandler(this.radKeep_CheckedChanged);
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
			// lblSaveAs
			// 
			resources.ApplyResources(this.lblSaveAs, "lblSaveAs");
			this.lblSaveAs.Name = "lblSaveAs";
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
			// panel1
			// 
			this.panel1.Controls.Add(this.btnBack);
			this.panel1.Controls.Add(this.picBranding);
			this.panel1.Controls.Add(this.btnShowHelp);
			this.panel1.Controls.Add(this.btnOK);
			this.panel1.Controls.Add(this.btnCancel);
			this.panel1.Controls.Add(this.pnlOutput);
			this.panel1.Controls.Add(this.pnlInputData);
			resources.ApplyResources(this.panel1, "panel1");
			this.panel1.Name = "panel1";
			// 
			// btnBack
			// 
			resources.ApplyResources(this.btnBack, "btnBack");
			this.btnBack.Name = "btnBack";
			this.btnBack.Click += new System.EventHandler(this.btnBack_Click);
			// 
			// pnlOutput
			// 
			this.pnlOutput.Controls.Add(this.grpCalcDist);
			this.pnlOutput.Controls.Add(this.pictureBox2);
			this.pnlOutput.Controls.Add(this.lblOutput);
			this.pnlOutput.Controls.Add(this.grpOptions);
			this.pnlOutput.Controls.Add(this.lblSaveAs);
			this.pnlOutput.Controls.Add(this.btnSaveAs);
			this.pnlOutput.Controls.Add(this.txtSaveAs);
			resources.ApplyResources(this.pnlOutput, "pnlOutput");
			this.pnlOutput.Name = "pnlOutput";
			// 
			// grpCalcDist
			// 
			this.grpCalcDist.Controls.Add(this.radRouteTime);
			this.grpCalcDist.Controls.Add(this.radRouteLength);
			this.grpCalcDist.Controls.Add(this.chkRoute);
			this.grpCalcDist.Controls.Add(this.chkStraightLine);
			resources.ApplyResources(this.grpCalcDist, "grpCalcDist");
			this.grpCalcDist.Name = "grpCalcDist";
			this.grpCalcDist.TabStop = false;
			// 
			// radRouteTime
			// 
			resources.ApplyResources(this.radRouteTime, "radRouteTime");
			this.radRouteTime.Name = "radRouteTime";
			// 
			// radRouteLength
			// 
			this.radRouteLength.Checked = true;
			resources.ApplyResources(this.radRouteLength, "radRouteLength");
			this.radRouteLength.Name = "radRouteLength";
			this.radRouteLength.TabStop = true;
			// 
			// chkRoute
			// 
			resources.ApplyResources(this.chkRoute, "chkRoute");
			this.chkRoute.Name = "chkRoute";
			this.chkRoute.CheckedChanged += new System.EventHandler(this.chkRoute_CheckedChanged);
			// 
			// chkStraightLine
			// 
			this.chkStraightLine.Checked = true;
			this.chkStraightLine.CheckState = System.Windows.Forms.CheckState.Checked;
			resources.ApplyResources(this.chkStraightLine, "chkStraightLine");
			this.chkStraightLine.Name = "chkStraightLine";
			this.chkStraightLine.CheckedChanged += new System.EventHandler(this.chkStraightLine_CheckedChanged);
			// 
			// pictureBox2
			// 
			this.pictureBox2.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			resources.ApplyResources(this.pictureBox2, "pictureBox2");
			this.pictureBox2.Name = "pictureBox2";
			this.pictureBox2.TabStop = false;
			// 
			// lblOutput
			// 
			resources.ApplyResources(this.lblOutput, "lblOutput");
			this.lblOutput.Name = "lblOutput";
			// 
			// pnlInputData
			// 
			this.pnlInputData.Controls.Add(this.lblTwoFC);
			this.pnlInputData.Controls.Add(this.lblOneFC);
			this.pnlInputData.Controls.Add(this.pictureBox1);
			this.pnlInputData.Controls.Add(this.lblInput);
			this.pnlInputData.Controls.Add(this.radTwoFC);
			this.pnlInputData.Controls.Add(this.radOneFC);
			this.pnlInputData.Controls.Add(this.grpOneFC);
			this.pnlInputData.Controls.Add(this.grpTwoFC);
			resources.ApplyResources(this.pnlInputData, "pnlInputData");
			this.pnlInputData.Name = "pnlInputData";
			// 
			// lblTwoFC
			// 
			resources.ApplyResources(this.lblTwoFC, "lblTwoFC");
			this.lblTwoFC.Name = "lblTwoFC";
			// 
			// lblOneFC
			// 
			resources.ApplyResources(this.lblOneFC, "lblOneFC");
			this.lblOneFC.Name = "lblOneFC";
			// 
			// pictureBox1
			// 
			this.pictureBox1.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			resources.ApplyResources(this.pictureBox1, "pictureBox1");
			this.pictureBox1.Name = "pictureBox1";
			this.pictureBox1.TabStop = false;
			// 
			// lblInput
			// 
			resources.ApplyResources(this.lblInput, "lblInput");
			this.lblInput.Name = "lblInput";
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
			// frmCAJourneyCrime
			// 
			resources.ApplyResources(this, "$this");
			this.Controls.Add(this.axWebBrowser);
			this.Controls.Add(this.splitter1);
			this.Controls.Add(this.panel1);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "frmCAJourneyCrime";
			this.Load += new System.EventHandler(this.frmCAJourneyCrime_Load);
			this.Closed += new System.EventHandler(this.frmCAJourneyCrime_Closed);
			this.grpOneFC.ResumeLayout(false);
			this.grpTwoFC.ResumeLayout(false);
			this.grpOptions.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.picBranding)).EndInit();
			this.panel1.ResumeLayout(false);
			this.pnlOutput.ResumeLayout(false);
			this.pnlOutput.PerformLayout();
			this.grpCalcDist.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.pictureBox2)).EndInit();
			this.pnlInputData.ResumeLayout(false);
			this.pnlInputData.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.axWebBrowser)).EndInit();
			this.ResumeLayout(false);

		}
		#endregion

		#region Control Event Handlers

		/// <summary>
		/// The length/time choice only matters when routing is on, so both radios follow the route
		/// box; the OK state is rechecked because step 1 needs at least one distance option.
		/// </summary>
		private void chkRoute_CheckedChanged(object sender, System.EventArgs e)
		{
			if (chkRoute.Checked)
			{
				radRouteLength.Enabled = true;
				radRouteTime.Enabled = true;
			}
			else
			{
				radRouteLength.Enabled = false;
				radRouteTime.Enabled = false;
			}
			EnableNextFinish();
		}

		/// <summary>
		/// Step 1 disables Finish when neither straight-line distance nor routing is chosen, so
		/// every toggle reruns the check.
		/// </summary>
		private void chkStraightLine_CheckedChanged(object sender, System.EventArgs e)
		{
			EnableNextFinish();
		}

		private void chkManhattan_CheckedChanged(object sender, System.EventArgs e)
		{
			EnableNextFinish();
		}

		/// <summary>
		/// Back is enabled only on step 1, so this returns to step 0 and shows the input panel
		/// again.
		/// </summary>
		private void btnBack_Click(object sender, System.EventArgs e)
		{
			m_curStep--;

			pnlInputData.Visible = true;
			pnlOutput.Visible = false;
			EnableNextFinish();
		}

		/// <summary>
		/// Saves the current choices into the shared JourneyDefaults when the form closes, whether
		/// or not a journey was created.
		/// </summary>
		private void frmCAJourneyCrime_Closed(object sender, System.EventArgs e)
		{
			//Store user's preferences - saves us remembering them next time round
			m_jDefaults.oneLayer = radOneFC.Checked;
			m_jDefaults.layer = cboLayer.Text;
			m_jDefaults.xcoord = cboXField.Text;
			m_jDefaults.yCoord = cboYField.Text;

			m_jDefaults.layer1 = cboFromLayer.Text;
			m_jDefaults.layer2 = cboToLayer.Text;
			m_jDefaults.join1 = cboFromField.Text;
			m_jDefaults.join2 = cboToField.Text;

			// Keep option codes 1 to 4 match the switch in Load: all, this field, from layer, and
			// anything else (to layer).
			if (radKeepAll.Checked)
				m_jDefaults.keep = 1;
			else if (radKeepThis.Checked)
				m_jDefaults.keep = 2;
			else if (radKeepFrom.Checked)
				m_jDefaults.keep = 3;
			else
				m_jDefaults.keep = 4;

			// Saved as display text, so in two layer mode it carries the "Layer.Field" form built
			// by GetKeepThisFields.
			m_jDefaults.keepThis = cboKeepThis.Text;

			m_jDefaults.straightLine = chkStraightLine.Checked;
			m_jDefaults.routing = chkRoute.Checked;
			m_jDefaults.routeLength = radRouteLength.Checked;
		}

		/// <summary>
		/// Shows the group box for the chosen input mode and refills cboKeepThis to match it. One
		/// layer mode has no separate from and to layers, so a from/to keep choice falls back to
		/// keep all, and the field lists are reloaded from cboLayer; two layer mode lists prefixed
		/// fields from both layers instead.
		/// </summary>
		private void radFC_CheckedChanged(object sender, System.EventArgs e)
		{
			if (radOneFC.Checked)
			{
				grpOneFC.Visible = true;
				grpTwoFC.Visible = false;

				// The non-short-circuit | is fine here since both operands are plain property
				// reads.
				if (radKeepFrom.Checked | radKeepTo.Checked)
					radKeepAll.Checked = true;

				cboLayer_SelectedIndexChanged(null,null);
			}
			else
			{
				grpOneFC.Visible = false;
				grpTwoFC.Visible = true;
				GetKeepThisFields();
			}

			EnableNextFinish();
		}

		/// <summary>
		/// The field list is only needed for the "keep this field" option, so it is enabled for
		/// that radio alone.
		/// </summary>
		private void radKeep_CheckedChanged(object sender, System.EventArgs e)
		{
			if (radKeepThis.Checked)
				cboKeepThis.Enabled = true;
			else
				cboKeepThis.Enabled = false;

			EnableNextFinish();
		}

		/// <summary>
		/// Refills the X, Y and keep lists from the chosen single layer. Nothing is cleared or
		/// loaded while cboLayer is empty, but the tooltip is still updated.
		/// </summary>
		private void cboLayer_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			IFeatureLayer layer = null;
			ITableFields layerFields;
			try
			{
				if(cboLayer.Text != "")
				{
					// The layer is found by its display name in the map and its fields read
					// through ITableFields.
					layer = (IFeatureLayer)CAUtility.ReturnLayerFromMap(cboLayer.Text, ref m_app);
					layerFields = (ITableFields)layer;

					cboXField.Items.Clear();
					cboYField.Items.Clear();
					cboKeepThis.Items.Clear();

					for(int i = 0; i<=layerFields.FieldCount-1; i++)
					{
						// X and Y must be numeric (small integer, integer, single or double),
						// since the values are converted to double as coordinates later; every
						// field, of any type, goes into the keep list.
						if ((layerFields.get_Field(i).Type == esriFieldType.esriFieldTypeSmallInteger) |
							(layerFields.get_Field(i).Type == esriFieldType.esriFieldTypeDouble) |
							(layerFields.get_Field(i).Type == esriFieldType.esriFieldTypeInteger) |
							(layerFields.get_Field(i).Type == esriFieldType.esriFieldTypeSingle) )
						{
							cboXField.Items.Add(layerFields.get_Field(i).Name);
							cboYField.Items.Add(layerFields.get_Field(i).Name);
						}

						cboKeepThis.Items.Add(layerFields.get_Field(i).Name);
					}

					
					// The settings hold preferred coordinate field names; -1 means none of them is
					// in the list, and then the first item is chosen if there is one.
					int xIndex = CAUtility.ReturnNamedField(cboXField.Items, m_AppSettings.DefaultXCoordFields);
					int yIndex = CAUtility.ReturnNamedField(cboYField.Items, m_AppSettings.DefaultYCoordFields);
					if (xIndex == -1)
					{
						if (cboXField.Items.Count>0)
							cboXField.SelectedIndex = 0;
					}
					else
					{
						cboXField.SelectedIndex = xIndex;
					}

					if (yIndex == -1)
					{
						if (cboYField.Items.Count>0)
							cboYField.SelectedIndex = 0;
					}
					else
					{
						cboYField.SelectedIndex = yIndex;
					}

					// In one layer mode the keep list holds plain field names, which StartProcess
					// resolves with FindFieldByAlias.
					if (cboKeepThis.Items.Count>0)
						cboKeepThis.SelectedIndex = 0;

					// Each list's drop-down is resized after it is filled.
					CAUtility.SetDropDownSize(ref cboXField);
					CAUtility.SetDropDownSize(ref cboYField);
					CAUtility.SetDropDownSize(ref cboKeepThis);
			
					EnableNextFinish();
				}

				toolTip.SetToolTip(this.cboLayer, cboLayer.Text);
			}
			catch (Exception ex)
			{
				// Errors are reported and swallowed so a bad layer does not close the wizard.
				MessageBox.Show(_resManager.GetResource("CrimeAnalyst","ErrorMessage") + " " +	
					_resManager.GetResource("CrimeAnalyst","ShortTitle") + ".\n" + ex.ToString(),
					(string)_resManager.GetResource("CrimeAnalyst","ShortTitle"));		
			}
			finally
			{
				layer = null;
				layerFields = null;
			}
		}

		/// <summary>
		/// Refills the from join field list when the from layer changes. Join candidates are
		/// limited to string, integer and small integer fields, because InvokeDoubleJourney builds
		/// either a quoted or a numeric equality clause from the value; the preferred name comes
		/// from DefaultJoinFields, else the first field.
		/// </summary>
		private void cboFromLayer_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			IFeatureLayer layer = null;
			ITableFields layerFields;

			try
			{
				if(cboFromLayer.Text != "")
				{
					layer = (IFeatureLayer)CAUtility.ReturnLayerFromMap(cboFromLayer.Text, ref m_app);
					layerFields = (ITableFields)layer;

					cboFromField.Items.Clear();

					for(int i = 0; i<=layerFields.FieldCount-1; i++)
					{
						if ((layerFields.get_Field(i).Type == esriFieldType.esriFieldTypeString) |
							(layerFields.get_Field(i).Type == esriFieldType.esriFieldTypeInteger) |
							(layerFields.get_Field(i).Type == esriFieldType.esriFieldTypeSmallInteger) )
						{
							cboFromField.Items.Add(layerFields.get_Field(i).Name);
						}
					}

					int fromIndex = CAUtility.ReturnNamedField(cboFromField.Items, m_AppSettings.DefaultJoinFields);
					if (fromIndex == -1)
					{
						if (cboFromField.Items.Count>0)
							cboFromField.SelectedIndex = 0;
					}
					else
					{
						cboFromField.SelectedIndex = fromIndex;
					}

					CAUtility.SetDropDownSize(ref cboFromField);
				}

				// The keep list in two layer mode covers both layers, so it is rebuilt whenever
				// either layer changes; GetKeepThisFields returns at once in one layer mode.
				GetKeepThisFields();
				toolTip.SetToolTip(this.cboFromLayer, cboFromLayer.Text);
				EnableNextFinish();
			}
			catch (Exception ex)
			{
				MessageBox.Show(_resManager.GetResource("CrimeAnalyst","ErrorMessage") + " " +	
					_resManager.GetResource("CrimeAnalyst","ShortTitle") + ".\n" + ex.ToString(),
					(string)_resManager.GetResource("CrimeAnalyst","ShortTitle"));		
			}
			finally
			{
				layer = null;
				layerFields = null;
			}
		}

		/// <summary>
		/// Same as the from layer handler, for the destination layer and its join field list; both
		/// sides share the DefaultJoinFields preference list.
		/// </summary>
		private void cboToLayer_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			IFeatureLayer layer = null;
			ITableFields layerFields;

			try
			{
				if(cboToLayer.Text != "")
				{
					layer = (IFeatureLayer)CAUtility.ReturnLayerFromMap(cboToLayer.Text, ref m_app);
					layerFields = (ITableFields)layer;

					cboToField.Items.Clear();

					for(int i = 0; i<=layerFields.FieldCount-1; i++)
					{
						if ((layerFields.get_Field(i).Type == esriFieldType.esriFieldTypeString) | 
							(layerFields.get_Field(i).Type == esriFieldType.esriFieldTypeInteger) |
							(layerFields.get_Field(i).Type == esriFieldType.esriFieldTypeSmallInteger) )
						{
							cboToField.Items.Add(layerFields.get_Field(i).Name);
						}
					}

					int toIndex = CAUtility.ReturnNamedField(cboToField.Items, m_AppSettings.DefaultJoinFields);
					if (toIndex == -1)
					{
						if (cboToField.Items.Count>0)
							cboToField.SelectedIndex = 0;
					}
					else
					{
						cboToField.SelectedIndex = toIndex;
					}

					CAUtility.SetDropDownSize(ref cboToField);
				}

				GetKeepThisFields();
				toolTip.SetToolTip(this.cboToLayer, cboToLayer.Text);
				EnableNextFinish();
			}
			catch (Exception ex)
			{
				MessageBox.Show(_resManager.GetResource("CrimeAnalyst","ErrorMessage") + " " +	
					_resManager.GetResource("CrimeAnalyst","ShortTitle") + ".\n" + ex.ToString(),
					(string)_resManager.GetResource("CrimeAnalyst","ShortTitle"));		
			}
			finally
			{
				layer = null;
				layerFields = null;
			}
		}
		#endregion
		
		/// <summary>
		/// Runs the chosen journey build and adds the result to the focus map. Returns false,
		/// leaving the wizard open, when the network is not built, the build returns null, or an
		/// exception is caught; true only after the new layer is added and the view refreshed.
		/// </summary>
		private bool StartProcess()
		{
			IFeatureLayer layer1 = null;
			IFeatureLayer layer2 = null;
			IFeatureLayer layerResult = null;
			IFeatureClass result = null;
			IActiveView actView;
			IMxDocument mxDocument;
			IGeoFeatureLayer geoFeatureLayer;
			IRendererPropertyPage frmRendererPage;

			ITableFields layerFields, layerFields2, resultFields;
			SMRouter smRouter = null;
			INetworkDataset nwDataset;
			int keepThisIndex = -1;
			try
			{
				mxDocument = (IMxDocument)m_app.Document;
				actView = mxDocument.ActiveView;

				// With routing on, the first network dataset must be in the built state; the
				// router is then created for shortest length or shortest time, and smRouter stays
				// null when routing is off, which the Invoke methods read as "no route fields".
				if (chkRoute.Checked)
				{
					nwDataset = SMRouter.ReturnFirstSDCLayer(ref m_app);
					if (nwDataset.State != esriNetworkDatasetState.esriNDSStateBuilt)
					{
						MessageBox.Show((string)_resManager.GetResource(c_resources, "ErrorNetworkBuilt"),
							(string)_resManager.GetResource("CrimeAnalyst","ShortTitle"));
						return false;
					}

					string networkName = SMRouter.GetSDCBrowseName(ref nwDataset);
					if (radRouteLength.Checked)
						smRouter = new SMRouter(networkName, m_AppSettings.HighwayPriority, SMRouter.RouteType.route_length);
					else //shortest time
						smRouter = new SMRouter(networkName, m_AppSettings.HighwayPriority, SMRouter.RouteType.route_time);
				}

				// The save dialog may give a shapefile name with its extension, e.g. "Journey.shp"
				// becomes "Journey"; ToLower makes ".SHP" match too.
				if (m_outName.ToLower().EndsWith(".shp"))
					m_outName = m_outName.Substring(0, m_outName.Length - 4);

				if (radOneFC.Checked)//same feature class
				{
					layer1 = (IFeatureLayer)CAUtility.ReturnLayerFromMap(cboLayer.Text, ref m_app);
					layerFields = (ITableFields)layer1;
					// Field positions are looked up by alias on the layer's fields and then used
					// as value indexes on each feature.
					int xFld = CAUtility.FindFieldByAlias(layerFields, cboXField.Text);
					int yFld = CAUtility.FindFieldByAlias(layerFields, cboYField.Text);
					// In one layer mode the from/to keep radios were already reset to keep all, so
					// not keep all means a single chosen field.
					bool keepAll = radKeepAll.Checked;
					if (!keepAll)
						keepThisIndex = CAUtility.FindFieldByAlias(layerFields, cboKeepThis.Text);

					// chkStraightLine.Checked is passed for both the straight-line and the
					// Manhattan flags, so the Manhattan column and value appear exactly when
					// straight-line distance is chosen.
					result = InvokeSingleJourney(layer1, xFld, yFld, keepAll, keepThisIndex, chkStraightLine.Checked, chkStraightLine.Checked, ref smRouter, actView.FocusMap);
				}
				else //two feature classes
				{
					layer1 = (IFeatureLayer)CAUtility.ReturnLayerFromMap(cboFromLayer.Text, ref m_app);
					layerFields = (ITableFields)layer1;
					layer2 = (IFeatureLayer)CAUtility.ReturnLayerFromMap(cboToLayer.Text, ref m_app);
					layerFields2 = (ITableFields)layer2;

					int fromFld = CAUtility.FindFieldByAlias(layerFields, cboFromField.Text);
					int toFld = CAUtility.FindFieldByAlias(layerFields2, cboToField.Text);
					bool keepFirst;
					// Keep entries look like "Layer.Field"; the text before the first '.' decides
					// which layer owns the field, e.g. "Burglary.Date" with from layer "Burglary"
					// gives keepFirst true. The resulting index is only used by
					// InvokeDoubleJourney when radKeepThis is checked.
					string[] parsedShortStr = cboKeepThis.Text.Split(new char[] { '.' });
					if (parsedShortStr[0] == cboFromLayer.Text)
					{
						keepFirst = true;
						keepThisIndex = CAUtility.FindFieldByAlias(layerFields, CAUtility.RemoveFieldNamePrefix(cboKeepThis.Text,true));
					}
					else
					{
						keepFirst = false;
						keepThisIndex = CAUtility.FindFieldByAlias(layerFields2, CAUtility.RemoveFieldNamePrefix(cboKeepThis.Text,true));
					}

					result = InvokeDoubleJourney(layer1, layer2, fromFld, toFld, keepThisIndex, keepFirst, chkStraightLine.Checked, chkStraightLine.Checked, ref smRouter, actView.FocusMap);

				}
				// The Invoke methods have already shown any message, so a null result just keeps
				// the form open.
				if (result == null)
					return false;

				//add the result to the map
				layerResult = new FeatureLayerClass();
				layerResult.FeatureClass = result;
				layerResult.Name = (string)_resManager.GetResource(c_resources, "LayerName");

				geoFeatureLayer = (IGeoFeatureLayer) layerResult;
				//create the renderer 
				geoFeatureLayer.Renderer = CreateRenderer();
				//create the feature layer property page for the renderer
				frmRendererPage = new SingleSymbolPropertyPageClass();
				geoFeatureLayer.RendererPropertyPageClassID = frmRendererPage.ClassID;

				actView.FocusMap.AddLayer(layerResult);
				actView.Refresh();
				mxDocument.UpdateContents();

				return true;
			}
			catch (Exception ex)
			{
				MessageBox.Show(_resManager.GetResource("CrimeAnalyst","ErrorMessage") + " " +	
					_resManager.GetResource("CrimeAnalyst","ShortTitle") + ".\n" + ex.ToString(),
					(string)_resManager.GetResource("CrimeAnalyst","ShortTitle"));
				return false;
			}
			finally
			{
				
				// The COM wrappers of the result class and layer are released here on both success
				// and failure paths, after the layer has been added to the map.
				if(result != null)
				{
					System.Runtime.InteropServices.Marshal.ReleaseComObject(result);
				}
				if(layerResult != null)
				{
					System.Runtime.InteropServices.Marshal.ReleaseComObject(layerResult);
				}	

				layer1 = null;
				layer2 = null;
				layerResult = null;
				result = null;
				layerResult = null;
				actView = null;
				mxDocument = null;
				geoFeatureLayer = null;
				frmRendererPage = null;
				layerFields = null;
				layerFields2 = null;
				resultFields = null;
				smRouter = null;
				nwDataset = null;
			}
		}

		#region Button event handlers
		/// <summary>
		/// Next on step 0 swaps to the output panel; Finish on step 1 runs the build and closes the
		/// form only when it succeeds. The button's enabled state is already gated by
		/// EnableNextFinish.
		/// </summary>
		private void btnOK_Click(object sender, System.EventArgs e)
		{
			try
			{
				switch (m_curStep)
				{
					case 0://input data
						pnlInputData.Visible = false;
						pnlOutput.Visible = true;
						m_curStep++;
						EnableNextFinish();
						break;
					case 1://output options
						if(StartProcess())
							Close();
						break;
				}
			}
			catch (Exception ex)
			{
				MessageBox.Show(_resManager.GetResource("CrimeAnalyst","ErrorMessage") + " " +	
					_resManager.GetResource("CrimeAnalyst","ShortTitle") + ".\n" + ex.ToString(),
					(string)_resManager.GetResource("CrimeAnalyst","ShortTitle"));		
			}
		}

		private void btnSaveAs_Click(object sender, System.EventArgs e)
		{
			// The browse updates the output path, name and workspace type in place and returns the
			// text shown in txtSaveAs, whose change handler updates its tooltip.
			txtSaveAs.Text = CAUtility.BrowseToSaveFeatureClass(this.Handle.ToInt32(), m_outName, ref m_workSpacePath, ref m_outName, out m_replacingObject, out m_DBType, m_AppSettings.UseSDE);
		}

		/// <summary>
		/// The button caption tells which state the help pane is in. Showing widens the form by 288
		/// pixels, makes it sizable and loads the help page; hiding restores the size captured in
		/// Load and the fixed border.
		/// </summary>
		private void btnShowHelp_Click(object sender, System.EventArgs e)
		{
			if(btnShowHelp.Text ==(string)_resManager.GetResource("CrimeAnalyst","ShowHelp"))
			{
				btnShowHelp.Text = (string)_resManager.GetResource("CrimeAnalyst","HideHelp");
				axWebBrowser.Visible = true;
				this.Width = this.Width + 288;
				this.FormBorderStyle = FormBorderStyle.Sizable;
				ShowHelp(true);
			}
			else
			{
				btnShowHelp.Text = (string)_resManager.GetResource("CrimeAnalyst","ShowHelp");
				axWebBrowser.Visible = false;
				this.Width = m_formSizeWidth;
				this.Height = m_formSizeHeight;
				this.FormBorderStyle = FormBorderStyle.FixedDialog;
			}
		}
		#endregion

		#region Form event handlers
		/// <summary>
		/// Captures the form size, then presets combos and options from the settings and from the
		/// previous run's JourneyDefaults. Each previous choice is inserted at the front of the
		/// candidate list so SetDefaultComboSelection tries it first. Selecting layers fires the
		/// layer handlers, which fill the field lists before the field defaults are applied below.
		/// </summary>
		private void frmCAJourneyCrime_Load(object sender, System.EventArgs e)
		{	
			//Store the form sizes for when the help window is shown
			m_formSizeHeight = this.Height;
			m_formSizeWidth = this.Width;

			ArrayList tempList = m_AppSettings.DefaultLayers;
			//copy back the previous settings for layers
			if (m_jDefaults.layer != null)
				tempList.Insert(0, m_jDefaults.layer);
			CAUtility.SetDefaultComboSelection(ref cboLayer, tempList);

			tempList = m_AppSettings.DefaultLayers;
			if (m_jDefaults.layer1 != null)
				tempList.Insert(0, m_jDefaults.layer1);
			CAUtility.SetDefaultComboSelection(ref cboFromLayer, tempList);

			tempList = m_AppSettings.DefaultLayers;
			if (m_jDefaults.layer2 != null)
				tempList.Insert(0, m_jDefaults.layer2);
			CAUtility.SetDefaultComboSelection(ref cboToLayer, tempList);

			//now do the same for the fields
			ArrayList tempFldList = m_AppSettings.DefaultXCoordFields;
			// A non-null saved layer marks an earlier run, so saved fields (including both join
			// fields) and radio choices are restored only then.
			if (m_jDefaults.layer != null)
			{
				tempFldList.Insert(0, m_jDefaults.xcoord);
			}
			CAUtility.SetDefaultComboSelection(ref cboXField, tempFldList);

			ArrayList tempYList = m_AppSettings.DefaultYCoordFields;
			if (m_jDefaults.layer != null)
			{
				tempYList.Insert(0, m_jDefaults.yCoord);
			}
			CAUtility.SetDefaultComboSelection(ref cboYField, tempYList);

			ArrayList tempJoinList1 = m_AppSettings.DefaultJoinFields;
			if (m_jDefaults.layer != null)
			{
				tempJoinList1.Insert(0, m_jDefaults.join1);
			}
			CAUtility.SetDefaultComboSelection(ref cboFromField, tempJoinList1);

			ArrayList tempJoinList2 = m_AppSettings.DefaultJoinFields;
			if (m_jDefaults.layer != null)
			{
				tempJoinList2.Insert(0, m_jDefaults.join2);
			}
			CAUtility.SetDefaultComboSelection(ref cboToField, tempJoinList2);

			//now the radio buttons
			if (m_jDefaults.layer != null)
			{
				if (m_jDefaults.oneLayer)
					radOneFC.Checked = true;
				else
					radTwoFC.Checked = true;

				// Codes follow frmCAJourneyCrime_Closed; any value other than 1 to 3 selects keep
				// to layer.
				switch (m_jDefaults.keep)
				{
					case 1:
						radKeepAll.Checked = true;
						break;
					case 2:
						radKeepThis.Checked = true;
						// The saved text only selects an item when that "Layer.Field" or plain
						// field name is in the rebuilt list.
						cboKeepThis.Text = m_jDefaults.keepThis;
						break;
					case 3:
						radKeepFrom.Checked = true;
						break;
					default:
						radKeepTo.Checked = true;
						break;
				}
			}

			chkStraightLine.Checked = m_jDefaults.straightLine;
			// A saved routing choice is restored only when a network layer was found in the
			// constructor.
			if (m_jDefaults.routing && chkRoute.Enabled)
			{
				chkRoute.Checked = true;
				if (m_jDefaults.routeLength)
					radRouteLength.Checked = true;
				else
					radRouteTime.Checked = true;
			}

		}

		/// <summary>
		/// Empty; closing comes from the DialogResult.Cancel the designer gives this button.
		/// </summary>
		private void btnCancel_Click(object sender, System.EventArgs e)
		{
		}

		/// <summary>
		/// These handlers show the full selected text as a tooltip, since names can be wider than
		/// the combo.
		/// </summary>
		private void cboFromField_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			toolTip.SetToolTip(this.cboFromField, cboFromField.Text);
		}

		private void cboToField_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			toolTip.SetToolTip(this.cboToField, cboToField.Text);
		}

		private void cboXField_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			toolTip.SetToolTip(this.cboXField, cboXField.Text);
		}

		private void cboYField_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			toolTip.SetToolTip(this.cboYField, cboYField.Text);
		}

		private void cboKeepThis_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			toolTip.SetToolTip(this.cboKeepThis, cboKeepThis.Text);
		}

		private void txtSaveAs_TextChanged(object sender, System.EventArgs e)
		{
			toolTip.SetToolTip(this.txtSaveAs, txtSaveAs.Text);
		}
		#endregion

		#region Internal methods
		/// <summary>
		/// Builds the two layer keep list as "Layer.Field" entries from the from layer then the to
		/// layer, skipping OID, blob, geometry and raster fields. E.g. field "Date" of layer
		/// "Burglary" becomes "Burglary.Date", which StartProcess splits on '.' to find the owning
		/// layer. Does nothing in one layer mode, where cboLayer_SelectedIndexChanged fills the
		/// list with plain names.
		/// </summary>
		private void GetKeepThisFields()
		{
			IFeatureLayer layer = null;
			ITableFields layerFields;
			try
			{
				if(radOneFC.Checked)
					return; //don't do anything

				// Cleared before either layer is read, so an empty layer combo simply contributes
				// no entries.
				cboKeepThis.Items.Clear();
				if(cboFromLayer.Text != "")
				{
					layer = (IFeatureLayer)CAUtility.ReturnLayerFromMap(cboFromLayer.Text, ref m_app);
					layerFields = (ITableFields)layer;

					for(int i = 0; i<=layerFields.FieldCount-1; i++)
					{
						esriFieldType fieldType = layerFields.get_Field(i).Type;
						if ((fieldType != esriFieldType.esriFieldTypeOID) & 
							(fieldType != esriFieldType.esriFieldTypeBlob) & 
							(fieldType != esriFieldType.esriFieldTypeGeometry) &
							(fieldType != esriFieldType.esriFieldTypeRaster) )
						{
							cboKeepThis.Items.Add(cboFromLayer.Text + "." + layerFields.get_Field(i).Name);
						}
					}
				}

				if(cboToLayer.Text != "")
				{
					layer = (IFeatureLayer)CAUtility.ReturnLayerFromMap(cboToLayer.Text, ref m_app);
					layerFields = (ITableFields)layer;

					for(int i = 0; i<=layerFields.FieldCount-1; i++)
					{
						esriFieldType fieldType = layerFields.get_Field(i).Type;

						if ((fieldType != esriFieldType.esriFieldTypeOID) &
							(fieldType != esriFieldType.esriFieldTypeBlob) &
							(fieldType != esriFieldType.esriFieldTypeGeometry) &
							(fieldType != esriFieldType.esriFieldTypeRaster) )
						{
							cboKeepThis.Items.Add(cboToLayer.Text + "." + layerFields.get_Field(i).Name);
						}
					}
				}

				// The first entry is selected so EnableNextFinish sees a value when keep this
				// field is chosen.
				if (cboKeepThis.Items.Count>0)
					cboKeepThis.SelectedIndex = 0;

				CAUtility.SetDropDownSize(ref cboKeepThis);
			}
			catch (Exception ex)
			{
				MessageBox.Show(_resManager.GetResource("CrimeAnalyst","ErrorMessage") + " " +	
					_resManager.GetResource("CrimeAnalyst","ShortTitle") + ".\n" + ex.ToString(),
					(string)_resManager.GetResource("CrimeAnalyst","ShortTitle"));		
			}
			finally
			{
				layer = null;
				layerFields = null;

			}
		}

		/// <summary>
		/// A single symbol renderer using the journey symbol from settings; on failure the error is
		/// shown and null is returned, which becomes the layer's renderer.
		/// </summary>
		private IFeatureRenderer CreateRenderer()
		{
			ISimpleRenderer pRend = null;
			try
			{
				// Create a renderer for the layer
				pRend = new SimpleRendererClass();
				pRend.Symbol = m_AppSettings.JTCSymbol;
				return (IFeatureRenderer)pRend;
			}
			catch (Exception ex)
			{
				MessageBox.Show(_resManager.GetResource("CrimeAnalyst","ErrorMessage") + " " +	
					_resManager.GetResource("CrimeAnalyst","ShortTitle") + ".\n" + ex.ToString(),
					(string)_resManager.GetResource("CrimeAnalyst","ShortTitle"));
				return null;
			}
			finally
			{
				pRend = null;
			}
		}

		//shows or clears the panel help page
		private void ShowHelp(bool show)
		{
			// The optional Navigate arguments are passed as a shared null object by ref.
			object o = null;

			if (show)
			{
				// Loads this form's help page; navigating to an empty string clears the pane.
				axWebBrowser.Navigate(CAUtility.GetPanelHelpPage(c_resources), ref o, ref o, ref o, ref o);
			}
			else
			{
				axWebBrowser.Navigate("", ref o, ref o, ref o, ref o);
			}
		}

		/// <summary>
		/// Turns a join value into text for a numeric WHERE clause in the invariant culture, so
		/// decimal separators do not follow the user's locale; "R" keeps full precision, e.g. 12
		/// gives "12" and 1.5 gives "1.5". Null or a value that does not parse as a number (DBNull
		/// converts to an empty string) gives "NULL".
		/// </summary>
		private static string FormatQueryNumber(object value)
		{
			double number;
			if (value != null && double.TryParse(Convert.ToString(value, CultureInfo.InvariantCulture), NumberStyles.Float, CultureInfo.InvariantCulture, out number))
				return number.ToString("R", CultureInfo.InvariantCulture);
			return "NULL";
		}

		#region Journey creating functions
		/// <summary>
		/// 
		/// Create a journey feature from the given from and to coordinates.
		/// The spatial reference of the input coordinates is assumed to be the given input spatial reference.
		/// This will be retained in the new journey feature.
		/// 
		/// </summary>
		/// <param name="fromX">from x location</param>
		/// <param name="fromY">from y location</param>
		/// <param name="toX">to x location</param>
		/// <param name="toY">to y location</param>
		/// <param name="inSR">the spatial reference of the input coordinates</param>
		/// <param name="outSR">the output spatial reference</param>
		/// <param name="smRouter">the SMRouter used to find the routes</param>
		/// <param name="totalTime">the total time (out)</param>
		/// <returns>new polyline containing the route found between the two locations</returns>
		private IPolyline CreateJourneyFeature(double fromX, double fromY, double toX, double toY, ISpatialReference inSR, ISpatialReference outSR,
			ref SMRouter smRouter, out DateTime totalTime)
		{
			// Preset so the out parameter has a value even when an exception is caught; FindRoute
			// overwrites it with the value InvokeSingleJourney and InvokeDoubleJourney read as the
			// route time.
			totalTime = DateTime.Now;
			IPolyline polyline;
			IPoint pFrom, pTo;	
			
			try
			{
				pFrom = new PointClass();
				pFrom.PutCoords(fromX, fromY);
				pFrom.SpatialReference = inSR;

				pTo = new PointClass();
				pTo.PutCoords(toX, toY);
				pTo.SpatialReference = inSR;

				// Null from FindRoute means no route; it is passed through so callers store an
				// empty shape and -1.
				polyline = smRouter.FindRoute(pFrom, pTo, out totalTime);

				// The comparison is by reference, so a distinct but equal spatial reference object
				// still causes a Project call.
				if (polyline != null && polyline.SpatialReference != outSR)
					polyline.Project(outSR);

				return polyline;
			}
			catch (Exception ex)
			{
				MessageBox.Show(_resManager.GetResource("CrimeAnalyst","ErrorMessage") + " " +	
					_resManager.GetResource("CrimeAnalyst","ShortTitle") + ".\n" + ex.ToString(),
					(string)_resManager.GetResource("CrimeAnalyst","ShortTitle"));		
				// After the message the caller sees null and treats it as a failed route.
				return null;
			}
			finally
			{
				polyline = null;
				pFrom = null;
				pTo = null;
			}
		}

		/// <summary>
		/// 
		/// Create a journey feature from the given from and to coordinates.
		/// The spatial reference of the input coordinates is assumed to be the given input spatial reference.
		/// This will be retained in the new journey feature.
		/// 
		/// </summary>
		/// <param name="fromX">from x location</param>
		/// <param name="fromY">from y location</param>
		/// <param name="toX">to x location</param>
		/// <param name="toY">to y location</param>
		/// <param name="inSR">the spatial reference of the input coordinates</param>
		/// <param name="outSR">the output spatial reference</param>
		/// <returns>new polyline feature containing the journey, not the shortest route between</returns>
		private IPolyline CreateJourneyFeature(double fromX, double fromY, double toX, double toY, ISpatialReference inSR, ISpatialReference outSR)
		{
			// Unlike the routed overload, the two points carry no spatial reference; the polyline
			// is given inSR as a whole and projected only when outSR is a different object.
			IPolyline polyline;
			IPoint pFrom, pTo;	
			
			try
			{
				pFrom = new PointClass();
				pFrom.PutCoords(fromX, fromY);

				pTo = new PointClass();
				pTo.PutCoords(toX, toY);

				polyline = new PolylineClass();
				polyline.FromPoint = pFrom;
				polyline.ToPoint = pTo;
				polyline.SpatialReference = inSR;

				if(inSR != outSR)
					polyline.Project(outSR);

				return polyline;
			}
			catch (Exception ex)
			{
				MessageBox.Show(_resManager.GetResource("CrimeAnalyst","ErrorMessage") + " " +	
					_resManager.GetResource("CrimeAnalyst","ShortTitle") + ".\n" + ex.ToString(),
					(string)_resManager.GetResource("CrimeAnalyst","ShortTitle"));		
				// Callers read SpatialReference on the returned polyline right away, so this null
				// path depends on the exception not recurring there.
				return null;
			}
			finally
			{
				polyline = null;
				pFrom = null;
				pTo = null;
			}
		}

		/// <summary>
		/// Creates the simple fields (Shape, OBJECTID) and the requested distance fields
		/// </summary>
		/// <param name="straightLine">create the distance field</param>
		/// <param name="manhattan">create the Manhattan field</param>
		/// <param name="routing">create the routing fields</param>
		/// <param name="spatRef">the spatial reference to use for the shape field (only 
		/// used in Shapefiles and Covarage, not Geodatabases)</param>
		/// <returns>IFields containing the correct number of fields that can be used to create the new 
		/// feature class</returns>
		private IFields CreateStandardFields(bool straightLine, bool manhattan, bool routing, ISpatialReference spatRef)
		{
			// Returns the fixed columns in this order: Shape (polyline), OBJECTID, then Manhattan,
			// Distance, Route_Dis and Route_Time as requested. The copied attribute columns are
			// appended later by the Invoke methods, which then look each column up by name.
			IFields fields;
			IFieldEdit fieldEdit;
			IField field;
			IFieldsEdit fieldsEdit;
			IGeometryDef geometryDef;
			IGeometryDefEdit geomDefEdit;
			
			try
			{
				// create the set of fields for the target feature class
				fields = new FieldsClass();
				fieldsEdit = (IFieldsEdit)fields; 

				// Add Shape field to target fields
			
				field = new FieldClass();
				fieldEdit = (IFieldEdit)field;
				fieldEdit.Name_2 = "Shape";
				fieldEdit.Type_2 = esriFieldType.esriFieldTypeGeometry;

				// Create a geometry def object for this target shape
				geometryDef = new GeometryDefClass();
				geomDefEdit = (IGeometryDefEdit)geometryDef;
				geomDefEdit.GeometryType_2 = esriGeometryType.esriGeometryPolyline;

				// The shape column uses the input layer's spatial reference, which becomes the
				// output class's reference and so the target of every projection in
				// CreateJourneyFeature.
				geomDefEdit.SpatialReference_2 = spatRef;
				geomDefEdit.GridCount_2 = 1;
				// One spatial index grid level of size 10000, in the units of that spatial
				// reference.
				geomDefEdit.set_GridSize(0, 10000.0);

				fieldEdit.GeometryDef_2 = geometryDef;

				fieldsEdit.AddField(field);
			

				//Add OBJECTID field to target fields
			
				field = new FieldClass();
				fieldEdit = (IFieldEdit)field;
				fieldEdit.Type_2 = esriFieldType.esriFieldTypeOID;
				fieldEdit.Name_2 = "OBJECTID";
				fieldsEdit.AddField(field);
			

				//Add manhatten field if required

				if (manhattan)
				{
					field = new FieldClass();
					fieldEdit = (IFieldEdit)field;
					fieldEdit.Type_2 = esriFieldType.esriFieldTypeDouble;
					fieldEdit.Name_2 = c_manhattan;
					// Precision 18 and scale 2 hold distances rounded to two decimals.
					fieldEdit.Precision_2 = 18;
					fieldEdit.Scale_2 = 2;
					fieldsEdit.AddField(field);
				}

				//Add straight line field if required

				if (straightLine)
				{
					field = new FieldClass();
					fieldEdit = (IFieldEdit)field;
					fieldEdit.Type_2 = esriFieldType.esriFieldTypeDouble;
					fieldEdit.Name_2 = c_distance;
					fieldEdit.Precision_2 = 18;
					fieldEdit.Scale_2 = 2;
					fieldsEdit.AddField(field);
				}

				//Add routing fields

				if (routing)
				{
					//distance fields
					field = new FieldClass();
					fieldEdit = (IFieldEdit)field;
					fieldEdit.Type_2 = esriFieldType.esriFieldTypeDouble;
					fieldEdit.Name_2 = c_routeDis;
					fieldEdit.Precision_2 = 18;
					fieldEdit.Scale_2 = 2;
					fieldsEdit.AddField(field);

					//time fields
					field = new FieldClass();
					fieldEdit = (IFieldEdit)field;
					fieldEdit.Type_2 = esriFieldType.esriFieldTypeString;
					fieldEdit.Name_2 = c_routeTime;
					// Fifteen characters are reserved for the text of the route time.
					fieldEdit.Length_2 = 15;
					fieldsEdit.AddField(field);
				}


				return fields;
			}
			catch (Exception ex)
			{
				MessageBox.Show(_resManager.GetResource("CrimeAnalyst","ErrorMessage") + " " +	
					_resManager.GetResource("CrimeAnalyst","ShortTitle") + ".\n" + ex.ToString(),
					(string)_resManager.GetResource("CrimeAnalyst","ShortTitle"));
				// Callers pass the result straight on to CreateSpiderFClass, so a null here flows
				// into feature class creation.
				return null;
			}
			finally
			{
				fields = null;
				fieldEdit = null;
				field = null;
				fieldsEdit = null;
				// Clears the local parameter copy only; the caller's reference is untouched.
				spatRef = null;
				geometryDef = null;
				geomDefEdit = null;
			}
		}

		/// <summary>
		/// Creates a new feature class in GeoDatabase to be populated with journey features
		/// </summary>
		/// <param name="fields">IFields object containing fields (shape, ID and distance) to put in new feature class</param>
		/// <returns>new IFeatureClass to hold journey features</returns>
		private IFeatureClass CreateSpiderFClass(ref IFields fields)
		{
			// Creates the empty output feature class from m_workSpacePath, m_outName and m_DBType.
			// Any map layer already using that name in that workspace is removed first, then the
			// workspace is opened and the class created with m_configKeyword; null when the
			// workspace does not open or creation throws.
			IWorkspace workspace;
			IFeatureWorkspace featureWorkspace;
			IFeatureClass spiderFClass;

			IDataset workDataset;

			try
			{
				//make sure the name hasn't been used before
				CAUtility.RemoveLayerIfPresent(m_workSpacePath, m_outName, m_app.Document);

				// Open the output workspace
				workspace = CAUtility.OpenWorkspace(m_workSpacePath, m_DBType, out workDataset);

				if(workspace == null)
					return null;

				featureWorkspace = (IFeatureWorkspace)workspace;

				// Create the actual feature class
				spiderFClass = CAUtility.CreateNewFeatureClass(featureWorkspace, fields, m_outName, esriFeatureType.esriFTSimple, m_configKeyword, workDataset);

				return spiderFClass;
			}
			catch (Exception ex)
			{
				MessageBox.Show(_resManager.GetResource("CrimeAnalyst","ErrorMessage") + " " +	
					_resManager.GetResource("CrimeAnalyst","ShortTitle") + ".\n" + ex.ToString(),
					(string)_resManager.GetResource("CrimeAnalyst","ShortTitle"));
				return null;
			}
			finally
			{
				workspace = null;
				featureWorkspace = null;
				spiderFClass = null;
				workDataset = null;
			}
		}

		private IFeatureClass InvokeSingleJourney(IFeatureLayer featureLayer, int XIndex, int YIndex, 
			bool allFields, int keepThisFld, bool straightLine, bool manhattan, ref SMRouter smRouter,
			IMap map)
		{
			// One layer journeys: each point feature is joined to a destination read from its own
			// X and Y fields. Features with a null or empty shape, or a null X or Y value, are
			// skipped; cancel in the progress dialog, a user cancel on a zero-length journey, or a
			// journey outside the output domain ends it with null. Returns the filled class on
			// success.
			IFeatureClass spiderFClass;
			IFeatureCursor featCursor, newCursor;
			IFeature feature;
			IPoint fromPt;
			IFields fields;
			IField field;
			IFieldsEdit fieldsEdit;
			IFieldEdit fieldEdit;
			IGeoDataset geoDataset, geoDataset3;
			IRelationalOperator relOp;
			IWorkspace workspace;
			IDataset dataset;
			IEnvelope envelope;
			IPolyline polyline = null;
			IFeatureBuffer featureBfr;
			IMouseCursor cursor = new MouseCursorClass();
			IDisplayTable displayTable;
			ISpatialReference tableSpatRef, outSpatRef;

			int manFld = -1;
			int distFld = -1;
			int routeDistFld = -1;
			int routeTimeFld = -1;

			double manDist = 0.0;
			double distance = 0.0;
			double routeDistance = -1;

            // Filled by the routed CreateJourneyFeature for each journey and read back as the
            // route time.
            DateTime startTime = DateTime.Now;
			
			try
			{
				m_progDlg = new CAProgressDialog((string)_resManager.GetResource("CrimeAnalyst","ShortTitle"), 1, this);
				cursor.SetCursor(2);

				m_progDlg.UpdateProgressBarMessage((string)_resManager.GetResource(c_resources, "Prog_Initialising"), false);

				displayTable = (IDisplayTable)featureLayer;

				// Route columns are created exactly when a router was passed in.
				fields = CreateStandardFields(straightLine, manhattan, !(smRouter==null), ((IGeoDataset)featureLayer).SpatialReference);
				fieldsEdit = (IFieldsEdit)fields;

				// Rebuilt here so mappings from an earlier run are not reused.
				m_FieldMappings = new ArrayList();

				//add in the appended fields. Not worry about SHAPE and FID
				if (!allFields)
				{
					// keepThisFld is a display table field index. An OID field is written to the
					// integer Crime_OID column, since an output class can only have its own OID;
					// any other field is cloned under its prefix-free name, which IncrementField
					// adjusts against the fields so far.
					field = displayTable.DisplayTable.Fields.get_Field(keepThisFld);
					//search for OID
					if (field.Type == esriFieldType.esriFieldTypeOID)
					{
						m_FieldMappings.Add(new FieldMapping(c_crime_OID, true, field.Name));
						field = new FieldClass();
						fieldEdit = (IFieldEdit)field;
						fieldEdit.Type_2 = esriFieldType.esriFieldTypeInteger;
						fieldEdit.Name_2 = c_crime_OID;
						fieldsEdit.AddField(field);
					}
					else
					{
						string newName1 = CAUtility.RemoveFieldNamePrefix(field.Name, false);
						newName1 = CAUtility.IncrementField(newName1, ref fields, m_DBType);
						IClone fromclone = (IClone)field;
						IClone toclone = fromclone.Clone();
						fieldEdit = (IFieldEdit)toclone;

						m_FieldMappings.Add(new FieldMapping(newName1, true, field.Name));

						fieldEdit.Name_2 = newName1;
						fieldsEdit.AddField((IField)toclone);
					}
				}
				else
				{
					// Copies every non-geometry, non-raster field. Names starting with OBJECTID,
					// FID or OID after prefix removal are skipped except the layer's real OID,
					// which goes to Crime_OID, e.g. a joined "Crimes.OBJECTID" becomes "OBJECTID"
					// and is dropped.
					for (int i = 0; i <= displayTable.DisplayTable.Fields.FieldCount - 1; i++)
					{
						field = displayTable.DisplayTable.Fields.get_Field(i);

						//ignore the shape the of the input layer - but transfer the FID & OID somehow
		
						if ((field.Type != esriFieldType.esriFieldTypeGeometry) & (field.Type != esriFieldType.esriFieldTypeRaster))
						{
							//search for OID
							if (field.Type == esriFieldType.esriFieldTypeOID)
							{
								m_FieldMappings.Add(new FieldMapping(c_crime_OID, true, field.Name));
								field = new FieldClass();
								fieldEdit = (IFieldEdit)field;
								fieldEdit.Type_2 = esriFieldType.esriFieldTypeInteger;
								fieldEdit.Name_2 = c_crime_OID;
								fieldsEdit.AddField(field);
							}
							else
							{
								string newName1 = CAUtility.RemoveFieldNamePrefix(field.Name, false);

								if(!(newName1.StartsWith("OBJECTID") | (newName1.StartsWith("FID")) | (newName1.StartsWith("OID"))))
								{
									newName1 = CAUtility.IncrementField(newName1, ref fields, m_DBType);
									IClone fromclone = (IClone)field;
									IClone toclone = fromclone.Clone();
									fieldEdit = (IFieldEdit)toclone;

									m_FieldMappings.Add(new FieldMapping(newName1, true, field.Name));

									fieldEdit.Name_2 = newName1;
									fieldsEdit.AddField((IField)toclone);
								}
							} //OID
						}//geometry
					} //for
				}
				spiderFClass = CreateSpiderFClass(ref fields);
				
				if (spiderFClass == null)
					return null;

				// Column indexes are read back from the created class by name; each stays -1 when
				// its option was not requested.
				if (manhattan)
					manFld = spiderFClass.FindField(c_manhattan);

				if (straightLine)
					distFld = spiderFClass.FindField(c_distance);

				if (smRouter != null)
				{
					routeDistFld = spiderFClass.FindField(c_routeDis);
					routeTimeFld = spiderFClass.FindField(c_routeTime);
				}
				// CheckCancel is tested for false before returning null, so false is the cancelled
				// state.
				if (!m_progDlg.CheckCancel())
					return null;
				m_progDlg.UpdateProgressBarMessage((string)_resManager.GetResource(c_resources, "Prog_Creating"), false);
				// The bar's range is the layer's full row count.
				m_progDlg.ProgressorMaxRange = CAUtility.GetRowCount(featureLayer, null);
				
				// A buffered insert cursor; rows reach the class at the Flush after the loop.
				newCursor = spiderFClass.Insert(true);
				
				featureBfr = spiderFClass.CreateFeatureBuffer();

				// tableSpatRef is the coordinate space of both the input shapes and the X/Y
				// fields; outSpatRef is what the output class ended up with.
				tableSpatRef = ((IGeoDataset)displayTable).SpatialReference;

				geoDataset = (IGeoDataset)spiderFClass;
				outSpatRef = geoDataset.SpatialReference;

                CAProjectionEngWrapper projWrapper = null;
				// Geodesic measures need the projection engine wrapper, so it exists only when the
				// output is not projected; the distance code reaches it only in that same case.
				if (!(outSpatRef is ProjectedCoordinateSystem)) // find distance unit
				{
					projWrapper = new CAProjectionEngWrapper(outSpatRef);
				}

				// A recycling search cursor, so each feature's shape is taken with ShapeCopy
				// rather than kept by reference.
				featCursor = (IFeatureCursor)displayTable.SearchDisplayTable(null, true);
				feature = featCursor.NextFeature();
				
				while(feature != null)
				{
					if (!(m_progDlg.CheckCancel()))
					{						
						return null;
					}
					else
					{
						m_progDlg.UpdateProgressBarMessage((string)_resManager.GetResource(c_resources, "Prog_Creating"), false);
						fromPt = (IPoint)feature.ShapeCopy;

						if(fromPt == null)
						{
							feature = featCursor.NextFeature();
						}
						else if (fromPt.IsEmpty)
						{
							feature = featCursor.NextFeature();
						}
						else
						{
							if(feature.get_Value(XIndex) == System.DBNull.Value)
							{
								feature = featCursor.NextFeature();
							}
							else
							{

								double toX = Convert.ToDouble(feature.get_Value(XIndex));

								if(feature.get_Value(YIndex) == System.DBNull.Value)
								{
									feature = featCursor.NextFeature();
								}
								else
								{					
									double toY = Convert.ToDouble(feature.get_Value(YIndex));

									// Origin coordinates are rounded to 3 decimals before
									// comparing with the X/Y fields, e.g. 1000.0004 becomes
									// 1000.000 and counts as equal to 1000.0.
									decimal fromX = Convert.ToDecimal(fromPt.X);
									decimal fromY = Convert.ToDecimal(fromPt.Y);

									//just because they were formatted in the table doesn't mean that they were 
									//rounded in the database!
									fromX = decimal.Round(fromX, 3);
									fromY = decimal.Round(fromY, 3);

									// A journey that starts and ends at the same place prompts the
									// user: OK skips the feature, Cancel ends the whole run with
									// null.
									if(((Convert.ToDouble(fromX) == toX) & (Convert.ToDouble(fromY) == toY)))
									{
										//remove self point
										if (MessageBox.Show( (string)_resManager.GetResource(c_resources, "FeatureOID") + feature.OID + (string)_resManager.GetResource(c_resources, "FeatureOID2") + "\n" + (string)_resManager.GetResource(c_resources, "FeatureOID3"), (string)_resManager.GetResource("CrimeAnalyst", "ShortTitle"), MessageBoxButtons.OKCancel) == DialogResult.OK)
										{
											feature = featCursor.NextFeature();
											continue;
										}
										else
											return null;
									}

									// Straight line: in projected space Manhattan is |dx|+|dy| and
									// distance is the Euclidean length, e.g. (0,0) to (300,400)
									// gives 700 and 500; otherwise both are geodesic values from
									// the wrapper.
									if (straightLine | manhattan)
									{
										polyline = CreateJourneyFeature(fromPt.X, fromPt.Y, toX, toY, tableSpatRef, outSpatRef);

										if (!(polyline.SpatialReference is ProjectedCoordinateSystem))
										{
											manDist = CalculateManhattenDistance(polyline, projWrapper);
											distance = CAUtility.CalculateGeographicDistance(polyline, projWrapper);
										}
										else
										{
											manDist = Math.Abs(polyline.FromPoint.X - polyline.ToPoint.X) + Math.Abs(polyline.FromPoint.Y - polyline.ToPoint.Y); 
											distance = polyline.Length;						
										}
									}

									// With routing the routed line replaces the straight one as
									// the stored shape. A null route becomes an empty polyline,
									// which later stores -1 and an empty time.
									if (smRouter != null)
									{
										polyline = CreateJourneyFeature(fromPt.X, fromPt.Y, toX, toY, tableSpatRef, outSpatRef, ref smRouter, out startTime);

										if (polyline == null)
										{
											polyline = new PolylineClass();
											routeDistance = -1;
										}
										else if (!(polyline.SpatialReference is ProjectedCoordinateSystem))
										{
											routeDistance = CAUtility.CalculateGeographicDistance(polyline, projWrapper);
										}
										else
										{
											routeDistance = polyline.Length;
										}
									}

									// Only a class inside a feature dataset is checked against its
									// spatial reference domain. A journey outside it stops the
									// run: the message is shown, the open COM objects released,
									// and the new class deleted before returning null.
									if(spiderFClass.FeatureDataset != null)
									{
										envelope = new EnvelopeClass();
										geoDataset3 = geoDataset;
										geoDataset3.SpatialReference.GetDomain(out double dXmin, out double dXmax, out double dYmin, out double dYmax);
										envelope.PutCoords(dXmin, dYmin, dXmax, dYmax);
										relOp = (IRelationalOperator) envelope;
									
										if(!relOp.Contains(polyline))
										{
											//spatial reference of new spider is outside its extent
											cursor.SetCursor(0);
											MessageBox.Show((string)_resManager.GetResource(c_resources, "OutOfBounds1") + "\n" + (string)_resManager.GetResource(c_resources, "OutOfBounds2"),
												(string)_resManager.GetResource("CrimeAnalyst","ShortTitle"));
											IDataset deleteDS = (IDataset)spiderFClass;
											workspace = deleteDS.Workspace;
											IDataset delDataset = spiderFClass.FeatureDataset;


											Marshal.ReleaseComObject(spiderFClass);
											Marshal.ReleaseComObject(deleteDS);
											Marshal.ReleaseComObject(newCursor);
											Marshal.ReleaseComObject(fromPt);
											Marshal.ReleaseComObject(fields);
											Marshal.ReleaseComObject(fieldsEdit);
											Marshal.ReleaseComObject(geoDataset);
											Marshal.ReleaseComObject(polyline);
											Marshal.ReleaseComObject(featureBfr);

											CAUtility.DeleteFC(ref workspace, m_outName, ref delDataset);

											workspace = null;
											delDataset = null;
											deleteDS = null;

											return null;
										}
									}

									featureBfr.Shape = polyline;

									int fromFeatureIndex;
									int toFeatureIndex;

									for(int i=0;i<=m_FieldMappings.Count-1;i++)
									{
	
										FieldMapping FM = (FieldMapping)m_FieldMappings[i];

										// Source fields are found by their original names on the
										// feature; the output name is shortened to ten characters
										// when writing a shapefile.
										fromFeatureIndex = feature.Fields.FindField(FM.fromField);
										// A shapefile keeps the first ten characters of a field
										// name, so a longer mapped name is looked up by those.
										if ((FM.toField.Length > 10) & (m_DBType == CAUtility.CADataTypes.ShapeFile))
											toFeatureIndex = featureBfr.Fields.FindField(FM.toField.Substring(0,10));
										else
											toFeatureIndex = featureBfr.Fields.FindField(FM.toField);

										featureBfr.set_Value(toFeatureIndex, feature.get_Value(fromFeatureIndex));
									}

									if (manhattan)
										featureBfr.set_Value(manFld, manDist);
									if (straightLine)
										featureBfr.set_Value(distFld, distance);

									if (smRouter != null)
									{
										// An empty shape means routing failed for this pair, so -1
										// and an empty time are written instead of the measured
										// values.
										if (polyline.IsEmpty)
										{
											featureBfr.set_Value(routeDistFld, -1);
											featureBfr.set_Value(routeTimeFld, "");
										}
										else
										{
											featureBfr.set_Value(routeDistFld, routeDistance);
											// The time-of-day part of the DateTime from FindRoute
											// is stored as the route time, e.g. a time part of
											// 00:12:30 is written as "00:12:30".
											TimeSpan routeTime = startTime - startTime.Date;
											featureBfr.set_Value(routeTimeFld, routeTime.ToString());
										}
									}

									newCursor.InsertFeature(featureBfr);
									feature = featCursor.NextFeature();
								}
							}
						}
					}
				}
				newCursor.Flush();

				cursor.SetCursor(0);
				return spiderFClass;
			}
			catch(Exception ex)
			{
				MessageBox.Show(_resManager.GetResource("CrimeAnalyst","ErrorMessage") + " " +	
					_resManager.GetResource("CrimeAnalyst","ShortTitle") + ".\n" + ex.ToString(),
					(string)_resManager.GetResource("CrimeAnalyst","ShortTitle"));
				return null;
			}
			finally
			{
				// Runs on every exit, so the progress dialog gets its finishing message even after
				// cancel or error.
				m_progDlg.UpdateProgressBarMessage((string)_resManager.GetResource(c_resources, "Finishing"), true);
				m_progDlg = null;
				cursor = null;
				spiderFClass = null;
				featCursor = null;
				newCursor = null;
				feature = null;
				fromPt = null;
				fields = null;
				fieldsEdit = null;
				field = null;
				polyline = null;
				featureBfr = null;
				geoDataset = null;
				relOp = null;
				envelope = null;
				fieldEdit = null;
				displayTable = null;
				outSpatRef = null;
				tableSpatRef = null;
			}
		}


		/// <summary>
		/// Manhattan distance on a non-projected line as two geodesic legs through the corner (to
		/// X, from Y), e.g. (10,50) to (12,52) gives legs (10,50)-(12,50) and (12,52)-(12,50). The
		/// end points are cloned so moving the corner never changes the polyline. Callers pass
		/// projWrapper only in the non-projected case, which is the only case that calls this
		/// method.
		/// </summary>
		private static double CalculateManhattenDistance(IPolyline polyline, CAProjectionEngWrapper projWrapper)
		{
			IPoint fromPt, toPt;

			try 
			{
				fromPt = (IPoint)((IClone)polyline.FromPoint).Clone(); //note clone - not create pt
				toPt = new PointClass();

				toPt.X = polyline.ToPoint.X;
				toPt.Y = fromPt.Y;
				toPt.SpatialReference = polyline.SpatialReference;

                projWrapper.GeodesicDistance(fromPt, toPt, out double toLength, out double _, out double _);

                fromPt = (IPoint)((IClone) polyline.ToPoint).Clone(); //note clone - not create pt

                projWrapper.GeodesicDistance(fromPt, toPt, out double fromLength, out double _, out double _);

				return (toLength + fromLength);
			}
			finally
			{
				fromPt = null;
				toPt = null;
			}
		}

        /// <summary>
        /// Appends the copyable fields of one layer to fields and records a mapping for each, with
        /// blnFirst marking whether values come from the from or the to feature. Uses the same OID
        /// and OBJECTID/FID/OID name rules as the single layer case, but the to layer's OID goes to
        /// Crime_OID2 so both OIDs can coexist. Errors are shown and swallowed, leaving the fields
        /// added so far.
        /// </summary>
        private void GetAllFields(ref IDisplayTable displayTable, bool blnFirst, ref IFields fields)
        {
            IField field;
            IFieldEdit fieldEdit;
            IFieldsEdit fieldsEdit = (IFieldsEdit)fields;

            try
            {
                for (int i = 0; i <= displayTable.DisplayTable.Fields.FieldCount - 1; i++)
                {
                    field = displayTable.DisplayTable.Fields.get_Field(i);
                    //ignore the shape the of the input layer - but transfer the FID & OID somehow
                    if ((field.Type != esriFieldType.esriFieldTypeGeometry) &
                    (field.Type != esriFieldType.esriFieldTypeRaster))
                    {
                        //search for OID
                        if (field.Type == esriFieldType.esriFieldTypeOID)
                        {
                            string oidName = c_crime_OID;
                            if (!blnFirst)
                                oidName += "2";
                            m_FieldMappings.Add(new FieldMapping(oidName, blnFirst, field.Name));
                            field = new FieldClass();
                            fieldEdit = (IFieldEdit)field;
                            fieldEdit.Type_2 = esriFieldType.esriFieldTypeInteger;
                            fieldEdit.Name_2 = oidName;
                            fieldsEdit.AddField(field);
                        }
                        else
                        {
                            string newName1 = CAUtility.RemoveFieldNamePrefix(field.Name, false);
                            if (!(newName1.StartsWith("OBJECTID") | (newName1.StartsWith("FID")) | (newName1.StartsWith("OID"))))
                            {
                                newName1 = CAUtility.IncrementField(newName1, ref fields, m_DBType);
                                IClone fromclone = (IClone)field;
                                IClone toclone = fromclone.Clone();
                                fieldEdit = (IFieldEdit)toclone;

                                m_FieldMappings.Add(new FieldMapping(newName1, blnFirst, field.Name));

                                fieldEdit.Name_2 = newName1;
                                fieldsEdit.AddField((IField)toclone);
                            }
                        } //OID
                    }//geometry
                } //for
            }
            catch (Exception ex)
            {
                MessageBox.Show(_resManager.GetResource("CrimeAnalyst", "ErrorMessage") + " " +
                    _resManager.GetResource("CrimeAnalyst", "ShortTitle") + ".\n" + ex.ToString(),
                    (string)_resManager.GetResource("CrimeAnalyst", "ShortTitle"));
            }
            finally
            {
                field = null;
                fieldEdit = null;
                fieldsEdit = null;
            }
        }

		private IFeatureClass InvokeDoubleJourney(IFeatureLayer featureLayerFrom, IFeatureLayer featureLayerTo,
			int fieldFrom, int fieldTo, int keepThisField, bool blnFirstKeep, bool straightLine, bool manhattan, ref SMRouter smRouter,
			IMap map)
		{
			// Two layer journeys: for each from feature, every to feature whose join field equals
			// the from join value gets its own journey, so one origin can yield many lines and an
			// unmatched one yields none. Features with null or empty shapes on either side are
			// skipped; cancel or an out-of-domain journey returns null.
			IFeatureClass spiderFClass;
			IFeatureCursor featCursorFrom;
			IFeatureCursor featCursorTo;
			IFeatureCursor newCursor;
			IFeature featureFrom;
			IFeature featureTo;
			IPoint fromPt;
			IPoint toPt;

			IFields fields;
			IField field;
			IFieldsEdit fieldsEdit;
			IFieldEdit fieldEdit;
			IQueryFilter queryFilter;
			IPolyline polyline = null;
			IFeatureBuffer featureBfr;
			IGeoDataset geoDataset, geoDataset3;
			IRelationalOperator relOp;
			IWorkspace workspace;
			IEnvelope envelope;
			IMouseCursor cursor = new MouseCursorClass();
			IDataset deleteDS, delDataset;
			IDisplayTable displayTable, displayTable2;

			ISpatialReference tableSpatRef, outSpatRef;

			int manFld = -1;
			int distFld = -1;
			int routeDistFld = -1;
			int routeTimeFld = -1;

			double manDist = 0.0;
			double distance = 0.0;
			double routeDistance = -1;
			DateTime startTime = DateTime.Now;
			
			try
			{
				m_progDlg = new CAProgressDialog((string)_resManager.GetResource("CrimeAnalyst","ShortTitle"), 1, this);
				m_progDlg.UpdateProgressBarMessage((string)_resManager.GetResource(c_resources, "Prog_Initialising"), false);
				
				cursor.SetCursor(2);

				displayTable = (IDisplayTable)featureLayerFrom;
				displayTable2 = (IDisplayTable)featureLayerTo;

				// The output spatial reference comes from the from layer, and destination points
				// are projected into that layer's space before lines are built.
				fields = CreateStandardFields(straightLine, manhattan, !(smRouter==null), ((IGeoDataset)featureLayerFrom).SpatialReference);
				fieldsEdit = (IFieldsEdit)fields;
			
				m_FieldMappings = new ArrayList();
				// Which fields to copy is read straight from the keep radios, with keepThisField
				// and blnFirstKeep used only for keep this field; the final branch (keep all)
				// appends the from fields first, then the to fields.
				if(radKeepThis.Checked)
				{
					if (blnFirstKeep)
						field = displayTable.DisplayTable.Fields.get_Field(keepThisField);
					else
						field = displayTable2.DisplayTable.Fields.get_Field(keepThisField);

					//search for OID
					if (field.Type == esriFieldType.esriFieldTypeOID)
					{
						m_FieldMappings.Add(new FieldMapping(c_crime_OID, blnFirstKeep, field.Name));
						field = new FieldClass();
						fieldEdit = (IFieldEdit)field;
						fieldEdit.Type_2 = esriFieldType.esriFieldTypeInteger;
						fieldEdit.Name_2 = c_crime_OID;
						fieldsEdit.AddField(field);
					}
					else
					{
						string newName1 = CAUtility.RemoveFieldNamePrefix(field.Name, false);
						newName1 = CAUtility.IncrementField(newName1, ref fields, m_DBType);
						IClone fromclone = (IClone)field;
						IClone toclone = fromclone.Clone();
						fieldEdit = (IFieldEdit)toclone;

						m_FieldMappings.Add(new FieldMapping(newName1, blnFirstKeep, field.Name));

						fieldEdit.Name_2 = newName1;
						fieldsEdit.AddField((IField)toclone);
					}
				}
				else if(radKeepFrom.Checked)
				{
					GetAllFields(ref displayTable, true, ref fields);
				}
				else if(radKeepTo.Checked)
				{
					GetAllFields(ref displayTable2, false, ref fields);
				}
				else 
				{
					GetAllFields(ref displayTable, true, ref fields);
					GetAllFields(ref displayTable2, false, ref fields);
				}

				spiderFClass = CreateSpiderFClass(ref fields);
				
				if (spiderFClass == null)
					return null;

				if (manhattan)
					manFld = spiderFClass.FindField(c_manhattan);

				if (straightLine)
					distFld = spiderFClass.FindField(c_distance);

				if (smRouter != null)
				{
					routeDistFld = spiderFClass.FindField(c_routeDis);
					routeTimeFld = spiderFClass.FindField(c_routeTime);
				}

				if (!m_progDlg.CheckCancel())
					return null;
				m_progDlg.UpdateProgressBarMessage((string)_resManager.GetResource(c_resources, "Prog_Creating"), false);
				m_progDlg.ProgressorMaxRange = CAUtility.GetRowCount(featureLayerFrom, null);
				
				newCursor = spiderFClass.Insert(true);
				featureBfr = spiderFClass.CreateFeatureBuffer();

				// Origins are already in this space; each destination is projected into it below.
				tableSpatRef = ((IGeoDataset)displayTable).SpatialReference;

				geoDataset = (IGeoDataset)spiderFClass;
				outSpatRef = geoDataset.SpatialReference;

                CAProjectionEngWrapper projWrapper = null;

				if (!(outSpatRef is ProjectedCoordinateSystem)) // find distance unit
				{
					projWrapper = new CAProjectionEngWrapper(outSpatRef);
				}

				// Recycling cursor over all from features; the to layer is searched again for each
				// from feature.
				featCursorFrom = (IFeatureCursor)displayTable.SearchDisplayTable(null, true);

				// One filter object is reused, with its WHERE clause replaced for each from
				// feature.
				queryFilter = new QueryFilterClass();
				featureFrom = featCursorFrom.NextFeature();

				while(featureFrom != null)
				{
					if (!(m_progDlg.CheckCancel()))
						return null;
					m_progDlg.UpdateProgressBarMessage((string)_resManager.GetResource(c_resources, "Prog_Creating"), false);
					fromPt = (IPoint)featureFrom.ShapeCopy;

					if(fromPt == null)
						featureFrom = featCursorFrom.NextFeature();
					else if (fromPt.IsEmpty)
						featureFrom = featCursorFrom.NextFeature();
					else
					{
						//allow quotes for text fields
						if (displayTable2.DisplayTable.Fields.get_Field(fieldTo).Type == esriFieldType.esriFieldTypeString)
							queryFilter.WhereClause = displayTable2.DisplayTable.Fields.get_Field(fieldTo).Name + " = '" + 
								featureFrom.get_Value(fieldFrom).ToString().Replace("'", "''") + "'";
						else
							queryFilter.WhereClause = displayTable2.DisplayTable.Fields.get_Field(fieldTo).Name + " = " + 
								FormatQueryNumber(featureFrom.get_Value(fieldFrom));
						// String join fields compare with a quoted value whose quotes are doubled,
						// e.g. O'Neil becomes 'O''Neil'; other types use FormatQueryNumber. The
						// clause uses the to field's name, while fieldFrom and fieldTo are
						// positions from the layers' own fields.
						featCursorTo = (IFeatureCursor)displayTable2.SearchDisplayTable(queryFilter, true);
						featureTo = featCursorTo.NextFeature();

						while(featureTo != null)
						{
							toPt = (IPoint)featureTo.ShapeCopy;

							if(toPt == null)
								featureTo = featCursorTo.NextFeature();
							else if (toPt.IsEmpty)
								featureTo = featCursorTo.NextFeature();
							else
							{
								// Coincident points are nudged 0.01 in X so the journey still has
								// a length instead of being skipped.
								if(((IClone)toPt).IsEqual((IClone)fromPt))
								{
									toPt.X = toPt.X + 0.01;
								}
								if (toPt.SpatialReference != tableSpatRef)
									toPt.Project(tableSpatRef);

								if (straightLine | manhattan)
								{
									polyline = CreateJourneyFeature(fromPt.X, fromPt.Y, toPt.X, toPt.Y, tableSpatRef, outSpatRef);

									if (!(polyline.SpatialReference is ProjectedCoordinateSystem))
									{
										manDist = CalculateManhattenDistance(polyline, projWrapper);
										distance = CAUtility.CalculateGeographicDistance(polyline, projWrapper);
									}
									else
									{
										manDist = Math.Abs(polyline.FromPoint.X - polyline.ToPoint.X) + Math.Abs(polyline.FromPoint.Y - polyline.ToPoint.Y); 
										distance = polyline.Length;						
									}
								}

								if (smRouter != null)
								{
									polyline = CreateJourneyFeature(fromPt.X, fromPt.Y, toPt.X, toPt.Y, tableSpatRef, outSpatRef, ref smRouter, out startTime);

									if (polyline == null)
									{
										polyline = new PolylineClass();
										routeDistance = -1;
									}
									else if (!(polyline.SpatialReference is ProjectedCoordinateSystem))
									{
										routeDistance = CAUtility.CalculateGeographicDistance(polyline, projWrapper);
									}
									else
									{
										routeDistance = polyline.Length;
									}
								}

								if(spiderFClass.FeatureDataset != null)
								{
									envelope = new EnvelopeClass();
									geoDataset3 = geoDataset;
                                    geoDataset3.SpatialReference.GetDomain(out double dXmin, out double dXmax, out double dYmin, out double dYmax);
                                    envelope.PutCoords(dXmin, dYmin, dXmax, dYmax);
									relOp = (IRelationalOperator) envelope;
								
									if(!relOp.Contains(polyline))
									{
										//spatial reference of new spider is outside its extent
										cursor.SetCursor(0);
										MessageBox.Show((string)_resManager.GetResource(c_resources, "OutOfBounds1") + "\n" + (string)_resManager.GetResource(c_resources, "OutOfBounds2"),
											(string)_resManager.GetResource("CrimeAnalyst","ShortTitle"));
										deleteDS = (IDataset)spiderFClass;
										workspace = deleteDS.Workspace;
										delDataset = spiderFClass.FeatureDataset;


										Marshal.ReleaseComObject(spiderFClass);
										Marshal.ReleaseComObject(deleteDS);
										Marshal.ReleaseComObject(newCursor);
										Marshal.ReleaseComObject(fromPt);
										Marshal.ReleaseComObject(fields);
										Marshal.ReleaseComObject(fieldsEdit);
										Marshal.ReleaseComObject(geoDataset);
										Marshal.ReleaseComObject(polyline);
										Marshal.ReleaseComObject(featureBfr);

										CAUtility.DeleteFC(ref workspace, m_outName, ref delDataset);

										workspace = null;
										delDataset = null;
										deleteDS = null;

										return null;
									}
								}

								featureBfr.Shape = polyline;

								int fromFeatureIndex;
								int toFeatureIndex;

								// firstFC picks whether the value comes from the from or the to
								// feature; names longer than ten characters are shortened for
								// shapefiles as in the single layer case.
								for(int i=0;i<=m_FieldMappings.Count-1;i++)
								{
	
									FieldMapping FM = (FieldMapping)m_FieldMappings[i];

									if(FM.firstFC)
									{
										fromFeatureIndex = featureFrom.Fields.FindField(FM.fromField);
										// Same ten character lookup as in the single layer case.
										if ((FM.toField.Length > 10) & (m_DBType == CAUtility.CADataTypes.ShapeFile))
											toFeatureIndex = featureBfr.Fields.FindField(FM.toField.Substring(0,10));
										else
											toFeatureIndex = featureBfr.Fields.FindField(FM.toField);

										featureBfr.set_Value(toFeatureIndex, featureFrom.get_Value(fromFeatureIndex));
									}
									else
									{
										fromFeatureIndex = featureTo.Fields.FindField(FM.fromField);
										if ((FM.toField.Length > 10) & (m_DBType == CAUtility.CADataTypes.ShapeFile))
											toFeatureIndex = featureBfr.Fields.FindField(FM.toField.Substring(0,10));
										else
											toFeatureIndex = featureBfr.Fields.FindField(FM.toField);

										featureBfr.set_Value(toFeatureIndex, featureTo.get_Value(fromFeatureIndex));
									}
								}

								if (manhattan)
									featureBfr.set_Value(manFld, manDist);
								if (straightLine)
									featureBfr.set_Value(distFld, distance);
								if (smRouter != null)
								{
									if (polyline.IsEmpty)
									{
										featureBfr.set_Value(routeDistFld, -1);
										featureBfr.set_Value(routeTimeFld, "");
                                    }
									else
									{
										featureBfr.set_Value(routeDistFld, routeDistance);
										TimeSpan routeTime = startTime - startTime.Date;
										featureBfr.set_Value(routeTimeFld, routeTime.ToString());
									}
								}

								newCursor.InsertFeature(featureBfr);
								featureTo = featCursorTo.NextFeature();
							} //no to point
						} //while feature to

						// The per-origin search cursor is released before the next query, and the
						// buffered inserts are flushed once per from feature.
						Marshal.ReleaseComObject(featCursorTo);
						featCursorTo = null;

						newCursor.Flush();
						// Cleared so a later origin with no matches does not leave this line
						// referenced.
						polyline = null;
						featureFrom = featCursorFrom.NextFeature();

					} //no from point
				}//while first fc
				
				cursor.SetCursor(0);
				return spiderFClass;
			}
			catch(Exception ex)
			{
				MessageBox.Show(_resManager.GetResource("CrimeAnalyst","ErrorMessage") + " " +	
					_resManager.GetResource("CrimeAnalyst","ShortTitle") + ".\n" + ex.ToString(),
					(string)_resManager.GetResource("CrimeAnalyst","ShortTitle"));
				return null;
			}
			finally
			{
				m_progDlg.UpdateProgressBarMessage((string)_resManager.GetResource(c_resources, "Finishing"), true);
				m_progDlg = null;
				spiderFClass = null;
				featCursorFrom = null;
				featCursorTo = null;
				newCursor = null;
				featureFrom = null;
				featureTo = null;
				fromPt = null;
				toPt = null;
				fields = null;
				fieldsEdit = null;
				field = null;
				queryFilter = null;
				polyline = null;
				featureBfr = null;
				geoDataset = null;
				relOp = null;
				envelope = null;
				cursor = null;
				displayTable = null;
				displayTable2 = null;
				outSpatRef = null;
				tableSpatRef = null;
			}
		}
		#endregion

		/// <summary>
		/// Decides whether Next or Finish is enabled and sets the title and captions for the
		/// current step. Step 0 needs the layer and field combos for the chosen mode filled, plus a
		/// selection in cboKeepThis when keep this field is chosen; step 1 also needs straight-line
		/// distance or routing checked.
		/// </summary>
		private void EnableNextFinish()
		{

			try
			{
				//test if the checks are okay to enable next
				btnOK.Enabled = false;

				// Precedence makes this !(keepThis & (text == "")): only keep this field with
				// nothing selected blocks the OK button here.
				if(!(radKeepThis.Checked & cboKeepThis.Text == ""))
				{
					if(radOneFC.Checked)
					{
						if(cboLayer.Text != "" & cboXField.Text != "" & cboYField.Text != "")
							btnOK.Enabled = true;	
						else
							btnOK.Enabled = false;
					}
					else
					{
						if(cboFromLayer.Text != "" & cboFromField.Text != "" & cboToLayer.Text != "" & cboToField.Text != "")
							btnOK.Enabled = true;
						else	
							btnOK.Enabled = false;
					}
				}

				switch (m_curStep)
				{
					case 0://input data
						this.Text = (string) _resManager.GetResource(c_resources, "FormName1");
						btnBack.Enabled = false;
						btnOK.Text = (string)_resManager.GetResource("CrimeAnalyst","Next");
						break;
					case 1://output options
						// Applied after the combo checks so it can only disable, never enable, the
						// button.
						if (!chkStraightLine.Checked & !chkRoute.Checked)
							btnOK.Enabled = false;

						this.Text = (string) _resManager.GetResource(c_resources, "FormName2");
						btnOK.Text = (string)_resManager.GetResource("CrimeAnalyst","Finish");
						btnBack.Enabled = true;
						break;
				}  
			}
			catch (Exception ex)
			{
				MessageBox.Show(_resManager.GetResource("CrimeAnalyst","ErrorMessage") + " " +	
					_resManager.GetResource("CrimeAnalyst","ShortTitle") + ".\n" + ex.ToString(),
					(string)_resManager.GetResource("CrimeAnalyst","ShortTitle"));		
			}
		}
		#endregion

		/// <summary>
		/// The same object passed to the constructor, holding the choices written on Closed.
		/// </summary>
		public JourneyDefaults Defaults
		{
			get
			{
				return m_jDefaults;
			}
		}
	}
}
