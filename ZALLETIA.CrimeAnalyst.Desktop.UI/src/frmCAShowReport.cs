/*
 * Shows a list of report lines in a read-only, scrollable box with a Close button. The caller
 * constructs and shows the form. The constructor converts every ArrayList entry to a string line.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Windows.Forms;

namespace ZALLETIA.CrimeAnalyst.Desktop.UI
{
    /// <summary>
    /// A read-only list of report lines (the errors of an import).
    /// </summary>
    public class frmCAShowReport : Form
    {
        private TextBox txtReport;
        private Button btnClose;

        public frmCAShowReport(string title, ArrayList lines, Icon icon)
        {
            txtReport = new TextBox();
            btnClose = new Button();
            SuspendLayout();
            txtReport.Location = new Point(12, 12);
            txtReport.Size = new Size(460, 300);
            txtReport.Multiline = true;
            txtReport.ReadOnly = true;
            txtReport.ScrollBars = ScrollBars.Both;
            txtReport.WordWrap = false;
            txtReport.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            // A null list gives an empty box.
            string[] text = new string[lines == null ? 0 : lines.Count];
            // Convert.ToString turns a null entry into an empty line and any other object into its
            // ToString text.
            for (int i = 0; i < text.Length; i++) text[i] = Convert.ToString(lines[i]);
            txtReport.Lines = text;
            btnClose.Location = new Point(397, 320);
            btnClose.Size = new Size(75, 23);
            btnClose.Text = "Close";
            btnClose.DialogResult = DialogResult.OK;
            btnClose.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            ClientSize = new Size(484, 355);
            Controls.Add(txtReport);
            Controls.Add(btnClose);
            AcceptButton = btnClose;
            // Close is also the accept and cancel button, so Enter, Esc and a click all return OK.
            CancelButton = btnClose;
            Text = title;
            if (icon != null) Icon = icon;
            // The maximize box stays and the border is resizable, so the anchors let the text box
            // grow with the window.
            MinimizeBox = false;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            ResumeLayout(false);
        }
    }
}
