namespace ZALLETIA.Products.Platform.Forms
{
  partial class LicenceView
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

    #region Component Designer generated code

    /// <summary>
    /// Required method for Designer support - do not modify
    /// the contents of this method with the code editor.
    /// </summary>
    private void InitializeComponent()
    {
      this.licenceNameLabel = new System.Windows.Forms.Label();
      this.licenceFileLabel = new System.Windows.Forms.Label();
      this.statusCaptionLabel = new System.Windows.Forms.Label();
      this.statusLabel = new System.Windows.Forms.Label();
      this.expiryLabel = new System.Windows.Forms.Label();
      this.expiryCaptionLabel = new System.Windows.Forms.Label();
      this.computersLabel = new System.Windows.Forms.Label();
      this.computersCaptionLabel = new System.Windows.Forms.Label();
      this.featuresCaptionLabel = new System.Windows.Forms.Label();
      this.tableLayoutPanel = new System.Windows.Forms.TableLayoutPanel();
      this.aggreementCaptionLabel = new System.Windows.Forms.Label();
      this.featuresLabel = new System.Windows.Forms.Label();
      this.licenceAgreementlinkLabel = new System.Windows.Forms.LinkLabel();
      this.gradientControl = new GradientControl();
      this.tableLayoutPanel.SuspendLayout();
      this.SuspendLayout();
      this.licenceNameLabel.AutoSize = true;
      this.licenceNameLabel.BackColor = System.Drawing.Color.Transparent;
      this.licenceNameLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
      this.licenceNameLabel.Location = new System.Drawing.Point(2, 1);
      this.licenceNameLabel.Name = "licenceNameLabel";
      this.licenceNameLabel.Size = new System.Drawing.Size(202, 16);
      this.licenceNameLabel.TabIndex = 0;
      this.licenceNameLabel.Text = "Productivity Suite for ArcGIS";
      this.licenceNameLabel.Click += new System.EventHandler(this.childControls_Click);
      this.licenceFileLabel.AutoSize = true;
      this.licenceFileLabel.ForeColor = System.Drawing.SystemColors.GrayText;
      this.licenceFileLabel.Location = new System.Drawing.Point(2, 26);
      this.licenceFileLabel.Margin = new System.Windows.Forms.Padding(3, 0, 3, 7);
      this.licenceFileLabel.Name = "licenceFileLabel";
      this.licenceFileLabel.Size = new System.Drawing.Size(207, 13);
      this.licenceFileLabel.TabIndex = 2;
      this.licenceFileLabel.Text = "C:\\Program Files\\ArcGIS\\Bin\\adsdads.xml";
      this.licenceFileLabel.Click += new System.EventHandler(this.childControls_Click);
      this.statusCaptionLabel.AutoSize = true;
      this.statusCaptionLabel.BackColor = System.Drawing.Color.White;
      this.statusCaptionLabel.ForeColor = System.Drawing.SystemColors.ControlDarkDark;
      this.statusCaptionLabel.Location = new System.Drawing.Point(3, 0);
      this.statusCaptionLabel.Margin = new System.Windows.Forms.Padding(3, 0, 3, 4);
      this.statusCaptionLabel.Name = "statusCaptionLabel";
      this.statusCaptionLabel.Size = new System.Drawing.Size(40, 13);
      this.statusCaptionLabel.TabIndex = 3;
      this.statusCaptionLabel.Text = "Status:";
      this.statusCaptionLabel.Click += new System.EventHandler(this.childControls_Click);
      this.statusLabel.AutoSize = true;
      this.statusLabel.Location = new System.Drawing.Point(123, 0);
      this.statusLabel.Margin = new System.Windows.Forms.Padding(3, 0, 3, 4);
      this.statusLabel.Name = "statusLabel";
      this.statusLabel.Size = new System.Drawing.Size(51, 13);
      this.statusLabel.TabIndex = 4;
      this.statusLabel.Text = "Licenced";
      this.statusLabel.Click += new System.EventHandler(this.childControls_Click);
      this.expiryLabel.AutoSize = true;
      this.expiryLabel.Location = new System.Drawing.Point(123, 17);
      this.expiryLabel.Margin = new System.Windows.Forms.Padding(3, 0, 3, 4);
      this.expiryLabel.Name = "expiryLabel";
      this.expiryLabel.Size = new System.Drawing.Size(51, 13);
      this.expiryLabel.TabIndex = 6;
      this.expiryLabel.Text = "Licenced";
      this.expiryLabel.Click += new System.EventHandler(this.childControls_Click);
      this.expiryCaptionLabel.AutoSize = true;
      this.expiryCaptionLabel.ForeColor = System.Drawing.SystemColors.ControlDarkDark;
      this.expiryCaptionLabel.Location = new System.Drawing.Point(3, 17);
      this.expiryCaptionLabel.Margin = new System.Windows.Forms.Padding(3, 0, 3, 4);
      this.expiryCaptionLabel.Name = "expiryCaptionLabel";
      this.expiryCaptionLabel.Size = new System.Drawing.Size(64, 13);
      this.expiryCaptionLabel.TabIndex = 5;
      this.expiryCaptionLabel.Text = "Expiry Date:";
      this.expiryCaptionLabel.Click += new System.EventHandler(this.childControls_Click);
      this.computersLabel.AutoSize = true;
      this.computersLabel.Location = new System.Drawing.Point(123, 34);
      this.computersLabel.Margin = new System.Windows.Forms.Padding(3, 0, 3, 4);
      this.computersLabel.Name = "computersLabel";
      this.computersLabel.Size = new System.Drawing.Size(27, 13);
      this.computersLabel.TabIndex = 8;
      this.computersLabel.Text = "One";
      this.computersLabel.Click += new System.EventHandler(this.childControls_Click);
      this.computersCaptionLabel.AutoSize = true;
      this.computersCaptionLabel.ForeColor = System.Drawing.SystemColors.ControlDarkDark;
      this.computersCaptionLabel.Location = new System.Drawing.Point(3, 34);
      this.computersCaptionLabel.Margin = new System.Windows.Forms.Padding(3, 0, 3, 4);
      this.computersCaptionLabel.Name = "computersCaptionLabel";
      this.computersCaptionLabel.Size = new System.Drawing.Size(106, 13);
      this.computersCaptionLabel.TabIndex = 7;
      this.computersCaptionLabel.Text = "Licensed Computers:";
      this.computersCaptionLabel.Click += new System.EventHandler(this.childControls_Click);
      this.featuresCaptionLabel.AutoSize = true;
      this.featuresCaptionLabel.ForeColor = System.Drawing.SystemColors.ControlDarkDark;
      this.featuresCaptionLabel.Location = new System.Drawing.Point(3, 51);
      this.featuresCaptionLabel.Margin = new System.Windows.Forms.Padding(3, 0, 3, 4);
      this.featuresCaptionLabel.Name = "featuresCaptionLabel";
      this.featuresCaptionLabel.Size = new System.Drawing.Size(97, 13);
      this.featuresCaptionLabel.TabIndex = 9;
      this.featuresCaptionLabel.Text = "Licensed Features:";
      this.featuresCaptionLabel.Click += new System.EventHandler(this.childControls_Click);
      this.tableLayoutPanel.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
      this.tableLayoutPanel.AutoSize = true;
      this.tableLayoutPanel.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
      this.tableLayoutPanel.ColumnCount = 2;
      this.tableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 120F));
      this.tableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
      this.tableLayoutPanel.Controls.Add(this.aggreementCaptionLabel, 0, 4);
      this.tableLayoutPanel.Controls.Add(this.featuresLabel, 1, 3);
      this.tableLayoutPanel.Controls.Add(this.statusCaptionLabel, 0, 0);
      this.tableLayoutPanel.Controls.Add(this.computersLabel, 1, 2);
      this.tableLayoutPanel.Controls.Add(this.featuresCaptionLabel, 0, 3);
      this.tableLayoutPanel.Controls.Add(this.expiryLabel, 1, 1);
      this.tableLayoutPanel.Controls.Add(this.statusLabel, 1, 0);
      this.tableLayoutPanel.Controls.Add(this.expiryCaptionLabel, 0, 1);
      this.tableLayoutPanel.Controls.Add(this.computersCaptionLabel, 0, 2);
      this.tableLayoutPanel.Controls.Add(this.licenceAgreementlinkLabel, 1, 4);
      this.tableLayoutPanel.Location = new System.Drawing.Point(1, 49);
      this.tableLayoutPanel.Margin = new System.Windows.Forms.Padding(0, 3, 3, 3);
      this.tableLayoutPanel.Name = "tableLayoutPanel";
      this.tableLayoutPanel.RowCount = 5;
      this.tableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
      this.tableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
      this.tableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
      this.tableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
      this.tableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 20F));
      this.tableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 20F));
      this.tableLayoutPanel.Size = new System.Drawing.Size(177, 88);
      this.tableLayoutPanel.TabIndex = 10;
      this.tableLayoutPanel.Click += new System.EventHandler(this.childControls_Click);
      this.tableLayoutPanel.SizeChanged += new System.EventHandler(this.tableLayoutPanel_SizeChanged);
      this.aggreementCaptionLabel.AutoSize = true;
      this.aggreementCaptionLabel.ForeColor = System.Drawing.SystemColors.ControlDarkDark;
      this.aggreementCaptionLabel.Location = new System.Drawing.Point(3, 68);
      this.aggreementCaptionLabel.Margin = new System.Windows.Forms.Padding(3, 0, 3, 4);
      this.aggreementCaptionLabel.Name = "aggreementCaptionLabel";
      this.aggreementCaptionLabel.Size = new System.Drawing.Size(102, 13);
      this.aggreementCaptionLabel.TabIndex = 11;
      this.aggreementCaptionLabel.Text = "Licence Agreement:";
      this.featuresLabel.AutoSize = true;
      this.featuresLabel.Location = new System.Drawing.Point(123, 51);
      this.featuresLabel.Margin = new System.Windows.Forms.Padding(3, 0, 3, 4);
      this.featuresLabel.Name = "featuresLabel";
      this.featuresLabel.Size = new System.Drawing.Size(27, 13);
      this.featuresLabel.TabIndex = 10;
      this.featuresLabel.Text = "One";
      this.featuresLabel.Click += new System.EventHandler(this.childControls_Click);
      this.licenceAgreementlinkLabel.AutoSize = true;
      this.licenceAgreementlinkLabel.Location = new System.Drawing.Point(123, 68);
      this.licenceAgreementlinkLabel.Name = "licenceAgreementlinkLabel";
      this.licenceAgreementlinkLabel.Size = new System.Drawing.Size(30, 13);
      this.licenceAgreementlinkLabel.TabIndex = 12;
      this.licenceAgreementlinkLabel.TabStop = true;
      this.licenceAgreementlinkLabel.Text = "View";
      this.licenceAgreementlinkLabel.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.licenceAgreementlinkLabel_LinkClicked);
      this.gradientControl.GradientAngle = 0;
      this.gradientControl.GradientColor1 = System.Drawing.Color.MediumBlue;
      this.gradientControl.GradientColor2 = System.Drawing.Color.AliceBlue;
      this.gradientControl.Location = new System.Drawing.Point(5, 20);
      this.gradientControl.Name = "gradientControl";
      this.gradientControl.Size = new System.Drawing.Size(500, 3);
      this.gradientControl.TabIndex = 1;
      this.gradientControl.Text = "gradientControl1";
      this.gradientControl.Click += new System.EventHandler(this.childControls_Click);
      this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      this.AutoSize = true;
      this.BackColor = System.Drawing.Color.White;
      this.Controls.Add(this.tableLayoutPanel);
      this.Controls.Add(this.licenceFileLabel);
      this.Controls.Add(this.gradientControl);
      this.Controls.Add(this.licenceNameLabel);
      this.Name = "LicenceView";
      this.Size = new System.Drawing.Size(508, 140);
      this.tableLayoutPanel.ResumeLayout(false);
      this.tableLayoutPanel.PerformLayout();
      this.ResumeLayout(false);
      this.PerformLayout();

    }

    #endregion

    private System.Windows.Forms.Label licenceNameLabel;
    private GradientControl gradientControl;
    private System.Windows.Forms.Label licenceFileLabel;
    private System.Windows.Forms.Label statusCaptionLabel;
    private System.Windows.Forms.Label statusLabel;
    private System.Windows.Forms.Label expiryLabel;
    private System.Windows.Forms.Label expiryCaptionLabel;
    private System.Windows.Forms.Label computersLabel;
    private System.Windows.Forms.Label computersCaptionLabel;
    private System.Windows.Forms.Label featuresCaptionLabel;
    private System.Windows.Forms.TableLayoutPanel tableLayoutPanel;
    private System.Windows.Forms.Label featuresLabel;
    private System.Windows.Forms.Label aggreementCaptionLabel;
    private System.Windows.Forms.LinkLabel licenceAgreementlinkLabel;
  }
}
