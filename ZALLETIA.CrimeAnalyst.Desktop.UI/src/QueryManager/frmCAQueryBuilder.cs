/*
 * Hosts the ArcGIS query property page inside a Windows form so the user can build a where clause
 * for one table, test it against that table and save it as text to an .exp file. The constructor
 * stores the table, starting expression and save location, and the Load handler creates the
 * property page from them and embeds it in pnlQueryBuilder. Verify, Save and Clear all act on that
 * page, so they rely on Load having succeeded. After a save the form closes with OK and
 * FinalSavePath gives the written file. A help button widens the form to show an embedded browser.
 */
using ESRI.ArcGIS.Framework;
using ESRI.ArcGIS.Geodatabase;
using ESRI.ArcGIS.GeoDatabaseUI;
using ZALLETIA.CrimeAnalyst.Core;
using System;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Text;
using System.Windows.Forms;

namespace ZALLETIA.CrimeAnalyst.Desktop.UI.QueryManager
{
  /// <summary>
  /// UI for use by user when building a query
  /// </summary>
  public class frmCAQueryBuilder : Form
  {
    // Constants
    private const string c_resources = "Queries";

    // ArcGIS queryPropertyPage Dialog object
    private IQueryPropertyPage m_pQueryPropertyPage;

    // Table (Layer) that is being used.
    private ITable m_table;

    // The SQL statement
    private string m_expression;

    // Store the location the Query will be saved to (FilePath)
    private string m_saveLocation;

    // Store the location the Query will be saved to (final manipulated path)
    private string m_finalSavePath = "";

    // Need to reference the applications settings.
    private CAApplicationSettings m_appSettings;

    // Form size
    private int m_formSizeWidth;
    /// <summary>
    /// Captured in the Load handler and restored when help is hidden, undoing the widening and any
    /// user resizing.
    /// </summary>
    private int m_formSizeHeight;

    // resource manager instance
    private CAResourceManager _resourceManager = CAResourceManager.Instance;

    #region Form constructor and dispose

    /// <summary>
    /// Default constructor.
    /// </summary>
    /// <param name="saveLocation">A string parameter to contain the 
    /// location where the query should be saved to.</param>
    public frmCAQueryBuilder(ITable selectedTable, string expression, string saveLocation, string function)
    {
      // Runs outside the try so the controls exist before their texts are set; errors after this
      // point are shown in a message box but the form is still built.
      InitializeComponent();
      try
      {
        // Setup the global objects 
        m_appSettings = new CAApplicationSettings();
        // Loaded here because Save uses UserQueryDirectory as the starting folder when no save
        // location was given.
        m_appSettings.LoadAppSettings();

        // Setup the table object.
        m_table = selectedTable;
        m_expression = expression;
        // Empty means ask with a dialog, a value not ending in ".exp" is treated as a directory to
        // start the dialog in, and anything else is written to directly.
        m_saveLocation = saveLocation;

        // Setup the UI
        Icon = (Icon)_resourceManager.GetResource(c_resources, "FunctionIcon");
        Text = (string)_resourceManager.GetResource(c_resources, "FormName");
        this.lblTitle.Text = function;
        this.btnCancel.Text = (string)_resourceManager.GetResource("CrimeAnalyst", "Cancel");
        this.btnSaveQuery.Text = (string)_resourceManager.GetResource("CrimeAnalyst", "Save");
        this.btnVerify.Text = (string)_resourceManager.GetResource("CrimeAnalyst", "Verify");
        btnClear.Text = (string)_resourceManager.GetResource("CrimeAnalyst", "Clear");
        // The form starts narrow with the help browser hidden, and Load records this as the base
        // size.
        this.Width = 384;
        this.axWebBrowser.Visible = false;
        this.btnShowHelp.Text = (string)_resourceManager.GetResource("CrimeAnalyst", "ShowHelp");
      }
      catch (Exception ex)
      {
        MessageBox.Show(_resourceManager.GetResource("CrimeAnalyst", "ErrorMessage") + " " + _resourceManager.GetResource("CrimeAnalyst", "ShortTitle") + ".\n" + ex.ToString(),
            _resourceManager.GetResource("CrimeAnalyst", "ShortTitle").ToString());
      }
    }

