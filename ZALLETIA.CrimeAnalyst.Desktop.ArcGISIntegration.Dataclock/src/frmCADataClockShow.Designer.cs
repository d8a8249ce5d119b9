namespace ZALLETIA.CrimeAnalyst.Desktop.ArcGISIntegration.Dataclock
{
   partial class frmCADataClockShow
   {
      /// <summary>
      /// Required designer variable.
      /// </summary>
      private System.ComponentModel.IContainer components = null;

      [System.Runtime.InteropServices.DllImport("user32", EntryPoint = "SetWindowLong")]       
      public static extern int SetWindowLongA(int hwnd, int nIndex, int dwNewLong);

      /// <summary> 
      /// Clean up any resources being used.
      /// </summary>
      /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
      protected override void Dispose(bool disposing)
      {
         if (disposing && (components != null))
         {
             components.Dispose();
         }
         m_selectionSet = null;
         m_featureLayer = null;
         m_appSettings = null;
         m_app = null;

         base.Dispose(disposing);
      }

      #region Windows Form Designer generated code

      /// <summary>
      /// Required method for Designer support - do not modify 
      /// the contents of this method with the code editor.
      /// </summary>
      private void InitializeComponent()
      {
          this.components = new System.ComponentModel.Container();
          System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(frmCADataClockShow));
          this.toolBar = new System.Windows.Forms.ToolBar();
          this.btnPointer = new System.Windows.Forms.ToolBarButton();
          this.btnIdentify = new System.Windows.Forms.ToolBarButton();
          this.btnCopy = new System.Windows.Forms.ToolBarButton();
          this.btnExport = new System.Windows.Forms.ToolBarButton();
          this.btnExportFC = new System.Windows.Forms.ToolBarButton();
          this.btnSelect = new System.Windows.Forms.ToolBarButton();
          this.btnProperties = new System.Windows.Forms.ToolBarButton();
          this.imageList1 = new System.Windows.Forms.ImageList(this.components);
          this.statusBar = new System.Windows.Forms.StatusBar();
          this.axPageLayoutControl = new ESRI.ArcGIS.Controls.AxPageLayoutControl();
          this.contextMenuStrip1 = new System.Windows.Forms.ContextMenuStrip(this.components);
          this.elemPropsMenuItem = new System.Windows.Forms.ToolStripMenuItem();
          this.groupElementsMenuItem = new System.Windows.Forms.ToolStripMenuItem();
          this.ungroupElementMenuItem = new System.Windows.Forms.ToolStripMenuItem();
          this.axToolbarControl1 = new ESRI.ArcGIS.Controls.AxToolbarControl();
          ((System.ComponentModel.ISupportInitialize)(this.axPageLayoutControl)).BeginInit();
          this.contextMenuStrip1.SuspendLayout();
          ((System.ComponentModel.ISupportInitialize)(this.axToolbarControl1)).BeginInit();
          this.SuspendLayout();
          // 
          // toolBar
          // 
          this.toolBar.Buttons.AddRange(new System.Windows.Forms.ToolBarButton[] {
            this.btnPointer,
            this.btnIdentify,
            this.btnCopy,
            this.btnExport,
            this.btnExportFC,
            this.btnSelect,
            this.btnProperties});
          resources.ApplyResources(this.toolBar, "toolBar");
          this.toolBar.ImageList = this.imageList1;
          this.toolBar.Name = "toolBar";
          this.toolBar.ButtonClick += new System.Windows.Forms.ToolBarButtonClickEventHandler(this.toolBar1_ButtonClick);
          // 
          // btnPointer
          // 
          resources.ApplyResources(this.btnPointer, "btnPointer");
          this.btnPointer.Name = "btnPointer";
          this.btnPointer.Pushed = true;
          this.btnPointer.Style = System.Windows.Forms.ToolBarButtonStyle.ToggleButton;
          // 
          // btnIdentify
          // 
          resources.ApplyResources(this.btnIdentify, "btnIdentify");
          this.btnIdentify.Name = "btnIdentify";
          this.btnIdentify.Style = System.Windows.Forms.ToolBarButtonStyle.ToggleButton;
          // 
          // btnCopy
          // 
          resources.ApplyResources(this.btnCopy, "btnCopy");
          this.btnCopy.Name = "btnCopy";
          // 
          // btnExport
          // 
          resources.ApplyResources(this.btnExport, "btnExport");
          this.btnExport.Name = "btnExport";
          // 
          // btnExportFC
          // 
          resources.ApplyResources(this.btnExportFC, "btnExportFC");
          this.btnExportFC.Name = "btnExportFC";
          // 
          // btnSelect
          // 
          resources.ApplyResources(this.btnSelect, "btnSelect");
          this.btnSelect.Name = "btnSelect";
          this.btnSelect.Style = System.Windows.Forms.ToolBarButtonStyle.ToggleButton;
          // 
          // btnProperties
          // 
          resources.ApplyResources(this.btnProperties, "btnProperties");
          this.btnProperties.Name = "btnProperties";
          // 
          // imageList1
          // 
          this.imageList1.ColorDepth = System.Windows.Forms.ColorDepth.Depth8Bit;
          resources.ApplyResources(this.imageList1, "imageList1");
          this.imageList1.TransparentColor = System.Drawing.Color.Magenta;
          // 
          // statusBar
          // 
          resources.ApplyResources(this.statusBar, "statusBar");
          this.statusBar.Name = "statusBar";
          // 
          // axPageLayoutControl
          // 
          this.axPageLayoutControl.ContextMenuStrip = this.contextMenuStrip1;
          resources.ApplyResources(this.axPageLayoutControl, "axPageLayoutControl");
          this.axPageLayoutControl.Name = "axPageLayoutControl";
          this.axPageLayoutControl.OcxState = ((System.Windows.Forms.AxHost.State)(resources.GetObject("axPageLayoutControl.OcxState")));
          this.axPageLayoutControl.OnMouseDown += new ESRI.ArcGIS.Controls.IPageLayoutControlEvents_Ax_OnMouseDownEventHandler(this.axPageLayoutControl_OnMouseDown);
          // 
          // contextMenuStrip1
          // 
          this.contextMenuStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.elemPropsMenuItem,
            this.groupElementsMenuItem,
            this.ungroupElementMenuItem});
          this.contextMenuStrip1.Name = "contextMenuStrip1";
          this.contextMenuStrip1.RenderMode = System.Windows.Forms.ToolStripRenderMode.System;
          resources.ApplyResources(this.contextMenuStrip1, "contextMenuStrip1");
          // 
          // elemPropsMenuItem
          // 
          this.elemPropsMenuItem.Name = "elemPropsMenuItem";
          resources.ApplyResources(this.elemPropsMenuItem, "elemPropsMenuItem");
          this.elemPropsMenuItem.Click += new System.EventHandler(this.elemPropsMenuItem_Click);
          // 
          // groupElementsMenuItem
          // 
          this.groupElementsMenuItem.Name = "groupElementsMenuItem";
          resources.ApplyResources(this.groupElementsMenuItem, "groupElementsMenuItem");
          this.groupElementsMenuItem.Click += new System.EventHandler(this.groupElementsMenuItem_Click);
          // 
          // ungroupElementMenuItem
          // 
          this.ungroupElementMenuItem.Name = "ungroupElementMenuItem";
          resources.ApplyResources(this.ungroupElementMenuItem, "ungroupElementMenuItem");
          this.ungroupElementMenuItem.Click += new System.EventHandler(this.ungroupElementMenuItem_Click);
          // 
          // axToolbarControl1
          // 
          resources.ApplyResources(this.axToolbarControl1, "axToolbarControl1");
          this.axToolbarControl1.Name = "axToolbarControl1";
          this.axToolbarControl1.OcxState = ((System.Windows.Forms.AxHost.State)(resources.GetObject("axToolbarControl1.OcxState")));
          // 
          // frmCADataClockShow
          // 
          resources.ApplyResources(this, "$this");
          this.Controls.Add(this.axToolbarControl1);
          this.Controls.Add(this.axPageLayoutControl);
          this.Controls.Add(this.toolBar);
          this.Controls.Add(this.statusBar);
          this.Name = "frmCADataClockShow";
          this.Closing += new System.ComponentModel.CancelEventHandler(this.frmCADataClockShow_Closing);
          this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.frmCADataClockShow_FormClosing);
          ((System.ComponentModel.ISupportInitialize)(this.axPageLayoutControl)).EndInit();
          this.contextMenuStrip1.ResumeLayout(false);
          ((System.ComponentModel.ISupportInitialize)(this.axToolbarControl1)).EndInit();
          this.ResumeLayout(false);
          this.PerformLayout();

      }

      #endregion

      private System.Windows.Forms.ToolBar toolBar;
      private System.Windows.Forms.ToolBarButton btnIdentify;
      private System.Windows.Forms.ImageList imageList1;
      private System.Windows.Forms.StatusBar statusBar;
      private System.Windows.Forms.ToolBarButton btnSelect;
      private System.Windows.Forms.ToolBarButton btnCopy;
      private System.Windows.Forms.ToolBarButton btnExport;
      private System.Windows.Forms.ToolBarButton btnProperties;
      private System.Windows.Forms.ToolBarButton btnPointer;
      private System.Windows.Forms.ToolBarButton btnExportFC;
      private ESRI.ArcGIS.Controls.AxPageLayoutControl axPageLayoutControl;
      private ESRI.ArcGIS.Controls.AxToolbarControl axToolbarControl1;
      private System.Windows.Forms.ContextMenuStrip contextMenuStrip1;
      private System.Windows.Forms.ToolStripMenuItem elemPropsMenuItem;
      private System.Windows.Forms.ToolStripMenuItem groupElementsMenuItem;
      private System.Windows.Forms.ToolStripMenuItem ungroupElementMenuItem;
   }
}
