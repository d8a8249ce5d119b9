/*
 * Runs an ArcMap dialog that gathers the inputs for a hotspot density surface, builds the surface
 * through CAHotspotCreator and adds it to the focus map as a symbolised raster layer. The
 * constructor loads application settings, fills the layer and mask lists and derives a starting
 * bandwidth and cell size from the current view width. The Load handler then records the form
 * sizes and applies the defaults saved from the previous run. Combo and checkbox handlers keep the
 * selection checkboxes, the weight-field list and the OK button in step with the chosen layers.
 * btnOK_Click creates and symbolises the raster and closes the form, and the Closed handler writes
 * the control values back into the HotspotDefaults object exposed by Defaults.
 */
using System;
using System.Drawing;
using System.Collections;
using System.Windows.Forms;
using System.ComponentModel;

using ESRI.ArcGIS.Framework; 
using ESRI.ArcGIS.Geodatabase;
using ESRI.ArcGIS.DataSourcesRaster;
using ESRI.ArcGIS.ArcMapUI;
using ESRI.ArcGIS.Carto;
using ESRI.ArcGIS.Display;
using ESRI.ArcGIS.Geometry;

using ZALLETIA.CrimeAnalyst;
using ZALLETIA.CrimeAnalyst.Core;
using ZALLETIA.CrimeAnalyst.Tools.Hotspot;

namespace ZALLETIA.CrimeAnalyst.Desktop.UI
{
	/// <summary>
	/// Summary description for frmCAHotspot.
	/// </summary>
	public class frmCAHotspot : System.Windows.Forms.Form
	{
    // function resource
    private const string c_resources = "Hotspot";

		private System.Windows.Forms.Label lblLayer;
    private System.Windows.Forms.ComboBox cboLayer;
    private System.Windows.Forms.Label lblGridSize;
    private System.Windows.Forms.NumericUpDown nudCellSize;
    private System.Windows.Forms.Label lblBandwidth;
    private System.Windows.Forms.NumericUpDown nudBandWidth;
    private System.Windows.Forms.Label lblAnalysisArea;
    private System.Windows.Forms.ComboBox cboMask;
    private System.Windows.Forms.Label lblOutputRaster;
    private System.Windows.Forms.TextBox txtOutputRaster;
    private System.Windows.Forms.Button btnSave;
    private System.Windows.Forms.Button btnOK;
    private System.Windows.Forms.Button btnCancel;
    private System.Windows.Forms.CheckBox chkLayerSel;
    private System.Windows.Forms.CheckBox chkMaskSel;
    private System.Windows.Forms.CheckBox chkBoundary;
    private System.Windows.Forms.Button btnShowHelp;
    private System.Windows.Forms.Label lblCellUnits;
    private System.Windows.Forms.Label lblBandUnits;
    private System.Windows.Forms.GroupBox grpControlSettings;   
    private System.Windows.Forms.CheckBox chkAdvanced;     
    private System.Windows.Forms.Label lblWeight;

    /// <summary>
    /// Help browser docked beside the settings panel; the constructor hides it, and
    /// btnShowHelp_Click shows it and loads the help page.
    /// </summary>
    private ZALLETIA.AxSHDocVw.AxWebBrowser axWebBrowser;
    private System.Windows.Forms.GroupBox grpOutputSettings;
    private System.Windows.Forms.Panel panel2;
    
        // hotspot specific variables
        private ZALLETIA.CrimeAnalyst.Core.CAApplicationSettings m_AppSettings;
        // the ArcMap application
        private ESRI.ArcGIS.Framework.IApplication m_app;
        // whether the chosen output replaces an existing raster
        private bool m_replacingObject;

        /// <summary>
        /// Progress dialog for the current OK run; it is created at the start of btnOK_Click and
        /// set to null in its finally block, so the raster status handlers that read it only work
        /// while a run is in progress.
        /// </summary>
        ZALLETIA.CrimeAnalyst.Core.CAProgressDialog m_progDlg;
    private System.Windows.Forms.ComboBox cboWeightFld;
    /// <summary>
    /// Form width, form height and settings group height, captured in the Load handler after the
    /// constructor has narrowed the form; btnShowHelp_Click and chkAdvanced_CheckedChanged restore
    /// these values.
    /// </summary>
    private int m_formSizeWidth = 0;
    private int m_formSizeHeight = 0;
    private int m_controlSettingsHeight = 0;
    private const string c_noPopulationField = "NONE";
    private const string c_noWeightField = "NONE";
    private const int c_scaleFactor = 1;

    // application resource manager
    private CAResourceManager _resourceManager = CAResourceManager.Instance;

    /// <summary>
    /// Output folder, seeded from DefaultRasterLocation in the constructor and updated by reference
    /// through the save dialog.
    /// </summary>
    private string m_outputFileName = "";
    /// <summary>
    /// Grid name handed to and returned from the save dialog, starting from the default hotspot
    /// name resource.
    /// </summary>
    private string m_outputGridName = (string)CAResourceManager.Instance.GetResource("CrimeAnalyst", "Hotspot_DefaultName");

    // to save the default which was used
    private HotspotDefaults m_hotspotDefaults;
    /// <summary>
    /// Output format passed to CAHotspotCreator; it starts as GRID and is replaced by whatever
    /// format the save dialog reports.
    /// </summary>
    private string m_outputFormat = "GRID";

    // to store the last cell size
    decimal m_cellSize;

    // to store the last bandwidth
    decimal m_bandWidth;

    private IRasterStatusEvent_Event dRasterStatusEvent;
    private IRasterStatusEvent2_Event dRasterStatusEvent2;
    private System.Windows.Forms.Splitter splitter1;
    private System.Windows.Forms.PictureBox picBranding;
    private System.Windows.Forms.ToolTip toolTip;
    /// <summary>
    /// Required designer variable.
    /// </summary>
    private System.ComponentModel.IContainer components;