    /// <summary>
    /// Default dispose method
    /// </summary>
    protected override void Dispose(bool disposing)
    {
      if (disposing)
      {
        if (components != null) components.Dispose();
      }
      // Drops the references to the COM property page and the table.
      m_pQueryPropertyPage = null;
      m_table = null;
      base.Dispose(disposing);
    }
    #endregion

    #region Windows Form Designer generated code

    /// <summary>
    /// Visual C# UI Design component for the form.
    /// </summary>
    private System.Windows.Forms.Panel panel1;
    private System.Windows.Forms.Button btnClear;
    private System.Windows.Forms.Label lblTitle;
    private System.Windows.Forms.Button btnCancel;
    private System.Windows.Forms.Button btnSaveQuery;
    private System.Windows.Forms.Button btnShowHelp;
    private System.Windows.Forms.Button btnVerify;
    private System.Windows.Forms.Panel pnlQueryBuilder;
    private System.Windows.Forms.Splitter splitter1;
    private System.ComponentModel.IContainer components;
    private System.Windows.Forms.ToolTip toolTip;
    private AxSHDocVw.AxWebBrowser axWebBrowser;


    /// <summary>
    /// Design time component initialization.
    /// </summary>
    private void InitializeComponent()
    {
      this.components = new System.ComponentModel.Container();
      System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(frmCAQueryBuilder));
      this.axWebBrowser = new AxSHDocVw.AxWebBrowser();
      this.panel1 = new System.Windows.Forms.Panel();
      this.btnClear = new System.Windows.Forms.Button();
      this.lblTitle = new System.Windows.Forms.Label();
      this.btnSaveQuery = new System.Windows.Forms.Button();
      this.pnlQueryBuilder = new System.Windows.Forms.Panel();
      this.btnCancel = new System.Windows.Forms.Button();
      this.btnVerify = new System.Windows.Forms.Button();
      this.btnShowHelp = new System.Windows.Forms.Button();
      this.splitter1 = new System.Windows.Forms.Splitter();
      this.toolTip = new System.Windows.Forms.ToolTip(this.components);
      ((System.ComponentModel.ISupportInitialize)(this.axWebBrowser)).BeginInit();
      this.panel1.SuspendLayout();
      this.SuspendLayout();
      // 
      // axWebBrowser
      // 
      resources.ApplyResources(this.axWebBrowser, "axWebBrowser");
      this.axWebBrowser.Name = "axWebBrowser";
      this.axWebBrowser.OcxState = ((System.Windows.Forms.AxHost.State)(resources.GetObject("axWebBrowser.OcxState")));
      this.toolTip.SetToolTip(this.axWebBrowser, resources.GetString("axWebBrowser.ToolTip"));
      // 
      // panel1
      // 
      resources.ApplyResources(this.panel1, "panel1");
      this.panel1.Controls.Add(this.btnClear);
      this.panel1.Controls.Add(this.lblTitle);
      this.panel1.Controls.Add(this.btnSaveQuery);
      this.panel1.Controls.Add(this.pnlQueryBuilder);
      this.panel1.Controls.Add(this.btnCancel);
      this.panel1.Controls.Add(this.btnVerify);
      this.panel1.Controls.Add(this.btnShowHelp);
      this.panel1.Name = "panel1";
      this.toolTip.SetToolTip(this.panel1, resources.GetString("panel1.ToolTip"));
      // 
      // btnClear
      // 
      resources.ApplyResources(this.btnClear, "btnClear");
      this.btnClear.Name = "btnClear";
      this.toolTip.SetToolTip(this.btnClear, resources.GetString("btnClear.ToolTip"));
      this.btnClear.Click += new System.EventHandler(this.btnClear_Click);
      // 
      // lblTitle
      // 
      resources.ApplyResources(this.lblTitle, "lblTitle");
      this.lblTitle.Name = "lblTitle";
      this.toolTip.SetToolTip(this.lblTitle, resources.GetString("lblTitle.ToolTip"));
      // 
      // btnSaveQuery
      // 
      resources.ApplyResources(this.btnSaveQuery, "btnSaveQuery");
      this.btnSaveQuery.DialogResult = System.Windows.Forms.DialogResult.None;
      this.btnSaveQuery.Name = "btnSaveQuery";
      this.toolTip.SetToolTip(this.btnSaveQuery, resources.GetString("btnSaveQuery.ToolTip"));
      this.btnSaveQuery.Click += new System.EventHandler(this.btnSaveQuery_Click);
      // 
      // pnlQueryBuilder
      // 
      resources.ApplyResources(this.pnlQueryBuilder, "pnlQueryBuilder");
      this.pnlQueryBuilder.Name = "pnlQueryBuilder";
      this.toolTip.SetToolTip(this.pnlQueryBuilder, resources.GetString("pnlQueryBuilder.ToolTip"));
      // 
      // btnCancel
      // 
      resources.ApplyResources(this.btnCancel, "btnCancel");
      this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
      this.btnCancel.Name = "btnCancel";
      this.toolTip.SetToolTip(this.btnCancel, resources.GetString("btnCancel.ToolTip"));
      this.btnCancel.Click += new System.EventHandler(this.btnClose_Click);
      // 
      // btnVerify
      // 
      resources.ApplyResources(this.btnVerify, "btnVerify");
      this.btnVerify.Name = "btnVerify";
      this.toolTip.SetToolTip(this.btnVerify, resources.GetString("btnVerify.ToolTip"));
      this.btnVerify.Click += new System.EventHandler(this.btnVerify_Click);
      // 
      // btnShowHelp
      // 
      resources.ApplyResources(this.btnShowHelp, "btnShowHelp");
      this.btnShowHelp.Name = "btnShowHelp";
      this.toolTip.SetToolTip(this.btnShowHelp, resources.GetString("btnShowHelp.ToolTip"));
      this.btnShowHelp.Click += new System.EventHandler(this.btnShowHelp_Click);
      // 
      // splitter1
      // 
      resources.ApplyResources(this.splitter1, "splitter1");
      this.splitter1.Name = "splitter1";
      this.splitter1.TabStop = false;
      this.toolTip.SetToolTip(this.splitter1, resources.GetString("splitter1.ToolTip"));
      // 
      // toolTip
      // 
      this.toolTip.ShowAlways = true;
      // 
      // frmCAQueryBuilder
      // 
      this.AcceptButton = this.btnSaveQuery;
      resources.ApplyResources(this, "$this");
      this.CancelButton = this.btnCancel;
      this.Controls.Add(this.axWebBrowser);
      this.Controls.Add(this.splitter1);
      this.Controls.Add(this.panel1);
      this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
      this.Icon = null;
      this.MaximizeBox = false;
      this.MinimizeBox = false;
      this.Name = "frmCAQueryBuilder";
      this.toolTip.SetToolTip(this, resources.GetString("$this.ToolTip"));
      this.Load += new System.EventHandler(this.frmCAQueryBuilder_Load);
      ((System.ComponentModel.ISupportInitialize)(this.axWebBrowser)).EndInit();
      this.panel1.ResumeLayout(false);
      this.ResumeLayout(false);

    }
    #endregion

