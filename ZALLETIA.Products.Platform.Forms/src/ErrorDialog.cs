/*
 * A modal dialog that reports an exception. It shows the exception message with a default
 * description and two numbered resolution steps, and keeps the full exception text in a hidden
 * read-only box that a button shows and hides. ShowError builds, shows and disposes the dialog and
 * returns its result.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using ZALLETIA.Products.Platform.Forms.Properties;

namespace ZALLETIA.Products.Platform.Forms
{
    /// <summary>
    /// Reports an exception to the user: its message, what to do next, and the full details on
    /// request.
    /// </summary>
    public class ErrorDialog : Form
    {
        private const int DetailsHeight = 160;

        private PictureBox errorPictureBox;
        private Label headingLabel;
        private Label descriptionLabel;
        private Button detailsButton;
        private Button okButton;
        private TextBox detailsTextBox;

        private ErrorDialog(string title, Exception exception)
        {
            InitializeComponent();
            Text = title;
            // {1} is the newline, so the text reads: the message, a blank line, the description,
            // then a line "1. …" and a line "2. …".
            descriptionLabel.Text = String.Format("{0}{1}{1}{2}{1}1. {3}{1}2. {4}",
                exception.Message, Environment.NewLine, Resources.ErrorDialog_DefaultDescription,
                Resources.ErrorDialog_DefaultResolution_1, Resources.ErrorDialog_DefaultResolution_2);
            // The whole ToString output is kept, including inner exceptions and the stack trace.
            detailsTextBox.Text = exception.ToString();
        }

        /// <summary>
        /// Shows the error modally.
        /// </summary>
        /// <param name="title">The window title.</param>
        /// <param name="exception">The error to report.</param>
        /// <param name="owner">The owner window, or null.</param>
        public static DialogResult ShowError(string title, Exception exception, IWin32Window owner)
        {
            using (ErrorDialog dialog = new ErrorDialog(title, exception))
            {
                return dialog.ShowDialog(owner);
            }
        }

        private void InitializeComponent()
        {
            errorPictureBox = new PictureBox();
            headingLabel = new Label();
            descriptionLabel = new Label();
            detailsButton = new Button();
            okButton = new Button();
            detailsTextBox = new TextBox();
            SuspendLayout();

            errorPictureBox.Image = Resources.Error;
            errorPictureBox.Location = new Point(12, 12);
            errorPictureBox.Size = new Size(32, 32);
            errorPictureBox.SizeMode = PictureBoxSizeMode.CenterImage;

            headingLabel.Font = new Font(Font, FontStyle.Bold);
            headingLabel.Location = new Point(52, 12);
            headingLabel.Size = new Size(380, 20);
            headingLabel.Text = Resources.ErrorDialog_ApplicationError;

            descriptionLabel.Location = new Point(52, 36);
            descriptionLabel.Size = new Size(380, 100);

            detailsButton.Location = new Point(12, 144);
            detailsButton.Size = new Size(120, 25);
            detailsButton.Text = Resources.ErrorDialog_DetailsButtonTextClosed;
            detailsButton.Click += new EventHandler(detailsButton_Click);

            okButton.DialogResult = DialogResult.OK;
            okButton.Location = new Point(357, 144);
            okButton.Size = new Size(75, 25);
            okButton.Text = "OK";

            detailsTextBox.Location = new Point(12, 180);
            detailsTextBox.Multiline = true;
            detailsTextBox.ReadOnly = true;
            detailsTextBox.ScrollBars = ScrollBars.Both;
            detailsTextBox.Size = new Size(420, DetailsHeight - 12);
            detailsTextBox.Visible = false;

            AcceptButton = okButton;
            CancelButton = okButton;
            ClientSize = new Size(444, 180);
            Controls.AddRange(new Control[] { errorPictureBox, headingLabel, descriptionLabel, detailsButton, okButton, detailsTextBox });
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            ResumeLayout(false);
        }

        private void detailsButton_Click(object sender, EventArgs e)
        {
            detailsTextBox.Visible = !detailsTextBox.Visible;
            detailsButton.Text = detailsTextBox.Visible ? Resources.ErrorDialog_DetailsButtonTextOpen : Resources.ErrorDialog_DetailsButtonTextClosed;
            // The client area grows from 180 to 340 (180 + DetailsHeight) to reveal the box placed
            // at y 180. The box's height of 148 leaves a 12 pixel margin below it.
            ClientSize = new Size(ClientSize.Width, detailsTextBox.Visible ? 180 + DetailsHeight : 180);
        }
    }
}
