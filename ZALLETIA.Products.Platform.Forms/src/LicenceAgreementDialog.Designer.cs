namespace ZALLETIA.Products.Platform.Forms
{
    partial class LicenceAgreementDialog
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(LicenceAgreementDialog));
            this.closeButton = new System.Windows.Forms.Button();
            this.acceptRadioButton = new System.Windows.Forms.RadioButton();
            this.rejectRadioButton = new System.Windows.Forms.RadioButton();
            this.aggreementRichTextBox = new System.Windows.Forms.RichTextBox();
            this.SuspendLayout();
            // 
            // closeButton
            // 
            resources.ApplyResources(this.closeButton, "closeButton");
            this.closeButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.closeButton.Name = "closeButton";
            this.closeButton.UseVisualStyleBackColor = true;
            this.closeButton.Click += new System.EventHandler(this.closeButton_Click);
            // 
            // acceptRadioButton
            // 
            resources.ApplyResources(this.acceptRadioButton, "acceptRadioButton");
            this.acceptRadioButton.Name = "acceptRadioButton";
            this.acceptRadioButton.TabStop = true;
            this.acceptRadioButton.UseVisualStyleBackColor = true;
            // 
            // rejectRadioButton
            // 
            resources.ApplyResources(this.rejectRadioButton, "rejectRadioButton");
            this.rejectRadioButton.Name = "rejectRadioButton";
            this.rejectRadioButton.TabStop = true;
            this.rejectRadioButton.UseVisualStyleBackColor = true;
            // 
            // aggreementRichTextBox
            // 
            resources.ApplyResources(this.aggreementRichTextBox, "aggreementRichTextBox");
            this.aggreementRichTextBox.Name = "aggreementRichTextBox";
            // 
            // LicenceAgreementDialog
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.aggreementRichTextBox);
            this.Controls.Add(this.rejectRadioButton);
            this.Controls.Add(this.acceptRadioButton);
            this.Controls.Add(this.closeButton);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.Name = "LicenceAgreementDialog";
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private System.Windows.Forms.Button closeButton;
        private System.Windows.Forms.RadioButton acceptRadioButton;
        private System.Windows.Forms.RadioButton rejectRadioButton;
        private System.Windows.Forms.RichTextBox aggreementRichTextBox;
    }
}