    #region User code

    /// <summary>
    /// The path the query was finally saved to.
    /// </summary>
    public string FinalSavePath
    {
      // Stays empty until a save succeeds.
      get { return m_finalSavePath; }
    }

    /// <summary>
    /// Event fired when form is to be loaded.
    /// </summary>
    private void frmCAQueryBuilder_Load(object sender, System.EventArgs e)
    {
      m_formSizeHeight = this.Height;
      m_formSizeWidth = this.Width;
      IPropertyPageSiteConfig iPropertyPageSiteConfig = null;
      IPropertyPage iPropertyPage = null;
      IPropertyPageSite iPropertyPageSite = null;
      try
      {
        // The page is given its table and starting expression before it is sited in the panel.
        m_pQueryPropertyPage = new QueryPropertyPageClass();
        iPropertyPage = m_pQueryPropertyPage as IPropertyPage;
        m_pQueryPropertyPage.Table = m_table;
        m_pQueryPropertyPage.Expression = m_expression;

        iPropertyPageSiteConfig = new ComPropertyPageSiteClass();
        // The page draws into the panel's window, whose handle the site config takes as an int.
        iPropertyPageSiteConfig.hWnd = this.pnlQueryBuilder.Handle.ToInt32();
        iPropertyPageSiteConfig.Page = iPropertyPage;

        iPropertyPageSite = iPropertyPageSiteConfig as IPropertyPageSite;
        // Connects the page to the configured site, which displays it in the panel.
        iPropertyPage.SetPageSite(iPropertyPageSite);
      }
      catch (Exception ex)
      {
        MessageBox.Show(_resourceManager.GetResource("CrimeAnalyst", "ErrorMessage") + " " + _resourceManager.GetResource("CrimeAnalyst", "ShortTitle") + ".\n" + ex.ToString(),
            _resourceManager.GetResource("CrimeAnalyst", "ShortTitle").ToString());
      }
      finally
      {
        // Clean up memory allocations here.
        iPropertyPageSiteConfig = null;
        // Only the locals are cleared; the m_pQueryPropertyPage field keeps the page in use for
        // the buttons.
        iPropertyPage = null;
        iPropertyPageSite = null;
      }
    }

