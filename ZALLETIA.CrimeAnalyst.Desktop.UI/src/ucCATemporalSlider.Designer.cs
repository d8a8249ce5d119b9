namespace ZALLETIA.CrimeAnalyst.Desktop.UI
{
    partial class ucCATemporalSlider
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ucCATemporalSlider));
            this.dtpEndDate = new System.Windows.Forms.DateTimePicker();
            this.btnSliderConfig = new System.Windows.Forms.Button();
            this.flowLayoutPanel1 = new System.Windows.Forms.FlowLayoutPanel();
            this.panel1 = new System.Windows.Forms.Panel();
            this.dtpStartDate = new System.Windows.Forms.DateTimePicker();
            this.lblStartDate = new System.Windows.Forms.Label();
            this.panel2 = new System.Windows.Forms.Panel();
            this.lblEndDate = new System.Windows.Forms.Label();
            this.btnDataConfig = new System.Windows.Forms.Button();
            this.chkApplySelection = new System.Windows.Forms.CheckBox();
            this.rangeTracker = new DevExpress.XtraEditors.RangeTrackBarControl();
            this.btnShowHelp = new System.Windows.Forms.Button();
            this.toolTip = new System.Windows.Forms.ToolTip(this.components);
            this.flowLayoutPanel1.SuspendLayout();
            this.panel1.SuspendLayout();
            this.panel2.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.rangeTracker)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.rangeTracker.Properties)).BeginInit();
            this.SuspendLayout();
            // 
            // dtpEndDate
            // 
            resources.ApplyResources(this.dtpEndDate, "dtpEndDate");
            this.dtpEndDate.Name = "dtpEndDate";
            this.dtpEndDate.ValueChanged += new System.EventHandler(this.dtpEndDate_ValueChanged);
            this.dtpEndDate.DropDown += new System.EventHandler(this.dtp_DropDown);
            this.dtpEndDate.CloseUp += new System.EventHandler(this.dtp_CloseUp);
            // 
            // btnSliderConfig
            // 
            resources.ApplyResources(this.btnSliderConfig, "btnSliderConfig");
            this.btnSliderConfig.Name = "btnSliderConfig";
            this.btnSliderConfig.UseVisualStyleBackColor = true;
            this.btnSliderConfig.Click += new System.EventHandler(this.btnSliderConfig_Click);
            // 
            // flowLayoutPanel1
            // 
            resources.ApplyResources(this.flowLayoutPanel1, "flowLayoutPanel1");
            this.flowLayoutPanel1.Controls.Add(this.panel1);
            this.flowLayoutPanel1.Controls.Add(this.panel2);
            this.flowLayoutPanel1.Controls.Add(this.btnDataConfig);
            this.flowLayoutPanel1.Controls.Add(this.btnSliderConfig);
            this.flowLayoutPanel1.Name = "flowLayoutPanel1";
            // 
            // panel1
            // 
            this.panel1.Controls.Add(this.dtpStartDate);
            this.panel1.Controls.Add(this.lblStartDate);
            resources.ApplyResources(this.panel1, "panel1");
            this.panel1.Name = "panel1";
            // 
            // dtpStartDate
            // 
            resources.ApplyResources(this.dtpStartDate, "dtpStartDate");
            this.dtpStartDate.Name = "dtpStartDate";
            this.dtpStartDate.ValueChanged += new System.EventHandler(this.dtpStartDate_ValueChanged);
            this.dtpStartDate.DropDown += new System.EventHandler(this.dtp_DropDown);
            this.dtpStartDate.CloseUp += new System.EventHandler(this.dtp_CloseUp);
            // 
            // lblStartDate
            // 
            resources.ApplyResources(this.lblStartDate, "lblStartDate");
            this.lblStartDate.Name = "lblStartDate";
            // 
            // panel2
            // 
            this.panel2.Controls.Add(this.dtpEndDate);
            this.panel2.Controls.Add(this.lblEndDate);
            this.flowLayoutPanel1.SetFlowBreak(this.panel2, true);
            resources.ApplyResources(this.panel2, "panel2");
            this.panel2.Name = "panel2";
            // 
            // lblEndDate
            // 
            resources.ApplyResources(this.lblEndDate, "lblEndDate");
            this.lblEndDate.Name = "lblEndDate";
            // 
            // btnDataConfig
            // 
            resources.ApplyResources(this.btnDataConfig, "btnDataConfig");
            this.btnDataConfig.Name = "btnDataConfig";
            this.btnDataConfig.UseVisualStyleBackColor = true;
            this.btnDataConfig.Click += new System.EventHandler(this.btnDataConfig_Click);
            // 
            // chkApplySelection
            // 
            resources.ApplyResources(this.chkApplySelection, "chkApplySelection");
            this.chkApplySelection.Name = "chkApplySelection";
            this.chkApplySelection.UseVisualStyleBackColor = true;
            this.chkApplySelection.CheckedChanged += new System.EventHandler(this.chkApplySelection_CheckedChanged);
            // 
            // rangeTracker
            // 
            resources.ApplyResources(this.rangeTracker, "rangeTracker");
            this.rangeTracker.Name = "rangeTracker";
            this.rangeTracker.Properties.AppearanceDisabled.BackColor = System.Drawing.SystemColors.Control;
            this.rangeTracker.Properties.AppearanceDisabled.Options.UseBackColor = true;
            this.rangeTracker.Properties.EditValueChangedFiringMode = DevExpress.XtraEditors.Controls.EditValueChangedFiringMode.Buffered;
            this.rangeTracker.EditValueChanged += new System.EventHandler(this.rangeTracker_EditValueChanged);
            // 
            // btnShowHelp
            // 
            resources.ApplyResources(this.btnShowHelp, "btnShowHelp");
            this.btnShowHelp.Name = "btnShowHelp";
            this.btnShowHelp.Click += new System.EventHandler(this.btnHelp_Click);
            // 
            // ucCATemporalSlider
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.btnShowHelp);
            this.Controls.Add(this.flowLayoutPanel1);
            this.Controls.Add(this.chkApplySelection);
            this.Controls.Add(this.rangeTracker);
            this.Name = "ucCATemporalSlider";
            this.Load += new System.EventHandler(this.ucCATemporalSlider_Load);
            this.flowLayoutPanel1.ResumeLayout(false);
            this.panel1.ResumeLayout(false);
            this.panel1.PerformLayout();
            this.panel2.ResumeLayout(false);
            this.panel2.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.rangeTracker.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.rangeTracker)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion

        private System.Windows.Forms.DateTimePicker dtpEndDate;
        private System.Windows.Forms.Button btnSliderConfig;
        private System.Windows.Forms.FlowLayoutPanel flowLayoutPanel1;
        private System.Windows.Forms.Panel panel1;
        private System.Windows.Forms.DateTimePicker dtpStartDate;
        private System.Windows.Forms.Label lblStartDate;
        private System.Windows.Forms.Panel panel2;
        private System.Windows.Forms.Label lblEndDate;
        private System.Windows.Forms.Button btnDataConfig;
        private System.Windows.Forms.CheckBox chkApplySelection;
        private DevExpress.XtraEditors.RangeTrackBarControl rangeTracker;
        private System.Windows.Forms.Button btnShowHelp;
        private System.Windows.Forms.ToolTip toolTip;
    }
}
