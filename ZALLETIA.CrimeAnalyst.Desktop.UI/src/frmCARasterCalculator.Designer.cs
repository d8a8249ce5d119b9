namespace ZALLETIA.CrimeAnalyst.Desktop.UI
{
    partial class frmCARasterCalculator
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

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
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(frmCARasterCalculator));
            this.BottomToolStripPanel = new System.Windows.Forms.ToolStripPanel();
            this.TopToolStripPanel = new System.Windows.Forms.ToolStripPanel();
            this.RightToolStripPanel = new System.Windows.Forms.ToolStripPanel();
            this.LeftToolStripPanel = new System.Windows.Forms.ToolStripPanel();
            this.ContentPanel = new System.Windows.Forms.ToolStripContentPanel();
            this.lblInputRaster1 = new System.Windows.Forms.Label();
            this.btnCalculate = new System.Windows.Forms.Button();
            this.btnCancel = new System.Windows.Forms.Button();
            this.lblInputRaster2 = new System.Windows.Forms.Label();
            this.cboRaster1 = new System.Windows.Forms.ComboBox();
            this.cboRaster2 = new System.Windows.Forms.ComboBox();
            this.btnShowHelp = new System.Windows.Forms.Button();
            this.picBranding = new System.Windows.Forms.PictureBox();
            this.cboOperator = new System.Windows.Forms.ComboBox();
            ((System.ComponentModel.ISupportInitialize)(this.picBranding)).BeginInit();
            this.SuspendLayout();
            // 
            // BottomToolStripPanel
            // 
            resources.ApplyResources(this.BottomToolStripPanel, "BottomToolStripPanel");
            this.BottomToolStripPanel.Name = "BottomToolStripPanel";
            this.BottomToolStripPanel.Orientation = System.Windows.Forms.Orientation.Horizontal;
            this.BottomToolStripPanel.RowMargin = new System.Windows.Forms.Padding(3, 0, 0, 0);
            // 
            // TopToolStripPanel
            // 
            resources.ApplyResources(this.TopToolStripPanel, "TopToolStripPanel");
            this.TopToolStripPanel.Name = "TopToolStripPanel";
            this.TopToolStripPanel.Orientation = System.Windows.Forms.Orientation.Horizontal;
            this.TopToolStripPanel.RowMargin = new System.Windows.Forms.Padding(3, 0, 0, 0);
            // 
            // RightToolStripPanel
            // 
            resources.ApplyResources(this.RightToolStripPanel, "RightToolStripPanel");
            this.RightToolStripPanel.Name = "RightToolStripPanel";
            this.RightToolStripPanel.Orientation = System.Windows.Forms.Orientation.Horizontal;
            this.RightToolStripPanel.RowMargin = new System.Windows.Forms.Padding(3, 0, 0, 0);
            // 
            // LeftToolStripPanel
            // 
            resources.ApplyResources(this.LeftToolStripPanel, "LeftToolStripPanel");
            this.LeftToolStripPanel.Name = "LeftToolStripPanel";
            this.LeftToolStripPanel.Orientation = System.Windows.Forms.Orientation.Horizontal;
            this.LeftToolStripPanel.RowMargin = new System.Windows.Forms.Padding(3, 0, 0, 0);
            // 
            // ContentPanel
            // 
            resources.ApplyResources(this.ContentPanel, "ContentPanel");
            // 
            // lblInputRaster1
            // 
            resources.ApplyResources(this.lblInputRaster1, "lblInputRaster1");
            this.lblInputRaster1.Name = "lblInputRaster1";
            // 
            // btnCalculate
            // 
            resources.ApplyResources(this.btnCalculate, "btnCalculate");
            this.btnCalculate.Name = "btnCalculate";
            this.btnCalculate.UseVisualStyleBackColor = true;
            this.btnCalculate.Click += new System.EventHandler(this.btnCalculate_Click);
            // 
            // btnCancel
            // 
            this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            resources.ApplyResources(this.btnCancel, "btnCancel");
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.UseVisualStyleBackColor = true;
            // 
            // lblInputRaster2
            // 
            resources.ApplyResources(this.lblInputRaster2, "lblInputRaster2");
            this.lblInputRaster2.Name = "lblInputRaster2";
            // 
            // cboRaster1
            // 
            this.cboRaster1.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cboRaster1.FormattingEnabled = true;
            resources.ApplyResources(this.cboRaster1, "cboRaster1");
            this.cboRaster1.Name = "cboRaster1";
            this.cboRaster1.SelectedIndexChanged += new System.EventHandler(this.cboRaster1_SelectedIndexChanged);
            // 
            // cboRaster2
            // 
            this.cboRaster2.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cboRaster2.FormattingEnabled = true;
            resources.ApplyResources(this.cboRaster2, "cboRaster2");
            this.cboRaster2.Name = "cboRaster2";
            this.cboRaster2.SelectedIndexChanged += new System.EventHandler(this.cboRaster2_SelectedIndexChanged);
            // 
            // btnShowHelp
            // 
            resources.ApplyResources(this.btnShowHelp, "btnShowHelp");
            this.btnShowHelp.Name = "btnShowHelp";
            this.btnShowHelp.UseVisualStyleBackColor = true;
            this.btnShowHelp.Click += new System.EventHandler(this.btnShowHelp_Click);
            // 
            // picBranding
            // 
            this.picBranding.BackColor = System.Drawing.SystemColors.Control;
            resources.ApplyResources(this.picBranding, "picBranding");
            this.picBranding.Name = "picBranding";
            this.picBranding.TabStop = false;
            // 
            // cboOperator
            // 
            this.cboOperator.FormattingEnabled = true;
            resources.ApplyResources(this.cboOperator, "cboOperator");
            this.cboOperator.Name = "cboOperator";
            this.cboOperator.SelectedIndexChanged += new System.EventHandler(this.cboOperator_SelectedIndexChanged);
            // 
            // frmCARasterCalculator
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.cboOperator);
            this.Controls.Add(this.picBranding);
            this.Controls.Add(this.btnShowHelp);
            this.Controls.Add(this.cboRaster2);
            this.Controls.Add(this.cboRaster1);
            this.Controls.Add(this.lblInputRaster2);
            this.Controls.Add(this.btnCancel);
            this.Controls.Add(this.btnCalculate);
            this.Controls.Add(this.lblInputRaster1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "frmCARasterCalculator";
            this.Load += new System.EventHandler(this.frmCARasterCalculator_Load);
            ((System.ComponentModel.ISupportInitialize)(this.picBranding)).EndInit();
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.ToolStripPanel BottomToolStripPanel;
        private System.Windows.Forms.ToolStripPanel TopToolStripPanel;
        private System.Windows.Forms.ToolStripPanel RightToolStripPanel;
        private System.Windows.Forms.ToolStripPanel LeftToolStripPanel;
        private System.Windows.Forms.ToolStripContentPanel ContentPanel;
        private System.Windows.Forms.Label lblInputRaster1;
        private System.Windows.Forms.Button btnCalculate;
        private System.Windows.Forms.Button btnCancel;
        private System.Windows.Forms.Label lblInputRaster2;
        private System.Windows.Forms.ComboBox cboRaster1;
        private System.Windows.Forms.ComboBox cboRaster2;
        private System.Windows.Forms.Button btnShowHelp;
        private System.Windows.Forms.PictureBox picBranding;
        private System.Windows.Forms.ComboBox cboOperator;
    }
}