    /// <summary>
    /// Event callback for when user clicks on the close button
    /// </summary>
    private void btnClose_Click(object sender, System.EventArgs e)
    {
    }

    #region User Help

    /// <summary>
    /// Event callback for when user clicks the show/hide help button.
    /// </summary>
    private void btnShowHelp_Click(object sender, System.EventArgs e)
    {
      // The shown/hidden state is read from the button text, so the toggle depends on this
      // resource returning the same string as when the text was set.
      if (btnShowHelp.Text == (string)_resourceManager.GetResource("CrimeAnalyst", "ShowHelp"))
      {
        btnShowHelp.Text = (string)_resourceManager.GetResource("CrimeAnalyst", "HideHelp");
        axWebBrowser.Visible = true;
        // For example, a 384-wide form becomes 678 wide, and it becomes resizable while help is
        // shown.
        this.Width += 294;
        this.FormBorderStyle = FormBorderStyle.Sizable;
        ShowHelp(true);
      }
      else
      {
        btnShowHelp.Text = (string)_resourceManager.GetResource("CrimeAnalyst", "ShowHelp");
        axWebBrowser.Visible = false;
        // Set size back to what it was
        Width = m_formSizeWidth;
        this.Height = m_formSizeHeight;
        this.FormBorderStyle = FormBorderStyle.FixedDialog;
      }
    }

    /// <summary>
    /// Navigates the help browser to the help page, or to an empty page.
    /// </summary>
    private void ShowHelp(bool show)
    {
      // Navigate takes its optional arguments by reference, so one null variable is passed for all
      // four.
      object empty = null;
      if (show)
      {
        axWebBrowser.Navigate(CAUtility.GetPanelHelpPage(c_resources), ref empty, ref empty, ref empty, ref empty);
        return;
      }
      // In the shown code ShowHelp is called only with true, so this branch is not reached from
      // here.
      axWebBrowser.Navigate("", ref empty, ref empty, ref empty, ref empty);
    }

