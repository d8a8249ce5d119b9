namespace ZALLETIA.CrimeAnalyst.Desktop.UI
{
    partial class frmCATemporalSliderSliderConfig
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components;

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
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(frmCATemporalSliderSliderConfig));
            this.splitter1 = new System.Windows.Forms.Splitter();
            this.toolTip = new System.Windows.Forms.ToolTip(this.components);
            this.axWebBrowser = new ZALLETIA.AxSHDocVw.AxWebBrowser();
            this.panel1 = new System.Windows.Forms.Panel();
            this.ccDataInterval = new ZALLETIA.CrimeAnalyst.Core.UI.DataInterval();
            this.ccDateRange = new ZALLETIA.CrimeAnalyst.Core.UI.DateRange();
            this.pnlButtons = new System.Windows.Forms.Panel();
            this.picBranding = new System.Windows.Forms.PictureBox();
            this.btnShowHelp = new System.Windows.Forms.Button();
            this.btnOK = new System.Windows.Forms.Button();
            this.btnCancel = new System.Windows.Forms.Button();
            this.backgroundWorker = new System.ComponentModel.BackgroundWorker();
            ((System.ComponentModel.ISupportInitialize)(this.axWebBrowser)).BeginInit();
            this.panel1.SuspendLayout();
            this.pnlButtons.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.picBranding)).BeginInit();
            this.SuspendLayout();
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
            // panel1
            // 
            this.panel1.Controls.Add(this.ccDataInterval);
            this.panel1.Controls.Add(this.ccDateRange);
            this.panel1.Controls.Add(this.pnlButtons);
            resources.ApplyResources(this.panel1, "panel1");
            this.panel1.Name = "panel1";
            // 
            // ccDataInterval
            // 
            resources.ApplyResources(this.ccDataInterval, "ccDataInterval");
            this.ccDataInterval.CausesValidation = false;
            this.ccDataInterval.Name = "ccDataInterval";
            // 
            // ccDateRange
            // 
            resources.ApplyResources(this.ccDateRange, "ccDateRange");
            this.ccDateRange.Name = "ccDateRange";
            this.ccDateRange.Validating += new System.ComponentModel.CancelEventHandler(this.ccDateRange_Validating);
            this.ccDateRange.AnalyseData += new ZALLETIA.CrimeAnalyst.Core.UI.DateRange.AnalyseDataHandler(this.ccDateRange_AnalyseData);
            // 
            // pnlButtons
            // 
            this.pnlButtons.Controls.Add(this.picBranding);
            this.pnlButtons.Controls.Add(this.btnShowHelp);
            this.pnlButtons.Controls.Add(this.btnOK);
            this.pnlButtons.Controls.Add(this.btnCancel);
            resources.ApplyResources(this.pnlButtons, "pnlButtons");
            this.pnlButtons.Name = "pnlButtons";
            // 
            // picBranding
            // 
            resources.ApplyResources(this.picBranding, "picBranding");
            this.picBranding.BackColor = System.Drawing.SystemColors.Control;
            this.picBranding.Name = "picBranding";
            this.picBranding.TabStop = false;
            // 
            // btnShowHelp
            // 
            resources.ApplyResources(this.btnShowHelp, "btnShowHelp");
            this.btnShowHelp.CausesValidation = false;
            this.btnShowHelp.Name = "btnShowHelp";
            this.btnShowHelp.Click += new System.EventHandler(this.btnShowHelp_Click);
            // 
            // btnOK
            // 
            resources.ApplyResources(this.btnOK, "btnOK");
            this.btnOK.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.btnOK.Name = "btnOK";
            this.btnOK.Click += new System.EventHandler(this.btnOK_Click);
            // 
            // btnCancel
            // 
            resources.ApplyResources(this.btnCancel, "btnCancel");
            this.btnCancel.CausesValidation = false;
            this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
            // 
            // backgroundWorker
            // 
            this.backgroundWorker.WorkerReportsProgress = true;
            this.backgroundWorker.WorkerSupportsCancellation = true;
            // 
            // frmCATemporalSliderSliderConfig
            // 
            this.AcceptButton = this.btnOK;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.AutoValidate = System.Windows.Forms.AutoValidate.Disable;
            this.CancelButton = this.btnCancel;
            this.CausesValidation = false;
            this.Controls.Add(this.splitter1);
            this.Controls.Add(this.axWebBrowser);
            this.Controls.Add(this.panel1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "frmCATemporalSliderSliderConfig";
            this.Load += new System.EventHandler(this.frmCATemporalSliderSliderConfig_Load);
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.frmCATemporalSliderSliderConfig_FormClosing);
            ((System.ComponentModel.ISupportInitialize)(this.axWebBrowser)).EndInit();
            this.panel1.ResumeLayout(false);
            this.pnlButtons.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.picBranding)).EndInit();
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.Splitter splitter1;
        private System.Windows.Forms.ToolTip toolTip;
        private ZALLETIA.AxSHDocVw.AxWebBrowser axWebBrowser;
        private System.Windows.Forms.Panel panel1;
        private System.Windows.Forms.Panel pnlButtons;
        private System.Windows.Forms.Button btnCancel;
        private System.Windows.Forms.PictureBox picBranding;
        private System.Windows.Forms.Button btnShowHelp;
        private System.Windows.Forms.Button btnOK;
        private System.ComponentModel.BackgroundWorker backgroundWorker;
        private ZALLETIA.CrimeAnalyst.Core.UI.DateRange ccDateRange;
        private ZALLETIA.CrimeAnalyst.Core.UI.DataInterval ccDataInterval;
    }
}
