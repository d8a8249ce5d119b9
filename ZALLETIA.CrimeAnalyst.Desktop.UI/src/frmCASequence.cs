/*
 * Runs a two-step ArcMap dialog that puts the point features of a chosen layer in date/time order,
 * optionally within each value of a grouping field. It then writes each position into a CrimeOrder
 * field, builds a line feature class joining each point to the next, or both. Change handlers keep
 * the field lists and the Next/Finish button consistent, and btnOK_Click moves from the input
 * panel to the output panel and then calls InvokeSequence. That method sorts OIDs through
 * GetSortedOidList, writes the orders, and passes consecutive pairs to InsertJourneyIntoFC, which
 * draws straight or network-routed lines. Choices are saved to SequenceDefaults on close.
 */
using System;
using System.Drawing;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;

using Microsoft.Win32;
using DevExpress.XtraTreeList.Nodes;
using DevExpress.XtraEditors;

using ESRI.ArcGIS.Framework;
using ESRI.ArcGIS.ArcMapUI;
using ESRI.ArcGIS.Geodatabase;
using ESRI.ArcGIS.Geometry;
using ESRI.ArcGIS.esriSystem;
using ESRI.ArcGIS.Carto;
using ESRI.ArcGIS.Display;
using ESRI.ArcGIS.CartoUI;
using ESRI.ArcGIS.DataSourcesGDB;
using ESRI.ArcGIS.DataSourcesRaster;

using ZALLETIA.CrimeAnalyst.Core;
using ZALLETIA.CrimeAnalyst.Configuration;
using ZALLETIA.CrimeAnalyst.Core.SMRouting;

namespace ZALLETIA.CrimeAnalyst.Desktop.UI
{
	public class frmCASequence : System.Windows.Forms.Form
	{
		#region Constants

		private const string c_resources = "Sequence"; // Name of file containing form captions, tooltips, and messages

		// Names of required fields in result feature class
		private const string c_crime_OID = "C_OID";
		/// <summary>
		/// Output field holding a copy of each line's group value; CreateOutFeatureClass maps it
		/// from the from-point's group field, and the unique-value renderer in CreateRenderer(bool,
		/// ArrayList) keys its classes on this name.
		/// </summary>
		private const string c_groupField = "Grouped";
		/// <summary>
		/// Integer field that receives each point's 1-based position in its sequence; AddOrderField
		/// adds it to the source table when missing, every output class gets one too, and both the
		/// line layer and the labelled copy of the input are labelled on it.
		/// </summary>
		private const string c_orderField = "CrimeOrder";

		// Prefixes for mapped fields
		private const string c_fromFieldPrefix = "F_";
		/// <summary>
		/// GetAllFields prepends these to copied attribute names so that the from-point and
		/// to-point copies of one source field stay distinct, e.g. a source field Offence becomes
		/// F_Offence and T_Offence.
		/// </summary>
		private const string c_toFieldPrefix = "T_";

		// Names of routing fields added to result feature class
		private const string c_routeDis = "Route_Dis";
		/// <summary>
		/// Route_Dis and Route_Time are created only when a network route type is chosen, and
		/// Distance only for straight lines; InvokeSequence passes opposite flags for the two
		/// cases, so each output class holds exactly one of these groups.
		/// </summary>
		private const string c_routeTime = "Route_Time";
		private const string c_distance = "Distance";

		#endregion

		#region Window Resources

		private System.Windows.Forms.PictureBox picBranding;
		private System.Windows.Forms.Button btnShowHelp;
		private System.Windows.Forms.Button btnOK;
		private System.Windows.Forms.Button btnCancel;
		private System.Windows.Forms.Button btnBack;
		private System.Windows.Forms.Panel panel1;
		private System.Windows.Forms.Panel pnlOutput;
		private System.Windows.Forms.PictureBox pictureBox2;
		private System.Windows.Forms.Label lblOutput;
		private System.Windows.Forms.Panel pnlInputData;
		private System.Windows.Forms.GroupBox grpStoredAs;
		private System.Windows.Forms.PictureBox pictureBox1;
		private System.Windows.Forms.Label lblInput;
		private System.Windows.Forms.CheckBox chkSelection;
		private System.Windows.Forms.ComboBox cboLayer;
		private System.Windows.Forms.Label lblLayer;
		private System.Windows.Forms.Splitter splitter1;
		private System.Windows.Forms.CheckBox chkOutFC;
		private System.Windows.Forms.CheckBox chkAddToLayer;
		private System.Windows.Forms.ComboBox cboGroupFld;
		private System.Windows.Forms.Label lblGroupFld;
		private System.Windows.Forms.Label lblDateFld;
		private System.Windows.Forms.Label lblTimeFld;
		private System.Windows.Forms.ComboBox cboDateFld;
		private System.Windows.Forms.ComboBox cboTimeFld;
		private System.Windows.Forms.Label lblDateStamp;
		private System.Windows.Forms.RadioButton radDateStamp;
		private System.Windows.Forms.RadioButton radSeparate;
		private System.Windows.Forms.Label lblSeparate;
		private System.Windows.Forms.ToolTip toolTip;
		private System.Windows.Forms.Panel pnlCreateLines;
		private System.Windows.Forms.RadioButton radKeepTo;
		private System.Windows.Forms.RadioButton radKeepFrom;
		private System.Windows.Forms.RadioButton radKeepNone;
		private System.Windows.Forms.RadioButton radKeepAll;
		private System.Windows.Forms.TextBox txtSaveAsFC;
		private System.Windows.Forms.Label lblSaveAsFC;
		private System.Windows.Forms.Button btnSave;
		private System.Windows.Forms.RadioButton radRouteTime;
		private System.Windows.Forms.RadioButton radRouteLength;
		private System.Windows.Forms.RadioButton radStraightLines;
		private ZALLETIA.AxSHDocVw.AxWebBrowser axWebBrowser;
		private System.Windows.Forms.GroupBox grpTransfer;
		private System.ComponentModel.IContainer components;

		#endregion

		#region Module Level Variables

		/// <summary>
		/// Field copy rules for the current output class, rebuilt by CreateOutFeatureClass and read
		/// by InsertJourneyIntoFC for every line it writes; each entry holds the output field name,
		/// whether the value comes from the from-feature, and the source field name.
		/// </summary>
		private ArrayList m_FieldMappings = new ArrayList();

		/// <summary>
		/// Both sizes are captured in frmCASequence_Load and restored by btnShowHelp_Click when the
		/// help pane is hidden, which undoes the widening and the switch to a sizable border.
		/// </summary>
		private int m_formSizeWidth; //Width of form window b4 DQ Help opened
		private int m_formSizeHeight; //Height of form window b4 DQ Help opened
		/// <summary>
		/// Step 0 shows pnlInputData and step 1 shows pnlOutput; btnOK_Click and btnBack_Click
		/// change the step, and EnableNextFinish reads it to choose the caption, the button texts
		/// and the rules for enabling Finish.
		/// </summary>
		private int m_curStep = 0; // Indicates the current step (0 or 1 in this design)

		private IApplication m_app; // Reference to the ArcMap application
		private CAApplicationSettings m_AppSettings; // Local reference to application settings
		/// <summary>
		/// Created at the start of each InvokeSequence run and set back to null in its finally
		/// block; GetSortedOidList and CreateOutFeatureClass call CheckCancel on it, so they are
		/// only called while a run is in progress.
		/// </summary>
		private CAProgressDialog m_progDlg = null; // Reference to progress bar dialog
		private CAUtility.CADataTypes m_DBType; // Output data format type

		/// <summary>
		/// m_workSpacePath, m_outName and m_DBType together say where the output class is created;
		/// the constructor sets defaults and btnSave_Click replaces all three from the browse
		/// dialog. CleanUpAfterError deletes by m_outName, so the name must still match the class
		/// just created.
		/// </summary>
		private string m_workSpacePath; // Folder or FGDB location of the output
		private string m_outName; // Name of the output feature class
		private string m_configKeyword; // SDE configuration keyword for the output
		private CAResourceManager _resManager = CAResourceManager.Instance; // Reference to CA Resource Manager

		/// <summary>
		/// Set only by the browse dialog in btnSave_Click.
		/// </summary>
		private bool m_replacingObject;	// Indicates whether an existing dataset/shapefile is being replaced

		/// <summary>
		/// Shared with the caller through the Defaults property: frmCASequence_Load restores
		/// controls from it when its layer is not null, and frmCASequence_Closed overwrites it with
		/// the current choices.
		/// </summary>
		private SequenceDefaults m_seqDefaults;

		#endregion

		#region Constructor

		/// <summary>
		/// Loads settings and captions, chooses the default output location and a dataset name not
		/// yet taken there, and fills the layer list with point layers. If the default workspace
		/// cannot be opened, the form disposes itself and returns early, so the caller then holds
		/// an already disposed form.
		/// </summary>
		public frmCASequence(ref IApplication app, SequenceDefaults defaults)
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();

			IWorkspace workSpace;
			IDataset dataset;
			IMouseCursor cursor = new MouseCursorClass();

			try
			{
				m_seqDefaults = defaults;

				cursor.SetCursor(2);

				// Open reference to ApplicationSettings
				m_app = app;
				m_AppSettings = new CAApplicationSettings();
				m_AppSettings.LoadAppSettings();

				cboLayer.Sorted = m_AppSettings.LayerAlphaOrder;
				cboDateFld.Sorted = m_AppSettings.FieldAlphaOrder;
				cboTimeFld.Sorted = m_AppSettings.FieldAlphaOrder;

				//Get control captions from resource file
				btnOK.Text = (string) _resManager.GetResource("CrimeAnalyst", "OK");
				btnCancel.Text = (string) _resManager.GetResource("CrimeAnalyst", "Cancel");
				btnBack.Text = (string) _resManager.GetResource("CrimeAnalyst", "Back");
				
				this.Text = (string) _resManager.GetResource(c_resources, "FormName1");
				this.Icon = (System.Drawing.Icon) _resManager.GetResource(c_resources, "FunctionIcon");

				// Set save button image
				Bitmap folderImage = (Bitmap) _resManager.GetResource("CrimeAnalyst", "OpenFolder");
				folderImage.MakeTransparent(folderImage.GetPixel(1,1));
				this.btnSave.Image = (Image) folderImage;

				// Get SDE configuration keyword
				m_configKeyword = CAUtility.GetSDEKeyword();

				// Set default dataset name and workspace
				m_outName = (string) _resManager.GetResource(c_resources, "DefaultFileName");
				// SDE is used only when the SDE edit check passes and the settings ask for it;
				// otherwise the default directory is opened as a personal geodatabase.
				// IncrementDataset is given the resource default name and its result becomes
				// m_outName, shown as location\name in the read-only text box.
				if (CAUtility.CheckEditSDE() && m_AppSettings.UseSDE)
				{
					workSpace = CAUtility.OpenWorkspace(m_AppSettings.DefaultSDEConnection, CAUtility.CADataTypes.SDE, out dataset);
					if (workSpace == null)
					{
						this.Dispose();
						return;
					}
					m_outName = CAUtility.IncrementDataset(workSpace, m_outName);
					this.txtSaveAsFC.Text = m_AppSettings.DefaultSDEConnection + @"\" + m_outName;
					this.m_workSpacePath = m_AppSettings.DefaultSDEConnection; // Could be FGDB, Folder or SDE
					this.m_DBType = CAUtility.CADataTypes.SDE;
				}
				else
				{
					workSpace = CAUtility.OpenWorkspace(m_AppSettings.DefaultDirectory, CAUtility.CADataTypes.PersonalGDB, out dataset);
					if (workSpace == null)
					{
						this.Dispose();
						return;
					}
					m_outName = CAUtility.IncrementDataset(workSpace, m_outName);
					this.txtSaveAsFC.Text = m_AppSettings.DefaultDirectory + @"\" + m_outName;
					this.m_workSpacePath = m_AppSettings.DefaultDirectory; // Could be FGDB, Folder or SDE
					this.m_DBType = CAUtility.CADataTypes.PersonalGDB;
				}
				
				// Set tooltips and captions
				System.Windows.Forms.Form form = this;
				// Applies the captions and tooltips of this dialog's resource group to the
				// controls; the step-specific texts set just below then override the OK button
				// caption.
				CAUtility.SetToolTipAndCaptions(c_resources, ref form, ref toolTip);

				m_curStep = 0;
				pnlInputData.Visible = true;
				pnlOutput.Visible = false;

				this.btnBack.Enabled = false;
				this.btnOK.Text = (string) _resManager.GetResource("CrimeAnalyst", "Next");
				// The form starts at this fixed width; showing the help pane later adds 288 to it.
				this.Width = 504;

				this.picBranding.Image = (Image) _resManager.GetBranding();
				this.axWebBrowser.Visible = false;
				this.btnShowHelp.Text = (string) _resManager.GetResource("CrimeAnalyst", "ShowHelp");

				// Populate combo boxes with layers and fields
				CAUtility.PopulateComboWithFLayers(this.cboLayer, m_app, esriGeometryType.esriGeometryPoint, true);

				// Check routing network present
				INetworkDataset sdcNetwork;
				// Routing needs a network layer in the map; without one only straight lines can be
				// chosen, and frmCASequence_Load also falls back to straight lines in that case.
				sdcNetwork = SMRouter.ReturnFirstSDCLayer(ref m_app);
				if (sdcNetwork == null)
				{
					this.radRouteLength.Enabled = false;
					this.radRouteTime.Enabled = false;
				}
 
				// Set up date display field options
				if (m_AppSettings.DateFormatStamp)
					this.radDateStamp.Checked = true;
				else
					this.radSeparate.Checked = true;

				// Set up controls
				radFields_CheckedChanged(null, null);
				// Sets up the selection checkbox and the Add-to-layer option for whichever layer
				// is already showing, then evaluates Next. radFields_CheckedChanged is called just
				// before with null arguments because re-checking the designer's default radio
				// raises no CheckedChanged event.
				EnableLayerSelection(ref cboLayer, ref chkSelection);
				EnableNextFinish();
			}
			catch (Exception ex)
			{
				// A failure during setup is reported with the exception text, but the constructor
				// still completes and the form is returned to the caller.
				cursor.SetCursor(0);
				MessageBox.Show((string)_resManager.GetResource("CrimeAnalyst", "ErrorMessage") + @" " + (string)_resManager.GetResource("CrimeAnalyst", "ShortTitle") + ".\n" + ex.ToString(), (string)_resManager.GetResource("CrimeAnalyst", "ShortTitle"));
			}
			finally
			{	
				cursor.SetCursor(0);
				cursor = null;
				workSpace = null;
				dataset = null;
			}
		}