    private void btnSaveQuery_Click(object sender, System.EventArgs e)
    {
      SaveFileDialog m_saveDialog = new SaveFileDialog();
      try
      {
        IQueryFilter queryFilter = m_pQueryPropertyPage.QueryFilter;
        // Reads the clause currently in the page, replacing the expression passed to the
        // constructor.
        m_expression = queryFilter.WhereClause;
        // For example, "" opens the dialog in the user query folder, "Queries" opens it in that
        // folder, and "Queries\a.exp" is written at once with no dialog.
        if (m_saveLocation == "")
        {
          m_saveDialog.Filter = "Expression files (*.exp)|*.exp";
          m_saveDialog.FilterIndex = 1;
          m_saveDialog.RestoreDirectory = true;
          m_saveDialog.AddExtension = true;
          m_saveDialog.OverwritePrompt = true;
          m_saveDialog.InitialDirectory = m_appSettings.UserQueryDirectory;
          m_saveDialog.ShowHelp = false;
          m_saveDialog.Title =  (string)_resourceManager.GetResource(c_resources, "SaveQuery");
          // Cancel returns without writing; the form stays open because the save button's
          // DialogResult is None.
          if (m_saveDialog.ShowDialog(this) == DialogResult.Cancel)
            return;
          // The chosen path replaces m_saveLocation, so a later save in this form writes the same
          // file without asking.
          m_saveLocation = m_saveDialog.FileName;
          m_saveDialog.Dispose();
          m_saveDialog = null;
        }
        else if (!m_saveLocation.EndsWith(".exp"))
        {
          // We know the directory that the query should be in.
          DirectoryInfo dirInfo = new DirectoryInfo(m_saveLocation);

          m_saveDialog.Filter = "Expression files (*.exp)|*.exp";
          m_saveDialog.FilterIndex = 1;
          m_saveDialog.RestoreDirectory = true;
          m_saveDialog.AddExtension = true;
          m_saveDialog.OverwritePrompt = true;
          m_saveDialog.InitialDirectory = dirInfo.FullName;
          m_saveDialog.ShowHelp = false;
          m_saveDialog.Title = (string)_resourceManager.GetResource(c_resources, "SaveQuery");
          if (m_saveDialog.ShowDialog(this) == DialogResult.Cancel)
            return;
          m_saveLocation = m_saveDialog.FileName;
          m_saveDialog.Dispose();
          m_saveDialog = null;
        }
        // Save the SQL as text to the file
        StreamWriter streamWriter = new StreamWriter(m_saveLocation, false, Encoding.Unicode);
        streamWriter.WriteLine(m_expression);
        streamWriter.Close();

        // Store the final save path
        m_finalSavePath = m_saveLocation;
        // Closes the modal form with OK so the caller can read FinalSavePath.
        this.DialogResult = DialogResult.OK;
      }
      catch (Exception ex)
      {
        // On failure the form stays open and the user can try again.
        MessageBox.Show(_resourceManager.GetResource("CrimeAnalyst", "ErrorMessage") + " " + _resourceManager.GetResource("CrimeAnalyst", "ShortTitle") + ".\n" + ex.ToString(),
            _resourceManager.GetResource("CrimeAnalyst", "ShortTitle").ToString());
      }
    }

    private void btnVerify_Click(object sender, System.EventArgs e)
    {
      try
      {
        // Runs the page's filter against the table; only the first row is read, so a null row
        // means the clause is valid but matches nothing.
        ICursor pTableCursor = m_table.Search(m_pQueryPropertyPage.QueryFilter, true);
        if (pTableCursor.NextRow() == null)
          MessageBox.Show((string)_resourceManager.GetResource(c_resources, "ValidQueryNoRec"), (string)_resourceManager.GetResource("CrimeAnalyst", "ShortTitle"));
        else
          MessageBox.Show((string)_resourceManager.GetResource(c_resources, "ValidQuery"), (string)_resourceManager.GetResource("CrimeAnalyst", "ShortTitle"));
      }
      catch (Exception)
      {
        // Any exception from the search, such as a clause the table rejects, is reported as an
        // invalid query.
        MessageBox.Show((string)_resourceManager.GetResource(c_resources, "InvalidQuery"), (string)_resourceManager.GetResource("CrimeAnalyst", "ShortTitle"));
        return;
      }
    }

    private void btnClear_Click(object sender, EventArgs e)
    {
      // Clears only the clause in the page; m_expression keeps its old value until the next save
      // reads the page.
      m_pQueryPropertyPage.Expression = "";
    }
    #endregion
    #endregion
  }
}
