/*
 * Runs a wizard dialog inside ArcMap that passes a point layer and a polygon layer to a
 * CACrimeCountsProcessor, which writes an output table or feature class. m_curStep tracks the
 * page: step 0 picks the point layer and counting method, step 1 the polygon layer and the polygon
 * fields to carry, step 2 the values or template categories to count (simple mode skips it), and
 * step 3 the output and legend options. Control handlers call EnableNextFinish, which recomputes
 * the buttons and title for the current step. On Finish, InvokeCrimeCounts builds the processor
 * from the shared form state and runs it, then WorkCompleted adds the result to the map and closes
 * the form. The CrimeCountsDefaults object passed in is read on Load and written back on Closed.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Windows.Forms;
using ESRI.ArcGIS.Framework;
using ESRI.ArcGIS.Geodatabase;
using ESRI.ArcGIS.GeoDatabaseUI;
using ESRI.ArcGIS.Carto;
using ESRI.ArcGIS.CartoUI;
using ESRI.ArcGIS.ArcMapUI;
using ESRI.ArcGIS.Display;
using ESRI.ArcGIS.DataSourcesGDB;
using ESRI.ArcGIS.Geometry;
using DevExpress.Utils;
using DevExpress.XtraTreeList.Columns;
using DevExpress.XtraTreeList.Nodes;
using DevExpress.XtraTreeList;
using DevExpress.XtraEditors.Repository;

using ZALLETIA.CrimeAnalyst.Configuration;
using ZALLETIA.CrimeAnalyst.Tools;
using ZALLETIA.CrimeAnalyst.Desktop.ArcGISIntegration.Dataclock;


namespace ZALLETIA.CrimeAnalyst.Desktop.UI.CrimeCounts
{
    /// <summary>
    /// Holds the wizard's state between steps. m_outFieldNames, the output paths and database types
    /// and _processor are shared by the step handlers, InvokeCrimeCounts and WorkCompleted, so they
    /// must be set in step order before Finish.
    /// </summary>
    public class frmCACrimeCounts : Form
    {
        #region Constants
        /// <summary>
        /// Resource section for this form's own strings, captions, tooltips and help page; shared
        /// strings come from the "CrimeAnalyst" sections instead.
        /// </summary>
        private const string c_resources = "CrimeCounts";

        //columns for outfield names list
        private const int c_codeInd = 1;
        private const int c_categoryInd = 2;
        private const int c_catInd = 1;

        //columns for combining checkboxlist results
        private const int c_fieldDBase = 2;
        private const int c_fieldGDB = 3;

        /// <summary>
        /// Used both as a combo entry and as the output field name passed to the renderer and label
        /// settings, so the combo text and the field name must stay identical.
        /// </summary>
        private const string c_total = "Total";
        /// <summary>
        /// Placeholder entry in the normalise and label combos. WorkCompleted turns it into
        /// "Shape.Area" for SDE output or "Shape_Area" otherwise for normalising, and into
        /// "Shape_Area" for labels.
        /// </summary>
        private const string c_shapeArea = "<Shape_Area>";
        private const string c_unclassified = "No_Class";
        private const string c_unmatched = "Unmatched";
        #endregion

        // Resource manager
        private Core.CAResourceManager _resourceManager = Core.CAResourceManager.Instance;

        /// <summary>
        /// Saved classification templates, filled by LoadExistingConfigurations and searched by
        /// name in PopulateListWithClassification. Stays null if loading fails.
        /// </summary>
        private ArrayList m_savedClasses;
        /// <summary>
        /// One entry per ticked value or template category, rebuilt each time the output step is
        /// entered so moving back and forward does not add duplicates. It stays empty in simple
        /// mode. It is handed to the processor and read again in WorkCompleted to map aliases to
        /// actual field names.
        /// </summary>
        private List<CrimeCountsField> m_outFieldNames;
        // Form size
        private int m_formSizeWidth;
        /// <summary>
        /// Captured in the Load handler and restored when the help pane is hidden, undoing the
        /// width added when it was shown.
        /// </summary>
        private int m_formSizeHeight;
        /// <summary>
        /// Wizard page index, 0 to 3. btnOK_Click moves it forward, btnBack_Click moves it back,
        /// and both jump by two in simple mode because simple mode has no step 2.
        /// </summary>
        private int m_curStep;
        private IApplication m_app;
        /// <summary>
        /// Table output location and name. They start from the constructor's defaults and are
        /// updated through ref parameters when the user browses with btnSaveAs.
        /// </summary>
        private string m_workSpacePathTab;
        private string m_outNameTab;
        private string m_configKeyword;
        private bool m_replacingObject;
        /// <summary>
        /// Database type of the chosen feature class output. WorkCompleted uses it to pick the area
        /// field name for normalising.
        /// </summary>
        private Core.CAUtility.CADataTypes m_DBTypeFC;
        private Core.CAUtility.CADataTypes m_DBTypeTab;
        /// <summary>
        /// Feature class output location and name, updated through ref parameters by the btnSave
        /// browse dialog.
        /// </summary>
        private string m_workSpacePathFC;
        private string m_outNameFC;
        // Application settings
        private Core.CAApplicationSettings m_AppSettings;

        // Progress dialog
        private Core.UI.CAProgressDialog m_progDlg;

        // Gui variables
        private IFeatureLayer _fLayerPoints;
        /// <summary>
        /// Both layers are looked up again from their combo text in InvokeCrimeCounts and then
        /// reused in WorkCompleted for the unmatched-values report.
        /// </summary>
        private IFeatureLayer _fLayerPolys;

        // App Defaults
        private CrimeCountsDefaults m_CCDefaults;

        /// <summary>
        /// Holds the field's real name taken from the display table rather than the alias shown in
        /// the combo; empty when no classification is used.
        /// </summary>
        private string _classFieldName;
        /// <summary>
        /// Created fresh on each Finish in InvokeCrimeCounts; WorkCompleted reads its output table
        /// or feature class, carry fields and unmatched count.
        /// </summary>
        private Tools.CACrimeCountsProcessor _processor;

        #region Windows Form Designer generated code

        private System.Windows.Forms.Panel pnlInputData;
        private System.Windows.Forms.CheckBox chkSelection;
        private System.Windows.Forms.ComboBox cboLayer;
        private System.Windows.Forms.Label lblLayer;
        private System.Windows.Forms.Button btnBack;
        private System.Windows.Forms.Button btnShowHelp;
        private System.Windows.Forms.Button btnOK;
        private System.Windows.Forms.Button btnCancel;
        private System.Windows.Forms.Panel pnlSelect;
        private System.Windows.Forms.Label lblSelect;
        private System.Windows.Forms.RadioButton radTable;
        private System.Windows.Forms.RadioButton radFC;
        private System.Windows.Forms.Button btnSaveAs;
        private System.Windows.Forms.Label lblNormalise;
        private System.Windows.Forms.Panel pnlOutput;
        private System.Windows.Forms.TextBox txtSaveAsTable;
        private System.Windows.Forms.Label lblSaveAsTable;
        private System.Windows.Forms.TextBox txtSaveAsFC;
        private System.Windows.Forms.Label lblSaveAsFC;
        private System.Windows.Forms.Button btnSave;
        private System.Windows.Forms.ComboBox cboNormalise;
        private System.Windows.Forms.ImageList imageList1;
        private System.Windows.Forms.Label lblInput;
        private System.Windows.Forms.Label lblOutput;
        private System.Windows.Forms.Button btnSelectNone;
        private System.Windows.Forms.Button btnSelectAll;
        private System.Windows.Forms.ComboBox cboClassify;
        private System.Windows.Forms.Label lblClassify;
        private System.Windows.Forms.ComboBox cboLabel;
        private System.Windows.Forms.Label lblLabel;
        private System.Windows.Forms.Panel panel1;
        private System.Windows.Forms.Splitter splitter1;
        private System.Windows.Forms.PictureBox pictureBox1;
        private System.Windows.Forms.PictureBox pictureBox2;
        private System.Windows.Forms.PictureBox picBranding;
        private System.Windows.Forms.ToolTip toolTip;
        private DevExpress.XtraEditors.Repository.RepositoryItemCheckEdit repositoryItemCheckEdit1;
        private DevExpress.XtraTreeList.Columns.TreeListColumn tlcSelect;
        private DevExpress.XtraTreeList.Columns.TreeListColumn tlcDescription;
        /// <summary>
        /// Column 0 holds the tick state and column 1 the value or template category text. Nodes
        /// built from a template carry their list of possible values in Tag, and GetFields uses
        /// that list.
        /// </summary>
        private DevExpress.XtraTreeList.TreeList treeListSelect;
        private System.Windows.Forms.CheckBox chkShowUnmatched;
        private System.Windows.Forms.PictureBox pictureBox3;
        private System.Windows.Forms.ComboBox cboAdmin;
        private System.Windows.Forms.Label lblAdmin;
        private System.Windows.Forms.GroupBox grpClassMethod;
        private System.Windows.Forms.ComboBox cboClassTemplate;
        private System.Windows.Forms.Panel pnlOptions;
        private System.Windows.Forms.RadioButton radClassified;
        private System.Windows.Forms.RadioButton radDynamic;
        private System.Windows.Forms.RadioButton radSimple;
        private System.Windows.Forms.ComboBox cboClassification;
        private System.Windows.Forms.Label lblClassification;
        private System.Windows.Forms.CheckedListBox clbCarryFields;
        private System.Windows.Forms.Label lblCarryFields;
        private System.Windows.Forms.Label lblInput2;
        private System.Windows.Forms.Panel pnlInputData2;
        private ZALLETIA.AxSHDocVw.AxWebBrowser axWebBrowser;
        /// <summary>
        /// Handed to the processor through its Bgw property. Its ProgressChanged handler drives the
        /// progress dialog text and forwards cancel requests.
        /// </summary>
        private System.ComponentModel.BackgroundWorker backgroundWorker;
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Disposes the designer's component container, which owns the image list and tooltip,
        /// before the base form cleanup.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Designer layout. Text and positions come from the form's resource file, and the events
        /// are wired here. radSimple and radTable start checked, so a fresh form defaults to a
        /// simple count written to a table.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(frmCACrimeCounts));
            this.imageList1 = new System.Windows.Forms.ImageList(this.components);
            this.pnlInputData = new System.Windows.Forms.Panel();
            this.pictureBox1 = new System.Windows.Forms.PictureBox();
            this.lblInput = new System.Windows.Forms.Label();
            this.chkSelection = new System.Windows.Forms.CheckBox();
            this.cboLayer = new System.Windows.Forms.ComboBox();
            this.lblLayer = new System.Windows.Forms.Label();
            this.grpClassMethod = new System.Windows.Forms.GroupBox();
            this.pnlOptions = new System.Windows.Forms.Panel();
            this.radDynamic = new System.Windows.Forms.RadioButton();
            this.radSimple = new System.Windows.Forms.RadioButton();
            this.cboClassTemplate = new System.Windows.Forms.ComboBox();
            this.radClassified = new System.Windows.Forms.RadioButton();
            this.cboClassification = new System.Windows.Forms.ComboBox();
            this.lblClassification = new System.Windows.Forms.Label();
            this.btnBack = new System.Windows.Forms.Button();
            this.btnShowHelp = new System.Windows.Forms.Button();
            this.btnOK = new System.Windows.Forms.Button();
            this.btnCancel = new System.Windows.Forms.Button();
            this.pnlSelect = new System.Windows.Forms.Panel();
            this.treeListSelect = new DevExpress.XtraTreeList.TreeList();
            this.tlcSelect = new DevExpress.XtraTreeList.Columns.TreeListColumn();
            this.repositoryItemCheckEdit1 = new DevExpress.XtraEditors.Repository.RepositoryItemCheckEdit();
            this.tlcDescription = new DevExpress.XtraTreeList.Columns.TreeListColumn();
            this.lblSelect = new System.Windows.Forms.Label();
            this.pnlOutput = new System.Windows.Forms.Panel();
            this.chkShowUnmatched = new System.Windows.Forms.CheckBox();
            this.pictureBox2 = new System.Windows.Forms.PictureBox();
            this.cboLabel = new System.Windows.Forms.ComboBox();
            this.lblLabel = new System.Windows.Forms.Label();
            this.lblOutput = new System.Windows.Forms.Label();
            this.cboClassify = new System.Windows.Forms.ComboBox();
            this.lblClassify = new System.Windows.Forms.Label();
            this.cboNormalise = new System.Windows.Forms.ComboBox();
            this.lblNormalise = new System.Windows.Forms.Label();
            this.txtSaveAsFC = new System.Windows.Forms.TextBox();
            this.lblSaveAsFC = new System.Windows.Forms.Label();
            this.btnSave = new System.Windows.Forms.Button();
            this.txtSaveAsTable = new System.Windows.Forms.TextBox();
            this.lblSaveAsTable = new System.Windows.Forms.Label();
            this.btnSaveAs = new System.Windows.Forms.Button();
            this.radFC = new System.Windows.Forms.RadioButton();
            this.radTable = new System.Windows.Forms.RadioButton();
            this.btnSelectNone = new System.Windows.Forms.Button();
            this.btnSelectAll = new System.Windows.Forms.Button();
            this.panel1 = new System.Windows.Forms.Panel();
            this.picBranding = new System.Windows.Forms.PictureBox();
            this.pnlInputData2 = new System.Windows.Forms.Panel();
            this.lblCarryFields = new System.Windows.Forms.Label();
            this.clbCarryFields = new System.Windows.Forms.CheckedListBox();
            this.cboAdmin = new System.Windows.Forms.ComboBox();
            this.lblAdmin = new System.Windows.Forms.Label();
            this.pictureBox3 = new System.Windows.Forms.PictureBox();
            this.lblInput2 = new System.Windows.Forms.Label();
            this.splitter1 = new System.Windows.Forms.Splitter();
            this.toolTip = new System.Windows.Forms.ToolTip(this.components);
            this.axWebBrowser = new ZALLETIA.AxSHDocVw.AxWebBrowser();
            this.backgroundWorker = new System.ComponentModel.BackgroundWorker();
            this.pnlInputData.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).BeginInit();
            this.grpClassMethod.SuspendLayout();
            this.pnlOptions.SuspendLayout();
            this.pnlSelect.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.treeListSelect)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.repositoryItemCheckEdit1)).BeginInit();
            this.pnlOutput.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox2)).BeginInit();
            this.panel1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.picBranding)).BeginInit();
            this.pnlInputData2.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox3)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.axWebBrowser)).BeginInit();
            this.SuspendLayout();
            // 
            // imageList1
            // 
            this.imageList1.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageList1.ImageStream")));
            this.imageList1.TransparentColor = System.Drawing.Color.Transparent;
            this.imageList1.Images.SetKeyName(0, "");
            this.imageList1.Images.SetKeyName(1, "");
            this.imageList1.Images.SetKeyName(2, "");
            // 
            // pnlInputData
            // 
            this.pnlInputData.Controls.Add(this.pictureBox1);
            this.pnlInputData.Controls.Add(this.lblInput);
            this.pnlInputData.Controls.Add(this.chkSelection);
            this.pnlInputData.Controls.Add(this.cboLayer);
            this.pnlInputData.Controls.Add(this.lblLayer);
            this.pnlInputData.Controls.Add(this.grpClassMethod);
            resources.ApplyResources(this.pnlInputData, "pnlInputData");
            this.pnlInputData.Name = "pnlInputData";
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
            // grpClassMethod
            // 
            this.grpClassMethod.Controls.Add(this.pnlOptions);
            this.grpClassMethod.Controls.Add(this.cboClassification);
            this.grpClassMethod.Controls.Add(this.lblClassification);
            resources.ApplyResources(this.grpClassMethod, "grpClassMethod");
            this.grpClassMethod.Name = "grpClassMethod";
            this.grpClassMethod.TabStop = false;
            // 
            // pnlOptions
            // 
            this.pnlOptions.Controls.Add(this.radDynamic);
            this.pnlOptions.Controls.Add(this.radSimple);
            this.pnlOptions.Controls.Add(this.cboClassTemplate);
            this.pnlOptions.Controls.Add(this.radClassified);
            resources.ApplyResources(this.pnlOptions, "pnlOptions");
            this.pnlOptions.Name = "pnlOptions";
            // 
            // radDynamic
            // 
            resources.ApplyResources(this.radDynamic, "radDynamic");
            this.radDynamic.Name = "radDynamic";
            this.radDynamic.CheckedChanged += new System.EventHandler(this.radMethod_CheckedChanged);
            // 
            // radSimple
            // 
            this.radSimple.Checked = true;
            resources.ApplyResources(this.radSimple, "radSimple");
            this.radSimple.Name = "radSimple";
            this.radSimple.TabStop = true;
            this.radSimple.CheckedChanged += new System.EventHandler(this.radMethod_CheckedChanged);
            // 
            // cboClassTemplate
            // 
            this.cboClassTemplate.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            resources.ApplyResources(this.cboClassTemplate, "cboClassTemplate");
            this.cboClassTemplate.Name = "cboClassTemplate";
            this.cboClassTemplate.Sorted = true;
            this.cboClassTemplate.SelectedIndexChanged += new System.EventHandler(this.cboClassTemplate_SelectedIndexChanged);
            // 
            // radClassified
            // 
            resources.ApplyResources(this.radClassified, "radClassified");
            this.radClassified.Name = "radClassified";
            this.radClassified.CheckedChanged += new System.EventHandler(this.radMethod_CheckedChanged);
            // 
            // cboClassification
            // 
            this.cboClassification.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            resources.ApplyResources(this.cboClassification, "cboClassification");
            this.cboClassification.Name = "cboClassification";
            this.cboClassification.Sorted = true;
            this.cboClassification.SelectedIndexChanged += new System.EventHandler(this.cboClassification_SelectedIndexChanged);
            // 
            // lblClassification
            // 
            resources.ApplyResources(this.lblClassification, "lblClassification");
            this.lblClassification.Name = "lblClassification";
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
            // pnlSelect
            // 
            this.pnlSelect.Controls.Add(this.treeListSelect);
            this.pnlSelect.Controls.Add(this.lblSelect);
            resources.ApplyResources(this.pnlSelect, "pnlSelect");
            this.pnlSelect.Name = "pnlSelect";
            // 
            // treeListSelect
            // 
            this.treeListSelect.Columns.AddRange(new DevExpress.XtraTreeList.Columns.TreeListColumn[] {
            this.tlcSelect,
            this.tlcDescription});
            resources.ApplyResources(this.treeListSelect, "treeListSelect");
            this.treeListSelect.Name = "treeListSelect";
            this.treeListSelect.RepositoryItems.AddRange(new DevExpress.XtraEditors.Repository.RepositoryItem[] {
            this.repositoryItemCheckEdit1});
            this.treeListSelect.Click += new System.EventHandler(this.treeListSelect_Click);
            // 
            // tlcSelect
            // 
            resources.ApplyResources(this.tlcSelect, "tlcSelect");
            this.tlcSelect.ColumnEdit = this.repositoryItemCheckEdit1;
            this.tlcSelect.FieldName = "Select";
            this.tlcSelect.Format.FormatType = DevExpress.Utils.FormatType.Custom;
            this.tlcSelect.Name = "tlcSelect";
            // 
            // repositoryItemCheckEdit1
            // 
            resources.ApplyResources(this.repositoryItemCheckEdit1, "repositoryItemCheckEdit1");
            this.repositoryItemCheckEdit1.Name = "repositoryItemCheckEdit1";
            this.repositoryItemCheckEdit1.EditValueChanged += new System.EventHandler(this.repositoryItemCheckEdit1_EditValueChanged);
            // 
            // tlcDescription
            // 
            resources.ApplyResources(this.tlcDescription, "tlcDescription");
            this.tlcDescription.FieldName = "treeListColumn2";
            this.tlcDescription.Name = "tlcDescription";
            this.tlcDescription.OptionsColumn.AllowEdit = false;
            this.tlcDescription.OptionsColumn.ReadOnly = true;
            // 
            // lblSelect
            // 
            resources.ApplyResources(this.lblSelect, "lblSelect");
            this.lblSelect.Name = "lblSelect";
            // 
            // pnlOutput
            // 
            this.pnlOutput.Controls.Add(this.chkShowUnmatched);
            this.pnlOutput.Controls.Add(this.pictureBox2);
            this.pnlOutput.Controls.Add(this.cboLabel);
            this.pnlOutput.Controls.Add(this.lblLabel);
            this.pnlOutput.Controls.Add(this.lblOutput);
            this.pnlOutput.Controls.Add(this.cboClassify);
            this.pnlOutput.Controls.Add(this.lblClassify);
            this.pnlOutput.Controls.Add(this.cboNormalise);
            this.pnlOutput.Controls.Add(this.lblNormalise);
            this.pnlOutput.Controls.Add(this.txtSaveAsFC);
            this.pnlOutput.Controls.Add(this.lblSaveAsFC);
            this.pnlOutput.Controls.Add(this.btnSave);
            this.pnlOutput.Controls.Add(this.txtSaveAsTable);
            this.pnlOutput.Controls.Add(this.lblSaveAsTable);
            this.pnlOutput.Controls.Add(this.btnSaveAs);
            this.pnlOutput.Controls.Add(this.radFC);
            this.pnlOutput.Controls.Add(this.radTable);
            resources.ApplyResources(this.pnlOutput, "pnlOutput");
            this.pnlOutput.Name = "pnlOutput";
            // 
            // chkShowUnmatched
            // 
            resources.ApplyResources(this.chkShowUnmatched, "chkShowUnmatched");
            this.chkShowUnmatched.Name = "chkShowUnmatched";
            // 
            // pictureBox2
            // 
            this.pictureBox2.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            resources.ApplyResources(this.pictureBox2, "pictureBox2");
            this.pictureBox2.Name = "pictureBox2";
            this.pictureBox2.TabStop = false;
            // 
            // cboLabel
            // 
            this.cboLabel.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            resources.ApplyResources(this.cboLabel, "cboLabel");
            this.cboLabel.Name = "cboLabel";
            this.cboLabel.Sorted = true;
            this.cboLabel.SelectedIndexChanged += new System.EventHandler(this.cboLabel_SelectedIndexChanged);
            // 
            // lblLabel
            // 
            resources.ApplyResources(this.lblLabel, "lblLabel");
            this.lblLabel.Name = "lblLabel";
            // 
            // lblOutput
            // 
            resources.ApplyResources(this.lblOutput, "lblOutput");
            this.lblOutput.Name = "lblOutput";
            // 
            // cboClassify
            // 
            this.cboClassify.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            resources.ApplyResources(this.cboClassify, "cboClassify");
            this.cboClassify.Name = "cboClassify";
            this.cboClassify.Sorted = true;
            this.cboClassify.SelectedIndexChanged += new System.EventHandler(this.cboClassify_SelectedIndexChanged);
            // 
            // lblClassify
            // 
            resources.ApplyResources(this.lblClassify, "lblClassify");
            this.lblClassify.Name = "lblClassify";
            // 
            // cboNormalise
            // 
            this.cboNormalise.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            resources.ApplyResources(this.cboNormalise, "cboNormalise");
            this.cboNormalise.Name = "cboNormalise";
            this.cboNormalise.Sorted = true;
            this.cboNormalise.SelectedIndexChanged += new System.EventHandler(this.cboNormalise_SelectedIndexChanged);
            // 
            // lblNormalise
            // 
            resources.ApplyResources(this.lblNormalise, "lblNormalise");
            this.lblNormalise.Name = "lblNormalise";
            // 
            // txtSaveAsFC
            // 
            resources.ApplyResources(this.txtSaveAsFC, "txtSaveAsFC");
            this.txtSaveAsFC.Name = "txtSaveAsFC";
            this.txtSaveAsFC.ReadOnly = true;
            this.txtSaveAsFC.TextChanged += new System.EventHandler(this.txtSaveAsFC_TextChanged);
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
            // txtSaveAsTable
            // 
            resources.ApplyResources(this.txtSaveAsTable, "txtSaveAsTable");
            this.txtSaveAsTable.Name = "txtSaveAsTable";
            this.txtSaveAsTable.ReadOnly = true;
            this.txtSaveAsTable.TextChanged += new System.EventHandler(this.txtSaveAsTable_TextChanged);
            // 
            // lblSaveAsTable
            // 
            resources.ApplyResources(this.lblSaveAsTable, "lblSaveAsTable");
            this.lblSaveAsTable.Name = "lblSaveAsTable";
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
            // radFC
            // 
            resources.ApplyResources(this.radFC, "radFC");
            this.radFC.Name = "radFC";
            this.radFC.CheckedChanged += new System.EventHandler(this.radTableFC_CheckedChanged);
            // 
            // radTable
            // 
            this.radTable.Checked = true;
            resources.ApplyResources(this.radTable, "radTable");
            this.radTable.Name = "radTable";
            this.radTable.TabStop = true;
            this.radTable.CheckedChanged += new System.EventHandler(this.radTableFC_CheckedChanged);
            // 
            // btnSelectNone
            // 
            resources.ApplyResources(this.btnSelectNone, "btnSelectNone");
            this.btnSelectNone.Name = "btnSelectNone";
            this.btnSelectNone.Click += new System.EventHandler(this.btnSelectNone_Click);
            // 
            // btnSelectAll
            // 
            resources.ApplyResources(this.btnSelectAll, "btnSelectAll");
            this.btnSelectAll.Name = "btnSelectAll";
            this.btnSelectAll.Click += new System.EventHandler(this.btnSelectAll_Click);
            // 
            // panel1
            // 
            this.panel1.Controls.Add(this.picBranding);
            this.panel1.Controls.Add(this.btnSelectNone);
            this.panel1.Controls.Add(this.btnShowHelp);
            this.panel1.Controls.Add(this.btnOK);
            this.panel1.Controls.Add(this.btnCancel);
            this.panel1.Controls.Add(this.btnBack);
            this.panel1.Controls.Add(this.btnSelectAll);
            this.panel1.Controls.Add(this.pnlOutput);
            this.panel1.Controls.Add(this.pnlInputData2);
            this.panel1.Controls.Add(this.pnlInputData);
            this.panel1.Controls.Add(this.pnlSelect);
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
            // pnlInputData2
            // 
            this.pnlInputData2.Controls.Add(this.lblCarryFields);
            this.pnlInputData2.Controls.Add(this.clbCarryFields);
            this.pnlInputData2.Controls.Add(this.cboAdmin);
            this.pnlInputData2.Controls.Add(this.lblAdmin);
            this.pnlInputData2.Controls.Add(this.pictureBox3);
            this.pnlInputData2.Controls.Add(this.lblInput2);
            resources.ApplyResources(this.pnlInputData2, "pnlInputData2");
            this.pnlInputData2.Name = "pnlInputData2";
            // 
            // lblCarryFields
            // 
            resources.ApplyResources(this.lblCarryFields, "lblCarryFields");
            this.lblCarryFields.Name = "lblCarryFields";
            // 
            // clbCarryFields
            // 
            this.clbCarryFields.CheckOnClick = true;
            resources.ApplyResources(this.clbCarryFields, "clbCarryFields");
            this.clbCarryFields.Name = "clbCarryFields";
            this.clbCarryFields.ItemCheck += new System.Windows.Forms.ItemCheckEventHandler(this.clbCarryFields_ItemCheck);
            // 
            // cboAdmin
            // 
            this.cboAdmin.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            resources.ApplyResources(this.cboAdmin, "cboAdmin");
            this.cboAdmin.Name = "cboAdmin";
            this.cboAdmin.SelectedIndexChanged += new System.EventHandler(this.cboAdmin_SelectedIndexChanged);
            // 
            // lblAdmin
            // 
            resources.ApplyResources(this.lblAdmin, "lblAdmin");
            this.lblAdmin.Name = "lblAdmin";
            // 
            // pictureBox3
            // 
            this.pictureBox3.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            resources.ApplyResources(this.pictureBox3, "pictureBox3");
            this.pictureBox3.Name = "pictureBox3";
            this.pictureBox3.TabStop = false;
            // 
            // lblInput2
            // 
            resources.ApplyResources(this.lblInput2, "lblInput2");
            this.lblInput2.Name = "lblInput2";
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
            this.backgroundWorker.ProgressChanged += new System.ComponentModel.ProgressChangedEventHandler(this.backgroundWorker_ProgressChanged);
            this.backgroundWorker.RunWorkerCompleted += new System.ComponentModel.RunWorkerCompletedEventHandler(this.backgroundWorker_RunWorkerCompleted);
            // 
            // frmCACrimeCounts
            // 
            resources.ApplyResources(this, "$this");
            this.Controls.Add(this.axWebBrowser);
            this.Controls.Add(this.splitter1);
            this.Controls.Add(this.panel1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "frmCACrimeCounts";
            this.Closed += new System.EventHandler(this.frmCACrimeCounts_Closed);
            this.Load += new System.EventHandler(this.frmCACrimeCounts_Load);
            this.pnlInputData.ResumeLayout(false);
            this.pnlInputData.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).EndInit();
            this.grpClassMethod.ResumeLayout(false);
            this.pnlOptions.ResumeLayout(false);
            this.pnlSelect.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.treeListSelect)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.repositoryItemCheckEdit1)).EndInit();
            this.pnlOutput.ResumeLayout(false);
            this.pnlOutput.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox2)).EndInit();
            this.panel1.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.picBranding)).EndInit();
            this.pnlInputData2.ResumeLayout(false);
            this.pnlInputData2.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox3)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.axWebBrowser)).EndInit();
            this.ResumeLayout(false);
        }

        #endregion

        /// <summary>
        /// Sets up the dialog at step 0. It applies the sort settings, fills the layer and template
        /// combos, and picks a default output workspace and names. If the workspace cannot be
        /// opened, the form disposes itself and returns early; the finally block still restores the
        /// cursor.
        /// </summary>
        public frmCACrimeCounts(IApplication app, CrimeCountsDefaults defaults)
        {
            InitializeComponent();

            IWorkspace workspace;
            IDataset dataset;
            IMouseCursor pCursor = new MouseCursorClass();

            try
            {
                m_CCDefaults = defaults;

                // Hourglass
                pCursor.SetCursor(2);
                m_app = app;

                // Load application settings
                m_AppSettings = new Core.CAApplicationSettings();
                // Settings must be loaded before the Sorted flags are read from them. These flags
                // override the Sorted values set in InitializeComponent, while cboClassTemplate
                // keeps the designer value.
                m_AppSettings.LoadAppSettings();
                cboLayer.Sorted = m_AppSettings.LayerAlphaOrder;
                cboAdmin.Sorted = m_AppSettings.LayerAlphaOrder;
                cboClassification.Sorted = m_AppSettings.FieldAlphaOrder;
                clbCarryFields.Sorted = m_AppSettings.FieldAlphaOrder;
                cboClassify.Sorted = m_AppSettings.FieldAlphaOrder;
                cboNormalise.Sorted = m_AppSettings.FieldAlphaOrder;
                cboLabel.Sorted = m_AppSettings.FieldAlphaOrder;

                // Set-up language text
                btnOK.Text = (string)_resourceManager.GetResource("CrimeAnalyst", "OK");
                btnCancel.Text = (string)_resourceManager.GetResource("CrimeAnalyst", "Cancel");
                btnBack.Text = (string)_resourceManager.GetResource("CrimeAnalyst", "Back");
                this.Text = (string)_resourceManager.GetResource(c_resources, "FormName1");
                this.Icon = (Icon)_resourceManager.GetResource(c_resources, "FunctionIcon");

                // Icon for buttons
                Bitmap b = (Bitmap)_resourceManager.GetResource("CrimeAnalyst", "OpenFolder");
                // Makes the colour of the pixel at (1,1) transparent so the folder icon blends
                // with the button background.
                b.MakeTransparent(b.GetPixel(1, 1));
                btnSaveAs.Image = b;
                btnSave.Image = b;

                // Set the tooltips and captions
                Form thisForm = this;
                // Passed by ref because the helper takes a Form variable; it fills captions and
                // tooltips for this form from the c_resources section.
                Core.CAUtility.SetToolTipAndCaptions(c_resources, ref thisForm, ref toolTip);

                // Set-up form for the first time
                m_curStep = 0;
                // Step 0 shows only the first input panel. Select All / Select None belong to the
                // value step, and Back has nowhere to go yet.
                pnlInputData.Visible = true;
                pnlInputData2.Visible = false;
                pnlOutput.Visible = false;
                pnlSelect.Visible = false;
                btnSelectAll.Visible = false;
                btnSelectNone.Visible = false;
                btnBack.Enabled = false;
                btnOK.Text = (string)_resourceManager.GetResource("CrimeAnalyst", "Next");
                // The Load handler runs after this constructor, so the width recorded there, and
                // later restored by the help toggle, is this one.
                this.Width = 504;

                // Setup layers
                Core.CAUtility.PopulateComboWithFLayers(cboLayer, m_app, esriGeometryType.esriGeometryPoint, true);
                // The polygon combo's handler is called directly so the carry-field list and its
                // default tick match the polygon layer now shown. Templates are loaded next so
                // cboClassTemplate has entries before the method radios are synced.
                Core.CAUtility.PopulateComboWithFLayers(cboAdmin, m_app, esriGeometryType.esriGeometryPolygon, true);
                cboAdmin_SelectedIndexChanged(null, null);
                PopulateComboWithClassifications();

                // Get config string
                m_configKeyword = Core.CAUtility.GetSDEKeyword();
                // The resource names are only starting points; IncrementDataset is asked for the
                // name to use within the chosen workspace.
                m_outNameFC = (string)_resourceManager.GetResource(c_resources, "FileNameFC");
                m_outNameTab = (string)_resourceManager.GetResource(c_resources, "FileNameTab");
                // SDE output is used only when both the edit check and the UseSDE setting pass;
                // otherwise the default file geodatabase directory is used.
                if (Core.CAUtility.CheckEditSDE() && m_AppSettings.UseSDE)
                {
                    workspace = Core.CAUtility.OpenWorkspace(m_AppSettings.DefaultSDEConnection, Core.CAUtility.CADataTypes.SDE, out dataset);
                    if (workspace == null)
                    {
                        MessageBox.Show((string)_resourceManager.GetResource("CrimeAnalyst2", "CannotConnectToSDE"), (string)_resourceManager.GetResource("CrimeAnalyst", "ShortTitle"));
                        // No SDE connection: the user is told, the form disposes itself, and
                        // construction stops here.
                        this.Dispose();
                        return;
                    }

                    // Create a new filename
                    m_outNameFC = Core.CAUtility.IncrementDataset(workspace, m_outNameFC);
                    // Text boxes show workspace path and dataset name joined by a backslash, and
                    // the tooltips set below repeat them in full.
                    this.txtSaveAsFC.Text = m_AppSettings.DefaultSDEConnection + @"\" + m_outNameFC;
                    m_outNameTab = Core.CAUtility.IncrementDataset(workspace, m_outNameTab);
                    this.txtSaveAsTable.Text = m_AppSettings.DefaultSDEConnection + @"\" + m_outNameTab;

                    // Both output kinds start in the same workspace with the same database type
                    // until the user browses to change one of them.
                    m_workSpacePathFC = m_AppSettings.DefaultSDEConnection;
                    m_workSpacePathTab = m_AppSettings.DefaultSDEConnection;
                    m_DBTypeFC = Core.CAUtility.CADataTypes.SDE;
                    m_DBTypeTab = Core.CAUtility.CADataTypes.SDE;
                }
                else
                {
                    // Open workspace
                    workspace = Core.CAUtility.OpenWorkspace(m_AppSettings.DefaultDirectory, Core.CAUtility.CADataTypes.FILEGDB, out dataset);
                    if (workspace == null)
                    {
                        // Problem with browsing file
                        this.Dispose();
                        // The file geodatabase could not be opened, so the form disposes itself
                        // without any message here.
                        return;
                    }

                    // Create a new filename
                    m_outNameFC = Core.CAUtility.IncrementDataset(workspace, m_outNameFC);
                    this.txtSaveAsFC.Text = m_AppSettings.DefaultDirectory + @"\" + m_outNameFC;
                    m_outNameTab = Core.CAUtility.IncrementDataset(workspace, m_outNameTab);
                    this.txtSaveAsTable.Text = m_AppSettings.DefaultDirectory + @"\" + m_outNameTab;
                    m_workSpacePathFC = m_AppSettings.DefaultDirectory;
                    m_workSpacePathTab = m_AppSettings.DefaultDirectory;
                    m_DBTypeFC = Core.CAUtility.CADataTypes.FILEGDB;
                    m_DBTypeTab = Core.CAUtility.CADataTypes.FILEGDB;
                }

                // Show the branding image
                this.picBranding.Image = _resourceManager.GetBranding();

                // Show the help browser
                axWebBrowser.Visible = false;
                // The help pane starts hidden; btnShowHelp_Click toggles it by comparing the
                // button text with the ShowHelp and HideHelp strings.
                this.btnShowHelp.Text = (string)_resourceManager.GetResource("CrimeAnalyst", "ShowHelp");

                // Enable the selected features checkbox
                EnableLayerSelection(ref cboLayer, ref chkSelection);

                // Add tooltips to text boxes
                toolTip.SetToolTip(txtSaveAsTable, txtSaveAsTable.Text);
                // Tooltips show the full output path, which may not fit in the read-only text
                // boxes.
                toolTip.SetToolTip(txtSaveAsFC, txtSaveAsFC.Text);

                // Make sure the screen suitable highlights fc or table
                radTableFC_CheckedChanged(null, null);
                // The radio handlers are called directly so enabled states match the initial radio
                // values even though no CheckedChanged has fired yet; EnableNextFinish then sets
                // the step 0 buttons.
                radMethod_CheckedChanged(null, null);
                EnableNextFinish();
            }
            catch (Exception err)
            {
                // Any setup failure is reported, and the form is left as far as it got.
                pCursor.SetCursor(0);
                MessageBox.Show((string)_resourceManager.GetResource("CrimeAnalyst", "ErrorMessage") + " " +
                    (string)_resourceManager.GetResource("CrimeAnalyst", "ShortTitle") + ".\n" + err.ToString(), (string)_resourceManager.GetResource("CrimeAnalyst", "ShortTitle"));
            }
            finally
            {
                // Runs on both early returns as well as on normal exit, so the hourglass set above
                // is always reset.
                workspace = null;
                dataset = null;
                pCursor.SetCursor(0);
                pCursor = null;
            }
            return;
        }

        /// <summary>
        /// Writes the user's choices back into the shared defaults object. Method codes are 1 for
        /// simple, 2 for dynamic and 3 for classified; the Load handler maps them back, treating
        /// any value other than 1 or 2 as classified.
        /// </summary>
        private void frmCACrimeCounts_Closed(object sender, EventArgs e)
        {
            m_CCDefaults.pointslayer = this.cboLayer.Text;
            if (this.radSimple.Checked)
            {
                m_CCDefaults.method = 1;
            }
            else if (this.radDynamic.Checked)
            {
                m_CCDefaults.method = 2;
            }
            else
            {
                m_CCDefaults.method = 3;
            }
            // Combo text is stored rather than an index, so Load can restore it even if layer or
            // field order changes.
            m_CCDefaults.classfield = this.cboClassification.Text;
            m_CCDefaults.template = this.cboClassTemplate.Text;
            m_CCDefaults.adminareas = this.cboAdmin.Text;
        }

        /// <summary>
        /// PostEditor pushes the in-place checkbox value into the node at once, so
        /// TreeListSelect_HasSelection sees the new tick before Next is re-evaluated.
        /// </summary>
        private void repositoryItemCheckEdit1_EditValueChanged(object sender, EventArgs e)
        {
            treeListSelect.PostEditor();
            EnableNextFinish();
        }

        /// <summary>
        /// Returns true as soon as one node's tick value is anything other than the text "False".
        /// An empty tree gives false, and an error is reported and also gives false.
        /// </summary>
        private bool TreeListSelect_HasSelection()
        {
            try
            {
                foreach (TreeListNode node in treeListSelect.Nodes)
                {
                    // Compares the text form of the cell. btnOK_Click's step 2 collects only nodes
                    // whose text is exactly "True", so the two checks must agree on how ticks are
                    // stored.
                    if (node.GetValue(0).ToString() != "False")
                    {
                        return true;
                    }
                }

                return false;

            }
            catch (Exception err)
            {
                MessageBox.Show((string)_resourceManager.GetResource("CrimeAnalyst", "ErrorMessage") + " " +
                    (string)_resourceManager.GetResource("CrimeAnalyst", "ShortTitle") + ".\n" + err.ToString(), (string)_resourceManager.GetResource("CrimeAnalyst", "ShortTitle"));
                return false;
            }
        }

        private void treeListSelect_Click(object sender, EventArgs e)
        {
            EnableNextFinish();
        }

        /// <summary>
        /// Next/Finish handler. At steps 0 to 2 it swaps panels and advances m_curStep. At step 3
        /// it validates the output options and runs the count. Core and tool exceptions show just
        /// their message; anything else shows the full exception text.
        /// </summary>
        private void btnOK_Click(object sender, EventArgs e)
        {
            try
            {
                btnSelectAll.Visible = false;
                btnSelectNone.Visible = false;

                // The Select All / Select None buttons are hidden first and shown again only when
                // the value step is entered.
                switch (m_curStep)
                {
                    // Step 0 to 1: moves from the point layer and method page to the polygon layer
                    // and carry fields page.
                    case 0:
                        pnlInputData.Visible = false;
                        pnlInputData2.Visible = true;
                        pnlOutput.Visible = false;
                        m_curStep++;
                        EnableNextFinish();
                        break;
                    // From step 1, simple mode jumps straight to the output page (step 3) with an
                    // empty field list; the other modes fill the value tree for step 2.
                    case 1:
                        pnlInputData.Visible = false;
                        pnlInputData2.Visible = false;
                        if (radSimple.Checked)
                        {
                            pnlSelect.Visible = false;
                            pnlOutput.Visible = true;
                            // The +2 jump here is undone by btnBack_Click's case 3, which
                            // subtracts 2 when radSimple is checked.
                            m_curStep += 2;

                            // New list of search items
                            m_outFieldNames = new List<CrimeCountsField>();
                            SetupLegendCombos();
                        }
                        else
                        {
                            pnlSelect.Visible = true;
                            pnlOutput.Visible = false;
                            btnSelectAll.Visible = true;
                            btnSelectNone.Visible = true;
                            m_curStep++;
                            // SetupForAdvanced fills treeListSelect either from the saved template
                            // or from the unique values of the classification field.
                            SetupForAdvanced();
                        }
                        EnableNextFinish();
                        break;
                    // Step 2 to 3: each ticked node becomes one CrimeCountsField before the legend
                    // combos are filled from those aliases.
                    case 2:
                        pnlInputData.Visible = false;
                        pnlInputData2.Visible = false;
                        pnlSelect.Visible = false;
                        pnlOutput.Visible = true;
                        m_curStep++;

                        // New list of search items
                        m_outFieldNames = new List<CrimeCountsField>();
                        // Iterates top-level nodes; every node is appended at root level, so this
                        // covers the whole tree.
                        foreach (TreeListNode node in treeListSelect.Nodes)
                        {
                            // Unticked or null cells are skipped. A tick that is not exactly
                            // "True" is not collected.
                            if (node.GetValue(0) != null && node.GetValue(0).ToString() == "True")
                            {
                                GetFields(ref m_outFieldNames, node);
                            }
                        }
                        SetupLegendCombos();
                        EnableNextFinish();
                        break;
                    // Finish (step 3). Feature class output refuses identical Classify and
                    // Normalise choices; for example "Total" in both shows NormalError and leaves
                    // the wizard open for another choice.
                    default:

                        //output fc??
                        if (radFC.Checked && cboClassify.Text == cboNormalise.Text)
                        {
                            // Cannot have Classify By the same as Normalise By
                            MessageBox.Show((string)_resourceManager.GetResource(c_resources, "NormalError"),
                                (string)_resourceManager.GetResource("CrimeAnalyst", "ShortTitle"));
                            // Returns without running, leaving the user on the output page.
                            return;
                        }

                        // Call crimecounts
                        InvokeCrimeCounts();
                        break;
                }
            }
            catch (Core.CACoreException err)
            {
                MessageBox.Show(err.Message, (string)_resourceManager.GetResource("CrimeAnalyst", "ShortTitle"));
            }
            catch (Tools.CAToolsException toolsErr)
            {
                // Problem making tool
                MessageBox.Show(toolsErr.Message, (string)_resourceManager.GetResource("CrimeAnalyst", "ShortTitle"));
            }
            catch (Exception err)
            {
                MessageBox.Show((string)_resourceManager.GetResource("CrimeAnalyst", "ErrorMessage") + " " +
                    (string)_resourceManager.GetResource("CrimeAnalyst", "ShortTitle") + ".\n" + err.ToString(), (string)_resourceManager.GetResource("CrimeAnalyst", "ShortTitle"));
            }
            return;
        }

        /// <summary>
        /// Reverses btnOK_Click's step moves. Step 0 has no case, and Back is disabled there by
        /// EnableNextFinish.
        /// </summary>
        private void btnBack_Click(object sender, EventArgs e)
        {
            btnSelectAll.Visible = false;
            btnSelectNone.Visible = false;
            switch (m_curStep)
            {
                case 1:
                    pnlInputData.Visible = true;
                    pnlInputData2.Visible = false;
                    pnlSelect.Visible = false;
                    pnlOutput.Visible = false;
                    m_curStep--;
                    EnableNextFinish();
                    break;
                case 2:
                    pnlInputData.Visible = false;
                    pnlInputData2.Visible = true;
                    pnlSelect.Visible = false;
                    pnlOutput.Visible = false;
                    m_curStep--;
                    EnableNextFinish();
                    break;
                // From the output page, simple mode returns two steps to the polygon page because
                // it never visited the value page; other modes return to the value page with its
                // select buttons.
                case 3:
                    pnlOutput.Visible = false;
                    if (radSimple.Checked)
                    {
                        pnlInputData2.Visible = true;
                        pnlSelect.Visible = false;
                        // Must mirror the +2 in btnOK_Click so m_curStep stays in step with the
                        // visible panel.
                        m_curStep -= 2;
                    }
                    else
                    {
                        pnlInputData.Visible = false;
                        pnlSelect.Visible = true;
                        btnSelectAll.Visible = true;
                        btnSelectNone.Visible = true;
                        m_curStep--;
                    }
                    EnableNextFinish();
                    break;
            }

            return;
        }

        /// <summary>
        /// When the point layer changes, refills the classification combo with the layer's string
        /// fields. It picks the first name that matches the configured default classification
        /// fields, or the first field, and updates the selection checkbox and buttons. An empty
        /// layer name only refreshes the tooltip.
        /// </summary>
        private void cboLayer_SelectedIndexChanged(object sender, EventArgs e)
        {
            IFeatureLayer fLayer;
            ITableFields fields;
            try
            {
                // Empty text means no point layer is available, so field lookup is skipped.
                if (cboLayer.Text != "")
                {
                    // Get a reference to the selected layer
                    fLayer = (IFeatureLayer)Core.CAUtility.ReturnLayerFromMap(cboLayer.Text, ref m_app);
                    fields = (ITableFields)fLayer;

                    // Populate classification field list
                    cboClassification.Items.Clear();
                    // Only text (esriFieldTypeString) fields are offered as classification fields.
                    for (int i = 0; i <= fields.FieldCount - 1; i++)
                    {
                        if (fields.get_Field(i).Type == esriFieldType.esriFieldTypeString)
                        {
                            // Text field
                            cboClassification.Items.Add(fields.get_Field(i).Name);
                        }
                    }
                    // ReturnNamedField gives -1 when none of the default names is present; then
                    // the first item is chosen, or nothing when the layer has no text fields.
                    int indx = Core.CAUtility.ReturnNamedField(cboClassification.Items, m_AppSettings.DefaultClassificationFields);
                    if (indx == -1)
                    {
                        if (cboClassification.Items.Count > 0)
                        {
                            cboClassification.SelectedIndex = 0;
                        }
                    }
                    else
                    {
                        cboClassification.SelectedIndex = indx;
                    }
                    // Widens the drop-down to fit the field names just added.
                    Core.CAUtility.SetDropDownSize(ref cboClassification);

                    // Update selection checkbox
                    EnableLayerSelection(ref cboLayer, ref chkSelection);

                    // Make sure next button is enabled
                    EnableNextFinish();
                }

                // Set-up tooltip
                toolTip.SetToolTip(cboLayer, cboLayer.Text);
            }
            catch (Exception err)
            {
                MessageBox.Show((string)_resourceManager.GetResource("CrimeAnalyst", "ErrorMessage") + " " +
                    (string)_resourceManager.GetResource("CrimeAnalyst", "ShortTitle") + ".\n" + err.ToString(), (string)_resourceManager.GetResource("CrimeAnalyst", "ShortTitle"));
            }
            finally
            {
                fLayer = null;
                fields = null;
            }

            return;
        }

        /// <summary>
        /// Toggles the help pane. Showing it widens the form by 288 pixels and makes it resizable
        /// so the browser fits; hiding restores the size captured in Load and the fixed border.
        /// </summary>
        private void btnShowHelp_Click(object sender, EventArgs e)
        {
            try
            {
                // The button caption is the toggle state, so both captions must come from the same
                // resource strings used here.
                if (btnShowHelp.Text == (string)_resourceManager.GetResource("CrimeAnalyst", "ShowHelp"))
                {
                    btnShowHelp.Text = (string)_resourceManager.GetResource("CrimeAnalyst", "HideHelp");
                    axWebBrowser.Visible = true;
                    this.Width += 288;
                    this.FormBorderStyle = FormBorderStyle.Sizable;
                    ShowHelp(true);
                }
                else
                {
                    btnShowHelp.Text = (string)_resourceManager.GetResource("CrimeAnalyst", "ShowHelp");
                    axWebBrowser.Visible = false;
                    // Restores height as well as width because the user may have resized the form
                    // while it was sizable.
                    this.Width = m_formSizeWidth;
                    this.Height = m_formSizeHeight;
                    this.FormBorderStyle = FormBorderStyle.FixedDialog;
                }
            }
            catch (Exception err)
            {
                MessageBox.Show((string)_resourceManager.GetResource("CrimeAnalyst", "ErrorMessage") + " " +
                    (string)_resourceManager.GetResource("CrimeAnalyst", "ShortTitle") + ".\n" + err.ToString(), (string)_resourceManager.GetResource("CrimeAnalyst", "ShortTitle"));
            }
            return;
        }

        /// <summary>
        /// Browses for the table output. The helper updates the workspace path, name and database
        /// type through ref/out parameters and returns the full path shown in the text box.
        /// </summary>
        private void btnSaveAs_Click(object sender, EventArgs e)
        {
            // Show save as dialog
            try
            {
                // Window handle is passed as an int for the browse dialog's owner.
                this.txtSaveAsTable.Text = Core.CAUtility.BrowseToSaveTable(this.Handle.ToInt32(), m_outNameTab, ref m_workSpacePathTab, ref m_outNameTab, out m_replacingObject, out m_DBTypeTab, m_AppSettings.UseSDE);
            }
            catch (Exception err)
            {
                MessageBox.Show((string)_resourceManager.GetResource("CrimeAnalyst", "ErrorMessage") + " " +
                    (string)_resourceManager.GetResource("CrimeAnalyst", "ShortTitle") + ".\n" + err.ToString(), (string)_resourceManager.GetResource("CrimeAnalyst", "ShortTitle"));
            }
            return;
        }

        /// <summary>
        /// Same as btnSaveAs_Click, but for the feature class output fields.
        /// </summary>
        private void btnSave_Click(object sender, EventArgs e)
        {
            // Show save as dialog
            try
            {
                this.txtSaveAsFC.Text = Core.CAUtility.BrowseToSaveFeatureClass(this.Handle.ToInt32(), m_outNameFC, ref m_workSpacePathFC, ref m_outNameFC, out m_replacingObject, out m_DBTypeFC, m_AppSettings.UseSDE);
            }
            catch (Exception err)
            {
                MessageBox.Show((string)_resourceManager.GetResource("CrimeAnalyst", "ErrorMessage") + " " +
                    (string)_resourceManager.GetResource("CrimeAnalyst", "ShortTitle") + ".\n" + err.ToString(), (string)_resourceManager.GetResource("CrimeAnalyst", "ShortTitle"));
            }
            return;

        }

        /// <summary>
        /// Enables the controls for the chosen output kind. Normalise, classify and label apply
        /// only to feature class output, which gets a renderer in WorkCompleted, so table output
        /// disables them. Both radios raise CheckedChanged on a switch, and the handler gives the
        /// same result each time.
        /// </summary>
        private void radTableFC_CheckedChanged(object sender, EventArgs e)
        {
            try
            {
                // The else branch covers radFC being checked, since the two radios share a
                // container and only these two are wired here.
                if (radTable.Checked)
                {
                    lblSaveAsTable.Enabled = true;
                    txtSaveAsTable.Enabled = true;
                    btnSaveAs.Enabled = true;
                    lblSaveAsFC.Enabled = false;
                    txtSaveAsFC.Enabled = false;
                    btnSave.Enabled = false;
                    lblNormalise.Enabled = false;
                    cboNormalise.Enabled = false;
                    lblLabel.Enabled = false;
                    lblClassify.Enabled = false;
                    cboClassify.Enabled = false;
                    cboLabel.Enabled = false;
                }
                else
                {
                    lblSaveAsFC.Enabled = true;
                    txtSaveAsFC.Enabled = true;
                    btnSave.Enabled = true;
                    lblSaveAsTable.Enabled = false;
                    txtSaveAsTable.Enabled = false;
                    btnSaveAs.Enabled = false;
                    lblNormalise.Enabled = true;
                    cboNormalise.Enabled = true;
                    lblLabel.Enabled = true;
                    lblClassify.Enabled = true;
                    cboClassify.Enabled = true;
                    cboLabel.Enabled = true;
                }
                EnableNextFinish();
            }
            catch (Exception err)
            {
                MessageBox.Show((string)_resourceManager.GetResource("CrimeAnalyst", "ErrorMessage") + " " +
                    (string)_resourceManager.GetResource("CrimeAnalyst", "ShortTitle") + ".\n" + err.ToString(), (string)_resourceManager.GetResource("CrimeAnalyst", "ShortTitle"));
            }
            return;
        }

        /// <summary>
        /// When the polygon layer changes, refills the carry-field list with its basic-type fields
        /// and ticks the first configured default label field present. EnableNextFinish runs even
        /// when the combo is empty, so the buttons stay correct.
        /// </summary>
        private void cboAdmin_SelectedIndexChanged(object sender, EventArgs e)
        {
            IFeatureLayer fLayer;
            ITableFields fields;
            try
            {
                if (cboAdmin.Text != "")
                {
                    // Get a reference to the selected layer
                    fLayer = (IFeatureLayer)Core.CAUtility.ReturnLayerFromMap(cboAdmin.Text, ref m_app);
                    fields = (ITableFields)fLayer;

                    // Populate classification field list
                    clbCarryFields.Items.Clear();
                    for (int i = 0; i <= fields.FieldCount - 1; i++)
                    {
                        // IsBasicFieldType filters out field types the carry list does not accept;
                        // the two true flags are passed as the helper defines them.
                        if (Core.CADataUtility.IsBasicFieldType(fields.get_Field(i).Type, true, true))
                        {
                            // Suitable field - add!
                            clbCarryFields.Items.Add(fields.get_Field(i).Name);
                        }
                    }

                    // Pick one by default
                    int indx = Core.CAUtility.ReturnNamedField(clbCarryFields.Items, m_AppSettings.DefaultLabelFields);
                    // Only one default field is ticked; -1 means none of the configured names
                    // exists on this layer.
                    if (indx != -1)
                    {
                        // This raises ItemCheck, which sets btnOK by its own rule; the
                        // EnableNextFinish call below then recomputes it for the actual current
                        // step.
                        clbCarryFields.SetItemCheckState(indx, CheckState.Checked);
                    }
                }

                // Make sure next button is enabled
                EnableNextFinish();

                // Set-up tooltip
                toolTip.SetToolTip(cboAdmin, cboAdmin.Text);
            }
            catch (Exception err)
            {
                MessageBox.Show((string)_resourceManager.GetResource("CrimeAnalyst", "ErrorMessage") + " " +
                    (string)_resourceManager.GetResource("CrimeAnalyst", "ShortTitle") + ".\n" + err.ToString(), (string)_resourceManager.GetResource("CrimeAnalyst", "ShortTitle"));
            }
            finally
            {
                fLayer = null;
                fields = null;
            }
            return;
        }

        private void clbSelect_MouseUp(object sender, MouseEventArgs e)
        {
            // Check if listbox still has two items checked;
            EnableNextFinish();
        }

        /// <summary>
        /// Sets which classification controls apply. Simple disables the field and template.
        /// Dynamic enables the field only. Classified enables both. The unmatched-values option is
        /// hidden in simple mode because WorkCompleted skips that report there. EnableNextFinish
        /// step 0 reads these Enabled flags.
        /// </summary>
        private void radMethod_CheckedChanged(object sender, EventArgs e)
        {
            //allow update of drop down box
            if (radSimple.Checked)
            {
                // Disabling cboClassification also makes InvokeCrimeCounts skip the classification
                // field, because it tests Enabled.
                this.lblClassification.Enabled = false;
                this.cboClassification.Enabled = false;
                this.cboClassTemplate.Enabled = false;
                chkShowUnmatched.Visible = false;
            }
            else if (radDynamic.Checked)
            {
                // Dynamic mode takes values from the data, so no template is needed.
                this.lblClassification.Enabled = true;
                this.cboClassification.Enabled = true;
                this.cboClassTemplate.Enabled = false;
                chkShowUnmatched.Visible = true;
            }
            else
            {
                // Classified mode, the remaining radio, needs both a field and a template.
                this.lblClassification.Enabled = true;
                this.cboClassification.Enabled = true;
                this.cboClassTemplate.Enabled = true;
                chkShowUnmatched.Visible = true;
            }
            EnableNextFinish();
        }

        /// <summary>
        /// Clears every tick by writing false into column 0; Next is then disabled because no node
        /// remains ticked.
        /// </summary>
        private void btnSelectNone_Click(object sender, EventArgs e)
        {
            foreach (TreeListNode node in treeListSelect.Nodes)
            {
                // Booleans written here display "True"/"False" as text, which matches the string
                // checks in btnOK_Click and TreeListSelect_HasSelection.
                node.SetValue(0, false);
            }
            EnableNextFinish();
        }

        private void btnSelectAll_Click(object sender, EventArgs e)
        {
            foreach (TreeListNode node in treeListSelect.Nodes)
            {
                node.SetValue(0, true);
            }
            EnableNextFinish();
        }

        /// <summary>
        /// Records the initial form size for the help toggle and restores earlier choices from the
        /// defaults object. The saved method, field, template and polygon layer are applied only
        /// when a points layer was saved.
        /// </summary>
        private void frmCACrimeCounts_Load(object sender, EventArgs e)
        {
            // Captured here, after construction, so later resizing by the help toggle can be
            // undone.
            m_formSizeHeight = this.Height;
            m_formSizeWidth = this.Width;

            // App defaults
            ArrayList layers = m_AppSettings.DefaultLayers;
            // The previously used points layer is put first so SetDefaultComboSelection prefers it
            // over the configured default layers.
            if (m_CCDefaults.pointslayer != null) layers.Insert(0, m_CCDefaults.pointslayer);
            Core.CAUtility.SetDefaultComboSelection(ref cboLayer, layers);
            // No saved points layer means no earlier run, so the constructor's choices stay.
            if (m_CCDefaults.pointslayer != null)
            {
                switch (m_CCDefaults.method)
                {
                    case 1: radSimple.Checked = true; break;
                    case 2: radDynamic.Checked = true; break;
                    default: radClassified.Checked = true; break;
                }
                // Setting Text on these drop-down lists tries to select the matching item. Setting
                // cboAdmin.Text can raise its SelectedIndexChanged, which refreshes the carry
                // fields.
                cboClassification.Text = m_CCDefaults.classfield;
                cboClassTemplate.Text = m_CCDefaults.template;
                cboAdmin.Text = m_CCDefaults.adminareas;
            }
        }

        /// <summary>
        /// Body is empty; the button's DialogResult is set to Cancel in InitializeComponent.
        /// </summary>
        private void btnCancel_Click(object sender, EventArgs e)
        {
        }

        private void cboClassification_SelectedIndexChanged(object sender, EventArgs e)
        {
            toolTip.SetToolTip(cboClassification, cboClassification.Text);
            EnableNextFinish();
        }

        private void cboClassTemplate_SelectedIndexChanged(object sender, EventArgs e)
        {
            toolTip.SetToolTip(cboClassTemplate, cboClassTemplate.Text);
            EnableNextFinish();
        }

        /// <summary>
        /// Only the tooltip is refreshed here. The Finish button does not depend on this combo's
        /// choice, because SetupLegendCombos always gives it text.
        /// </summary>
        private void cboClassify_SelectedIndexChanged(object sender, EventArgs e)
        {
            toolTip.SetToolTip(cboClassify, cboClassify.Text);
        }

        private void cboNormalise_SelectedIndexChanged(object sender, EventArgs e)
        {
            toolTip.SetToolTip(cboNormalise, cboNormalise.Text);
        }

        private void cboLabel_SelectedIndexChanged(object sender, EventArgs e)
        {
            toolTip.SetToolTip(cboLabel, cboLabel.Text);
        }

        private void txtSaveAsTable_TextChanged(object sender, EventArgs e)
        {
            toolTip.SetToolTip(txtSaveAsTable, txtSaveAsTable.Text);
        }

        private void txtSaveAsFC_TextChanged(object sender, EventArgs e)
        {
            toolTip.SetToolTip(txtSaveAsFC, txtSaveAsFC.Text);
        }

        /// <summary>
        /// ItemCheck fires before CheckedItems changes, so the count is adjusted by the new state.
        /// For example, with one item ticked, unticking it gives 1 - 1 = 0 and disables the button.
        /// </summary>
        private void clbCarryFields_ItemCheck(object sender, ItemCheckEventArgs e)
        {
            // The count before this change.
            int count = clbCarryFields.CheckedItems.Count;
            // Any new state other than Checked is treated as one fewer ticked item.
            if (e.NewValue == CheckState.Checked)
            {
                count++;
            }
            else
            {
                count--;
            }

            // The same rule as EnableNextFinish step 1: a polygon layer and at least one carry
            // field. This handler sets the button directly rather than calling EnableNextFinish.
            if (cboAdmin.Text != "" & count > 0)
            {
                btnOK.Enabled = true;
            }
            else
            {
                btnOK.Enabled = false;
            }
        }
        #region "Private Methods"

        /// <summary>
        /// Loads this form's help page into the embedded browser, or navigates to an empty address
        /// to clear it; the unused navigation arguments share one null reference.
        /// </summary>
        private void ShowHelp(bool show)
        {
            object m = null;
            if (show == true)
            {
                axWebBrowser.Navigate(Core.CAUtility.GetPanelHelpPage(c_resources), ref m, ref m, ref m, ref m);
            }
            else
            {
                axWebBrowser.Navigate("", ref m, ref m, ref m, ref m);
            }
            return;
        }

        /// <summary>
        /// Central button and title update, called after nearly every control change. OK is
        /// disabled and Back enabled first, then each step's rule may re-enable OK. Any m_curStep
        /// outside 0 to 3 leaves OK disabled.
        /// </summary>
        private void EnableNextFinish()
        {
            // Check if text is there - if s enable buttons
            // Also check end of process
            btnOK.Enabled = false;
            btnBack.Enabled = true;

            switch (m_curStep)
            {
                // Step 0 needs a point layer plus, when enabled, a classification field and a
                // template. For example, dynamic mode on a layer with no text fields leaves
                // cboClassification empty and Next disabled.
                case 0:
                    if (cboLayer.Text != "")
                    {
                        btnOK.Enabled = true;
                        // Non-short-circuit & is used, so both sides are evaluated; the result is
                        // the same as &&.
                        if (cboClassification.Enabled & cboClassification.Text == "")
                        {
                            btnOK.Enabled = false;
                        }
                        if (cboClassTemplate.Enabled & cboClassTemplate.Text == "")
                        {
                            btnOK.Enabled = false;
                        }
                    }
                    btnBack.Enabled = false;
                    this.Text = (string)_resourceManager.GetResource(c_resources, "FormName1");
                    btnOK.Text = (string)_resourceManager.GetResource("CrimeAnalyst", "Next");
                    break;
                // Step 1 needs a polygon layer and at least one ticked carry field.
                case 1:
                    if (cboAdmin.Text != "" & clbCarryFields.CheckedItems.Count > 0)
                    {
                        btnOK.Enabled = true;
                    }
                    btnBack.Enabled = true;
                    this.Text = (string)_resourceManager.GetResource(c_resources, "FormName2");
                    btnOK.Text = (string)_resourceManager.GetResource("CrimeAnalyst", "Next");
                    break;

                // Step 2 needs at least one ticked value or category.
                case 2:
                    if (TreeListSelect_HasSelection())
                    {
                        btnOK.Enabled = true;
                    }
                    this.Text = (string)_resourceManager.GetResource(c_resources, "FormName3");
                    btnOK.Text = (string)_resourceManager.GetResource("CrimeAnalyst", "Next");
                    break;

                case 3:
                    // Enable finish button
                    if (radFC.Checked)
                    {
                        // Feature class output needs both legend combos filled. SetupLegendCombos
                        // sets both, so in practice Finish is enabled on arrival. Table output is
                        // always ready.
                        if (cboNormalise.Text != "" & cboClassify.Text != "")
                        {
                            btnOK.Enabled = true;
                        }
                    }
                    else
                    {
                        btnOK.Enabled = true;
                    }
                    // Simple mode skips the value page, so its output page uses the FormName3
                    // title that the value page uses otherwise.
                    if (radSimple.Checked)
                    {
                        this.Text = (string)_resourceManager.GetResource(c_resources, "FormName3");
                    }
                    else
                    {
                        this.Text = (string)_resourceManager.GetResource(c_resources, "FormName4");
                    }
                    btnOK.Text = (string)_resourceManager.GetResource("CrimeAnalyst", "Finish");
                    break;
            }
            return;
        }

        /// <summary>
        /// Runs the count. It shows a progress dialog, resolves both layers and the carry fields,
        /// builds the processor for table or feature class output, sets the classification options
        /// when enabled, creates the output, processes the points and then calls WorkCompleted.
        /// Core and tool exceptions are shown here. Any other exception updates the progress dialog
        /// and is rethrown to btnOK_Click.
        /// </summary>
        private void InvokeCrimeCounts()
        {
            IMouseCursor pCursor = new MouseCursorClass();
            ITableFields fieldsIn, fieldsOut;
            IDisplayTable pDispTable;
            // Set only when the selection checkbox is both enabled and ticked, because
            // EnableLayerSelection disables it without clearing its tick.
            bool doSelection = false;

            try
            {
                pCursor.SetCursor(2);
                m_progDlg = new Core.UI.CAProgressDialog((string)_resourceManager.GetResource("CrimeAnalyst", "ShortTitle"), 1, this);
                m_progDlg.UpdateProgressBarMessage((string)_resourceManager.GetResource(c_resources, "Prog_Initialising"), false);
                if (chkSelection.Enabled && chkSelection.Checked == true)
                {
                    doSelection = true;
                }

                // Get input layer
                _fLayerPoints = (IFeatureLayer)Core.CAUtility.ReturnLayerFromMap(cboLayer.Text, ref m_app);
                // Both layers are found again by name, so a layer renamed in the map since the
                // combos were filled would not be found.
                _fLayerPolys = (IFeatureLayer)Core.CAUtility.ReturnLayerFromMap(cboAdmin.Text, ref m_app);

                // Output warning if old bng is used
                if (!Core.CADataUtility.CheckForOldBNGReference(_fLayerPoints.FeatureClass))
                {
                    MessageBox.Show(this, string.Format((string)_resourceManager.GetResource("CrimeAnalyst2", "WarningOldBNG"), _fLayerPoints.Name),
                        (string)_resourceManager.GetResource("CrimeAnalyst", "ShortTitle"),
                        MessageBoxButtons.OK, MessageBoxIcon.Warning);
                }
                // A warning is shown for each layer whose BNG reference check returns false;
                // processing continues after the user dismisses it.
                if (!Core.CADataUtility.CheckForOldBNGReference(_fLayerPolys.FeatureClass))
                {
                    MessageBox.Show(this, string.Format((string)_resourceManager.GetResource("CrimeAnalyst2", "WarningOldBNG"), _fLayerPolys.Name),
                        (string)_resourceManager.GetResource("CrimeAnalyst", "ShortTitle"),
                        MessageBoxButtons.OK, MessageBoxIcon.Warning);
                }

                // fieldsIn holds the polygon layer's fields (carry, normalise, label), and
                // fieldsOut the point layer's fields (classification).
                fieldsIn = (ITableFields)_fLayerPolys;
                fieldsOut = (ITableFields)_fLayerPoints;
                pDispTable = (IDisplayTable)_fLayerPoints;

                //check these fields actually exist
                if (radFC.Checked)
                {
                    //check normalise and label fields exist
                    Core.CAUtility.FindFieldByAlias(fieldsIn, cboNormalise.Text);
                    // These lookups run only for feature class output; their results are not
                    // stored.
                    Core.CAUtility.FindFieldByAlias(fieldsIn, cboLabel.Text);
                }

                // Build list of fields to copy
                List<Tools.CarryField> carryFields = new List<Tools.CarryField>();
                // Each ticked carry field is resolved to its polygon-layer index once here, so the
                // processor does not look it up again per row.
                foreach (var field in clbCarryFields.CheckedItems)
                {
                    //far more efficent to find the hash matches at this point in advance
                    Tools.CarryField cf = default(Tools.CarryField);
                    // CarryField is built from its default value with only the old name and index
                    // set; the processor fills in the rest.
                    cf.oldFieldName = field.ToString();
                    cf.oldFieldIndex = Core.CAUtility.FindFieldByAlias(fieldsIn, field.ToString());
                    carryFields.Add(cf);
                }

                // Make tool and run
                if (radFC.Checked)
                {
                    // The feature class variant also takes the configured spatial reference and XY
                    // domain for the new geometry; the table variant below has no geometry
                    // settings.
                    _processor = new Tools.CACrimeCountsProcessor(
                        carryFields,
                        m_workSpacePathFC, m_outNameFC,
                        m_AppSettings.SpatialReference, m_AppSettings.XYDomain,
                        m_DBTypeFC,
                        m_configKeyword, _fLayerPolys);
                }
                else
                {
                    _processor = new Tools.CACrimeCountsProcessor(
                        carryFields,
                        m_workSpacePathTab, m_outNameTab,
                        m_DBTypeTab,
                        m_configKeyword, _fLayerPolys);
                }

                // The selection flag and worker must be set before CreateOutputClass and
                // ProcessCrimeCounts run.
                _processor.UseSelection = doSelection;
                _processor.Bgw = backgroundWorker;

                // Enabled is the test for dynamic or classified mode, because
                // radMethod_CheckedChanged disables this combo only in simple mode.
                if (cboClassification.Enabled)
                {
                    // Classification field is a text field
                    int classFieldIndex = Core.CAUtility.FindFieldByAlias(fieldsOut, cboClassification.Text);

                    // The index comes from the layer's fields by alias, and the real field name is
                    // read from the display table, which is what the processor receives.
                    _classFieldName = pDispTable.DisplayTable.Fields.get_Field(classFieldIndex).Name;
                    _processor.ClassificationField = _classFieldName;
                    _processor.OutFieldNames = m_outFieldNames;

                    // Simple is set to false only on this path; in simple mode the processor's own
                    // setting is left unchanged.
                    _processor.Simple = false;
                }
                else
                {
                    //actually not enough to distinguish simple or not
                    _classFieldName = "";
                }

                // The dialog is shown and repainted, and DoEvents lets it draw before the long
                // synchronous calls below block the UI thread. Its maximum is set to the polygon
                // layer's row count before processing starts.
                m_progDlg.Show(this);
                m_progDlg.Invalidate(true);
                System.Windows.Forms.Application.DoEvents();

                //set things up
                _processor.CreateOutputClass();

                // Update the progress dialog
                m_progDlg.ProgressorMaxRange = Core.CAUtility.GetRowCount(_fLayerPolys, null);

                // Run
                _processor.ProcessCrimeCounts(_fLayerPoints);

                //now calculate the rest
                WorkCompleted();
            }
            catch (Core.CACoreException err)
            {
                MessageBox.Show(err.Message, (string)_resourceManager.GetResource("CrimeAnalyst", "ShortTitle"));
            }
            catch (Tools.CAToolsException toolsErr)
            {
                // Problem making tool
                MessageBox.Show(toolsErr.Message, (string)_resourceManager.GetResource("CrimeAnalyst", "ShortTitle"));
            }
            catch (Exception err)
            {
                // Marks the progress dialog finished before rethrowing, so it does not stay open
                // in a running state.
                m_progDlg.UpdateProgressBarMessage((string)_resourceManager.GetResource(c_resources, "Prog_Finishing"), true);
                throw err;
            }
            finally
            {
                pCursor = null;
                fieldsIn = null;
            }

            return;
        }

        /// <summary>
        /// Does no counting itself; it only records a pending cancel in its result.
        /// </summary>
        private void backgroundWorker_DoWork(object sender, System.ComponentModel.DoWorkEventArgs e)
        {
            // CancellationPending is set by CancelAsync in backgroundWorker_ProgressChanged.
            if (backgroundWorker.CancellationPending == true)
            {
                e.Cancel = true;
            }
            return;
        }

        /// <summary>
        /// Shows the progress message passed as UserState, then checks the dialog's cancel state.
        /// </summary>
        private void backgroundWorker_ProgressChanged(object sender, System.ComponentModel.ProgressChangedEventArgs e)
        {
            m_progDlg.UpdateProgressBarMessage(e.UserState.ToString(), false);

            // A false result from CheckCancel is treated as a stop request: CancelAsync sets
            // CancellationPending on the worker that the processor was given.
            if (m_progDlg.CheckCancel() == false)
            {
                backgroundWorker.CancelAsync();
            }

            return;
        }

        /// <summary>
        /// Finishes a run on the UI thread. It optionally lists point values that matched no
        /// category, then adds the output to the map: a feature class as a new layer with aliases,
        /// labels and a graduated renderer, or a table as a standalone table reused when the same
        /// dataset is already loaded. It then closes the form, which saves the defaults.
        /// </summary>
        private void WorkCompleted()
        {
            IFeatureLayer newFLayer = null;
            IMxDocument pMxDocument;
            string[] names;
            // Read from the processor after ProcessCrimeCounts has returned.
            long totalUnmatched = _processor.TotalUnmatched;

            // The unmatched report is made only for dynamic or classified runs with the box ticked
            // and at least one unmatched point.
            if (!radSimple.Checked && chkShowUnmatched.Checked && totalUnmatched > 0)
            {
                // The same selection rule as InvokeCrimeCounts, so the report covers the same
                // points that were counted.
                if (chkSelection.Enabled && chkSelection.Checked)
                {
                    names = _processor.ShowValuesUnMatched((IFeatureSelection)_fLayerPoints, _fLayerPoints);
                }
                else
                {
                    names = _processor.ShowValuesUnMatched(null, (IDisplayTable)_fLayerPoints);
                }
                Core.MessageBoxLog.Show((string)_resourceManager.GetResource(c_resources, "ValuesNotMatched"),
                    (string)_resourceManager.GetResource(c_resources, "FormName"), Icon, names);
            }

            // Feature class output: each legend choice is resolved from combo text to a real
            // output field name and alias before the renderer is built.
            if (radFC.Checked)
            {
                //add to map and set renderer
                string classAlias = "", classField, labelField;
                string normAlias = "", normField = "";

                // Create the new feature layer
                newFLayer = new FeatureLayerClass();
                // The layer wraps the processor's output feature class; the map only sees it after
                // AddLayer below.
                newFLayer.FeatureClass = _processor.OutFeatureClass;
                newFLayer.Name = (string)_resourceManager.GetResource(c_resources, "LayerName");

                ITableFields fields;
                fields = (ITableFields)newFLayer;

                //need to reset original field names
                foreach (CrimeCountsField field in m_outFieldNames)
                {
                    // Output fields are found by actualName and given back the alias the user saw
                    // in the value list.
                    fields.get_FieldInfo(fields.FindField(field.actualName)).Alias = field.alias;
                }

                //classification field
                if (cboClassify.Text == c_total)
                {
                    classField = c_total;
                    classAlias = c_total;
                }
                else
                {
                    // If no alias matches, the combo text itself is used as the field name and
                    // classAlias stays empty. When several aliases match, the last one wins
                    // because the loop does not break.
                    classField = cboClassify.Text; //if cbo is out of date this case would fall over
                    foreach (CrimeCountsField field in m_outFieldNames)
                    {
                        if (field.alias == cboClassify.Text)
                        {
                            classField = field.actualName;
                            classAlias = field.alias;
                        }
                    }
                }

                //field for annotation
                labelField = "";
                // Label choice mapping: Total and the area placeholder map to fixed names,
                // "<None>" means no label, and anything else is tried as a value alias and then as
                // a carry field.
                switch (cboLabel.Text)
                {
                    case c_total:
                        labelField = c_total;
                        break;
                    case c_shapeArea:
                        labelField = "Shape_Area";
                        break;
                    case "<None>":
                        labelField = "";
                        break;
                    default:
                        // For example, choosing alias "Burglary" gives that entry's actualName; if
                        // no alias is called that, the text is treated as a carry field below.
                        foreach (CrimeCountsField field in m_outFieldNames)
                        {
                            if (field.alias == cboLabel.Text)
                            {
                                labelField = field.actualName;
                                // Don't break, could be another field that clashes with the alias - want the last one
                            }
                        }
                        // GetNewName maps the polygon field name to the name it has in the output,
                        // as recorded in the processor's carry fields.
                        if (string.IsNullOrEmpty(labelField))
                        {
                            // Carry field, use name
                            labelField = Tools.CarryField.GetNewName(_processor.CarryFields, cboLabel.Text);
                        }
                        break;
                }

                //normalise field name
                switch (cboNormalise.Text)
                {
                    case c_total:
                        normField = c_total;
                        normAlias = c_total;
                        break;
                    case c_shapeArea:
                        // The area field name depends on where the output was written:
                        // "Shape.Area" for SDE, "Shape_Area" otherwise.
                        if (m_DBTypeFC == Core.CAUtility.CADataTypes.SDE)
                        {
                            normField = "Shape.Area";
                            normAlias = "Shape.Area"; //shape area is different for cgdb
                        }
                        else
                        {
                            normField = "Shape_Area";
                            normAlias = "Shape_Area"; //shape area is different for cgdb
                        }
                        break;
                    case "<None>":
                        normField = "";
                        normAlias = "";
                        break;
                    default:
                        // Same lookup order as for labels: value alias first, then carry field.
                        normField = cboNormalise.Text;
                        foreach (CrimeCountsField field in m_outFieldNames)
                        {
                            if (field.alias == cboNormalise.Text)
                            {
                                normField = field.actualName;
                                normAlias = field.alias;
                                // Don't break, could be another field that clashes with the alias - want the last one
                            }
                        }
                        // An empty alias means no value alias matched, so the text is a carry
                        // field; its output name comes from GetNewName and its alias is read back
                        // from the output class.
                        if (string.IsNullOrEmpty(normAlias))
                        {
                            // We don't know the alias in this case - it's a carry through field
                            normField = Tools.CarryField.GetNewName(_processor.CarryFields, cboNormalise.Text);
                            normAlias = _processor.OutFeatureClass.Fields.get_Field(_processor.OutFeatureClass.FindField(normField)).AliasName;
                        }
                        break;
                }

                // Sort out annotation/labels
                IGeoFeatureLayer pGFLayer;
                // Labels and the renderer are set through the geo-feature-layer view of the new
                // layer.
                pGFLayer = (IGeoFeatureLayer)newFLayer;
                // "<None>" turns no annotation on.
                if (cboLabel.Text != "<None>")
                {
                    // A name found directly in the output class is used as is; otherwise the text
                    // is tried as an alias of a value field.
                    int fieldIndx = _processor.OutFeatureClass.Fields.FindField(labelField);
                    if (fieldIndx > -1)
                    {
                        // Ok, the name is valid - felt
                        pGFLayer.DisplayField = labelField;
                        pGFLayer.DisplayAnnotation = true;
                    }
                    else
                    {
                        // Find the carry field
                        foreach (CrimeCountsField field in m_outFieldNames)
                        {
                            // Compared with labelField, which at this point holds either an output
                            // name or a carry field's new name.
                            if (field.alias == labelField)
                            {
                                pGFLayer.DisplayField = field.actualName;
                                pGFLayer.DisplayAnnotation = true;
                            }
                        }
                    }
                }

                //apply renderer to fc
                pGFLayer.Renderer = Tools.CACrimeCountsProcessor.CreateRenderer(classField, classAlias, normField, normAlias, (ITable)pGFLayer.DisplayFeatureClass,
                                                                 (decimal)m_AppSettings.CCClasses, m_AppSettings.CCColourRamp, m_AppSettings.CCInverted);


                // Need to change renderer property page as this determines what class break properties can be shown
                IRendererPropertyPage pPage = new GraduatedColorPropertyPageClass();
                // The property page class is set to the graduated colour page so the layer
                // properties dialog matches the class-break renderer just applied.
                pGFLayer.RendererPropertyPageClassID = pPage.ClassID;


                // Add layer to display
                pMxDocument = (IMxDocument)m_app.Document;
                // The layer is added to the focus map, then the view and table of contents are
                // refreshed so it appears at once.
                IActiveView pAV = pMxDocument.ActiveView;
                pAV.FocusMap.AddLayer(newFLayer);
                pAV.Refresh();
                pMxDocument.UpdateContents();
            }
            else
            {
                // Check to see if standalone table already exists - if so update instead of creating a new one
                IStandaloneTable pSAT = null;
                // Table output: an existing standalone table is matched by workspace path and
                // browse name.
                IDataset pDSNew = (IDataset)_processor.OutTable;
                pMxDocument = (IMxDocument)m_app.Document;
                IStandaloneTableCollection pSATCol = (IStandaloneTableCollection)pMxDocument.FocusMap;
                bool doesAlreadyExist = false;

                // Scans every standalone table in the focus map; the loop breaks on a match so
                // pSAT still refers to the matched table afterwards.
                for (int i = 0; i <= pSATCol.StandaloneTableCount - 1; i++)
                {
                    // Review existing tables for a match
                    pSAT = pSATCol.get_StandaloneTable(i);
                    if (pSAT.Table != null) // In some circumstances the table can be valid, but have no database
                    {
                        IDataset tableDataset = (IDataset)pSAT.Table;
                        // Both workspace path and browse name must match. Non-short-circuit &
                        // evaluates both comparisons.
                        if (tableDataset.Workspace.PathName == pDSNew.Workspace.PathName &
                            tableDataset.BrowseName == pDSNew.BrowseName)
                        {
                            doesAlreadyExist = true;
                            break;
                        }
                    }
                }

                // A new table is added and opened in a window; a match is only refreshed so the
                // map does not list the same dataset twice.
                if (doesAlreadyExist == false)
                {
                    // Add the new table
                    pSAT = AddStandaloneTable(_processor.OutTable, m_app, m_outNameTab, true, m_outFieldNames);
                }
                else
                {
                    // Update existing standalone
                    Core.CAUtility.UpdateTable(null, pSAT, null);
                }
            }


            // We're finished
            m_progDlg.UpdateProgressBarMessage((string)_resourceManager.GetResource(c_resources, "Prog_Finishing"), true);
            // Closing raises frmCACrimeCounts_Closed, which stores the choices in the defaults
            // object.
            this.Close();
        }

        /// <summary>
        /// Handles the worker's completion. It marks the progress dialog as completing and shows
        /// any error from an uncancelled run, giving Core and tool exceptions their message only
        /// and others the full text. The finally block marks the dialog finished whatever happens.
        /// </summary>
        private void backgroundWorker_RunWorkerCompleted(object sender, System.ComponentModel.RunWorkerCompletedEventArgs e)
        {
            // Completed hourglass
            try
            {
                m_progDlg.IsCompleting = true;  // ensures that if there were problems exiting function, progress bar colour is changed to red
                // Errors are ignored when the run was cancelled.
                if (e.Cancelled == false && e.Error != null)
                {
                    // Non-short-circuit | evaluates both type tests; the result equals ||.
                    if (e.Error is Tools.CAToolsException | e.Error is Core.CACoreException)
                    {
                        MessageBox.Show(e.Error.Message, (string)_resourceManager.GetResource("CrimeAnalyst", "ShortTitle"));
                    }
                    else
                    {
                        MessageBox.Show((string)_resourceManager.GetResource("CrimeAnalyst", "ErrorMessage") + " " +
                            (string)_resourceManager.GetResource("CrimeAnalyst", "ShortTitle") + ".\n" + e.Error.ToString(), (string)_resourceManager.GetResource("CrimeAnalyst", "ShortTitle"));
                    }
                }
            }
            catch (Exception err)
            {
                MessageBox.Show((string)_resourceManager.GetResource("CrimeAnalyst", "ErrorMessage") + " " +
                    (string)_resourceManager.GetResource("CrimeAnalyst", "ShortTitle") + ".\n" + err.ToString(), (string)_resourceManager.GetResource("CrimeAnalyst", "ShortTitle"));
            }
            finally
            {
                m_progDlg.UpdateProgressBarMessage((string)_resourceManager.GetResource(c_resources, "Prog_Finishing"), true);
            }
            return;
        }

        /// <summary>
        /// Updates the "use selected features" checkbox for the layer named in the combo. Its
        /// caption includes the selection count, for example UseSelected, then " (12 ",
        /// UseSelected2 and ")". It is enabled only when at least one feature is selected. The tick
        /// is not cleared when disabled, so callers test Enabled together with Checked.
        /// </summary>
        private void EnableLayerSelection(ref System.Windows.Forms.ComboBox combo, ref System.Windows.Forms.CheckBox checkBox)
        {
            // Look to see if the layer has a selection available - if so enable the 'use selection' tickbox...
            ILayer layer;
            IFeatureSelection fSelect;
            ITableCapabilities Datacapability;
            IFeatureLayer fLayerPoints;

            try
            {
                // No layer name: plain caption and disabled.
                if (combo.Text != "")
                {
                    // Get reference to the layer
                    layer = Core.CAUtility.ReturnLayerFromMap(combo.Text, ref m_app);
                    fLayerPoints = (IFeatureLayer)layer;
                    // The feature class is asked whether it supports selection before the layer's
                    // selection set is read.
                    Datacapability = (ITableCapabilities)fLayerPoints.FeatureClass;

                    // Does the dataset have selection
                    if (Datacapability.CanSelect)
                    {
                        fSelect = (IFeatureSelection)layer;
                        // Caption shows the number of selected features even when it is zero.
                        int layerCount = fSelect.SelectionSet.Count;
                        checkBox.Text = (string)_resourceManager.GetResource(c_resources, "UseSelected") + " (" + layerCount.ToString() + " " +
                            (string)_resourceManager.GetResource(c_resources, "UseSelected2") + ")";

                        // With zero selected features the box is disabled.
                        if (layerCount > 0)
                        {
                            // Do something because the layer contains a selection
                            checkBox.Enabled = true;
                        }
                        else
                        {
                            checkBox.Enabled = false;
                        }
                    }
                    else
                    {
                        checkBox.Text = (string)_resourceManager.GetResource(c_resources, "UseSelected");
                        checkBox.Enabled = false;
                    }
                }
                else
                {
                    checkBox.Text = (string)_resourceManager.GetResource(c_resources, "UseSelected");
                    checkBox.Enabled = false;
                }
            }
            catch (Exception err)
            {
                MessageBox.Show((string)_resourceManager.GetResource("CrimeAnalyst", "ErrorMessage") + " " +
                    (string)_resourceManager.GetResource("CrimeAnalyst", "ShortTitle") + ".\n" + err.ToString(), (string)_resourceManager.GetResource("CrimeAnalyst", "ShortTitle"));
            }
            finally
            {
                layer = null;
                fSelect = null;
                Datacapability = null;
                fLayerPoints = null;
            }

            return;
        }

        /// <summary>
        /// Fills the output page's Normalise, Label and Classify combos. Non-simple mode offers
        /// Total plus each value alias. Simple mode offers Total only for Classify. Both add carry
        /// fields to Label, and numeric carry fields to Normalise. Defaults are "&lt;None&gt;" for
        /// Normalise and Total for Label and Classify.
        /// </summary>
        private void SetupLegendCombos()
        {
            try
            {
                IFeatureLayer fLayerPolys;
                ITableFields fields;

                // Aliases come from m_outFieldNames, so that list must be rebuilt before this
                // runs.
                if (!radSimple.Checked)
                {
                    cboNormalise.Items.Clear();
                    cboNormalise.Items.Add(c_shapeArea);
                    cboNormalise.Items.Add("<None>");
                    cboNormalise.Items.Add(c_total);

                    cboLabel.Items.Clear();
                    cboLabel.Items.Add("<None>");
                    cboLabel.Items.Add(c_total);

                    cboClassify.Items.Clear();
                    cboClassify.Items.Add(c_total);

                    // Each alias is offered in all three combos; WorkCompleted later maps the
                    // chosen alias back to its real field name.
                    foreach (CrimeCountsField field in m_outFieldNames)
                    {
                        cboNormalise.Items.Add(field.alias);
                        cboLabel.Items.Add(field.alias);
                        cboClassify.Items.Add(field.alias);
                    }

                    //for carry fields
                    cboNormalise.Text = "<None>";
                    cboLabel.Text = c_total;
                    cboClassify.Text = c_total;

                    // The polygon layer is looked up again to read the carry fields' types.
                    fLayerPolys = (IFeatureLayer)Core.CAUtility.ReturnLayerFromMap(cboAdmin.Text, ref m_app);
                    fields = (ITableFields)fLayerPolys;

                    // Copy fields
                    foreach (var field in clbCarryFields.CheckedItems)
                    {
                        // Always add to labelfield
                        cboLabel.Items.Add(field.ToString());

                        // Depending on field type decide whether to add to normalise
                        esriFieldType fieldType = fields.get_Field(Core.CAUtility.FindFieldByAlias(fields, field.ToString())).Type;
                        // Numeric carry fields are offered for Normalise; every carry field is
                        // offered for Label. A carry field named like a value alias is resolved as
                        // the alias in WorkCompleted, because aliases are checked first.
                        if (Core.CADataUtility.IsNumericFieldType(fieldType, false))
                        {
                            // Numeric - add to normalise list
                            cboNormalise.Items.Add(field.ToString());
                        }
                    }
                }
                else
                {
                    // Simple mode has no value fields, so only the fixed entries and carry fields
                    // are offered.
                    cboNormalise.Items.Clear();
                    cboNormalise.Items.Add(c_shapeArea);
                    cboNormalise.Items.Add("<None>");
                    cboNormalise.Items.Add(c_total);
                    cboNormalise.Text = "<None>";

                    cboLabel.Items.Clear();
                    cboLabel.Items.Add("<None>");
                    cboLabel.Items.Add(c_total);
                    cboLabel.Text = c_total;

                    fLayerPolys = (IFeatureLayer)Core.CAUtility.ReturnLayerFromMap(cboAdmin.Text, ref m_app);
                    fields = (ITableFields)fLayerPolys;

                    // Copy fields
                    foreach (var field in clbCarryFields.CheckedItems)
                    {
                        // Always add to labelfield
                        cboLabel.Items.Add(field.ToString());

                        // Depending on field type decide whether to add to normalise
                        esriFieldType fieldType = fields.get_Field(Core.CAUtility.FindFieldByAlias(fields, field.ToString())).Type;
                        if (Core.CADataUtility.IsNumericFieldType(fieldType, false))
                        {
                            // Numeric - add to normalise list
                            cboNormalise.Items.Add(field.ToString());
                        }
                    }
                    // Classify offers only Total here, since no other count fields exist in simple
                    // mode.
                    cboClassify.Items.Clear();
                    cboClassify.Items.Add(c_total);
                    cboClassify.Text = c_total;
                }
                // The combos are widened after filling, because item lengths are only known now.
                Core.CAUtility.SetDropDownSize(ref cboClassify);
                Core.CAUtility.SetDropDownSize(ref cboNormalise);
                Core.CAUtility.SetDropDownSize(ref cboLabel);
            }
            catch (Exception err)
            {
                MessageBox.Show((string)_resourceManager.GetResource("CrimeAnalyst", "ErrorMessage") + " " +
                    (string)_resourceManager.GetResource("CrimeAnalyst", "ShortTitle") + ".\n" + err.ToString(), (string)_resourceManager.GetResource("CrimeAnalyst", "ShortTitle"));
            }
            return;

        }


        /// <summary>
        /// Builds an HSV algorithmic ramp from colour1 to colour2 with classCount colours. The
        /// success flag from CreateRamp is not inspected, so null is returned only when a call
        /// throws.
        /// </summary>
        private IColorRamp CreateAlgColourRamp(IColor colour1, IColor colour2, int classCount)
        {
            // Creates an algorithmic colour ramp - returns null if failure to create
            IAlgorithmicColorRamp pA;
            try
            {
                pA = new AlgorithmicColorRampClass();
                pA.Algorithm = esriColorRampAlgorithm.esriHSVAlgorithm;
                pA.FromColor = colour1;
                pA.ToColor = colour2;
                pA.Size = classCount;

                // CreateRamp reports success through this out flag.
                bool ok;
                pA.CreateRamp(out ok);

                return pA;

            }
            catch (Exception err)
            {
                MessageBox.Show((string)_resourceManager.GetResource("CrimeAnalyst", "ErrorMessage") + " " +
                    (string)_resourceManager.GetResource("CrimeAnalyst", "ShortTitle") + ".\n" + err.ToString(), (string)_resourceManager.GetResource("CrimeAnalyst", "ShortTitle"));
                return null;
            }
            finally
            {
                pA = null;
            }
        }

        /// <summary>
        /// Fills the value tree for step 2. Templates come from the saved list. Dynamic values are
        /// the unique values of the classification field, drawn from the selected features when
        /// chkSelection is ticked and enabled, and otherwise from the layer's display table.
        /// </summary>
        private void SetupForAdvanced()
        {
            IFeatureLayer fLayer;
            IFeatureSelection fSelect;
            ITableFields fields;
            IDisplayTable dataSource;
            ISelectionSet featureSelection;
            object ds;

            try
            {
                // Get reference to layer data
                fLayer = (IFeatureLayer)Core.CAUtility.ReturnLayerFromMap(cboLayer.Text, ref m_app);
                fSelect = (IFeatureSelection)fLayer;
                fields = (ITableFields)fLayer;
                dataSource = (IDisplayTable)fLayer;

                // Make sure there is a selection to process
                featureSelection = fSelect.SelectionSet;
                // The classification field's index on the point layer, used only by the dynamic
                // branch.
                int fieldIndx = Core.CAUtility.FindFieldByAlias(fields, cboClassification.Text);

                // Fill list
                if (radClassified.Checked)
                {
                    PopulateListWithClassification();
                }
                else
                {
                    // The same selection rule as elsewhere: the selected features are used only
                    // when the checkbox is enabled and ticked.
                    if (chkSelection.Enabled && chkSelection.Checked)
                    {
                        ds = (ISelectionSet)featureSelection;
                    }
                    else
                    {
                        ds = (IDisplayTable)dataSource;
                    }

                    // ds is passed as object so the loader can choose its unique-values overload
                    // by testing which interface the object supports.
                    LoadDynamicClassifications(ref ds, fieldIndx);
                }
            }
            catch (Exception err)
            {
                MessageBox.Show((string)_resourceManager.GetResource("CrimeAnalyst", "ErrorMessage") + " " +
                    (string)_resourceManager.GetResource("CrimeAnalyst", "ShortTitle") + ".\n" + err.ToString(), (string)_resourceManager.GetResource("CrimeAnalyst", "ShortTitle"));
            }
            finally
            {
                fLayer = null;
                fSelect = null;
                fields = null;
                dataSource = null;
                featureSelection = null;
                ds = null;
            }
            return;
        }

        /// <summary>
        /// Fills the value tree with the unique values of the given field, read from a table or
        /// from a selection set. Each value starts ticked and without a Tag, so GetFields treats it
        /// as one exact value. Errors are reported and leave the tree as far as it got.
        /// </summary>
        private void LoadDynamicClassifications(ref object dataSource, int fieldIndex)
        {
            ArrayList fieldVals = new ArrayList();
            ITable dataTable;
            ISelectionSet selectionSet;
            try
            {
                Form ownerForm;
                ownerForm = this;
                // An object that supports ITable uses the table overload; anything else is cast to
                // ISelectionSet.
                if (dataSource is ITable)
                {
                    dataTable = (ITable)dataSource;
                    fieldVals = Core.CADataUtility.GetUniqueValues(0, false, ref dataTable, fieldIndex, ref ownerForm);
                }
                else
                {
                    selectionSet = (ISelectionSet)dataSource;
                    fieldVals = Core.CADataUtility.GetUniqueValues(0, false, ref selectionSet, fieldIndex, ref ownerForm);
                }

                treeListSelect.ClearNodes();
                // Begin/EndUnboundLoad bracket the appends so the tree updates once rather than
                // per node.
                treeListSelect.BeginUnboundLoad();
                foreach (string val in fieldVals)
                {
                    // A parent of -1 makes each node a root node; column 0 is the tick (true) and
                    // column 1 the value.
                    treeListSelect.AppendNode(new object[] { true, val }, -1);
                }
                treeListSelect.EndUnboundLoad();
            }
            catch (Exception err)
            {
                MessageBox.Show((string)_resourceManager.GetResource("CrimeAnalyst", "ErrorMessage") + " " +
                    (string)_resourceManager.GetResource("CrimeAnalyst", "ShortTitle") + ".\n" + err.ToString(), (string)_resourceManager.GetResource("CrimeAnalyst", "ShortTitle"));
            }
            finally
            {
                selectionSet = null;
                dataTable = null;
            }
        }

        /// <summary>
        /// Fills the value tree with the categories of the saved template named in
        /// cboClassTemplate. Each node is ticked, shows the category alias, and carries its list of
        /// possible values in Tag for GetFields.
        /// </summary>
        private void PopulateListWithClassification()
        {
            Classification classification = new Classification();
            // If no saved template has the chosen name, elements stays null, so the loop below
            // raises and the catch reports it.
            classification.elements = null;

            try
            {
                //Get this classification
                foreach (Classification theClass in m_savedClasses)
                {
                    // The first template with a matching name is used.
                    if (theClass.name == cboClassTemplate.Text)
                    {
                        classification = theClass;
                        break;
                    }
                }

                // Add the classification in tree list format
                treeListSelect.ClearNodes();
                treeListSelect.BeginUnboundLoad();
                foreach (ClassificationElement element in classification.elements)
                {
                    // A category without stored values starts from an empty list, which
                    // GetElementValues receives by ref and may fill.
                    ArrayList poss = element.possibleValues ?? new ArrayList();
                    ClassificationElement.GetElementValues(element, ref poss);
                    TreeListNode node = treeListSelect.AppendNode(new object[] { true, element.alias }, -1);
                    // GetFields reads this list to build the quoted value list for the category.
                    node.Tag = poss;
                }
                treeListSelect.EndUnboundLoad();
            }
            catch (Exception err)
            {
                MessageBox.Show((string)_resourceManager.GetResource("CrimeAnalyst", "ErrorMessage") + " " +
                    (string)_resourceManager.GetResource("CrimeAnalyst", "ShortTitle") + ".\n" + err.ToString(), (string)_resourceManager.GetResource("CrimeAnalyst", "ShortTitle"));
            }
            return;
        }

        /// <summary>
        /// Loads the saved templates into m_savedClasses. On failure the error is shown and
        /// m_savedClasses keeps its previous value.
        /// </summary>
        private void LoadExistingConfigurations()
        {
            try
            {
                // Load the configurations that have previously been saved
                CACrimeCountsClasses pCCC = new CACrimeCountsClasses();
                pCCC.LoadAppSettings();
                // Keeps the settings object's list; PopulateListWithClassification searches it
                // later by name.
                m_savedClasses = pCCC.Classifications;
            }
            catch (Exception err)
            {
                MessageBox.Show((string)_resourceManager.GetResource("CrimeAnalyst", "ErrorMessage") + " " +
                    (string)_resourceManager.GetResource("CrimeAnalyst", "ShortTitle") + ".\n" + err.ToString(), (string)_resourceManager.GetResource("CrimeAnalyst", "ShortTitle"));
            }
            return;
        }

        /// <summary>
        /// Lists the saved template names in cboClassTemplate and selects the first.
        /// cboClassTemplate is sorted, so that is the first name in sort order.
        /// </summary>
        private void PopulateComboWithClassifications()
        {
            try
            {
                LoadExistingConfigurations();
                // If loading failed and m_savedClasses is null, this loop raises and the catch
                // below reports it.
                foreach (Classification con in m_savedClasses)
                {
                    this.cboClassTemplate.Items.Add(con.name);
                }
                // No templates leaves the combo empty, and EnableNextFinish then blocks Next in
                // classified mode.
                if (this.cboClassTemplate.Items.Count > 0)
                {
                    this.cboClassTemplate.SelectedIndex = 0;
                }
            }
            catch (Exception err)
            {
                MessageBox.Show((string)_resourceManager.GetResource("CrimeAnalyst", "ErrorMessage") + " " +
                    (string)_resourceManager.GetResource("CrimeAnalyst", "ShortTitle") + ".\n" + err.ToString(), (string)_resourceManager.GetResource("CrimeAnalyst", "ShortTitle"));
            }

            return;
        }


        /// <summary>
        /// Adds the table to the focus map as a standalone table named name, switches the table of
        /// contents to its Source view, and opens it in a table window with alias headings. It
        /// optionally hides field 0 and restores value aliases. Exceptions are not caught here and
        /// pass to the caller; the finally block releases the table window COM object.
        /// </summary>
        private static IStandaloneTable AddStandaloneTable(ITable table, IApplication app, string name, bool hideOidField, List<CrimeCountsField> crimeCountsFields)
        {
            IMxDocument pMxDocument = null;
            IMap pMap = null;
            IStandaloneTable pTable = null;
            IStandaloneTableCollection pCol = null;
            ITableWindow2 pTableWindow = null;

            //for original field names
            ITableFields fields;
            try
            {
                pMxDocument = (IMxDocument)app.Document;
                pMap = pMxDocument.FocusMap;
                pTable = new StandaloneTableClass();
                pTable.Table = table;
                pTable.Name = name;
                pCol = (IStandaloneTableCollection)pMap;
                // The table must be in the map's collection before the table window is pointed at
                // it.
                pCol.AddStandaloneTable(pTable);

                // Make source list active
                for (int i = 0; i <= pMxDocument.ContentsViewCount - 1; i++)
                {
                    // Contents views are matched by their Name "Source"; the last one with that
                    // name becomes current.
                    if (pMxDocument.get_ContentsView(i).Name == "Source")
                    {
                        pMxDocument.CurrentContentsView = pMxDocument.get_ContentsView(i);
                    }
                }

                // Show the table in a table window
                pTableWindow = new TableWindowClass();
                pTableWindow.StandaloneTable = pTable;
                pTableWindow.TableSelectionAction = esriTableSelectionActions.esriNoAction;
                pTableWindow.ShowSelected = false;
                // Headings show aliases, which are set just below from crimeCountsFields.
                pTableWindow.ShowAliasNamesInColumnHeadings = true;
                pTableWindow.Application = app;

                //get rid of oid field
                fields = (ITableFields)pTable;
                if (hideOidField)
                {
                    // Field 0 is treated as the one to hide when hideOidField is true.
                    fields.get_FieldInfo(0).Visible = false;
                }

                //need to reset original field names
                foreach (CrimeCountsField field in crimeCountsFields)
                {
                    // Each output field is found by actualName and given back the alias shown to
                    // the user.
                    fields.get_FieldInfo(fields.FindField(field.actualName)).Alias = field.alias;
                }

                // Make the window visible
                pTableWindow.Show(true);
                pMxDocument.UpdateContents();

                return pTable;
            }
            finally
            {
                // Releases the window's COM reference once it has been shown; the map keeps the
                // standalone table.
                Core.CAUtility.ReleaseComObjects(pTableWindow);
                pMxDocument = null;
                pMap = null;
                pCol = null;
                pTableWindow = null;
                fields = null;
            }
        }

        /// <summary>
        /// Turns one ticked tree node into a CrimeCountsField and adds it to fieldList. The node
        /// text becomes the alias. searchValues becomes a comma-separated list of single-quoted
        /// values with embedded quotes doubled. actualName is left empty here.
        /// </summary>
        private void GetFields(ref List<CrimeCountsField> fieldList, TreeListNode node)
        {
            // Fill a hash with the fields for this node
            CrimeCountsField searchField;
            // Starts from the type's default value so only the fields set below carry data.
            searchField = default(CrimeCountsField);

            // Set Alias
            searchField.alias = node.GetValue(1).ToString();

            // Set search values
            if (node.Tag != null)
            {
                string searchString = "";
                ArrayList searchVals = (ArrayList)node.Tag;

                // Template node: for example Tag values O'Neil and Smith give 'O''Neil','Smith'.
                // An empty list gives an empty string after the trailing comma is trimmed.
                foreach (string searchVal in searchVals)
                {
                    string valReplaced;
                    // Single quotes are doubled so each value stays one quoted literal.
                    if (searchVal.IndexOf("'") != -1)
                    {
                        valReplaced = searchVal.Replace("'", "''");
                    }
                    else
                    {
                        valReplaced = searchVal;
                    }
                    searchString = searchString + "'" + valReplaced + "',";
                }
                // Removes the comma left after the last value.
                searchField.searchValues = searchString.TrimEnd(',');
            }
            else
            {
                // Is an exact value - add inverted commas
                searchField.searchValues = "'" + node.GetValue(1).ToString().Replace("'", "''") + "'";
            }

            // Empty at this point; WorkCompleted uses actualName to look up output fields.
            searchField.actualName = "";

            // Add to list
            fieldList.Add(searchField);

            return;
        }

        #endregion

        #region "Public Properties"

        /// <summary>
        /// The same defaults object given to the constructor; it holds the user's choices once the
        /// form has closed.
        /// </summary>
        public CrimeCountsDefaults Defaults
        {
            get { return m_CCDefaults; }
        }

        #endregion
    }
}