		#endregion

		#region Dispose

		/// <summary>
		/// Besides disposing designer components, drops the application and settings references;
		/// this also runs when the constructor disposes the form early.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}

			// Dispose of references
			this.m_app = null;
			this.m_AppSettings = null;

			base.Dispose( disposing );
		}

		#endregion

		#region Generated Methods

		#region Windows Form Designer generated code

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(frmCASequence));
			this.picBranding = new System.Windows.Forms.PictureBox();
			this.btnShowHelp = new System.Windows.Forms.Button();
			this.btnOK = new System.Windows.Forms.Button();
			this.btnCancel = new System.Windows.Forms.Button();
			this.btnBack = new System.Windows.Forms.Button();
			this.panel1 = new System.Windows.Forms.Panel();
			this.pnlOutput = new System.Windows.Forms.Panel();
			this.pnlCreateLines = new System.Windows.Forms.Panel();
			this.grpTransfer = new System.Windows.Forms.GroupBox();
			this.radKeepTo = new System.Windows.Forms.RadioButton();
			this.radKeepFrom = new System.Windows.Forms.RadioButton();
			this.radKeepNone = new System.Windows.Forms.RadioButton();
			this.radKeepAll = new System.Windows.Forms.RadioButton();
			this.txtSaveAsFC = new System.Windows.Forms.TextBox();
			this.lblSaveAsFC = new System.Windows.Forms.Label();
			this.btnSave = new System.Windows.Forms.Button();
			this.radStraightLines = new System.Windows.Forms.RadioButton();
			this.radRouteTime = new System.Windows.Forms.RadioButton();
			this.radRouteLength = new System.Windows.Forms.RadioButton();
			this.chkOutFC = new System.Windows.Forms.CheckBox();
			this.chkAddToLayer = new System.Windows.Forms.CheckBox();
			this.pictureBox2 = new System.Windows.Forms.PictureBox();
			this.lblOutput = new System.Windows.Forms.Label();
			this.pnlInputData = new System.Windows.Forms.Panel();
			this.cboGroupFld = new System.Windows.Forms.ComboBox();
			this.lblGroupFld = new System.Windows.Forms.Label();
			this.grpStoredAs = new System.Windows.Forms.GroupBox();
			this.radSeparate = new System.Windows.Forms.RadioButton();
			this.lblDateFld = new System.Windows.Forms.Label();
			this.lblTimeFld = new System.Windows.Forms.Label();
			this.cboDateFld = new System.Windows.Forms.ComboBox();
			this.cboTimeFld = new System.Windows.Forms.ComboBox();
			this.lblDateStamp = new System.Windows.Forms.Label();
			this.radDateStamp = new System.Windows.Forms.RadioButton();
			this.lblSeparate = new System.Windows.Forms.Label();
			this.pictureBox1 = new System.Windows.Forms.PictureBox();
			this.lblInput = new System.Windows.Forms.Label();
			this.chkSelection = new System.Windows.Forms.CheckBox();
			this.cboLayer = new System.Windows.Forms.ComboBox();
			this.lblLayer = new System.Windows.Forms.Label();
			this.splitter1 = new System.Windows.Forms.Splitter();
			this.toolTip = new System.Windows.Forms.ToolTip(this.components);
			this.axWebBrowser = new ZALLETIA.AxSHDocVw.AxWebBrowser();
			((System.ComponentModel.ISupportInitialize)(this.picBranding)).BeginInit();
			this.panel1.SuspendLayout();
			this.pnlOutput.SuspendLayout();
			this.pnlCreateLines.SuspendLayout();
			this.grpTransfer.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.pictureBox2)).BeginInit();
			this.pnlInputData.SuspendLayout();
			this.grpStoredAs.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.axWebBrowser)).BeginInit();
			this.SuspendLayout();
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
			// 
			// btnBack
			// 
			resources.ApplyResources(this.btnBack, "btnBack");
			this.btnBack.Name = "btnBack";
			this.btnBack.Click += new System.EventHandler(this.btnBack_Click);
			// 
			// panel1
			// 
			this.panel1.Controls.Add(this.pnlOutput);
			this.panel1.Controls.Add(this.pnlInputData);
			this.panel1.Controls.Add(this.picBranding);
			resources.ApplyResources(this.panel1, "panel1");
			this.panel1.Name = "panel1";
			// 
			// pnlOutput
			// 
			this.pnlOutput.Controls.Add(this.pnlCreateLines);
			this.pnlOutput.Controls.Add(this.chkOutFC);
			this.pnlOutput.Controls.Add(this.chkAddToLayer);
			this.pnlOutput.Controls.Add(this.pictureBox2);
			this.pnlOutput.Controls.Add(this.lblOutput);
			resources.ApplyResources(this.pnlOutput, "pnlOutput");
			this.pnlOutput.Name = "pnlOutput";
			// 
			// pnlCreateLines
			// 
			this.pnlCreateLines.Controls.Add(this.grpTransfer);
			this.pnlCreateLines.Controls.Add(this.txtSaveAsFC);
			this.pnlCreateLines.Controls.Add(this.lblSaveAsFC);
			this.pnlCreateLines.Controls.Add(this.btnSave);
			this.pnlCreateLines.Controls.Add(this.radStraightLines);
			this.pnlCreateLines.Controls.Add(this.radRouteTime);
			this.pnlCreateLines.Controls.Add(this.radRouteLength);
			resources.ApplyResources(this.pnlCreateLines, "pnlCreateLines");
			this.pnlCreateLines.Name = "pnlCreateLines";
			// 
			// grpTransfer
			// 
			this.grpTransfer.Controls.Add(this.radKeepTo);
			this.grpTransfer.Controls.Add(this.radKeepFrom);
			this.grpTransfer.Controls.Add(this.radKeepNone);
			this.grpTransfer.Controls.Add(this.radKeepAll);
			resources.ApplyResources(this.grpTransfer, "grpTransfer");
			this.grpTransfer.Name = "grpTransfer";
			this.grpTransfer.TabStop = false;
			// 
			// radKeepTo
			// 
			resources.ApplyResources(this.radKeepTo, "radKeepTo");
			this.radKeepTo.Name = "radKeepTo";
			// 
			// radKeepFrom
			// 
			this.radKeepFrom.Checked = true;
			resources.ApplyResources(this.radKeepFrom, "radKeepFrom");
			this.radKeepFrom.Name = "radKeepFrom";
			this.radKeepFrom.TabStop = true;
			// 
			// radKeepNone
			// 
			resources.ApplyResources(this.radKeepNone, "radKeepNone");
			this.radKeepNone.Name = "radKeepNone";
			// 
			// radKeepAll
			// 
			resources.ApplyResources(this.radKeepAll, "radKeepAll");
			this.radKeepAll.Name = "radKeepAll";
			// 
			// txtSaveAsFC
			// 
			resources.ApplyResources(this.txtSaveAsFC, "txtSaveAsFC");
			this.txtSaveAsFC.Name = "txtSaveAsFC";
			this.txtSaveAsFC.ReadOnly = true;
			// 
			// lblSaveAsFC
			// 
			resources.ApplyResources(this.lblSaveAsFC, "lblSaveAsFC");
			this.lblSaveAsFC.Name = "lblSaveAsFC";
			// 
			// btnSave
			// 
			this.btnSave.BackColor = System.Drawing.SystemColors.Control;
			this.btnSave.ForeColor = System.Drawing.SystemColors.ControlText;
			resources.ApplyResources(this.btnSave, "btnSave");
			this.btnSave.Name = "btnSave";
			this.btnSave.UseVisualStyleBackColor = false;
			this.btnSave.Click += new System.EventHandler(this.btnSave_Click);
			// 
			// radStraightLines
			// 
			this.radStraightLines.Checked = true;
			resources.ApplyResources(this.radStraightLines, "radStraightLines");
			this.radStraightLines.Name = "radStraightLines";
			this.radStraightLines.TabStop = true;
			// 
			// radRouteTime
			// 
			resources.ApplyResources(this.radRouteTime, "radRouteTime");
			this.radRouteTime.Name = "radRouteTime";
			// 
			// radRouteLength
			// 
			resources.ApplyResources(this.radRouteLength, "radRouteLength");
			this.radRouteLength.Name = "radRouteLength";
			// 
			// chkOutFC
			// 
			this.chkOutFC.Checked = true;
			this.chkOutFC.CheckState = System.Windows.Forms.CheckState.Checked;
			resources.ApplyResources(this.chkOutFC, "chkOutFC");
			this.chkOutFC.Name = "chkOutFC";
			this.chkOutFC.CheckedChanged += new System.EventHandler(this.chkOutFC_CheckedChanged);
			// 
			// chkAddToLayer
			// 
			this.chkAddToLayer.Checked = true;
			this.chkAddToLayer.CheckState = System.Windows.Forms.CheckState.Checked;
			resources.ApplyResources(this.chkAddToLayer, "chkAddToLayer");
			this.chkAddToLayer.Name = "chkAddToLayer";
			this.chkAddToLayer.CheckedChanged += new System.EventHandler(this.chkAddToLayer_CheckedChanged);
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
			this.pnlInputData.Controls.Add(this.cboGroupFld);
			this.pnlInputData.Controls.Add(this.lblGroupFld);
			this.pnlInputData.Controls.Add(this.grpStoredAs);
			this.pnlInputData.Controls.Add(this.pictureBox1);
			this.pnlInputData.Controls.Add(this.lblInput);
			this.pnlInputData.Controls.Add(this.chkSelection);
			this.pnlInputData.Controls.Add(this.cboLayer);
			this.pnlInputData.Controls.Add(this.lblLayer);
			resources.ApplyResources(this.pnlInputData, "pnlInputData");
			this.pnlInputData.Name = "pnlInputData";
			// 
			// cboGroupFld
			// 
			this.cboGroupFld.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			resources.ApplyResources(this.cboGroupFld, "cboGroupFld");
			this.cboGroupFld.Name = "cboGroupFld";
			this.cboGroupFld.Sorted = true;
			this.cboGroupFld.SelectedIndexChanged += new System.EventHandler(this.cboGroupFld_SelectedIndexChanged);
			// 
			// lblGroupFld
			// 
			resources.ApplyResources(this.lblGroupFld, "lblGroupFld");
			this.lblGroupFld.Name = "lblGroupFld";
			// 
			// grpStoredAs
			// 
			this.grpStoredAs.Controls.Add(this.radSeparate);
			this.grpStoredAs.Controls.Add(this.lblDateFld);
			this.grpStoredAs.Controls.Add(this.lblTimeFld);
			this.grpStoredAs.Controls.Add(this.cboDateFld);
			this.grpStoredAs.Controls.Add(this.cboTimeFld);
			this.grpStoredAs.Controls.Add(this.lblDateStamp);
			this.grpStoredAs.Controls.Add(this.radDateStamp);
			this.grpStoredAs.Controls.Add(this.lblSeparate);
			resources.ApplyResources(this.grpStoredAs, "grpStoredAs");
			this.grpStoredAs.Name = "grpStoredAs";
			this.grpStoredAs.TabStop = false;
			// 
			// radSeparate
			// 
			resources.ApplyResources(this.radSeparate, "radSeparate");
			this.radSeparate.Name = "radSeparate";
			this.radSeparate.CheckedChanged += new System.EventHandler(this.radFields_CheckedChanged);
			// 
			// lblDateFld
			// 
			resources.ApplyResources(this.lblDateFld, "lblDateFld");
			this.lblDateFld.Name = "lblDateFld";
			// 
			// lblTimeFld
			// 
			resources.ApplyResources(this.lblTimeFld, "lblTimeFld");
			this.lblTimeFld.Name = "lblTimeFld";
			// 
			// cboDateFld
			// 
			this.cboDateFld.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			resources.ApplyResources(this.cboDateFld, "cboDateFld");
			this.cboDateFld.Name = "cboDateFld";
			this.cboDateFld.Sorted = true;
			this.cboDateFld.SelectedIndexChanged += new System.EventHandler(this.cboDateFld_SelectedIndexChanged);
			// 
			// cboTimeFld
			// 
			this.cboTimeFld.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			resources.ApplyResources(this.cboTimeFld, "cboTimeFld");
			this.cboTimeFld.Name = "cboTimeFld";
			this.cboTimeFld.Sorted = true;
			this.cboTimeFld.SelectedIndexChanged += new System.EventHandler(this.cboTimeFld_SelectedIndexChanged);
			// 
			// lblDateStamp
			// 
			resources.ApplyResources(this.lblDateStamp, "lblDateStamp");
			this.lblDateStamp.Name = "lblDateStamp";
			// 
			// radDateStamp
			// 
			this.radDateStamp.Checked = true;
			resources.ApplyResources(this.radDateStamp, "radDateStamp");
			this.radDateStamp.Name = "radDateStamp";
			this.radDateStamp.TabStop = true;
			this.radDateStamp.CheckedChanged += new System.EventHandler(this.radFields_CheckedChanged);
			// 
			// lblSeparate
			// 
			resources.ApplyResources(this.lblSeparate, "lblSeparate");
			this.lblSeparate.Name = "lblSeparate";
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
			// splitter1
			// 
			resources.ApplyResources(this.splitter1, "splitter1");
			this.splitter1.Name = "splitter1";
			this.splitter1.TabStop = false;
			// 
			// axWebBrowser
			// 
			resources.ApplyResources(this.axWebBrowser, "axWebBrowser");
			this.axWebBrowser.OcxState = ((System.Windows.Forms.AxHost.State)(resources.GetObject("axWebBrowser.OcxState")));
			// 
			// $this
			// 
			resources.ApplyResources(this, "$this");
			this.Controls.Add(this.axWebBrowser);
			this.Controls.Add(this.splitter1);
			this.Controls.Add(this.btnShowHelp);
			this.Controls.Add(this.btnOK);
			this.Controls.Add(this.btnCancel);
			this.Controls.Add(this.btnBack);
			this.Controls.Add(this.panel1);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "frmCASequence";
			this.Load += new System.EventHandler(this.frmCASequence_Load);
			this.Closed += new System.EventHandler(this.frmCASequence_Closed);
			((System.ComponentModel.ISupportInitialize)(this.picBranding)).EndInit();
			this.panel1.ResumeLayout(false);
			this.pnlOutput.ResumeLayout(false);
			this.pnlOutput.PerformLayout();
			this.pnlCreateLines.ResumeLayout(false);
			this.pnlCreateLines.PerformLayout();
			this.grpTransfer.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.pictureBox2)).EndInit();
			this.pnlInputData.ResumeLayout(false);
			this.pnlInputData.PerformLayout();
			this.grpStoredAs.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.axWebBrowser)).EndInit();
			this.ResumeLayout(false);

		}
		#endregion

		#region Buttons Clicked

		/// <summary>
		/// On step 0 this only swaps panels and advances the step. On step 1 it runs the whole
		/// operation and closes the form only when InvokeSequence reports success, so after a
		/// failure or cancel the user stays on the output page with the choices intact.
		/// </summary>
		private void btnOK_Click(object sender, System.EventArgs e)
		{
			try
			{
				switch (m_curStep)
				{
					case 0:
						pnlInputData.Visible = false;
						pnlOutput.Visible = true;
						m_curStep ++;
						EnableNextFinish();
						break;
					case 1:
						if (InvokeSequence())
							this.Close();
						break;
				}
			}
			catch (Exception ex)
			{
				MessageBox.Show((string)_resManager.GetResource("CrimeAnalyst", "ErrorMessage") + @" " + (string)_resManager.GetResource("CrimeAnalyst", "ShortTitle") + ".\n" + ex.ToString(), (string)_resManager.GetResource("CrimeAnalyst", "ShortTitle"));
			}
		}

		/// <summary>
		/// Each field combo change re-evaluates the Next/Finish state, since an empty date field,
		/// or an empty time field while the time field is enabled, disables it.
		/// </summary>
		private void cboDateFld_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			EnableNextFinish();
		}


		private void cboTimeFld_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			EnableNextFinish();
		}


		private void cboGroupFld_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			EnableNextFinish();
		}

		/// <summary>
		/// Refills the date, time and group lists from the chosen layer's fields and preselects
		/// defaults. frmCASequence_Load relies on this running when it sets the layer, which is why
		/// it applies the stored field defaults only afterwards.
		/// </summary>
		private void cboLayer_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			IFeatureLayer featLyr;
			ITableFields tabFields;

			try
			{
				if (cboLayer.Text != "")
				{
					featLyr = (IFeatureLayer) CAUtility.ReturnLayerFromMap(cboLayer.Text, ref m_app);
					tabFields = (ITableFields) featLyr;
					cboDateFld.Items.Clear();
					cboTimeFld.Items.Clear();
					cboGroupFld.Items.Clear();
					// The group list always contains the resource (None) entry; InvokeSequence and
					// CreateOutFeatureClass compare the combo text against the same resource to
					// tell that no grouping was chosen.
					cboGroupFld.Items.Add((string)_resManager.GetResource(c_resources, "GroupNone")); // Add (None)

					// Populate fields
					for (int i = 0; i<= tabFields.FieldCount-1; i++)
					{
						// String and Date fields are both offered for date and time, since string
						// values are read through CADateTimeUtility later; the non-short-circuit |
						// on booleans gives the same result as || here.
						if (tabFields.get_Field(i).Type == esriFieldType.esriFieldTypeString | tabFields.get_Field(i).Type == esriFieldType.esriFieldTypeDate)
						{
							cboDateFld.Items.Add(tabFields.get_Field(i).Name);
							cboTimeFld.Items.Add(tabFields.get_Field(i).Name);
						}
						// Eliminate blobs, geometry and object IDs
						if (!(tabFields.get_Field(i).Type == esriFieldType.esriFieldTypeBlob | tabFields.get_Field(i).Type == esriFieldType.esriFieldTypeGeometry | tabFields.get_Field(i).Type == esriFieldType.esriFieldTypeOID))
							cboGroupFld.Items.Add(tabFields.get_Field(i).Name);
					}

					// Fix drop-down list widths so that they are the width of the longest item
					CAUtility.SetDropDownSize(ref this.cboDateFld);
					CAUtility.SetDropDownSize(ref this.cboTimeFld);
					CAUtility.SetDropDownSize(ref this.cboGroupFld);

					// Selects the position of the first configured default name found in each
					// list. When none matches, index 0 is chosen if the list has entries;
					// otherwise the combo stays empty and EnableNextFinish keeps Next disabled.
					int testDateInd = CAUtility.ReturnNamedField(cboDateFld.Items, m_AppSettings.DefaultFromDateFields);
					int testTimeInd = CAUtility.ReturnNamedField(cboTimeFld.Items, m_AppSettings.DefaultFromTimeFields);

					if (testDateInd == -1)
					{
						if (cboDateFld.Items.Count >0)
						{
							cboDateFld.SelectedIndex = 0;
						}
					}
					else
					{
						cboDateFld.SelectedIndex = testDateInd;
					}
					if (testTimeInd == -1)
					{
						if (cboTimeFld.Items.Count >0)
						{
							cboTimeFld.SelectedIndex = 0;
						}
					}
					else
					{
						cboTimeFld.SelectedIndex = testTimeInd;
					}
					// The group choice resets to the first entry of the sorted list on every layer
					// change.
					cboGroupFld.SelectedIndex = 0;

					// Now check if layer can be selected and enable controls as necessary
					EnableLayerSelection(ref cboLayer, ref chkSelection);
				}

				// The tooltip repeats the layer name, so a long name cut off by the combo width
				// can still be read.
				this.toolTip.SetToolTip(this.cboLayer, cboLayer.Text);
			}
			catch (Exception ex)
			{
				MessageBox.Show((string)_resManager.GetResource("CrimeAnalyst", "ErrorMessage") + @" " + (string)_resManager.GetResource("CrimeAnalyst", "ShortTitle") + ".\n" + ex.ToString(), (string)_resManager.GetResource("CrimeAnalyst", "ShortTitle"));
			}
			finally
			{
				featLyr = null;
				tabFields = null;
			}

		}

		/// <summary>
		/// Shared handler for both storage radios. The time combo and its label are enabled only
		/// for separate date and time fields, and GetFieldIndexes later reads cboTimeFld.Enabled to
		/// decide whether to look up a time field at all.
		/// </summary>
		private void radFields_CheckedChanged(object sender, System.EventArgs e)
		{
			this.lblTimeFld.Enabled = false;
			this.cboTimeFld.Enabled = false;

			if (this.radSeparate.Checked) // Separate time, not combined with date field
			{
				this.lblTimeFld.Enabled = true;
				this.cboTimeFld.Enabled = true;
			}
			else
			{
				this.lblTimeFld.Enabled = false;
				this.cboTimeFld.Enabled = false;
			}

			EnableNextFinish();
		}

		/// <summary>
		/// Toggles the help pane by comparing the button caption with the ShowHelp resource text.
		/// Showing widens the form by 288 and makes it sizable; hiding restores the size saved at
		/// load and the fixed border.
		/// </summary>
		private void btnShowHelp_Click(object sender, System.EventArgs e)
		{
			if (this.btnShowHelp.Text == (string) _resManager.GetResource("CrimeAnalyst", "ShowHelp"))
			{
				this.btnShowHelp.Text = (string) _resManager.GetResource("CrimeAnalyst", "HideHelp");
				this.axWebBrowser.Visible = true;
				this.Width = this.Width+288;

				this.FormBorderStyle = FormBorderStyle.Sizable;
				this.ShowHelp(true);
			}
			else
			{
				this.btnShowHelp.Text = (string) _resManager.GetResource("CrimeAnalyst", "ShowHelp");
				this.axWebBrowser.Visible = false;
				this.Width = m_formSizeWidth;
				this.Height = m_formSizeHeight;
				this.FormBorderStyle = FormBorderStyle.FixedDialog;
			}
		}

		/// <summary>
		/// The browse dialog returns the display path and updates the workspace path, name, replace
		/// flag and data type through ref and out arguments, so the next CreateSequenceFClass call
		/// uses the new location.
		/// </summary>
		private void btnSave_Click(object sender, System.EventArgs e)
		{
			this.txtSaveAsFC.Text = CAUtility.BrowseToSaveFeatureClass(this.Handle.ToInt32(), m_outName, 
				ref m_workSpacePath, ref m_outName, out m_replacingObject, out m_DBType, m_AppSettings.UseSDE);
		}

		/// <summary>
		/// Disabling the panel greys out all line options together, and on step 1 EnableNextFinish
		/// then requires the Add-to-layer option to be on.
		/// </summary>
		private void chkOutFC_CheckedChanged(object sender, System.EventArgs e)
		{
			if (this.chkOutFC.Checked)
			{
				this.pnlCreateLines.Enabled = true;
			}
			else
			{
				this.pnlCreateLines.Enabled = false;
			}
			EnableNextFinish();
		}

		private void chkAddToLayer_CheckedChanged(object sender, System.EventArgs e)
		{
			EnableNextFinish();
		}

		/// <summary>
		/// Returns to the input page; EnableNextFinish restores the Next caption and disables Back
		/// because the step is 0 again.
		/// </summary>
		private void btnBack_Click(object sender, System.EventArgs e)
		{
			m_curStep --;
			pnlInputData.Visible = true;
			pnlOutput.Visible = false;

			EnableNextFinish();
		}

		#endregion

		#region Form Closed

		/// <summary>
		/// Copies every choice into m_seqDefaults on close, whether the run finished or was
		/// cancelled. Field transfer is coded 1 from, 2 to, 3 all, 4 none, and routing 1 straight,
		/// 2 length, 3 time; frmCASequence_Load decodes the same numbers and treats any other
		/// fields value as none and any other routing value as straight lines.
		/// </summary>
		private void frmCASequence_Closed(object sender, System.EventArgs e)
		{
			m_seqDefaults.layer = this.cboLayer.Text;
			m_seqDefaults.dateFormatStamp = this.radDateStamp.Checked;
			m_seqDefaults.date = this.cboDateFld.Text;
			m_seqDefaults.time = this.cboTimeFld.Text;
			m_seqDefaults.group = this.cboGroupFld.Text;
			m_seqDefaults.addSequence = this.chkAddToLayer.Checked;
			m_seqDefaults.createLinkLines = this.chkOutFC.Checked;
			if (this.radKeepFrom.Checked)
				m_seqDefaults.fields = 1;
			else if (this.radKeepTo.Checked)
				m_seqDefaults.fields = 2;
			else if (this.radKeepAll.Checked)
				m_seqDefaults.fields = 3;
			else
				m_seqDefaults.fields = 4;
			if (this.radStraightLines.Checked)
				m_seqDefaults.routing = 1;
			else if (this.radRouteLength.Checked)
				m_seqDefaults.routing = 2;
			else
				m_seqDefaults.routing = 3;
		}

		#endregion

		#region User Defined Methods

		/// <summary>
		/// Next/Finish needs a layer and a date field, plus a time field when the time combo is
		/// enabled; on step 1 it also needs at least one of the two outputs. Example: a layer and
		/// date chosen in separate-fields mode with an empty time list leaves the button disabled
		/// on either step.
		/// </summary>
		private void EnableNextFinish()
		{
			try
			{
				// Enable finish button
				btnOK.Enabled = false;
				if (cboLayer.Text != "" && cboDateFld.Text != "")
				{
					btnOK.Enabled = true;
					if (cboTimeFld.Enabled && cboTimeFld.Text == "")
						btnOK.Enabled = false;
				}

				// Captions depend on the step; Back stays disabled on step 0 and is enabled on
				// step 1.
				switch (m_curStep)
				{
					case 0:
						this.Text = (string) _resManager.GetResource(c_resources, "FormName1");
						this.btnBack.Enabled = false;
						this.btnOK.Text = (string) _resManager.GetResource("CrimeAnalyst", "Next");
						break;
					case 1:
						this.Text = (string) _resManager.GetResource(c_resources, "FormName2");
						this.btnOK.Text = (string) _resManager.GetResource("CrimeAnalyst", "Finish");

						// Nothing selected
						if (!chkOutFC.Checked & !chkAddToLayer.Checked)
							btnOK.Enabled = false;

						this.btnBack.Enabled = true;
						break;
				}
			}
			catch (Exception ex)
			{
				MessageBox.Show((string)_resManager.GetResource("CrimeAnalyst", "ErrorMessage") + @" " + (string)_resManager.GetResource("CrimeAnalyst", "ShortTitle") + ".\n" + ex.ToString(), (string)_resManager.GetResource("CrimeAnalyst", "ShortTitle"));
			}
		}

		/// <summary>
		/// Adjusts controls to the layer named in combo. A layer whose class is an event source has
		/// Add-to-layer unchecked and disabled. The selection checkbox is enabled only when the
		/// class supports selection and at least one feature is selected, and its caption then
		/// shows the selected count.
		/// </summary>
		private void EnableLayerSelection(ref ComboBox combo, ref CheckBox checkBox)
		{
			ILayer layer;
			IFeatureSelection featSel;
			ITableCapabilities layerTabCaps;
			IFeatureLayer featLyr;

			try
			{
				if (combo.Text != "")
				{
					layer = CAUtility.ReturnLayerFromMap(combo.Text, ref m_app);

					featLyr = (IFeatureLayer) layer;
					layerTabCaps = (ITableCapabilities) featLyr.FeatureClass;

					// Event layers cannot have writable attribute links
					if (featLyr.FeatureClass is IEventSource)
					{
						this.chkAddToLayer.Checked = false;
						this.chkAddToLayer.Enabled = false;
					}
					else
						this.chkAddToLayer.Enabled = true;

					if (layerTabCaps.CanSelect)
					{
						featSel = (IFeatureSelection) layer;
						int numSelected = featSel.SelectionSet.Count;
						checkBox.Text = (string) _resManager.GetResource(c_resources, "UseSelected") + " (" + numSelected + " " + (string) _resManager.GetResource("CrimeAnalyst", "DataClock_UseSelected2") + ")";
						if (numSelected > 0)
							checkBox.Enabled = true;
						else
							checkBox.Enabled = false;
					}
					else
					{
						checkBox.Text = (string) _resManager.GetResource(c_resources, "UseSelected");
						checkBox.Enabled = false;
					}
				}
				else
				{
					checkBox.Text = (string) _resManager.GetResource(c_resources, "UseSelected");
					checkBox.Enabled = false;
				}
			}
			catch (Exception ex)
			{
				MessageBox.Show((string)_resManager.GetResource("CrimeAnalyst", "ErrorMessage") + @" " + (string)_resManager.GetResource("CrimeAnalyst", "ShortTitle") + ".\n" + ex.ToString(), (string)_resManager.GetResource("CrimeAnalyst", "ShortTitle"));
			}
			finally
			{
				layer = null;
				featSel = null;
				layerTabCaps = null;
				featLyr = null;
			}
		}
	
		/// <summary>
		/// Displays the help page for the window, or clears it
		/// </summary>
		/// <param name="show">A boolean indicating whether to show or clear the help</param>
		private void ShowHelp(bool show)
		{
			// Navigate takes its optional arguments by reference, so one null object is passed for
			// all four; an empty URL is used to clear the page.
			object flags = null;

			if (show)
			{
				axWebBrowser.Navigate(CAUtility.GetPanelHelpPage(c_resources), ref flags,
					ref flags, ref flags, ref flags);
			}
			else
			{
				axWebBrowser.Navigate("", ref flags,
					ref flags, ref flags, ref flags);
			}
		}

		/// <summary>
		/// Runs after the constructor. It records the starting form size for the help toggle, then
		/// restores the previous run's choices, but only when m_seqDefaults carries a layer name.
		/// </summary>
		private void frmCASequence_Load(object sender, EventArgs e)
		{
			ArrayList defaultLayers;

			// Store the original width/height values for the show/hideDQhelp function
			m_formSizeHeight = Height;
			m_formSizeWidth = Width;

			// Now set values to any stored defaults
			// Layer
			defaultLayers = m_AppSettings.DefaultLayers;
			// The stored layer is tried before the configured default layers. Choosing the layer
			// refills the field lists through cboLayer_SelectedIndexChanged, so the stored date,
			// time and group values are applied only after it.
			if (m_seqDefaults.layer != null)
				defaultLayers.Insert(0, m_seqDefaults.layer);
			CAUtility.SetDefaultComboSelection(ref cboLayer, defaultLayers);
			if (m_seqDefaults.layer != null)
			{
				if (m_seqDefaults.dateFormatStamp)
					this.radDateStamp.Checked = true;
				else
					this.radSeparate.Checked = true;
				// Date field
				ArrayList defaultFromFields = m_AppSettings.DefaultFromDateFields;
				defaultFromFields.Insert(0, m_seqDefaults.date);
				CAUtility.SetDefaultComboSelection(ref cboDateFld, defaultFromFields);
				// Time field
				ArrayList defaultFromTimes = m_AppSettings.DefaultFromTimeFields;
				defaultFromTimes.Insert(0, m_seqDefaults.time);
				CAUtility.SetDefaultComboSelection(ref cboTimeFld, defaultFromTimes);
				// Group
				cboGroupFld.Text = m_seqDefaults.group;
				chkAddToLayer.Checked = m_seqDefaults.addSequence;
				chkOutFC.Checked = m_seqDefaults.createLinkLines;
				byte index = m_seqDefaults.fields;
				switch (index)
				{
					case 1:
						this.radKeepFrom.Checked = true;
						break;
					case 2:
						this.radKeepTo.Checked = true;
						break;
					case 3:
						this.radKeepAll.Checked = true;
						break;
					default:
						this.radKeepNone.Checked = true;
						break;
				}
				// A stored routing choice is honoured only when a network was found in the
				// constructor; otherwise straight lines are forced.
				if (!this.radRouteLength.Enabled)
					this.radStraightLines.Checked = true;
				else
				{
					switch (m_seqDefaults.routing)
					{
						case 2:
							this.radRouteLength.Checked = true;
							break;
						case 3:
							this.radRouteTime.Checked = true;
							break;
						default:
							this.radStraightLines.Checked = true;
							break;
					}
				}
			}
		}

		/// <summary>
		/// Performs the whole run and returns true only when it completed. On a cancel, or when
		/// sorting or writing a line fails, it aborts any open edit operation and deletes the
		/// partly written output class through CleanUpAfterError before returning false.
		/// </summary>
		private bool InvokeSequence()
		{
			IFeatureLayer featLayer;
			ITableFields tabFields;
			IGeoFeatureLayer geoFLayer = null;
			ISelectionSet selSet = null;
			IMouseCursor cursor = new MouseCursorClass();
			IDisplayTable dispTable;
			IFeatureClass featCIn;
			IFeatureClass featCOut = null;
			IGeoDataset geoDataset = null;
			IEnvelope domainEnv = null;
			IQueryFilter qFilter = null;
			ITable tableFrom;
			IFeature sqlFeat;
			IMxDocument mxDoc;
			IActiveView activeView;
			IFeatureCursor insertFCursor = null;
			IFeatureBuffer featureBuff = null;
			IGroupLayer groupSeqLayer = null;
			IFeatureLayer seqFeatLayer = null;
			IGeoFeatureLayer tempGeoFLayer = null;
			IFeatureLayerDefinition featLayerDef = null;
			SMRouter smRouter = null;
			INetworkDataset network;
			ArrayList crimeGrp = null;
			DateFieldTypes dateTypes;
			ISpatialReference featCInSR; //Spatial Reference of feature class in the input layer
			ISpatialReference featCOutSR = null; //Spatial Reference of feature class in the output layer
			CAProjectionEngWrapper projWrapper = null;
			IFeatureClass qryTabFeatClass = null;
			IRelQueryTable relQueryTable;
			IDatasetEdit dsEdit = null;
			IWorkspaceEdit2 wsEdit = null;
			ITable table;

			int[] sortedOIDs;
			// Output field indexes stay -1 when the matching field is not created, e.g. lengthInd
			// for routed lines; toOrderInd is the CrimeOrder index in the class the order values
			// are written to.
			int lengthInd, orderInd, routeDisInd, routeTimeInd, toOrderInd;

			// Indexing fields for insertion into feature class
			lengthInd = -1; orderInd = -1; routeDisInd = -1; routeTimeInd = -1;
			// Indexing field for the sequence order in the source layer
			toOrderInd = -1;
			// showAnno turns false once a non-string group field is used, and it is passed to
			// AddSequenceLayer in its fieldType position, which feeds set_FieldType of the
			// unique-value renderer.
			bool showAnno = true;
			int groupInd = -1;

			try
			{
				mxDoc = (IMxDocument)m_app.Document;
				activeView = mxDoc.ActiveView;

				// Create progress dialog
				m_progDlg = new CAProgressDialog((string)_resManager.GetResource("CrimeAnalyst", "ShortTitle"), 1000, this);
				m_progDlg.UpdateProgressBarMessage((string)_resManager.GetResource(c_resources, "Prog_Initialising"), false);

				// Get feature layer
				featLayer = (IFeatureLayer) CAUtility.ReturnLayerFromMap(cboLayer.Text, ref m_app);
				tabFields = (ITableFields) featLayer;

				// Get spatial reference for input geographic data
				if (featLayer is IGeoFeatureLayer)
				{
					geoFLayer = (IGeoFeatureLayer) featLayer;
					featCIn = geoFLayer.DisplayFeatureClass;
				}
				else
				{
					featCIn = featLayer.FeatureClass;
				}
				dispTable = (IDisplayTable) featLayer;
				// The input spatial reference comes from the display table, so straight lines can
				// be projected from it to the output reference in CreateJourneyFeature.
				featCInSR = ((IGeoDataset)dispTable).SpatialReference;

				// Get feature selection set
				if (this.chkSelection.Enabled && this.chkSelection.Checked)
				{
					try
					{
						selSet = dispTable.DisplaySelectionSet; 
					}
					catch (System.Runtime.InteropServices.COMException)
					{
						selSet = null;
					}

					// More than 200 rows to sequence, counting the selected rows or all rows, asks
					// for confirmation, and Cancel ends the run before any data is changed.
					if (selSet.Count > 200)
					{
						if (MessageBox.Show((string)_resManager.GetResource(c_resources, "VerifyMessage"), (string)_resManager.GetResource("CrimeAnalyst", "ShortTitle"), MessageBoxButtons.OKCancel, MessageBoxIcon.Question) == DialogResult.Cancel)
							return false;
					}
				}
				else
				{
					if (CAUtility.GetRowCount((object)featLayer, null) > 200)
					{
						if (MessageBox.Show((string)_resManager.GetResource(c_resources, "VerifyMessage"), (string)_resManager.GetResource("CrimeAnalyst", "ShortTitle"), MessageBoxButtons.OKCancel, MessageBoxIcon.Question) == DialogResult.Cancel)
							return false;
					}
				}

				// Display animated cursor
				cursor.SetCursor(2);

				// Add sequence field to table for linking, if layer used is not an event layer, but only if editing enabled
				// Keep track of which table is used as this is required by the attribute link layers need to be writable
				if (chkAddToLayer.Checked)
				{
					// AddOrderField adds CrimeOrder to the table when it is missing and returns
					// its index; -1 means the field could not be added, and the run stops.
					toOrderInd = AddOrderField(dispTable.DisplayTable, tabFields);	// First add to a non-relquerytable for fields etc.
					if (toOrderInd == -1)
						return false;
					table = dispTable.DisplayTable; // Default value of table is layer's display table for shapefile or normal layer
					if (table is IRelQueryTable)
					{
						// For a writable attribute link layer, the source table must be writable.
						relQueryTable = (IRelQueryTable) table;
						table = relQueryTable.SourceTable;
					}
					// Now check if table can be edited without an edit session
					dsEdit = (IDatasetEdit)table;
					// Writing is allowed when the table can be edited outside an edit session or
					// an edit session is already open on it; otherwise the user is told and
					// nothing is written.
					if (!CADataUtility.CanEditWOEditSession(table) && !dsEdit.IsBeingEdited())
					{
						cursor.SetCursor(0);
						MessageBox.Show((string)_resManager.GetResource("CrimeAnalyst", "EditError"), (string)_resManager.GetResource("CrimeAnalyst", "ShortTitle"));
						return false;
					}
					// For a joined layer the order values are written to the join's source feature
					// class, so the CrimeOrder index is looked up again in that class, where its
					// position can differ from the joined field list.
					if (featCIn is IRelQueryTable)
					{
						relQueryTable = (IRelQueryTable)featCIn;
						qryTabFeatClass = (IFeatureClass)relQueryTable.SourceTable;
						toOrderInd = qryTabFeatClass.FindField(c_orderField);
					}
					else
					{
						qryTabFeatClass = featCIn;
					}
				}

				// Create output feature class if required
				if (chkOutFC.Checked)
				{
					if (!radStraightLines.Checked)
					{
						// Routing needs the first network found in the map to be built. SMRouter
						// is then created with the network's browse name, the highway priority
						// setting and the length or drive-time route type.
						network = SMRouter.ReturnFirstSDCLayer(ref m_app);
						if (network.State != esriNetworkDatasetState.esriNDSStateBuilt)
						{
							MessageBox.Show((string)_resManager.GetResource(c_resources, "ErrorNetworkBuilt"), (string)_resManager.GetResource("CrimeAnalyst", "ShortTitle"));
							return false;
						}
						string networkName = SMRouter.GetSDCBrowseName(ref network);
						if (radRouteLength.Checked)
							smRouter = new SMRouter(networkName, m_AppSettings.HighwayPriority, SMRouter.RouteType.Node_To_Node_Length);
						else
							smRouter = new SMRouter(networkName, m_AppSettings.HighwayPriority, SMRouter.RouteType.Node_To_Node_Drive_Time);
					}

					// Create output feature class with various user defined fields
					featCOut = CreateOutFeatureClass(10000.0, featCIn, tabFields, radStraightLines.Checked, !radStraightLines.Checked,
						out lengthInd, out orderInd, out routeDisInd, out routeTimeInd);

					// CreateOutFeatureClass is given a spatial index grid size of 10000.0 and
					// exactly one of the straight-line or routing field sets; a null result, from
					// failure or cancel, ends the run.
					if (featCOut == null)
						return false;

					// Get extent for checking feature geometry: spatial bounds of feature class
					geoDataset = (IGeoDataset) featCOut;
					// The output reference's domain becomes an envelope that InsertJourneyIntoFC
					// tests each line against; for a non-projected output, a projection wrapper is
					// also created so line lengths can be measured through it.
					featCOutSR = geoDataset.SpatialReference;

					// Create projection wrapper for measuring features, but only if output CS is geographic
					if (!(featCOutSR is IProjectedCoordinateSystem))
						projWrapper = new CAProjectionEngWrapper(featCOutSR);

					domainEnv = new EnvelopeClass();
					geoDataset.SpatialReference.GetDomain(out double dMinX, out double dMaxX, out double dMinY, out double dMaxY);
 					domainEnv.PutCoords(dMinX, dMinY, dMaxX, dMaxY);

					// Open insert cursor for later use
					insertFCursor = featCOut.Insert(true);
					// One buffered insert cursor and one reused feature buffer serve the whole
					// run; the cursor is flushed before the layer is added, or by
					// CleanUpAfterError when the run is abandoned.
					featureBuff = featCOut.CreateFeatureBuffer();
				}

				// Resolves the date and time field indexes once; GetSortedOidList then reads them
				// for every row.
				GetFieldIndexes(tabFields, out DateFieldIndexes dateFieldIndexes, out dateTypes);

				// With a group field, points are sequenced separately within each distinct group
				// value: each group gets its own sorted list, orders restart at 1, and lines only
				// join points of the same group.
				if (cboGroupFld.Text != (string)_resManager.GetResource(c_resources, "GroupNone"))
				{
					// Get unique values of group, ascending order
					m_progDlg.UpdateProgressBarMessage((string)_resManager.GetResource(c_resources, "Prog_Unique"), false);
					// CheckCancel returning false means the user cancelled; the output class
					// already exists at this point, so it is deleted again.
					if (!m_progDlg.CheckCancel())
					{
						if (chkOutFC.Checked)
						{
							CleanUpAfterError(insertFCursor, featCOut);
						}
						cursor.SetCursor(0);
						return false;
					}
					groupInd = CAUtility.FindFieldByAlias(tabFields, cboGroupFld.Text);
					System.Windows.Forms.Form ownerForm = this;
					if (chkSelection.Enabled && chkSelection.Checked)
					{
						// Unique group values come from the selected rows only when the selection
						// is in use, otherwise from the whole display table.
						crimeGrp = CADataUtility.GetUniqueValues(0, false, ref selSet, groupInd, ref ownerForm);
					}
					else
					{
						tableFrom = dispTable.DisplayTable;
						crimeGrp = CADataUtility.GetUniqueValues(0, false, ref tableFrom, groupInd, ref ownerForm);
					}

					qFilter = new QueryFilterClass();
					if (chkAddToLayer.Checked)
						if (dsEdit.IsBeingEdited())
						{
							// An edit operation is opened only when an edit session is already
							// running on the dataset, so all order writes can be committed or
							// aborted as one step; outside a session the Store calls below write
							// directly.
							wsEdit = (IWorkspaceEdit2) (((IDataset)dsEdit).Workspace);
							if (dsEdit.IsBeingEdited() && !wsEdit.IsInEditOperation)
								wsEdit.StartEditOperation();
						}
					int groupNum = 1;
					// The progress range counts groups here, while the message shows the current
					// group number and the total.
					m_progDlg.ProgressorMaxRange = crimeGrp.Count;

					foreach (string group in crimeGrp)
					{
						m_progDlg.UpdateProgressBarMessage((string)_resManager.GetResource(c_resources, "Prog_Step1") + " " + (groupNum) + " " + (string) _resManager.GetResource(c_resources, "Prog_Step2") + " " + crimeGrp.Count + ")", false);

						// Insert values into group
						if (tabFields.get_Field(groupInd).Type == esriFieldType.esriFieldTypeString)
						{
							// String group values are quoted with any apostrophe doubled, so a
							// value A'B gives the clause field = 'A''B', and a null value is
							// compared with the empty string. Other field types are compared
							// unquoted.
							qFilter.WhereClause = cboGroupFld.Text + " = '" + (group == null ? "" : group.Replace("'", "''")) + @"'";
						}
						else
						{
							qFilter.WhereClause = cboGroupFld.Text + @" = " + group;
							showAnno = false;
						}

						// Not ArcMap dependent so loops can be sped up by avoiding using selection set (in current instance selSet) to insert boundary
						sortedOIDs = (int[]) GetSortedOidList(ref dispTable, ref selSet, dateTypes, dateFieldIndexes, qFilter);
						
						// A null list means GetSortedOidList failed or was cancelled; an empty
						// list for a group simply writes nothing for that group.
						if (sortedOIDs == null)
						{
							if (chkAddToLayer.Checked)
								if (dsEdit.IsBeingEdited())
									wsEdit.AbortEditOperation();
							if (chkOutFC.Checked)
							{
								CleanUpAfterError(insertFCursor, featCOut);
							}
							cursor.SetCursor(0);
							return false;
						}

						// Not ArcMap dependent so loops can be sped up by avoiding using selection/ search cursor
						for (int i = 0; i <= sortedOIDs.Length - 1; i++)
						{
							// Check for user cancel
							if (!m_progDlg.CheckCancel())
							{
								if (chkAddToLayer.Checked)
									if (dsEdit.IsBeingEdited())
										wsEdit.AbortEditOperation();
								if (chkOutFC.Checked)
								{
									CleanUpAfterError(insertFCursor, featCOut);
								}
								cursor.SetCursor(0);
								return false;
							}
							m_progDlg.UpdateProgressBarMessage((string)_resManager.GetResource(c_resources, "Prog_Processing"), false);

							// Determine links between points
							if (chkOutFC.Checked && i != sortedOIDs.Length - 1
							&& !InsertJourneyIntoFC(sortedOIDs[i], sortedOIDs[i + 1], ref featCIn, ref featCOut,
							ref domainEnv, ref featureBuff, ref insertFCursor, lengthInd, (i + 1), orderInd,
							routeDisInd, routeTimeInd, ref smRouter, featCInSR, featCOutSR, projWrapper))
							{
								if (chkAddToLayer.Checked)
									if (dsEdit.IsBeingEdited())
										wsEdit.AbortEditOperation();
								if (chkOutFC.Checked)
								{
									CleanUpAfterError(insertFCursor, featCOut);
								}
								return false;
							}

							// Add order values to table
							if (chkAddToLayer.Checked)
							{
								// Order values are written through GetFeature and Store on the
								// writable source class, keyed by the OID read from the display
								// table, which relies on both sharing object IDs.
								sqlFeat = qryTabFeatClass.GetFeature(sortedOIDs[i]);
								sqlFeat.set_Value(toOrderInd, i + 1);
								sqlFeat.Store();
							}
						}

						groupNum ++;
					}
					// Commits the edit operation covering the order values of every group.
					if (chkAddToLayer.Checked)
						if (dsEdit.IsBeingEdited())
							wsEdit.StopEditOperation();
				}
				else
				{
					// Query and sort on date-time
					sortedOIDs = (int[]) GetSortedOidList(ref dispTable, ref selSet, dateTypes, dateFieldIndexes, qFilter);
	
					if (sortedOIDs == null)
					{
						if (chkOutFC.Checked)
						{
							CleanUpAfterError(insertFCursor, featCOut);
						}
						cursor.SetCursor(0);
						return false;
					}
					// No row had a usable date, so the user is told and the empty output class is
					// deleted.
					if (sortedOIDs.GetLength(0) <= 0) 
					{
						cursor.SetCursor(0);
						MessageBox.Show((string)_resManager.GetResource(c_resources, "NoMatchingDates"), (string)_resManager.GetResource("CrimeAnalyst", "ShortTitle"));
						if (chkOutFC.Checked)
						{
							CleanUpAfterError(insertFCursor, featCOut);
						}
						return false;
					}
					// Without groups, the progress range is the number of points.
					m_progDlg.ProgressorMaxRange = sortedOIDs.Length;
					if (chkAddToLayer.Checked)
						if (dsEdit.IsBeingEdited())
						{
							wsEdit = (IWorkspaceEdit2) (((IDataset)dsEdit).Workspace);
							if (dsEdit.IsBeingEdited() && !wsEdit.IsInEditOperation)
								wsEdit.StartEditOperation();
						}

					for (int i = 0; i <= sortedOIDs.Length - 1; i++)
					{
						// Check for user cancel
						if (!m_progDlg.CheckCancel())
						{
							if (chkAddToLayer.Checked)
								if (dsEdit.IsBeingEdited())
									wsEdit.AbortEditOperation();
							if (chkOutFC.Checked)
							{
								CleanUpAfterError(insertFCursor, featCOut);
							}
							cursor.SetCursor(0);
							return false;
						}
						m_progDlg.UpdateProgressBarMessage((string)_resManager.GetResource(c_resources, "Prog_Processing"), false);

						// Determine links between points
						if (chkOutFC.Checked && i != sortedOIDs.Length - 1
						&& !InsertJourneyIntoFC(sortedOIDs[i], sortedOIDs[i + 1], ref featCIn, ref featCOut,
						ref domainEnv, ref featureBuff, ref insertFCursor, lengthInd, (i + 1), orderInd,
						routeDisInd, routeTimeInd, ref smRouter, featCInSR, featCOutSR, projWrapper))
						{
							if (chkAddToLayer.Checked)
								if (dsEdit.IsBeingEdited())
									wsEdit.AbortEditOperation();
							if (chkOutFC.Checked)
							{
								CleanUpAfterError(insertFCursor, featCOut);
							}
							cursor.SetCursor(0);
							return false;
						}

						// Add order values to table
						if (chkAddToLayer.Checked)
						{
							sqlFeat = qryTabFeatClass.GetFeature(sortedOIDs[i]);
							sqlFeat.set_Value(toOrderInd, i + 1);
							sqlFeat.Store();
						}
					}
					if (chkAddToLayer.Checked)
						if (dsEdit.IsBeingEdited())
							wsEdit.StopEditOperation();
				}

				// Display message indicating progress
				m_progDlg.UpdateProgressBarMessage((string)_resManager.GetResource(c_resources, "Prog_Finishing"), false);

				// Create groupLayer, in this order FC > group > label > component > log
				if (chkOutFC.Checked & chkAddToLayer.Checked)
				{
					// A group layer is created only when both outputs are requested, so the line
					// layer and the order-labelled copy of the input appear together under one map
					// entry.
					groupSeqLayer = new GroupLayerClass();
					groupSeqLayer.Expanded = true;
					groupSeqLayer.Name = (string)_resManager.GetResource(c_resources, "GroupLayerName");
				}

				// Create output layer/table and add to map
				if (chkOutFC.Checked)
				{
					// Flush insert cursor
					insertFCursor.Flush();
					// For a layer that is not an IGeoFeatureLayer, the line layer is always
					// labelled; otherwise it is labelled only when the order is not also written
					// back to the input, in which case the copied input layer carries the labels.
					if (geoFLayer == null)
						AddSequenceLayer(ref featCOut, groupInd, crimeGrp, showAnno, true, groupSeqLayer);
					else
						AddSequenceLayer(ref featCOut, groupInd, crimeGrp, showAnno, !chkAddToLayer.Checked, groupSeqLayer);
				}

				// This section should only be entered if input layer is layer, not table - required as attribute link requires a
				// feature class underpinning and table itself does not seem to have all the methods (e.g. on fields)
				if (chkAddToLayer.Checked && (geoFLayer != null))
				{
					// With a selection in use, the labelled copy is a selection layer of just the
					// sequenced features; otherwise the input layer is deep-cloned, renamed, and
					// pointed at the base feature class of the geo layer.
					if (chkSelection.Enabled && chkSelection.Checked)
					{
						featLayerDef = (IFeatureLayerDefinition) featLayer;
						seqFeatLayer = featLayerDef.CreateSelectionLayer((string)_resManager.GetResource(c_resources, "SequenceOrder") + @" " + featLayer.Name, true, "", "");
					}
					else
					{
						seqFeatLayer = (IFeatureLayer) CAUtility.DeepClone(featLayer);
						seqFeatLayer.Name = (string)_resManager.GetResource(c_resources, "SequenceOrder") + @" " + featLayer.Name;
						seqFeatLayer.FeatureClass = geoFLayer.FeatureClass;
					}

					tempGeoFLayer = (IGeoFeatureLayer) seqFeatLayer;
					SetUpLabeling(tempGeoFLayer, true);
					// Label the layer with the sequence order
					tempGeoFLayer.DisplayField = c_orderField;
					tempGeoFLayer.DisplayAnnotation = true;

					// Without a group layer, the labelled copy goes straight into the focus map.
					if (groupSeqLayer == null)
						activeView.FocusMap.AddLayer(seqFeatLayer);
					else
						groupSeqLayer.Add(seqFeatLayer);
				}

				// Add group layer (containing label, output layer
				if ((groupSeqLayer != null))
				{
					activeView.FocusMap.AddLayer(groupSeqLayer);
				}

				// Refresh active window
				activeView.Refresh();
				mxDoc.UpdateContents();

				return true;
			}
			catch (Exception ex)
			{
				// Errors end here, including the out-of-bounds exception rethrown by
				// InsertJourneyIntoFC; an edit operation still open is aborted before the message
				// is shown.
				if (chkAddToLayer.Checked)
					if (dsEdit != null && dsEdit.IsBeingEdited() && wsEdit != null && wsEdit.IsInEditOperation)
						wsEdit.AbortEditOperation();
				cursor.SetCursor(0);
				MessageBox.Show((string)_resManager.GetResource("CrimeAnalyst", "ErrorMessage") + @" " + (string)_resManager.GetResource("CrimeAnalyst", "ShortTitle") + ".\n" + ex.ToString(), (string)_resManager.GetResource("CrimeAnalyst", "ShortTitle"));
				return false;
			}
			finally
			{
				// Runs on every exit, including the early returns: it sends the final Finished
				// message to the progress dialog, drops it, restores the cursor and releases the
				// COM objects for the output class, its insert cursor and its buffer.
				m_progDlg.UpdateProgressBarMessage((string)_resManager.GetResource(c_resources, "Finished"), true);
				// Clean up and release resources
				m_progDlg = null;
				cursor.SetCursor(0);
				// Release objects
				object[] releaseObjects = new object[] 
						{geoDataset, featCOut, insertFCursor, featureBuff};
				CAUtility.ReleaseComObjects(releaseObjects);
				featLayer = null;
				tabFields = null;
				geoFLayer = null;
				selSet = null;
				cursor = null;
				dispTable = null;
				featCIn = null;
				featCOut = null;
				geoDataset = null;
				domainEnv = null;
				qFilter = null;
				tableFrom = null;
				sqlFeat = null;
				mxDoc = null;
				activeView = null;
				insertFCursor = null;
				featureBuff = null;
				groupSeqLayer = null;
				seqFeatLayer = null;
				tempGeoFLayer = null;
				featLayerDef = null;
				smRouter = null;
				network = null;
				wsEdit = null;
				dsEdit = null;
			}
		}

		/// <summary>
		/// Flushes and releases the insert cursor, then deletes the output class named m_outName
		/// from its workspace and feature dataset. Both are read from the class before it is
		/// released, because its COM object cannot be used afterwards.
		/// </summary>
		private void CleanUpAfterError(IFeatureCursor insertFCursor, IFeatureClass outSequenceFC)
		{
			// Flush cursor
			if (insertFCursor != null)
			{
				insertFCursor.Flush();
				System.Runtime.InteropServices.Marshal.ReleaseComObject(insertFCursor);
			}

			// Get workspace
			IWorkspace workSpace;
			IDataset fcDataset = (IDataset)outSequenceFC;
			IDataset featDataset = outSequenceFC.FeatureDataset;

			workSpace = fcDataset.Workspace;
			System.Runtime.InteropServices.Marshal.ReleaseComObject(fcDataset);
			System.Runtime.InteropServices.Marshal.ReleaseComObject(outSequenceFC);
			// Delete featureclass
			CAUtility.DeleteFC(ref workSpace, m_outName, ref featDataset);
			workSpace = null;
			fcDataset = null;
			featDataset = null;
		}

		/// <summary>
		/// Builds one line from the from-point to the to-point, fills its attributes and inserts it
		/// through the shared buffer and cursor. A straight line is made when smRouter is null,
		/// otherwise a network route. It returns false after showing an error, and throws
		/// ApplicationException when the line leaves the output domain.
		/// </summary>
		private bool InsertJourneyIntoFC(int fromOID, int toOID, ref IFeatureClass inFeatureClass, ref IFeatureClass outSequenceFC, 
			ref IEnvelope domainEnv, ref IFeatureBuffer featureBuff, ref IFeatureCursor insertFCursor,
			int lengthInd, int orderNum, int orderInd, int routeDisInd, int routeTimeInd,
			ref SMRouter smRouter, ISpatialReference inSR, ISpatialReference outSR, CAProjectionEngWrapper projWrapper)
		{
			IFeature featureFrom;
			IFeature featureTo;
			IPoint pointFrom;
			IPoint pointTo;
			IPolyline polyline;
			IRelationalOperator relOperator;
			DateTime datTempCalc = System.DateTime.Now;
			int sourceInd;
			int bufferInd;

			try
			{
				// Get source and target features
				featureFrom = inFeatureClass.GetFeature(fromOID);
				pointFrom = (IPoint)featureFrom.ShapeCopy;
				featureTo = inFeatureClass.GetFeature(toOID);
				pointTo = (IPoint)featureTo.ShapeCopy;

				// Create line feature
				if (smRouter == null)
					polyline = CreateJourneyFeature(pointFrom, pointTo, inSR, outSR);
				else
				{
					// A failed route comes back as null and is replaced by an empty polyline, so
					// the pair still gets a record, marked below with Route_Dis -1 and an empty
					// Route_Time.
					polyline = CreateJourneyFeature(pointFrom, pointTo, inSR, outSR, ref smRouter, out datTempCalc);
					if (polyline == null)
						polyline = new PolylineClass();
				}

				// Check feature is within domain limits
				relOperator = (IRelationalOperator)domainEnv;
				// Empty lines skip the domain test; any other line must lie inside the domain
				// envelope of the output spatial reference, otherwise the message is shown and the
				// run is aborted.
				if (!polyline.IsEmpty && !relOperator.Contains(polyline))
				{
					MessageBox.Show((string)_resManager.GetResource(c_resources, "OutOfBounds1") + "\n" + (string)_resManager.GetResource(c_resources, "OutOfBounds2"), (string)_resManager.GetResource("CrimeAnalyst", "ShortTitle"));
					throw (new ApplicationException());
				}
				else
				{
					featureBuff.Shape = polyline;

					// Populate mapped fields
					for (int i = 0; i <= m_FieldMappings.Count - 1; i++)
					{
						FieldMapping template;
						template = (FieldMapping) m_FieldMappings[i];
						// firstFC selects whether the value comes from the from-feature or the
						// to-feature. For shapefile output, the target name is cut to 10
						// characters to match the shapefile field name limit, e.g. F_Offence_Type
						// is looked up as F_Offence_.
						if (template.firstFC)
						{
							sourceInd = featureFrom.Fields.FindField(template.fromField);
							if (template.toField.Length > 10 & m_DBType == CAUtility.CADataTypes.Shapefile)
								bufferInd = featureBuff.Fields.FindField(template.toField.Substring(0,10));
							else
								bufferInd = featureBuff.Fields.FindField(template.toField);
							featureBuff.set_Value(bufferInd, featureFrom.get_Value(sourceInd));
						}
						else
						{
							sourceInd = featureTo.Fields.FindField(template.fromField);
							if (template.toField.Length > 10 & m_DBType == CAUtility.CADataTypes.Shapefile)
								bufferInd = featureBuff.Fields.FindField(template.toField.Substring(0,10));
							else
								bufferInd = featureBuff.Fields.FindField(template.toField);
							featureBuff.set_Value(bufferInd, featureTo.get_Value(sourceInd));
						}
					}
				}

				if (smRouter == null)
				{
					double distance;
					// Geographic outputs are measured through the projection wrapper, projected
					// ones by the polyline's own length in map units.
					if (!(polyline.SpatialReference is IProjectedCoordinateSystem))
						distance = CAUtility.CalculateGeographicDistance(polyline, projWrapper);
					else
						distance = polyline.Length;
					featureBuff.set_Value(lengthInd, distance);
				}
				else
				{
					if (polyline.IsEmpty)
					{
						featureBuff.set_Value(routeDisInd, -1);
						featureBuff.set_Value(routeTimeInd, "");
					}
					else
					{
						// Output must be in a ProjectedCoordinateSystem so if CS indicated as not being projected, transform
						double distance;
						if (!(polyline.SpatialReference is IProjectedCoordinateSystem))
							distance = CAUtility.CalculateGeographicDistance(polyline, projWrapper);
						else
							distance = polyline.Length;
						featureBuff.set_Value(routeDisInd, distance);
						// The router reports travel time as a DateTime whose time-of-day part is
						// the duration; subtracting its date leaves that duration, e.g. a time
						// part of 00:12:30 is stored as the text 00:12:30 in the 15-character
						// Route_Time field.
						TimeSpan timeSpan = (DateTime) datTempCalc - datTempCalc.Date;
						featureBuff.set_Value(routeTimeInd, timeSpan.ToString());
					}
				}
				// The order value is the line's position in its sequence, passed by the caller as
				// i + 1.
				featureBuff.set_Value(orderInd, orderNum);
				insertFCursor.InsertFeature(featureBuff);

				return true;
			}
			catch (ApplicationException)
			{
				// Out-of-bounds is rethrown instead of being reported here, so the general handler
				// below does not show a second message for it.
				throw (new ApplicationException());
			}
			catch (Exception ex)
			{
				MessageBox.Show((string)_resManager.GetResource("CrimeAnalyst", "ErrorMessage") + @" " + (string)_resManager.GetResource("CrimeAnalyst", "ShortTitle") + ".\n" + ex.ToString(), (string)_resManager.GetResource("CrimeAnalyst", "ShortTitle"));
				return false;
			}
			finally
			{
				featureFrom = null;
				featureTo = null;
				pointFrom = null;
				pointTo = null;
				relOperator = null;
			}
		}

		/// <summary>
		/// Create a journey feature
		/// </summary>
		/// <param name="fromPoint">Feature to use as start of line</param>
		/// <param name="toPoint">Feature to use as end of line</param>
		/// <returns null on error, otherwise a polyline feature</returns>
		[Obsolete("Use CreateJourneyFeature() with Spatial references")]
		private IPolyline CreateJourneyFeature(IPoint fromPoint, IPoint toPoint, ref SMRouter smRouter, out DateTime totalTime)
		{
			totalTime = System.DateTime.Now;
			IPolyline lineFeature;
			try
			{
				// This overload returns the router's line as it comes, without checking for equal
				// points and without projecting to the output reference.
				lineFeature = smRouter.FindRoute(fromPoint, toPoint, out totalTime);
				return lineFeature;
			}
			catch (Exception ex)
			{
				MessageBox.Show((string)_resManager.GetResource("CrimeAnalyst", "ErrorMessage") + @" " + (string)_resManager.GetResource("CrimeAnalyst", "ShortTitle") + ".\n" + ex.ToString(), (string)_resManager.GetResource("CrimeAnalyst", "ShortTitle"));
				return null;
			}
			finally
			{
				lineFeature = null;
				fromPoint = null;
				toPoint = null;
			}
		}

		/// <summary>
		/// Create a journey feature
		/// </summary>
		/// <param name="fromPoint">Feature to use as start of line</param>
		/// <param name="toPoint">Feature to use as end of line</param>
		/// <returns null on error, otherwise a polyline feature</returns>
		private IPolyline CreateJourneyFeature(IPoint fromPoint, IPoint toPoint, ISpatialReference inSR, ISpatialReference outSR, ref SMRouter smRouter, out DateTime totalTime)
		{
			totalTime = System.DateTime.Now;
			IPolyline lineFeature;
			try
			{
				// Identical or empty points give an empty line without calling the router. A route
				// is projected to the output reference only when its reference is a different
				// object, because the comparison is by reference.
				if (fromPoint.Compare(toPoint) == 0 || fromPoint.IsEmpty || toPoint.IsEmpty)
				{
					lineFeature = new PolylineClass();
					lineFeature.SetEmpty();
				}
				else
				{
					// Only manipulate SR if nec (creates both to and from points run through transformation matrix in order to transform)
					lineFeature = smRouter.FindRoute(fromPoint, toPoint, out totalTime);
					if (lineFeature != null && lineFeature.SpatialReference != outSR)
						lineFeature.Project(outSR);
				}
				return lineFeature;
			}
			catch (Exception ex)
			{
				MessageBox.Show((string)_resManager.GetResource("CrimeAnalyst", "ErrorMessage") + @" " + (string)_resManager.GetResource("CrimeAnalyst", "ShortTitle") + ".\n" + ex.ToString(), (string)_resManager.GetResource("CrimeAnalyst", "ShortTitle"));
				return null;
			}
			finally
			{
				lineFeature = null;
				fromPoint = null;
				toPoint = null;
			}
		}

		/// <summary>
		/// Create a journey feature
		/// </summary>
		/// <param name="fromPoint">Feature to use as start of line</param>
		/// <param name="toPoint">Feature to use as end of line</param>
		/// <returns null on error, otherwise a polyline feature</returns>
		[Obsolete("Use CreateJourneyFeature() with Spatial references")]
		private IPolyline CreateJourneyFeature(IPoint fromPoint, IPoint toPoint)
		{
			IPolyline lineFeature;
			try
			{
				lineFeature = new PolylineClass();

				// Same straight-line construction as the overload below, but with no spatial
				// reference set or projection.
				if (fromPoint.Compare(toPoint) == 0 || fromPoint.IsEmpty || toPoint.IsEmpty)
				{
					lineFeature.SetEmpty();
				}
				else
				{
					lineFeature.FromPoint = fromPoint;
					lineFeature.ToPoint = toPoint;
				}
				return lineFeature;
			}
			catch (Exception ex)
			{
				MessageBox.Show((string)_resManager.GetResource("CrimeAnalyst", "ErrorMessage") + @" " + (string)_resManager.GetResource("CrimeAnalyst", "ShortTitle") + ".\n" + ex.ToString(), (string)_resManager.GetResource("CrimeAnalyst", "ShortTitle"));
				return null;
			}
			finally
			{
				lineFeature = null;
			}
		}

		/// <summary>
		/// Create a journey feature
		/// </summary>
		/// <param name="fromPoint">Feature to use as start of line</param>
		/// <param name="toPoint">Feature to use as end of line</param>
		/// <returns null on error, otherwise a polyline feature</returns>
		private IPolyline CreateJourneyFeature(IPoint fromPoint, IPoint toPoint, ISpatialReference inSR, ISpatialReference outSR)
		{
			IPolyline lineFeature;
			try
			{
				lineFeature = new PolylineClass();

				if (fromPoint.Compare(toPoint) == 0 || fromPoint.IsEmpty || toPoint.IsEmpty)
				{
					lineFeature.SetEmpty();
				}
				else
				{
					lineFeature.FromPoint = fromPoint;
					lineFeature.ToPoint = toPoint;
					// The line is given the input reference before Project so the transformation
					// knows its source; this step is skipped when both references are the same
					// object.
					if (inSR != outSR)
					{
						lineFeature.SpatialReference = inSR;
						lineFeature.Project(outSR);
					}
				}
				return lineFeature;
			}
			catch (Exception ex)
			{
				MessageBox.Show((string)_resManager.GetResource("CrimeAnalyst", "ErrorMessage") + @" " + (string)_resManager.GetResource("CrimeAnalyst", "ShortTitle") + ".\n" + ex.ToString(), (string)_resManager.GetResource("CrimeAnalyst", "ShortTitle"));
				return null;
			}
			finally
			{
				lineFeature = null;
			}
		}

		/// <summary>
		/// Get the indexes of the date fields to query
		/// </summary>
		/// <param name="tabFields">Feature layer to use</param>

		private void GetFieldIndexes(ITableFields tabFields, out DateFieldIndexes dateFieldIndexes, out DateFieldTypes dateFieldTypes)
		{
			// Resets every index to -1 and every type flag to false, then resolves by alias only
			// the from date and, in separate mode, the from time field; the to-date and to-time
			// entries stay at -1. A Date-typed field sets its flag, while a string field leaves it
			// false so its text is parsed.
			dateFieldIndexes = new DateFieldIndexes();
			dateFieldTypes = new DateFieldTypes();
			dateFieldTypes.dateFieldFD = false;
			dateFieldTypes.dateFieldTD = false;
			dateFieldTypes.dateFieldFT = false;
			dateFieldTypes.dateFieldTT = false;
			dateFieldIndexes.fromTimeFieldInd = -1;
			dateFieldIndexes.toTimeFieldInd = -1;
			dateFieldIndexes.toDateFieldInd = -1;
			
			// Catch an exception if existing values do not work (such as after a user has changed their layer)
			try
			{
				// Use displayfields always to account for composites
				dateFieldIndexes.fromDateFieldInd = CAUtility.FindFieldByAlias(tabFields, cboDateFld.Text);
				if (dateFieldIndexes.fromDateFieldInd != -1)
				{
					if (tabFields.get_Field(dateFieldIndexes.fromDateFieldInd).Type == esriFieldType.esriFieldTypeDate)
					{
						dateFieldTypes.dateFieldFD = true;
					}
				}

				if (cboTimeFld.Enabled)
				{
					dateFieldIndexes.fromTimeFieldInd = CAUtility.FindFieldByAlias(tabFields, cboTimeFld.Text);
					if (dateFieldIndexes.fromTimeFieldInd != -1)
					{
						if (tabFields.get_Field(dateFieldIndexes.fromTimeFieldInd).Type == esriFieldType.esriFieldTypeDate)
						{
							dateFieldTypes.dateFieldFT = true;
						}
					}
				}
			}
			catch (Exception ex)
			{
				MessageBox.Show((string)_resManager.GetResource("CrimeAnalyst", "ErrorMessage") + @" " + (string)_resManager.GetResource("CrimeAnalyst", "ShortTitle") + ".\n" + ex.ToString(), (string)_resManager.GetResource("CrimeAnalyst", "ShortTitle"));
			}
		}

		/// <summary>
		/// Sorts the OIDs returned by the query into chronoligical order
		/// </summary>
		/// <param name="dispTable">The displaytable containing the date fields</param>
		/// <param name="dateFieldTypes">Type of date fields used</param>
		/// <param name="dateFieldIndexes">Indexes of the date fields within the tabFields argument</param>
		/// <param name="qFilter">Table filter to use</param>
		/// <returns>An array of sorted object IDs, or null (on allocation error)</returns>
		private System.Array GetSortedOidList(ref IDisplayTable dispTable, ref ISelectionSet selSet, DateFieldTypes dateFieldTypes, DateFieldIndexes dateFieldIndexes, IQueryFilter qFilter)
		{
			IRow dispRow;
			ICursor cursor;
			DateTime[] dateTimes;
			int[] OIDs;
			ArrayList dateTimelst = new ArrayList();
			ArrayList OIDlst = new ArrayList();
			int iCounter = 0;

			try
			{
				// Open cursor and setup date parameters so they are all setup
				if (this.chkSelection.Enabled)
				{
					// Rows come from the selection set only when the selection checkbox is enabled
					// and checked, otherwise from the display table; either way qFilter limits
					// them to the current group when grouping is on.
					if (this.chkSelection.Checked)
						selSet.Search(qFilter, true, out cursor);
					else
						cursor = (ICursor) dispTable.SearchDisplayTable(qFilter, true);
				}
				else
					cursor = (ICursor) dispTable.SearchDisplayTable(qFilter, true);

				// General: Specific Info
				DateSearchParameters dateSearchParameters = new DateSearchParameters();
				dateSearchParameters.seperateDateTime = radSeparate.Checked;
				DateFormatIndexes dateFormatIndexes;
				// The format indexes start at -1 and -2 and are passed by reference to
				// GetRecordValues, so whatever it stores after one row is reused on the next.
				dateFormatIndexes.dateFormatIndex = -1;
				dateFormatIndexes.dateTimeFormatIndex = -1;
				dateFormatIndexes.timeFormatIndex = -2;

				dispRow = cursor.NextRow();

				while(dispRow != null)
				{
					// Check for user cancel
					if (!m_progDlg.CheckCancel())
					{
						// A cancel returns null, which InvokeSequence treats like a failure and
						// abandons the run.
						return null;
					}

					// Get the from date
					DateTimeRecordValues dateTimeRecordValues;
					bool dateOk = CADateTimeUtility.GetRecordValues(ref dispRow, ref m_AppSettings,
						dateFieldTypes, dateFieldIndexes, dateSearchParameters,
						ref dateFormatIndexes, out dateTimeRecordValues);

					// Only add the date if it and it's OK to the lists
					if ((dateOk) && (dateTimeRecordValues.fromDateNotNull))
					{
						// Rows whose date could not be read, or whose from date is null, are left
						// out of the sequence and get neither an order value nor a line.
						dateTimelst.Add(dateTimeRecordValues.fromDateTime);
						OIDlst.Add(dispRow.OID);
					}

					dispRow = cursor.NextRow();
					iCounter++;
				}

				// Convert the arraylists back into arrays and sort them
				dateTimes = new DateTime[dateTimelst.Count];
				OIDs = new int[OIDlst.Count];
				dateTimelst.CopyTo(dateTimes);
				OIDlst.CopyTo(OIDs);
				// Array.Sort orders the date array and moves the OIDs in step. Example: times t3,
				// t1, t2 with OIDs 7, 4, 9 become OIDs 4, 9, 7. The sort is not stable, so points
				// with equal date-times can come out in either order.
				Array.Sort(dateTimes, OIDs);

				return OIDs;
			}
			catch (Exception ex)
			{
				MessageBox.Show((string)_resManager.GetResource("CrimeAnalyst", "ErrorMessage") + @" " + (string)_resManager.GetResource("CrimeAnalyst", "ShortTitle") + ".\n" + ex.ToString(), (string)_resManager.GetResource("CrimeAnalyst", "ShortTitle"));
				return null;
			}
			finally
			{
				dispRow = null;
				cursor = null;
			}
		}

		/// <summary>
		/// Builds the field set shared by every output class: a polyline Shape field in the given
		/// spatial reference with one index grid of the given size, an OBJECTID field, either
		/// Distance or the two route fields, and CrimeOrder. It returns null after showing an
		/// error.
		/// </summary>
		private IFields CreateStandardFields(double spatialIndexSize, bool straightLine, bool routing, ISpatialReference spatRef)
		{
			IFields fields;
			IFieldEdit fieldEdit;
			IField field;
			IFieldsEdit fieldsEdit;
		
			IGeometryDef geomDef;
			IGeometryDefEdit geomDefEdit;

			try
			{
				fields = new FieldsClass();
				fieldsEdit = (IFieldsEdit) fields;
			
				field = new FieldClass();
				fieldEdit = (IFieldEdit) field;
				fieldEdit.Name_2 = "Shape";
				fieldEdit.Type_2 = esriFieldType.esriFieldTypeGeometry;

				// Shape field requires features to be a certain size. As these features are generated arc objects, they'll be quite small anyway
				geomDef = new GeometryDefClass();
				geomDefEdit = (IGeometryDefEdit)geomDef;
				geomDefEdit.GeometryType_2 = esriGeometryType.esriGeometryPolyline;
				geomDefEdit.SpatialReference_2 = spatRef;
				geomDefEdit.GridCount_2 = 1;
				geomDefEdit.set_GridSize(0, spatialIndexSize);
				fieldEdit.GeometryDef_2 = geomDef;
				fieldsEdit.AddField(field);

				// Object Id field needs adding in explicitly for MDB workspaces
				field = new FieldClass();
				fieldEdit = (IFieldEdit) field;
				fieldEdit.Type_2 = esriFieldType.esriFieldTypeOID;
				fieldEdit.Name_2 = "OBJECTID";
				fieldsEdit.AddField(field);

				// These fields are only required when user has requested straightlines
				if (straightLine)
				{
					field = new FieldClass();
					fieldEdit = (IFieldEdit) field;
					fieldEdit.Type_2 = esriFieldType.esriFieldTypeDouble;
					fieldEdit.Name_2 = c_distance;
					fieldEdit.Precision_2 = 18;
					fieldEdit.Scale_2 = 2; // That should allow for 1 mm scale or accuracy measurements
					fieldsEdit.AddField(field);
				}

				// These fields are only required when routing has been turned on
				if (routing)
				{
					field = new FieldClass();
					fieldEdit = (IFieldEdit) field;
					fieldEdit.Type_2 = esriFieldType.esriFieldTypeDouble;
					fieldEdit.Name_2 = c_routeDis;
					fieldEdit.Precision_2 = 18;
					// Route distance keeps no decimals, unlike Distance, which keeps two.
					fieldEdit.Scale_2 = 0;
					fieldsEdit.AddField(field);

					field = new FieldClass();
					fieldEdit = (IFieldEdit) field;
					fieldEdit.Type_2 = esriFieldType.esriFieldTypeString;
					fieldEdit.Name_2 = c_routeTime;
					// Holds the duration text written by InsertJourneyIntoFC.
					fieldEdit.Length_2 = 15;
					fieldsEdit.AddField(field);
				}

				field = new FieldClass();
				fieldEdit = (IFieldEdit) field;
				fieldEdit.Type_2 = esriFieldType.esriFieldTypeInteger;
				fieldEdit.Name_2 = c_orderField;
				fieldsEdit.AddField(field);

				return fields;
			}
			catch (Exception ex)
			{
				MessageBox.Show((string)_resManager.GetResource("CrimeAnalyst", "ErrorMessage") + @" " + (string)_resManager.GetResource("CrimeAnalyst", "ShortTitle") + ".\n" + ex.ToString(), (string)_resManager.GetResource("CrimeAnalyst", "ShortTitle"));
				return null;
			}
			finally
			{
				fields = null;
				fieldEdit = null;
				field = null;
				fieldsEdit = null;
				spatRef = null;
				geomDef = null;
				geomDefEdit = null;
			}
		}

		/// <summary>
		/// Assembles the output field list, records in m_FieldMappings how each copied field is
		/// filled, creates the class, and returns the indexes of the distance, route and order
		/// fields in it, each -1 when absent. A null return means failure, or a cancel after the
		/// class was created.
		/// </summary>
		private IFeatureClass CreateOutFeatureClass(double spatialIndexSize, IFeatureClass featureClassFrom, ITableFields tabFields, bool straightLine, bool routing,
			out int lengthInd, out int orderInd, out int routeDisInd, out int routeTimeInd)
		{
			IFields fields;
			IFieldsEdit fieldsEdit;
			IFeatureClass outputFeatCls;
			IField fieldFrom,	newField;
			IFieldEdit fieldEdit;

			// Assume output indexes not enabled (update if true)
			lengthInd = -1;
			orderInd = -1;
			routeDisInd = -1;
			routeTimeInd = -1;

			try
			{
				fields = CreateStandardFields(spatialIndexSize, straightLine, routing, ((IGeoDataset)featureClassFrom).SpatialReference);
				fieldsEdit = (IFieldsEdit)fields;

				// Mappings are rebuilt on every call so InsertJourneyIntoFC never copies fields of
				// a previous output class.
				m_FieldMappings = new ArrayList();

				// Obtains field mappings and makes new fields for grouped field
				if (cboGroupFld.Text != (string)_resManager.GetResource(c_resources, "GroupNone")) // Not none
				{
					int groupInd = CAUtility.FindFieldByAlias(tabFields, cboGroupFld.Text);
					fieldFrom = featureClassFrom.Fields.get_Field(groupInd);
					// Add mapping
					m_FieldMappings.Add(new FieldMapping(c_groupField, true, fieldFrom.Name));

					// The Grouped field takes the group field's type and its value from the
					// from-point; lines never cross groups, so the to-point holds the same value.
					newField = new FieldClass();
					fieldEdit = (IFieldEdit)newField;
					fieldEdit.Type_2 = fieldFrom.Type;
					fieldEdit.Name_2 = c_groupField;
					fieldsEdit.AddField(newField);
				}

				// Get fields for input feature class, but not overlapping
				if (radKeepFrom.Checked)
				{
					// Each GetAllFields call adds one prefixed copy of the source fields; the true
					// flag marks the from-point copy and false the to-point copy.
					GetAllFields(ref featureClassFrom, true, ref fields);
				}
				else if (radKeepTo.Checked)
				{
					// Keep All copies the fields of both ends; Keep None copies none.
					GetAllFields(ref featureClassFrom, false, ref fields);
				}
				else if (radKeepAll.Checked)
				{
					GetAllFields(ref featureClassFrom, true, ref fields);
					GetAllFields(ref featureClassFrom, false, ref fields);
				}

				outputFeatCls = CreateSequenceFClass(ref fields);
				if (outputFeatCls == null)
					return null;

				// Indexes are looked up in the created class, so they match its actual field
				// order.
				if (straightLine)
				{
					lengthInd = outputFeatCls.FindField(c_distance);
				}

				if (routing)
				{
					routeDisInd = outputFeatCls.FindField(c_routeDis);
					routeTimeInd = outputFeatCls.FindField(c_routeTime);
				}

				orderInd = outputFeatCls.FindField(c_orderField);

				if (!m_progDlg.CheckCancel())
					return null;

				return outputFeatCls;
			}
			catch (Exception ex)
			{
				MessageBox.Show((string)_resManager.GetResource("CrimeAnalyst", "ErrorMessage") + @" " + (string)_resManager.GetResource("CrimeAnalyst", "ShortTitle") + ".\n" + ex.ToString(), (string)_resManager.GetResource("CrimeAnalyst", "ShortTitle"));
				return null;
			}
			finally
			{
				fields = null;
				fieldsEdit = null;
				outputFeatCls = null;
				fieldFrom = null;
				newField = null;
				fieldEdit = null;
			}
		}

		/// <summary>
		/// Creates the empty output class at m_workSpacePath under m_outName with any .shp suffix
		/// dropped, so myseq.shp becomes myseq. A map layer already showing that dataset is removed
		/// first; then the workspace is opened for m_DBType and the class is created with the SDE
		/// configuration keyword.
		/// </summary>
		private IFeatureClass CreateSequenceFClass(ref IFields fields)
		{
			IWorkspace workSpace;
			IFeatureWorkspace featWorkSpace;
			IFeatureClass outputFeatCls;
			IDataset dataset;

			try
			{
				// Get rid of any shapefile on the off-chance that ArcMap will be trying to open it as a layer for a separate op.
				CAUtility.RemoveLayerIfPresent(this.m_workSpacePath, m_outName.ToLower().EndsWith(".shp") ? 
					m_outName.Substring(0, m_outName.Length - 4) : m_outName , m_app.Document);
				// Now get workspace etc
				workSpace = CAUtility.OpenWorkspace(m_workSpacePath, m_DBType, out dataset);
				if (workSpace == null)
					return null;
				featWorkSpace = (IFeatureWorkspace)workSpace;

				outputFeatCls = CAUtility.CreateNewFeatureClass(featWorkSpace, fields,
					m_outName.ToLower().EndsWith(".shp") ? m_outName.Substring(0, m_outName.Length - 4) : m_outName,
					esriFeatureType.esriFTSimple, this.m_configKeyword, dataset);
				
				return outputFeatCls;
			}
			catch (Exception ex)
			{
				MessageBox.Show((string)_resManager.GetResource("CrimeAnalyst", "ErrorMessage") + @" " + (string)_resManager.GetResource("CrimeAnalyst", "ShortTitle") + ".\n" + ex.ToString(), (string)_resManager.GetResource("CrimeAnalyst", "ShortTitle"));
				return null;
			}
			finally
			{
				dataset = null;
				workSpace = null;
				featWorkSpace = null;
				outputFeatCls = null;
			}
		}

		/// <summary>
		/// Appends to fields a renamed copy of each field of featureClass, prefixed F_ when
		/// blnFirst is true and T_ otherwise, and records a mapping from each new name back to the
		/// source field. Geometry and raster fields are skipped.
		/// </summary>
		private void GetAllFields(ref IFeatureClass featureClass, bool blnFirst, ref IFields fields)
		{
			IField field;
			IFieldEdit fieldEdit;
			IFieldsEdit fieldsEditOut = (IFieldsEdit)fields;

			try
			{
				// Go through in case any are incorrectly listed 
				for (int i = 0; i <= featureClass.Fields.FieldCount - 1; i++)
				{
					field = featureClass.Fields.get_Field(i);
					// Doesn't allow geometry or raster fields
					if (!(field.Type == esriFieldType.esriFieldTypeGeometry | field.Type == esriFieldType.esriFieldTypeRaster))	
					{
						// Handle objectID fields differently as in a standalone (personalGDB) they cannot be mapped to an objectID type
						if (field.Type == esriFieldType.esriFieldTypeOID)
						{
							// The object ID becomes a plain integer field F_C_OID or T_C_OID,
							// because the output class already has its own OID field.
							string usrFieldName = c_crime_OID;
							// Append prefix
							if (blnFirst)
								usrFieldName = c_fromFieldPrefix + usrFieldName;
							else
								usrFieldName = c_toFieldPrefix + usrFieldName;
							m_FieldMappings.Add(new FieldMapping(usrFieldName, blnFirst, field.Name));

							field = new FieldClass();
							fieldEdit = (IFieldEdit)field;
							fieldEdit.Type_2 = esriFieldType.esriFieldTypeInteger;
							fieldEdit.Name_2 = usrFieldName;
							fieldsEditOut.AddField(field);
						}
						else
						{
							// First alter the field name, removing the CA_ prefix and the 1_ or 2_
							string fieldName = CAUtility.RemoveFieldNamePrefix(field.Name, false);
							// After prefix removal, names starting with OBJECTID, FID or OID are
							// skipped, so fields named like object IDs are not copied beside
							// C_OID.
							if (!(fieldName.StartsWith("OBJECTID") | fieldName.StartsWith("FID") | fieldName.StartsWith("OID")))
							{
								if (blnFirst)
									fieldName = c_fromFieldPrefix + fieldName;
								else
									fieldName = c_toFieldPrefix + fieldName;
								// Now change name if it conflicts with a previously created field name
								fieldName = CAUtility.IncrementField(fieldName, ref fields, m_DBType);
								// IncrementField renames the new name when it collides with one
								// already in fields for this data type; the field is cloned so
								// that renaming leaves the source class's field object untouched.
								IClone fieldClone = (IClone)field;
								IClone copiedFieldClone = fieldClone.Clone();
								fieldEdit = (IFieldEdit)copiedFieldClone;
								m_FieldMappings.Add(new FieldMapping(fieldName, blnFirst, field.Name));

								// New field need new Name
								fieldEdit.Name_2 = fieldName;
								fieldsEditOut.AddField((IField)copiedFieldClone);
							}
						}
					}
				}
			}
			catch (Exception ex)
			{
				MessageBox.Show((string)_resManager.GetResource("CrimeAnalyst", "ErrorMessage") + @" " + (string)_resManager.GetResource("CrimeAnalyst", "ShortTitle") + ".\n" + ex.ToString(), (string)_resManager.GetResource("CrimeAnalyst", "ShortTitle"));
			}
			finally
			{
				field = null;
				fieldEdit = null;
				fieldsEditOut = null;
			}
		}

		/// <summary>
		/// Returns the CrimeOrder index, adding an integer field of that name to the table when it
		/// is missing. For a joined table, the lookup and the add go to the source table, so an
		/// existing field's index is its position there. It returns -1 after a message when the
		/// field cannot be added.
		/// </summary>
		private int AddOrderField(ITable table, ITableFields tabFields)
		{
			int groupOrderInd;
			IField field;
			IFieldEdit fieldEdit;
			IRelQueryTable relQueryTable;

			try
			{
				// Avoid repeating this method on rel query table - first look for field on main table
				if (table is IRelQueryTable)
				{
					relQueryTable = (IRelQueryTable) table;
					table = relQueryTable.SourceTable;
					groupOrderInd = CAUtility.FindFieldByAlias(table.Fields, c_orderField);
				}
				else
					groupOrderInd = CAUtility.FindFieldByAlias(tabFields, c_orderField);
				if (groupOrderInd == -1)
				{
					field = new FieldClass();
					fieldEdit = (IFieldEdit)field;
					fieldEdit.Name_2 = c_orderField;
					fieldEdit.Type_2 = esriFieldType.esriFieldTypeInteger;
					try
					{
						// Not all field types can be added to a shapefile so must catch any error in the process
						table.AddField(field);
					}
					catch (Exception)
					{
						MessageBox.Show(string.Format((string)_resManager.GetResource("CrimeAnalyst", "AddFieldError"), c_orderField), (string)_resManager.GetResource("CrimeAnalyst", "ShortTitle"));
						return -1;
					}
					// Looked up again through tabFields after adding, so the returned index refers
					// to the layer's field list.
					groupOrderInd = CAUtility.FindFieldByAlias(tabFields, c_orderField);
				}
				return groupOrderInd;
			}
			finally
			{
				field = null;
				fieldEdit = null;
				relQueryTable = null;
			}
		}

		/// <summary>
		/// Single-symbol renderer using the configured sequence line symbol, used when there is no
		/// grouping.
		/// </summary>
		private IFeatureRenderer CreateRenderer()
		{
			ISimpleRenderer renderer;

			try
			{
				renderer = new SimpleRendererClass();
				renderer.Symbol = m_AppSettings.SeqSingleSymbol;
				
				return (IFeatureRenderer)renderer;
			}
			catch (Exception ex)
			{
				MessageBox.Show((string)_resManager.GetResource("CrimeAnalyst", "ErrorMessage") + @" " + (string)_resManager.GetResource("CrimeAnalyst", "ShortTitle") + ".\n" + ex.ToString(), (string)_resManager.GetResource("CrimeAnalyst", "ShortTitle"));
				return null;
			}
			finally
			{
				renderer = null;
			}
		}

		/// <summary>
		/// Builds one class per group value on the Grouped field. A random colour ramp sized to the
		/// number of values supplies one colour each, applied to a clone of the configured group
		/// symbol so the shared setting keeps its own colour; the default symbol is switched off.
		/// </summary>
		private IFeatureRenderer CreateRenderer(bool fieldType, ArrayList uniqueValues)
		{
			IUniqueValueRenderer renderer;
			ISymbol symbol;
			IRandomColorRamp randomColors;
			IEnumColors enumColors;
			IColor color;
			bool blnOK;
			IClone cloneSymbol;

			try
			{
				randomColors = new RandomColorRampClass();
				randomColors.Size = uniqueValues.Count;
				randomColors.CreateRamp(out blnOK);
				enumColors = randomColors.Colors;
				enumColors.Reset();

				renderer = new UniqueValueRendererClass();
				renderer.FieldCount = 1;
				renderer.set_Field(0, c_groupField );
				renderer.DefaultSymbol = m_AppSettings.SeqGroupSymbol;
				renderer.UseDefaultSymbol = false;

				color = enumColors.Next();
				foreach (string value in uniqueValues)
				{
					// Clone rather than create new
					cloneSymbol = (IClone) m_AppSettings.SeqGroupSymbol;
					symbol = (ISymbol) cloneSymbol.Clone();
					ILineSymbol lineSymbol = (ILineSymbol) symbol;
					lineSymbol.Color = color;
					renderer.AddValue(value, c_groupField, symbol);
					renderer.set_Label(value, value);
					renderer.set_Symbol(value, symbol);
					
					// Next colour
					color = enumColors.Next();
				}
				renderer.ColorScheme = "Custom";
				// fieldType is passed straight to set_FieldType for field 0.
				renderer.set_FieldType(0, fieldType);
				
				return (IFeatureRenderer)renderer;
			}
			catch (Exception ex)
			{
				MessageBox.Show((string)_resManager.GetResource("CrimeAnalyst", "ErrorMessage") + @" " + (string)_resManager.GetResource("CrimeAnalyst", "ShortTitle") + ".\n" + ex.ToString(), (string)_resManager.GetResource("CrimeAnalyst", "ShortTitle"));
				return null;
			}
			finally
			{
				symbol = null;
				randomColors = null;
				enumColors = null;
				color = null;
				renderer = null;
			}
		}

		/// <summary>
		/// Wraps the output class in a new layer labelled on CrimeOrder, picks the single-symbol
		/// renderer when groupFieldIndex is -1 and the unique-value renderer otherwise, sets the
		/// matching property page, and adds the layer to groupLayer when given, else to the focus
		/// map.
		/// </summary>
		private void AddSequenceLayer(ref IFeatureClass outSequenceFC, int groupFieldIndex, ArrayList uniqueValues, bool fieldType, bool showAnno, IGroupLayer groupLayer)
		{
			IFeatureLayer sequenceFeatLayer;
			IRendererPropertyPage rendPropPage;
			IGeoFeatureLayer geoFLayer;
			IMxDocument mxDoc;
			IActiveView activeView;

			try
			{
				// Create feature layer and add it to the layer collection
				sequenceFeatLayer = new FeatureLayerClass();
				sequenceFeatLayer.FeatureClass = outSequenceFC;
				sequenceFeatLayer.Name = (string)_resManager.GetResource(c_resources, "LayerName");
				geoFLayer = (IGeoFeatureLayer)sequenceFeatLayer;
				SetUpLabeling(geoFLayer, false);
				geoFLayer.DisplayField = c_orderField;
				geoFLayer.DisplayAnnotation = showAnno;
				if (groupFieldIndex == -1)
				{
					geoFLayer.Renderer = CreateRenderer();
					rendPropPage = new SingleSymbolPropertyPageClass();
					geoFLayer.RendererPropertyPageClassID = rendPropPage.ClassID;
				}
				else
				{
					geoFLayer.Renderer = CreateRenderer(fieldType, uniqueValues);
					rendPropPage = new UniqueValuePropertyPageClass();
					geoFLayer.RendererPropertyPageClassID = rendPropPage.ClassID;
				}

				if (groupLayer == null)
				{
					mxDoc = (IMxDocument)m_app.Document;
					activeView = mxDoc.ActiveView;
					activeView.FocusMap.AddLayer(sequenceFeatLayer); // add new layer if necessary
				}
				else
				{
					groupLayer.Add(sequenceFeatLayer);
				}
			}
			catch (Exception ex)
			{
				MessageBox.Show((string)_resManager.GetResource("CrimeAnalyst", "ErrorMessage") + @" " + (string)_resManager.GetResource("CrimeAnalyst", "ShortTitle") + ".\n" + ex.ToString(), (string)_resManager.GetResource("CrimeAnalyst", "ShortTitle"));
			}
			finally
			{
				sequenceFeatLayer = null;
				rendPropPage = null;
				geoFLayer = null;
				mxDoc = null;
				activeView = null;
			}
		}

		/// <summary>
		/// Sets the first label class of geoFLayer to draw the CrimeOrder value in bold black
		/// 10-point Arial on a white square with a black outline that scales to fit the text. For
		/// the source point layer, the expression returns text only for orders above 0, so
		/// unsequenced points stay unlabelled; the line layer labels every value.
		/// </summary>
		private void SetUpLabeling(IGeoFeatureLayer geoFLayer, bool source)
		{
			IAnnotateLayerPropertiesCollection m_AnnoPropCollection;
			IAnnotateLayerProperties annoProps;
			ILabelEngineLayerProperties2 labelEng;
			IElementCollection placedElements;
			IElementCollection unplacedElements;
			IFormattedTextSymbol formattedText;
			stdole.IFontDisp fontDisp;
			IRgbColor fontColor;
			IRgbColor fontMaskColor;
			ISimpleMarkerSymbol simpleMarker;
			IMarkerTextBackground markerTextBack;
			IBasicOverposterLayerProperties lblProps;
			IMaplexOverposterLayerProperties maplexProps;
			ILineLabelPosition position;

			try
			{
				// The order field is found by alias in the display class, and its actual name is
				// then used inside the label expression.
				int orderField = CAUtility.FindFieldByAlias(geoFLayer.DisplayFeatureClass.Fields, c_orderField);
				string orderFieldName = geoFLayer.DisplayFeatureClass.Fields.get_Field(orderField).Name;

				// Get layer and labelling attributes
				m_AnnoPropCollection = geoFLayer.AnnotationProperties;
				m_AnnoPropCollection.QueryItem(0, out annoProps, out placedElements, out unplacedElements); 
				labelEng = (ILabelEngineLayerProperties2)annoProps;

				// Setup labelling symbology, that is surround it with white space
				fontDisp = (stdole.IFontDisp)new stdole.StdFontClass();
				fontDisp.Name = "Arial";
				fontDisp.Size = 10;
				fontDisp.Bold = true;
				fontColor = new RgbColorClass();
				fontColor.Red = 0;
				fontColor.Blue = 0;
				fontColor.Green = 0;
				fontMaskColor = new RgbColorClass();
				fontMaskColor.Red = 255;
				fontMaskColor.Blue = 255;
				fontMaskColor.Green = 255;
				
				simpleMarker = new SimpleMarkerSymbolClass();
				simpleMarker.Style = esriSimpleMarkerStyle.esriSMSSquare;
				simpleMarker.Size = 8;
				simpleMarker.OutlineSize = 1;
				simpleMarker.Color = fontMaskColor;
				simpleMarker.OutlineColor = fontColor;
				simpleMarker.Outline = true;

				markerTextBack = new MarkerTextBackgroundClass();
				markerTextBack.ScaleToFit = true;
				markerTextBack.Symbol = simpleMarker;

				formattedText = new TextSymbolClass();
				formattedText.Font = fontDisp;
				formattedText.Color = fontColor;
				formattedText.Background = markerTextBack;
				
				labelEng.Symbol = formattedText;
				if (source)
				{
					labelEng.Expression = @"Function FindLabel ( [" + orderFieldName + "] ) If ([" + orderFieldName + "] > 0) then FindLabel = [" + orderFieldName + "] End If End Function";
					// Because of the find label function, the expression is no longer simple
					labelEng.IsExpressionSimple = false;
				}
				else
					labelEng.Expression = "[" + orderFieldName + "]";

				// Maplex properties can be inserted that control the labelling engine, but if maplex is not available, provide default settings
				if (labelEng.OverposterLayerProperties is IMaplexOverposterLayerProperties)
				{
					// Maplex placement centres labels on points; with the standard engine, labels
					// sit on top of points and lines and are drawn horizontal.
					maplexProps = (IMaplexOverposterLayerProperties) labelEng.OverposterLayerProperties;
					maplexProps.PointPlacementMethod = esriMaplexPointPlacementMethod.esriMaplexCenteredOnPoint;
				}
				else
				{
					lblProps = labelEng.BasicOverposterLayerProperties;
					position = lblProps.LineLabelPosition;
					position.OnTop = true;
					position.Horizontal = true;
					position.Parallel = false;
					lblProps.PointPlacementOnTop = true;
					lblProps.LineLabelPosition = position;
				}
			}
			catch (Exception ex)
			{
				MessageBox.Show((string)_resManager.GetResource("CrimeAnalyst", "ErrorMessage") + @" " + (string)_resManager.GetResource("CrimeAnalyst", "ShortTitle") + ".\n" + ex.ToString(), (string)_resManager.GetResource("CrimeAnalyst", "ShortTitle"));
			}
			finally
			{
				m_AnnoPropCollection = null;
				annoProps = null;
				labelEng = null;
				placedElements = null;
				unplacedElements = null;
				formattedText = null;
				fontDisp = null;
				fontColor = null;
				fontMaskColor = null;
				simpleMarker = null;
				markerTextBack = null;
				lblProps = null;
				maplexProps = null;
				position = null;
			}
		}


		#endregion

		#endregion

		#region Properties

		public SequenceDefaults Defaults
		{
			// Returns the defaults object updated on close, so the caller can hand it to the next
			// instance.
			get { return m_seqDefaults; }
		}

		#endregion		
	}
}