		/// <summary>
		/// Stores the application and the defaults object, which the Closed handler later writes
		/// into, then sets up the controls. Any exception is shown in a message box rather than
		/// thrown, so the form is still created with whatever set-up finished before the failure.
		/// </summary>
		public frmCAHotspot(IApplication app, HotspotDefaults defaults)
		{
			//
			// Required for Windows Form Designer support
			//

			InitializeComponent();

      // Both start from the designer values, 10 for cell size and 100 for bandwidth; the map-width
      // block below may replace them.
      m_cellSize = nudCellSize.Value;
      m_bandWidth = nudBandWidth.Value;

      IMxDocument pMxDoc;
      IMouseCursor pMouseCursor = new MouseCursorClass();

      try
      {
        // save the application object
        m_app = app;

        // store the hotspot defaults
        m_hotspotDefaults = defaults;

        //Change Cursor to wait cursor
        pMouseCursor.SetCursor(2);
        m_AppSettings = new CAApplicationSettings();

        // When settings cannot be loaded the output folder stays empty; otherwise it is the
        // configured raster folder that btnSave_Click opens as a workspace.
        if (!m_AppSettings.LoadAppSettings())
        {
          m_outputFileName = "";
        }
        else
        {
          m_outputFileName = m_AppSettings.DefaultRasterLocation;
        }

        // get path to project folder               
        cboLayer.Sorted = m_AppSettings.LayerAlphaOrder;
        cboMask.Sorted = m_AppSettings.LayerAlphaOrder;
        cboWeightFld.Sorted = m_AppSettings.FieldAlphaOrder;

        #region assign the icons and text to the buttons
        System.Drawing.Bitmap tBmp = (Bitmap)_resourceManager.GetResource("CrimeAnalyst", "OpenFolder");
        // The colour of pixel (1,1) is taken as the bitmap background and made transparent.
        tBmp.MakeTransparent(tBmp.GetPixel(1, 1));
        btnSave.Image = tBmp;

        this.Icon = (System.Drawing.Icon)_resourceManager.GetResource(c_resources, "FunctionIcon");

        //form text
        this.Text = (string)_resourceManager.GetResource("CrimeAnalyst", "Hotspot_FormName");

        //panel text
        btnOK.Text = (string)_resourceManager.GetResource("CrimeAnalyst", "OK");
        btnCancel.Text = (string)_resourceManager.GetResource("CrimeAnalyst", "Cancel");

        // The output box starts with the temporary-output text. btnOK_Click passes this text
        // straight to the creator, and btnSave_Click puts it back when the dialog returns the
        // default name.
        txtOutputRaster.Text = (string)_resourceManager.GetResource("CrimeAnalyst", "Hotspot_Temporary");

        System.Windows.Forms.Form f = (Form)this;
        // The form is copied to a local because a ref argument needs a variable and cannot be
        // this; the helper applies captions and tooltips from the Hotspot resources.
        CAUtility.SetToolTipAndCaptions(c_resources, ref f, ref toolTip);

        picBranding.Image = _resourceManager.GetBranding();

        #endregion

        // Get layers and populate the combo box for point layers
        esriGeometryType[] layerTypes = new esriGeometryType[] { esriGeometryType.esriGeometryPoint, esriGeometryType.esriGeometryPolyline };
        // Input layers are point or polyline feature layers, while the mask list holds polygon
        // layers.
        CAUtility.PopulateComboWithFLayers(cboLayer, m_app, layerTypes, false);

        CAUtility.PopulateComboWithFLayers(cboMask, m_app, esriGeometryType.esriGeometryPolygon, true);

        // finish setting up the layers containing the estimated and mask areas
        cboMask.Items.Insert(0, _resourceManager.GetResource("CrimeAnalyst", "Hotspot_VisExtent").ToString());
        // The visible-extent entry goes first and is selected; on a drop-down list, setting Text
        // selects the item with that text.
        cboMask.Text = _resourceManager.GetResource("CrimeAnalyst", "Hotspot_VisExtent").ToString();

        pMxDoc = (IMxDocument)m_app.Document;

        // ========================================================================
        // Attempting to assign meaningful defaults, off the screen width
        // ========================================================================
        IMap pMap = pMxDoc.ActiveView.FocusMap;

        //checking if there's a coord system defined
        if (pMap.SpatialReference != null)
        {
          // Bandwidth is the view width divided by 30 and cell size is the width divided by 300.
          // Each is applied only when its rounded test quotient is above 1, and the cell size test
          // divides by 100. For example, a projected view 30000 units wide gives bandwidth 1000
          // and cell size 100.
          if (pMap.SpatialReference is ESRI.ArcGIS.Geometry.ProjectedCoordinateSystem)
          {
            if (decimal.Round((decimal)pMxDoc.ActiveView.Extent.Width / 30, 0) > 1)
            {
              nudBandWidth.Value = decimal.Round((decimal)pMxDoc.ActiveView.Extent.Width / 30, 0);
              m_bandWidth = nudBandWidth.Value;
            }

            if (decimal.Round((decimal)pMxDoc.ActiveView.Extent.Width / 100, 0) > 1)
            {
              nudCellSize.Value = decimal.Round((decimal)pMxDoc.ActiveView.Extent.Width / 300, 0);
              m_cellSize = nudCellSize.Value;
            }
          }
          else // geographic coordinates - measure the geodesic width instead
          {
            // For geographic maps the geodesic length of the bottom edge of the view is measured,
            // and the same divisions by 30 and 300 apply to that distance.
            CAProjectionEngWrapper PEngineSR = new CAProjectionEngWrapper(pMap.SpatialReference);
            double pEndDist, pEndAngle, pCenAng;
            PEngineSR.GeodesicDistance(pMxDoc.ActiveView.Extent.LowerLeft, pMxDoc.ActiveView.Extent.LowerRight, out pEndDist, out pEndAngle, out pCenAng);

            if (decimal.Round((decimal)pEndDist / 30, 0) > 1)
            {
              nudBandWidth.Value = decimal.Round((decimal)pEndDist / 30, 0);
              m_bandWidth = nudBandWidth.Value;
            }

            if (decimal.Round((decimal)pEndDist / 100, 0) > 1)
            {
              nudCellSize.Value = decimal.Round((decimal)pEndDist / 300, 0);
              m_cellSize = nudCellSize.Value;
            }
          }
        }

        // The tooltip shows the full output text, which may not fit in the box.
        toolTip.SetToolTip((Control)this.txtOutputRaster, txtOutputRaster.Text);

        // This runs before the selection checkboxes are set, so OK depends only on whether both
        // lists have text.
        EnableOK();

        // enable select checkboxes if needed
        EnableLayerSelection(ref cboLayer, ref chkLayerSel);
        EnableLayerSelection(ref cboMask, ref chkMaskSel);

        // start with the simple panel and minimized help window
        this.Width = 330;
        // The narrow width leaves no room for the help browser. Load records this width as the
        // size to return to when help is hidden.
        this.axWebBrowser.Visible = false;

        // set up the help text
        btnShowHelp.Text = (string)_resourceManager.GetResource("CrimeAnalyst", "ShowHelp");
      }
      catch (Exception ex)
      {
        //Change Cursor to normal cursor
        pMouseCursor.SetCursor(0);
        // The message includes the full exception text.
        MessageBox.Show((string)_resourceManager.GetResource("CrimeAnalyst", "ErrorMessage") + " " + (string)_resourceManager.GetResource("CrimeAnalyst", "ShortTitle") + ".\n" + ex.ToString(), (string)_resourceManager.GetResource("CrimeAnalyst", "ShortTitle"));        
      }
      finally
      {
        pMxDoc = null;

        //Change Cursor to normal cursor
        pMouseCursor.SetCursor(0);

        pMouseCursor = null;
      }
		}

