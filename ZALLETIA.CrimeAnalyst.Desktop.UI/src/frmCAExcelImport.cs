/*
 * Imports an Excel workbook into a new attribute table and adds that table to the map. The
 * constructor chooses an output workspace and a dataset name, opens the workbook through
 * ExcelWorkbookWrapper, and fills two grids. The first grid has one row per workbook column,
 * holding skip, field name, type, width and precision. The second shows sample values. A template
 * from ExcelTemplates.mdb can overwrite rows of the first grid. Row i of m_dataTable always
 * describes workbook column i, and the import, the sample grid and the template lookup all index
 * by that position. Setup failures clear ShowOK rather than throw.
 */
using System;
using System.Collections;
using System.Data;
using System.Drawing;
using System.IO;
using System.Windows.Forms;

using ESRI.ArcGIS.ArcMapUI;
using ESRI.ArcGIS.Carto;
using ESRI.ArcGIS.Display;
using ESRI.ArcGIS.Framework;
using ESRI.ArcGIS.Geodatabase;
using ESRI.ArcGIS.DataSourcesGDB;

using DevExpress.XtraEditors;

using ZALLETIA.CrimeAnalyst.Core;
using ZALLETIA.CrimeAnalyst.Core.UI;
using CAProgressDialog = ZALLETIA.CrimeAnalyst.Core.CAProgressDialog;
using ZALLETIA.CrimeAnalyst.Configuration;
using ZALLETIA.CrimeAnalyst.Tools.Excel;
using ZALLETIA.CrimeAnalyst.Desktop.UI;

namespace ZALLETIA.CrimeAnalyst.Desktop.UI
{
    #region class frmCAExcelImport

    /// <summary>
    /// The form owns the workbook wrapper for its whole life and releases it in Dispose, so the
    /// same open workbook serves both the sample preview and the later import.
    /// </summary>
    public class frmCAExcelImport : System.Windows.Forms.Form
    {
        #region private constants

        /// <summary>
        /// Shared resource lookup for every caption and message. Strings common to the product come
        /// from the "CrimeAnalyst" section and those of this dialog from the c_resources section.
        /// </summary>
        private CAResourceManager _resManager = CAResourceManager.Instance;
        /// <summary>
        /// Serves as the resource section name, the DataTable name that the grid table style maps
        /// to, and the install subfolder that holds ExcelTemplates.mdb.
        /// </summary>
        private const string c_resources = "Excel";
        /// <summary>
        /// These four type strings are the choices offered in the type combo and the values the
        /// import switch maps to field types. Template Type values must match one of them exactly;
        /// any other string reaches the default branch and no type is set on the field.
        /// </summary>
        private const string c_text = "Text";
        private const string c_double = "Double";
        private const string c_integer = "Integer";
        private const string c_datetime = "Date/Time";

        /// <summary>
        /// Column names looked up in a template table. The lookup query at the template handler
        /// hard-codes "Fieldname" in its where clause rather than using c_fieldname.
        /// </summary>
        private const string c_fieldname = "Fieldname";
        private const string c_fieldnameGDB = "GDB_Fieldname";
        private const string c_fieldNameShp = "SHP_Fieldname";
        private const string c_type = "Type";
        private const string c_width = "Width";
        private const string c_skip = "Skip";
        private const string c_precision = "FieldPrecision";
        #endregion

        #region private variables
        // resources needed for all functions
        private IApplication m_app;
        /// <summary>
        /// Loaded in the constructor. Supplies UseSDE, DefaultSDEConnection and DefaultDirectory,
        /// and is passed by ref to the workbook factory.
        /// </summary>
        private CAApplicationSettings m_AppSettings;

        // data grid variables
        private System.Data.DataTable m_dataTable;
        /// <summary>
        /// Result of the latest mouse-down on dataGrid. Its Row tells the combo handlers which
        /// field row to edit, so dgd_MouseDown must run before the cell editor gets focus.
        /// </summary>
        private System.Windows.Forms.DataGrid.HitTestInfo m_hitTestGrid;
        /// <summary>
        /// Style of the data-type column; its editing TextBox hosts the overlay combo.
        /// </summary>
        private System.Windows.Forms.DataGridTextBoxColumn m_dataGridTextBox;
        /// <summary>
        /// Style of the skip column; AllowNull is cleared in CreateGrid so the check box has only
        /// two states.
        /// </summary>
        private System.Windows.Forms.DataGridBoolColumn m_dataGridBool;
        /// <summary>
        /// Overlay combo for the type cell, built anew each time the type cell's text box gets
        /// focus.
        /// </summary>
        private System.Windows.Forms.ComboBox m_combo;
        /// <summary>
        /// Preview table with one string column per workbook column, in the same order as the rows
        /// of m_dataTable.
        /// </summary>
        private System.Data.DataTable m_sampleTable;

        /// <summary>
        /// Cleared by every setup failure in the constructor and read through ShowOK.
        /// </summary>
        private bool m_showOk = true;

        /// <summary>
        /// Header names read from the workbook. They are restored as field names when the first-row
        /// box is checked again.
        /// </summary>
        private ArrayList m_excelColNames;
        /// <summary>
        /// Workbook column names as originally read; template rows are matched against these, not
        /// against the editable field names.
        /// </summary>
        private ArrayList m_originalExcelNames;

        /// <summary>
        /// Workspace path where the table is created: the SDE connection or the output directory.
        /// </summary>
        private string m_outputFileName;
        /// <summary>
        /// Dataset name for the new table. The import strips ".dbf" from it before creating the
        /// table.
        /// </summary>
        private string m_outputName;
        private bool m_replacingObject;
        /// <summary>
        /// Output kind. It decides shapefile field-name truncation, which template name column is
        /// read, and whether the field warning shows.
        /// </summary>
        private CAUtility.CADataTypes m_DBType;

        /// <summary>
        /// Created on each import; its CheckCancel result ends the import early.
        /// </summary>
        private CAProgressDialog m_progDlg;
        /// <summary>
        /// Row cursor over the workbook (Reset, NextRow, GetValue by column index). LoadSampleData
        /// and the import both move it, which is why the import calls Reset first.
        /// </summary>
        private ExcelWorkbookWrapper m_excelWorkBookWrapper;

        // form height/width variables
        private int m_formSizeWidth;
        /// <summary>
        /// Size recorded in Load and restored when the help pane is hidden.
        /// </summary>
        private int m_formSizeHeight;

        #endregion

        #region form controls
        private System.Windows.Forms.GroupBox grpOutput;
        private System.Windows.Forms.TextBox txtSaveAs;
        private System.Windows.Forms.Button btnSaveAs;
        /// <summary>
        /// Field-definition grid bound to m_dataTable's default view.
        /// </summary>
        private System.Windows.Forms.DataGrid dataGrid;
        private System.Windows.Forms.Button btnShowHelp;
        private System.Windows.Forms.Button btnImport;
        private System.Windows.Forms.Button btnCancel;
        private System.Windows.Forms.CheckBox chkFirstRow;
        /// <summary>
        /// Read-only preview of the first workbook rows; hiding a skipped column sets its width to
        /// 0.
        /// </summary>
        private System.Windows.Forms.DataGrid sampleDG;
        /// <summary>
        /// Shows a field warning only for shapefile output; see AddWarning.
        /// </summary>
        private System.Windows.Forms.Label lblWarning;
        /// <summary>
        /// Lists template tables; selecting one applies its rows to the field grid.
        /// </summary>
        private System.Windows.Forms.ComboBox cboTemplate;
        private System.Windows.Forms.Label lblTemplate;
        private System.Windows.Forms.Panel panel1;
        private System.Windows.Forms.Splitter splitter1;
        private System.Windows.Forms.ToolTip toolTip;

