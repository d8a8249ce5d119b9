/*
 * Runs a four-step wizard dialog that builds, edits or deletes saved crime-count classifications,
 * with the step held in m_curStep: 0 picks the operation, 1 shows a checkable tree of classes
 * (treeListSelect), 2 shows the chosen classes with editable value lists (treeListGroup), and 3
 * takes a name or confirms a delete. btnOK_Click and btnBack_Click swap panel visibility and move
 * the step. After every change EnableNextFinish recomputes the Next/Back state and captions.
 * Classes come from a saved classification through GetElement, from the unique values of a map
 * layer or table field through btnLoad_Click, or from Add Class. Context-menu handlers merge,
 * split, copy and move nodes in treeListSelect, and keep the originals of each group under a root
 * in treeListHidden. On finish the group tree becomes a Classification appended to the
 * CACrimeCountsClasses loaded at start-up, or a name is deleted from it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using ESRI.ArcGIS.ArcMapUI;
using ESRI.ArcGIS.Carto;
using ESRI.ArcGIS.DataSourcesGDB;
using ESRI.ArcGIS.Display;
using ESRI.ArcGIS.Framework;
using ESRI.ArcGIS.Geodatabase;

using ZALLETIA.CrimeAnalyst.Core;
using ZALLETIA.CrimeAnalyst.Configuration;
using DevExpress.XtraTreeList;
using DevExpress.XtraTreeList.Nodes;


namespace ZALLETIA.CrimeAnalyst.Desktop.UI.CrimeCounts {
	public class frmCACrimeCountsConfiguration : System.Windows.Forms.Form {
		#region Constants
		/// <summary>
		/// Resource group for this dialog's own strings. Shared captions such as OK, Next and Save
		/// come from the "CrimeAnalyst" group.
		/// </summary>
		const string c_resources = "CCConfig"; // Resource manager resources
        const string c_ccResources = "CrimeCounts"; // Resource manager resources
		#endregion

        #region Class Private Variables
        /// <summary>
        /// Form size captured in the Load handler. btnShowHelp_Click restores it when the help
        /// browser is hidden again.
        /// </summary>
        private int m_formSizeWidth;
		private int m_formSizeHeight;
		/// <summary>
		/// Wizard position: 0 input, 1 select, 2 group, 3 output. The delete path jumps from 0
		/// straight to 3 and back.
		/// </summary>
		private int m_curStep;

		private CAApplicationSettings	m_AppSettings = null;
		private IApplication m_app;

		/// <summary>
		/// Saved classifications loaded by LoadExistingConfigurations. They fill both combo boxes,
		/// feed PopulateListWithClassification, and are the target of InvokeSave and InvokeDelete.
		/// </summary>
		private CACrimeCountsClasses	m_savedClasses;
		/// <summary>
		/// Classification found by name in PopulateListWithClassification, whose elements seed
		/// treeListSelect.
		/// </summary>
		private Classification			m_currentClassification;

        private CAResourceManager _resManager = CAResourceManager.Instance;
        #endregion

        #region Controls Creation

        private System.Windows.Forms.Panel pnlInputData;
		private System.Windows.Forms.PictureBox pictureBox1;
		private System.Windows.Forms.Label lblInput;
		private System.Windows.Forms.RadioButton radCreateNew;
		private System.Windows.Forms.RadioButton radDeleteClassification;
		private System.Windows.Forms.Panel panel1;
		private System.Windows.Forms.PictureBox picBranding;
		private System.Windows.Forms.Button btnSelectNone;
		private System.Windows.Forms.Button btnShowHelp;
		private System.Windows.Forms.Button btnOK;
		private System.Windows.Forms.Button btnCancel;
		private System.Windows.Forms.Button btnBack;
		private System.Windows.Forms.Button btnSelectAll;
		private System.Windows.Forms.Panel pnlGroup;
		private DevExpress.XtraTreeList.TreeList treeListGroup;
		private System.Windows.Forms.Panel pnlSelect;
		private DevExpress.XtraTreeList.TreeList treeListSelect;
		private System.Windows.Forms.Label lblSelect;
		private DevExpress.XtraTreeList.Columns.TreeListColumn treeListColAlias;
		private DevExpress.XtraTreeList.Columns.TreeListColumn treeListColValues;
		private DevExpress.XtraTreeList.Columns.TreeListColumn tlcSelect;
		private DevExpress.XtraTreeList.Columns.TreeListColumn tlcDescription;
		private System.Windows.Forms.ComboBox cboDeleteClassification;
		private System.Windows.Forms.Label lblDeleteClassification;
		private System.Windows.Forms.Splitter splitter1;
		private System.Windows.Forms.ToolTip toolTip;
		private System.Windows.Forms.Panel pnlOutput;
		private System.Windows.Forms.PictureBox pictureBox2;
		private System.Windows.Forms.Label lblOutput;
		private System.Windows.Forms.MenuItem mnuGroup;
		private System.Windows.Forms.MenuItem mnuUnGroup;
		private System.Windows.Forms.TextBox txtName;
		private System.Windows.Forms.Label lblName;
		private System.Windows.Forms.ComboBox cboCurrentClassifications;
		private System.Windows.Forms.RadioButton radCreateCurrent;
		private System.Windows.Forms.Label lblCurrentClassification;
		private System.Windows.Forms.Label lblGroup;
		private System.Windows.Forms.Button btnAddClass;
		private System.Windows.Forms.Label lblNote;
		private System.Windows.Forms.Panel pnlName;
		private System.Windows.Forms.Panel pnlConfirmDelete;
		private System.Windows.Forms.Label lblConfirmDelete;
		private System.Windows.Forms.MenuItem mnuExplode;
		private System.Windows.Forms.ContextMenu contextMenu;
		private System.Windows.Forms.MenuItem mnuCopy;
		private System.Windows.Forms.MenuItem mnuSendToTop;
		private DevExpress.XtraTreeList.Columns.TreeListColumn tlcName;
		private DevExpress.XtraTreeList.TreeList treeListHidden;
		private DevExpress.XtraTreeList.Columns.TreeListColumn treeListColumn1;
		private DevExpress.XtraTreeList.Columns.TreeListColumn treeListColumn2;
		private DevExpress.XtraTreeList.Columns.TreeListColumn treeListColumn3;
		private DevExpress.XtraEditors.Repository.RepositoryItemCheckEdit repositoryItemCheckEdit1;
		private DevExpress.XtraEditors.Repository.RepositoryItemTextEdit repositoryItemTextEdit1;
		private DevExpress.XtraEditors.Repository.RepositoryItemMemoExEdit repositoryItemMemoExEdit1;
		private System.Windows.Forms.Button btnLoad;
		/// <summary>
		/// Help pane docked beside the wizard. It is hidden at start and toggled by
		/// btnShowHelp_Click.
		/// </summary>
		private ZALLETIA.AxSHDocVw.AxWebBrowser axWebBrowser;

		private System.ComponentModel.IContainer components;
		#endregion

		#region Class Constructor, Destructor and Methods
		/// <summary>
		/// Builds the controls, loads settings and saved classifications, localises captions and
		/// leaves the dialog on step 0 with the input panel showing.
		/// </summary>
		public frmCACrimeCountsConfiguration(IApplication app) {
            try {
                // Required for Windows Form Designer support
                InitializeComponent();
            } catch (Exception exc) {
                MessageBox.Show((string)_resManager.GetResource("CrimeAnalyst", "ErrorMessage") + " " + (string)_resManager.GetResource("CrimeAnalyst", "ShortTitle") + ".\n" + exc.ToString(), (string)_resManager.GetResource("CrimeAnalyst", "ShortTitle"));
            }
			
            // The cursor is changed for the duration of setup. It is reset in both catch and
            // finally, so it reverts whether or not setup throws.
            IMouseCursor mouseCursor = new ESRI.ArcGIS.Framework.MouseCursorClass();
			try {

				mouseCursor.SetCursor(2);

				// Intialise
				m_app = app;
				m_AppSettings = new CAApplicationSettings();
				m_AppSettings.LoadAppSettings();

                btnOK.Text = (string)_resManager.GetResource("CrimeAnalyst", "OK");
                btnCancel.Text = (string)_resManager.GetResource("CrimeAnalyst", "Cancel");
                btnBack.Text = (string)_resManager.GetResource("CrimeAnalyst", "Back");

				this.Text = (string)_resManager.GetResource(c_resources, "FormName1");
				
				this.Icon = (System.Drawing.Icon) _resManager.GetResource(c_resources, "FunctionIcon");

				Form formObject = this;
                CAUtility.SetToolTipAndCaptions(c_resources, ref formObject, ref toolTip);

				// Start state: only the input panel is visible, Back is off, and OK reads Next
				// until step 3 relabels it.
				m_curStep = 0;

				pnlInputData.Visible = true;
				pnlGroup.Visible = false;
				pnlSelect.Visible = false;
				btnSelectAll.Visible = false;
				btnSelectNone.Visible = false;
				pnlOutput.Visible = false;

				btnBack.Enabled = false;

                btnOK.Text = (string)_resManager.GetResource("CrimeAnalyst", "Next");
				// The Load handler records this width as the collapsed size that hiding help
				// returns to.
				this.Width = 504;

				// Must run before radOperation_CheckedChanged and EnableNextFinish. Step 0 enables
				// Next for the current or delete options only when the combo has text, and the
				// combos stay empty until this call fills them.
				PopulateComboWithClassificationNames();

                picBranding.Image = (Image)_resManager.GetBranding();

				axWebBrowser.Visible = false;

                btnShowHelp.Text = (string)_resManager.GetResource("CrimeAnalyst", "ShowHelp");

				// Brings the combos' enabled state in line with the default radio. radCreateNew is
				// checked in InitializeComponent, so both combos end up disabled.
				radOperation_CheckedChanged(null,null);
				EnableNextFinish();

				// Disable load button if no map Layers and No standaloneTables
				IMxDocument pDoc = (IMxDocument)m_app.Document;
				IStandaloneTableCollection standAloneTables = (IStandaloneTableCollection)pDoc.FocusMap;

				if ( pDoc.ActiveView.FocusMap.LayerCount == 0 & standAloneTables.StandaloneTableCount == 0) {
					btnLoad.Enabled = false;
				}
				pDoc = null;
				standAloneTables = null;

				// Context menu
				mnuGroup.Text	= (string) _resManager.GetResource(c_resources, "mnuGroup");
				mnuUnGroup.Text	= (string) _resManager.GetResource(c_resources, "mnuUnGroup");
				mnuCopy.Text	= (string) _resManager.GetResource(c_resources, "mnuCopy");
				mnuExplode.Text	= (string) _resManager.GetResource(c_resources, "mnuExplode");
				mnuSendToTop.Text= (string) _resManager.GetResource(c_resources, "mnuSendToTop");

			} catch (Exception exc) {
				mouseCursor.SetCursor(0);
				MessageBox.Show((string)_resManager.GetResource("CrimeAnalyst", "ErrorMessage") + " " + (string)_resManager.GetResource("CrimeAnalyst", "ShortTitle") + ".\n" + exc.ToString(), (string)_resManager.GetResource("CrimeAnalyst", "ShortTitle"));
			} finally {

				mouseCursor.SetCursor(0);
				mouseCursor = null;
			}
		}

		/// <summary>
		/// Disposes designer-created components and drops the application reference before the base
		/// form disposes.
		/// </summary>
		protected override void Dispose( bool disposing ) {
			if( disposing ) {
				if(components != null) {
					components.Dispose();
				}
			}

			m_app = null;
			base.Dispose( disposing );
		}

		private void InitializeComponent() {
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(frmCACrimeCountsConfiguration));
			this.pnlInputData = new System.Windows.Forms.Panel();
			this.cboDeleteClassification = new System.Windows.Forms.ComboBox();
			this.lblDeleteClassification = new System.Windows.Forms.Label();
			this.radDeleteClassification = new System.Windows.Forms.RadioButton();
			this.cboCurrentClassifications = new System.Windows.Forms.ComboBox();
			this.lblCurrentClassification = new System.Windows.Forms.Label();
			this.radCreateNew = new System.Windows.Forms.RadioButton();
			this.radCreateCurrent = new System.Windows.Forms.RadioButton();
			this.pictureBox1 = new System.Windows.Forms.PictureBox();
			this.lblInput = new System.Windows.Forms.Label();
			this.panel1 = new System.Windows.Forms.Panel();
			this.btnShowHelp = new System.Windows.Forms.Button();
			this.btnOK = new System.Windows.Forms.Button();
			this.btnCancel = new System.Windows.Forms.Button();
			this.btnBack = new System.Windows.Forms.Button();
			this.pnlSelect = new System.Windows.Forms.Panel();
			this.btnLoad = new System.Windows.Forms.Button();
			this.btnAddClass = new System.Windows.Forms.Button();
			this.treeListSelect = new DevExpress.XtraTreeList.TreeList();
			this.tlcSelect = new DevExpress.XtraTreeList.Columns.TreeListColumn();
			this.repositoryItemCheckEdit1 = new DevExpress.XtraEditors.Repository.RepositoryItemCheckEdit();
			this.tlcDescription = new DevExpress.XtraTreeList.Columns.TreeListColumn();
			this.repositoryItemTextEdit1 = new DevExpress.XtraEditors.Repository.RepositoryItemTextEdit();
			this.tlcName = new DevExpress.XtraTreeList.Columns.TreeListColumn();
			this.contextMenu = new System.Windows.Forms.ContextMenu();
			this.mnuGroup = new System.Windows.Forms.MenuItem();
			this.mnuUnGroup = new System.Windows.Forms.MenuItem();
			this.mnuExplode = new System.Windows.Forms.MenuItem();
			this.mnuCopy = new System.Windows.Forms.MenuItem();
			this.mnuSendToTop = new System.Windows.Forms.MenuItem();
			this.lblSelect = new System.Windows.Forms.Label();
			this.btnSelectAll = new System.Windows.Forms.Button();
			this.btnSelectNone = new System.Windows.Forms.Button();
			this.lblNote = new System.Windows.Forms.Label();
			this.treeListHidden = new DevExpress.XtraTreeList.TreeList();
			this.treeListColumn1 = new DevExpress.XtraTreeList.Columns.TreeListColumn();
			this.treeListColumn2 = new DevExpress.XtraTreeList.Columns.TreeListColumn();
			this.treeListColumn3 = new DevExpress.XtraTreeList.Columns.TreeListColumn();
			this.pnlGroup = new System.Windows.Forms.Panel();
			this.treeListGroup = new DevExpress.XtraTreeList.TreeList();
			this.treeListColAlias = new DevExpress.XtraTreeList.Columns.TreeListColumn();
			this.treeListColValues = new DevExpress.XtraTreeList.Columns.TreeListColumn();
			this.repositoryItemMemoExEdit1 = new DevExpress.XtraEditors.Repository.RepositoryItemMemoExEdit();
			this.lblGroup = new System.Windows.Forms.Label();
			this.pnlOutput = new System.Windows.Forms.Panel();
			this.pnlName = new System.Windows.Forms.Panel();
			this.lblName = new System.Windows.Forms.Label();
			this.txtName = new System.Windows.Forms.TextBox();
			this.pictureBox2 = new System.Windows.Forms.PictureBox();
			this.lblOutput = new System.Windows.Forms.Label();
			this.pnlConfirmDelete = new System.Windows.Forms.Panel();
			this.lblConfirmDelete = new System.Windows.Forms.Label();
			this.picBranding = new System.Windows.Forms.PictureBox();
			this.splitter1 = new System.Windows.Forms.Splitter();
			this.toolTip = new System.Windows.Forms.ToolTip(this.components);
			this.axWebBrowser = new ZALLETIA.AxSHDocVw.AxWebBrowser();
			this.pnlInputData.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).BeginInit();
			this.panel1.SuspendLayout();
			this.pnlSelect.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.treeListSelect)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.repositoryItemCheckEdit1)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.repositoryItemTextEdit1)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.treeListHidden)).BeginInit();
			this.pnlGroup.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.treeListGroup)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.repositoryItemMemoExEdit1)).BeginInit();
			this.pnlOutput.SuspendLayout();
			this.pnlName.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.pictureBox2)).BeginInit();
			this.pnlConfirmDelete.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.picBranding)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.axWebBrowser)).BeginInit();
			this.SuspendLayout();
			// 
			// pnlInputData
			// 
			this.pnlInputData.Controls.Add(this.cboDeleteClassification);
			this.pnlInputData.Controls.Add(this.lblDeleteClassification);
			this.pnlInputData.Controls.Add(this.radDeleteClassification);
			this.pnlInputData.Controls.Add(this.cboCurrentClassifications);
			this.pnlInputData.Controls.Add(this.lblCurrentClassification);
			this.pnlInputData.Controls.Add(this.radCreateNew);
			this.pnlInputData.Controls.Add(this.radCreateCurrent);
			this.pnlInputData.Controls.Add(this.pictureBox1);
			this.pnlInputData.Controls.Add(this.lblInput);
			resources.ApplyResources(this.pnlInputData, "pnlInputData");
			this.pnlInputData.Name = "pnlInputData";
			// 
			// cboDeleteClassification
			// 
			this.cboDeleteClassification.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			resources.ApplyResources(this.cboDeleteClassification, "cboDeleteClassification");
			this.cboDeleteClassification.Name = "cboDeleteClassification";
			this.cboDeleteClassification.Sorted = true;
			// 
			// lblDeleteClassification
			// 
			resources.ApplyResources(this.lblDeleteClassification, "lblDeleteClassification");
			this.lblDeleteClassification.Name = "lblDeleteClassification";
			// 
			// radDeleteClassification
			// 
			resources.ApplyResources(this.radDeleteClassification, "radDeleteClassification");
			this.radDeleteClassification.Name = "radDeleteClassification";
			this.radDeleteClassification.CheckedChanged += new System.EventHandler(this.radOperation_CheckedChanged);
			// 
			// cboCurrentClassifications
			// 
			this.cboCurrentClassifications.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			resources.ApplyResources(this.cboCurrentClassifications, "cboCurrentClassifications");
			this.cboCurrentClassifications.Name = "cboCurrentClassifications";
			this.cboCurrentClassifications.Sorted = true;
			// 
			// lblCurrentClassification
			// 
			resources.ApplyResources(this.lblCurrentClassification, "lblCurrentClassification");
			this.lblCurrentClassification.Name = "lblCurrentClassification";
			// 
			// radCreateNew
			// 
			this.radCreateNew.Checked = true;
			resources.ApplyResources(this.radCreateNew, "radCreateNew");
			this.radCreateNew.Name = "radCreateNew";
			this.radCreateNew.TabStop = true;
			this.radCreateNew.CheckedChanged += new System.EventHandler(this.radOperation_CheckedChanged);
			// 
			// radCreateCurrent
			// 
			resources.ApplyResources(this.radCreateCurrent, "radCreateCurrent");
			this.radCreateCurrent.Name = "radCreateCurrent";
			this.radCreateCurrent.CheckedChanged += new System.EventHandler(this.radOperation_CheckedChanged);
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
			// panel1
			// 
			this.panel1.Controls.Add(this.btnShowHelp);
			this.panel1.Controls.Add(this.btnOK);
			this.panel1.Controls.Add(this.btnCancel);
			this.panel1.Controls.Add(this.btnBack);
			this.panel1.Controls.Add(this.pnlSelect);
			this.panel1.Controls.Add(this.pnlInputData);
			this.panel1.Controls.Add(this.pnlGroup);
			this.panel1.Controls.Add(this.pnlOutput);
			this.panel1.Controls.Add(this.picBranding);
			resources.ApplyResources(this.panel1, "panel1");
			this.panel1.Name = "panel1";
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
			// pnlSelect
			// 
			this.pnlSelect.Controls.Add(this.btnLoad);
			this.pnlSelect.Controls.Add(this.btnAddClass);
			this.pnlSelect.Controls.Add(this.treeListSelect);
			this.pnlSelect.Controls.Add(this.lblSelect);
			this.pnlSelect.Controls.Add(this.btnSelectAll);
			this.pnlSelect.Controls.Add(this.btnSelectNone);
			this.pnlSelect.Controls.Add(this.lblNote);
			this.pnlSelect.Controls.Add(this.treeListHidden);
			resources.ApplyResources(this.pnlSelect, "pnlSelect");
			this.pnlSelect.Name = "pnlSelect";
			// 
			// btnLoad
			// 
			resources.ApplyResources(this.btnLoad, "btnLoad");
			this.btnLoad.Name = "btnLoad";
			this.btnLoad.Click += new System.EventHandler(this.btnLoad_Click);
			// 
			// btnAddClass
			// 
			resources.ApplyResources(this.btnAddClass, "btnAddClass");
			this.btnAddClass.Name = "btnAddClass";
			this.btnAddClass.Click += new System.EventHandler(this.btnAddClass_Click);
			// 
			// treeListSelect
			// 
			this.treeListSelect.AllowDrop = true;
			this.treeListSelect.Columns.AddRange(new DevExpress.XtraTreeList.Columns.TreeListColumn[] {
            this.tlcSelect,
            this.tlcDescription,
            this.tlcName});
			this.treeListSelect.ContextMenu = this.contextMenu;
			this.treeListSelect.CustomizationFormBounds = new System.Drawing.Rectangle(320, 283, 208, 156);
			resources.ApplyResources(this.treeListSelect, "treeListSelect");
			this.treeListSelect.Name = "treeListSelect";
			this.treeListSelect.OptionsBehavior.DragNodes = true;
			this.treeListSelect.OptionsSelection.InvertSelection = true;
			this.treeListSelect.OptionsSelection.MultiSelect = true;
			this.treeListSelect.RepositoryItems.AddRange(new DevExpress.XtraEditors.Repository.RepositoryItem[] {
            this.repositoryItemCheckEdit1,
            this.repositoryItemTextEdit1});
			this.treeListSelect.MouseDown += new System.Windows.Forms.MouseEventHandler(this.treeListSelect_MouseDown);
			this.treeListSelect.ShowingEditor += new System.ComponentModel.CancelEventHandler(this.treeListSelect_ShowingEditor);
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
			this.tlcDescription.ColumnEdit = this.repositoryItemTextEdit1;
			this.tlcDescription.FieldName = "treeListColumn2";
			this.tlcDescription.Name = "tlcDescription";
			// 
			// repositoryItemTextEdit1
			// 
			resources.ApplyResources(this.repositoryItemTextEdit1, "repositoryItemTextEdit1");
			this.repositoryItemTextEdit1.Name = "repositoryItemTextEdit1";
			// 
			// tlcName
			// 
			resources.ApplyResources(this.tlcName, "tlcName");
			this.tlcName.FieldName = "treeListColumn3";
			this.tlcName.Name = "tlcName";
			this.tlcName.OptionsColumn.AllowEdit = false;
			this.tlcName.OptionsColumn.AllowFocus = false;
			this.tlcName.OptionsColumn.AllowMove = false;
			this.tlcName.OptionsColumn.AllowSize = false;
			this.tlcName.OptionsColumn.AllowSort = false;
			this.tlcName.OptionsColumn.ReadOnly = true;
			// 
			// contextMenu
			// 
			this.contextMenu.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.mnuGroup,
            this.mnuUnGroup,
            this.mnuExplode,
            this.mnuCopy,
            this.mnuSendToTop});
			// 
			// mnuGroup
			// 
			this.mnuGroup.Index = 0;
			resources.ApplyResources(this.mnuGroup, "mnuGroup");
			this.mnuGroup.Click += new System.EventHandler(this.mnuGroup_Click);
			// 
			// mnuUnGroup
			// 
			this.mnuUnGroup.Index = 1;
			resources.ApplyResources(this.mnuUnGroup, "mnuUnGroup");
			this.mnuUnGroup.Click += new System.EventHandler(this.mnuUnGroup_Click);
			// 
			// mnuExplode
			// 
			this.mnuExplode.Index = 2;
			resources.ApplyResources(this.mnuExplode, "mnuExplode");
			this.mnuExplode.Click += new System.EventHandler(this.mnuExplode_Click);
			// 
			// mnuCopy
			// 
			this.mnuCopy.Index = 3;
			resources.ApplyResources(this.mnuCopy, "mnuCopy");
			this.mnuCopy.Click += new System.EventHandler(this.mnuCopy_Click);
			// 
			// mnuSendToTop
			// 
			this.mnuSendToTop.Index = 4;
			resources.ApplyResources(this.mnuSendToTop, "mnuSendToTop");
			this.mnuSendToTop.Click += new System.EventHandler(this.mnuSendToTop_Click);
			// 
			// lblSelect
			// 
			resources.ApplyResources(this.lblSelect, "lblSelect");
			this.lblSelect.Name = "lblSelect";
			// 
			// btnSelectAll
			// 
			resources.ApplyResources(this.btnSelectAll, "btnSelectAll");
			this.btnSelectAll.Name = "btnSelectAll";
			this.btnSelectAll.Click += new System.EventHandler(this.btnSelectAll_Click);
			// 
			// btnSelectNone
			// 
			resources.ApplyResources(this.btnSelectNone, "btnSelectNone");
			this.btnSelectNone.Name = "btnSelectNone";
			this.btnSelectNone.Click += new System.EventHandler(this.btnSelectNone_Click);
			// 
			// lblNote
			// 
			resources.ApplyResources(this.lblNote, "lblNote");
			this.lblNote.Name = "lblNote";
			// 
			// treeListHidden
			// 
			this.treeListHidden.AllowDrop = true;
			this.treeListHidden.Columns.AddRange(new DevExpress.XtraTreeList.Columns.TreeListColumn[] {
            this.treeListColumn1,
            this.treeListColumn2,
            this.treeListColumn3});
			this.treeListHidden.ContextMenu = this.contextMenu;
			this.treeListHidden.CustomizationFormBounds = new System.Drawing.Rectangle(320, 283, 208, 156);
			resources.ApplyResources(this.treeListHidden, "treeListHidden");
			this.treeListHidden.Name = "treeListHidden";
			this.treeListHidden.OptionsBehavior.CanCloneNodesOnDrop = true;
			this.treeListHidden.OptionsBehavior.DragNodes = true;
			this.treeListHidden.OptionsSelection.MultiSelect = true;
			// 
			// treeListColumn1
			// 
			resources.ApplyResources(this.treeListColumn1, "treeListColumn1");
			this.treeListColumn1.FieldName = "Select";
			this.treeListColumn1.Format.FormatType = DevExpress.Utils.FormatType.Custom;
			this.treeListColumn1.Name = "treeListColumn1";
			// 
			// treeListColumn2
			// 
			resources.ApplyResources(this.treeListColumn2, "treeListColumn2");
			this.treeListColumn2.FieldName = "treeListColumn2";
			this.treeListColumn2.Name = "treeListColumn2";
			// 
			// treeListColumn3
			// 
			resources.ApplyResources(this.treeListColumn3, "treeListColumn3");
			this.treeListColumn3.FieldName = "treeListColumn3";
			this.treeListColumn3.Name = "treeListColumn3";
			this.treeListColumn3.OptionsColumn.AllowEdit = false;
			this.treeListColumn3.OptionsColumn.AllowFocus = false;
			this.treeListColumn3.OptionsColumn.AllowMove = false;
			this.treeListColumn3.OptionsColumn.AllowSize = false;
			this.treeListColumn3.OptionsColumn.AllowSort = false;
			this.treeListColumn3.OptionsColumn.ReadOnly = true;
			// 
			// pnlGroup
			// 
			this.pnlGroup.Controls.Add(this.treeListGroup);
			this.pnlGroup.Controls.Add(this.lblGroup);
			resources.ApplyResources(this.pnlGroup, "pnlGroup");
			this.pnlGroup.Name = "pnlGroup";
			// 
			// treeListGroup
			// 
			this.treeListGroup.Columns.AddRange(new DevExpress.XtraTreeList.Columns.TreeListColumn[] {
            this.treeListColAlias,
            this.treeListColValues});
			resources.ApplyResources(this.treeListGroup, "treeListGroup");
			this.treeListGroup.Name = "treeListGroup";
			this.treeListGroup.OptionsMenu.EnableFooterMenu = false;
			this.treeListGroup.RepositoryItems.AddRange(new DevExpress.XtraEditors.Repository.RepositoryItem[] {
            this.repositoryItemMemoExEdit1});
			this.treeListGroup.ShowingEditor += new System.ComponentModel.CancelEventHandler(this.treeListGroup_ShowingEditor);
			// 
			// treeListColAlias
			// 
			resources.ApplyResources(this.treeListColAlias, "treeListColAlias");
			this.treeListColAlias.FieldName = "Alias";
			this.treeListColAlias.Name = "treeListColAlias";
			this.treeListColAlias.OptionsColumn.AllowEdit = false;
			this.treeListColAlias.OptionsColumn.AllowMove = false;
			this.treeListColAlias.OptionsColumn.AllowMoveToCustomizationForm = false;
			this.treeListColAlias.OptionsColumn.AllowSort = false;
			this.treeListColAlias.OptionsColumn.ReadOnly = true;
			this.treeListColAlias.OptionsColumn.ShowInCustomizationForm = false;
			// 
			// treeListColValues
			// 
			resources.ApplyResources(this.treeListColValues, "treeListColValues");
			this.treeListColValues.ColumnEdit = this.repositoryItemMemoExEdit1;
			this.treeListColValues.FieldName = "Values";
			this.treeListColValues.Name = "treeListColValues";
			this.treeListColValues.OptionsColumn.AllowMoveToCustomizationForm = false;
			this.treeListColValues.OptionsColumn.AllowSort = false;
			this.treeListColValues.OptionsColumn.ShowInCustomizationForm = false;
			// 
			// repositoryItemMemoExEdit1
			// 
			resources.ApplyResources(this.repositoryItemMemoExEdit1, "repositoryItemMemoExEdit1");
			this.repositoryItemMemoExEdit1.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
			this.repositoryItemMemoExEdit1.Name = "repositoryItemMemoExEdit1";
			this.repositoryItemMemoExEdit1.ScrollBars = System.Windows.Forms.ScrollBars.Both;
			// 
			// lblGroup
			// 
			resources.ApplyResources(this.lblGroup, "lblGroup");
			this.lblGroup.Name = "lblGroup";
			// 
			// pnlOutput
			// 
			this.pnlOutput.Controls.Add(this.pnlName);
			this.pnlOutput.Controls.Add(this.pictureBox2);
			this.pnlOutput.Controls.Add(this.lblOutput);
			this.pnlOutput.Controls.Add(this.pnlConfirmDelete);
			resources.ApplyResources(this.pnlOutput, "pnlOutput");
			this.pnlOutput.Name = "pnlOutput";
			// 
			// pnlName
			// 
			this.pnlName.Controls.Add(this.lblName);
			this.pnlName.Controls.Add(this.txtName);
			resources.ApplyResources(this.pnlName, "pnlName");
			this.pnlName.Name = "pnlName";
			// 
			// lblName
			// 
			resources.ApplyResources(this.lblName, "lblName");
			this.lblName.Name = "lblName";
			// 
			// txtName
			// 
			resources.ApplyResources(this.txtName, "txtName");
			this.txtName.Name = "txtName";
			this.txtName.TextChanged += new System.EventHandler(this.txtName_TextChanged);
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
			// pnlConfirmDelete
			// 
			this.pnlConfirmDelete.Controls.Add(this.lblConfirmDelete);
			resources.ApplyResources(this.pnlConfirmDelete, "pnlConfirmDelete");
			this.pnlConfirmDelete.Name = "pnlConfirmDelete";
			// 
			// lblConfirmDelete
			// 
			resources.ApplyResources(this.lblConfirmDelete, "lblConfirmDelete");
			this.lblConfirmDelete.Name = "lblConfirmDelete";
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
			// frmCACrimeCountsConfiguration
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
			this.Name = "frmCACrimeCountsConfiguration";
			this.Load += new System.EventHandler(this.frmCACrimeCountsConfiguration_Load);
			this.pnlInputData.ResumeLayout(false);
			this.pnlInputData.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).EndInit();
			this.panel1.ResumeLayout(false);
			this.pnlSelect.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.treeListSelect)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.repositoryItemCheckEdit1)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.repositoryItemTextEdit1)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.treeListHidden)).EndInit();
			this.pnlGroup.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.treeListGroup)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.repositoryItemMemoExEdit1)).EndInit();
			this.pnlOutput.ResumeLayout(false);
			this.pnlOutput.PerformLayout();
			this.pnlName.ResumeLayout(false);
			this.pnlName.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.pictureBox2)).EndInit();
			this.pnlConfirmDelete.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.picBranding)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.axWebBrowser)).EndInit();
			this.ResumeLayout(false);

		}

		/// <summary>
		/// Replaces m_savedClasses with a freshly loaded collection. Errors are shown rather than
		/// thrown, so callers continue with whatever m_savedClasses then holds.
		/// </summary>
		private void LoadExistingConfigurations() {
			try {
				m_savedClasses = new CACrimeCountsClasses();
				m_savedClasses.LoadAppSettings();
			} catch (Exception exc) {
                MessageBox.Show((string)_resManager.GetResource("CrimeAnalyst", "ErrorMessage") + " " + (string)_resManager.GetResource("CrimeAnalyst", "ShortTitle") + ".\n" + exc.ToString(), (string)_resManager.GetResource("CrimeAnalyst", "ShortTitle"));
			}
		}
		#endregion

		#region Local Event Handlers

        private void btnShowHelp_Click( object sender, System.EventArgs e ) {
            try {
                // The toggle state lives in the button caption, compared against the localised
                // Show Help text.
                if (btnShowHelp.Text == (string) _resManager.GetResource("CrimeAnalyst", "ShowHelp")) {

                    // Show Browser
                    btnShowHelp.Text = (string)_resManager.GetResource("CrimeAnalyst", "HideHelp");

                    axWebBrowser.Visible = true;
                    // Widens the form by 288 pixels to make room for the browser, and allows
                    // resizing while help is shown.
                    this.Width += 288;
                    this.FormBorderStyle = FormBorderStyle.Sizable;

                    ShowHelp(true);
                } else {

                    // Hide Browser
                    btnShowHelp.Text = (string) _resManager.GetResource("CrimeAnalyst", "ShowHelp");

                    axWebBrowser.Visible = false;
                    // Returns to the size captured at Load, which also undoes any resizing done
                    // while help was open.
                    this.Width = m_formSizeWidth;
                    this.Height = m_formSizeHeight;
                    this.FormBorderStyle = FormBorderStyle.FixedDialog;
                }
            } catch (Exception exc) {
                MessageBox.Show((string)_resManager.GetResource("CrimeAnalyst", "ErrorMessage") + " " + (string)_resManager.GetResource("CrimeAnalyst", "ShortTitle") + ".\n" + exc.ToString(), (string)_resManager.GetResource("CrimeAnalyst", "ShortTitle"));
            }
        }

		/// <summary>
		/// Advances the wizard one panel and, on the last step, performs the save or delete.
		/// </summary>
		private void btnOK_Click(object sender, System.EventArgs e) {
			try {

				// Select All and Select None belong to step 1 only. They are hidden here and shown
				// again only when the select panel is entered.
				btnSelectAll.Visible = false;
				btnSelectNone.Visible = false;

				// Process current panel
				switch(m_curStep) {
						// Input Panel
					case 0:
						pnlInputData.Visible = false;
						pnlGroup.Visible = false;

						// Delete needs no select or group panel, so the output panel opens
						// directly with the confirmation text and no name box.
						if (radDeleteClassification.Checked) {

							pnlSelect.Visible = false;
							pnlOutput.Visible = true;
							pnlConfirmDelete.Visible = true;
							pnlName.Visible = false;

							// The confirmation names the classification in the delete combo, the
							// same text InvokeDelete later deletes by.
							lblConfirmDelete.Text = _resManager.GetResource(c_resources, "lblConfirmDelete1") + " [" + cboDeleteClassification.Text + "] " + _resManager.GetResource(c_resources, "lblConfirmDelete2");

							// btnBack_Click's step 3 case reverses this jump by subtracting 3.
							m_curStep = 3; // jump to the last so that the button will say delete

						} else {
							pnlSelect.Visible = true;
							pnlOutput.Visible = false;
							pnlConfirmDelete.Visible = false;
							pnlName.Visible = true;

							btnSelectAll.Visible = true;
							btnSelectNone.Visible = true;

							m_curStep++;

							// Create-from-current fills the tree from the chosen saved
							// classification. Create-new starts empty, so its classes come from
							// Add Class or Load.
							if (radCreateCurrent.Checked) {
								PopulateListWithClassification();
							} else {
								treeListSelect.ClearNodes();
							}
						}
						EnableNextFinish();
						break;

						// Select Panel
					case 1:
						pnlInputData.Visible = false;
						pnlGroup.Visible = true;
						pnlSelect.Visible = false;
						pnlOutput.Visible = false;
						// The step is advanced before EnableNextFinish, so that call judges the
						// group panel: Next stays off unless CopySelectedToGroup produced at least
						// one node.
						m_curStep++;
						CopySelectedToGroup();
						EnableNextFinish();
						break;

						// Group Panel
					case 2:
						pnlInputData.Visible = false;
						pnlGroup.Visible = false;
						pnlSelect.Visible = false;
						pnlOutput.Visible = true;
						m_curStep++;
						EnableNextFinish();
						break;

						// Output Panel
					default:
						if (radDeleteClassification.Checked) {
							// Delete
							InvokeDelete();
						} else {
							// Save
							InvokeSave();
						}
						this.Hide();
						break;
				}
			} catch (Exception exc) {
                MessageBox.Show((string)_resManager.GetResource("CrimeAnalyst", "ErrorMessage") + " " + (string)_resManager.GetResource("CrimeAnalyst", "ShortTitle") + ".\n" + exc.ToString(), (string)_resManager.GetResource("CrimeAnalyst", "ShortTitle"));
			}
		}

		/// <summary>
		/// Moves the wizard one panel back. Step 0 has no case because Back is disabled there.
		/// </summary>
		private void btnBack_Click(object sender, System.EventArgs e) {
			try {

				btnSelectAll.Visible = false;
				btnSelectNone.Visible = false;

				// Process current panel
				switch(m_curStep) {
						// Select Panel
					case 1:
						pnlInputData.Visible = true;
						pnlGroup.Visible = false;
						pnlSelect.Visible = false;
						pnlOutput.Visible = false;
						m_curStep--;
						EnableNextFinish();
						break;

						// Group Panel
					case 2:
						pnlInputData.Visible = false;
						pnlGroup.Visible = false;
						pnlSelect.Visible = true;
						pnlOutput.Visible = false;

						btnSelectAll.Visible = true;
						btnSelectNone.Visible = true;

						m_curStep--;
						EnableNextFinish();
						break;

						// Output Panel
					case 3:
						pnlOutput.Visible = false;

						if (radDeleteClassification.Checked) {
							pnlInputData.Visible = true;
							pnlSelect.Visible = false;
							pnlGroup.Visible = false;
							// The delete path came straight from step 0, so 3 − 3 returns there.
							m_curStep = m_curStep - 3;
						} else {
							pnlInputData.Visible = false;
							pnlSelect.Visible = false;
							pnlGroup.Visible = true;
							// Returning to step 2 keeps treeListGroup as it was. It is only
							// rebuilt on moving forward from step 1.
							m_curStep--;
						}
						EnableNextFinish();

						break;
				}
			} catch (Exception exc) {
                MessageBox.Show((string)_resManager.GetResource("CrimeAnalyst", "ErrorMessage") + " " + (string)_resManager.GetResource("CrimeAnalyst", "ShortTitle") + ".\n" + exc.ToString(), (string)_resManager.GetResource("CrimeAnalyst", "ShortTitle"));
			}
		}

		/// <summary>
		/// Sets column 0 on every top-level node and cascades it to descendants. Top-level nodes
		/// have no parent, so CheckParent is not needed.
		/// </summary>
		private void btnSelectAll_Click(object sender, EventArgs e) {
		
            foreach (TreeListNode tln in treeListSelect.Nodes) {
				tln.SetValue(0,true);
				CheckChildren(tln);
			}
			EnableNextFinish();
		}

		/// <summary>
		/// Same cascade as Select All, with false. It leaves Next disabled on step 1, since no
		/// top-level node stays checked.
		/// </summary>
		private void btnSelectNone_Click(object sender, EventArgs e) {
            foreach (TreeListNode tln in treeListSelect.Nodes) {
                tln.SetValue(0, false);
				CheckChildren(tln);
			}
			EnableNextFinish();
		}
		#endregion

		#region Methods

		/// <summary>
		/// Fills treeListSelect from the saved classification whose name matches
		/// cboCurrentClassifications.
		/// </summary>
		private void PopulateListWithClassification() {
			// If no saved name matches the combo text, m_currentClassification is not replaced and
			// its elements stay null.
			m_currentClassification.elements = null;

			try {
                foreach (Classification c in m_savedClasses.Classifications) {
					if (c.name == cboCurrentClassifications.Text) {
						m_currentClassification = c;
						break;
					}
				}

				treeListSelect.ClearNodes();
				// Brackets the bulk AppendNode calls that GetElement makes recursively.
				treeListSelect.BeginUnboundLoad();

				foreach (ClassificationElement node in m_currentClassification.elements) {
					GetElement(node, -1);
				}
				treeListSelect.EndUnboundLoad();
			} catch (Exception exc) {
                MessageBox.Show((string)_resManager.GetResource("CrimeAnalyst", "ErrorMessage") + " " + (string)_resManager.GetResource("CrimeAnalyst", "ShortTitle") + ".\n" + exc.ToString(), (string)_resManager.GetResource("CrimeAnalyst", "ShortTitle"));
			}
		}

		/// <summary>
		/// Appends one element as a row under rootIndex (-1 for top level), then its children under
		/// that row.
		/// </summary>
		private void GetElement(ClassificationElement ele, int rootIndex) {
			try {

				string possibleValues = "";

                // Joins values one per line and trims the trailing newline. For example,
                // ["Theft","Burglary"] gives "Theft\nBurglary\n" and then "Theft\nBurglary". An
                // empty list gives "".
                foreach (string value in ele.possibleValues) {
					possibleValues = possibleValues + value + "\n";
				}
				possibleValues = possibleValues.TrimEnd('\n');

                TreeListNode tln;
				TreeList tl = this.treeListSelect;
				// Row layout shared by treeListSelect and treeListHidden: column 0 is the check
				// (starts true), 1 the alias (editable tlcDescription), 2 the newline-joined
				// values (read-only tlcName).
				tln = tl.AppendNode(new object[] {true, ele.alias, possibleValues}, rootIndex);

				if (ele.children != null && ele.children.Length > 0) {
                    foreach (ClassificationElement el in ele.children) {
                        // Children go under the new row's Id, so the tree mirrors the element
                        // nesting at any depth.
                        GetElement(el, tln.Id);
					}
				}

			} catch (Exception exc) {
                MessageBox.Show((string)_resManager.GetResource("CrimeAnalyst", "ErrorMessage") + " " + (string)_resManager.GetResource("CrimeAnalyst", "ShortTitle") + ".\n" + exc.ToString(), (string)_resManager.GetResource("CrimeAnalyst", "ShortTitle"));
			}
		}

		/// <summary>
		/// Rebuilds treeListGroup from scratch on each move from step 1 to 2. Edits made on the
		/// group panel are therefore lost if the user goes back to step 1 and forward again.
		/// </summary>
		private void CopySelectedToGroup() {
			try {
				treeListGroup.ClearNodes();

				foreach (TreeListNode tln in treeListSelect.Nodes) {
					// A null check value is the partly checked state set by CheckParent. It counts
					// as selected, so a parent with some checked children is copied, and its
					// unchecked children are filtered out in CopyNodeSelToGroup.
					if ((tln.GetValue(0) == null) || (tln.GetValue(0).ToString() == "True")) 
						CopyNodeSelToGroup(tln, -1, ref treeListGroup);
				}
			} catch (Exception exc) {
                MessageBox.Show((string)_resManager.GetResource("CrimeAnalyst", "ErrorMessage") + " " + (string)_resManager.GetResource("CrimeAnalyst", "ShortTitle") + ".\n" + exc.ToString(), (string)_resManager.GetResource("CrimeAnalyst", "ShortTitle"));
			}
		}

		/// <summary>
		/// Copies one select-tree node into the two-column group tree (Alias, Values), recursing
		/// into children that pass the same checked-or-partial test.
		/// </summary>
		private void CopyNodeSelToGroup(TreeListNode node, int parent, ref TreeList treeListDest) {
			try {
                TreeListNode currNode;
				string valueString;

				if (node.HasChildren) {
					// Parent rows carry only the alias with empty values.
					// treeListGroup_ShowingEditor keeps them from being edited.
					currNode = treeListDest.AppendNode(new object[] {node.GetValue(1),""},parent);
					foreach (TreeListNode currentNode in node.Nodes) {
						if ((currentNode.GetValue(0) == null) || (currentNode.GetValue(0).ToString() == "True")) CopyNodeSelToGroup(currentNode,currNode.Id, ref treeListDest);
					}
				} else {
					valueString = (string) node.GetValue(2);
					// Windows text editors break lines on "\r\n", so "A\nB" becomes "A\r\nB" for
					// the memo editor. GetNewClassElement converts it back.
					valueString = valueString.Replace("\n","\r\n");
					currNode = treeListDest.AppendNode(new object[] {node.GetValue(1),valueString}, parent);
				}
			} catch (Exception exc) {
                MessageBox.Show((string)_resManager.GetResource("CrimeAnalyst", "ErrorMessage") + " " + (string)_resManager.GetResource("CrimeAnalyst", "ShortTitle") + ".\n" + exc.ToString(), (string)_resManager.GetResource("CrimeAnalyst", "ShortTitle"));
			}
		}

		/// <summary>
		/// Navigates the help pane to the page for this dialog's resource group. false navigates to
		/// an empty address.
		/// </summary>
		private void ShowHelp(bool show) {
			try {
                object missing = null;
				if (show) {
					axWebBrowser.Navigate(CAUtility.GetPanelHelpPage(c_resources), ref missing, ref missing, ref missing, ref missing);
				} else {
					axWebBrowser.Navigate("",ref missing, ref missing, ref missing, ref missing);
				}

			} catch (Exception exc) {
                MessageBox.Show((string)_resManager.GetResource("CrimeAnalyst", "ErrorMessage") + " " + (string)_resManager.GetResource("CrimeAnalyst", "ShortTitle") + ".\n" + exc.ToString(), (string)_resManager.GetResource("CrimeAnalyst", "ShortTitle"));
			}
		}

		#endregion

		#region Menu Functions
		/// <summary>
		/// Merges the selected nodes into one new node placed where the first selected node was.
		/// The originals are kept under a root in treeListHidden so Ungroup can restore them.
		/// </summary>
		private void mnuGroup_Click(object sender, EventArgs e) {
			try {
				// Group !

				TreeListNode root = treeListSelect.Selection[0].ParentNode;
				int curIndex = treeListSelect.GetNodeIndex(treeListSelect.Selection[0]);
				string possibleValues ="";
				string newNodeNames ="";
                ArrayList nodesToDelete = new ArrayList();

                foreach (TreeListNode tln in treeListSelect.Selection) {
					// possibleValues collects the joined aliases and newNodeNames the joined value
					// lists, over the selected nodes and all their descendants.
					GetSelectNodeInfo(tln, ref possibleValues, ref newNodeNames);
				}
				// Selecting "Theft" and "Robbery" builds " Theft & Robbery &". Dropping the last
				// two characters and trimming gives "Theft & Robbery".
				possibleValues = possibleValues.Substring(0,possibleValues.Length - 2);
				possibleValues = possibleValues.Trim();
				newNodeNames = newNodeNames.TrimEnd('\n');

                TreeListNode tln1;
				TreeList tl1 = this.treeListHidden;
				// The hidden root holds the combined alias and values with its check set to false.
				// Copies of the originals are placed under it.
				tln1 = tl1.AppendNode(new object[] {false, possibleValues, newNodeNames}, -1);

                foreach (TreeListNode tln in treeListSelect.Selection) {
                    // Deletion waits for a second loop, so no node is removed from the tree while
                    // treeListSelect.Selection is being enumerated.
                    CopyNode(tln, tln1.Id, ref treeListHidden);
                    nodesToDelete.Add(tln);
                }

                foreach (TreeListNode tln in nodesToDelete) {
                    treeListSelect.DeleteNode(tln);
                }

                TreeListNode tln2;
				TreeList tl2 = this.treeListSelect;
				// The new node has no children in treeListSelect. At step 2 it therefore becomes
				// one leaf class whose values are the union of every merged node's values.
				tln2 = tl2.AppendNode(new object[] {true, possibleValues, newNodeNames}, root);
				treeListSelect.SetNodeIndex(tln2, curIndex);
				// A non-null Tag is what marks a node as a group. The context menu and
				// mnuUnGroup_Click both test Tag for null to decide whether Ungroup applies.
				// The Tag also holds the hidden root, so mnuUnGroup_Click can find it after the alias is edited.
				tln2.Tag = tln1;
            
            } catch (Exception exc) {
                MessageBox.Show((string)_resManager.GetResource("CrimeAnalyst", "ErrorMessage") + " " + (string)_resManager.GetResource("CrimeAnalyst", "ShortTitle") + ".\n" + exc.ToString(), (string)_resManager.GetResource("CrimeAnalyst", "ShortTitle"));
			}
		}

		/// <summary>
		/// Walks a node and its descendants in pre-order. Each node adds " alias &amp;", and each
		/// node with a non-empty value list adds that list plus "\n". For example, P (no values)
		/// with children C1 "a" and C2 "b" yields " P &amp; C1 &amp; C2 &amp;" and "a\nb\n".
		/// </summary>
		private void GetSelectNodeInfo(TreeListNode tln, ref string newNodeAlias, ref string newNodeNames) {
			try {
				if (tln.GetValue(2).ToString() != "")
					newNodeNames = newNodeNames + tln.GetValue(2) + "\n";

				newNodeAlias = newNodeAlias + " " + tln.GetValue(1) + " &";

				if (tln.HasChildren) {
					foreach (TreeListNode tlnChild in tln.Nodes) {
						GetSelectNodeInfo(tlnChild, ref newNodeAlias, ref newNodeNames);
					}
				}
			} catch (Exception exc) {
                MessageBox.Show((string)_resManager.GetResource("CrimeAnalyst", "ErrorMessage") + " " + (string)_resManager.GetResource("CrimeAnalyst", "ShortTitle") + ".\n" + exc.ToString(), (string)_resManager.GetResource("CrimeAnalyst", "ShortTitle"));
			}
		}

		/// <summary>
		/// Reverses mnuGroup_Click. The hidden originals go back in place of the group node, and
		/// both the group node and its hidden root are removed.
		/// </summary>
		private void mnuUnGroup_Click(object sender, EventArgs e) {
			try {
                TreeListNode tlnSource = null;
				TreeListNode tlnDest = treeListSelect.Selection[0];

				// A null Tag means the node is not a group, and the handler does nothing.
				if (tlnDest.Tag != null) {
					TreeListNode tlnParent = tlnDest.ParentNode;
					int curIndex = treeListSelect.GetNodeIndex(tlnDest);

					// Find Node in Treelist Hidden by matching the hidden root held in the Tag
					for (int lp=0; lp <= treeListHidden.Nodes.Count - 1; lp++) {
						// The hidden root stored in the Tag by mnuGroup_Click is compared by
						// reference, so editing the alias does not affect the match.
						if (treeListHidden.Nodes[lp] == tlnDest.Tag) {
							tlnSource = treeListHidden.Nodes[lp];
							break;
						}
					}

					TreeListNode tlnNew;

					// Copies each hidden child back under the group's parent, or at top level.
					// Indices rise from the group's own, so order is kept. For example, with a
					// group at index 1 holding A and B, A goes to 1, B to 2, and the group shifts
					// to 3 before it is removed.
					foreach (TreeListNode node in tlnSource.Nodes) {
						if (tlnParent == null) 
							tlnNew = CopyNode(node, -1, ref treeListSelect);
						else
							tlnNew = CopyNode(node, tlnParent.Id, ref treeListSelect);

						treeListSelect.SetNodeIndex(tlnNew, curIndex);
						curIndex++;
					}

					// remove ungrouped node from hidden collection
					treeListHidden.Nodes.Remove(tlnSource);

					if (tlnParent == null) {
						treeListSelect.Nodes.Remove(tlnDest);
					} else {
						tlnParent.Nodes.Remove(tlnDest);
					}
				}
			} catch (Exception exc) {
                MessageBox.Show((string)_resManager.GetResource("CrimeAnalyst", "ErrorMessage") + " " + (string)_resManager.GetResource("CrimeAnalyst", "ShortTitle") + ".\n" + exc.ToString(), (string)_resManager.GetResource("CrimeAnalyst", "ShortTitle"));
			}
		}
        
        /// <summary>
        /// On right-click, decides which context-menu items apply to the current selection before
        /// the menu opens.
        /// </summary>
        private void treeListSelect_MouseDown(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            try {
                if (e.Button == System.Windows.Forms.MouseButtons.Right) {

                    mnuGroup.Visible = true;
                    // Group needs two or more selected nodes. Every entry after the first must be
                    // top-level and not already a group.
                    if (treeListSelect.Selection.Count > 1) {

                        for (int lp = 1; lp <= treeListSelect.Selection.Count - 1; lp++) {
                            if (treeListSelect.Selection[lp].Level > 0 || treeListSelect.Selection[lp].Tag != null) {
                                mnuGroup.Visible = false;
                                break;
                            }
                        }
                    } else {
                        mnuGroup.Visible = false;
                    }

                    // Ungroup applies only to exactly one selected node that carries a group Tag.
                    mnuUnGroup.Visible = true;
                    if (treeListSelect.Selection.Count == 1) {
                        if (treeListSelect.Selection[0].Tag == null) {
                            mnuUnGroup.Visible = false;
                        }
                    } else {
                        mnuUnGroup.Visible = false;
                    }

                    mnuExplode.Visible = true;
                    mnuCopy.Visible = true;
                    mnuSendToTop.Visible = true;
                    // Explode, Copy and Send To Top need exactly one selected node. Explode
                    // applies to nodes with children, and Copy and Send To Top to leaves. Send To
                    // Top is dropped for a leaf already at top level.
                    if (treeListSelect.Selection.Count != 1) {
                        mnuExplode.Visible = false;
                        mnuCopy.Visible = false;
                        mnuSendToTop.Visible = false;
                    } else {
                        if (treeListSelect.Selection[0].HasChildren == false) {
                            mnuExplode.Visible = false;
                            if (treeListSelect.Selection[0].Level == 0)
                                mnuSendToTop.Visible = false;
                        } else {
                            mnuCopy.Visible = false;
                            mnuSendToTop.Visible = false;
                        }

                    }
                }
            } catch (Exception exc) {
                MessageBox.Show((string)_resManager.GetResource("CrimeAnalyst", "ErrorMessage") + " " + (string)_resManager.GetResource("CrimeAnalyst", "ShortTitle") + ".\n" + exc.ToString(), (string)_resManager.GetResource("CrimeAnalyst", "ShortTitle"));
            }
        }

        private void treeListSelect_ShowingEditor(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // With MultiSelect on, Shift and Ctrl clicks extend the selection, and cancelling
            // keeps those clicks from opening a cell editor. The test is for exact equality, so
            // with both keys held neither comparison is true.
            if ((Control.ModifierKeys == Keys.Shift) | (Control.ModifierKeys == Keys.Control))
                e.Cancel = true;
        }

		/// <summary>
		/// Appends a deep copy of node's three column values under parent in treeListDest and
		/// returns the new root. The Tag is not copied, so a copy is never treated as a group.
		/// Returns null after showing any error.
		/// </summary>
		private TreeListNode CopyNode(TreeListNode node, int parent, ref TreeList treeListDest) {
			try {
                TreeListNode currNode;

				currNode = treeListDest.AppendNode(new object[] {node.GetValue(0), node.GetValue(1), node.GetValue(2)},parent);

				if (node.HasChildren) {
                    foreach (TreeListNode n in node.Nodes) {
                        CopyNode(n, currNode.Id, ref treeListDest);
                    }
				}

				return currNode;
			} catch (Exception exc) {
                MessageBox.Show((string)_resManager.GetResource("CrimeAnalyst", "ErrorMessage") + " " + (string)_resManager.GetResource("CrimeAnalyst", "ShortTitle") + ".\n" + exc.ToString(), (string)_resManager.GetResource("CrimeAnalyst", "ShortTitle"));
				return null;
			}
		}

		/// <summary>
		/// Builds the classification to save: the name from txtName, version "Custom", and one
		/// element per top-level group node in display order.
		/// </summary>
		private Classification GetNewClassification() {
			try {
                Classification classification = new Classification();
				classification.name = txtName.Text;
				classification.version = "Custom";
				
                ClassificationElement[] elements = new ClassificationElement[treeListGroup.Nodes.Count];
				for (int index = 0; index <= treeListGroup.Nodes.Count - 1; index++) {
					TreeListNode tln = treeListGroup.Nodes[index];
					elements[index] = GetNewClassElement(tln);
				}

				classification.elements = elements;

				return classification;

			} catch (Exception exc) {
                MessageBox.Show((string)_resManager.GetResource("CrimeAnalyst", "ErrorMessage") + " " + (string)_resManager.GetResource("CrimeAnalyst", "ShortTitle") + ".\n" + exc.ToString(), (string)_resManager.GetResource("CrimeAnalyst", "ShortTitle"));
				// The empty marker lets InvokeSave skip appending when the build failed.
				return CACrimeCountsClasses.EmptyClassification;
			}
		}
		
		/// <summary>
		/// Turns one group row into an element: column 0 is the alias, column 1 the memo text split
		/// into values, and children are converted recursively.
		/// </summary>
		private ClassificationElement GetNewClassElement(TreeListNode node) {

            ClassificationElement element = new ClassificationElement();

			try {
				
				element.alias = (string) node.GetValue(0);
				// Undoes the "\r\n" conversion and collapses one level of blank lines. For
				// example, "A\r\n\r\nB" becomes "A\n\nB", then "A\nB", then ["A","B"]. A parent
				// row's empty text gives a one-entry list holding "".
				string	possibleValues = ((string) node.GetValue(1)).Replace("\r\n", "\n");
				possibleValues = possibleValues.Replace("\n\n","\n");

                string[] tSplit = possibleValues.Split('\n');
				element.possibleValues = new ArrayList(tSplit);
				
                if (node.HasChildren == true) {
                    // Children are assigned only when the row has any. GetElement accepts either
                    // null or an empty array when reading them back.
                    ClassificationElement[] children = new ClassificationElement[node.Nodes.Count];
                    for (int index = 0; index <= node.Nodes.Count - 1; index++) {
                        TreeListNode childNode = node.Nodes[index];
                        children[index] = GetNewClassElement(childNode);
                    }

                    element.children = children;
				}

                return element;

			} catch (Exception exc) {
                MessageBox.Show((string)_resManager.GetResource("CrimeAnalyst", "ErrorMessage") + " " + (string)_resManager.GetResource("CrimeAnalyst", "ShortTitle") + ".\n" + exc.ToString(), (string)_resManager.GetResource("CrimeAnalyst", "ShortTitle"));
				// On failure the partly filled element is still returned and becomes part of the
				// saved classification.
				return element;
			}
		}

		/// <summary>
		/// Appends the built classification to the saved collection unless building failed.
		/// </summary>
		private void InvokeSave() {

            Classification c = GetNewClassification();
			if (!c.Equals(CACrimeCountsClasses.EmptyClassification)) {
				m_savedClasses.AppendNewClassification(c);
			}
		}
		/// <summary>
		/// Runs after the constructor has set the width to 504, so these values are the collapsed
		/// size that btnShowHelp_Click returns to.
		/// </summary>
		private void frmCACrimeCountsConfiguration_Load(object sender, System.EventArgs e) {
			m_formSizeHeight = this.Height;
			m_formSizeWidth = this.Width;
		}

		/// <summary>
		/// Central button state. OK is disabled first and re-enabled only when the current step's
		/// condition holds. Back is enabled everywhere except step 0. Captions and the form title
		/// follow the step.
		/// </summary>
		private void EnableNextFinish() {
			try {
				btnOK.Enabled = false;
				btnBack.Enabled = true;
			
				// Process current panel
				switch(m_curStep) {
						// Input Panel
					case 0:
						// The enabled combo shows which radio radOperation_CheckedChanged left
						// active. Create-from-current and delete need a chosen name, while
						// create-new can always proceed.
						if (cboCurrentClassifications.Enabled) {
							if (cboCurrentClassifications.Text != "") {
								btnOK.Enabled = true;
							}
						} else if (cboDeleteClassification.Enabled) {
							if (cboDeleteClassification.Text != "") {
								btnOK.Enabled = true;
							}
						} else {
							btnOK.Enabled = true;
						}
						btnBack.Enabled = false;
						this.Text = (string)_resManager.GetResource(c_resources, "FormName1");
                        btnOK.Text =(string) _resManager.GetResource("CrimeAnalyst", "Next");
						break;

						// Select Panel
					case 1:
						// Step 1 needs at least one top-level node that is checked or partly
						// checked.
						if (TreeListSelect_HasSelection()) {
							btnOK.Enabled = true;
						}

						this.Text = (string)_resManager.GetResource(c_resources, "FormName2");
                        btnOK.Text = (string)_resManager.GetResource("CrimeAnalyst", "Next");

						break;

						// Group Panel
					case 2:
						// Step 2 needs at least one group node to save.
						if (treeListGroup.Nodes.Count != 0) {
							btnOK.Enabled = true;
						}
						this.Text = (string)_resManager.GetResource(c_resources, "FormName3");
                        btnOK.Text = (string)_resManager.GetResource("CrimeAnalyst", "Next");
						break;

						// Output Panel
					case 3:
						// Saving needs a name, while delete can always proceed. The caption
						// switches to Delete or Save accordingly.
						if (!radDeleteClassification.Checked) {
							if (txtName.Text != "")	btnOK.Enabled = true;
						} else {
							btnOK.Enabled = true;
						}

						if (radDeleteClassification.Checked) {
							this.Text = (string)_resManager.GetResource(c_resources, "FormName2");
                            btnOK.Text = (string)_resManager.GetResource("CrimeAnalyst", "Delete");
						} else {
							this.Text = (string)_resManager.GetResource(c_resources, "FormName3");
                            btnOK.Text = (string)_resManager.GetResource("CrimeAnalyst", "Save");
						}

						break;
				}
			} catch (Exception exc) {
                MessageBox.Show((string)_resManager.GetResource("CrimeAnalyst", "ErrorMessage") + " " + (string)_resManager.GetResource("CrimeAnalyst", "ShortTitle") + ".\n" + exc.ToString(), (string)_resManager.GetResource("CrimeAnalyst", "ShortTitle"));
			}
		}

		/// <summary>
		/// Looks only at top-level nodes. A null value (partly checked) or any value other than
		/// "False" counts as selected. This matches the filter CopySelectedToGroup applies.
		/// </summary>
		private bool TreeListSelect_HasSelection() {
			try {
                foreach (TreeListNode tln in treeListSelect.Nodes) {
					if (tln.GetValue(0) == null || tln.GetValue(0).ToString() != "False") {
						return true;
					}
				}

				return false;
			} catch (Exception exc) {
                MessageBox.Show((string)_resManager.GetResource("CrimeAnalyst", "ErrorMessage") + " " + (string)_resManager.GetResource("CrimeAnalyst", "ShortTitle") + ".\n" + exc.ToString(), (string)_resManager.GetResource("CrimeAnalyst", "ShortTitle"));
				return false;
			}
		}

		/// <summary>
		/// Shared by all three radios. Both combo and label pairs are disabled, then the pair for
		/// the checked radio is enabled. radCreateNew leaves both disabled.
		/// </summary>
		private void radOperation_CheckedChanged(object sender, System.EventArgs e) {

			cboCurrentClassifications.Enabled = false;
			cboDeleteClassification.Enabled = false;

			lblCurrentClassification.Enabled = false;
			lblDeleteClassification.Enabled = false;

			if (radCreateCurrent.Checked) {
				lblCurrentClassification.Enabled = true;
				cboCurrentClassifications.Enabled = true;
			} else if (radDeleteClassification.Checked) {
				lblDeleteClassification.Enabled = true;
				cboDeleteClassification.Enabled = true;
			}

			EnableNextFinish();
		}

        private void repositoryItemCheckEdit1_EditValueChanged(object sender, System.EventArgs e)
        {
            // Commits the check editor's pending value to the focused node, so the cascades below
            // read the new state and not the old one.
            treeListSelect.PostEditor();
            TreeListNode selectedNode = treeListSelect.FocusedNode ;
            CheckChildren(selectedNode);
            CheckParent(selectedNode);
            
            EnableNextFinish();
        }

        /// <summary>
        /// Copies a node's check value to every descendant, depth first. A node with no children is
        /// left unchanged.
        /// </summary>
        private void CheckChildren(TreeListNode currentNode) {
            try {
                foreach (TreeListNode tln in currentNode.Nodes) {
                    bool check = bool.Parse(currentNode.GetValue(0).ToString());
                    tln.SetValue(0, check);
                    CheckChildren(tln);
                }
            } catch (Exception exc) {
                MessageBox.Show((string)_resManager.GetResource("CrimeAnalyst", "ErrorMessage") + " " + (string)_resManager.GetResource("CrimeAnalyst", "ShortTitle") + ".\n" + exc.ToString(), (string)_resManager.GetResource("CrimeAnalyst", "ShortTitle"));
            }
        }
        
        private void CheckParent(TreeListNode nodeSource) {
            try {
                // Does the node have a parent node ?
                if (nodeSource.ParentNode == null) return;


                // Check the State of the nodes
                // If ALL TRUE then set the parent to true
                // If ALL FALSE then set the parent to false
                // Else set the parent to a "grey" node
                bool isAllTrue = true;
                bool isAllFalse = true;

                // Visits every sibling of nodeSource, itself included, through FirstNode and
                // NextNode. For example, children true and true set the parent to true, and true
                // and false set it to null.
                for (TreeListNode tlnTemp = nodeSource.ParentNode.FirstNode; tlnTemp != null; tlnTemp = tlnTemp.NextNode) {

                    if (tlnTemp.GetValue(0) == null) {
                        isAllTrue = false;
                        isAllFalse = false;
                        break;
                    } else {

                        if (tlnTemp.GetValue(0).ToString() == "True") {
                            isAllFalse = false;
                        } else {
                            isAllTrue = false;
                        }
                    }
                }

                // Update change
                if (isAllTrue) {
                    // Only update if not all true..
                    if (!isAllFalse)
                        nodeSource.ParentNode.SetValue(0, true);
                } else if (isAllFalse) {
                    // Only update if not all false..
                    if (!isAllTrue)
                        nodeSource.ParentNode.SetValue(0, false);
                } else {
                    // Null is the partly checked state that CopySelectedToGroup and
                    // TreeListSelect_HasSelection treat as selected.
                    nodeSource.ParentNode.SetValue(0, null);
                }

                // Call recursive to check the parent of this (current state)
                if (nodeSource.ParentNode != null) {
                    // Recursion climbs to the root, so a change deep in the tree updates every
                    // ancestor.
                    CheckParent(nodeSource.ParentNode);
                }
            } catch (Exception exc) {
                MessageBox.Show((string)_resManager.GetResource("CrimeAnalyst", "ErrorMessage") + " " + (string)_resManager.GetResource("CrimeAnalyst", "ShortTitle") + ".\n" + exc.ToString(), (string)_resManager.GetResource("CrimeAnalyst", "ShortTitle"));
            }
        }

		/// <summary>
		/// Adds a checked top-level class with an empty value list, then opens its alias for
		/// editing.
		/// </summary>
		private void btnAddClass_Click(object sender, System.EventArgs e) {

			TreeListNode newNode;
			try {
				newNode = this.treeListSelect.AppendNode(new object[] {true, "New Class", ""}, -1);
				this.treeListSelect.FocusedNode = newNode;
				this.treeListSelect.FocusedColumn = this.tlcDescription;
				// Called before the editor opens, so Next already reflects the new checked node on
				// step 1.
				EnableNextFinish();
				this.treeListSelect.ShowEditor();
			} catch (Exception exc) {
                MessageBox.Show((string)_resManager.GetResource("CrimeAnalyst", "ErrorMessage") + " " + (string)_resManager.GetResource("CrimeAnalyst", "ShortTitle") + ".\n" + exc.ToString(), (string)_resManager.GetResource("CrimeAnalyst", "ShortTitle"));
			} finally {
				newNode = null;
			}
		}

		private void txtName_TextChanged(object sender, EventArgs e) {
			EnableNextFinish();
		}

		/// <summary>
		/// Loads the saved classifications and lists every name in both combos.
		/// </summary>
		private void PopulateComboWithClassificationNames() {
			try {
				LoadExistingConfigurations();
                foreach (Classification c in m_savedClasses.Classifications) {
					cboCurrentClassifications.Items.Add(c.name);
					cboDeleteClassification.Items.Add(c.name);
				}

				// Both combos are sorted, so index 0 is the alphabetically first name. With no
				// saved names both stay empty, and EnableNextFinish keeps Next off for the current
				// and delete options.
				if (cboCurrentClassifications.Items.Count > 0) {
					cboCurrentClassifications.SelectedIndex = 0;
					cboDeleteClassification.SelectedIndex = 0;
				}
			} catch (Exception exc) {
                MessageBox.Show((string)_resManager.GetResource("CrimeAnalyst", "ErrorMessage") + " " + (string)_resManager.GetResource("CrimeAnalyst", "ShortTitle") + ".\n" + exc.ToString(), (string)_resManager.GetResource("CrimeAnalyst", "ShortTitle"));
			}
		}

		/// <summary>
		/// Replaces a node with copies of its direct children at its position. The node and its
		/// subtree are then deleted.
		/// </summary>
		private void mnuExplode_Click(object sender, System.EventArgs e) {
			try {

				// Explode a node into a seperate node

				TreeListNode tln = treeListSelect.Selection[0];
				int curIndex = treeListSelect.GetNodeIndex(tln);
				TreeListNode parent = tln.ParentNode;
				int parentNodeId = -1;
				if (parent != null) parentNodeId = parent.Id;

				TreeListNode newNode;

				for (int i = 0; i <= tln.Nodes.Count - 1; i++) {
					TreeListNode currNode =  tln.Nodes[i];
					newNode = CopyNode(currNode,parentNodeId, ref treeListSelect);
					// Child i goes to curIndex + i, which keeps order. For example, a node at
					// index 2 with children X and Y puts X at 2 and Y at 3, and the original
					// shifts to 4 before deletion.
					treeListSelect.SetNodeIndex(newNode,curIndex + i);
				}

				this.treeListSelect.DeleteNode(tln);
			} catch (Exception exc) {
                MessageBox.Show((string)_resManager.GetResource("CrimeAnalyst", "ErrorMessage") + " " + (string)_resManager.GetResource("CrimeAnalyst", "ShortTitle") + ".\n" + exc.ToString(), (string)_resManager.GetResource("CrimeAnalyst", "ShortTitle"));
			}
		}

		/// <summary>
		/// Duplicates a leaf under the same parent, places it right after the original, and renames
		/// it. For example, "Theft" at index 0 gets "Copy of Theft" at index 1.
		/// </summary>
		private void mnuCopy_Click(object sender, System.EventArgs e) {
			try {
				TreeListNode tln = treeListSelect.Selection[0];
				int curIndex = treeListSelect.GetNodeIndex(tln);
				TreeListNode parent = tln.ParentNode;
				int parentNodeId = -1;

				if (parent != null) parentNodeId = parent.Id;

				TreeListNode newNode = CopyNode(tln,parentNodeId, ref treeListSelect);

				newNode.SetValue(1,
					"Copy of " + tln.GetValue(1).ToString()); 
				treeListSelect.SetNodeIndex(newNode,curIndex + 1);

			} catch (Exception exc) {
                MessageBox.Show((string)_resManager.GetResource("CrimeAnalyst", "ErrorMessage") + " " + (string)_resManager.GetResource("CrimeAnalyst", "ShortTitle") + ".\n" + exc.ToString(), (string)_resManager.GetResource("CrimeAnalyst", "ShortTitle"));
			}
		}

		/// <summary>
		/// Moves a nested leaf to the end of the top level by copying it there and deleting the
		/// original.
		/// </summary>
		private void mnuSendToTop_Click(object sender, EventArgs e) {
			try {
				TreeListNode tln = treeListSelect.Selection[0];
				treeListSelect.GetNodeIndex(tln);

				CopyNode(tln,-1, ref treeListSelect );
				
				this.treeListSelect.DeleteNode(tln);
			} catch (Exception exc) {
                MessageBox.Show((string)_resManager.GetResource("CrimeAnalyst", "ErrorMessage") + " " + (string)_resManager.GetResource("CrimeAnalyst", "ShortTitle") + ".\n" + exc.ToString(), (string)_resManager.GetResource("CrimeAnalyst", "ShortTitle"));
			}
		}

		private void treeListGroup_ShowingEditor(object sender, System.ComponentModel.CancelEventArgs e) {
			// Only leaf rows carry values, so editing is blocked on rows that have children.
			if (treeListGroup.FocusedNode.HasChildren==true) e.Cancel = true;
		}

		/// <summary>
		/// Deletes by the name shown in the delete combo, the same name shown in the confirmation
		/// text, and then reports completion.
		/// </summary>
		private void InvokeDelete() {
            m_savedClasses.DeleteClassification(cboDeleteClassification.Text);
            MessageBox.Show((string)_resManager.GetResource(c_resources, "ClassificationDeleted"), (string)_resManager.GetResource("CrimeAnalyst", "ShortTitle"));
		}


		/// <summary>
		/// Asks for a layer or table, a field and a selected-only flag, then appends that field's
		/// unique values to treeListSelect as new classes.
		/// </summary>
		private void btnLoad_Click(object sender, System.EventArgs e) {

            string strLayerName;
            string theFieldName;
            bool boolSelected;
            IFeatureLayer pFeatureLayer = null;
            IFeatureSelection pFeatureSelection = null;
            ITableFields pFields = null;
            ISelectionSet pSelectionSet = null;
            IDisplayTable pDisplayTable = null;
            Object oTable = null;

			try {

				//Get Layer Name
				if (Core.MessageBoxLayerField.Show(true,(string)_resManager.GetResource(c_resources, "DynamicPrompt"),this.Text, (string)_resManager.GetResource(c_resources, "DynamicLayer"), (string)_resManager.GetResource(c_resources, "DynamicField"), this.Icon, ref m_app, out strLayerName, out theFieldName, out boolSelected )) {

                    // The name is tried first as a feature layer, then as a standalone table with
                    // the same name.
                    pFeatureLayer = (IFeatureLayer)CAUtility.ReturnLayerFromMap(strLayerName, ref m_app);

                    if ((pFeatureLayer==null)) {

                        IStandaloneTable standaloneTable =  CAUtility.ReturnTableFromMap(strLayerName, ref m_app);

                        ITableSelection pStandaloneTableSelection = (ITableSelection)standaloneTable;

                        pFields = (ITableFields)standaloneTable;
                        pDisplayTable = (IDisplayTable)standaloneTable;
                        pSelectionSet = pStandaloneTableSelection.SelectionSet;
                        
                    } else {
                        pFeatureSelection = (IFeatureSelection)pFeatureLayer;

                        pFields = (ITableFields)pFeatureLayer;
                        pDisplayTable = (IDisplayTable)pFeatureLayer;
                        pSelectionSet = pFeatureSelection.SelectionSet;
                    }

                    // The field name from the dialog is matched as an alias, giving the index that
                    // is passed on for reading values.
                    int inputFieldIndex = CAUtility.FindFieldByAlias(pFields, theFieldName);

					// Selected-only reads the current selection set, otherwise the whole display
					// table.
					if (boolSelected) {
						oTable = pSelectionSet;
					} else {
						oTable = pDisplayTable;
					}

					LoadDynamicClassifications( ref oTable, inputFieldIndex);

					EnableNextFinish();
				}
			} catch (Exception exc) {
                MessageBox.Show((string)_resManager.GetResource("CrimeAnalyst", "ErrorMessage") + " " + (string)_resManager.GetResource("CrimeAnalyst", "ShortTitle") + ".\n" + exc.ToString(), (string)_resManager.GetResource("CrimeAnalyst", "ShortTitle"));
			} finally {
				pFeatureLayer = null;
				pFeatureSelection = null;
				pFields = null;
				pSelectionSet = null;
				pDisplayTable = null;
				oTable = null;
			}
		}

		/// <summary>
		/// Appends without clearing, so loaded values add to whatever classes are already listed.
		/// </summary>
		private void LoadDynamicClassifications(ref object dataSource, int fieldIndex) {
            ArrayList uniqueVals;
			ITable inputTable;
			ISelectionSet selectedSet;

			try {

				Form formObject = this;
				// Objects that support ITable are read as a whole table. Any other object is cast
				// to ISelectionSet.
				if (dataSource is ITable) {
					inputTable = (ITable)dataSource;
					uniqueVals = CADataUtility.GetUniqueValues((long)0, false, ref inputTable, fieldIndex, ref formObject);
				}else {
					selectedSet = (ISelectionSet)dataSource;
					uniqueVals = CADataUtility.GetUniqueValues((long)0, false, ref selectedSet, fieldIndex, ref formObject);
				}

				this.treeListSelect.BeginUnboundLoad();
                foreach(string strTemp in uniqueVals) {
                    // Each unique value becomes a checked top-level class whose alias and single
                    // value are both that value. For example, "Theft" and "Arson" give two
                    // classes, each with a one-entry value list.
                    treeListSelect.AppendNode(new object[] {true, strTemp, strTemp}, -1);
				}
				this.treeListSelect.EndUnboundLoad();

			} catch (Exception exc) {
                MessageBox.Show((string)_resManager.GetResource("CrimeAnalyst", "ErrorMessage") + " " + (string)_resManager.GetResource("CrimeAnalyst", "ShortTitle") + ".\n" + exc.ToString(), (string)_resManager.GetResource("CrimeAnalyst", "ShortTitle"));
			} finally {
				selectedSet = null;
				inputTable = null;
			}
		}
		#endregion
	}
}
