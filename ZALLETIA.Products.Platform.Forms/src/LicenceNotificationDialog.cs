/*
 * Shows a modal notice when a product licence is missing, on trial, expired or near expiry, then
 * offers the licence agreement to users who have not yet accepted it. ShowLicenceMessages is the
 * entry point: it handles each product name once per process, decides whether a notice is needed
 * and opens it through Show. The constructor picks the title text and whether the don't-show-again
 * box can be used. Closing with that box ticked sets the licence's SuppressExpiryWarning, which
 * stops later near-expiry notices.
 */
using System;
using System.Windows.Forms;
using System.Collections.Generic;
using ZALLETIA.Products.Platform.Forms.Properties;

namespace ZALLETIA.Products.Platform.Forms
{
    public partial class LicenceNotificationDialog : Form
    {
        private static readonly string TitleStringMissing = Resources.LicenceNotificationDialog_TitleStringMissing;
        private static readonly string TitleStringAboutToExpire = Resources.LicenceNotificationDialog_TitleStringAboutToExpire;
        private static readonly string TitleStringExpired = Resources.LicenceNotificationDialog_TitleStringExpired;

        private ProductLicence m_Licence;
        public LicenceNotificationDialog(string productName, ProductLicence licence, bool allowSuppression)
        {
            m_Licence = licence;
            InitializeComponent();
            // Missing and trial states, like expired licences below, lock the suppress box
            // unchecked, so closing these notices never suppresses warnings.
            if ((licence.State == ProductLicenceState.NoLicense) ||
                (licence.State == ProductLicenceState.TrialDayLimit) ||
                (licence.State == ProductLicenceState.TrialSoftwareLimit))
            {
                titleLabel.Text = String.Format(TitleStringMissing, productName);
                dontShowAgainCheckBox.Checked = false;
                dontShowAgainCheckBox.Enabled = false;
            }
            else
            {
                if (licence.HasExpired)
                {
                    titleLabel.Text = String.Format(TitleStringExpired, productName);
                    dontShowAgainCheckBox.Checked = false;
                    dontShowAgainCheckBox.Enabled = false;
                }
                else
                {
                    // Reads ExpiryDate.Value, so a licence reaching this branch must have an
                    // expiry date. Example: an expiry ten days after today gives ts.Days of 10 in
                    // the title, and Days counts whole days only.
                    TimeSpan ts = licence.ExpiryDate.Value.Subtract(DateTime.Today);
                    titleLabel.Text = String.Format(TitleStringAboutToExpire, productName, ts.Days);
                    // Ticked by default, so closing a near-expiry notice suppresses later
                    // near-expiry warnings unless the user clears the box.
                    dontShowAgainCheckBox.Checked = true;
                    dontShowAgainCheckBox.Enabled = true;
                }
            }
        }

        /// <summary>
        /// Static, so names last for the life of the process. A name is added before the null
        /// check, so a null licence still marks its product as handled.
        /// </summary>
        static private List<string> m_CheckedProductNames = new List<string>();
        static public void ShowLicenceMessages(string productName, ProductLicence licence)
        {
            if (! m_CheckedProductNames.Contains(productName))
            {
                m_CheckedProductNames.Add(productName);
                if (licence != null)
                {
                    if ((licence.State == ProductLicenceState.NoLicense) ||
                        (licence.State == ProductLicenceState.TrialDayLimit) ||
                        (licence.State == ProductLicenceState.TrialSoftwareLimit))
                    {
                        Show(productName, licence, false);
                    }
                    else
                    {
                        // Warnings appear only when fewer than 30 whole days remain; a licence with
                        // no expiry date counts as expired. An expired licence warns even when the
                        // warning has been suppressed.
                        if (!licence.ExpiryDate.HasValue || licence.ExpiryDate.Value.Subtract(DateTime.Today).Days < 30)
                        {
                            if (licence.HasExpired)
                            {
                                Show(productName, licence, true);
                            }
                            else
                            {
                                if (licence.SuppressExpiryWarning == false)
                                {
                                    Show(productName, licence, false);
                                }
                            }
                        }
		
						// Runs for licences outside the missing and trial states, after any expiry
						// notice has closed, whether or not one was shown.
						ProductLicenceUserHistory userHistory;
						// show the licence agreement to users who have never seen it
						if ( (!string.IsNullOrEmpty(licence.LicenceAgreement)) && (!licence.HasLicenceAgreementBeenViewed))
						{
							// Only an OK result, which the agreement dialog returns when its
							// accept button is selected, saves the viewed flag; any other result
							// saves nothing.
							if (LicenceAgreementDialog.Show(licence.LicenceFor, licence.LicenceAgreement, false, false) == DialogResult.OK)
							{
								userHistory = ProductLicenceUserHistory.GetUserHistory(licence);
								userHistory.HasViewedLicenceAgreement = true;
								userHistory.Save();
							}
						}
                    }
                }
            }
        }

        static private void Show(string productName, ProductLicence licence, bool allowSuppression)
        {
            LicenceNotificationDialog dialog = new LicenceNotificationDialog(productName, licence, allowSuppression);
            dialog.ShowDialog();
        }

        private void closeButton_Click(object sender, EventArgs e)
        {
            Close();
        }

        protected override void OnClosing(System.ComponentModel.CancelEventArgs e)
        {
            // A failure while setting SuppressExpiryWarning is reported in an error dialog, and
            // the close still goes ahead.
            try
            {
                if (dontShowAgainCheckBox.Checked)
                {
                    m_Licence.SuppressExpiryWarning = true;
                }
            }
            catch (Exception ex)
            {
                ErrorDialog.ShowError("Licence", ex, null);
            }

            base.OnClosing(e);
        }

        private void licenceManagerLinkLabel_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            // Opens the licensing dialog modally, then refreshes the held licence; the title and
            // checkbox set by the constructor are not recomputed.
            LicensingDialog dialog = new LicensingDialog();
            dialog.ShowDialog();
            if (Licence != null)
            {
                Licence.Refresh();
            }
        }

        private ProductLicence Licence
        {
            get
            {
                return m_Licence;
            }

            set
            {
                m_Licence = value;
            }
        }
    }
}