		/// <summary>
		/// Clean up any resources being used.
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
      // These references are dropped whether or not disposing is true.
      m_AppSettings = null;
      m_app = null;

			base.Dispose( disposing );
		}

		private void InitializeComponent() {
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(frmCAHotspot));
			this.lblLayer = new System.Windows.Forms.Label();
			this.cboLayer = new System.Windows.Forms.ComboBox();
			this.lblGridSize = new System.Windows.Forms.Label();
			this.nudCellSize = new System.Windows.Forms.NumericUpDown();
			this.lblBandwidth = new System.Windows.Forms.Label();
			this.nudBandWidth = new System.Windows.Forms.NumericUpDown();
			this.lblAnalysisArea = new System.Windows.Forms.Label();
			this.cboMask = new System.Windows.Forms.ComboBox();
			this.chkBoundary = new System.Windows.Forms.CheckBox();
			this.lblOutputRaster = new System.Windows.Forms.Label();
			this.txtOutputRaster = new System.Windows.Forms.TextBox();
			this.btnSave = new System.Windows.Forms.Button();
			this.btnOK = new System.Windows.Forms.Button();
			this.btnCancel = new System.Windows.Forms.Button();
			this.lblCellUnits = new System.Windows.Forms.Label();
			this.lblBandUnits = new System.Windows.Forms.Label();
			this.chkLayerSel = new System.Windows.Forms.CheckBox();
			this.chkMaskSel = new System.Windows.Forms.CheckBox();
			this.btnShowHelp = new System.Windows.Forms.Button();
			this.grpControlSettings = new System.Windows.Forms.GroupBox();
			this.cboWeightFld = new System.Windows.Forms.ComboBox();
			this.lblWeight = new System.Windows.Forms.Label();
			this.chkAdvanced = new System.Windows.Forms.CheckBox();
			this.grpOutputSettings = new System.Windows.Forms.GroupBox();
			this.panel2 = new System.Windows.Forms.Panel();
			this.picBranding = new System.Windows.Forms.PictureBox();
			this.splitter1 = new System.Windows.Forms.Splitter();
			this.toolTip = new System.Windows.Forms.ToolTip(this.components);
			this.axWebBrowser = new ZALLETIA.AxSHDocVw.AxWebBrowser();
			((System.ComponentModel.ISupportInitialize)(this.nudCellSize)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.nudBandWidth)).BeginInit();
			this.grpControlSettings.SuspendLayout();
			this.grpOutputSettings.SuspendLayout();
			this.panel2.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.picBranding)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.axWebBrowser)).BeginInit();
			this.SuspendLayout();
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
			// lblGridSize
			// 
			resources.ApplyResources(this.lblGridSize, "lblGridSize");
			this.lblGridSize.Name = "lblGridSize";
			// 
			// nudCellSize
			// 
			resources.ApplyResources(this.nudCellSize, "nudCellSize");
			this.nudCellSize.Increment = new System.Decimal(new int[] {
            50,
            0,
            0,
            0});
			this.nudCellSize.Maximum = new System.Decimal(new int[] {
            1000000,
            0,
            0,
            0});
			this.nudCellSize.Minimum = new System.Decimal(new int[] {
            1,
            0,
            0,
            0});
			this.nudCellSize.Name = "nudCellSize";
			this.nudCellSize.Value = new System.Decimal(new int[] {
            10,
            0,
            0,
            0});
			this.nudCellSize.Validating += new System.ComponentModel.CancelEventHandler(this.nudCellSize_Validating);
			// 
			// lblBandwidth
			// 
			resources.ApplyResources(this.lblBandwidth, "lblBandwidth");
			this.lblBandwidth.Name = "lblBandwidth";
			// 
			// nudBandWidth
			// 
			resources.ApplyResources(this.nudBandWidth, "nudBandWidth");
			this.nudBandWidth.Increment = new System.Decimal(new int[] {
            5,
            0,
            0,
            0});
			this.nudBandWidth.Maximum = new System.Decimal(new int[] {
            1000000,
            0,
            0,
            0});
			this.nudBandWidth.Minimum = new System.Decimal(new int[] {
            1,
            0,
            0,
            0});
			this.nudBandWidth.Name = "nudBandWidth";
			this.nudBandWidth.Value = new System.Decimal(new int[] {
            100,
            0,
            0,
            0});
			this.nudBandWidth.Validating += new System.ComponentModel.CancelEventHandler(this.nudBandWidth_Validating);
			// 
			// lblAnalysisArea
			// 
			resources.ApplyResources(this.lblAnalysisArea, "lblAnalysisArea");
			this.lblAnalysisArea.Name = "lblAnalysisArea";
			// 
			// cboMask
			// 
			this.cboMask.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			resources.ApplyResources(this.cboMask, "cboMask");
			this.cboMask.Name = "cboMask";
			this.cboMask.SelectedIndexChanged += new System.EventHandler(this.cboMask_SelectedIndexChanged);
			// 
			// chkBoundary
			// 
			resources.ApplyResources(this.chkBoundary, "chkBoundary");
			this.chkBoundary.Name = "chkBoundary";
			// 
			// lblOutputRaster
			// 
			resources.ApplyResources(this.lblOutputRaster, "lblOutputRaster");
			this.lblOutputRaster.Name = "lblOutputRaster";
			// 
			// txtOutputRaster
			// 
			resources.ApplyResources(this.txtOutputRaster, "txtOutputRaster");
			this.txtOutputRaster.Name = "txtOutputRaster";
			this.txtOutputRaster.ReadOnly = true;
			this.txtOutputRaster.TextChanged += new System.EventHandler(this.txtOutputRaster_TextChanged);
			// 
			// btnSave
			// 
			this.btnSave.BackColor = System.Drawing.SystemColors.Control;
			resources.ApplyResources(this.btnSave, "btnSave");
			this.btnSave.ForeColor = System.Drawing.SystemColors.ControlText;
			this.btnSave.Name = "btnSave";
			this.btnSave.UseVisualStyleBackColor = false;
			this.btnSave.Click += new System.EventHandler(this.btnSave_Click);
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
			// lblCellUnits
			// 
			resources.ApplyResources(this.lblCellUnits, "lblCellUnits");
			this.lblCellUnits.Name = "lblCellUnits";
			// 
			// lblBandUnits
			// 
			resources.ApplyResources(this.lblBandUnits, "lblBandUnits");
			this.lblBandUnits.Name = "lblBandUnits";
			// 
			// chkLayerSel
			// 
			resources.ApplyResources(this.chkLayerSel, "chkLayerSel");
			this.chkLayerSel.Name = "chkLayerSel";
			// 
			// chkMaskSel
			// 
			resources.ApplyResources(this.chkMaskSel, "chkMaskSel");
			this.chkMaskSel.Name = "chkMaskSel";
			// 
			// btnShowHelp
			// 
			resources.ApplyResources(this.btnShowHelp, "btnShowHelp");
			this.btnShowHelp.Name = "btnShowHelp";
			this.btnShowHelp.Click += new System.EventHandler(this.btnShowHelp_Click);
			// 
			// grpControlSettings
			// 
			this.grpControlSettings.Controls.Add(this.cboWeightFld);
			this.grpControlSettings.Controls.Add(this.lblWeight);
			this.grpControlSettings.Controls.Add(this.chkAdvanced);
			this.grpControlSettings.Controls.Add(this.nudCellSize);
			this.grpControlSettings.Controls.Add(this.lblBandwidth);
			this.grpControlSettings.Controls.Add(this.nudBandWidth);
			this.grpControlSettings.Controls.Add(this.lblGridSize);
			this.grpControlSettings.Controls.Add(this.lblCellUnits);
			this.grpControlSettings.Controls.Add(this.lblBandUnits);
			this.grpControlSettings.Controls.Add(this.chkBoundary);
			resources.ApplyResources(this.grpControlSettings, "grpControlSettings");
			this.grpControlSettings.Name = "grpControlSettings";
			this.grpControlSettings.TabStop = false;
			// 
			// cboWeightFld
			// 
			this.cboWeightFld.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			resources.ApplyResources(this.cboWeightFld, "cboWeightFld");
			this.cboWeightFld.Name = "cboWeightFld";
			this.cboWeightFld.SelectedIndexChanged += new System.EventHandler(this.cboWeightFld_SelectedIndexChanged);
			// 
			// lblWeight
			// 
			resources.ApplyResources(this.lblWeight, "lblWeight");
			this.lblWeight.Name = "lblWeight";
			// 
			// chkAdvanced
			// 
			resources.ApplyResources(this.chkAdvanced, "chkAdvanced");
			this.chkAdvanced.Name = "chkAdvanced";
			this.chkAdvanced.CheckedChanged += new System.EventHandler(this.chkAdvanced_CheckedChanged);
			// 
			// grpOutputSettings
			// 
			this.grpOutputSettings.Controls.Add(this.cboMask);
			this.grpOutputSettings.Controls.Add(this.lblAnalysisArea);
			this.grpOutputSettings.Controls.Add(this.chkMaskSel);
			this.grpOutputSettings.Controls.Add(this.lblOutputRaster);
			this.grpOutputSettings.Controls.Add(this.txtOutputRaster);
			this.grpOutputSettings.Controls.Add(this.btnSave);
			resources.ApplyResources(this.grpOutputSettings, "grpOutputSettings");
			this.grpOutputSettings.Name = "grpOutputSettings";
			this.grpOutputSettings.TabStop = false;
			// 
			// panel2
			// 
			this.panel2.Controls.Add(this.picBranding);
			this.panel2.Controls.Add(this.grpControlSettings);
			this.panel2.Controls.Add(this.btnShowHelp);
			this.panel2.Controls.Add(this.chkLayerSel);
			this.panel2.Controls.Add(this.btnCancel);
			this.panel2.Controls.Add(this.btnOK);
			this.panel2.Controls.Add(this.grpOutputSettings);
			this.panel2.Controls.Add(this.lblLayer);
			this.panel2.Controls.Add(this.cboLayer);
			resources.ApplyResources(this.panel2, "panel2");
			this.panel2.Name = "panel2";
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
			// frmCAHotspot
			// 
			this.AcceptButton = this.btnOK;
			resources.ApplyResources(this, "$this");
			this.CancelButton = this.btnCancel;
			this.Controls.Add(this.axWebBrowser);
			this.Controls.Add(this.splitter1);
			this.Controls.Add(this.panel2);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "frmCAHotspot";
			this.ShowInTaskbar = false;
			this.Load += new System.EventHandler(this.frmCAHotspot_Load);
			this.Closed += new System.EventHandler(this.frmCAHotspot_Closed);
			((System.ComponentModel.ISupportInitialize)(this.nudCellSize)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.nudBandWidth)).EndInit();
			this.grpControlSettings.ResumeLayout(false);
			this.grpOutputSettings.ResumeLayout(false);
			this.grpOutputSettings.PerformLayout();
			this.panel2.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.picBranding)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.axWebBrowser)).EndInit();
			this.ResumeLayout(false);

		}
		#region form level methods

    /// <summary>
    /// Runs however the form closes, Cancel included, so the defaults always hold the last control
    /// values. Combo Text is never null, so after a close layer is non-null, which is the condition
    /// the Load handler uses to reapply these values.
    /// </summary>
    private void frmCAHotspot_Closed(object sender, EventArgs e)
    {
      // save the hotspot defaults
      m_hotspotDefaults.layer = cboLayer.Text.ToString();
      m_hotspotDefaults.bandWidth = nudBandWidth.Value;
      m_hotspotDefaults.cellsize = nudCellSize.Value;
      m_hotspotDefaults.advanced = chkAdvanced.Checked;
      m_hotspotDefaults.weightfield = cboWeightFld.Text.ToString();
      m_hotspotDefaults.exclude = chkBoundary.Checked;
      m_hotspotDefaults.analysisarea = cboMask.Text.ToString();
    }

    /// <summary>
    /// Lets the user pick the output raster. The four output fields are copied first because the
    /// save dialog writes them through ref and out parameters, and the copies are put back when the
    /// dialog returns an empty path.
    /// </summary>
    private void btnSave_Click(object sender, System.EventArgs e)
    {
            // store the defaults in case the user cancels the save dialog
            string defaultOutputFileName = m_outputFileName;
            string defaultOutputGridName = m_outputGridName;
            bool defaultReplacingObject = m_replacingObject;
            string defaultOutputFormat = m_outputFormat;
            IWorkspaceFactory pWorkspaceFactory;
            IWorkspace pWorkspace;
            string shpName = (string)_resourceManager.GetResource("CrimeAnalyst", "Hotspot_DefaultName");

            try
            {
                pWorkspaceFactory = new RasterWorkspaceFactory();
                // Opens the output folder so that the default name can be made unique within it
                // before the dialog offers it.
                pWorkspace = pWorkspaceFactory.OpenFromFile(m_outputFileName, 0);
                shpName = CAUtility.IncrementDataset(pWorkspace, shpName);

                string outputFile = CAUtility.BrowseToSaveGRID(this.Handle.ToInt32(), shpName, ref m_outputFileName, ref m_outputGridName, out m_replacingObject, out m_outputFormat);

                // An empty result restores the saved fields. A result equal to the default name is
                // shown as the temporary-output text, and any other result is shown as the output
                // path.
                if(string.IsNullOrEmpty(outputFile)){
                    // restore the defaults
                    m_outputFileName = defaultOutputFileName;
                    m_outputGridName = defaultOutputGridName;
                    m_replacingObject = defaultReplacingObject;
                    m_outputFormat = defaultOutputFormat;
                }else if(outputFile == (string)_resourceManager.GetResource("CrimeAnalyst", "Hotspot_DefaultName")){
                    txtOutputRaster.Text = (string)_resourceManager.GetResource("CrimeAnalyst", "Hotspot_Temporary");
                }else {
                    txtOutputRaster.Text = outputFile;
                }
                EnableOK();
            }

            catch (Exception ex)
            {
                // If opening the workspace throws, the dialog never runs and the output fields
                // stay as they were.
                MessageBox.Show((string)_resourceManager.GetResource("CrimeAnalyst", "ErrorMessage") + " " + (string)_resourceManager.GetResource("CrimeAnalyst", "ShortTitle") + ".\n" + ex.ToString(), (string)_resourceManager.GetResource("CrimeAnalyst", "ShortTitle"));
            }
            finally
            {
                pWorkspaceFactory = null;
                pWorkspace = null;
            }
        }

		#endregion
		#region event handlers
    private void txtOutputRaster_TextChanged(object sender, System.EventArgs e)
    {
      toolTip.SetToolTip((Control)this.txtOutputRaster, txtOutputRaster.Text);
    }

    private void cboWeightFld_SelectedIndexChanged(object sender, System.EventArgs e)
    {
      toolTip.SetToolTip((Control)this.cboWeightFld, cboWeightFld.Text);
    }

    /// <summary>
    /// Rebuilds everything that depends on the input layer: the selection checkbox and the list of
    /// numeric weight fields.
    /// </summary>
    private void cboLayer_SelectedIndexChanged(object sender, System.EventArgs e)
    {
            IFeatureLayer pInFLayer;
            ITableFields pFields;

            try
            {
                //runs updates when selected item changes
                EnableLayerSelection(ref cboLayer, ref chkLayerSel);

                if (cboLayer.Text != "")
                {
                    // get the selected layer
                    pInFLayer = (IFeatureLayer)CAUtility.ReturnLayerFromMap(cboLayer.Text, ref m_app);

                    // update the combo box
                    cboWeightFld.Items.Clear();
                    // The None entry is always item 0, so index 0 is the no-weight choice.
                    cboWeightFld.Items.Add((string)_resourceManager.GetResource(c_resources, "None"));
                    pFields = (ITableFields)pInFLayer;
                    for (int loop = 0; loop <= pFields.FieldCount - 1; loop++)
                    {
                        // Only double, integer, small integer and single fields are offered as
                        // weights; fields of other types are left out.
                        if ((pFields.get_Field(loop).Type == esriFieldType.esriFieldTypeDouble) | (pFields.get_Field(loop).Type == esriFieldType.esriFieldTypeInteger) | (pFields.get_Field(loop).Type == esriFieldType.esriFieldTypeSmallInteger) | (pFields.get_Field(loop).Type == esriFieldType.esriFieldTypeSingle))
                        {
                            cboWeightFld.Items.Add(pFields.get_Field(loop).Name);
                        }
                    }

                    // Preselects a configured default weight field when ReturnNamedField finds
                    // one; -1 means none was found, and the list falls back to None.
                    int fldNum = CAUtility.ReturnNamedField(cboWeightFld.Items, m_AppSettings.DefaultWeightFields);
                    if (fldNum == -1)
                    {
                        if (cboWeightFld.Items.Count > 0)
                        {
                            cboWeightFld.SelectedIndex = 0;
                        }
                    }
                    else
                    {
                        cboWeightFld.SelectedIndex = fldNum;
                    }
                    CAUtility.SetDropDownSize(ref cboWeightFld);
                }

                ToolTip tooltip2 = new ToolTip();
                tooltip2.SetToolTip((Control)this.cboLayer, cboLayer.Text);
            }

            catch (Exception ex)
            {
                MessageBox.Show((string)_resourceManager.GetResource("CrimeAnalyst", "ErrorMessage") + " " + (string)_resourceManager.GetResource("CrimeAnalyst", "ShortTitle") + ".\n" + ex.ToString(), (string)_resourceManager.GetResource("CrimeAnalyst", "ShortTitle"));
            }
            finally
            {
                pInFLayer = null;
                pFields = null;
            }
        }

    private void cboMask_SelectedIndexChanged(object sender, System.EventArgs e)
    {
      // Refreshes the mask selection checkbox for the new analysis area.
      EnableLayerSelection(ref cboMask, ref chkMaskSel);

      toolTip.SetToolTip((Control)this.cboMask, cboMask.Text);
    }
		
    /// <summary>
    /// Builds the hotspot raster from the form's settings and adds it to the map. The form is
    /// hidden while the work runs and is closed only on success. The finally block resets the
    /// cursor and posts the last progress message on every path, the early returns included.
    /// </summary>
    private void btnOK_Click(object sender, System.EventArgs e) {
      // get the Mx Document
      IMxDocument pMxDoc = (IMxDocument)m_app.Document;
      IActiveView pActiveView = pMxDoc.ActiveView;

      IRaster pRaster;
      IRasterLayer pRasterLayer;
      IRasterRenderer pRasterRenderer;

      //Change Cursor to wait cursor
      IMouseCursor pCursor = new MouseCursorClass();

      // Created before the try so that the finally block can always post the finishing message.
      m_progDlg = new ZALLETIA.CrimeAnalyst.Core.CAProgressDialog((string)_resourceManager.GetResource("CrimeAnalyst", "ShortTitle"), 1000, this);

      ILayerEffects layerEffects;
      CAHotspotCreator hotspot;

      try {
        this.Hide();
        pCursor.SetCursor(2);

        m_progDlg.UpdateProgressBarMessage((string)_resourceManager.GetResource(c_resources, "Prog_Initialising"), false);

        bool sameReleaseAsPrev = false;
        // read the crimeanalyst settings
        ZALLETIA.CrimeAnalyst.Core.CAApplicationSettings pAppSettings = new ZALLETIA.CrimeAnalyst.Core.CAApplicationSettings();
        pAppSettings.LoadAppSettings();

        //get the layers
        IFeatureLayer layer = (IFeatureLayer)CAUtility.ReturnLayerFromMap(this.cboLayer.Text, ref m_app);
        IFeatureLayer mask = (IFeatureLayer)CAUtility.ReturnLayerFromMap(this.cboMask.Text, ref m_app);

        // Check the temporary output path to make sure that the name is valid
        string outputPath = pAppSettings.DefaultRasterLocation;

        // The temporary raster folder must contain no ampersand or space and must pass
        // ValidatePunctuation; otherwise the run stops here before any raster is made.
        if ((outputPath.IndexOfAny(new char[] { '&', ' ' }) != -1) || (!CAUtility.ValidatePunctuation(pAppSettings.DefaultRasterLocation, true)))
        {
          MessageBox.Show((string)_resourceManager.GetResource(c_resources, "ValidGridPathTemp"), (string)_resourceManager.GetResource("CrimeAnalyst", "ShortTitle"));
          return;
        }

        hotspot = new CAHotspotCreator(layer, mask);
        // Every input comes from the controls. The selection checkboxes pass Enabled as well as
        // Checked because EnableLayerSelection can leave Checked set on a disabled box.
        pRaster = hotspot.CreateHotspotNoSpatialAnalyst(pActiveView, this.txtOutputRaster.Text, this.cboMask.Text, this.chkMaskSel.Enabled, this.chkMaskSel.Checked, this.nudCellSize.Value, this.nudBandWidth.Value, this.cboLayer.Text, this.chkBoundary.Checked, this.cboWeightFld.Text, this.chkLayerSel.Enabled, this.chkLayerSel.Checked, m_app, this, m_outputFormat, sameReleaseAsPrev, pAppSettings);

        if (pRaster == null) {
        // bandwidth validation problem should already have been shown to user
          return;
        }

        m_progDlg.UpdateProgressBarMessage((string)_resourceManager.GetResource(c_resources, "Prog_Symbolising"), false);
                
        // display the new raster in ArcMap with a color ramp
        pRasterRenderer = SetRasterSymbology(pRaster);

        m_progDlg.UpdateProgressBarMessage((string)_resourceManager.GetResource(c_resources, "Prog_Adding"), false);
        
        // convert to a RasterLayer
        pRasterLayer = new RasterLayer();
        // The layer wraps the new raster and takes the renderer built above from the settings.
        pRasterLayer.CreateFromRaster(pRaster);

        // create a unique name for the layer
        string priorLayerName = (string)_resourceManager.GetResource("CrimeAnalyst", "Hotspot_LayerName") + " " + this.cboLayer.Text;
        string nextLayer = CAUtility.GetNextLayerName(ref m_app, priorLayerName);
        pRasterLayer.Name = nextLayer;

        // add the unique symbology field
        pRasterLayer.Renderer = pRasterRenderer;

        layerEffects = (ILayerEffects)pRasterLayer;
        // Transparency comes from the settings loaded in the constructor, cast to short for the
        // layer property.
        layerEffects.Transparency = (short)m_AppSettings.HSTransparancy;  // Transparency of the layer

        // describe how the layer was created
        ILayerGeneralProperties pLayerGeneralProperties = (ILayerGeneralProperties)pRasterLayer;
        // The description format receives the input layer name, the bandwidth and the cell size,
        // in that order.
        string strLayerDescription = string.Format((string)_resourceManager.GetResource(c_resources, "LayerDescription"), this.cboLayer.Text, this.nudBandWidth.Value, this.nudCellSize.Value);

        pLayerGeneralProperties.LayerDescription = strLayerDescription;            
        
        // add the raster layer
        pActiveView.FocusMap.AddLayer(pRasterLayer);
        pActiveView.Refresh();
        // Refresh redraws the view, and UpdateContents refreshes the table of contents so that the
        // new layer is listed.
        pMxDoc.UpdateContents();


        // Closing fires the Closed handler, which saves the control values as defaults.
        this.Close();
      }
      catch (ZALLETIA.CrimeAnalyst.Core.CACoreException ex) {
        // Core and tools exceptions are shown with their message only; any other exception adds
        // the full exception text.
        MessageBox.Show(ex.Message, (string)_resourceManager.GetResource("CrimeAnalyst", "ShortTitle"));
      }
      catch (ZALLETIA.CrimeAnalyst.Tools.CAToolsException ex) {
        MessageBox.Show(ex.Message, (string)_resourceManager.GetResource("CrimeAnalyst", "ShortTitle"));
      }
      catch (Exception ex) {
        MessageBox.Show((string)_resourceManager.GetResource("CrimeAnalyst", "ErrorMessage") + " " + (string)_resourceManager.GetResource("CrimeAnalyst", "ShortTitle") + ".\n" + ex.ToString(), (string)_resourceManager.GetResource("CrimeAnalyst", "ShortTitle"));
      }
      finally {

        pMxDoc=null;
        pActiveView=null;
        pRaster=null;
        pRasterLayer=null;

        //Change Cursor to normal cursor
        pCursor.SetCursor(0);

        // This last update is the only one in the run that passes true.
        m_progDlg.UpdateProgressBarMessage((string)_resourceManager.GetResource(c_resources, "Prog_Finishing"), true);

        m_progDlg = null;
        pCursor=null;
        layerEffects = null;
        hotspot = null;
      }
    }

    private void btnShowHelp_Click(object sender, System.EventArgs e)
    {
      // The button caption holds the toggle state; the ShowHelp caption means help is currently
      // hidden.
      if (btnShowHelp.Text == (string)_resourceManager.GetResource("CrimeAnalyst", "ShowHelp"))
      {
        btnShowHelp.Text = (string)_resourceManager.GetResource("CrimeAnalyst", "HideHelp");
        this.axWebBrowser.Visible = true;
        // Showing help widens the form by 278 pixels for the browser and lets the user resize it.
        this.Width += 278;
        this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.Sizable;

        ShowHelp(true);
      }
      else
      {
        btnShowHelp.Text = (string)_resourceManager.GetResource("CrimeAnalyst", "ShowHelp");
        // Hiding help restores the size captured in Load and fixes the border again; the browser
        // keeps its last page.
        this.Width = m_formSizeWidth;
        this.Height = m_formSizeHeight;
        this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
        this.axWebBrowser.Visible = false;
      }
    }

    private void chkAdvanced_CheckedChanged(object sender, EventArgs e)
    {
      if (chkAdvanced.Checked)
      {
        // Checking the box grows the group so that it ends at chkBoundary's bottom edge. With
        // height 100, chkAdvanced at top 70 and height 17, and chkBoundary at top 130 and height
        // 17, the new height is 100 - 87 + 147 = 160.
        grpControlSettings.Height = grpControlSettings.Height - chkAdvanced.Top - chkAdvanced.Height + chkBoundary.Top + chkBoundary.Height;

      }
      else
      {
        // Unchecking returns to the height captured in Load.
        grpControlSettings.Height = m_controlSettingsHeight;
      }

      // In both cases the output group moves to sit directly below the settings group.
      grpOutputSettings.Top = grpControlSettings.Top + grpControlSettings.Height;
    }

    /// <summary>
    /// Runs after the constructor, so the sizes it captures are those of the narrow starting
    /// layout. It then applies the previous run's defaults over the constructor's choices.
    /// </summary>
    private void frmCAHotspot_Load(object sender, System.EventArgs e)
    {
      m_formSizeHeight = this.Height;
      m_formSizeWidth = this.Width;
      // This must be captured before chkAdvanced is set below, because setting it resizes the
      // group.
      m_controlSettingsHeight = grpControlSettings.Height;

      // set the initial defaults
      System.Collections.ArrayList recentLayers = m_AppSettings.DefaultLayers;
      if (m_hotspotDefaults.layer != null)
      {
        // The previous layer goes first in the recent-layer list given to
        // SetDefaultComboSelection.
        recentLayers.Insert(0, m_hotspotDefaults.layer);
      }

      CAUtility.SetDefaultComboSelection(ref cboLayer, recentLayers);

      if (m_hotspotDefaults.layer != null)
      {
        // These replace the map-width defaults. When the selection above changes the input layer,
        // its handler rebuilds the weight-field list before the saved weight field is matched
        // here.
        nudBandWidth.Value = m_hotspotDefaults.bandWidth;
        nudCellSize.Value = m_hotspotDefaults.cellsize;
        chkAdvanced.Checked = m_hotspotDefaults.advanced;
        cboWeightFld.Text = m_hotspotDefaults.weightfield;
        chkBoundary.Checked = m_hotspotDefaults.exclude;
        cboMask.Text = m_hotspotDefaults.analysisarea;
      }
    }


    // clean-up the form
    private void btnCancel_Click(object sender, System.EventArgs e)
    {
    }
        #endregion

        #region IRasterStatusEvent methods
    // dRasterStatusEvent methods
    // increment cumulative progress of component blocks
    private void dRasterStatusEvent_Start(int Step, int Max)
    {
      // Records the total step count that each step is measured against.
      m_progDlg.ProgressorMaxRange = Max;
    }

    private void dRasterStatusEvent_Step(int pos)
    {
      // Progress is shown as an integer percentage of the recorded maximum; for example, position
      // 250 of 1000 gives 25%.
      m_progDlg.UpdateProgressBarMessage((string)_resourceManager.GetResource(c_resources, "Prog_Density") + " (" + ((100 * pos) / m_progDlg.ProgressorMaxRange).ToString() + "%)", false);
    }

    private void dRasterStatusEvent_Stop()
    {
    }
        #endregion

        #region IRasterStatusEvent2 methods
    // dRasterStatusEvent2 methods
    // user may get pushy and ask to stop processing
    private void dRasterStatusEvent2_Continue(out bool bContinue)
    {
      // Processing goes on until the progress dialog reports a cancel.
      bContinue = m_progDlg.CheckCancel() ? false : true;
    }

    private void dRasterStatusEvent2_Message(string Message)
    {
    }

    private void dRasterStatusEvent2_Title(string Title)
    {
    }
        #endregion
  
    /// <summary>
    /// Keeps cell size strictly below bandwidth. With bandwidth 100, any cell size of 100 or more
    /// is rejected, focus stays on the box and the value reverts.
    /// </summary>
    private void nudCellSize_Validating(object sender, System.ComponentModel.CancelEventArgs e)
    {
      // rebound the value if we get it wrong - the std nud allows you
      if (nudCellSize.Value >= nudBandWidth.Value){
        e.Cancel = true;
        MessageBox.Show((string)_resourceManager.GetResource(c_resources, "BandwidthProblem1"), (string)_resourceManager.GetResource("CrimeAnalyst", "ShortTitle"));
        // m_cellSize holds the constructor default, taken from the map width or else from the
        // designer value, so the restored value stays within the control's range.
        nudCellSize.Value = m_cellSize;
      }

      // Rewrites the text from Value so that the box displays the value actually held.
      nudCellSize.Text = nudCellSize.Value.ToString();
    }

    private void nudBandWidth_Validating(object sender, System.ComponentModel.CancelEventArgs e)
    {
      // rebound the value if we get it wrong - the std nud allows you
      if (nudCellSize.Value >= nudBandWidth.Value){
        // Applies the same rule from the bandwidth side. Lowering the bandwidth to the cell size
        // or below reverts it to m_bandWidth, which is only ever set in the constructor.
        e.Cancel = true;
        MessageBox.Show((string)_resourceManager.GetResource(c_resources, "BandwidthProblem2"), (string)_resourceManager.GetResource("CrimeAnalyst", "ShortTitle"));
        nudBandWidth.Value = m_bandWidth;
      }

      nudBandWidth.Text = nudBandWidth.Value.ToString();
    }

    #region Public Properties
    public HotspotDefaults Defaults
    {
      // Returns the defaults object that the Closed handler fills.
      get { return m_hotspotDefaults; }
    }
    #endregion

    #region Private Methods/Functions
    private void EnableLayerSelection(ref System.Windows.Forms.ComboBox combo, ref System.Windows.Forms.CheckBox checkBox){
      // Sets a selection checkbox from the chosen layer. The caption shows the selected feature
      // count, and the box is enabled and checked only when that count is above zero. A box that
      // is disabled keeps its Checked value. With no combo selection the box gets the plain
      // caption and is disabled, and when no layer matches the name the box is left unchanged.
      ILayer pOutLayer;
      IFeatureSelection pFeatureSelection;
      ITableCapabilities pTabCap;
      IFeatureLayer pFLayer;

      try{
        if (combo.Text != "" & combo.SelectedIndex != -1){
          pOutLayer = CAUtility.ReturnLayerFromMap(combo.Text, ref m_app);

          if (pOutLayer != null){
            pFLayer = (IFeatureLayer)pOutLayer;
            // A layer whose feature class cannot select gets the plain caption and a disabled box.
            pTabCap = (ITableCapabilities)pFLayer.FeatureClass;
            if (pTabCap.CanSelect){
              pFeatureSelection = (IFeatureSelection)pOutLayer;
              int selCount = pFeatureSelection.SelectionSet.Count;
              checkBox.Text = (string)_resourceManager.GetResource("CrimeAnalyst", "Hotspot_UseSelected") + " (" + selCount + " " + (string)_resourceManager.GetResource("CrimeAnalyst", "Hotspot_UseSelected2") + ")";  
              if (selCount > 0)
              {
                checkBox.Enabled = true;
                checkBox.Checked = true;
              }
              else
              {
                checkBox.Enabled = false;
              }
            }
            else{
              checkBox.Text = (string)_resourceManager.GetResource("CrimeAnalyst", "Hotspot_UseSelected"); 
              checkBox.Enabled = false; 
            }
          }
        }
        else{
          checkBox.Text = (string)_resourceManager.GetResource("CrimeAnalyst", "Hotspot_UseSelected");
          checkBox.Enabled = false;
        }
      }
      catch (Exception ex){
        MessageBox.Show((string)_resourceManager.GetResource("CrimeAnalyst", "ErrorMessage") + " " + (string)_resourceManager.GetResource("CrimeAnalyst", "ShortTitle") + ".\n" + ex.ToString(), (string)_resourceManager.GetResource("CrimeAnalyst", "ShortTitle"));
      }
      finally{
        pOutLayer = null;
        pFeatureSelection = null;
        pTabCap = null;
        pFLayer = null;
      }
    }
    
    // Set the raster style
    public IRasterRenderer SetRasterSymbology(IRaster raster)
    {
      IColorRamp pRamp;
      IRasterRenderer pRasterRenderer;

      try
      {
        // Uses the style-gallery ramp named in HSColourRamp. HSStretched chooses between a
        // stretched renderer and a classified one with HSClasses equal-interval classes, and both
        // apply the inversion and zero-colour settings.
        pRamp = ZALLETIA.CrimeAnalyst.Core.RampSelector.GetColorRampFromStyleGallery(m_AppSettings.HSColourRamp, ref m_app);
        // create a renderer
        if (m_AppSettings.HSStretched == true)
        {
          pRasterRenderer = CAHotspotCreator.CreateStretchedRenderer(raster, pRamp, m_AppSettings.HSInverted, m_AppSettings.HSColourRamp, m_AppSettings.HSZeroColour);
        }
        else
        {
          // equal interval classification
          pRasterRenderer = CAHotspotCreator.CreateClassifiedRenderer(raster, pRamp, Convert.ToInt32(m_AppSettings.HSClasses), m_AppSettings.HSInverted, m_AppSettings.HSColourRamp, m_AppSettings.HSZeroColour);
        }

        // The returned reference is fixed before finally runs, so clearing the local there does
        // not change it.
        return pRasterRenderer;
      }

      catch (Exception ex)
      {
        MessageBox.Show((string)_resourceManager.GetResource("CrimeAnalyst", "ErrorMessage") + " " + (string)_resourceManager.GetResource("CrimeAnalyst", "ShortTitle") + ".\n" + ex.ToString(), (string)_resourceManager.GetResource("CrimeAnalyst", "ShortTitle"));
        // On error the message is shown and null is returned to the caller.
        return null;
      }

      finally
      {
        pRasterRenderer = null;
        pRamp = null;
      } 
    }

    #endregion

    private void ShowHelp(bool show)
    {
            // Navigates to the Hotspot help page, or to an empty address when show is false; the
            // optional navigation arguments are all passed as null.
            object missing = null;
            if (show)
            {
                this.axWebBrowser.Navigate(CAUtility.GetPanelHelpPage(c_resources), ref missing, ref missing, ref missing, ref missing);
            }
            else
            {
                this.axWebBrowser.Navigate("", ref missing, ref missing, ref missing, ref missing);
            }
        }

    private void EnableOK()
    {
      // OK is enabled only when both the input layer list and the analysis area list have text.
      if (cboLayer.Text == "" | cboMask.Text == "")
      {
        btnOK.Enabled = false;
      }
      else
      {
        btnOK.Enabled = true;
      }
    }
	}
}
