using System;
using System.ComponentModel;
using System.Windows.Forms;
using ZALLETIA.Products.Platform;
using ZALLETIA.Products.Platform.Forms.Properties;

namespace ZALLETIA.Products.Platform.Forms
{
    /// <summary>
    /// License agreement dialog.
    /// </summary>
    public partial class LicenceAgreementDialog : Form
    {
        private static readonly string LicenceAgreementRejectionMessage = String.Format(Resources.LicenceAgreementDialog_LicenceAgreementRejectionMessage, Environment.NewLine);

        /// <summary>
        /// Initializes a new instance of the <see cref="LicenceAgreementDialog"/> class.
        /// </summary>
        public LicenceAgreementDialog()
        {
            InitializeComponent();

        }

        /// <summary>
        /// Handles the Click event of the closeButton control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
        private void closeButton_Click(object sender, EventArgs e)
        {
            // The button's designer result is Cancel, so this handler alone turns an accepted
            // agreement into OK.
            if (acceptRadioButton.Checked)
            {
                DialogResult = DialogResult.OK;
            }
            else
            {
                DialogResult = DialogResult.Cancel;
            }

            Close();
        }

        /// <summary>
        /// Shows the dialog.
        /// </summary>
        /// <param name="productName">Name of the product.</param>
        /// <param name="licenceAgreement">The licence agreement.</param>
        /// <param name="accept">if set to <c>true</c> [accept].</param>
        /// <param name="disableOptions">if set to <c>true</c> [disable options].</param>
        public DialogResult ShowDialog(string productName, string licenceAgreement, bool accept, bool disableOptions)
        {
            DialogResult dialogResult = DialogResult.Cancel;
            // The window title is the resource text followed by the product name, separated by a
            // space.
            this.Text = String.Format("{0} {1}",Resources.LicenceAgreementDialog_ProductLicenceAgreement, productName);
            // With both options disabled, closing the dialog skips the rejection prompt in
            // OnClosing.
            if (disableOptions)
            {
                acceptRadioButton.Enabled = false;
                rejectRadioButton.Enabled = false;
            }

            acceptRadioButton.Checked = accept;
            // The agreement must be RTF text; the RichTextBox rejects other input with an
            // exception.
            aggreementRichTextBox.Rtf = licenceAgreement;
            dialogResult = base.ShowDialog();

            return dialogResult;

        }

        /// <summary>
        /// Shows the specified product name.
        /// </summary>
        /// <param name="productName">Name of the product.</param>
        /// <param name="licenceAgreement">The licence agreement.</param>
        /// <param name="accept">if set to <c>true</c> [accept].</param>
        /// <param name="disableOptions">if set to <c>true</c> [disable options].</param>
        public static DialogResult Show(string productName, string licenceAgreement, bool accept, bool disableOptions)
        {
            LicenceAgreementDialog dialog = new LicenceAgreementDialog();
            return dialog.ShowDialog(productName, licenceAgreement, accept, disableOptions);
        }

        /// <summary>
        /// Raises the Closing event.
        /// </summary>
        /// <param name="e">A <see cref="T:System.ComponentModel.CancelEventArgs"></see> that contains the event data.</param>
        protected override void OnClosing(CancelEventArgs e)
        {
            // A Cancel result, including one from the title-bar close, asks the user to confirm
            // the rejection while the options are enabled. Choosing Cancel in that message box
            // keeps the dialog open.
            if (DialogResult == DialogResult.Cancel && acceptRadioButton.Enabled)
            {
                if (MessageBox.Show(LicenceAgreementRejectionMessage, Resources.LicenceAgreementDialog_MessageBoxCaption, MessageBoxButtons.OKCancel, MessageBoxIcon.Exclamation) == DialogResult.Cancel)
                {
                    e.Cancel = true;
                }
            }

            base.OnClosing(e);
        }
    }
}