        // help browser
        private ZALLETIA.AxSHDocVw.AxWebBrowser axWebBrowser;

        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components;

        #endregion

        #region initialise
        /// <summary>
        /// Setup runs in a fixed order. Settings load first because the default output location
        /// depends on them, then the output workspace opens so a free dataset name can be chosen,
        /// then the workbook loads. The warning and the templates come last, since AddWarning needs
        /// m_DBType. Every early return and every exception leaves m_showOk false, and the finally
        /// block still restores the cursor.
        /// </summary>
        public frmCAExcelImport(IApplication app)
        {
            // Required for Windows Form Designer support
            InitializeComponent();           

            IWorkspace workSpace;
            IDataset dataSet;
            ESRI.ArcGIS.Framework.IMouseCursor mc = new ESRI.ArcGIS.Framework.MouseCursorClass();
            try
            {
                mc.SetCursor(2);
                m_app = app;

                // Must load before the SDE check below reads UseSDE, DefaultSDEConnection and
                // DefaultDirectory.
                m_AppSettings = new CAApplicationSettings();
                m_AppSettings.LoadAppSettings();

                #region resources

                this.btnImport.Text = (_resManager.GetResource("CrimeAnalyst", "Import")).ToString();
                this.btnCancel.Text = (_resManager.GetResource("CrimeAnalyst", "Cancel")).ToString();

                this.Text = (_resManager.GetResource("CrimeAnalyst", "Excel_FormName")).ToString();
                this.Icon = (System.Drawing.Icon)_resManager.GetResource(c_resources, "FunctionIcon");

                Bitmap bmp = (Bitmap)_resManager.GetResource("CrimeAnalyst", "OpenFolder");
                // The colour of pixel (1,1) is treated as the background and made transparent for
                // the folder button image.
                bmp.MakeTransparent(bmp.GetPixel(1, 1));
                this.btnSaveAs.Image = bmp;

                // Base dataset name, which the IncrementDataset call below replaces.
                m_outputName = (_resManager.GetResource("CrimeAnalyst", "Excel_FileName")).ToString();
                #endregion

                #region default save as

                // SDE output is used only when CheckEditSDE passes and the settings ask for SDE;
                // otherwise the default directory is opened as a shapefile workspace.
                if (CAUtility.CheckEditSDE() && m_AppSettings.UseSDE)
                {
                    // With no SDE connection configured, there is no place to write to, so the
                    // form is marked unusable.
                    if (m_AppSettings.DefaultSDEConnection == "")
                    {
                        System.Windows.Forms.MessageBox.Show((_resManager.GetResource("CrimeAnalyst", "SDELocation")).ToString(), (_resManager.GetResource("CrimeAnalyst", "ShortTitle")).ToString());
                        m_showOk = false;
                        return;
                    }
                    workSpace = CAUtility.OpenWorkspace(m_AppSettings.DefaultSDEConnection, CAUtility.CADataTypes.SDEGeodatabase, out dataSet);
                    if (workSpace == null)
                    {
                        m_showOk = false;
                        return;
                    }
                    // The base name is passed through IncrementDataset against the opened
                    // workspace, and the result is shown joined to the connection path with a
                    // backslash.
                    m_outputName = CAUtility.IncrementDataset(workSpace, m_outputName);
                    this.txtSaveAs.Text = m_AppSettings.DefaultSDEConnection + "\\" + m_outputName;
                    m_outputFileName = m_AppSettings.DefaultSDEConnection;
                    m_DBType = CAUtility.CADataTypes.SDEGeodatabase;
                }
                else
                {
                    workSpace = CAUtility.OpenWorkspace(m_AppSettings.DefaultDirectory, CAUtility.CADataTypes.Shapefile, out dataSet);
                    if (workSpace == null)
                    {
                        m_showOk = false;
                        return;
                    }
                    m_outputName = CAUtility.IncrementDataset(workSpace, m_outputName);
                    this.txtSaveAs.Text = m_AppSettings.DefaultDirectory + "\\" + m_outputName;
                    m_outputFileName = m_AppSettings.DefaultDirectory;
                    m_DBType = CAUtility.CADataTypes.Shapefile;
                }
                #endregion

                // A local copy is needed because a ref argument cannot be 'this'.
                Form f = this;
                CAUtility.SetToolTipAndCaptions(c_resources, ref f, ref this.toolTip);
                this.toolTip.SetToolTip(txtSaveAs, txtSaveAs.Text);

                #region help browser setup
                // Starting width with the help browser hidden; showing help adds 288, and Load
                // records this width as the size to restore.
                this.Width = 696;
                this.axWebBrowser.Width = 280;
                this.axWebBrowser.Height = 368;
                this.axWebBrowser.Visible = false;
                this.btnShowHelp.Text = (_resManager.GetResource("CrimeAnalyst", "ShowHelp")).ToString();
                #endregion

                mc.SetCursor(0);

                             
                // Opens the workbook and fills both grids; a false result means the workbook could
                // not be read or had no fields.
                if (!AddExcelData())
                {
                    m_showOk = false;
                    return;
                }

                // Needs m_DBType, which the branch above has set.
                AddWarning();
                GetTemplates();
                
            }
            catch (Exception ex)
            {
                mc.SetCursor(0);
                System.Windows.Forms.MessageBox.Show((_resManager.GetResource("CrimeAnalyst", "ErrorMessage")).ToString() + " " + (_resManager.GetResource("CrimeAnalyst", "ShortTitle")).ToString() + ".\n" + ex.ToString(), (_resManager.GetResource("CrimeAnalyst", "ShortTitle")).ToString());
                m_showOk = false;
            }
            finally
            {
                // Runs on the early returns inside try as well, so the cursor is restored on every
                // path.
                workSpace = null;
                dataSet = null;
                mc.SetCursor(0);
                mc = null;
            }

        }
        #endregion        

        #region Dispose() overload
        /// <summary>
        /// The workbook wrapper is disposed whatever the disposing flag is, and nulling it keeps a
        /// second Dispose call from disposing it twice.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if ((components != null))
                    components.Dispose();
            }

            if (m_excelWorkBookWrapper != null)
            {
                m_excelWorkBookWrapper.Dispose();
                m_excelWorkBookWrapper = null;
            }

            m_app = null;

