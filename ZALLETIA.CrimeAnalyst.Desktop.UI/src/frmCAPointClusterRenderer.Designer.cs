namespace ZALLETIA.CrimeAnalyst.Desktop.UI
{
    partial class frmCAPointClusterRenderer
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;
        private ZALLETIA.CrimeAnalyst.Core.CAResourceManager _resourceManager = ZALLETIA.CrimeAnalyst.Core.CAResourceManager.Instance;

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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(frmCAPointClusterRenderer));
            this.grpSymbol = new System.Windows.Forms.GroupBox();
            this.grpNonCluster = new System.Windows.Forms.GroupBox();
            this.btnNonClusterSymbol = new System.Windows.Forms.Button();
            this.grpTemplate = new System.Windows.Forms.GroupBox();
            this.btnSymbolSelect = new System.Windows.Forms.Button();
            this.chkDisplayNonClusters = new System.Windows.Forms.CheckBox();
            this.nudNumberOfClasses = new System.Windows.Forms.NumericUpDown();
            this.nudSymbolSizeMax = new System.Windows.Forms.NumericUpDown();
            this.nudSymbolSizeMin = new System.Windows.Forms.NumericUpDown();
            this.cboRounding = new System.Windows.Forms.ComboBox();
            this.chkRoundLocationToNearest = new System.Windows.Forms.CheckBox();
            this.lblNumberOfClasses = new System.Windows.Forms.Label();
            this.lblSymbolSizeTo = new System.Windows.Forms.Label();
            this.lblSymbolSizeFrom = new System.Windows.Forms.Label();
            this.radGraduatedSymbol = new System.Windows.Forms.RadioButton();
            this.radSingleSymbol = new System.Windows.Forms.RadioButton();
            this.grpLabel = new System.Windows.Forms.GroupBox();
            this.cboFontEdit = new DevExpress.XtraEditors.FontEdit();
            this.lblTextSize = new System.Windows.Forms.Label();
            this.nudTextSize = new System.Windows.Forms.NumericUpDown();
            this.btnColour = new System.Windows.Forms.Button();
            this.chkUnderscore = new System.Windows.Forms.CheckBox();
            this.chkItalic = new System.Windows.Forms.CheckBox();
            this.chkBold = new System.Windows.Forms.CheckBox();
            this.chkNonClusterDisplayLabels = new System.Windows.Forms.CheckBox();
            this.chkShowLabels = new System.Windows.Forms.CheckBox();
            this.toolTip = new System.Windows.Forms.ToolTip(this.components);
            this.helpProvider1 = new System.Windows.Forms.HelpProvider();
            this.backgroundWorker = new System.ComponentModel.BackgroundWorker();
            this.grpSymbol.SuspendLayout();
            this.grpNonCluster.SuspendLayout();
            this.grpTemplate.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.nudNumberOfClasses)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.nudSymbolSizeMax)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.nudSymbolSizeMin)).BeginInit();
            this.grpLabel.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.cboFontEdit.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.nudTextSize)).BeginInit();
            this.SuspendLayout();
            // 
            // grpSymbol
            // 
            this.grpSymbol.Controls.Add(this.grpNonCluster);
            this.grpSymbol.Controls.Add(this.grpTemplate);
            this.grpSymbol.Controls.Add(this.chkDisplayNonClusters);
            this.grpSymbol.Controls.Add(this.nudNumberOfClasses);
            this.grpSymbol.Controls.Add(this.nudSymbolSizeMax);
            this.grpSymbol.Controls.Add(this.nudSymbolSizeMin);
            this.grpSymbol.Controls.Add(this.cboRounding);
            this.grpSymbol.Controls.Add(this.chkRoundLocationToNearest);
            this.grpSymbol.Controls.Add(this.lblNumberOfClasses);
            this.grpSymbol.Controls.Add(this.lblSymbolSizeTo);
            this.grpSymbol.Controls.Add(this.lblSymbolSizeFrom);
            this.grpSymbol.Controls.Add(this.radGraduatedSymbol);
            this.grpSymbol.Controls.Add(this.radSingleSymbol);
            resources.ApplyResources(this.grpSymbol, "grpSymbol");
            this.grpSymbol.Name = "grpSymbol";
            this.grpSymbol.TabStop = false;
            // 
            // grpNonCluster
            // 
            this.grpNonCluster.Controls.Add(this.btnNonClusterSymbol);
            resources.ApplyResources(this.grpNonCluster, "grpNonCluster");
            this.grpNonCluster.Name = "grpNonCluster";
            this.grpNonCluster.TabStop = false;
            // 
            // btnNonClusterSymbol
            // 
            resources.ApplyResources(this.btnNonClusterSymbol, "btnNonClusterSymbol");
            this.btnNonClusterSymbol.Name = "btnNonClusterSymbol";
            this.helpProvider1.SetShowHelp(this.btnNonClusterSymbol, ((bool)(resources.GetObject("btnNonClusterSymbol.ShowHelp"))));
            this.btnNonClusterSymbol.UseVisualStyleBackColor = true;
            this.btnNonClusterSymbol.Click += new System.EventHandler(this.btnNonClusterSymbol_Click);
            // 
            // grpTemplate
            // 
            this.grpTemplate.Controls.Add(this.btnSymbolSelect);
            resources.ApplyResources(this.grpTemplate, "grpTemplate");
            this.grpTemplate.Name = "grpTemplate";
            this.grpTemplate.TabStop = false;
            // 
            // btnSymbolSelect
            // 
            this.helpProvider1.SetHelpKeyword(this.btnSymbolSelect, resources.GetString("btnSymbolSelect.HelpKeyword"));
            this.helpProvider1.SetHelpString(this.btnSymbolSelect, resources.GetString("btnSymbolSelect.HelpString"));
            resources.ApplyResources(this.btnSymbolSelect, "btnSymbolSelect");
            this.btnSymbolSelect.Name = "btnSymbolSelect";
            this.helpProvider1.SetShowHelp(this.btnSymbolSelect, ((bool)(resources.GetObject("btnSymbolSelect.ShowHelp"))));
            this.btnSymbolSelect.UseVisualStyleBackColor = true;
            this.btnSymbolSelect.Click += new System.EventHandler(this.btnSymbolSelect_Click);
            // 
            // chkDisplayNonClusters
            // 
            resources.ApplyResources(this.chkDisplayNonClusters, "chkDisplayNonClusters");
            this.chkDisplayNonClusters.Checked = true;
            this.chkDisplayNonClusters.CheckState = System.Windows.Forms.CheckState.Checked;
            this.chkDisplayNonClusters.Name = "chkDisplayNonClusters";
            this.helpProvider1.SetShowHelp(this.chkDisplayNonClusters, ((bool)(resources.GetObject("chkDisplayNonClusters.ShowHelp"))));
            this.chkDisplayNonClusters.UseVisualStyleBackColor = true;
            this.chkDisplayNonClusters.CheckedChanged += new System.EventHandler(this.chkDisplayNonClusters_CheckedChanged);
            // 
            // nudNumberOfClasses
            // 
            resources.ApplyResources(this.nudNumberOfClasses, "nudNumberOfClasses");
            this.nudNumberOfClasses.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.nudNumberOfClasses.Name = "nudNumberOfClasses";
            this.helpProvider1.SetShowHelp(this.nudNumberOfClasses, ((bool)(resources.GetObject("nudNumberOfClasses.ShowHelp"))));
            this.nudNumberOfClasses.Value = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.nudNumberOfClasses.ValueChanged += new System.EventHandler(this.nudNumberOfClasses_ValueChanged);
            this.nudNumberOfClasses.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.nud_KeyPress);
            // 
            // nudSymbolSizeMax
            // 
            resources.ApplyResources(this.nudSymbolSizeMax, "nudSymbolSizeMax");
            this.nudSymbolSizeMax.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            65536});
            this.nudSymbolSizeMax.Name = "nudSymbolSizeMax";
            this.helpProvider1.SetShowHelp(this.nudSymbolSizeMax, ((bool)(resources.GetObject("nudSymbolSizeMax.ShowHelp"))));
            this.nudSymbolSizeMax.Value = new decimal(new int[] {
            1,
            0,
            0,
            65536});
            this.nudSymbolSizeMax.ValueChanged += new System.EventHandler(this.nudSymbolSizeMax_ValueChanged);
            this.nudSymbolSizeMax.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.nud_KeyPress);
            // 
            // nudSymbolSizeMin
            // 
            resources.ApplyResources(this.nudSymbolSizeMin, "nudSymbolSizeMin");
            this.nudSymbolSizeMin.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.nudSymbolSizeMin.Name = "nudSymbolSizeMin";
            this.helpProvider1.SetShowHelp(this.nudSymbolSizeMin, ((bool)(resources.GetObject("nudSymbolSizeMin.ShowHelp"))));
            this.nudSymbolSizeMin.Value = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.nudSymbolSizeMin.ValueChanged += new System.EventHandler(this.nudSymbolSizeMin_ValueChanged);
            this.nudSymbolSizeMin.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.nud_KeyPress);
            // 
            // cboRounding
            // 
            this.cboRounding.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cboRounding.FormattingEnabled = true;
            resources.ApplyResources(this.cboRounding, "cboRounding");
            this.cboRounding.Name = "cboRounding";
            this.helpProvider1.SetShowHelp(this.cboRounding, ((bool)(resources.GetObject("cboRounding.ShowHelp"))));
            this.cboRounding.SelectedIndexChanged += new System.EventHandler(this.cboRounding_SelectedIndexChanged);
            // 
            // chkRoundLocationToNearest
            // 
            resources.ApplyResources(this.chkRoundLocationToNearest, "chkRoundLocationToNearest");
            this.chkRoundLocationToNearest.Name = "chkRoundLocationToNearest";
            this.helpProvider1.SetShowHelp(this.chkRoundLocationToNearest, ((bool)(resources.GetObject("chkRoundLocationToNearest.ShowHelp"))));
            this.chkRoundLocationToNearest.UseVisualStyleBackColor = true;
            this.chkRoundLocationToNearest.CheckedChanged += new System.EventHandler(this.chkRoundLocationToNearest_CheckedChanged);
            // 
            // lblNumberOfClasses
            // 
            resources.ApplyResources(this.lblNumberOfClasses, "lblNumberOfClasses");
            this.lblNumberOfClasses.Name = "lblNumberOfClasses";
            // 
            // lblSymbolSizeTo
            // 
            resources.ApplyResources(this.lblSymbolSizeTo, "lblSymbolSizeTo");
            this.lblSymbolSizeTo.Name = "lblSymbolSizeTo";
            // 
            // lblSymbolSizeFrom
            // 
            resources.ApplyResources(this.lblSymbolSizeFrom, "lblSymbolSizeFrom");
            this.lblSymbolSizeFrom.Name = "lblSymbolSizeFrom";
            // 
            // radGraduatedSymbol
            // 
            resources.ApplyResources(this.radGraduatedSymbol, "radGraduatedSymbol");
            this.radGraduatedSymbol.Name = "radGraduatedSymbol";
            this.helpProvider1.SetShowHelp(this.radGraduatedSymbol, ((bool)(resources.GetObject("radGraduatedSymbol.ShowHelp"))));
            this.radGraduatedSymbol.TabStop = true;
            this.radGraduatedSymbol.UseVisualStyleBackColor = true;
            this.radGraduatedSymbol.CheckedChanged += new System.EventHandler(this.radGraduatedSymbol_CheckedChanged);
            // 
            // radSingleSymbol
            // 
            resources.ApplyResources(this.radSingleSymbol, "radSingleSymbol");
            this.radSingleSymbol.Name = "radSingleSymbol";
            this.helpProvider1.SetShowHelp(this.radSingleSymbol, ((bool)(resources.GetObject("radSingleSymbol.ShowHelp"))));
            this.radSingleSymbol.TabStop = true;
            this.radSingleSymbol.UseVisualStyleBackColor = true;
            this.radSingleSymbol.CheckedChanged += new System.EventHandler(this.radSingleSymbol_CheckedChanged);
            // 
            // grpLabel
            // 
            this.grpLabel.Controls.Add(this.cboFontEdit);
            this.grpLabel.Controls.Add(this.lblTextSize);
            this.grpLabel.Controls.Add(this.nudTextSize);
            this.grpLabel.Controls.Add(this.btnColour);
            this.grpLabel.Controls.Add(this.chkUnderscore);
            this.grpLabel.Controls.Add(this.chkItalic);
            this.grpLabel.Controls.Add(this.chkBold);
            this.grpLabel.Controls.Add(this.chkNonClusterDisplayLabels);
            this.grpLabel.Controls.Add(this.chkShowLabels);
            resources.ApplyResources(this.grpLabel, "grpLabel");
            this.grpLabel.Name = "grpLabel";
            this.grpLabel.TabStop = false;
            // 
            // cboFontEdit
            // 
            this.helpProvider1.SetHelpString(this.cboFontEdit, resources.GetString("cboFontEdit.HelpString"));
            resources.ApplyResources(this.cboFontEdit, "cboFontEdit");
            this.cboFontEdit.Name = "cboFontEdit";
            this.cboFontEdit.Properties.AppearanceDisabled.BackColor = System.Drawing.SystemColors.Control;
            this.cboFontEdit.Properties.AppearanceDisabled.BackColor2 = System.Drawing.SystemColors.Control;
            this.cboFontEdit.Properties.AppearanceDisabled.BorderColor = System.Drawing.SystemColors.Control;
            this.cboFontEdit.Properties.AppearanceDisabled.Options.UseBackColor = true;
            this.cboFontEdit.Properties.AppearanceDisabled.Options.UseBorderColor = true;
            this.cboFontEdit.Properties.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.UltraFlat;
            this.cboFontEdit.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
            this.cboFontEdit.Properties.ButtonsStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            this.cboFontEdit.Properties.HideSelection = false;
            this.cboFontEdit.Properties.LookAndFeel.Style = DevExpress.LookAndFeel.LookAndFeelStyle.Style3D;
            this.cboFontEdit.Properties.RecentlyUsedItemCount = 3;
            this.cboFontEdit.Properties.ShowSymbolFontPreview = false;
            this.helpProvider1.SetShowHelp(this.cboFontEdit, ((bool)(resources.GetObject("cboFontEdit.ShowHelp"))));
            this.cboFontEdit.SelectedIndexChanged += new System.EventHandler(this.cboFontEdit_SelectedIndexChanged);
            // 
            // lblTextSize
            // 
            resources.ApplyResources(this.lblTextSize, "lblTextSize");
            this.lblTextSize.Name = "lblTextSize";
            // 
            // nudTextSize
            // 
            resources.ApplyResources(this.nudTextSize, "nudTextSize");
            this.nudTextSize.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.nudTextSize.Name = "nudTextSize";
            this.helpProvider1.SetShowHelp(this.nudTextSize, ((bool)(resources.GetObject("nudTextSize.ShowHelp"))));
            this.nudTextSize.Value = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.nudTextSize.ValueChanged += new System.EventHandler(this.nudTextSize_ValueChanged);
            this.nudTextSize.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.nud_KeyPress);
            // 
            // btnColour
            // 
            this.btnColour.BackColor = System.Drawing.SystemColors.Control;
            resources.ApplyResources(this.btnColour, "btnColour");
            this.btnColour.Name = "btnColour";
            this.helpProvider1.SetShowHelp(this.btnColour, ((bool)(resources.GetObject("btnColour.ShowHelp"))));
            this.btnColour.UseVisualStyleBackColor = false;
            this.btnColour.Click += new System.EventHandler(this.btnColour_Click_2);
            // 
            // chkUnderscore
            // 
            resources.ApplyResources(this.chkUnderscore, "chkUnderscore");
            this.chkUnderscore.Name = "chkUnderscore";
            this.helpProvider1.SetShowHelp(this.chkUnderscore, ((bool)(resources.GetObject("chkUnderscore.ShowHelp"))));
            this.chkUnderscore.UseVisualStyleBackColor = true;
            this.chkUnderscore.CheckedChanged += new System.EventHandler(this.chkUnderscore_CheckedChanged);
            // 
            // chkItalic
            // 
            resources.ApplyResources(this.chkItalic, "chkItalic");
            this.chkItalic.Name = "chkItalic";
            this.helpProvider1.SetShowHelp(this.chkItalic, ((bool)(resources.GetObject("chkItalic.ShowHelp"))));
            this.chkItalic.UseVisualStyleBackColor = true;
            this.chkItalic.CheckedChanged += new System.EventHandler(this.chkItalic_CheckedChanged);
            // 
            // chkBold
            // 
            resources.ApplyResources(this.chkBold, "chkBold");
            this.chkBold.Name = "chkBold";
            this.helpProvider1.SetShowHelp(this.chkBold, ((bool)(resources.GetObject("chkBold.ShowHelp"))));
            this.chkBold.UseVisualStyleBackColor = true;
            this.chkBold.CheckedChanged += new System.EventHandler(this.chkBold_CheckedChanged);
            // 
            // chkNonClusterDisplayLabels
            // 
            resources.ApplyResources(this.chkNonClusterDisplayLabels, "chkNonClusterDisplayLabels");
            this.chkNonClusterDisplayLabels.Name = "chkNonClusterDisplayLabels";
            this.helpProvider1.SetShowHelp(this.chkNonClusterDisplayLabels, ((bool)(resources.GetObject("chkNonClusterDisplayLabels.ShowHelp"))));
            this.chkNonClusterDisplayLabels.UseVisualStyleBackColor = true;
            this.chkNonClusterDisplayLabels.CheckedChanged += new System.EventHandler(this.chkNonClusterDisplayLabels_CheckedChanged);
            // 
            // chkShowLabels
            // 
            resources.ApplyResources(this.chkShowLabels, "chkShowLabels");
            this.chkShowLabels.Name = "chkShowLabels";
            this.helpProvider1.SetShowHelp(this.chkShowLabels, ((bool)(resources.GetObject("chkShowLabels.ShowHelp"))));
            this.chkShowLabels.UseVisualStyleBackColor = true;
            this.chkShowLabels.CheckedChanged += new System.EventHandler(this.chkShowLabels_CheckedChanged);
            // 
            // helpProvider1
            // 
            resources.ApplyResources(this.helpProvider1, "helpProvider1");
            // 
            // backgroundWorker
            // 
            this.backgroundWorker.WorkerReportsProgress = true;
            this.backgroundWorker.WorkerSupportsCancellation = true;
            // 
            // frmCAPointClusterRenderer
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.SystemColors.ControlLightLight;
            this.Controls.Add(this.grpLabel);
            this.Controls.Add(this.grpSymbol);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.Name = "frmCAPointClusterRenderer";
            this.grpSymbol.ResumeLayout(false);
            this.grpSymbol.PerformLayout();
            this.grpNonCluster.ResumeLayout(false);
            this.grpTemplate.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.nudNumberOfClasses)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.nudSymbolSizeMax)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.nudSymbolSizeMin)).EndInit();
            this.grpLabel.ResumeLayout(false);
            this.grpLabel.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.cboFontEdit.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.nudTextSize)).EndInit();
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.GroupBox grpSymbol;
        private System.Windows.Forms.RadioButton radSingleSymbol;
        private System.Windows.Forms.GroupBox grpLabel;
        private System.Windows.Forms.RadioButton radGraduatedSymbol;
        private System.Windows.Forms.Label lblSymbolSizeFrom;
        private System.Windows.Forms.Button btnSymbolSelect;
        private System.Windows.Forms.Label lblNumberOfClasses;
        private System.Windows.Forms.Label lblSymbolSizeTo;
        private System.Windows.Forms.CheckBox chkNonClusterDisplayLabels;
        private System.Windows.Forms.CheckBox chkShowLabels;
        private System.Windows.Forms.CheckBox chkRoundLocationToNearest;
        private System.Windows.Forms.ComboBox cboRounding;
        private System.Windows.Forms.CheckBox chkBold;
        private System.Windows.Forms.CheckBox chkUnderscore;
        private System.Windows.Forms.CheckBox chkItalic;
        private System.Windows.Forms.Button btnColour;
        private System.Windows.Forms.NumericUpDown nudTextSize;
        private System.Windows.Forms.NumericUpDown nudSymbolSizeMin;
        private System.Windows.Forms.NumericUpDown nudSymbolSizeMax;
        private System.Windows.Forms.NumericUpDown nudNumberOfClasses;
        private System.Windows.Forms.Label lblTextSize;
        private System.Windows.Forms.ToolTip toolTip;
        private System.Windows.Forms.Button btnNonClusterSymbol;
        private System.Windows.Forms.CheckBox chkDisplayNonClusters;
        private System.Windows.Forms.GroupBox grpNonCluster;
        private System.Windows.Forms.GroupBox grpTemplate;
        private DevExpress.XtraEditors.FontEdit cboFontEdit;
        private System.Windows.Forms.HelpProvider helpProvider1;
        private System.ComponentModel.BackgroundWorker backgroundWorker;


        private void RecurseControls(ref System.Windows.Forms.Control ctl, ref string clist)
        {
            //Recursively add the names and captions of the child controls
            //into a string.
            if (ctl is System.Windows.Forms.TabControl | ctl is System.Windows.Forms.GroupBox | ctl is System.Windows.Forms.Panel)
            {
                for (int i = 0; i <= ctl.Controls.Count - 1; i++)
                {
                    System.Windows.Forms.Control ctrl = ctl.Controls[i];
                    RecurseControls(ref ctrl, ref clist);
                    clist += "\r\n" + ctrl.Name + "~" + ctrl.Text;
                }
            }
        }
    }
}
