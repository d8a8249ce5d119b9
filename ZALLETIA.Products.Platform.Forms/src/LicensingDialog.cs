/*
 * A dialog for managing product licences. On load, and after each import or delete, LoadLicences
 * rebuilds the list from ProductLicenceStore with one LicenceView per licence and clears the
 * selection, which keeps Delete disabled until a view is clicked. Import accepts a file only when
 * a ProductLicence built from it reports the valid state and the store's AddLicence returns true.
 * Delete asks for confirmation, removes the selected licence by its file name and reloads whether
 * or not the removal threw.
 */
using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using ZALLETIA.Products.Platform.Forms.Properties;

namespace ZALLETIA.Products.Platform.Forms
{
    /// <summary>
    /// The licence manager: lists the licences in the <see cref="ProductLicenceStore"/>, imports a
    /// valid licence file into the user store and removes a selected licence.
    /// </summary>
    public class LicensingDialog : Form
    {
        private FlowLayoutPanel licencesPanel;
        private Label statusLabel;
        private Button importButton;
        private Button deleteButton;
        private Button closeButton;
        /// <summary>
        /// This is the one highlighted view. It drives the Delete button and names the licence to
        /// remove.
        /// </summary>
        private LicenceView selectedView;

        public LicensingDialog()
        {
            InitializeComponent();
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            LoadLicences();
        }

        private void InitializeComponent()
        {
            licencesPanel = new FlowLayoutPanel();
            statusLabel = new Label();
            importButton = new Button();
            deleteButton = new Button();
            closeButton = new Button();
            SuspendLayout();

            licencesPanel.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            licencesPanel.AutoScroll = true;
            licencesPanel.BorderStyle = BorderStyle.Fixed3D;
            licencesPanel.FlowDirection = FlowDirection.TopDown;
            licencesPanel.Location = new Point(12, 12);
            licencesPanel.Size = new Size(420, 300);
            licencesPanel.WrapContents = false;

            statusLabel.Anchor = AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            statusLabel.Location = new Point(12, 318);
            statusLabel.Size = new Size(420, 18);

            importButton.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
            importButton.Location = new Point(12, 342);
            importButton.Size = new Size(90, 25);
            importButton.Text = "Import...";
            importButton.Click += new EventHandler(importButton_Click);

            deleteButton.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
            deleteButton.Enabled = false;
            deleteButton.Location = new Point(108, 342);
            deleteButton.Size = new Size(90, 25);
            deleteButton.Text = "Delete";
            deleteButton.Click += new EventHandler(deleteButton_Click);

            closeButton.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            closeButton.DialogResult = DialogResult.OK;
            closeButton.Location = new Point(342, 342);
            closeButton.Size = new Size(90, 25);
            closeButton.Text = "Close";

            CancelButton = closeButton;
            ClientSize = new Size(444, 379);
            Controls.AddRange(new Control[] { licencesPanel, statusLabel, importButton, deleteButton, closeButton });
            MinimizeBox = false;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            Text = "Licence Manager";
            ResumeLayout(false);
        }

        private void LoadLicences()
        {
            statusLabel.Text = Resources.LicensingDialog_LoadingLicencesMessage;
            // Refresh paints the loading message at once, before the synchronous load below keeps
            // the window from repainting.
            statusLabel.Refresh();
            licencesPanel.Controls.Clear();
            // The old views are gone, so the selection is cleared, which also disables Delete.
            SelectView(null);

            foreach (ProductLicence licence in ProductLicenceStore.GetLicences())
            {
                LicenceView view = new LicenceView(licence);
                // This leaves room for a vertical scroll bar and a small gap. For example, with a
                // client width of 416 and a 17 pixel scroll bar, each view is 393 wide.
                view.Width = licencesPanel.ClientSize.Width - SystemInformation.VerticalScrollBarWidth - 6;
                view.Click += new EventHandler(licenceView_Click);
                view.LicenceAgreementClick += new EventHandler(licenceView_LicenceAgreementClick);
                licencesPanel.Controls.Add(view);
            }

            statusLabel.Text = String.Empty;
        }

        private void SelectView(LicenceView view)
        {
            if (selectedView != null)
            {
                // The previous view is deselected first, so at most one view shows as selected.
                selectedView.Selected = false;
            }
            selectedView = view;
            if (selectedView != null)
            {
                selectedView.Selected = true;
            }
            deleteButton.Enabled = (selectedView != null);
        }

        private void licenceView_Click(object sender, EventArgs e)
        {
            // For a sender that is not a LicenceView, as yields null, which clears the selection.
            SelectView(sender as LicenceView);
        }

        private void licenceView_LicenceAgreementClick(object sender, EventArgs e)
        {
            ProductLicence licence = ((LicenceView)sender).Licence;
            LicenceAgreementDialog.Show(licence.LicenceFor, licence.LicenceAgreement, licence.HasLicenceAgreementBeenViewed, true);
        }

        private void importButton_Click(object sender, EventArgs e)
        {
            using (OpenFileDialog openFileDialog = new OpenFileDialog())
            {
                openFileDialog.Filter = "Licence files (*.xml)|*.xml|All files (*.*)|*.*";
                // Cancelling the file dialog leaves the store and the list unchanged.
                if (openFileDialog.ShowDialog(this) != DialogResult.OK)
                {
                    return;
                }

                // Only a licence that loads, verifies and is current for this computer or user is imported.
                ProductLicence licence = new ProductLicence(openFileDialog.FileName);
                if (licence.State != ProductLicenceState.LicenceValid)
                {
                    MessageBox.Show(this, Resources.LicensingDialog_ImportingInvalidOrExpiredLicenceMessage + Environment.NewLine + Resources.LicensingDialog_LicenceWillNotBeLoadedMessage,
                        Resources.LicensingDialog_ImportingLicenceTitle, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                }
                else if (ProductLicenceStore.AddLicence(openFileDialog.FileName))
                {
                    MessageBox.Show(this, String.Format(Resources.LicensingDialog_LoadedLicenceMessage, Environment.NewLine),
                        Resources.LicensingDialog_ImportingLicenceTitle, MessageBoxButtons.OK, MessageBoxIcon.Information);
                    LoadLicences();
                }
            }
        }

        private void deleteButton_Click(object sender, EventArgs e)
        {
            if (selectedView == null)
            {
                return;
            }

            if (MessageBox.Show(this, Resources.LicensingDialog_DeleteLicenceMessage_1 + Environment.NewLine + Resources.LicensingDialog_DeleteLicenceMessage_2,
                    Resources.LicensingDialog_DeleteLicenceTitle, MessageBoxButtons.YesNo, MessageBoxIcon.Question) != DialogResult.Yes)
            {
                return;
            }

            try
            {
                // The store addresses a licence by file name only, not by its full path.
                ProductLicenceStore.RemoveLicence(Path.GetFileName(selectedView.Licence.LicenceFilePath));
            }
            catch (Exception ex)
            {
                MessageBox.Show(this, Resources.LicensingDialog_DeleteLicenceErrorMessage + Environment.NewLine + ex.Message,
                    Resources.LicensingDialog_DeleteLicenceErrorTitle, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            // The list is reloaded even after a failed removal, so it shows what the store now
            // holds.
            LoadLicences();
        }
    }
}
