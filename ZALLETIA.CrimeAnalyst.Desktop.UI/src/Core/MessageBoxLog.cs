/*
 * A modal box that shows a message above a read-only, scrollable list with one item per line. Show
 * builds the form, runs it and disposes it, returning the dialog result. The border style is left
 * at the default, so the list and the OK button follow the form through the anchors when it is
 * resized.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace ZALLETIA.CrimeAnalyst.Core
{
    /// <summary>
    /// A message box that lists a set of items (for example the class values that no
    /// classification matched) below its message.
    /// </summary>
    public class MessageBoxLog : Form
    {
        private Label lblMessage;
        private TextBox txtItems;
        private Button btnOK;

        private MessageBoxLog(string message, string caption, Icon icon, string[] items)
        {
            lblMessage = new Label();
            txtItems = new TextBox();
            btnOK = new Button();
            SuspendLayout();
            lblMessage.Location = new Point(12, 9);
            lblMessage.Size = new Size(360, 36);
            lblMessage.Text = message;
            txtItems.Location = new Point(12, 48);
            txtItems.Size = new Size(360, 170);
            txtItems.Multiline = true;
            txtItems.ReadOnly = true;
            txtItems.ScrollBars = ScrollBars.Both;
            txtItems.WordWrap = false;
            // Anchored on all four sides, the list grows and shrinks with the window while the
            // message stays fixed.
            txtItems.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            // A null array shows an empty list instead of throwing.
            txtItems.Lines = items ?? new string[0];
            btnOK.Location = new Point(297, 226);
            btnOK.Size = new Size(75, 23);
            btnOK.Text = "OK";
            btnOK.DialogResult = DialogResult.OK;
            // Bottom-right anchoring keeps the button in the corner after a resize.
            btnOK.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            ClientSize = new Size(384, 261);
            Controls.Add(lblMessage);
            Controls.Add(txtItems);
            Controls.Add(btnOK);
            AcceptButton = btnOK;
            // OK is also the cancel button, so Enter, Esc and a click all return DialogResult.OK.
            // Only the window's close box gives Cancel.
            CancelButton = btnOK;
            Text = caption;
            if (icon != null) Icon = icon;
            MinimizeBox = false;
            MaximizeBox = false;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            ResumeLayout(false);
        }

        /// <summary>
        /// Shows the message with the items listed below it.
        /// </summary>
        public static DialogResult Show(string message, string caption, Icon icon, string[] items)
        {
            using (MessageBoxLog box = new MessageBoxLog(message, caption, icon, items))
            {
                // ShowDialog blocks until the form closes, and then the using block disposes it.
                return box.ShowDialog();
            }
        }
    }
}
