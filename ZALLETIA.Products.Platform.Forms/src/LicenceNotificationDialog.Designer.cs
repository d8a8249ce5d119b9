namespace ZALLETIA.Products.Platform.Forms
{
    partial class LicenceNotificationDialog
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

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(LicenceNotificationDialog));
            this.closeButton = new System.Windows.Forms.Button();
            this.tableLayoutPanel = new System.Windows.Forms.TableLayoutPanel();
            this.titleLabel = new System.Windows.Forms.Label();
            this.contactLabel = new System.Windows.Forms.Label();
            this.licenceManagerLinkLabel = new System.Windows.Forms.LinkLabel();
            this.dontShowAgainCheckBox = new System.Windows.Forms.CheckBox();
            this.tableLayoutPanel.SuspendLayout();
            this.SuspendLayout();
            // 
            // closeButton
            // 
            resources.ApplyResources(this.closeButton, "closeButton");
            this.closeButton.Name = "closeButton";
            this.closeButton.UseVisualStyleBackColor = true;
            this.closeButton.Click += new System.EventHandler(this.closeButton_Click);
            // 
            // tableLayoutPanel
            // 
            resources.ApplyResources(this.tableLayoutPanel, "tableLayoutPanel");
            this.tableLayoutPanel.Controls.Add(this.titleLabel, 0, 0);
            this.tableLayoutPanel.Controls.Add(this.contactLabel, 0, 1);
            this.tableLayoutPanel.Controls.Add(this.licenceManagerLinkLabel, 0, 2);
            this.tableLayoutPanel.Controls.Add(this.dontShowAgainCheckBox, 0, 3);
            this.tableLayoutPanel.Name = "tableLayoutPanel";
            // 
            // titleLabel
            // 
            resources.ApplyResources(this.titleLabel, "titleLabel");
            this.titleLabel.Name = "titleLabel";
            // 
            // contactLabel
            // 
            resources.ApplyResources(this.contactLabel, "contactLabel");
            this.contactLabel.Name = "contactLabel";
            // 
            // licenceManagerLinkLabel
            // 
            resources.ApplyResources(this.licenceManagerLinkLabel, "licenceManagerLinkLabel");
            this.licenceManagerLinkLabel.Name = "licenceManagerLinkLabel";
            this.licenceManagerLinkLabel.TabStop = true;
            this.licenceManagerLinkLabel.UseCompatibleTextRendering = true;
            this.licenceManagerLinkLabel.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.licenceManagerLinkLabel_LinkClicked);
            // 
            // dontShowAgainCheckBox
            // 
            resources.ApplyResources(this.dontShowAgainCheckBox, "dontShowAgainCheckBox");
            this.dontShowAgainCheckBox.Name = "dontShowAgainCheckBox";
            this.dontShowAgainCheckBox.UseVisualStyleBackColor = true;
            // 
            // LicenceNotificationDialog
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.tableLayoutPanel);
            this.Controls.Add(this.closeButton);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.Name = "LicenceNotificationDialog";
            this.tableLayoutPanel.ResumeLayout(false);
            this.tableLayoutPanel.PerformLayout();
            this.ResumeLayout(false);
        }

        private System.Windows.Forms.Button closeButton;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel;
        private System.Windows.Forms.Label titleLabel;
        private System.Windows.Forms.Label contactLabel;
        private System.Windows.Forms.LinkLabel licenceManagerLinkLabel;
        private System.Windows.Forms.CheckBox dontShowAgainCheckBox;
    }
}