            base.Dispose(disposing);
        }
        #endregion

        #region Designer generated code

		/// <summary>
		/// Besides layout, this wires the grid mouse-down, text-change, button, check-box, template
		/// and Load handlers. It starts chkFirstRow checked, so the first workbook row is read as
		/// headers by default.
		/// </summary>
		private void InitializeComponent()
		{			
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(frmCAExcelImport));
			this.dataGrid = new System.Windows.Forms.DataGrid();
			this.grpOutput = new System.Windows.Forms.GroupBox();
			this.txtSaveAs = new System.Windows.Forms.TextBox();
			this.btnSaveAs = new System.Windows.Forms.Button();
			this.chkFirstRow = new System.Windows.Forms.CheckBox();
			this.btnShowHelp = new System.Windows.Forms.Button();
			this.btnImport = new System.Windows.Forms.Button();
			this.btnCancel = new System.Windows.Forms.Button();
			this.sampleDG = new System.Windows.Forms.DataGrid();
			this.lblWarning = new System.Windows.Forms.Label();
			this.cboTemplate = new System.Windows.Forms.ComboBox();
			this.lblTemplate = new System.Windows.Forms.Label();
			this.panel1 = new System.Windows.Forms.Panel();
			this.splitter1 = new System.Windows.Forms.Splitter();
			this.toolTip = new System.Windows.Forms.ToolTip(this.components);
			this.axWebBrowser = new ZALLETIA.AxSHDocVw.AxWebBrowser();
			((System.ComponentModel.ISupportInitialize)(this.dataGrid)).BeginInit();
			this.grpOutput.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.sampleDG)).BeginInit();
			this.panel1.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.axWebBrowser)).BeginInit();
			this.SuspendLayout();
			// 
			// dataGrid
			// 
			this.dataGrid.AllowSorting = false;
			resources.ApplyResources(this.dataGrid, "dataGrid");
			this.dataGrid.DataMember = "";
			this.dataGrid.HeaderForeColor = System.Drawing.SystemColors.ControlText;
			this.dataGrid.Name = "dataGrid";
			this.dataGrid.MouseDown += new System.Windows.Forms.MouseEventHandler(this.dgd_MouseDown);
			// 
			// grpOutput
			// 
			this.grpOutput.Controls.Add(this.txtSaveAs);
			this.grpOutput.Controls.Add(this.btnSaveAs);
			resources.ApplyResources(this.grpOutput, "grpOutput");
			this.grpOutput.Name = "grpOutput";
			this.grpOutput.TabStop = false;
			// 
			// txtSaveAs
			// 
			resources.ApplyResources(this.txtSaveAs, "txtSaveAs");
			this.txtSaveAs.Name = "txtSaveAs";
			this.txtSaveAs.ReadOnly = true;
			this.txtSaveAs.TextChanged += new System.EventHandler(this.txtSaveAs_TextChanged);
			// 
			// btnSaveAs
			// 
			resources.ApplyResources(this.btnSaveAs, "btnSaveAs");
			this.btnSaveAs.Name = "btnSaveAs";
			this.btnSaveAs.Click += new System.EventHandler(this.btnSaveAs_Click);
			// 
			// chkFirstRow
			// 
			this.chkFirstRow.Checked = true;
			this.chkFirstRow.CheckState = System.Windows.Forms.CheckState.Checked;
			resources.ApplyResources(this.chkFirstRow, "chkFirstRow");
			this.chkFirstRow.Name = "chkFirstRow";
			this.chkFirstRow.CheckedChanged += new System.EventHandler(this.chkFirstRow_CheckedChanged);
			// 
			// btnShowHelp
			// 
			resources.ApplyResources(this.btnShowHelp, "btnShowHelp");
			this.btnShowHelp.Name = "btnShowHelp";
			this.btnShowHelp.Click += new System.EventHandler(this.btnShowHelp_Click);
			// 
			// btnImport
			// 
			resources.ApplyResources(this.btnImport, "btnImport");
			this.btnImport.Name = "btnImport";
			this.btnImport.Click += new System.EventHandler(this.btnImport_Click);
			// 
			// btnCancel
			// 
			this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			resources.ApplyResources(this.btnCancel, "btnCancel");
			this.btnCancel.Name = "btnCancel";
			// 
			// sampleDG
			// 
			this.sampleDG.AllowNavigation = false;
			this.sampleDG.AllowSorting = false;
			resources.ApplyResources(this.sampleDG, "sampleDG");
			this.sampleDG.DataMember = "";
			this.sampleDG.HeaderForeColor = System.Drawing.SystemColors.ControlText;
			this.sampleDG.Name = "sampleDG";
			this.sampleDG.ReadOnly = true;
			// 
			// lblWarning
			// 
			resources.ApplyResources(this.lblWarning, "lblWarning");
			this.lblWarning.Name = "lblWarning";
			// 
			// cboTemplate
			// 
			this.cboTemplate.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			resources.ApplyResources(this.cboTemplate, "cboTemplate");
			this.cboTemplate.Name = "cboTemplate";
			this.cboTemplate.Sorted = true;
			this.cboTemplate.SelectedIndexChanged += new System.EventHandler(this.cboTemplate_SelectedIndexChanged);
			// 
			// lblTemplate
			// 
			resources.ApplyResources(this.lblTemplate, "lblTemplate");
			this.lblTemplate.Name = "lblTemplate";
			// 
			// panel1
			// 
			this.panel1.Controls.Add(this.btnImport);
			this.panel1.Controls.Add(this.chkFirstRow);
			this.panel1.Controls.Add(this.sampleDG);
			this.panel1.Controls.Add(this.grpOutput);
			this.panel1.Controls.Add(this.lblWarning);
			this.panel1.Controls.Add(this.cboTemplate);
			this.panel1.Controls.Add(this.dataGrid);
			this.panel1.Controls.Add(this.lblTemplate);
			this.panel1.Controls.Add(this.btnShowHelp);
			this.panel1.Controls.Add(this.btnCancel);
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
			// frmCAExcelImport
			// 
			this.AcceptButton = this.btnImport;
			resources.ApplyResources(this, "$this");
			this.CancelButton = this.btnCancel;
			this.Controls.Add(this.axWebBrowser);
			this.Controls.Add(this.splitter1);
			this.Controls.Add(this.panel1);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "frmCAExcelImport";
			this.Load += new System.EventHandler(this.frmCAExcelImport_Load);
			((System.ComponentModel.ISupportInitialize)(this.dataGrid)).EndInit();
			this.grpOutput.ResumeLayout(false);
			this.grpOutput.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.sampleDG)).EndInit();
			this.panel1.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.axWebBrowser)).EndInit();
			this.ResumeLayout(false);

		}
		#endregion

        #region Events

        /// <summary>
        /// The button text is the toggle state: it is compared with the ShowHelp resource string.
        /// Showing widens the form by 288, makes it sizable and loads the help page; hiding
        /// restores the size recorded in Load and the fixed border.
        /// </summary>
        private void btnShowHelp_Click(object sender, System.EventArgs e)
        {
            if (this.btnShowHelp.Text == (_resManager.GetResource("CrimeAnalyst", "ShowHelp")).ToString())
            {
                this.btnShowHelp.Text = (_resManager.GetResource("CrimeAnalyst", "HideHelp")).ToString();
                this.axWebBrowser.Visible = true;
                this.Width += 288;
                this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.Sizable;

                ShowHelp(true);
            }
            else
            {
                this.btnShowHelp.Text = (_resManager.GetResource("CrimeAnalyst", "ShowHelp")).ToString();
                this.axWebBrowser.Visible = false;
                this.Width = m_formSizeWidth;
                this.Height = m_formSizeHeight;
                this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            }
        }

        /// <summary>
        /// Builds the field list from the non-skipped grid rows, creates the table, and copies
        /// workbook rows through a buffered insert cursor. Truncations and per-row errors are
        /// collected and offered as a report, and the table is added to the focus map unless a
        /// table with the same workspace path and name is already there. The form is hidden on
        /// success and on caught errors, but stays open on early returns.
        /// </summary>
        private void btnImport_Click(object sender, System.EventArgs e)
        {
            IFields fields;
            IFieldEdit fieldEdit;
            IField field;
            IFieldsEdit fieldsEdit;
            IWorkspace workspace;
            IFeatureWorkspace featureWorkspace;
            ITable myTable;
            ICursor icur;
            IRowBuffer rowBuffer;
            IDataset dataSet, table;
            IMxDocument mxDoc;
            IStandaloneTableCollection tableCol;
            IStandaloneTable standAlone;
            IDataset dataset;
            ESRI.ArcGIS.Framework.IMouseCursor mc = new ESRI.ArcGIS.Framework.MouseCursorClass();

            frmCAShowReport report = null;

            bool blanks;
            // First workbook row number holding data: 1, or 2 when the first row holds headers. It
            // seeds i_Excel, which numbers rows in messages.
            int rowCount = 1;

            ArrayList resultsArray = new ArrayList();
            bool exists = false;
            bool errors = false;
            string SDEKeyword = "";

            try
            {
                #region What do we want to do?

                // Column 0 is Skip; one unchecked row is enough to continue.
                bool allSkip = true;
                for (int i = 0; i < m_dataTable.Rows.Count; i++)
                {
                    if ((bool)m_dataTable.Rows[i][0] != true)
                    {
                        allSkip = false;
                        break;
                    }
                }

                if (allSkip)
                {
                    MessageBox.Show((_resManager.GetResource(c_resources, "ColumnsSkipped")).ToString(), (_resManager.GetResource("CrimeAnalyst", "ShortTitle")).ToString());
                    return;
                }
                #endregion

                mc.SetCursor(2);

                m_progDlg = new CAProgressDialog((_resManager.GetResource("CrimeAnalyst", "ShortTitle")).ToString(), 1, this);
                m_progDlg.UpdateProgressBarMessage((_resManager.GetResource(c_resources, "Prog_Initialising")).ToString(), false);

                // The target workspace is reopened from the path and type chosen earlier, which
                // the Save As browse may have changed.
                workspace = CAUtility.OpenWorkspace(m_outputFileName, m_DBType, out dataSet);
                if (workspace == null)
                {
                    return;
                }
                featureWorkspace = (IFeatureWorkspace)workspace;
                SDEKeyword = CAUtility.GetSDEKeyword();
                fields = new FieldsClass();
                fieldsEdit = (IFieldsEdit)fields;

                //mandatory objectID field
                field = new FieldClass();
                // The OID field sits at index 0, so the k-th kept grid row becomes field k,
                // counting from 1. The copy loop relies on this when it uses rowvalue + 1.
                fieldEdit = (IFieldEdit)field;
                fieldEdit.Type = esriFieldType.esriFieldTypeOID;
                fieldEdit.Name = "OBJECTID";
                fieldsEdit.AddField(field);

                // CheckCancel returns false once the user cancels; the method then returns with
                // nothing created.
                if (!m_progDlg.CheckCancel())
                    return;

                #region create dataset
                m_progDlg.UpdateProgressBarMessage((_resManager.GetResource(c_resources, "Prog_CreatingTable")).ToString(), false);

                for (int i = 0; i < m_dataTable.Rows.Count; i++)
                {
                    // skip column = false
                    if ((bool)m_dataTable.Rows[i][0] != true)
                    {
                        field = new FieldClass();
                        fieldEdit = (IFieldEdit)field;

                        // truncate length for shapefiles
                        string fName = (string)m_dataTable.Rows[i][1];
                        // Base used when building a unique name after a collision.
                        string fName2 = fName;

                        // Shapefile field names are cut to 10 characters, and the collision base
                        // to 8 so that digits fit. For example, "IncidentNumber" becomes
                        // "IncidentNu", with base "Incident".
                        if (m_DBType == CAUtility.CADataTypes.Shapefile)
                        {
                            if (fName.Length > 10)
                                fName = fName.Substring(0, 10);

                            // truncate length to 8 for iterating
                            if (fName2.Length > 8)
                                fName2 = fName.Substring(0, 8);
                        }

                        // On a name clash, the base is suffixed with i + j. With row i = 3 and
                        // base "Incident", the tries are "Incident3", "Incident4" and so on. After
                        // 100 tries, the last candidate is used whether or not it is free.
                        for (int j = 0; fields.FindField(fName) != -1 && j < 100; j++)
                            fName = string.Format("{0}{1}", fName2, i + j);

                        fieldEdit.Name = fName;

                        // Column 3 holds width for Text and precision for Double, and column 4
                        // holds the scale. A Double row with 10 and 2 gives Precision 10 and Scale
                        // 2. Integer and Date take neither value.
                        switch ((string)m_dataTable.Rows[i][2])
                        {
                            case c_text:
                                fieldEdit.Type = esriFieldType.esriFieldTypeString;
                                fieldEdit.Length = (int)m_dataTable.Rows[i][3];
                                break;
                            case c_double:
                                fieldEdit.Type = esriFieldType.esriFieldTypeDouble;
                                fieldEdit.Precision = (int)m_dataTable.Rows[i][3];
                                fieldEdit.Scale = (int)m_dataTable.Rows[i][4];
                                break;
                            case c_integer:
                                fieldEdit.Type = esriFieldType.esriFieldTypeInteger;
                                break;
                            case c_datetime:
                                fieldEdit.Type = esriFieldType.esriFieldTypeDate;
                                break;
                            default:
                                break;
                        }
                        fieldsEdit.AddField(field);
                    }
                } // for each row       

                // truncate table name if directory               
                if (m_outputName.IndexOf(".dbf") > 0)
                {
                    // IndexOf > 0 means a name that starts with ".dbf" is left as it is; Replace
                    // removes every occurrence.
                    m_outputName = m_outputName.Replace(".dbf", "");
                }
                myTable = CAUtility.CreateNewTable(featureWorkspace, fields, m_outputName, SDEKeyword);
                #endregion

                // No table means nothing to write to; the method returns without a message.
                if (myTable == null)
                    return;

                #region data
                // Buffered insert cursor; rows reach the table only through the Flush after the
                // loop.
                icur = myTable.Insert(true);

                // LoadSampleData has already moved the wrapper, so it is reset. The following
                // NextRow lands on workbook row 1, and a second NextRow skips the header row when
                // the box is checked.
                m_excelWorkBookWrapper.Reset();
                m_excelWorkBookWrapper.NextRow();

                // A RowCount of -1 means the length is unknown. The progress range then falls back
                // to 66000, and the blank-row rule below ends the loop.
                long rc = m_excelWorkBookWrapper.RowCount;

                if (chkFirstRow.Checked == true)
                {
                    rowCount = 2;
                    m_excelWorkBookWrapper.NextRow();
                }
                if (rc == -1)
                    m_progDlg.ProgressorMaxRange = 66000;
                else
                    m_progDlg.ProgressorMaxRange = (int)rc;

                bool result = false;
                // Workbook row number of the current row, used in messages and in the end test.
                long i_Excel = rowCount;

                while (result == false)
                {
                    if (!m_progDlg.CheckCancel())
                        return;

                    m_progDlg.UpdateProgressBarMessage((_resManager.GetResource(c_resources, "Prog_Importing")).ToString(), false);
                    // A fresh buffer for each row, so values from the previous row do not carry
                    // over.
                    rowBuffer = myTable.CreateRowBuffer();

                    // Counts kept columns seen so far in this row, so rowvalue + 1 is the output
                    // field index, while i stays the workbook column index.
                    int rowvalue = 0;
                    blanks = true;
                    errors = false;

                    for (int i = 0; i < m_dataTable.Rows.Count; i++)
                    {
                        if ((bool)m_dataTable.Rows[i][0] != true)
                        {
                            object value = m_excelWorkBookWrapper.GetValue(i);

                            // Only string fields are checked, and only for non-null values longer
                            // than the field Length.
                            if (fields.get_Field(rowvalue + 1).Type == esriFieldType.esriFieldTypeString &&
                                value != null && value.ToString().Length > fields.get_Field(rowvalue + 1).Length)
                            {
                                resultsArray.Add((_resManager.GetResource(c_resources, "Truncate1")).ToString() + " " +
                                    i_Excel + " " +
                                    (_resManager.GetResource(c_resources, "Truncate2")).ToString() + " " +
                                    fields.get_Field(rowvalue + 1).Name + ": " +
                                    (_resManager.GetResource(c_resources, "Truncate3")).ToString()
                                    );

                                // The value is cut to the field's width: for a width of 10, a
                                // 14-character value is stored as its first 10 characters, and
                                // the row is still reported in the truncation list.
                                value = value.ToString().Substring(0, fields.get_Field(rowvalue + 1).Length);
                            }
                            // When set_Value throws a COMException, the row is marked as errored
                            // and the message is recorded with the row number; the remaining
                            // columns are still tried.
                            try
                            {
                                // Null and empty values are left unset and do not count as data
                                // for the blank test.
                                if (value != null && value.ToString() != "")
                                {
                                    rowBuffer.set_Value(rowvalue + 1, value);
                                    blanks = false;
                                }
                            }
                            catch (System.Runtime.InteropServices.COMException ex)
                            {
                                errors = true;
                                resultsArray.Add((_resManager.GetResource(c_resources, "Error")).ToString() + " " +
                                    i_Excel + ": " +
                                    ex.Message
                                    );
                            }

                            rowvalue++;
                        } // check skip                           
                    }
                    // A row is inserted only when no value failed and at least one value was not
                    // empty. A row with an error is dropped as a whole.
                    if (!errors & !blanks) // assume the record is blank
                        icur.InsertRow(rowBuffer);

                    // When the wrapper reports a negative row count, each blank row moves rc one
                    // step further down and a row with data puts it back at -1. The -3 test below
                    // then stops the loop once blank rows have pushed rc from -1 to -3, so two
                    // blank rows in a row end an import of unknown length.
                    if (blanks & rc < 0)
                        rc--;
                    else if (rc < 0)
                        rc = -1;

                    i_Excel++;

                    // With a known count the loop stops after row rc. With rc = 5 and headers,
                    // i_Excel runs over 2, 3, 4 and 5, then becomes 6 and the loop ends.
                    if (rc > -1 && i_Excel > rc)
                    {
                        result = true;
                    }
                    else if (rc == -3)
                    {
                        result = true;
                    }

                    // Moves the cursor to the next row at the end of the pass, ready for the next
                    // pass or left past the end when the loop stops.
                    m_excelWorkBookWrapper.NextRow();
                }
                
                // Writes the rows still held in the buffered insert cursor.
                icur.Flush();
                icur = null;
                #endregion

                //cleanup
                m_progDlg.UpdateProgressBarMessage((_resManager.GetResource(c_resources, "Prog_Finishing")).ToString(), true);
                mc.SetCursor(0);

                // show the import errors             
                if (resultsArray.Count > 0)
                {
                    // Yes shows the report and continues, No continues without it, and Cancel
                    // returns. After Cancel the table exists but is not added to the map, and the
                    // form stays open.
                    System.Windows.Forms.DialogResult dr = MessageBox.Show((_resManager.GetResource(c_resources, "ShowErrors")).ToString(), (_resManager.GetResource("CrimeAnalyst", "ShortTitle")).ToString(), MessageBoxButtons.YesNoCancel);
                    if (dr == DialogResult.Yes)
                    {
                        report = new frmCAShowReport((_resManager.GetResource("CrimeAnalyst", "ShortTitle")).ToString() + " - " + (_resManager.GetResource(c_resources, "ImportErrors")).ToString(), resultsArray, this.Icon);
                        report.ShowDialog();
                    }
                    else if (dr == DialogResult.Cancel)
                    {
                        return;
                    }
                }

                #region add to TOC
                // A standalone table with the same workspace path and browse name counts as
                // already in the map, so it is not added twice.
                table = (IDataset)myTable;
                mxDoc = (IMxDocument)m_app.Document;
                tableCol = (IStandaloneTableCollection)mxDoc.FocusMap;
                for (int i = 0; i <= tableCol.StandaloneTableCount - 1; i++)
                {
                    standAlone = tableCol.get_StandaloneTable(i);
                    dataset = (IDataset)standAlone.Table;
                    if (dataset.Workspace.PathName == table.Workspace.PathName &&
                        dataset.BrowseName == table.BrowseName)
                    {
                        exists = true;
                        break;
                    }
                }

                if (!exists)
                {
                    CAUtility.AddStandaloneTable(myTable, m_app, m_outputName);
                }
                #endregion

                // The form is hidden rather than closed.
                this.Hide();
            }
            catch (ExcelException ex)
            {
                System.Windows.Forms.MessageBox.Show((_resManager.GetResource(c_resources, "ExcelErrorMessage")).ToString() + "\n" +
                    (_resManager.GetResource(c_resources, "ExcelErrorMessage2")).ToString() + "\n\n" +
                    (_resManager.GetResource(c_resources, "ExcelError")).ToString() + " " +
                    ex.InnerException.Message.ToString(), (_resManager.GetResource("CrimeAnalyst", "ShortTitle")).ToString());
                this.Hide();
            }
            catch (Exception ex)
            {
                System.Windows.Forms.MessageBox.Show((_resManager.GetResource("CrimeAnalyst", "ErrorMessage")).ToString() + " " + (_resManager.GetResource("CrimeAnalyst", "ShortTitle")).ToString() + ".\n" + ex.ToString(), (_resManager.GetResource("CrimeAnalyst", "ShortTitle")).ToString());
                this.Hide();
            }
            finally
            {
                // The cursor is reset here only once the progress dialog exists, that is after the
                // all-skip check has passed.
                if (m_progDlg != null)
                {
                    mc.SetCursor(0);
                }
                mc = null;
                fields = null;
                fieldEdit = null;
                field = null;
                fieldsEdit = null;
                workspace = null;
                featureWorkspace = null;
                myTable = null;
                icur = null;
                rowBuffer = null;
                dataSet = null;
                table = null;
                mxDoc = null;
                tableCol = null;
                standAlone = null;
                dataset = null;
            }
        }

        /// <summary>
        /// Writes the combo text into the type column of the row from the last mouse-down hit test.
        /// </summary>
        public void Combo_SelectedValueChanged(object o, System.EventArgs e)
        {
            m_dataTable.Rows[m_hitTestGrid.Row][2] = m_combo.Text;
        }

        /// <summary>
        /// When the type cell's edit text box gets focus, a new combo with the four type strings is
        /// created. It is docked inside that text box for the clicked row and starts with the
        /// cell's current text.
        /// </summary>
        public void dgdFunctionArea_GotFocus(object o, System.EventArgs e)
        {

            m_combo = new System.Windows.Forms.ComboBox();
            m_combo.Cursor = System.Windows.Forms.Cursors.Arrow;
            m_combo.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDown;
            m_combo.Dock = System.Windows.Forms.DockStyle.Fill;
            m_combo.Items.AddRange(new string[] { c_text, c_double, c_integer, c_datetime });
            m_combo.SelectedValueChanged += new System.EventHandler(Combo_SelectedValueChanged);
            
            for (int i = 0; i < m_dataTable.Rows.Count; i++)
            {
                // Only the row under the last mouse-down gets the combo; m_hitTestGrid is null
                // until the first click.
                if ((m_hitTestGrid != null && m_hitTestGrid.Row == i))
                {
                    m_dataGridTextBox.TextBox.Controls.Add(m_combo);
                    m_combo.BringToFront();
                    m_combo.Text = m_dataGridTextBox.TextBox.Text;

                }
                m_dataGridTextBox.TextBox.BackColor = System.Drawing.Color.White;

            }
        }

        /// <summary>
        /// Records the hit test before the grid starts editing, so the focus and combo handlers
        /// know the row.
        /// </summary>
        private void dgd_MouseDown(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            try
            {
                m_hitTestGrid = dataGrid.HitTest(e.X, e.Y);

                if (m_hitTestGrid.Type == DataGrid.HitTestType.Cell)
                {
                    // The only table style, added by CreateGrid.
                    DataGridTableStyle ts = dataGrid.TableStyles[0];
                    DataGridColumnStyle dg = ts.GridColumnStyles[m_hitTestGrid.Column];

                    // A click on the Skip check-box column toggles the flag at once through
                    // BeginEdit and EndEdit, rather than needing a second click. The matching
                    // sample column of a skipped column is then hidden with a width of 0, as a
                    // template's skip does, and that of a kept column shown at 75.
                    if (dg.GetType() == typeof(DataGridBoolColumn))
                    {
                        dataGrid.Select(m_hitTestGrid.Row);
                        ts.BeginEdit(dg, m_hitTestGrid.Row);
                        ts.EndEdit(dg, m_hitTestGrid.Row, true);

                        // Read after EndEdit, so it holds the new skip value. Sample column i
                        // matches grid row i because LoadSampleData builds one column per row in
                        // the same order.
                        if ((bool)m_dataTable.Rows[m_hitTestGrid.Row][0] == true)
                        {
                            sampleDG.TableStyles[0].GridColumnStyles[m_hitTestGrid.Row].Width = 0;
                        }
                        else
                        {
                            sampleDG.TableStyles[0].GridColumnStyles[m_hitTestGrid.Row].Width = 75;
                        }

                    }
                }
            }

            catch (Exception ex)
            {
                System.Windows.Forms.MessageBox.Show((_resManager.GetResource("CrimeAnalyst", "ErrorMessage")).ToString() + " " + (_resManager.GetResource("CrimeAnalyst", "ShortTitle")).ToString() + ".\n" + ex.ToString(), (_resManager.GetResource("CrimeAnalyst", "ShortTitle")).ToString());
            }
        }

        /// <summary>
        /// Unchecked, each field is renamed to the FieldName resource text plus its 1-based
        /// position, so the third column gets that text followed by 3. Checked, the workbook header
        /// names come back. Either way, names edited by hand or by a template are overwritten. The
        /// import also reads this box to decide whether to skip row 1.
        /// </summary>
        private void chkFirstRow_CheckedChanged(object sender, System.EventArgs e)
        {
            try
            {
                if (chkFirstRow.Checked == false)
                {
                    for (int i = 0; i <= m_dataTable.Rows.Count - 1; i++)
                    {
                        m_dataTable.Rows[i][1] = (_resManager.GetResource(c_resources, "FieldName")).ToString() + (i + 1);
                        sampleDG.TableStyles[0].GridColumnStyles[i].HeaderText = (_resManager.GetResource(c_resources, "FieldName")).ToString() + (i + 1);
                    }
                }
                else
                {
                    for (int i = 0; i <= m_dataTable.Rows.Count - 1; i++)
                    {
                        m_dataTable.Rows[i][1] = m_excelColNames[i];
                        sampleDG.TableStyles[0].GridColumnStyles[i].HeaderText = (string)m_excelColNames[i];
                    }
                }
                sampleDG.Refresh();
            }
            catch (Exception ex)
            {
                System.Windows.Forms.MessageBox.Show((_resManager.GetResource("CrimeAnalyst", "ErrorMessage")).ToString() + " " + (_resManager.GetResource("CrimeAnalyst", "ShortTitle")).ToString() + ".\n" + ex.ToString(), (_resManager.GetResource("CrimeAnalyst", "ShortTitle")).ToString());
            }
        }

        /// <summary>
        /// BrowseToSaveTable updates the path, name, output type and the replace flag through its
        /// ref and out arguments. The warning is refreshed because the output type may have
        /// changed. Field names taken from a template earlier are not re-read for the new type.
        /// </summary>
        private void btnSaveAs_Click(object sender, System.EventArgs e)
        {
            this.txtSaveAs.Text = CAUtility.BrowseToSaveTable(this.Handle.ToInt32(), m_outputName, ref m_outputFileName, ref m_outputName, out m_replacingObject, out m_DBType, m_AppSettings.UseSDE);
            AddWarning();
        }

        /// <summary>
        /// Opens the template table named by the selection and looks up each workbook column by its
        /// original name. A skipped match sets Skip and hides the sample column. Any other match
        /// sets name, type, width and precision. Columns with no matching template row are left as
        /// they are.
        /// </summary>
        private void cboTemplate_SelectedIndexChanged(object sender, System.EventArgs e)
        {
            IWorkspace workSpace;
            IDataset dataSet;
            IFeatureWorkspace featureWorkSpace;
            ITable myTable;
            ICursor cursor;
            IQueryFilter queryFilter;
            IRow row;


            try
            {
                if (cboTemplate.Text == "")
                    return;

                // Templates live in ExcelTemplates.mdb in the c_resources subfolder of the install
                // path, as in GetTemplates.
                string sFolder = CAUtility.GetInstallPath();
                sFolder = CAUtility.EnsureBackSlash(sFolder) + c_resources;
                if (!Directory.Exists(sFolder))
                {
                    System.Windows.Forms.MessageBox.Show((_resManager.GetResource("CrimeAnalyst", "ErrorMessage")).ToString() + " " + (_resManager.GetResource("CrimeAnalyst", "ShortTitle")).ToString() + ".\n" + (_resManager.GetResource("CrimeAnalyst", "InstallDirError")).ToString(), (_resManager.GetResource("CrimeAnalyst", "ShortTitle")).ToString());
                    return;
                }
                sFolder = CAUtility.EnsureBackSlash(sFolder);
                if (!File.Exists(sFolder + "ExcelTemplates.mdb"))
                {
                    System.Windows.Forms.MessageBox.Show((_resManager.GetResource("CrimeAnalyst", "ErrorMessage")).ToString() + " " + (_resManager.GetResource("CrimeAnalyst", "ShortTitle")).ToString() + ".\n" + (_resManager.GetResource(c_resources, "TemplateError")).ToString(), (_resManager.GetResource("CrimeAnalyst", "ShortTitle")).ToString());
                    return;
                }
                sFolder += @"ExcelTemplates.mdb";

                workSpace = CAUtility.OpenWorkspace(sFolder, CAUtility.CADataTypes.MDB, out dataSet);
                featureWorkSpace = (IFeatureWorkspace)workSpace;
                myTable = featureWorkSpace.OpenTable(cboTemplate.Text);
                queryFilter = new QueryFilterClass();

                int fieldName = myTable.FindField(c_fieldname);
                int fieldNameGDB = myTable.FindField(c_fieldnameGDB);
                int fieldNameSHP = myTable.FindField(c_fieldNameShp);
                int type = myTable.FindField(c_type);
                int width = myTable.FindField(c_width);
                int skip = myTable.FindField(c_skip);
                int precision = myTable.FindField(c_precision);

                for (int i = 0; i <= m_originalExcelNames.Count - 1; i++)
                {
                    // Single quotes are doubled for the SQL literal, so a column named Officer's
                    // Note is matched as 'Officer''s Note'.
                    queryFilter.WhereClause = "Fieldname = '" + Convert.ToString(m_originalExcelNames[i]).Replace("'", "''") + "'";
                    cursor = myTable.Search(queryFilter, true);
                    row = cursor.NextRow();

                    if (row != null)
                    {
                        // Only the exact text "TRUE" marks a skip. A match that is not skipped
                        // does not clear an earlier skip flag or restore the sample column width.
                        if (row.get_Value(skip).ToString() == "TRUE")
                        {
                            m_dataTable.Rows[i][0] = true;
                            sampleDG.TableStyles[0].GridColumnStyles[i].Width = 0;
                        }
                        else
                        {
                            // The shapefile or the geodatabase name column is chosen by the output
                            // type at the moment the template is applied.
                            if (m_DBType == CAUtility.CADataTypes.Shapefile)
                                m_dataTable.Rows[i][1] = row.get_Value(fieldNameSHP);
                            else
                                m_dataTable.Rows[i][1] = row.get_Value(fieldNameGDB);

                            m_dataTable.Rows[i][2] = row.get_Value(type);
                            // Date/Time fields take no width, so 0 is stored for them.
                            if (m_dataTable.Rows[i][2].ToString() != c_datetime)
                            {
                                m_dataTable.Rows[i][3] = row.get_Value(width);
                            }
                            else
                            {
                                m_dataTable.Rows[i][3] = 0;
                            }
                            // Double fields take the template precision (decimal places) and
                            // every other type gets 0.
                            if (m_dataTable.Rows[i][2].ToString() == c_double)
                            {
                                m_dataTable.Rows[i][4] = row.get_Value(precision);
                            }
                            else
                            {
                                m_dataTable.Rows[i][4] = 0;
                            }
                        }
                    }
                }

            this.toolTip.SetToolTip(cboTemplate, cboTemplate.Text);
            }
            catch (Exception ex)
            {
                System.Windows.Forms.MessageBox.Show((_resManager.GetResource("CrimeAnalyst", "ErrorMessage")).ToString() + " " + (_resManager.GetResource("CrimeAnalyst", "ShortTitle")).ToString() + ".\n" + ex.ToString(), (_resManager.GetResource("CrimeAnalyst", "ShortTitle")).ToString());
            }
            finally
            {
                workSpace = null;
                dataSet = null;
                featureWorkSpace = null;
                myTable = null;
                cursor = null;
                queryFilter = null;
                row = null;
            }
        }

        /// <summary>
        /// Runs after the constructor has set the width to 696, so that width and the current
        /// height become the size restored when help is hidden.
        /// </summary>
        private void frmCAExcelImport_Load(object sender, System.EventArgs e)
        {
            m_formSizeHeight = this.Height;
            m_formSizeWidth = this.Width;
        }

        private void txtSaveAs_TextChanged(object sender, System.EventArgs e)
        {
            this.toolTip.SetToolTip(txtSaveAs, txtSaveAs.Text);
        }
        #endregion

        #region private functions

        /// <summary>
        /// Opens the workbook through the factory, which may update the settings passed by ref,
        /// then builds the field grid and the sample grid. It returns false when no workbook comes
        /// back, when the workbook has no fields, or on an exception. In the last two cases the
        /// wrapper is disposed.
        /// </summary>
        private bool AddExcelData()
        {

            try
            {
                // open workbook
                m_excelWorkBookWrapper = ExcelWorkbookFactory.OpenExcelWorkbook(ref m_AppSettings);
                if (m_excelWorkBookWrapper == null)
                    return false;

                // create data grid
                CreateGrid();

                //get the fields names and watch for nulls
                DataRow dataRow;
                ArrayList fields = m_excelWorkBookWrapper.GetFields();
                if (fields.Count == 0)
                {
                    m_excelWorkBookWrapper.Dispose();
                    return false;
                }

                m_excelColNames = m_excelWorkBookWrapper.ExcelColNames;
                m_originalExcelNames = m_excelWorkBookWrapper.OriginalExcelColNames;

                #region add fields to data grid

                // Each ExcelField fills the five columns in the order that CreateGrid defines:
                // skip, name, type, length, decimal places.
                for (int i = 0; i <= fields.Count - 1; i++)
                {
                    dataRow = m_dataTable.NewRow();
                    ExcelField ef = (ExcelField)fields[i];
                    dataRow[0] = ef.skip;
                    dataRow[1] = ef.name;
                    dataRow[2] = ef.type;
                    dataRow[3] = ef.length;
                    dataRow[4] = ef.decimalPlaces;
                    m_dataTable.Rows.Add(dataRow);
                }
                // The sample table takes its column names from the field names just added, so it
                // must run after this loop.
                LoadSampleData(m_excelWorkBookWrapper.RowCount, fields.Count);
                #endregion

                return true;
            }
            catch (Exception ex)
            {
                System.Windows.Forms.MessageBox.Show((_resManager.GetResource("CrimeAnalyst", "ErrorMessage")).ToString() + " " + (_resManager.GetResource("CrimeAnalyst", "ShortTitle")).ToString() + ".\n" + ex.ToString(), (_resManager.GetResource("CrimeAnalyst", "ShortTitle")).ToString());
                m_excelWorkBookWrapper.Dispose();
                return false;
            }

        }

        /// <summary>
        /// The column order (0 Skip, 1 Name, 2 Type, 3 Width, 4 Precision) is the contract every
        /// other method indexes by. The captions come from resources and can change, so the code
        /// uses positions rather than names.
        /// </summary>
        private void CreateGrid()
        {
            DataColumn dataColumn = null;
            string[] cols = new String[5];
            try
            {
                cols[0] = (_resManager.GetResource(c_resources, "ColSkip")).ToString();
                cols[1] = (_resManager.GetResource(c_resources, "ColFieldName")).ToString();
                cols[2] = (_resManager.GetResource(c_resources, "ColDataType")).ToString();
                cols[3] = (_resManager.GetResource(c_resources, "ColColumnWidth")).ToString();
                cols[4] = (_resManager.GetResource(c_resources, "ColPrecision")).ToString();

                m_dataTable = new System.Data.DataTable(c_resources);
                dataColumn = new DataColumn(cols[0]);
                dataColumn.DataType = System.Type.GetType("System.Boolean");
                m_dataTable.Columns.Add(dataColumn);

                dataColumn = new DataColumn(cols[1]);
                dataColumn.DataType = System.Type.GetType("System.String");
                m_dataTable.Columns.Add(dataColumn);

                dataColumn = new DataColumn(cols[2]);
                dataColumn.DataType = System.Type.GetType("System.String");
                m_dataTable.Columns.Add(dataColumn);

                dataColumn = new DataColumn(cols[3]);
                dataColumn.DataType = System.Type.GetType("System.Int32");
                m_dataTable.Columns.Add(dataColumn);

                dataColumn = new DataColumn(cols[4]);
                dataColumn.DataType = System.Type.GetType("System.Int32");
                m_dataTable.Columns.Add(dataColumn);

                // Stops the grid from offering a new row; rows come only from workbook columns.
                m_dataTable.DefaultView.AllowNew = false;
                dataGrid.DataSource = m_dataTable.DefaultView;

                // The style is found by its mapping name, the table name c_resources, so it is
                // added only once. The widths are applied to the column styles the grid generates
                // from the bound table.
                if (!dataGrid.TableStyles.Contains(c_resources))
                {
                    DataGridTableStyle ts = new DataGridTableStyle();
                    ts.MappingName = m_dataTable.TableName;
                    ts.RowHeadersVisible = false;
                    ts.HeaderBackColor = System.Drawing.Color.LightSteelBlue;
                    ts.AllowSorting = false;
                    ts.HeaderBackColor = System.Drawing.Color.Navy;
                    ts.HeaderForeColor = System.Drawing.Color.White;
                    ts.GridLineColor = System.Drawing.Color.DarkGray;
                    ts.PreferredRowHeight = 22;
                    dataGrid.TableStyles.Add(ts);
                    dataGrid.BackgroundColor = System.Drawing.Color.White;
                    GridColumnStylesCollection cs = dataGrid.TableStyles[0].GridColumnStyles;
                    cs[0].Width = 30;
                    cs[1].Width = 150;
                    cs[2].Width = 75;
                    cs[3].Width = 75;
                    cs[4].Width = 75;
                }

                // Column 2 (type) is a text column. Hooking its edit box's GotFocus is how the
                // type combo appears.
                m_dataGridTextBox = (DataGridTextBoxColumn)dataGrid.TableStyles[0].GridColumnStyles[2];
                m_dataGridTextBox.TextBox.GotFocus += new System.EventHandler(this.dgdFunctionArea_GotFocus);

                m_dataGridBool = (DataGridBoolColumn)dataGrid.TableStyles[0].GridColumnStyles[0];
                m_dataGridBool.AllowNull = false;
            }

            catch (Exception ex)
            {
                System.Windows.Forms.MessageBox.Show((_resManager.GetResource("CrimeAnalyst", "ErrorMessage")).ToString() + " " + (_resManager.GetResource("CrimeAnalyst", "ShortTitle")).ToString() + ".\n" + ex.ToString(), (_resManager.GetResource("CrimeAnalyst", "ShortTitle")).ToString());
            }

        }

        /// <summary>
        /// Builds a string column per workbook column, named after the current field names, and
        /// fills up to 10 rows. Two equal field names would make Columns.Add throw; the catch then
        /// reports the error and the preview stays partly built.
        /// </summary>
        private void LoadSampleData(long rowCount, int colCount)
        {
            DataRow dataRow;
            DataColumn dataColumn = null;

            try
            {
                m_sampleTable = new System.Data.DataTable("Excel2");

                for (int i = 0; i <= colCount - 1; i++)
                {
                    dataColumn = new DataColumn(m_dataTable.Rows[i][1].ToString());
                    dataColumn.DataType = System.Type.GetType("System.String");
                    m_sampleTable.Columns.Add(dataColumn);
                }

                sampleDG.DataSource = m_sampleTable;
                DataGridTableStyle ts = new DataGridTableStyle();
                ts.MappingName = "Excel2";
                sampleDG.TableStyles.Add(ts);
                ts.AllowSorting = false;
                ts.RowHeadersVisible = false;

                // An unknown count is treated as 11, which allows the full 10 sample rows.
                if (rowCount == -1)
                    rowCount = 11;

                // These two calls match the import's NextRow pair for a header row, so the preview
                // starts on the row after the first workbook row, whatever the check box says.
                m_excelWorkBookWrapper.NextRow();
                m_excelWorkBookWrapper.NextRow();

                // Shows at most 10 rows and at most rowCount - 1. With rowCount 5, workbook rows 2
                // to 5 are shown.
                for (long i = 1; i <= 10 && i <= rowCount - 1; i++)
                {
                    dataRow = m_sampleTable.NewRow();

                    for (int j = 0; j <= colCount - 1; j++)
                    {
                        dataRow[j] = m_excelWorkBookWrapper.GetValue(j);
                    }
                    m_sampleTable.Rows.Add(dataRow);

                    m_excelWorkBookWrapper.NextRow();
                }
            }
            catch (Exception ex)
            {
                System.Windows.Forms.MessageBox.Show((_resManager.GetResource("CrimeAnalyst", "ErrorMessage")).ToString() + " " + (_resManager.GetResource("CrimeAnalyst", "ShortTitle")).ToString() + ".\n" + ex.ToString(), (_resManager.GetResource("CrimeAnalyst", "ShortTitle")).ToString());
                return;
            }
        }

        /// <summary>
        /// Only shapefile output shows the field warning, since only shapefile names are truncated
        /// on import.
        /// </summary>
        private void AddWarning()
        {
            if (m_DBType == CAUtility.CADataTypes.Shapefile)
            {
                this.lblWarning.Text = (String)_resManager.GetResource(c_resources, "FieldWarning");
            }
            else
            {
                this.lblWarning.Text = "";
            }
        }

        /// <summary>
        /// Lists the names of the tables in the install's ExcelTemplates.mdb in the template combo,
        /// which sorts them. If the folder or the file is missing, a message is shown and the combo
        /// stays empty.
        /// </summary>
        private void GetTemplates()
        {

            IWorkspace workSpace;
            IEnumDatasetName enumData;
            IDatasetName datasetName;
            IDataset dataSet;

            try
            {
                string sFolder = CAUtility.GetInstallPath();
                sFolder = CAUtility.EnsureBackSlash(sFolder) + c_resources;
                if (!Directory.Exists(sFolder))
                {
                    System.Windows.Forms.MessageBox.Show((_resManager.GetResource("CrimeAnalyst", "ErrorMessage")).ToString() + " " + (_resManager.GetResource("CrimeAnalyst", "ShortTitle")).ToString() + ".\n" + (_resManager.GetResource("CrimeAnalyst", "InstallDirError")).ToString(), (_resManager.GetResource("CrimeAnalyst", "ShortTitle")).ToString());
                    return;
                }
                sFolder = CAUtility.EnsureBackSlash(sFolder);
                if (!File.Exists(sFolder + "ExcelTemplates.mdb"))
                {
                    System.Windows.Forms.MessageBox.Show((_resManager.GetResource("CrimeAnalyst", "ErrorMessage")).ToString() + " " + (_resManager.GetResource("CrimeAnalyst", "ShortTitle")).ToString() + ".\n" + (_resManager.GetResource(c_resources, "TemplateError")).ToString(), (_resManager.GetResource("CrimeAnalyst", "ShortTitle")).ToString());
                    return;
                }
                sFolder += @"ExcelTemplates.mdb";

                workSpace = CAUtility.OpenWorkspace(sFolder, CAUtility.CADataTypes.MDB, out dataSet);

                enumData = workSpace.get_DatasetNames(esriDatasetType.esriDTTable);

                // Cleared first so the list reflects only the current template database.
                cboTemplate.Items.Clear();

                datasetName = enumData.Next();
                while (datasetName != null)
                {
                    cboTemplate.Items.Add(datasetName.Name);
                    datasetName = enumData.Next();
                }

                // Adjusts the drop-down to the loaded names.
                CAUtility.SetDropDownSize(ref cboTemplate);
            }
            catch (Exception ex)
            {
                System.Windows.Forms.MessageBox.Show((_resManager.GetResource("CrimeAnalyst", "ErrorMessage")).ToString() + " " + (_resManager.GetResource("CrimeAnalyst", "ShortTitle")).ToString() + ".\n" + ex.ToString(), (_resManager.GetResource("CrimeAnalyst", "ShortTitle")).ToString());
            }
            finally
            {
                workSpace = null;
                enumData = null;
                datasetName = null;
                dataSet = null;
            }

        }

        /// <summary>
        /// Loads the Excel help page into the side browser, or navigates to an empty address when
        /// show is false.
        /// </summary>
        private void ShowHelp(bool show)
        {
            object obj = null;
            if (show == true)
            {
                this.axWebBrowser.Navigate(CAUtility.GetPanelHelpPage("Excel"), ref obj, ref obj, ref obj, ref obj);
            }
            else
            {
                this.axWebBrowser.Navigate("", ref obj, ref obj, ref obj, ref obj);
            }
        }
        #endregion

        #region public

        /// <summary>
        /// False when construction failed, for example no SDE connection, no output workspace, no
        /// workbook or no fields, or an exception.
        /// </summary>
        public bool ShowOK
        {
            get
            {
                return m_showOk;
            }
        }
        #endregion public
    } // class
    #endregion class

}
